<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="gallenex._Default" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>GALLENEX</title>
</head>
<body>
    <form id="form1" runat="server">
        <nav>
            <asp:LinkButton ID="lnkHome" runat="server" OnClick="lnkHome_Click">Home</asp:LinkButton>
            <asp:LinkButton ID="lnkABout" runat="server" OnClick="lnkABout_Click">About</asp:LinkButton>
            <asp:LinkButton ID="lnkContact" runat="server" OnClick="lnkContact_Click">Contact</asp:LinkButton>
        </nav>

        <div id="social" runat="server">
            <asp:ImageButton ID="TruthSocialIcon" runat="server" AlternateText="Truth Social" />

            <div id="mailinglist" runat="server">
                <h2>Join the mailing list</h2>
                <div id="membercontainer" runat="server">
                    <asp:TextBox ID="txtName" runat="server" placeholder="Name" />
                    <asp:TextBox ID="txtEmail" runat="server" placeholder="Email address" />
                    <asp:Button ID="btnEmail" runat="server" Text="Sign up" OnClick="btnEmail_Click" />
                </div>
            </div>

            <asp:ImageButton ID="TwitterXIcon" runat="server" AlternateText="X" />
        </div>

        <div id="statusContainer" runat="server">
            <asp:Label ID="lblStatus" runat="server" />
        </div>

        <div id="intro" runat="server">
            <h1>GALLENEX</h1>
            <p>News and events from the GALLENEX group.</p>
        </div>

        <div id="contactsection" runat="server">
            <h2>Contact</h2>
            <p>Write to the organisers through the mailing list above; they answer every message.</p>
        </div>

        <div id="merch" runat="server">
            <p>Shirts and caps are on sale at every meeting.</p>
        </div>

        <div id="about" runat="server">
            <h2>About</h2>
            <p>GALLENEX is run by volunteers who meet once a month.</p>
            <asp:Button ID="btnAboutClose" runat="server" Text="Close" OnClick="btnAboutClose_Click" />
        </div>

        <div id="news" runat="server">
            <h2>News</h2>
            <span id="Timestamp" runat="server"></span>

            <h3>Spring meeting</h3>
            <asp:LinkButton ID="lnkArticle0More" runat="server" OnClick="lnkArticle0More_Click">More</asp:LinkButton>
            <asp:LinkButton ID="lnkArticle0Close" runat="server" Visible="false" OnClick="lnkArticle0Close_Click">Close</asp:LinkButton>
            <div id="article0" runat="server">
                <p>The spring meeting takes place in the town hall on the first Saturday of April.</p>
            </div>

            <h3>New website</h3>
            <asp:LinkButton ID="lnkArticle1More" runat="server" OnClick="lnkArticle1More_Click">More</asp:LinkButton>
            <asp:LinkButton ID="lnkArticle1Close" runat="server" Visible="false" OnClick="lnkArticle1Close_Click">Close</asp:LinkButton>
            <div id="article1" runat="server">
                <p>The group has a new website with a mailing list for news and events.</p>
            </div>

            <h3>Volunteers wanted</h3>
            <asp:LinkButton ID="lnkArticle2More" runat="server" OnClick="lnkArticle2More_Click">More</asp:LinkButton>
            <asp:LinkButton ID="lnkArticle2Close" runat="server" Visible="false" OnClick="lnkArticle2Close_Click">Close</asp:LinkButton>
            <div id="article2" runat="server">
                <p>Helpers are needed for the summer fair; sign up to the mailing list to hear more.</p>
            </div>

            <h3>Annual report</h3>
            <asp:LinkButton ID="lnkArticle3More" runat="server" OnClick="lnkArticle3More_Click">More</asp:LinkButton>
            <asp:LinkButton ID="lnkArticle3Close" runat="server" Visible="false" OnClick="lnkArticle3Close_Click">Close</asp:LinkButton>
            <div id="article3" runat="server">
                <p>The annual report is read out at the autumn meeting.</p>
            </div>
        </div>

        <div id="testdiv" runat="server"></div>
    </form>
</body>
</html>

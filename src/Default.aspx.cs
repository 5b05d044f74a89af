/*
 * Serves one web page that forces HTTPS, switches which content sections and article panels are
 * visible on postbacks, and signs visitors up to a mailing list. A signup is checked as an email
 * address, looked up in and then written to a members table, and a successful insert sends an
 * alert email to the configured sender address. Sending reads SMTP settings lazily: the first send
 * that finds the shared credentials null loads them from the registry and decrypts the username
 * and password, and later sends reuse them. The visibility handlers share ClearStatus and
 * ResetArticles, so opening article 1, 2 or 3 collapses the other two of that group.
 */
using CyleBex;
using MimeKit;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace gallenex
{
    public partial class _Default : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var url = Request.Url.AbsoluteUri;

            if (!url.StartsWith("https:"))
            {

                Logger.AppendLog("[info]: HTTPS redirect.");
                // 5 character length is the length of http plus 1 character (total 5 characters)
                string redirUrl = "https:" + url.Substring(5);
                Response.Redirect(redirUrl);
                return;
            }

            if (!IsPostBack)
            {

                // Only a first, non-postback load resets the layout; on postbacks the visibility
                // set by earlier clicks is restored from view state and must not be overwritten
                // here.
                ClearState();
            }

        }
        /// <summary>
        /// Puts the page into its starting layout: contact, about and every article body hidden,
        /// every "more" link shown, and status and email input cleared. The About handler also
        /// calls it, so clicking About resets everything else first.
        /// </summary>
        private void ClearState()
        {
        

            Util.MobileBrowserStatus = string.Empty;

            // The icon scripts open the profile pages in a new browser window on the client side.
            TruthSocialIcon.OnClientClick = "javascript:window.open('https://truthsocial.com/@examplegroup');";

            TwitterXIcon.OnClientClick = "javascript:window.open('https://twitter.com/examplelead');";

            contactsection.Visible = false;

            ClearStatus();

            ClearEmail();

            article0.Visible = false;
            article1.Visible = false;
            article2.Visible = false;
            article3.Visible = false;
            about.Visible = false;

            // ResetArticles covers only articles 1 to 3, so article 0's links are reset by hand on
            // the next two lines.
            ResetArticles();
            lnkArticle0More.Visible = true;
            lnkArticle0Close.Visible = false;

            // The timestamp text is rebuilt on each fresh load from Util.GetTimestamp.
            Timestamp.InnerHtml = "Last Synchronized: " + Util.GetTimestamp();
        }
        private void ClearEmail()
        {
            txtEmail.Text = string.Empty;
        }

        /// <summary>
        /// Returns a message for the visitor rather than a flag. btnEmail_Click compares the exact
        /// success text to decide whether to send the alert, so wording changed here must also be
        /// changed there. A null member and any database exception both give the same try-again
        /// message.
        /// </summary>
        private string AddMember(APMember member)
        {
            string strRetVal = string.Empty;
            bool bDuplicateFound = false;

            if (member != null)
            {
                try
                {
                    using var conn = MembershipDatabase.CreateConnection();

                    // The connection is closed if it is already open, so the Open below always
                    // starts from a closed state.
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                    }

                    conn.Open();

                    using var check = conn.CreateCommand();
                    check.CommandText = "SELECT * FROM members WHERE email=@email";
                    check.Parameters.AddWithValue("email", member.email);
                    using var reader = check.ExecuteReader();

                    // Any row with a non-null first column counts as a duplicate; if two rows
                    // match, the same message is simply set twice.
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            // Skip duplicates
                            bDuplicateFound = true;
                            strRetVal = "You are already on the mailing list.";
                            Logger.AppendLog("[warning]: (AddMember): Duplicate signup was skipped: " + member.email);
                            
                        }
                    }

                    // The insert runs only when the lookup found no matching row, so an address
                    // already on the list is never added a second time.
                    if (!bDuplicateFound)
                    {
                        using var cmd = conn.CreateCommand();

                        cmd.CommandText = "INSERT INTO members(email, name, created, updated) VALUES (@email, @name, @created, @updated)";

                        cmd.Parameters.AddWithValue("email", member.email);
                        cmd.Parameters.AddWithValue("name", member.name);
                        cmd.Parameters.AddWithValue("created", member.created);
                        cmd.Parameters.AddWithValue("updated", member.updated);

                        cmd.ExecuteNonQuery();
                        strRetVal = "Your email address was added to our mailing list. Thanks!";

                    }

                    conn.Close();

                }
                catch (Exception ex)
                {
                    // Only the exception message is logged; the visitor sees the generic text
                    // below.
                    Logger.AppendLog("!! Exception (AddMember): " + ex.Message);
                    strRetVal = "Unable to update the list right now. Please try again later.";
                }

                return strRetVal;
            }

            strRetVal = "Unable to update the list right now. Please try again later.";

            return strRetVal;
        }


        /// <summary>
        /// Flow: clear the old status, reject an invalid address before any database work, add the
        /// member, alert on success, then show the message and hide the signup form.
        /// </summary>
        protected void btnEmail_Click(object sender, EventArgs e)
        {
            string strMsg = string.Empty;

            ClearStatus();

            if (!IsValidEmail(txtEmail.Text))
            {
                SetStatus("Sorry, this seems to be an invalid e-mail address. Please correct this.");

                return;
            }

            try
            {
                APMember nuMember = new APMember();

                nuMember.email = txtEmail.Text;
                nuMember.name = txtName.Text;
                // Both dates are stored as date-only text in the server's current culture, with no
                // time part.
                nuMember.created = DateTime.Now.ToShortDateString();
                nuMember.updated = DateTime.Now.ToShortDateString();

                strMsg = AddMember(nuMember);
            }
            catch (Exception ex)
            {

                lblStatus.Text = ex.Message;
                return;
            }


            // This must match AddMember's success text exactly; duplicate and failure messages
            // send no alert.
            if (strMsg == "Your email address was added to our mailing list. Thanks!")
            {
                string strInfo = "[info]: Sending alert email. New Member: " + txtEmail.Text + ".";
                Logger.AppendLog(strInfo);

                // SendAlert runs in this request, so the response waits for the SMTP exchange; its
                // own failures are logged and not shown.
                SendAlert("New Member For GALLENEX Mailing List"
                         , "Please add the following email address to the GALLENEX List: <br /><br /><strong>" + txtEmail.Text + "</strong><br /><br />-=GALLENEX<br /><br />"
                         );
            }

            lblStatus.Text = strMsg;
            statusContainer.Visible = true;
            // The form is hidden after any message from AddMember, including the duplicate and
            // failure messages.
            membercontainer.Visible = false;
        }

        private void SetStatus(string msg )
        {
            lblStatus.Text = msg;
            statusContainer.Visible = true;
        }
        /// <summary>
        /// Handlers call this first, so a status message from an earlier postback, kept in view
        /// state, does not linger.
        /// </summary>
        private void ClearStatus()
        {

            lblStatus.Text = string.Empty;
            statusContainer.Visible = false;
        }
        /// <summary>
        /// Reads two registry values under the local machine hive. "Material" is JSON holding the
        /// key, the server and the encrypted username and password; "CESettings" is JSON holding
        /// the display name and the from address. A missing registry key returns early and leaves
        /// the empty, non-null credentials object in place, so later sends do not try to load
        /// again.
        /// </summary>
        private void PopulateCreds()
        {

            string strPayload = string.Empty;
            string strSettings = string.Empty;

            // A fresh, empty credentials object is assigned before the registry is read. If reading
            // throws, it is set back to null so that the next send loads it again.
            Util.SMTPCredentials = new CyleBex.AppCredentials();

            try
            {
                // The process needs read access to this local machine key; a missing key returns
                // null and is handled below.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(name: "Software\\CyleBex\\GALLENEX");

                if (rk == null)
                {
                    SetStatus("Credentials Error. Service Admin: Run the Configurator to resolve this.");
                    Logger.AppendLog(" !! [ERROR] - PopulateCredentials Failed. Likely cause: Service Admin has not run the Configurator.");
                    return;
                }

                var materialValue = rk.GetValue("Material");
                var settingsValue = rk.GetValue("CESettings");

                // Without this value the server, username and password stay unset on the
                // credentials object.
                if (materialValue != null)
                {

                    strPayload = materialValue.ToString();

                    dynamic payload = JsonConvert.DeserializeObject(strPayload);

                    Util.SMTPCredentials.PSKey = payload["PSKey"];
                    Util.SMTPCredentials.Server = payload["Server"];

                    string strUsername = payload["SMTPUsername"];
                    string strPassword = payload["SMTPPassword"];

                    // One helper decrypts both values in turn: the key is set once, then Payload
                    // is swapped and Output is read after each Decrypt, so each Output must be
                    // read before the next Payload is set.
                    Utils ut = new Utils();
                    ut.pskey = Util.SMTPCredentials.PSKey;
                    ut.Payload = strUsername;
                    ut.Decrypt();
                    Util.SMTPCredentials.SMTPUsername = ut.Output;

                    ut.Payload = strPassword;
                    ut.Decrypt();
                    Util.SMTPCredentials.SMTPPassword = ut.Output;

                }

                // Without this value the display name and from address stay unset, which SendAlert
                // relies on for its recipient.
                if (settingsValue != null)
                {

                    strSettings = settingsValue.ToString();

                    dynamic settings = JsonConvert.DeserializeObject(strSettings);

                    Util.SMTPCredentials.DisplayName = settings["CEDisplayName"];
                    Util.SMTPCredentials.FromAddress = settings["CEFromAddress"];
                }


            }
            catch (Exception ex)
            {

                Logger.AppendLog("!!ERROR (PopulateCreds): " + ex.Message);
                // Setting null here, unlike the early return above, makes the next send try
                // loading again.
                Util.SMTPCredentials = null;
            }

        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                Logger.AppendLog("! [warning] Invalid Email: " + email);
                return false;
            }
        }

        /// <summary>
        /// Example: "Abcdefg1!" has 9 characters, an upper, a lower, a digit and "!", so it passes;
        /// "Abcdefg1?" fails because "?" is not in the special set.
        /// </summary>
        private bool IsValidPassword(string password)
        {
            if (password.Length < 8) return false;

            // check for capital letter, lower case letter, number, 
            // special characater, and no white space
            if (!password.Any(char.IsUpper)) return false;
            if (!password.Any(char.IsLower)) return false;
            if (!password.Any(char.IsDigit)) return false;

            if (password.Any(char.IsWhiteSpace)) return false;

            // The allowed specials are * @ ! $ # % ~ _ and -; the trailing hyphen is a literal
            // character in the class.
            Regex regex = new Regex(@"[*@!$#%~_-]");

            if (!regex.IsMatch(password))
            {
                Logger.AppendLog("!Invalid Password Warning: password lacks a special character.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Builds an HTML message with From and Reply-To taken from the credentials, adds only
        /// recipients that pass IsValidEmail, wraps the body in a header, body and footer block,
        /// and sends it over SMTP. All failures are logged and not thrown, so callers cannot tell
        /// whether the mail went out.
        /// </summary>
        private void SendEmail(List<string> lstToRecipients, string subject, string body, List<string> lstBCCRecipients = null, List<string> lstCCRecipients = null)
        {
            // Logging does not stop the method: a null list later throws in the first foreach and
            // an empty list throws at lstToRecipients[0], and both land in the catch below.
            if (lstToRecipients == null || lstToRecipients.Count == 0)
            {
                Logger.AppendLog($"!! [ERROR] (SendEmail): No To Recipients Provided. Message Subject: {subject} - Message Body: {body}");
            }

            // Loads credentials on first use; if loading fails they stay null and the From line
            // below throws into the catch.
            if (Util.SMTPCredentials == null)
            {
                PopulateCreds();
                Logger.AppendLog("[info]: Populated SMTP Credentials.");
            }


            try
            {

                var message = new MimeMessage();
                var bodyBuilder = new BodyBuilder();

                message.From.Add(new MailboxAddress(Util.SMTPCredentials.DisplayName, Util.SMTPCredentials.FromAddress));
                message.ReplyTo.Add(new MailboxAddress(Util.SMTPCredentials.DisplayName, Util.SMTPCredentials.FromAddress));

                foreach (string s in lstToRecipients)
                {
                    if (IsValidEmail(s))
                    {
                        message.To.Add(MailboxAddress.Parse(s));
                    }
                }

                if (lstCCRecipients != null && lstCCRecipients.Count > 0)
                {
                    foreach (string s in lstCCRecipients)
                    {
                        if (IsValidEmail(s))
                        {
                            message.Cc.Add(MailboxAddress.Parse(s));
                        }
                    }
                }
                if (lstBCCRecipients != null && lstBCCRecipients.Count > 0)
                {
                    foreach (string s in lstBCCRecipients)
                    {
                        if (IsValidEmail(s))
                        {
                            message.Bcc.Add(MailboxAddress.Parse(s));
                        }
                    }
                }

                message.Subject = subject;

                string strRecipients = string.Empty;

                // One recipient is shown bare; several are joined with each followed by a break,
                // e.g. ["a@x","b@x"] gives "a@x<br />b@x<br />".
                if (lstToRecipients.Count > 1)
                {
                    foreach (string s in lstToRecipients)
                    {
                        strRecipients += s + "<br />";
                    }
                }

                string strShowRecips = "";

                if (!string.IsNullOrEmpty(strRecipients))
                {
                    strShowRecips = strRecipients;
                }
                else
                {
                    strShowRecips = lstToRecipients[0];
                }

                string Header = "<div style='width:100%;text-align:center;background-color:#efefef;border:solid 10px #efefef;border-radius:5px;font-size:small'>" +
                        "This messsage was sent to:<br /><strong>" +
                        strShowRecips +
                        "</strong>" +
                       "</div>";

                string Body = "<div style='margin-top:16px;text-align:left;vertical-align:top;width:100%;color:#222222;background-color:#efefef;border:solid 10px #efefef;font-size:medium'>" +
                       body +
                       "</div>";

                string Footer = "<div style='margin-top:16px;margin-left:auto;margin-right:auto;border:solid 10px #efefef;background-color:#efefef;text-align:center;vertical-align:middle;font-size:x-small;font-weight:normal'>" +
                        "Copyright &copy;" + DateTime.Now.Year.ToString() + " <a href='https://profile.example/'>Jordan Reese</a>, All Rights Reserved." +
                        "</div>";

                // The caller's body is inserted as HTML without encoding, so callers must supply
                // markup, as SendAlert does.
                bodyBuilder.HtmlBody = Header + Body + Footer;

                message.Body = bodyBuilder.ToMessageBody();

                using var client = new MailKit.Net.Smtp.SmtpClient();

                // Port 465 with useSsl true starts TLS as soon as the connection opens, before
                // authenticating.
                client.Connect(Util.SMTPCredentials.Server, 465, useSsl: true);
                client.Authenticate(Util.SMTPCredentials.SMTPUsername, Util.SMTPCredentials.SMTPPassword);
                client.Send(message);
                // Passing true sends QUIT to close the session cleanly before the client is
                // disposed.
                client.Disconnect(true);

                Logger.AppendLog("[info]: Messsage sent successfully.");

            }
            catch (Exception ex)
            {

                Logger.AppendLog(" !! [ERROR] 200 (SendEmail): " + ex.Message);
            }
           
        }
       

        /// <summary>
        /// Runs the same send on a new thread so the calling request does not wait; errors inside
        /// the thread are logged with code 100, and errors creating or starting it with code 200.
        /// </summary>
        private void SendEmailThreaded(List<string> lstToRecipients, string subject, string body, List<string> lstBCCRecipients = null, List<string> lstCCRecipients = null)
        {
            try
            {
                Thread sendEmailThread = new Thread(() =>
                {
                    try
                    {
                        if(Util.SMTPCredentials == null)
                        {
                            PopulateCreds();
                            Logger.AppendLog("SMTPCredentials not found. Had to populate them.");
                        }
                        
                        string strFromAddr = Util.SMTPCredentials.FromAddress;

                        SendEmail(lstToRecipients, subject, body, lstBCCRecipients, lstCCRecipients);
                    }
                    catch (Exception ex)
                    {
                        Logger.AppendLog($"!! [ERROR] 100 (SendEmailThreaded): {ex.Message}");
                    }
                    
                });

                sendEmailThread.Start();

            }
            catch (Exception ex)
            {

                Logger.AppendLog($"!! [ERROR] 200 (SendEmailThreaded): {ex.Message}");
            }

        }


        /// <summary>
        /// Alerts go to the configured from address itself, with a bold prefix added to the body.
        /// If credentials cannot be loaded, reading FromAddress throws and the alert is only
        /// logged.
        /// </summary>
        private void SendAlert(string subject, string body)
        {
            try
            {
                if (Util.SMTPCredentials == null)
                {
                    PopulateCreds();
                    Logger.AppendLog("[info]: Populated SMTP Credentials.");
                }

                string strFromAddr = Util.SMTPCredentials.FromAddress;


                body = "<strong>GALLENEX Alert:</strong><br />" +
                        body;


                // The single-entry list gives SendEmail exactly one To recipient, so the header
                // shows that address bare.
                List<string> lstToStrings = new List<string>
                {
                    strFromAddr
                };

                SendEmail(lstToStrings, subject, body, null, null);
            }
            catch (Exception ex)
            {
                Logger.AppendLog($"!! [ERROR] 100 (SendAlert): {ex.Message}");
            }
        }

        protected void lnkHome_Click(object sender, EventArgs e)
        {
            // Redirecting to the site root drops postback state, so Page_Load runs as a fresh load
            // and ClearState restores the starting layout.
            Response.Redirect("./");
        }

  

        protected void lnkContact_Click(object sender, EventArgs e)
        {
            ClearStatus();
            contactsection.Visible = true;
        }

        /// <summary>
        /// Collapses articles 1 to 3 and restores their "more" links; article 0 is left as it is,
        /// so callers handle it themselves.
        /// </summary>
        private void ResetArticles()
        {
            article1.Visible = false;
            article2.Visible = false;
            article3.Visible = false;

            lnkArticle1More.Visible = true;
            lnkArticle1Close.Visible = false;

            lnkArticle2More.Visible = true;
            lnkArticle2Close.Visible = false;

            lnkArticle3More.Visible = true;
            lnkArticle3Close.Visible = false;

        }



        /// <summary>
        /// Opening article 0 collapses articles 1 to 3 through ResetArticles.
        /// </summary>
        protected void lnkArticle0More_Click(object sender, EventArgs e)
        {
            ClearStatus();

            ResetArticles();

            article0.Visible = true;
            lnkArticle0More.Visible = false;
            lnkArticle0Close.Visible = true;
        }

        /// <summary>
        /// Opening article 1 collapses 2 and 3 but leaves article 0 open if it was open.
        /// </summary>
        protected void lnkArticle1More_Click(object sender, EventArgs e)
        {
            ClearStatus();

            ResetArticles();

            article1.Visible = true;
            lnkArticle1More.Visible = false;
            lnkArticle1Close.Visible = true;
        }

        protected void lnkArticle2More_Click(object sender, EventArgs e)
        {
            ClearStatus();
            ResetArticles();

            article2.Visible = true;
            lnkArticle2More.Visible = false;
            lnkArticle2Close.Visible = true;
        }

        protected void lnkArticle3More_Click(object sender, EventArgs e)
        {
            ClearStatus();
            ResetArticles();

            article3.Visible = true;
            lnkArticle3More.Visible = false;
            lnkArticle3Close.Visible = true;
        }

        /// <summary>
        /// Close handlers change only their own article and links; the other panels stay as they
        /// were.
        /// </summary>
        protected void lnkArticle0Close_Click(object sender, EventArgs e)
        {
            ClearStatus();

            article0.Visible = false;
            lnkArticle0More.Visible = true;
            lnkArticle0Close.Visible = false;
        }

        protected void lnkArticle1Close_Click(object sender, EventArgs e)
        {
            ClearStatus();

            article1.Visible = false;
            lnkArticle1More.Visible = true;
            lnkArticle1Close.Visible = false;
        }

        protected void lnkArticle2Close_Click(object sender, EventArgs e)
        {
            ClearStatus();

            article2.Visible = false;
            lnkArticle2More.Visible = true;
            lnkArticle2Close.Visible = false;
        }

        protected void lnkArticle3Close_Click(object sender, EventArgs e)
        {
            ClearStatus();

            article3.Visible = false;
            lnkArticle3More.Visible = true;
            lnkArticle3Close.Visible = false;
        }

        protected void lnkABout_Click(object sender, EventArgs e)
        {
            // ClearState runs first, so opening About also hides contact and every article and
            // clears the email field before the about section is shown.
            ClearState();
            about.Visible = true;

        }

        /// <summary>
        /// Only the about section is hidden; whatever else was visible stays as it was.
        /// </summary>
        protected void btnAboutClose_Click(object sender, EventArgs e)
        {
            ClearStatus();
            about.Visible = false;
        }
    }
}

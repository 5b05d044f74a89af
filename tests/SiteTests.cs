/*
 * Exercises the running site end to end through Browser, which keeps cookies and the last page's
 * HTML so that each Click or Submit posts back that page's hidden fields. Sign-up checks go
 * through SignUp, which loads the home page and posts the form. Alerts then polls the mail folder
 * named by GALLENEX_MAILDIR for messages containing the address. Every sign-up uses FreshAddress,
 * so members stored by earlier runs never collide. One check renames that mail folder to force a
 * send failure, then reads the shared log under the common application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace gallenex.Tests
{
    /// <summary>
    /// Each job of the page, through the site that ./run.sh test starts on https://localhost/.
    /// </summary>
    public class SiteTests
    {
        /// <summary>
        /// The exact texts the page shows for each sign-up outcome; a change in the page's wording
        /// must be copied here.
        /// </summary>
        private const string Added = "Your email address was added to our mailing list. Thanks!";
        private const string Duplicate = "You are already on the mailing list.";
        private const string Invalid = "Sorry, this seems to be an invalid e-mail address. Please correct this.";
        /// <summary>
        /// Path.Combine throws on null, so an unset GALLENEX_MAILDIR fails type initialisation and
        /// with it every check in the class.
        /// </summary>
        private static readonly string NewMailFolder = Path.Combine(Environment.GetEnvironmentVariable("GALLENEX_MAILDIR"), "new");

        private static string FreshAddress(string name = "member")
        {
            // ToString("N") gives 32 lowercase hex digits; keeping 12 still makes each address
            // unique across runs.
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@example.org";
        }

        private static Browser SignUp(string email)
        {
            var browser = new Browser();
            browser.Get("https://localhost/");
            // Submit adds btnEmail to the two inputs, and Post then adds the page's hidden fields
            // without overwriting keys already given.
            browser.Submit("btnEmail", "Sign up", new Dictionary<string, string> { ["txtName"] = "Ann", ["txtEmail"] = email });
            return browser;
        }

        /// <summary>The alerts in the SMTP stand-in's Maildir that name the address, waiting up to the timeout for one.</summary>
        private static List<string> Alerts(string email, int seconds = 15)
        {
            List<string> found = new List<string>();
            // Polls every 500 ms up to seconds*2 times (15 s gives 30 tries) and stops at the
            // first poll that finds any match.
            for (int i = 0; i < seconds * 2 && found.Count == 0; i++)
            {
                Thread.Sleep(500);
                // The folder can be missing while the failure check has moved it away; that poll
                // then simply finds nothing.
                if (Directory.Exists(NewMailFolder))
                {
                    // Any file whose text contains the address matches, whether it appears in a
                    // header or in the body.
                    found = Directory.GetFiles(NewMailFolder).Select(File.ReadAllText).Where(text => text.Contains(email)).ToList();
                }
            }
            return found;
        }

        [Fact]
        public void HomePageShowsTimestampWithSectionsClosed()
        {
            var browser = new Browser();
            Assert.Equal(HttpStatusCode.OK, browser.Get("https://localhost/").StatusCode);
            Assert.Matches("Last Synchronized: \\S+", browser.Html);
            Assert.Contains("id=\"lnkArticle3More\"", browser.Html);
            // A first GET shows no article, about or contact section; each one appears only after
            // its postback.
            Assert.DoesNotContain("id=\"article0\"", browser.Html);
            Assert.DoesNotContain("id=\"about\"", browser.Html);
            Assert.DoesNotContain("id=\"contactsection\"", browser.Html);
            // The social buttons open fixed profiles through window.open, and &#39; is the
            // HTML-encoded single quote.
            Assert.Contains("onclick=\"javascript:window.open(&#39;https://truthsocial.com/@examplegroup&#39;);\"", browser.Html);
            Assert.Contains("onclick=\"javascript:window.open(&#39;https://twitter.com/examplelead&#39;);\"", browser.Html);
        }

        [Fact]
        public void HttpIsRedirectedToHttps()
        {
            // Redirects are not followed, so the 302 and its Location header reach the assert
            // directly.
            var response = new Browser(followRedirects: false).Get("http://localhost/");
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.StartsWith("https://localhost/", response.Headers.Location.ToString());
        }

        [Fact]
        public void PageIsServedWithAndWithoutExtension()
        {
            var browser = new Browser(followRedirects: false);
            // A 200 without redirects shows the extensionless path is served directly, not bounced
            // to the .aspx form.
            Assert.Equal(HttpStatusCode.OK, browser.Get("https://localhost/Default").StatusCode);
            Assert.Contains("Last Synchronized:", browser.Html);
            Assert.Equal(HttpStatusCode.OK, browser.Get("https://localhost/Default.aspx").StatusCode);
            Assert.Contains("Last Synchronized:", browser.Html);
        }

        [Fact]
        public void NewSignupIsStoredAndAlertsTheOrganisers()
        {
            string email = FreshAddress();
            var browser = SignUp(email);
            Assert.Contains(Added, browser.Html);
            // After a successful sign-up the form container is no longer rendered.
            Assert.DoesNotContain("id=\"membercontainer\"", browser.Html);

            string alert = Assert.Single(Alerts(email));
            Assert.Contains("Subject: New Member For GALLENEX Mailing List", alert);
            // Regex.Escape is needed because the configured sender address contains dots.
            Assert.Matches("To: .*" + Regex.Escape(Environment.GetEnvironmentVariable("GALLENEX_FROM")), alert);

            // When the mail server fails the message (its Maildir has lost new/), the log says so.
            string failed = FreshAddress();
            // Without new/ the mail server cannot deliver, yet the page still reports the address
            // as added.
            Directory.Move(NewMailFolder, NewMailFolder + ".away");
            try
            {
                Assert.Contains(Added, SignUp(failed).Html);
            }
            finally
            {
                // Restoring the folder in finally keeps later polls of Alerts working even if the
                // assert fails.
                Directory.Move(NewMailFolder + ".away", NewMailFolder);
            }
            string log = File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\GALLENEX\gallenex.log");
            // Cutting the log at this member's line ignores earlier sends; if the line is missing,
            // IndexOf gives -1 and Substring throws.
            string sendLines = log.Substring(log.IndexOf("New Member: " + failed));
            Assert.Contains("(SendEmail): ", sendLines);
            // The literal must match the success text the page logs, character for character.
            Assert.DoesNotContain("Messsage sent successfully.", sendLines);
        }

        [Fact]
        public void SecondSignupOfAnAddressIsSkippedWithoutAlert()
        {
            string email = FreshAddress();
            SignUp(email);
            // The first alert must have arrived before the repeat, so the recount compares against
            // a known single message.
            Assert.Single(Alerts(email));

            var browser = SignUp(email);
            Assert.Contains(Duplicate, browser.Html);
            Assert.DoesNotContain("id=\"membercontainer\"", browser.Html);
            // Gives a wrongly sent second alert time to land before the recount; Alerts then waits
            // at least another 500 ms.
            Thread.Sleep(3000);
            Assert.Single(Alerts(email));
        }

        [Fact]
        public void InvalidAddressShowsMessageAndKeepsForm()
        {
            var browser = SignUp("not-an-address");
            Assert.Contains(Invalid, browser.Html);
            // A rejected address leaves the form on the page so it can be corrected.
            Assert.Contains("id=\"membercontainer\"", browser.Html);
        }

        [Fact]
        public void AddressRulesRejectDisplayNamesAndMatchExactText()
        {
            // MailAddress parses the display name away, so the address differs from the text typed.
            // (The form "Ann <address>" is refused before the page by ASP.NET's request validation.)
            Assert.Contains(Invalid, SignUp("\"Ann\" " + FreshAddress()).Html);

            // The duplicate check compares exact text: the same address in other letter case is new.
            string email = FreshAddress("Case");
            Assert.Contains(Added, SignUp(email).Html);
            // Only the "Case" prefix changes, because the GUID digits are already lowercase; the
            // differing text is stored as a new member.
            Assert.Contains(Added, SignUp(email.ToLowerInvariant()).Html);
        }

        [Fact]
        public void NavigationShowsContactAndAboutAndGoesHome()
        {
            var browser = new Browser(followRedirects: false);
            browser.Get("https://localhost/");
            string firstTime = Regex.Match(browser.Html, "Last Synchronized: [^<]+").Value;

            browser.Click("lnkContact");
            Assert.Contains("id=\"contactsection\"", browser.Html);

            // Waiting over a second lets the timestamp on the next postback differ in text from
            // the one captured first.
            Thread.Sleep(1100);
            // The control name keeps its odd letter case and must match it exactly.
            browser.Click("lnkABout");
            Assert.Contains("id=\"about\"", browser.Html);
            Assert.DoesNotContain("id=\"contactsection\"", browser.Html);
            Assert.NotEqual(firstTime, Regex.Match(browser.Html, "Last Synchronized: [^<]+").Value);

            browser.Submit("btnAboutClose", "Close");
            Assert.DoesNotContain("id=\"about\"", browser.Html);

            var home = browser.Click("lnkHome");
            Assert.Equal(HttpStatusCode.Found, home.StatusCode);
            // The Location may be relative, so it is resolved against the request URI before being
            // compared with the site root.
            Assert.Equal("https://localhost/", new Uri(home.RequestMessage.RequestUri, home.Headers.Location).ToString());
        }

        [Fact]
        public void ArticlesOpenOneAtATimeAndClose()
        {
            var browser = new Browser();
            browser.Get("https://localhost/");

            browser.Click("lnkArticle1More");
            Assert.Contains("id=\"article1\"", browser.Html);
            Assert.Contains("id=\"lnkArticle1Close\"", browser.Html);
            Assert.DoesNotContain("id=\"lnkArticle1More\"", browser.Html);

            // Opening a second article closes the first and restores its More link.
            browser.Click("lnkArticle2More");
            Assert.Contains("id=\"article2\"", browser.Html);
            Assert.DoesNotContain("id=\"article1\"", browser.Html);
            Assert.Contains("id=\"lnkArticle1More\"", browser.Html);

            browser.Click("lnkArticle2Close");
            Assert.DoesNotContain("id=\"article2\"", browser.Html);
            Assert.Contains("id=\"lnkArticle2More\"", browser.Html);
        }
    }
}

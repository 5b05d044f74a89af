using System;

namespace gallenex
{
    /// <summary>
    /// State shared by every request of the site.
    /// </summary>
    public static class Util
    {
        public static string MobileBrowserStatus = string.Empty;

        // Null until the first send loads the credentials through PopulateCreds.
        public static CyleBex.AppCredentials SMTPCredentials = null;

        public static string GetTimestamp()
        {
            return DateTime.Now.ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace gallenex.Tests
{
    /// <summary>
    /// Drives the running site as a browser does: keeps cookies, and posts the page's hidden
    /// fields back with each click.
    /// </summary>
    public class Browser
    {
        private readonly HttpClient _client;
        private Uri _url;

        public string Html { get; private set; }

        public Browser(bool followRedirects = true)
        {
            var handler = new HttpClientHandler
            {
                CookieContainer = new CookieContainer(),
                AllowAutoRedirect = followRedirects,
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            };
            _client = new HttpClient(handler);
        }

        public HttpResponseMessage Get(string url)
        {
            return Keep(_client.GetAsync(url).Result);
        }

        /// <summary>A LinkButton: posts the form with __EVENTTARGET set to its name.</summary>
        public HttpResponseMessage Click(string target)
        {
            return Post(new Dictionary<string, string> { ["__EVENTTARGET"] = target });
        }

        /// <summary>A Button: posts the form with the button's own name and value.</summary>
        public HttpResponseMessage Submit(string button, string value, Dictionary<string, string> inputs = null)
        {
            var fields = inputs ?? new Dictionary<string, string>();
            fields[button] = value;
            return Post(fields);
        }

        private HttpResponseMessage Post(Dictionary<string, string> fields)
        {
            foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
            {
                fields.TryAdd(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value));
            }
            string action = Regex.Match(Html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value;
            return Keep(_client.PostAsync(new Uri(_url, WebUtility.HtmlDecode(action)), new FormUrlEncodedContent(fields)).Result);
        }

        private HttpResponseMessage Keep(HttpResponseMessage response)
        {
            _url = response.RequestMessage.RequestUri;
            Html = response.Content.ReadAsStringAsync().Result;
            return response;
        }
    }
}

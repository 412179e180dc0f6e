/*
 * Drives the running web example over HTTP as a browser would, posting WebForms forms rebuilt from
 * the returned HTML. The site root is found by walking up from the test binaries to the folder
 * holding scripts/web.conf, whose WEB_HOST and WEB_PORT lines give the base address. A Browser
 * keeps its cookies across requests and remembers the last response and HTML; Post rebuilds the
 * form from that HTML and sends it to the last response's address, so a Get has to come first.
 * Some tests compare the log's count of Unregistered entries before and after an action to see
 * whether it reached the log.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The presentation layer through the running web example (scripts/web.sh serves it where scripts/web.conf says).
    /// </summary>
    public class WebJobsTests
    {
        /// <summary>
        /// Walks up from the base directory, one parent at a time, until a folder contains
        /// scripts/web.conf.
        /// </summary>
        private static string Root
        {
            get
            {
                DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "scripts", "web.conf")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>A browser's session: its cookies, and the last page, whose form it posts back.</summary>
        private class Browser
        {
            /// <summary>
            /// One container per Browser carries the session cookie, so a login made by LoggedIn
            /// holds for later requests of that instance.
            /// </summary>
            private readonly CookieContainer cookies = new CookieContainer();
            /// <summary>
            /// Response and Html hold the last page; tests overwrite Html to post back an earlier
            /// form.
            /// </summary>
            public HttpWebResponse Response;
            public string Html;

            private static string Site
            {
                get
                {
                    string conf = File.ReadAllText(Path.Combine(Root, "scripts", "web.conf"));
                    return string.Format("http://{0}:{1}/Web/", Regex.Match(conf, "WEB_HOST=(.*)").Groups[1].Value.Trim(), Regex.Match(conf, "WEB_PORT=(.*)").Groups[1].Value.Trim());
                }
            }

            public Browser Get(string page)
            {
                return Send(Site + page, null);
            }

            /// <summary>Posts the page's form back: its hidden fields, the control that raises the event (if any) and the given fields of the content.</summary>
            public Browser Post(string eventTarget, params string[] fields)
            {
                NameValueCollection form = new NameValueCollection();
                // The pattern expects the attributes in the order name, id, value; values are
                // HTML-decoded so that the state fields go back as the server sent them once
                // URL-encoded.
                foreach (Match hidden in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                    form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
                if (eventTarget != null)
                    form["__EVENTTARGET"] = "ctl00$main$" + eventTarget;
                // Fields come in name and value pairs, so "txtName", "Web" posts
                // ctl00$main$txtName=Web.
                for (int i = 0; i < fields.Length; i += 2)
                    form["ctl00$main$" + fields[i]] = fields[i + 1];
                StringBuilder body = new StringBuilder();
                // Each key and value is URL-encoded; the body keeps a trailing ampersand.
                foreach (string key in form.AllKeys)
                    body.AppendFormat("{0}={1}&", WebUtility.UrlEncode(key), WebUtility.UrlEncode(form[key]));
                // ResponseUri is the address after any redirect, so a post keeps the page's query
                // string, such as the list's filter.
                return Send(Response.ResponseUri.ToString(), body.ToString());
            }

            private Browser Send(string url, string body)
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = cookies;
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                // GetResponse follows redirects and throws for error statuses, so a failing page
                // ends the test here.
                Response = (HttpWebResponse)request.GetResponse();
                using (StreamReader reader = new StreamReader(Response.GetResponseStream()))
                    Html = reader.ReadToEnd();
                return this;
            }

            public string Page
            {
                // The path after redirects, e.g. /Web/Login.aspx when a page asked for without a
                // profile sends the browser to the login.
                get { return Response.ResponseUri.AbsolutePath; }
            }

            public string Text(string id)
            {
                // Reads a label's text by its client id, ctl00_main_ plus the server id, up to the
                // first tag; an absent span gives an empty string.
                return Regex.Match(Html, "<span id=\"ctl00_main_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;
            }
        }

        /// <summary>
        /// Gets the login page for its form, then posts the chosen decorator with the guest button.
        /// </summary>
        private static Browser LoggedIn(string decorator)
        {
            Browser browser = new Browser().Get("Login.aspx");
            return browser.Post(null, "cmbDecorator", decorator, "btnLogin", "Log in as Guest");
        }

        /// <summary>How many entries of the web example's log say "Unregistered".</summary>
        private static int Unregistered()
        {
            return BackEndJobsTests.Unregistered(Path.Combine(Root, "examples", "Web", "App_Data", "Logs"));
        }

        [Fact]
        public void WithoutAProfile_PagesSendToTheLogin_AfterItTheListRendersInTheMasterWithMenuAndDecoratedFrames()
        {
            Browser browser = new Browser().Get("OrdersList.aspx");
            Assert.Equal("/Web/Login.aspx", browser.Page);
            // The redirect carries unauthorized=true, and the login page shows no link to customer
            // editing.
            Assert.Equal("?unauthorized=true", browser.Response.ResponseUri.Query);
            Assert.Contains("Please log in first.", browser.Html);
            Assert.DoesNotContain("CustomerEdit.aspx", browser.Html);

            // The guest login must add Unregistered log entries and land the browser on the list
            // it first asked for.
            int logged = Unregistered();
            browser.Post(null, "cmbDecorator", "Xcode", "btnLogin", "Log in as Guest");
            Assert.Equal("/Web/OrdersList.aspx", browser.Page);
            Assert.Contains("<div id=\"ctl00_menu\"", browser.Html);
            Assert.Contains("href=\"CustomerEdit.aspx\">New customer</a>", browser.Html);
            // The decorator name prefixes the CSS classes of windows and frames, so each choice
            // changes the rendered classes.
            Assert.Contains("class=\"XcodeWindowTable\"", browser.Html);
            Assert.Contains("class=\"XcodeFrameTable\"", browser.Html);
            Assert.Contains("No orders to show.", browser.Html);
            Assert.True(Unregistered() > logged);

            Assert.Contains("class=\"rspFrameTable\"", LoggedIn("RSP").Html);
        }

        [Fact]
        public void ListPage_PagesSortsActsOnRowsAndFiltersFromTheQueryString()
        {
            Browser browser = LoggedIn("Xcode");

            // Clicking the first page link renders again with status OK and link ids suffixed by
            // their index.
            browser.Post("pager$pages$ctl00$lnkPage");
            Assert.Equal(HttpStatusCode.OK, browser.Response.StatusCode);
            Assert.Contains("id=\"ctl00_main_pager_pages_ctl00_lnkPage_0\"", browser.Html);

            browser.Post("grid$ctl01$lnkSortTotal");
            // Sorting by total adds -1 to the link id and puts an image after the header text.
            Assert.Matches("lnkSortTotal_-1\"[^>]*>Total</a><img ", browser.Html);

            browser.Post("grid$ctl01$lnkDeleteSelected");
            Assert.Equal("No row was selected for the action.", browser.Text("lblInformation"));

            browser.Post(null, "txtNote", "first", "btnSearch", "Search");
            // The search redirects with the filter in the query string, and the list puts the
            // value back into the note box.
            Assert.Equal("?Filter=1&f_Note=first", browser.Response.ResponseUri.Query);
            Assert.Contains("value=\"first\"", browser.Html);
        }

        [Fact]
        public void Export_AnswersExcelWordOrHtml_FromTheTemplate()
        {
            Browser browser = LoggedIn("Xcode").Get("OrdersList.aspx?Filter=1&f_Note=first");
            string list = browser.Html;

            string[] formats = { "Excel", "Word", "Html" };
            // Plain HTML has an empty content type and no Content-Disposition header, while the
            // two document formats go out as attachments named Report.
            string[] types = { "application/vnd.ms-excel", "application/vnd.ms-word", "" };
            string[] attachments = { "attachment; filename=\"Report.xls\"", "attachment; filename=\"Report.doc\"", null };
            for (int i = 0; i < formats.Length; i++)
            {
                // Html is reset to the list each time because an export's body has no form to post
                // back.
                browser.Html = list;
                browser.Post(null, "btn" + formats[i], formats[i]);
                Assert.Equal(types[i], browser.Response.ContentType);
                Assert.Equal(attachments[i], browser.Response.Headers["Content-Disposition"]);
                // Every format renders the same template: title, filter values, collapsed borders
                // and column headers, with no select-all box and no form.
                Assert.StartsWith("<html>", browser.Html);
                Assert.Contains("<h1>Orders</h1>", browser.Html);
                Assert.Matches(">Note:</td><td[^>]*>first</td>", browser.Html);
                Assert.Contains("border-collapse: collapse;", browser.Html);
                Assert.Contains("<th scope=\"col\">Total</th>", browser.Html);
                Assert.DoesNotContain("chkSelectAll", browser.Html);
                Assert.DoesNotContain("<form", browser.Html);
            }
        }

        [Fact]
        public void EditPage_ShowsTheValidatorsMessages_AndSavesOnlyValidInput_WhichTheLicenceCheckRefuses()
        {
            Browser browser = LoggedIn("RSP").Get("CustomerEdit.aspx");
            // The form is kept so each attempt posts a fresh copy, not the page that showed the
            // previous errors.
            string form = browser.Html;
            int logged = Unregistered();

            // An empty name trips the required validator and shows no save error.
            browser.Post(null, "txtName", "", "btnSave", "Save");
            Assert.Equal("The name is required.", browser.Text("valName"));
            Assert.Equal(string.Empty, browser.Text("lblError"));

            browser.Html = form;
            browser.Post(null, "txtName", "Web", "txtEmail", "a@example.org", "txtEmailAgain", "b@example.org", "btnSave", "Save");
            Assert.Equal("The e-mail addresses differ.", browser.Text("valEmail"));
            // Differing addresses stop the save before anything reaches the log.
            Assert.Equal(logged, Unregistered());

            browser.Html = form;
            browser.Post(null, "txtName", "Web", "txtEmail", "a@example.org", "txtEmailAgain", "a@example.org", "btnSave", "Save");
            // Valid input reaches the save, which fails and adds exactly one Unregistered entry to
            // the log.
            Assert.Equal("The customer was not saved: the log says why.", browser.Text("lblError"));
            Assert.Equal(logged + 1, Unregistered());
        }
    }
}

/*
 * Tests presentation helpers, each in its own AppDomain because System.Web sets up its
 * configuration once touched. Pager's page window is checked with worked numbers.
 * AWSiteMapProvider's menu filtering follows the user in the session, and AW validators are run on
 * a bare Page. ParentPage.FindControlRecursive is searched over a small control tree. Small helper
 * types give the filtering test a user with module rights, and RulesPage gives
 * FindControlRecursive a page to run on.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenlaRa.BusinessLayer;
using RenlaRa.Common;
using RenlaRa.Common.Security;
using RenlaRa.PresentationLayer;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// Rules the presentation jobs rest on: page numbers, site map filtering, validators, FindControlRecursive.
    /// </summary>
    public class PresentationRulesTests
    {
        /// <summary>
        /// Turns the two out values into {first, last} so the expectations can be compared as
        /// arrays.
        /// </summary>
        private static int[] DisplayPages(int current, int total, int display)
        {
            int first, last;
            Pager.GetFirstAndLastDisplayPageNumbers(current, total, display, out first, out last);
            return new[] { first, last };
        }

        [Fact]
        public void Pager_CentresTheCurrentPage_WithinTheFirstAndLastPages()
        {
            // System.Web sets up its own configuration once touched: in a domain of its own
            IsolatedDomain.Run("", () =>
            {
                // Current 10 of 20 with 5 shown gives 8..12, two pages on each side. With 6 shown
                // the extra page goes after: 8..13.
                Assert.Equal(new[] { 8, 12 }, DisplayPages(10, 20, 5));
                Assert.Equal(new[] { 8, 13 }, DisplayPages(10, 20, 6));
                // Near the ends the window shifts instead of shrinking: page 1 gives 1..5, page 20
                // gives 16..20. With only 3 pages it is cut to 1..3.
                Assert.Equal(new[] { 1, 5 }, DisplayPages(1, 20, 5));
                Assert.Equal(new[] { 16, 20 }, DisplayPages(20, 20, 5));
                Assert.Equal(new[] { 1, 3 }, DisplayPages(2, 3, 5));
            });
        }

        /// <summary>The example user: authorized for the modules it names only.</summary>
        private class ModuleUser : IUser
        {
            private readonly string[] modules;
            public ModuleUser(params string[] modules) { this.modules = modules; }
            /// <summary>
            /// A module counts as authorized only if its key is one of those given to the
            /// constructor.
            /// </summary>
            public bool IsUserAuthorizedForModule(string key) { return Array.IndexOf(modules, key) >= 0; }
            public IRole[] Roles { get { return new IRole[0]; } }
            public string UserName { get { return "user"; } }
            public string UserId { get { return "user"; } }
            public IRole DefaultRole { get { return null; } }
            public bool ChangePassword(string currentPassword, string newPassword) { return false; }
        }

        private class Profile : IUserProfile
        {
            public RenlaRa.Common.UI.IDecorator Decorator { get; set; }
            public IUser User { get; set; }
        }

        private static AWSiteMapProvider SiteMap(bool filtrationIgnored)
        {
            // Rewritten on every call into the base directory. orders and customer need
            // authorization, help needs only authentication, Login needs neither, and hidden is
            // not a menu item.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "/Rules.sitemap",
                "<siteMap resourceClass='GeneralResource'><siteMapNode name='Home'><!-- the menu -->"
                + "<siteMapNode name='orders' url='~/OrdersList.aspx' /><siteMapNode name='customer' url='~/CustomerEdit.aspx' />"
                + "<siteMapNode name='help' url='~/Help.aspx' ignoreAuthorization='true' /><siteMapNode name='Login' url='~/Login.aspx' ignoreAuthorization='true' ignoreAuthentication='true' />"
                + "<siteMapNode name='hidden' url='~/Hidden.aspx' isMenuItem='false' /></siteMapNode></siteMap>");
            AWSiteMapProvider provider = new AWSiteMapProvider();
            NameValueCollection attributes = new NameValueCollection();
            attributes["siteMapFile"] = "/Rules.sitemap";
            // bool.ToString gives "True" or "False".
            attributes["filtrationIgnoredFlag"] = filtrationIgnored.ToString();
            provider.Initialize("rules", attributes);
            return provider;
        }

        /// <summary>The menu's items (as a menu reads them), then the node found for a page's address with parameters.</summary>
        private static string[] Menu(AWSiteMapProvider provider)
        {
            // Reads the menu through the provider, so the user's filtering applies.
            SiteMapNodeCollection nodes = provider.RootNode.ChildNodes;
            string[] keys = new string[nodes.Count + 1];
            for (int i = 0; i < nodes.Count; i++)
                keys[i] = nodes[i].Key;
            // The address has "&x=1" after the page. The test expects it to still resolve to the
            // orders node once orders is visible, and to give "-" when it is not.
            SiteMapNode found = provider.FindSiteMapNode("/app/OrdersList.aspx&x=1");
            keys[nodes.Count] = found == null ? "-" : found.Key;
            return keys;
        }

        [Fact]
        public void SiteMap_ShowsOnlyWhatTheUserMayOpen()
        {
            // System.Web sets up its own configuration once touched: in a domain of its own
            IsolatedDomain.Run("", () =>
            {
                // A request under /app/ with an in-process session, so SessionRepository has a
                // session to hold the user profile.
                HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/app/", ""), new HttpResponse(new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("session", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                HttpContext.Current = context;
                try
                {
                    AWSiteMapProvider provider = SiteMap(false);
                    // With no user only Login shows and the orders address is not found. With the
                    // orders module, orders and help show too, but customer does not.
                    Assert.Equal(new[] { "Login", "-" }, Menu(provider));
                    SessionRepository.Instance.UserProfile = new Profile { User = new ModuleUser("orders") };
                    Assert.Equal(new[] { "orders", "help", "Login", "orders" }, Menu(provider));

                    SessionRepository.Instance.UserProfile = null;
                    // With filtration ignored every menu item shows even without a user; hidden is
                    // still left out because it is not a menu item.
                    Assert.Equal(new[] { "orders", "customer", "help", "Login", "orders" }, Menu(SiteMap(true)));
                }
                finally
                {
                    // Cleared so the fake context does not outlive this test inside the domain.
                    HttpContext.Current = null;
                }
            });
        }

        /// <summary>
        /// The validator is always pointed at "input", and "second" is there for ControlToCompare.
        /// All three controls sit on one page so the IDs resolve in the same naming container.
        /// </summary>
        private static bool Validate(BaseValidator validator, string text, string other)
        {
            Page page = new Page();
            TextBox input = new TextBox { ID = "input", Text = text };
            TextBox second = new TextBox { ID = "second", Text = other };
            validator.ControlToValidate = "input";
            page.Controls.Add(input);
            page.Controls.Add(second);
            page.Controls.Add(validator);
            validator.Validate();
            return validator.IsValid;
        }

        [Fact]
        public void Validators_RequireText_AndCompareWithTheOtherControlOrTheValue()
        {
            // System.Web sets up its own configuration once touched: in a domain of its own
            IsolatedDomain.Run("", () =>
            {
                // An empty text fails the required check; any text passes.
                Assert.False(Validate(new AWRequiredFieldValidator(), "", null));
                Assert.True(Validate(new AWRequiredFieldValidator(), "x", null));

                // ControlToCompare compares with the other box's text, ValueToCompare with a fixed
                // value; only equal strings pass.
                Assert.True(Validate(new AWCompareValidator { ControlToCompare = "second" }, "a@b", "a@b"));
                Assert.False(Validate(new AWCompareValidator { ControlToCompare = "second" }, "a@b", "c@d"));
                Assert.True(Validate(new AWCompareValidator { ValueToCompare = "yes" }, "yes", null));
                Assert.False(Validate(new AWCompareValidator { ValueToCompare = "yes" }, "no", null));
            });
        }

        /// <summary>
        /// A bare page that meets IPage with fixed or null members, just to reach
        /// ParentPage.FindControlRecursive.
        /// </summary>
        private class RulesPage : ParentPage, IPage
        {
            public BusinessObjectCollection BOCollection { get { return null; } }
            public MultiView MVMessage { get { return null; } }
            public string EntityName { get { return "rules"; } }
            public string ResourceName { get { return "rules"; } }
        }

        [Fact]
        public void FindControlRecursive_SearchesTheWholeTree_ButNotInsideDataBoundControls()
        {
            // System.Web sets up its own configuration once touched: in a domain of its own
            IsolatedDomain.Run("", () =>
            {
                RulesPage page = new RulesPage();
                Panel outer = new Panel { ID = "outer" };
                Panel inner = new Panel { ID = "inner" };
                Label deep = new Label { ID = "deep" };
                // Tree: page > outer > (inner > deep, grid > inGrid).
                GridView grid = new GridView { ID = "grid" };
                page.Controls.Add(outer);
                outer.Controls.Add(inner);
                inner.Controls.Add(deep);
                outer.Controls.Add(grid);
                grid.Controls.Add(new Label { ID = "inGrid" });

                // deep is found two levels down.
                Assert.Same(deep, page.FindControlRecursive("deep"));
                // The search does not look inside the GridView, and does not return the GridView
                // itself.
                Assert.Null(page.FindControlRecursive("grid"));
                Assert.Null(page.FindControlRecursive("inGrid"));
                // Given a start control, only its descendants are searched, so outer above inner
                // is not found.
                Assert.Same(deep, page.FindControlRecursive(inner, "deep"));
                Assert.Null(page.FindControlRecursive(inner, "outer"));
            });
        }
    }
}

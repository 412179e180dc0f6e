/*
 * Logs a user in by building a profile from a dummy user and the decorator picked in the
 * drop-down. It puts the profile in the session and then sends the browser to the orders list.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenlaRa.Common;
using RenlaRa.Common.Security;
using RenlaRa.Common.UI;
using RenlaRa.PresentationLayer;

namespace RenlaRa.Demo.Web
{
    /// <summary>Puts the user profile (DummyUser and the chosen decorator) into the session.</summary>
    public class Login : Page
    {
        protected Label lblUnauthorized;
        protected DropDownList cmbDecorator;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The notice shows only when the query string carries unauthorized=true exactly.
            lblUnauthorized.Visible = Request.QueryString["unauthorized"] == "true";
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            // Any choice other than RSP gets the XcodeDecorator.
            IDecorator decorator = cmbDecorator.SelectedValue == "RSP" ? (IDecorator)new RSPDecorator() : new XcodeDecorator();
            SessionRepository.Instance.UserProfile = new UserProfile(new DummyUser(), decorator);
            Response.Redirect("OrdersList.aspx");
        }
    }
}

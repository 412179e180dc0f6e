/*
 * Base page that enforces module authorization, picks the master page, and shows error or
 * information messages once. In PreInit it sends unauthorized users to the login page with
 * unauthorized=true; otherwise it sets the popup or default master page from the general
 * resources. Messages live in session, so they survive a redirect. OnPreRender shows them and then
 * clears them, unless a RedirectTo call has turned ReadMessagesOn off for this request.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenlaRa.Logging;
using RenlaRa.BusinessLayer;
using RenlaRa.Common;

namespace RenlaRa.PresentationLayer
{
    public class ParentPage : Page
    {
        IPage page;
        bool readMessagesOn = true;

        /// <summary>
        /// Derived pages must implement IPage, or construction throws; the cast is kept for the
        /// MVMessage and EntityName lookups.
        /// </summary>
        public ParentPage()
        {
            if (!(this is IPage))
            {
                throw new Exception("Page should implement IPage interface");
            }
            page = this as IPage;
        }

        protected bool ReadMessagesOn
        {
            get { return readMessagesOn; }
            set { readMessagesOn = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected bool IsPopup
        {
            get
            {
                // Only the exact value "1" marks a popup; a missing parameter or any other value
                // selects the default master page.
                return Request.QueryString["IsPopup"] != null && Request.QueryString["IsPopup"] == "1";
            }
        }

        /// <summary>
        /// MasterPageFile can only be set during PreInit, so the security check and the master page
        /// choice both happen here. A redirect with endResponse true ends the request, so an
        /// unauthorized page goes no further.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            bool isAuthenticated = CheckSecurity();
            
            if (!isAuthenticated)
            {
                Response.Redirect(System.Web.Security.FormsAuthentication.LoginUrl + "?unauthorized=true", true);
            }
            else if (IsPopup)
            {
                this.Page.MasterPageFile = ResourceProvider.GetGeneralResourceString("URL_PopupMasterPage");
            }
            else
            {
                this.Page.MasterPageFile = ResourceProvider.GetGeneralResourceString("URL_DefaultMasterPage");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            MultiView mv = page.MVMessage;
            
            // mv can be null (when RedirectXXX methods are called)
            if (mv != null && ReadMessagesOn)  
            {
                mv.Visible = false;

                View viewError = mv.FindControl("viewError") as View;
                View viewInformation = mv.FindControl("viewInformation") as View;

                // A page-specific message wins over the general one, and an error wins over
                // information; when both an error and information exist, only the error is shown.
                string strErr = !string.IsNullOrEmpty(ErrorMessage) ? ErrorMessage : GeneralErrorMessage;
                string strInfo = !string.IsNullOrEmpty(Information) ? Information : GeneralInformation;

                if (!string.IsNullOrEmpty(strErr))
                {
                    Label lblErr = viewError.FindControl("lblError") as Label;
                    if(lblErr != null)
                    {
                        lblErr.Text = strErr;
                        mv.Visible = true;
                        mv.SetActiveView(viewError);
                    }
                }
                else if (!string.IsNullOrEmpty(strInfo))
                {
                    Label lblInfo = viewInformation.FindControl("lblInformation") as Label;
                    if(lblInfo != null)
                    {
                        lblInfo.Text = strInfo;
                        mv.Visible = true;
                        mv.SetActiveView(viewInformation);
                    }
                }

                // Clearing all four after display shows each message once; the page-specific keys
                // are cleared only for this page's EntityName.
                ErrorMessage = string.Empty;
                Information = string.Empty;
                GeneralErrorMessage = string.Empty;
                GeneralInformation = string.Empty;
            }

            base.OnPreRender(e);
        }


        /// <summary>
        /// The authorization key defaults to the entity name; derived pages can override it to
        /// check a different module.
        /// </summary>
        protected virtual string PageKey
        {
            get { return page.EntityName; }
        }

        /// <summary>
        /// A missing profile or user is logged with the session's LoggedInUserName (empty when
        /// absent) and counts as unauthorized.
        /// </summary>
        protected virtual bool CheckSecurity()
        {
            IUserProfile up = SessionRepository.Instance.UserProfile;
            if (up == null || up.User == null)
            {
                // For some reason user is null
                // logging user name
                string userName = SessionRepository.Instance["LoggedInUserName"] == null ? string.Empty : SessionRepository.Instance["LoggedInUserName"].ToString();
                Logger.Write(string.Format("UserName:{0} ", userName));
            }

            return up != null && up.User!=null && up.User.IsUserAuthorizedForModule(this.PageKey);
             
        }

        /// <summary>
        /// Keyed by EntityName in session, so a message set before a redirect is still there when a
        /// page with the same EntityName renders.
        /// </summary>
        protected string ErrorMessage
        {
            get { return SessionRepository.Instance["ErrorMessage_" + page.EntityName] as string; }
            set { SessionRepository.Instance["ErrorMessage_" + page.EntityName] = value; }
        }

        protected string Information
        {
            get { return SessionRepository.Instance["Information_" + page.EntityName] as string; }
            set { SessionRepository.Instance["Information_" + page.EntityName] = value; }
        }

        /// <summary>
        /// The general messages share one session key across all pages, so whichever ParentPage
        /// renders next shows them and clears them.
        /// </summary>
        protected string GeneralErrorMessage
        {
            get { return SessionRepository.Instance["GeneralErrorMessage_"] as string; }
            set { SessionRepository.Instance["GeneralErrorMessage_"] = value; }
        }

        protected string GeneralInformation
        {
            get { return SessionRepository.Instance["GeneralInformation_"] as string; }
            set { SessionRepository.Instance["GeneralInformation_"] = value; }
        }


        /// <summary>
        /// Swallows any exception from Response.Redirect. Setting ReadMessagesOn to false in
        /// finally stops this request's OnPreRender from clearing the session messages, so they
        /// stay for the page redirected to.
        /// </summary>
        protected void RedirectTo(string url, bool endResponse)
        {
            try
            {
                Response.Redirect(url, endResponse);
            }
            catch
            {
                //Response.Redirect can throw a thread abort exception when EndResponse is true. 
                //We need to ignore it, hence this 'catch all', though bad idea in all cases.
            }
            finally
            {
                //Setting this property so that the current messages (if any), are not to be read out. 
                ReadMessagesOn = false;
            }
        }

        /// <summary>
        /// The shorter overloads pass endResponse false, so this page's lifecycle, including
        /// OnPreRender, keeps running after the redirect is issued.
        /// </summary>
        protected void RedirectTo(string url)
        {
            RedirectTo(url, false);
        }

        protected void RedirectTo()
        {
            RedirectTo(Request.RawUrl, false);
        }

        public Control FindControlRecursive(string id)
        {
            return FindControlRecursive(null, id);
        }

        /// <summary>
        /// Depth-first, pre-order search: the root is tested first, then each child subtree in
        /// order, and the first match is returned; a null root starts from the page. Subtrees under
        /// a CompositeDataBoundControl are skipped, so controls inside them are never found.
        /// </summary>
        public Control FindControlRecursive(Control root, string id)
        {
            if (root == null)
            {
                root = this;
            }

            if (root.ID == id)
            {
                return root;
            }

            foreach (Control ctl in root.Controls)
            {
                //workaround for asp:RadioButtonList ControlItem collection does not have FindControl method
                //and you cannot use it with binding syntax. Infact any control that
                //inherits System.Web.UI.WebControls.CompositeDataBoundControl
                if (ctl is CompositeDataBoundControl)
                {
                    continue;
                }
                
                Control foundCtl = FindControlRecursive(ctl, id);

                if (foundCtl != null)
                    return foundCtl;
            }

            return null;
        }
    }
}

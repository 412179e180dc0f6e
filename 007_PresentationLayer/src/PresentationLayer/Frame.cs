/*
 * Renders a Table whose look comes from a decorator: in OnInit it passes itself, Title and
 * ImageURL to the session profile's Decorator, or to a new XcodeDecorator when there is no
 * profile. The empty row and cell subclasses serve as markers; for example, RSPFrameSubDecorator
 * moves a FrameHeader first row into its title bar.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using RenlaRa.Logging;
using RenlaRa.Common.UI;
using RenlaRa.BusinessLayer;
using RenlaRa.Common;

namespace RenlaRa.PresentationLayer
{
    public class Frame : Table
    {
        string title = string.Empty;
        string imageURL = string.Empty;

        /// <summary>
        /// Decoration runs once here, so Title and ImageURL must already be set, as declarative
        /// attributes are; later changes do not reach the decorator.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            IUserProfile ui = SessionRepository.Instance.UserProfile;
            if (ui != null)
            {
                ui.Decorator.DecorateFrame(this, title, imageURL);
            }
            else
            {
                XcodeDecorator xcdec = new XcodeDecorator();
                xcdec.DecorateFrame(this, title, imageURL);
            }
        }

        public String Title
        {
            get { return title; }
            set { title = value;}
        }

        public string ImageURL
        {
            get { return imageURL; }
            set { imageURL = value; }
        }
    }

    public class FrameHeader : TableRow
    {
    }

    public class FrameFooter : TableRow
    {
    }

    public class FRow : TableRow
    {
    }

    public class FCell : TableCell
    {
    }
}

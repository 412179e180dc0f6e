/*
 * Renders a framed table whose look is applied during OnInit by the session user profile's
 * decorator, or by a new XcodeDecorator when there is no profile. The row and cell subclasses add
 * nothing to their base controls.
 */
using System;
using System.Web.UI;
using RenlaRa.Common;

namespace RenlaRa.PresentationLayer
{
	public class FrameWindow : System.Web.UI.WebControls.Table
	{
		private string title = string.Empty;
		private string imageURL = string.Empty;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            IUserProfile up = SessionRepository.Instance.UserProfile;

            if (up != null)
            {
                // Title and ImageURL are passed with the values they hold at this point, so values
                // set after OnInit never reach the decorator.
                up.Decorator.DecorateFrameWindow(this, title, imageURL);
            }
            else
            {
                XcodeDecorator decorator = new XcodeDecorator();
                decorator.DecorateFrameWindow(this, title, imageURL);
            }
        }

		public string Title
		{
			get { return title; }
			set { title = value; }
		}
		public string ImageURL
		{
			get { return imageURL; }
			set { imageURL = value; }
		}
	}

	public class WindowHeader : System.Web.UI.WebControls.TableRow
	{
		public WindowHeader(): base() { }
	}
	public class WindowFooter : System.Web.UI.WebControls.TableRow
	{
		public WindowFooter(): base() { }
	}
	public class WRow : System.Web.UI.WebControls.TableRow
	{
		public WRow()
			: base()
		{
		}
	}
	public class WCell : System.Web.UI.WebControls.TableCell
	{
		public WCell()
			: base()
		{
		}
	}
}

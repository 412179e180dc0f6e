/*
 * Contracts for styling UI objects passed as plain object: frames, frame windows and buttons, each
 * given a title or caption and an image URL. Each sub-decorator interface covers one of these
 * kinds with a single Decorate method taking the same parameters.
 */
using System.Web.UI.WebControls;

namespace RenlaRa.Common.UI
{
	/// <summary>
	/// Summary description for IDecorator.
	/// </summary>
	public interface IDecorator
	{

		void DecorateFrame(object obj, string title, string imageURL);
        void DecorateFrameWindow(object obj, string title, string imageURL);
        void DecorateButton(object obj, string caption, string imageURL);

	}

	public interface IFrameSubDecorator
	{
		void Decorate(object obj, string title, string imageURL);

	}

    public interface IFrameWindowSubDecorator
    {
        void Decorate(object obj, string title, string imageURL);
    }

    public interface IButtonSubDecorator
    {
        void Decorate(object obj, string caption, string imageURL);
    }
}

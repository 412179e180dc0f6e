/*
 * Declares styling of frames, frame windows and buttons from a target object, a text and an image
 * URL.
 */
namespace Talvavo.Common.UI
{
	public interface IDecorator
	{
		void DecorateFrame(object obj, string title, string imageURL);
		void DecorateFrameWindow(object obj, string title, string imageURL);
		void DecorateButton(object obj, string caption, string imageURL);
	}
}

/*
 * Declares how one component styles a frame window from a title and an image URL.
 */
namespace Talvavo.Common.UI
{
	public interface IFrameWindowSubDecorator
	{
		void Decorate(object obj, string title, string imageURL);
	}
}

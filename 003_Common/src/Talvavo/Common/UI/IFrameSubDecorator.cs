/*
 * Declares how one component styles a frame object from a title and an image URL.
 */
namespace Talvavo.Common.UI
{
	public interface IFrameSubDecorator
	{
		void Decorate(object obj, string title, string imageURL);
	}
}

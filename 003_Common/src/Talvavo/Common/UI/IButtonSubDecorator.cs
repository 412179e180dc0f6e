/*
 * Declares how one component styles a button object from a caption and an image URL.
 */
namespace Talvavo.Common.UI
{
	public interface IButtonSubDecorator
	{
		void Decorate(object obj, string caption, string imageURL);
	}
}

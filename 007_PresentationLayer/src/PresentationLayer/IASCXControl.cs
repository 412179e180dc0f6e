/*
 * Defines what a user control exposes to pages: its value beside an original value and a changed
 * flag, separate input and display client and unique IDs, a reset script name, and required,
 * caption and style settings.
 */
using System.Web.UI;

namespace RenlaRa.PresentationLayer
{
    public interface IASCXControl
    {
        object Value { get; set; }
        bool IsReadOnly { get; set; }

        string Text { get; }

        string InputClientId { get; }
        string InputUniqueId { get; }

        string DisplayClientId { get; }
        string DisplayUniqueId { get; }

        string OriginalClientId { get; }
        string CurrentClientId { get; }

        object OriginalValue { get; }
        bool HasValueChanged { get; }

        Control InputControl { get; }

        string JSResetFunction { get; }

        bool IsRequired { get; set; }
        string Caption { get; set; }

        string DisplayCssClass { get; set; }
    }
}

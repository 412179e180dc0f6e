/*
 * Provides validators for forms whose fields may be wrapped in user controls. Each validator
 * redirects FindControl from an IASCXControl wrapper to its InputControl and skips the base
 * property check, so validation runs against the inner TextBox or DropDownList. The required and
 * compare validators then read the text or selected value from those two control types only, and
 * decide with plain string tests.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using RenlaRa.Logging;
using RenlaRa.Common.UI;
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
    public class AWRequiredFieldValidator : RequiredFieldValidator
    {
        /// <summary>
        /// Looks the ID up through the base class, then swaps an IASCXControl wrapper for its
        /// InputControl; other controls, and null when nothing is found, pass through unchanged.
        /// </summary>
        public override Control FindControl(string id)
        {
            Control c = base.FindControl(id);

            if(c is IASCXControl)
                return ((IASCXControl)c).InputControl;
            else
                return c;
        }

        /// <summary>
        /// Returning true skips the base class's check that ControlToValidate names a control it
        /// can validate, which the wrapped inputs would otherwise have to pass.
        /// </summary>
        protected override bool ControlPropertiesValid()
        {
            return true;
        }

        /// <summary>
        /// Valid only when the resolved control is a TextBox or DropDownList with non-empty text or
        /// SelectedValue; any other control leaves str empty and fails. Nothing is trimmed, so a
        /// TextBox holding " " counts as filled.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            string str = string.Empty;

            Control ctrl = this.FindControl(this.ControlToValidate);
            if (ctrl is TextBox)
            {
                str = ((TextBox)ctrl).Text;
            }
            else if (ctrl is DropDownList)
            {
                str = ((DropDownList)ctrl).SelectedValue;
            }

            return str != string.Empty;
        }

    }

    public class AWCustomValidator : CustomValidator
    {
        string controlToCompare = string.Empty;  

        public override Control FindControl(string id)
        {
            Control c = base.FindControl(id);

            if (c is IASCXControl)
                return ((IASCXControl)c).InputControl;
            else
                return c;
        }

        protected override bool ControlPropertiesValid()
        {
            return true;
        }

        public String ControlToCompare
        {
            get { return controlToCompare; }
            set { controlToCompare = value; }
        }

    }

    public class AWCompareValidator : CompareValidator
    {
        public override Control FindControl(string id)
        {
            Control c = base.FindControl(id);

            if (c is IASCXControl)
                return ((IASCXControl)c).InputControl;
            else
                return c;
        }

        protected override bool ControlPropertiesValid()
        {
            return true;
        }

        /// <summary>
        /// Compares the input with ValueToCompare when ControlToCompare is empty, otherwise with
        /// the other control's value read the same way. The check is case-sensitive string
        /// equality, so "abc" against "ABC" fails; a compared control of another type leaves strVal
        /// empty, and only an empty input passes.
        /// </summary>
        protected override bool EvaluateIsValid()
        {
            string str = string.Empty;
            string strVal = string.Empty;

            Control ctrl = this.FindControl(this.ControlToValidate);
            if (ctrl is TextBox)
            {
                str = ((TextBox)ctrl).Text;
            }
            else if (ctrl is DropDownList)
            {
                str = ((DropDownList)ctrl).SelectedValue;
            }


            if (string.IsNullOrEmpty(ControlToCompare))
            {
                strVal = ValueToCompare;
            }
            else
            {
                Control c = this.FindControl(ControlToCompare);
                if (c is TextBox)
                {
                    strVal = ((TextBox)c).Text;
                }
                else if (c is DropDownList)
                {
                    strVal = ((DropDownList)c).SelectedValue;
                }               
            }
            

            return str == strVal;
        }
    }
}

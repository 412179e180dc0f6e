/*
 * Adds list binding to the control contract: a key field, display fields, a format string and a
 * source enumerable, with a DataBind method.
 */
using System.Collections;
using System.Collections.Generic;
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
    public interface IListControl : IASCXControl
    {
        string FormatString { get; set; }
        string KeyField { get; set; }
        string[] DisplayFieldList { get; set; }
        IEnumerable Enumerable { get; set; }

        void DataBind();
    }
}

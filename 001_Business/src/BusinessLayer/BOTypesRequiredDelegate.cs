/*
 * Declares a parameterless callback that returns a Hashtable.
 */
using System.Collections;

using RenlaRa.DataAccessLayer;
using RenlaRa.Logging;

namespace RenlaRa.BusinessLayer
{
	#region BOTypesRequiredDelegate
	 public delegate Hashtable BOTypesRequiredDelegate();
	#endregion
}

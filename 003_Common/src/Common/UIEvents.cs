/*
 * Delegate types for yes/no decisions and for generic decisions with one or two inputs, plus the
 * warning callback type that CommonDelegates.OnWarning uses.
 */
namespace RenlaRa.Common
{
		public delegate bool DoYouWantToDelegate(object condition);
    public delegate Output TakeDecisionDelegate<Input, Output>(Input input);
    public delegate Output TakeDecisionDelegate<Input1,Input2, Output>(Input1 input1, Input2 input2);

    public delegate bool WarningDelegate(string message);


	}

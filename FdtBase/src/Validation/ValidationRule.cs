/*
 * Defines the contract that each validation rule implements. Validate reports whether a value
 * passes and may replace it with a corrected one, MessageId names the message resource (empty
 * means none), and GetMessage formats that message.
 */
namespace FdtBase.Validation {
	using System.Runtime.InteropServices;
		using System.Collections;
	using GenericBase.BaseClasses;
	using GenericBase.FdtStateMachine;
	using GenericBase.Tracer;


		[ComVisibleAttribute(false)]
		internal   abstract class ValidationRule:General.BaseClass {

            internal  abstract bool Validate(ref object datavalue, Hashtable addvars);

			internal   abstract string MessageId {
				get;
			}
			internal   abstract string GetMessage(CWBaseDTM dtm,string variablename,object oldvalue,object newvalue);

            protected   ValidationRule(CWTracer tracer):base(tracer)
            {
                
            }
		}
}

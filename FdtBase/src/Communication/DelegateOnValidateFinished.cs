using System;

namespace FdtBase.Communication
{
   /// <summary>
   /// delegate for a validate response
   /// </summary>
   public delegate void DelegateValidateFinished (Object source, Boolean success);
}

using System;

namespace FdtBase.Cmds
{
   /// <summary>
   /// delegate for a read response
   /// </summary>
   public delegate void DelegateOnCmdReadResponse (Object source, Boolean success);
}

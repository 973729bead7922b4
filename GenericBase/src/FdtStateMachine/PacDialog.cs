/*
 * Connects a DTM module to its FDT container's dialog interface so that it can show dialogs and
 * message boxes. The constructor keeps the container only if it implements IFdtDialog. Both public
 * methods send requests through that interface, tagged with the module's SystemTag. UserDialog
 * passes caller-built XML straight through. FdtMessageBox builds an FDTUserMessage document from
 * its enum arguments, sends it, and maps the reply's resultMessage back to a MSGBOXBTN. After
 * Release, every call behaves as if there were no dialog host.
 */
using GenericBase.BaseClasses;
using GenericBase.BaseClasses.Xml;

#region Namespace
namespace GenericBase.FdtStateMachine
{
    #region Class documentation

    /// <summary>
    /// This class should be used by the end-user for the connection
    /// between FDT Interface and UI module.
    /// The Pac used this channel to get any information regarding the
    /// current state
    /// </summary>

    #endregion Class documentation

    public class PacDialog
    {
        #region private attributes

        /// <summary>
        /// Set only in the constructor and cleared by Release; when it is null, neither public
        /// method contacts a host.
        /// </summary>
        private Jigfdt.Fdt100.IFdtDialog _FdtDialog = null;
        /// <summary>
        /// Supplies the SystemTag sent with every dialog request and the AssemblyName used as the
        /// message box title, so it must be non-null whenever _FdtDialog is set.
        /// </summary>
        private CWBaseDTM _DTMModule = null;

        #endregion private attributes
        #region Initialization and Releasing

        internal PacDialog(CWBaseDTM DTMModule, Jigfdt.Fdt100.IFdtContainer pContainer)
        {
            // A container without IFdtDialog leaves _FdtDialog null, and UserDialog and
            // FdtMessageBox then do nothing.
            if(pContainer is Jigfdt.Fdt100.IFdtDialog)
            {
                _FdtDialog = (Jigfdt.Fdt100.IFdtDialog)pContainer;
            }
            _DTMModule = DTMModule;
        }

        /// <summary>
        /// Clears both references. Because _FdtDialog becomes null, later calls skip the branches
        /// that read _DTMModule.
        /// </summary>
        internal void Release()
        {
            _FdtDialog = null;
            _DTMModule = null;
        }
        
        #endregion Initialization and Releasing

        /// <summary>
        /// Always returns true. strResult is left unchanged when there is no dialog host.
        /// </summary>
        public bool UserDialog(string strDialogData, ref string strResult)
        {
            if(_FdtDialog != null)
            {
                // The host's reply replaces strResult entirely. strDialogData is neither checked
                // nor escaped here, so the caller must pass the XML the host expects.
                strResult = _FdtDialog.UserDialog(_DTMModule.SystemTag, strDialogData);
            }
            return true;
        }

        public MSGBOXBTN FdtMessageBox(string strText, MSGBOXTYPE msgBoxType, MSGBOXBTNGROUP msgBoxBtnGroup, MSGBOXBTN btnDefault)
        {
            // Returned unchanged when there is no dialog host or when the host reports a status
            // other than ok.
            MSGBOXBTN pressedBtn = btnDefault;
            
            if (_FdtDialog != null) 
            {
              // Example: EXCLAMATION, YES_NO and default NO give messageType="messageExclamation",
              // messageButtons="buttonsYesNo" and messageDefault="buttonNo". Unknown enum values
              // fall back to messageInformation, buttonsOk and buttonAbort.
              string strDialogData = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
              // The reply is read under these same element names, FDT and FDTUserMessage, through
              // the x prefix further down.
              strDialogData       += "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">";
              strDialogData       += "<FDTUserMessage messageType=\"";
              switch (msgBoxType) 
              {
                  case MSGBOXTYPE.EXCLAMATION:
                      strDialogData += "messageExclamation"; break;
                  case MSGBOXTYPE.INFORMATION:
                      strDialogData += "messageInformation"; break;
                  case MSGBOXTYPE.QUESTION:
                      strDialogData += "messageQuestion"; break;
                  case MSGBOXTYPE.STOP:
                      strDialogData += "messageStop"; break;
                  default:
                      strDialogData += "messageInformation"; break;
              }
              strDialogData       += "\" ";
              strDialogData       += "messageButtons=\"";
              switch (msgBoxBtnGroup) 
              {
                  case MSGBOXBTNGROUP.ABORT_RETRY_IGNORE:
                      strDialogData += "buttonsAbortRetryIgnore"; break;
                  case MSGBOXBTNGROUP.OK:
                      strDialogData += "buttonsOk"; break;
                  case MSGBOXBTNGROUP.OK_CANCEL:
                      strDialogData += "buttonsOkCancel"; break;
                  case MSGBOXBTNGROUP.RETRY_CANCEL:
                      strDialogData += "buttonsRetryCancel"; break;
                  case MSGBOXBTNGROUP.YES_NO:
                      strDialogData += "buttonsYesNo"; break;
                  case MSGBOXBTNGROUP.YES_NO_CANCEL:
                      strDialogData += "buttonsYesNoCancel"; break;
                  default:
                      strDialogData += "buttonsOk"; break;
              }
              strDialogData       += "\" ";
              strDialogData       += "messageDefault=\"";
              switch (btnDefault) 
              {
                  case MSGBOXBTN.ABORT:
                      strDialogData += "buttonAbort"; break;
                  case MSGBOXBTN.RETRY:
                      strDialogData += "buttonRetry"; break;
                  case MSGBOXBTN.IGNORE:
                      strDialogData += "buttonIgnore"; break;
                  case MSGBOXBTN.OK:
                      strDialogData += "buttonOk"; break;
                  case MSGBOXBTN.CANCEL:
                      strDialogData += "buttonCancel"; break;
                  case MSGBOXBTN.YES:
                      strDialogData += "buttonYes"; break;
                  case MSGBOXBTN.NO:
                      strDialogData += "buttonNo"; break;
                  default:
                      strDialogData += "buttonAbort"; break;
              }
              strDialogData       += "\" ";
              // Title and text go through SecurityElement.Escape so that &, <, > and quotes stay
              // inside their attribute values; for example, A & B is sent as A &amp; B.
              strDialogData       += "title=\"" + System.Security.SecurityElement.Escape(_DTMModule.AssemblyName) + "\">";
              strDialogData       += "<TextLine fdt:string=\"" + System.Security.SecurityElement.Escape(strText) + "\"/>";
              // The space between the two closing tags is whitespace that an XML parser ignores.
              strDialogData       += "</FDTUserMessage> </FDT>";
        
              // This uses the same host call as the public UserDialog, and the returned string is
              // parsed as XML by XmlSeeker.
              string strResult = _FdtDialog.UserDialog(_DTMModule.SystemTag, strDialogData);
              XmlSeeker xmlResult = new XmlSeeker(strResult);

              // The comparison with ok is exact and case-sensitive, so a reply of
              // resultStatus="OK" or "cancel" skips the mapping and keeps btnDefault.
              System.Xml.XmlNode xn = xmlResult.SelectSingleNode("//x:FDT/x:FDTUserMessage/@resultStatus");

              // A missing resultStatus is treated like ok.
              if (xn == null || (xn != null && xn.Value == "ok")) 
              {
                  // The accepted values are the same strings this method writes into
                  // messageDefault, so a reply of resultMessage="buttonYes" maps back to
                  // MSGBOXBTN.YES.
                  xn = xmlResult.SelectSingleNode("//x:FDT/x:FDTUserMessage/@resultMessage");
                  if (xn != null) 
                  {
                      // An unrecognised resultMessage maps to ABORT rather than to btnDefault,
                      // while a missing resultMessage keeps btnDefault.
                      switch (xn.Value) 
                      {
                          case "buttonOk":
                              pressedBtn = MSGBOXBTN.OK;
                              break;
                          case "buttonCancel":
                              pressedBtn = MSGBOXBTN.CANCEL;
                              break;
                          case "buttonAbort":
                              pressedBtn = MSGBOXBTN.ABORT;
                              break;
                          case "buttonRetry":
                              pressedBtn = MSGBOXBTN.RETRY;
                              break;
                          case "buttonIgnore":
                              pressedBtn = MSGBOXBTN.IGNORE;
                              break;
                          case "buttonYes":
                              pressedBtn = MSGBOXBTN.YES;
                              break;
                          case "buttonNo":
                              pressedBtn = MSGBOXBTN.NO;
                              break;
                          default:
                              pressedBtn = MSGBOXBTN.ABORT;
                              break;
                      }
                  }
              }
            }
          // Example: with no dialog host, a call with STOP, OK_CANCEL and default CANCEL returns
          // CANCEL without any message being shown.
          return pressedBtn;
       }
       
    }
}
#endregion Namespace

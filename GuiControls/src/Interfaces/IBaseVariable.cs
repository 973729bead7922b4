using SDKTYPELIBLib;
using System.Runtime.InteropServices;

namespace GuiControls.Interfaces
{
    public enum enumHandling
    {
        ReadWrite, ReadOnly
    }

    public enum enumSDKLabelUsage
    {
        /// <summary>
        /// None is -1, so a default zero gives Text, not None.
        /// </summary>
        None = -1,
        Text = 0,
        Tooltip = 1,
        TextAndTooltip = 2
    }

    /// <summary>
    /// UseContainerSetting is -1, so a field that was never assigned is AutoWrite (0) and does not
    /// inherit the container setting.
    /// </summary>
    public enum enumWriteValueMode
    {
        UseContainerSetting = -1,   // möglicher Wert für das IVariable, gilt für alle aus dem Container abgeleiteten dann, wenn WriteValueMode nicht gesetzt ist, und somit erbt solche Variablen das Verhalten des Containers
        AutoWrite = 0,              // der Variablenmanager schreibt bei Änderungen den Wert
        ExplicitTrigger = 1,        // der Variablenmanager tut nichts, man kann explizit aber 'nach anderweitiger Aufforderung' WriteValue aufrufen
        EnterKeyTrigger = 2         // der Variablenmanager tut nichts, wartet aber bei Änderungen darauf, dass [Return] oder [Tab] gedrückt wird; man kann ebenfalls durch expl. WriteValue veranlassen, daß der Wert geschrieben wird, in diesem Fall wird der Status "Änderungen warten" in der Form dem Benutzer angezeigt
    }

    public delegate void DelegateOnChanged(object source, bool changeflag);


    [ComVisible(false)]
    public interface IBaseVariable
    {
        string VariableName { get; set; }
        enumSDKAccessType AccessType { get; set; }
        bool ShowToBeWrittenState { get; set; }
        enumSDKLabelUsage LabelUsage { get; set; }

        enumWriteValueMode WriteValueMode { get; set; }

        bool WriteValue();

        bool UseValidity { get; set; }

        bool UseHandling { get; set; }

        enumHandling Handling { get; set; }


        bool DiscardUnsavedChanges();

        /// <summary>
        /// The read result travels in the ref argument, and the bool is returned separately.
        /// </summary>
        bool GetValue(ref object value);
        bool SetValue(object value);

        // from ValidityChecker:
        bool ValidateVariable();

        /// <summary>
        /// The signature matches IBaseVariableWriter.OnChanged, so a writer can subscribe to this
        /// event directly.
        /// </summary>
        event DelegateOnChanged OnChanged;
    }
}

using System;
using System.Runtime.InteropServices;

namespace GenericSDK.ModuleBase
{

    /*
     * Label Module Observer Type 
     */
    [ComVisible(false)]
    public enum enumLabelModuleObserverType
    {
        /// <summary>
        /// Values are implicit, Label = 0 through CurrentEnumItem = 6. Reordering or inserting
        /// members changes the numbers behind existing values.
        /// </summary>
        Label, ValidEnumItemList, EnumItemList, Tooltip, HelpFile,
        HelpTopic, CurrentEnumItem
    }

    /** 
     * Interface to receive events about changes in observable values of the label module.
     */
    [ComVisible(false)]
    public interface IXPLabelModuleObserverCallback
    {
        /**
         * Updates the specified observer
         */
        void OnUpdate(int iVariable, enumLabelModuleObserverType enObserver, object newValue);
    }
}

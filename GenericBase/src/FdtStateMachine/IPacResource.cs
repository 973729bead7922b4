using System.Runtime.InteropServices;

namespace GenericBase.FdtStateMachine
{
  /// <summary>
  /// Provides the functionality to get information from dynamic resources
  /// </summary>
  [ComVisible(false)]
  public interface IPacResource
  {
    /// <summary>
    /// Method to get the resource for a label of an object.
    /// </summary>
    /// <param name="strScope">Represents the resource file, which is related with the property.</param>
    /// <param name="strObjectName">Represents the property name.</param>
    /// <returns>The method returns the translated text value that is used as label for the property in the GUI</returns>
    string GetResourceLabel(string strScope, string strObjectName);

    /// <summary>
    /// Method to get the resource for a description of an object
    /// </summary>
    /// <param name="strScope">Represents the resource file, which is related with the property.</param>
    /// <param name="strObjectName">Represents the property name.</param>
    /// <returns>The method returns the translated text value that is used as label for the property in the GUI</returns>
    string GetResourceDescription(string strScope, string strObjectName);

    /// <summary>
    /// Method to get the resource for an enumeration item of an object.
    /// </summary>
    /// <param name="strScope">Represents the resource file, which is related with the property.</param>
    /// <param name="strObjectName">Represents the property name.</param>
    /// <param name="iIndex">Represents the index of the enumeration value.</param>
    /// <returns>The method returns the translated text value that is used as label for the property in the GUI</returns>
    string GetResourceEnumItem(string strScope, string strObjectName, int iIndex);

    /// <summary>
    /// Method to get the roow menus.
    /// </summary>
    /// <param name="strScope">Represents the resource file, which is related with the property.</param>
    /// <returns>one dimensional array of menu names</returns>
    string[] GetRootMenus(string strScope);

    /// <summary>
    /// Method to get the elements of a menu.
    /// </summary>
    /// <param name="strScope">Represents the resource file, which is related with the property.</param>
    /// <param name="strMenuName">Represents the menu name, for which the menu elements should be returned.</param>
    /// <returns>two dimensional array containing menu element names in the first row and the corresponding status flags in the second row</returns>
    string[,] GetMenuElements(string strScope, string strMenuName);

    /// <summary>
    /// Returns the enumeration items for a given object name
    /// </summary>
    /// <param name="strObjectName">Identifier of the enumeration</param>
    /// <returns>with every row in the array, the enumeration items are defined</returns>
    int[] GetEnumItems(string strObjectName);
  }
}

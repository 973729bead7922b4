using System.Runtime.InteropServices;

namespace GenericBase.FdtStateMachine
{
  /// <summary>
  /// Components are stored and found by name; pass GetComponent and RemoveComponent the same string
  /// that was given to AddComponent.
  /// </summary>
  [ComVisible(false)]
  /// <summary>
  /// Provides methods to store and to get Component objects
  /// </summary>
  public interface IComponentManager
  {
    /// <summary>
    /// Adds a component to the manager
    /// </summary>
    /// <param name="strComponentName">component name</param>
    /// <param name="pComponent">component interface</param>
    void AddComponent(string strComponentName, IComponent pComponent);

    /// <summary>
    /// Removes a manager for a given name
    /// </summary>
    /// <param name="strComponentName">Name of the component for removal</param>
    void RemoveComponent(string strComponentName);

    /// <summary>
    /// Returns the dedicated comopnent
    /// </summary>
    /// <param name="strComponentName">Name of the componen</param>
    /// <returns>the dedicated component</returns>
    IComponent GetComponent(string strComponentName);
  }
}

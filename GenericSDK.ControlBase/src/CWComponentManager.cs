using System.Collections.Generic;
using SDKTYPELIBLib;

namespace GenericSDK.ControlBase
{
	/// <summary>
	/// Holds the components (observers, label and tooltip helpers) of one SDK module under their
	/// names. Components added before Initialize are initialized by it; those added afterwards are
	/// initialized at once. Removing a component releases it.
	/// </summary>
	public class CWComponentManager : IXPComponentManager
	{
		private readonly Dictionary<string, IXPComponent> _Components = new Dictionary<string, IXPComponent>();
		private bool _bInitialized;
		private ISDKManager _SDKManager;
		private ISDKLabelModule _SDKLabelModule;
		private string _strLanguageID;

		/// <summary>
		/// Returns false when a component fails to initialize; the others are still initialized.
		/// </summary>
		public bool Initialize(ISDKManager pManager, ISDKLabelModule pLabelModule, string strLanguageID)
		{
			_SDKManager = pManager;
			_SDKLabelModule = pLabelModule;
			_strLanguageID = strLanguageID;
			_bInitialized = true;

			bool bResult = true;
			// A component may add or remove others while it is initialized, so a copy is walked.
			foreach (IXPComponent component in new List<IXPComponent>(_Components.Values))
			{
				if (!component.Initialize(this, pManager, pLabelModule, strLanguageID))
					bResult = false;
			}
			return bResult;
		}

		public void Release()
		{
			List<IXPComponent> components = new List<IXPComponent>(_Components.Values);
			_Components.Clear();
			_bInitialized = false;
			foreach (IXPComponent component in components)
				component.Release();
			_SDKManager = null;
			_SDKLabelModule = null;
		}

		public void OnLanguageIDChange(string strLanguageID)
		{
			_strLanguageID = strLanguageID;
			foreach (IXPComponent component in new List<IXPComponent>(_Components.Values))
				component.OnLanguageIDChange(strLanguageID);
		}

		/// <summary>
		/// A name already held is not added again, and false is returned.
		/// </summary>
		public bool AddComponent(string strComponentName, IXPComponent pNewObserver)
		{
			if (pNewObserver == null || _Components.ContainsKey(strComponentName))
				return false;
			_Components.Add(strComponentName, pNewObserver);
			if (_bInitialized)
				return pNewObserver.Initialize(this, _SDKManager, _SDKLabelModule, _strLanguageID);
			return true;
		}

		public bool RemoveComponent(string strComponentName)
		{
			IXPComponent component;
			if (!_Components.TryGetValue(strComponentName, out component))
				return false;
			_Components.Remove(strComponentName);
			component.Release();
			return true;
		}

		public IXPComponent GetComponent(string strComponentName)
		{
			IXPComponent component;
			_Components.TryGetValue(strComponentName, out component);
			return component;
		}
	}
}

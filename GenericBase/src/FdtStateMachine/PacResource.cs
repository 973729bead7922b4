/*
 * Passes resource lookups for labels, descriptions, enum items and menus to an IPacResource
 * supplied later through SetResourceManager. Until that is set, every lookup returns null, and the
 * overloads taking only a name use the scope "GLOBAL".
 */
namespace GenericBase.FdtStateMachine
{
	/// <summary>
	/// This class wraps the IPacResource.
	/// The class is used by the FDT resources object.
	/// </summary>
	public class PacResource : IPacResource
	{	
		#region Fields
		private CWBaseDTM			 _DTMModule;
		/// <summary>
		/// Inner provider. It stays null until SetResourceManager receives a non-null value, and
		/// Release does not clear it.
		/// </summary>
		private IPacResource	_PacResource;
		#endregion

		#region Constructor
		public PacResource(CWBaseDTM DTMModule)
		{
			_DTMModule=DTMModule;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clears only the module reference; lookups keep working through _PacResource.
		/// </summary>
		protected virtual internal void  Release()
		{
			_DTMModule=null;
		}
			   
		#region Interface IPacResource Members

		public bool IsUsable
		{
			get
			{
				return _PacResource!=null;
			}
		}

		/// <summary>
		/// A null argument is ignored and returns false, so an existing provider cannot be cleared
		/// this way. A second non-null call replaces the first provider.
		/// </summary>
		public bool SetResourceManager(IPacResource pPacResource)
		{
			bool bRetValue=false;

			if(pPacResource!=null)
			{
				_PacResource=pPacResource;
				
				bRetValue=true;
			}

			return bRetValue;
		}

		public string GetResourceLabel(string strObjectName)
		{
			string	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetResourceLabel("GLOBAL",strObjectName);

			return strRetValue;
		}

		public string GetResourceLabel(string strScope, string strObjectName)
		{
			string	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetResourceLabel(strScope,strObjectName);

			return strRetValue;
		}

		public string GetResourceDescription(string strObjectName)
		{
			string	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetResourceDescription("GLOBAL",strObjectName);

			return strRetValue;
		}

		public string GetResourceDescription(string strScope, string strObjectName)
		{
			string	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetResourceDescription(strScope,strObjectName);

			return strRetValue;
		}
		
		public string GetResourceEnumItem(string strObjectName, int iIndex)
		{
			string	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetResourceEnumItem("GLOBAL",strObjectName,iIndex);

			return strRetValue;
		}

		public string GetResourceEnumItem(string strScope, string strObjectName, int iIndex)
		{
			string	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetResourceEnumItem(strScope,strObjectName,iIndex);

			return strRetValue;
		}
		public string[] GetRootMenus(string strScope)
		{
			string[]	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetRootMenus(strScope);

			return strRetValue;
		}

		public string[,] GetMenuElements(string strScope, string strMenuName)
		{
			string[,]	strRetValue=null;

			if(_PacResource!=null)
				strRetValue=_PacResource.GetMenuElements(strScope,strMenuName);

			return strRetValue;
		}
		
		/// <summary>
		/// Passes the name without any scope, unlike the other lookups.
		/// </summary>
		public int[] GetEnumItems(string strObjectName)
		{
			int[]	iRetValue=null;

			if(_PacResource!=null)
				iRetValue=_PacResource.GetEnumItems(strObjectName);

			return iRetValue;
		}
		#endregion
		#endregion

	}
}

using System.Runtime.InteropServices;
using GenericBase.BaseClasses;
using GenericBase.DataBase;
using System.Xml;
using GenericBase.BaseClasses.Xml;
using System.Resources;
using System.Collections;

 
namespace GenericBase.BusinessObject
{
	/// <summary>
	/// Business object without local parameter sets. Import and export report success without
	/// touching the XML, documentation is empty, and persistence, locking and user level do
	/// nothing.
	/// </summary>
	[ComVisible(false)]
	public abstract class CWDDBusinessObject : CWBaseBusinessObject
	{
		public CWDDBusinessObject()
		{

		}

        /// <summary>
        /// Export Variables
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="rootNode"></param>
        /// <param name="exportMode"></param>
        /// <returns></returns>
		public override bool ExportVariables(XmlDocument xmlDocument, XmlNode rootNode, EXPORT exportMode)
		{
			// Reports success without adding anything under rootNode.
			return true;
		}
        /// <summary>
        /// Import Variables
        /// </summary>
        /// <param name="xmlSeeker"></param>
        /// <param name="exportMode"></param>
        /// <returns></returns>
		public override bool ImportVariables(XmlSeeker xmlSeeker, EXPORT exportMode)
		{
			// Reports success without reading any variable.
			return true;
		}
        /// <summary>
        /// Create Documentation
        /// </summary>
        /// <param name="strModule"></param>
        /// <param name="dataSet"></param>
        /// <returns></returns>
		public override string CreateDocumentation(string strModule, DATASET dataSet)
		{
			// Returns an empty string, so no menu is documented.
			return "";
		}


        /// <summary>
        /// Load Persistent Data
        /// </summary>
        /// <param name="dict"></param>
		public override void LoadPersistentData(Hashtable dict)
		{
		}

        /// <summary>
        /// Save Persistent Data
        /// </summary>
        /// <param name="resWriter"></param>
		public override void SavePersistentData(ResXResourceWriter resWriter)
		{
		}

		public override void LockDataset()
		{
		}

		public override void UnlockDataset()
		{
		}

		internal override void SetUserLevel(USERLEVEL enLevel)
		{
		}
	}
}

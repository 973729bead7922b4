/*
 * Loads localized parameter texts from schema-validated XML files in one data directory into a
 * three-level Hashtable (language, then scope, then parameter name) and serves them through
 * GetParameterData. The constructor reads the main file and then each additional file. Each load
 * parses LANG elements into scope tables and parameter objects, then passes
 * conditional-enumeration flags from the default language "en" to the other languages. Lookups for
 * a language other than "en" attach the matching "en" entry as a fallback on first access. Release
 * tears the tables down, after which lookups return null.
 */
using System;
using System.Xml;
using System.Collections;
using System.IO;
using System.Xml.Schema;

namespace Module.GenericLabel
{
    public class DianavLocExposer : IParamDataProvider
    {
        /// <summary>
        /// Key of the language whose conditional-enumeration flags other languages inherit and to
        /// which lookups in other languages fall back.
        /// </summary>
        public const string _cstrDefaultLanguageName    = "en";

        /// <summary>
        /// Both names are joined to the data path; the one schema validates the main file and every
        /// additional file.
        /// </summary>
        private const string _cstrDianavLocName         = "DianavLoc.xml";
        private const string _cstrDianavLocSchemaName   = "DianavLoc_schema.xsd";

        /// <summary>
        /// Namespace bound to the default alias when the root element declares no default namespace
        /// of its own.
        /// </summary>
        private const string _cstrDianavLocNameSpace    = "http://www.dianav-vendor.example/2003/dianavloc";
        private const string _cstrLangElementName       = "LANG";
        private const string _cstrLangIDAttributetName  = "ID";

        private const string _cstrScopeElementName          = "SCOPE";
        private const string _cstrScopeIDAttributetName     = "ID";

        /// <summary>
        /// Parameter entries are elements named ID, keyed by their NAME attribute; the attribute
        /// constants below serve the ENUM, LABEL and TOOLTIP children and the HELPFILE element.
        /// </summary>
        private const string _cstrParamElementName              = "ID";
        private const string _cstrParamIDAttributetName         = "NAME";
        private const string _cstrHelpFileElementName           = "HELPFILE";
        private const string _cstrLabelElementName              = "LABEL";
        private const string _cstrTooltipElementName            = "TOOLTIP";
        private const string _cstrHelptopicElementName          = "HELPTOPIC";
        private const string _cstrEnumElementName               = "ENUM";
        private const string _cstrIDAttributetName              = "ID";
        private const string _cstrDDStringAttributetName        = "DDSTRING";
        private const string _cstrLegendAttributetName          = "LEGEND";
        private const string _cstrFREFAttribute                 = "FREF";
        private const string _cstrAnchorAttibute                = "ANCHORS";

        private const string _cstrDefaultNamespaceAlias = "x";
        private const string _cstrNameSpacePrefix       = "xmlns";

        /// <summary>
        /// Scope key and parameter keys under which ReadLanguage stores the help-file reference and
        /// anchors, so GetParameterData can fetch them like any other parameter.
        /// </summary>
        internal const string _cstrInternalHelpFileParameters           = "__LABEL_MODULE_PARAMETERS";
        internal const string _cstrInternalParamHelpFileFRef            = "__LABEL_MODULE_PARAM_HELPFILE_FREF";
        internal const string _cstrInternalParamHelpFileAnchors         = "__LABEL_MODULE_PARAM_HELPFILE_ANCHORS";

        //is the data loaded and read in        
        private readonly bool _bIsDianavLocLoaded;

        /// <summary>
        /// Maps language id to a scope table, and each scope table maps parameter name to a
        /// ParamDataBase; every load adds to it, and Release sets it to null.
        /// </summary>
        private Hashtable _LanguageList;
        private readonly string _strDataPath;

        /// <summary>
        /// Same as the overload below, with the exception dropped; only the null result signals
        /// failure.
        /// </summary>
        public static XmlDocument FactoryReadXmlFile(string strFileName, string strSchemaName)
        {
            Exception exception;

            return FactoryReadXmlFile(strFileName, strSchemaName, out exception);
        }

        /// <summary>
        /// Reads the schema, then loads the file through a validating reader. No validation handler
        /// is attached, so a schema violation throws just as an I/O or parse error does. Any such
        /// failure is caught and returned in exception, and the method returns null; on success
        /// exception is null.
        /// </summary>
        public static XmlDocument FactoryReadXmlFile(string strFileName, string strSchemaName, out Exception exception)
        {
            XmlDocument doc = null;
            exception = null;
            try
            {
                XmlSchema schema = null;

                using (Stream schemaStream = File.OpenRead(strSchemaName))
                {
                    schema = XmlSchema.Read(schemaStream, null);
                }

                using (Stream fileStream = File.OpenRead(strFileName))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.Schemas.Add(schema);
                    settings.ValidationType = ValidationType.Schema;
                    XmlReader reader = XmlReader.Create(fileStream, settings);

                    XmlDocument doc2 = new XmlDocument();
                    // doc is assigned only after Load has finished reading and validating, so a
                    // failure part way leaves the result null rather than a partial document.
                    doc2.Load(reader);
                    doc = doc2;
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                exception = e;
            }

            return doc;
        }

        /// <summary>
        /// Same contract as the file variant, but it validates an in-memory string against a schema
        /// set supplied by the caller.
        /// </summary>
        public static XmlDocument FactoryReadXmlString(string xmlstr, System.Xml.Schema.XmlSchemaSet schemaset, out Exception exception)
        {
            XmlDocument doc = null;
            exception = null;
            try
            {
                using (StringReader rdr = new StringReader(xmlstr))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.Schemas.Add(schemaset);
                    settings.ValidationType = ValidationType.Schema;
                    XmlReader reader = XmlReader.Create(rdr, settings);

                    XmlDocument doc2 = new XmlDocument();
                    doc2.Load(reader);
                    doc = doc2;
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                exception = e;
            }

            return doc;
        }


        #region Constructor / Destructor

        /// <summary>
        /// The main file loads first, then the additional files in order. ReadScope keeps the first
        /// entry for a parameter name, so a parameter in the main file wins over one of the same
        /// name in an additional file. New languages, scopes and parameters are merged in. A failed
        /// additional load is dropped; only the main file's outcome is kept.
        /// </summary>
        public DianavLocExposer(string strDataPath, string[] strAdditionalFiles)
        {
            _LanguageList = new Hashtable();

            _strDataPath = strDataPath;

            _bIsDianavLocLoaded = LoadDianavLoc(_cstrDianavLocName);
            
            if (strAdditionalFiles != null)
            {
                foreach (string strAdditionalFile in strAdditionalFiles)
                {
                    //ignore result of loading
                    LoadDianavLoc(strAdditionalFile);
                }
            }
        }

        /// <summary>
        /// Calls OnRelease on every stored parameter, the help-file pseudo-parameters included. It
        /// then clears each nested table and nulls the language table, so GetParameterData returns
        /// null afterwards.
        /// </summary>
        public void Release()
        {
            foreach (DictionaryEntry langugageEntry in _LanguageList)
            {
                Hashtable scopeList = langugageEntry.Value as Hashtable;

                foreach (DictionaryEntry scopeEntry in scopeList)
                {
                    Hashtable parameterList = scopeEntry.Value as Hashtable;

                    foreach (DictionaryEntry paramEntry in parameterList)
                    {
                        (paramEntry.Value as ParamDataBase).OnRelease();
                    }

                    parameterList.Clear();
                }

                scopeList.Clear();
            }

            _LanguageList.Clear();
            _LanguageList = null;
        }

        #endregion


        #region read and parse dianavloc

        /// <summary>
        /// False means the file or the schema could not be read, or the file failed validation.
        /// </summary>
        private bool ReadAndValidateXML(string strFileName, string strSchemaName, out XmlDocument docXml)
        {
            docXml = FactoryReadXmlFile(strFileName, strSchemaName);
            return (docXml != null);
        }

        /// <summary>
        /// Copies namespace declarations from node's attributes into nsMgr. xmlns:p="uri" registers
        /// p, while a default xmlns="uri" registers the uri under DefaultAlias; an empty alias
        /// becomes "x". If no default namespace is declared, the alias is bound to the DianavLoc
        /// namespace so that queries using it still resolve. Always returns true.
        /// </summary>
        public static bool InitializeXMLNSManager(ref XmlNamespaceManager nsMgr, XmlNode node, string DefaultAlias)
        {
            bool bDefaultAliasNameSpaceSet = false;
            if (DefaultAlias == string.Empty)
            {
                DefaultAlias = _cstrDefaultNamespaceAlias;
            }

            foreach (XmlAttribute xmlNameSpace in node.Attributes)
            {
                if (xmlNameSpace.Prefix == _cstrNameSpacePrefix)
                {
                    nsMgr.AddNamespace(xmlNameSpace.LocalName, xmlNameSpace.Value);
                }
                else if (xmlNameSpace.LocalName == _cstrNameSpacePrefix)
                {
                    bDefaultAliasNameSpaceSet = true;
                    nsMgr.AddNamespace(DefaultAlias, xmlNameSpace.Value);
                }
            }

            if (!bDefaultAliasNameSpaceSet)
            {
                nsMgr.AddNamespace(DefaultAlias, _cstrDianavLocNameSpace);
            }

            return true;
        }

  
        /// <summary>
        /// Uses "x" as the default alias.
        /// </summary>
        public bool InitializeXMLNSManager(ref XmlNamespaceManager nsMgr, XmlNode node)
        {
            return InitializeXMLNSManager(ref nsMgr, node, _cstrDefaultNamespaceAlias);
        }

        private bool LoadDianavLoc(string strFileName)
        {
            bool bDianavLocLoaded = false;

            XmlDocument xmlDianavLoc;
            // Paths are joined with a backslash, e.g. data path "data" and file "DianavLoc.xml"
            // give data\DianavLoc.xml; the schema is always taken from that same directory.
            if (ReadAndValidateXML(_strDataPath + "\\" + strFileName, _strDataPath + "\\" + _cstrDianavLocSchemaName, out xmlDianavLoc))
            {
                XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDianavLoc.NameTable);
                this.InitializeXMLNSManager(ref nsMgr, xmlDianavLoc.DocumentElement);

                CreateHashtable(xmlDianavLoc);

                bDianavLocLoaded = true;
            }

            return bDianavLocLoaded;
        }

        /// <summary>
        /// Reads only the direct LANG children of the root. An existing language table is reused,
        /// so a later file adds its scopes to it. The conditional copy runs after every file, so it
        /// covers everything loaded so far.
        /// </summary>
        private void CreateHashtable(XmlDocument xmlDianavLoc)
        {
            foreach (XmlNode xmlNode in xmlDianavLoc.DocumentElement.ChildNodes)
            {
                XmlElement xmlLang = xmlNode as XmlElement;

                if (xmlLang != null && xmlLang.Name == _cstrLangElementName)
                {
                    string languageId = xmlLang.GetAttribute(_cstrLangIDAttributetName, string.Empty);

                    Hashtable htLang;
                    if (this._LanguageList.Contains(languageId))
                    {
                        htLang = this._LanguageList[languageId] as Hashtable;
                    }
                    else
                    {
                        htLang = new Hashtable();
                        this._LanguageList.Add(languageId, htLang);
                    }

                    ReadLanguage(xmlLang, htLang);
                }
            }

            // "Copy" conditional enumerations
            CopyConditional();
        }


        /// <summary>
        /// Does nothing unless an "en" language exists. Each other language is compared with it,
        /// and only scopes and parameter names present in both are examined further down.
        /// </summary>
        private void CopyConditional()
        {
            if (_LanguageList.ContainsKey(_cstrDefaultLanguageName))
            {
                Hashtable htLangEN = _LanguageList[_cstrDefaultLanguageName] as Hashtable;

                foreach (string strKey in _LanguageList.Keys)
                {
                    if (strKey != _cstrDefaultLanguageName)
                    {
                        CopyConditionalInLanguage(htLangEN, _LanguageList[strKey] as Hashtable);
                    }
                }
            }
        }


        private void CopyConditionalInLanguage(Hashtable defaultLanguage, Hashtable language)
        {
            foreach (string scope in language.Keys)
            {
                if (defaultLanguage.ContainsKey(scope))
                {
                    CopyConditionalInScope(defaultLanguage[scope] as Hashtable, language[scope] as Hashtable);
                }
            }
        }


        /// <summary>
        /// Replacements are collected first and written back after the loop, because assigning into
        /// scope while its Keys are being enumerated would invalidate the enumerator.
        /// </summary>
        private void CopyConditionalInScope(Hashtable defaultScope, Hashtable scope)
        {
            ArrayList aParams = new ArrayList();
            ArrayList aNames = new ArrayList();

            foreach (string strKey in scope.Keys)
            {
                if (defaultScope.ContainsKey(strKey))
                {
                    IParamData copy = CopyConditionalInParameter(defaultScope[strKey] as IParamData, scope[strKey] as IParamData);

                    if (copy != null)
                    {
                        aNames.Add(strKey);
                        aParams.Add(copy);
                    }
                }
            }

            for (int counter = 0; counter < aNames.Count; counter++)
            {
                scope[aNames[counter]] = aParams[counter];
            }
        }


        /// <summary>
        /// Marks parameter conditional when its "en" counterpart is conditional and it is not. A
        /// ParamDataSimple is first rebuilt as a ParamDataComplex, and that new object is returned
        /// so the caller can store it. A parameter that is not simple is marked in place and null
        /// is returned. Null is also returned when either side is null or no change is needed.
        /// </summary>
        private IParamData CopyConditionalInParameter(IParamData defaultParameter, IParamData parameter)
        {
            IParamData pNewParamDataOriginalFallback = null;

            if (defaultParameter != null && parameter != null)
            {
                if (defaultParameter.IsEnumerationConditional() && !parameter.IsEnumerationConditional())
                {
                    if (parameter is ParamDataSimple)
                    {
                        parameter = new ParamDataComplex(parameter as ParamDataSimple);

                        pNewParamDataOriginalFallback = parameter;
                    }

                    parameter.SetEnumerationConditional(true);
                }
            }

            return pNewParamDataOriginalFallback;
        }

        /// <summary>
        /// The first HELPFILE per language is stored as two pseudo-parameters whose label text is
        /// the FREF and the ANCHORS attribute value; later ones are skipped.
        /// </summary>
        private void ReadLanguage(XmlElement xmlLang, Hashtable htLang)
        {
            foreach (XmlNode xmlNode in xmlLang)
            {
                XmlElement xmlEntry = xmlNode as XmlElement;
                if (xmlEntry != null)
                {
                    if (xmlEntry.Name == _cstrScopeElementName)
                    {
                        Hashtable htScope;

                        string scopeId = xmlEntry.GetAttribute(_cstrScopeIDAttributetName, string.Empty);

                        // A SCOPE whose ID already exists, in this file or an earlier one, merges
                        // into the existing table instead of replacing it.
                        if (htLang.Contains(scopeId))
                        {
                            htScope = htLang[scopeId] as Hashtable;
                        }
                        else
                        {
                            htScope = new Hashtable();
                            htLang.Add(scopeId, htScope);
                        }

                        ReadScope(xmlEntry, htScope);
                    }
                    else if (xmlEntry.Name == _cstrHelpFileElementName)
                    {
                        Hashtable htParameters;

                        // The help-file values get their own scope key, and only the first
                        // HELPFILE per language fills them. A missing FREF or ANCHORS attribute
                        // gives an empty label, because GetAttribute returns an empty string.
                        if (!htLang.Contains(_cstrInternalHelpFileParameters))
                        {
                            htParameters = new Hashtable();
                            htLang.Add(_cstrInternalHelpFileParameters, htParameters);
                        }
                        else
                        {
                            htParameters = htLang[_cstrInternalHelpFileParameters] as Hashtable;
                        }

                        ParamDataSimple helpFileParameter;
                        if (!htParameters.Contains(_cstrInternalParamHelpFileFRef))
                        {
                            helpFileParameter = new ParamDataSimple(_cstrInternalParamHelpFileFRef);
                            helpFileParameter.AddLabel(xmlEntry.GetAttribute(_cstrFREFAttribute, string.Empty), null);
                            htParameters.Add(_cstrInternalParamHelpFileFRef, helpFileParameter);
                        }

                        if (!htParameters.Contains(_cstrInternalParamHelpFileAnchors))
                        {
                            helpFileParameter = new ParamDataSimple(_cstrInternalParamHelpFileAnchors);
                            helpFileParameter.AddLabel(xmlEntry.GetAttribute(_cstrAnchorAttibute, string.Empty), null);
                            htParameters.Add(_cstrInternalParamHelpFileAnchors, helpFileParameter);
                        }
                    }
                }
            }
        }

        private void ReadScope(XmlElement xmlScope, Hashtable htScope)
        {
            foreach (XmlNode xmlNode in xmlScope)
            {
                XmlElement xmlParamData = xmlNode as XmlElement;

                if (xmlParamData != null && xmlParamData.Name == _cstrParamElementName)
                {
                    string strName = xmlParamData.GetAttribute(_cstrParamIDAttributetName, string.Empty);

                    // A duplicate NAME within the scope, from this file or an earlier one, is
                    // skipped so that the first definition stays.
                    if (htScope.Contains(strName))
                    {
                        continue;
                    }

                    ParamDataBase paramData = CreateParam(xmlParamData);

                    htScope.Add(strName, paramData);
                }
            }
        }

        /// <summary>
        /// Starts with a ParamDataSimple named by the NAME attribute. It is upgraded to a
        /// ParamDataComplex the first time an ENUM, LABEL or TOOLTIP child has a non-empty
        /// DDSTRING, and the upgrade happens before that child's item is added, so the item goes to
        /// the complex object. HELPTOPIC never triggers the upgrade, and children with other names
        /// are ignored.
        /// </summary>
        private ParamDataBase CreateParam(XmlElement xmlParamElement)
        {
            ParamDataBase param = new ParamDataSimple(xmlParamElement.GetAttribute(_cstrParamIDAttributetName, string.Empty));

            foreach (XmlNode xmlParamNode in xmlParamElement)
            {
                XmlElement xmlParam = xmlParamNode as XmlElement;

                if (xmlParam != null)
                {
                    switch (xmlParam.Name)
                    {
                        case _cstrEnumElementName:
                            string strDDString1 = xmlParam.GetAttribute(_cstrDDStringAttributetName, string.Empty);
                            string strId = xmlParam.GetAttribute(_cstrIDAttributetName, string.Empty);
                            string strLegend = xmlParam.GetAttribute(_cstrLegendAttributetName, string.Empty);

                            if (strDDString1 != string.Empty)
                            {
                                ConvertToComplex(ref param);
                            }
                            // ID is parsed with Convert.ToInt64, e.g. "3" gives 3. An empty or
                            // non-numeric ID throws FormatException and an out-of-range one throws
                            // OverflowException; neither is caught here, so it propagates out of
                            // the constructor.
                            param.AddEnumItem(Convert.ToInt64(strId), xmlParam.InnerText, strDDString1, strLegend);

                            break;

                        case _cstrLabelElementName:
                            string strDDStringLabel = xmlParam.GetAttribute(_cstrDDStringAttributetName, string.Empty);

                            if (strDDStringLabel != string.Empty)
                            {
                                ConvertToComplex(ref param);
                            }
                            param.AddLabel(xmlParam.InnerText, strDDStringLabel);

                            break;

                        
                        case _cstrTooltipElementName:
                            string strDDStringTooltip = xmlParam.GetAttribute(_cstrDDStringAttributetName, string.Empty);
                            if (strDDStringTooltip != string.Empty)
                            {
                                ConvertToComplex(ref param);
                            }
                            param.AddTooltip(xmlParam.InnerText, strDDStringTooltip);
                            break;

                        case _cstrHelptopicElementName:
                            param.AddHelpTopic(xmlParam.InnerText);
                            break;
                    }
                }
            }

            return param;
        }

        /// <summary>
        /// Replaces the caller's variable through ref. A parameter that is already complex is left
        /// as it is, so repeated calls change nothing.
        /// </summary>
        private void ConvertToComplex(ref ParamDataBase ParamData)
        {
            if (!(ParamData is ParamDataComplex))
            {
                ParamData = new ParamDataComplex(ParamData as ParamDataSimple);
            }
        }

        #endregion

        #region interface


        /// <summary>
        /// Walks the language, scope and parameter tables and returns null if any key is missing or
        /// after Release. For a language other than "en", the first successful fetch links the "en"
        /// entry with the same scope and name as FallbackParamData and keeps that link. If "en" has
        /// no such entry, the link stays null and is tried again on the next call. The recursive
        /// call ends because it asks for "en" itself.
        /// </summary>
        public IParamData GetParameterData(string bstrLanguageId, string bstrScope, string bstrParameter)
        {
            ParamDataBase paramData = null;

            //short cut
            Hashtable htParamData = _LanguageList;
            if (htParamData != null && htParamData.Contains(bstrLanguageId))
            {
                Hashtable htLang = htParamData[bstrLanguageId] as Hashtable;
                if (htLang.Contains(bstrScope))
                {
                    Hashtable htScope = htLang[bstrScope] as Hashtable;
                    if (htScope.Contains(bstrParameter))
                    {
                        paramData = htScope[bstrParameter] as ParamDataBase;
                    }
                }
            }

            if (paramData != null && bstrLanguageId != _cstrDefaultLanguageName)
            {
                //link the default language data as fallback
                if (paramData.FallbackParamData == null)
                {
                    paramData.FallbackParamData = GetParameterData(_cstrDefaultLanguageName, bstrScope, bstrParameter) as ParamDataBase;
                }
            }

            return paramData;
        }

        #endregion
    }
}

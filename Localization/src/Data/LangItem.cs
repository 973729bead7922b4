/*
 * Holds one supported language: its numeric id, its language string, and whether the id parsed.
 */
using System;

namespace Localization.Data
{
	public class LangItem
	{
		public readonly Int32 LanguageId;
		public readonly String LanguageString;
		public readonly Boolean Valid;
		internal LangItem(Int32 langid, String langstring, Boolean valid)
		{
			LanguageId = langid;
			LanguageString = langstring;
			Valid = valid;
		}
	}
}

/*
 * Stores localized text as a two-level table: a content key maps to an entry, and the entry maps a
 * language ID to the text. Lookups return an empty string when either the key or the language is
 * absent, so a missing translation shows blank instead of throwing. Static helpers build IDs and
 * list the supported codes.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GalriRo.Core
{
	[Serializable]
	public class LocalizationContext
	{
		// See Amazon Guidelines
		// https://developer.amazon.com/appsandservices/apis/engage/localization/latest/documentation/supported_languages.html
		public enum LanguageCode : int
		{
			en, //English
			fr, //French
			it, //Italian
			de, //German
			es, //Spanish
		}
		
		public enum CountryCode : int
		{
			US,
			FR,
			IT,
			DE,
			ES,
			MX,
			GB
		}
		
		/// <summary>
		/// https://developer.apple.com/library/ios/documentation/MacOSX/Conceptual/BPInternational/LanguageandLocaleIDs/LanguageandLocaleIDs.html#//apple_ref/doc/uid/10000171i-CH15-SW1
		/// </summary>
		/// <returns>
		/// The language ID.
		/// </returns>
		public static string BuildLanguageID(LanguageCode lc, CountryCode cc) 
		{
			// Joins with a hyphen: (en, US) gives "en-US", the form LocalizationManager uses for
			// its default language.
			return lc.ToString() + "-" + cc.ToString();
		}
		
		/// <summary>
		/// https://www.gnu.org/savannah-checkouts/gnu/gettext/manual/html_node/Locale-Names.html#Locale-Names
		/// </summary>
		/// <returns>
		/// The locale ID.
		/// </returns>
		public static string BuildLocaleID(LanguageCode lc, CountryCode cc) 
		{
			// The same parts joined with an underscore: (en, US) gives "en_US".
			return lc.ToString() + "_" + cc.ToString();
		}
		
		public static string[] BuildLanguageCodeList() 
		{
			// Names come back in declaration order: en, fr, it, de, es.
			return Enum.GetNames(typeof(LanguageCode));
		}
		
		public static string[] BuildCountryCodeList() 
		{
			return Enum.GetNames(typeof(CountryCode));		
		}
		
		[Serializable]
		public class LocalizationEntry
		{
			[SerializeField]
			private Dictionary<string, string> m_LocalizedStringDB = new Dictionary<string, string>();
			
			public void AddContent(string languageID, string content)
			{
				// Dictionary.Add throws on a language ID already present in this entry, so each
				// language can be added only once.
				m_LocalizedStringDB.Add(languageID, content);
			}
			
			public string GetContent(string languageID)
			{
				string potentialString = string.Empty;
				if(!m_LocalizedStringDB.TryGetValue(languageID, out potentialString)) {
					// A failed TryGetValue sets the out value to null; this restores the
					// empty-string result.
					potentialString = string.Empty;
				}
				
				return potentialString;
			}
		}
		
		[SerializeField]
		private Dictionary<string, LocalizationEntry> m_LocalizationDB = new Dictionary<string, LocalizationEntry>();
		
		public string GetLocalizedContent(string key, string languageID)
		{
			string ret = string.Empty;
			
			LocalizationEntry entry = null;
			if(m_LocalizationDB.TryGetValue(key, out entry)) {
				ret = entry.GetContent(languageID);
			}
			
			return ret;
		}
		
		[Conditional("UNITY_EDITOR")]
		private void VerifyData()
		{
		}

	}
}

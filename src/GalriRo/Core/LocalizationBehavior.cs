/*
 * Loads a LocalizationContext from an assigned text asset, decoding it with a formatter chosen by
 * name from the serialization config, and answers lookups in the user's language. That language
 * comes from the "lang" user option, falling back to the LocalizationManager default.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace GalriRo.Core
{	
	public class LocalizationBehavior : MonoBehaviour
	{
		public TextAsset m_LocalizationFile;
		public string m_Formatter;
		
		private LocalizationContext m_Context = null;
		public LocalizationContext Context
		{
			get {
				// In the editor the file is re-read on every access, so edits show up at once.
				if(m_Context == null || Application.isEditor == true) {
					LoadContext();
				}
				return m_Context;
			}
		}
		
		void Start()
		{
			LoadContext();
		}
		
		public void LoadContext()
		{
			if(m_LocalizationFile != null && m_Formatter != null) {
				IFormatter formatter = SerializerUtility.GetFormatterByName(m_Formatter);
				if(formatter != null) {
					m_Context = SerializerUtility.LoadBytesWithFormatter<LocalizationContext>(m_LocalizationFile.bytes, formatter);
				}
				
			}
		}
		
		public string GetLocalizedString(string key)
		{			
			return Context.GetLocalizedContent(key, UserOptions.Instance.GetString("lang", LocalizationManager.Instance.DefaultLanguage));
		}
		
		// Get a localized content URI (usually for textures)
		public string GetLocalizedContentURI(string key)
		{
			return GetLocalizedString(key);
		}
		
	}
}

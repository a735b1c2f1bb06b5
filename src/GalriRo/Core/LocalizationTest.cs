/*
 * On every GUI pass, shows the localized text for m_Key in an on-screen text area when a
 * LocalizationBehavior is assigned.
 */
using UnityEngine;

namespace GalriRo.Core
{
	public class LocalizationTest : MonoBehaviour
	{
		public LocalizationBehavior m_Localization = null;
		public string m_Key;
		
		void Start ()
		{
	
		}
		
		void OnGUI ()
		{
			if(m_Localization != null) {
				GUILayout.TextArea(m_Localization.GetLocalizedString(m_Key));
			}
		}
	}
}

/*
 * Provides one input object that survives scene loads, whose concrete class is named in the config
 * so a project can plug in its own subclass. The first access of Instance creates the GameObject,
 * adds the configured component, then runs OnInitialize. Each frame, an Escape press goes to
 * OnBackButtonPressed, which quits by default.
 */
using UnityEngine;

using System;

namespace GalriRo.Core
{
	public class InputManagerConfigHelper : Configurable, IConfigurable
	{
		[CMGUIHelpers.CustomRenderField("GalriRo.Core.Editors.InputManagerEditorConfig", "CustomFieldRenderCallback")]	
		public string m_TypeName = string.Empty;
		public static Configurable GetConfigurationData()
		{
			return new InputManagerConfigHelper();
		}
	}
	
	public class InputManager : MonoBehaviour 
	{
		private static InputManager m_Instance = null;
		public static InputManager Instance
		{
			get {
				if(m_Instance == null) {
					m_Instance = Create();
					m_Instance.Initialize();
				}
				return m_Instance;
			}
		}
		
		
		public bool GetKeyDown(KeyCode code)
		{
			return Input.GetKeyDown(code);
		}
		
		protected virtual void OnInitialize()
		{
		}
		
		protected virtual void OnBackButtonPressed()
		{
			Application.Quit();
		}
		
		private void Update()
		{
			if(GetKeyDown(KeyCode.Escape)) {
				OnBackButtonPressed();
			}
		}
		
		private static InputManager Create ()
		{
			InputManager manager = null;
			GameObject go = new GameObject("InputManager");
			
			DontDestroyOnLoad(go);
			
			InputManagerConfigHelper data = ConfigManager.Instance.GetData<InputManagerConfigHelper>();
			// Type.GetType needs an assembly-qualified name for types outside this assembly; when
			// the name doesn't resolve or the added component isn't an InputManager, the base
			// class is added instead.
			Type managerType = Type.GetType(data.m_TypeName);
			if(managerType != null) {
				manager = go.AddComponent(managerType) as InputManager;
			}
			// Try to fallback
			if(manager == null) {
				manager = go.AddComponent<InputManager>();
			}
			
			return manager;
		}
		
		private void Initialize ()
		{
			OnInitialize();
		}
	}
}

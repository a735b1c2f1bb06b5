/*
 * On Awake, reads BootStrapperConfig through ConfigManager, sets its frame rate (30 unless
 * configured) as the target, keeps the screen from sleeping, then calls OnBootStrap for subclasses
 * to extend startup.
 */
using System;
using UnityEngine;

namespace GalriRo.Core
{
	[System.Serializable]
	public class BootStrapperConfig : Configurable, IConfigurable
	{
		public int FrameRate = 30;
		
		private static Configurable GetConfigurationData()
		{
			return new BootStrapperConfig();
		}
	}

	public class BootStrapper : MonoBehaviour 
	{
		public void Awake()
		{
			BootStrapperConfig config = ConfigManager.Instance.GetData<BootStrapperConfig>();
			
			Application.targetFrameRate = config.FrameRate;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			
			OnBootStrap();
		}
		
		protected virtual void OnBootStrap()
		{
			
		}
	}
}

/*
 * Plays the assigned SoundBehavior on each OnClick; with none assigned, clicks make no sound.
 */
using UnityEngine;

namespace GalriRo.Core
{
	public class ButtonSoundAdapter : MonoBehaviour
	{
		public SoundBehavior m_SoundBehavior;
		private void OnClick()
		{
			if(m_SoundBehavior != null) {
				m_SoundBehavior.Play();
			}
		}
		
	}
}

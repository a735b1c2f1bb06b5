/*
 * Polls the screen's aspect ratio every half second from an object kept across scene loads.
 * Whenever the derived orientation changes, it broadcasts a static event and stores the value in
 * the static Current.
 */
using UnityEngine;
using System.Collections;

public class OrientationMonitor : MonoBehaviour { 

	public delegate void OrientationDelegate(ScreenOrientation orientation);

	/// <summary>
	/// Starts with an empty handler, so raising the event needs no null check when nobody has
	/// subscribed.
	/// </summary>
	public static event OrientationDelegate OrientationChanged = delegate {};

	public ScreenOrientation Override;

	private float _minLandscapeRatio = 800f / 620f;	

	public static ScreenOrientation Current;

	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Start()
	{
		StartCoroutine(Monitor());
	}

	public IEnumerator Monitor()
	{
		var wait = new WaitForSeconds(0.5f);

		while (true)
		{
			if (LandscapeAllowed())
			{
				// Landscape needs width/height of at least 800/620, about 1.29. For example,
				// 1024x768 (1.33) counts as landscape, while 1280x1000 (1.28) counts as portrait.
				var orientation = (Screen.width / (float)Screen.height >= _minLandscapeRatio) ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

				if (orientation != Current)
				{
					Current = orientation;
					OrientationChanged(Current);
				}
				
				yield return wait;
			}
			else
			{
				Screen.orientation = ScreenOrientation.Portrait;

				if (Current != ScreenOrientation.Portrait)
				{
					Current = ScreenOrientation.Portrait;
					OrientationChanged(Current);
				}
				yield break;
			}
		}
	}
	
	private bool LandscapeAllowed()
	{
		bool allowed = false;

		allowed = true;

		return allowed;
	}
}

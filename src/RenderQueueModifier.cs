using UnityEngine;
using System;

/// <summary>
/// This class allows you to modify the render queue of an object easily.
/// 
/// On start, the script creates an instance of the material the renderer
/// (or the particle system's renderer) is using, assigns it the configured
/// render queue and applies it. The instance is freed when the game object
/// this component is attached to is destroyed.
/// </summary>
public class RenderQueueModifier : MonoBehaviour 
{	
	/// <summary>
	/// The render queue value you wish to use. By default, it begins with the value 3000.
	/// </summary>
	public int renderQueue = 3000;

	/// <summary>
	/// Holds the per-object copy so OnDestroy can release it.
	/// </summary>
	Material mMat;
	
	//Sets the value of render queue upon start
	void Start()
	{
		// prefer renderer. if null, get particle system renderer.
		Renderer r = renderer;
		if (r == null)
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			if (ps != null) 
			{
				// Used only when the object has no renderer of its own.
				r = ps.renderer;
			}
		}

		if (r != null) 
		{
			// Copies the shared material so that changing the queue does not affect other objects
			// using it.
			mMat = new Material(r.sharedMaterial);
			mMat.renderQueue = renderQueue;
			r.material = mMat;
		}
	}

	//Frees the unmanaged memory this script created on destruction of the game object.
	void OnDestroy()
	{
		if (mMat != null)
		{
			// Materials created with new are not freed along with the game object.
			UnityEngine.Object.Destroy(mMat);
		}
	}
}

/*
 * Shows Textures[index] on this object's UITexture. The index must be in range, and Start must
 * already have run.
 */
using UnityEngine;

public class UITexture_TextureController : MonoBehaviour {

    public Texture[] Textures;

    private UITexture uiT;

	// Use this for initialization
	void Start () {
        uiT = GetComponent<UITexture>();
	}

    public void SetTexture(int index)
    {
        uiT.mainTexture = Textures[index];
    }
}

using UnityEngine;

public class UI_NumberTextureController : MonoBehaviour {

    public Texture[] Textures;
    public UITexture SelfTexture;

	// Use this for initialization
	void Awake () {
        SelfTexture = gameObject.GetComponent<UITexture>();
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// howMany must be a valid index into Textures.
    /// </summary>
    public void SetNum(int howMany)
    {
        if(SelfTexture != null)
            SelfTexture.mainTexture = Textures[howMany];
    }
}

using UnityEngine;

public class UIPanelFader : MonoBehaviour {

    public float FadeRate = 2;
    public bool fade;
    public bool fadeIn;
    private float currentAlpha;
    
    private UIPanel myP;

	// Use this for initialization
	void Start (){
        myP = GetComponent<UIPanel>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!fade)
            return;

        // FadeRate is alpha per second of scaled time, so the default 2 fades in half a second.
        if (fadeIn)
            myP.alpha += FadeRate * Time.deltaTime;
        else
            myP.alpha -= FadeRate * Time.deltaTime;

        myP.alpha = Mathf.Clamp(myP.alpha, 0, 1);

        CheckShouldFade();
	}

    void CheckShouldFade()
    {
        // Fading stops only at the clamped ends 0 or 1.
        if (myP.alpha == 0 || myP.alpha == 1)
            fade = false;
    }
}

/*
 * One level button on the level select screen. On Awake it reads the level's unlocked state and
 * stars from Game.Instance, and if the level is unlocked it shows the open sprite, label and
 * stars. Tapping an unlocked button blocks further taps and loads GameScene additively. It then
 * tells the LevelLoader which level to build and removes the menu UI.
 */
using System.Collections;
using UnityEngine;

public class UI_LevelSelect_LevelController : MonoBehaviour
{
    public bool unlocked;
    public UISprite LockedTexture;
    public UISprite UnlockedTexture;
    public UISprite Star1, Star2, Star3;
    public UISprite Star1_on, Star2_on, Star3_on;

    public UILabel LevelNameLabel;

    public int levelId, worldId;

    private Collider myC;

    void Awake()
    {
        myC = gameObject.collider;
        // Replaces any value set in the inspector with the first UILabel found on this object or
        // its children.
        LevelNameLabel = gameObject.GetComponentInChildren<UILabel>();

        // worldId and levelId must already be set, e.g. in the inspector, since they index the
        // saved progress here.
        if (Game.Instance.Worlds[worldId].levels[levelId].unlocked)
        {
            Unlock(Game.Instance.Worlds[worldId].levels[levelId].completedStars);
        }
    }

    /// <summary>
    /// Each star has an unlit and a lit sprite, and the first numStars are lit. Any value other
    /// than 0, 1 or 2, such as 3, 7 or -1, lights all three.
    /// </summary>
    public void SetStars(int numStars)
    {
        #region Light Lit Stars
        if (numStars == 0)
        {
            Star1.enabled = true;
            Star2.enabled = true;
            Star3.enabled = true;
            Star1_on.enabled = false;
            Star2_on.enabled = false;
            Star3_on.enabled = false;
        }
        else if (numStars == 1)
        {
            Star1.enabled = false;
            Star2.enabled = true;
            Star3.enabled = true;
            Star1_on.enabled = true;
            Star2_on.enabled = false;
            Star3_on.enabled = false;
        }
        else if (numStars == 2)
        {
            Star1.enabled = false;
            Star2.enabled = false;
            Star3.enabled = true;
            Star1_on.enabled = true;
            Star2_on.enabled = true;
            Star3_on.enabled = false;
        }
        else
        {
            Star1.enabled = false;
            Star2.enabled = false;
            Star3.enabled = false;
            Star1_on.enabled = true;
            Star2_on.enabled = true;
            Star3_on.enabled = true;
        }
        #endregion
    }

    public void Unlock(int stars)
    {
        LockedTexture.enabled = false;
        UnlockedTexture.enabled = true;
        LevelNameLabel.enabled = true;
        unlocked = true;
        myC.collider.enabled = true;

        SetStars(stars);
    }
    
    public void LoadLevelAsync()
    {
        if (unlocked)
        {
            // Disabling every collider under the shared parent stops repeated taps, and taps on
            // other levels, while loading.
            Collider[] c = transform.parent.GetComponentsInChildren<Collider>();

            for (int i = 0; i < c.Length; i++)
            {
                c[i].enabled = false;
            }

            StartCoroutine(LoadNewScene());
        }
    }

    private IEnumerator LoadNewScene()
    {
        EN_SoundManager SoundManager = GameObject.Find("SoundManager").GetComponent<EN_SoundManager>();
        SoundManager.MusicChannel.Stop();
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        GameObject LoadingObj = (GameObject)Instantiate(Resources.Load("LOADING"));

        AsyncOperation async = Application.LoadLevelAdditiveAsync("GameScene");
        yield return async;

        LevelLoader LL = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
        LL.levelId = levelId;
        LL.worldId = worldId;
        LL.LoadingObj = LoadingObj;
        // Ids are zero-based but level names are one-based, so world 0, level 2 gives LEVEL_1_3.
        string newLevelName = "LEVEL_" + (worldId + 1).ToString() + "_" + (levelId + 1).ToString();
        LL.LoadLevel(newLevelName);

        GameObject uiR = GameObject.Find("UI Root (2D)");
        Destroy(uiR);



    }
}

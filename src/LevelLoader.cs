/*
 * Instantiates level prefabs by name from Resources and hands each new LevelController the current
 * world and level ids plus the loading overlay; it also sets a 30 fps frame rate target.
 */
using UnityEngine;

public class LevelLoader : MonoBehaviour
{
	public string LevelToLoad;
    public GameObject LoadingObj;
	public int levelId;
    public int worldId;

	// Use this for initialization
	void Start ()
	{
        Application.targetFrameRate = 30;
        System.GC.Collect();
	}
	
	// Update is called once per frame
	void  Update ()
	{

	}

	public void LoadLevel(string levelName)
	{
		LevelToLoad = levelName;

		//Instantiate 
		GameObject LevelObj =  (GameObject)Instantiate(Resources.Load("Levels/" + levelName));
		LevelController LC = LevelObj.GetComponentInChildren<LevelController>();
		// The ids are written as soon as Instantiate returns, before the new controller's Start
		// reads them for music and metrics.
		LC.levelId = levelId;
        LC.worldId = worldId;
        LC.LoadingObj = LoadingObj;
    }
}

/*
 * Test helper. StartupLevel loads GameScene additively, then removes this scene's 2D UI root once
 * loading has finished, leaving the loaded scene on screen.
 */
using System.Collections;
using UnityEngine;

public class TestLoadScript : MonoBehaviour
{

    public GameObject LevelToTestLoad;

    public void StartupLevel()
    {
        StartCoroutine(LoadNewScene());
    }

    void Update()
    {

    }

    private IEnumerator LoadNewScene()
    {
        AsyncOperation async = Application.LoadLevelAdditiveAsync("GameScene");
        yield return async;

        LevelLoader LL = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();

        GameObject uiR = GameObject.Find("UI Root (2D)");
        Destroy(uiR);

    }
}

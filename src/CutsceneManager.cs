/*
 * Steps through cutscenes, each a list of Unity scenes loaded additively one at a time.
 * LoadCutScene unloads the current scene and starts the chosen cutscene from its first scene. Each
 * loaded scene's sequence manager registers here, and its completion event advances to the next
 * scene. Moving past the last scene ends the cutscene, which for cutscene 0 loads the campaign and
 * brain 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Utils;

[System.Serializable]
public class CutScene
{
    public List<SceneField> unityScenes;
}

//manages which sequence to load
public class CutsceneManager : MonoBehaviorSingleton<CutsceneManager>
{
    /// <summary>
    /// A value of -1 means no scene of the current cutscene is loaded yet; LoadNextUnityScene then
    /// moves it to 0.
    /// </summary>
    public int currentUnityScene = -1;
    
    public int currentCutScene = 0;
    public List<CutScene> cutScenes;
    float startTime;

    void Update()
    {
        if (Debug.isDebugBuild)
        {
            // Debug builds only: Shift with ] or [ jumps between scenes, while the sequence
            // manager handles the same keys without Shift.
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.RightBracket))
            {
                LoadNextUnityScene();
            }
            if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.LeftBracket))
            {
                LoadPreviousUnityScene();
            }
        }
    }

    /// <summary>
    /// Unloads any scene of the previous cutscene and resets currentUnityScene to -1.
    /// </summary>
    public void LoadCutScene(int index)
    {
        UnloadCurrentCutscene(currentUnityScene);
        currentCutScene = index;
        currentUnityScene = -1;
        LoadNextUnityScene();
        startTime = Time.time;
    }

    public void LoadNextUnityScene()
    {
        UnloadCurrentCutscene(currentUnityScene);

        // The index can reach Count, one past the last scene. For example, with 3 scenes,
        // advancing from 2 gives 3, which LoadUnityScene treats as the end of the cutscene.
        if (currentUnityScene < cutScenes[currentCutScene].unityScenes.Count)
        {
            currentUnityScene++;
        }

        LoadUnityScene(currentUnityScene);
    }

    public void LoadPreviousUnityScene()
    {
        UnloadCurrentCutscene(currentUnityScene);

        if (currentUnityScene > 0)
        {
            currentUnityScene--;
        }

        LoadUnityScene(currentUnityScene);
    }

    void LoadUnityScene(int index)
    {
        if (index < cutScenes[currentCutScene].unityScenes.Count)
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
            // Additive loading keeps the scenes that are already loaded.
            SceneManager.LoadScene(cutScenes[currentCutScene].unityScenes[index].SceneName, LoadSceneMode.Additive);
        }
        else
        {
            GlobalUtils.DebugLogWarning("NO MORE CUTSCENES");
            EndCutscene();
        }
    }

    public void EndCutscene()
    {
        switch (currentCutScene)
        {
            case 0:
                MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
                MonoBehaviorSingleton<GameManager>.singleton.LoadGameMode(GameModes.campaign, "001 Holo-Horizon", false, 11);
                for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
                {
                    MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].instrumentName);
                }
                MonoBehaviorSingleton<GameManager>.singleton.LoadBrain(0, false);
                break;
            default:
                break;
        }
    }

    void UnloadCurrentCutscene(int index)
    {
        // Skips out-of-range indices, such as -1 before the first load or Count after the end.
        if (index >= 0 && index < cutScenes[currentCutScene].unityScenes.Count)
        {
            SceneManager.UnloadScene(cutScenes[currentCutScene].unityScenes[index].SceneName);
            Resources.UnloadUnusedAssets();
        }
    }

    public void OnUnitySceneLoaded(CutsceneSequenceManager seqManager)
    {
        GlobalUtils.DebugLog("OnCutsceneLoaded");
        // Subscribes LoadNextUnityScene, so finishing the sequence loads the next scene.
        seqManager.OnCutsceneComplete += LoadNextUnityScene;
    }
}

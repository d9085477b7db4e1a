using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The level music (Global prefab): it plays in the level scene while sound is on, until stopped.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    public AudioSource levelMusic;

    void Awake()
    {
        instance = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Level" && GameStateManager.enableSound)
        {
            levelMusic.loop = true;
            levelMusic.Play();
        }
        else
        {
            StopLevelMusic();
        }
    }

    public void StopLevelMusic()
    {
        levelMusic.Stop();
    }
}

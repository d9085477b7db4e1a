/*
 * Entry-scene window that targets 60 fps. On the pass with no LevelManager, it creates the
 * persistent Global object, initializes ads, records the start time and picks one store package to
 * show; otherwise it only closes the level canvas. Its bound handlers load the Level or
 * StartGarage scene.
 */
using ClientCore;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
public class Bootstrap : WWindow
{
    public Transform globalTrans;
    private void Awake()
    {
        Application.targetFrameRate = 60;
        // A missing LevelManager selects the one-time setup path.
        if (LevelManager.instance == null)
        {
            UIManagerT.Singleton.DestroyWindow("StartGarageLoadingPanel");
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            var global = GameObject.Instantiate(globalTrans);
            global.name = "Global";
            GameObject.DontDestroyOnLoad(global);                  
            AdManager.instance.Init();               
            PlayerData.instance.firstStartTime = DateTime.UtcNow;
            PlayerData.instance.CalcContinueStartDay();

            // Exactly one package flag is set, in priority order: novice, special, gold, then
            // recommended.
            if (PlayerData.instance.noviceIap)
            {
                PlayerData.instance.showNovicePackage = true;
            }
            else if (PlayerData.instance.haveSpecialPackage)
                 PlayerData.instance.showSpecialPackage = true;
            else if (PlayerData.instance.goldPackageIap)
                 PlayerData.instance.showgoldPackage = true;
            else 
                PlayerData.instance.showRecommendPackage = true;

        }
        else
        {
            UIManagerT.Singleton.DestroyWindow("LevelCanvas");            
        }
    }

    private void Update()
    {
    }

    // The Entry screen's buttons: play the current level, or open the garage.
    [ComBind]
    public void OnPlay()
    {
        SceneManager.LoadScene("Level");
    }

    [ComBind]
    public void OnGarage()
    {
        SceneManager.LoadScene("StartGarage");
    }

}

/*
 * Central place for scene changes. Most methods show the Preloader and load the target scene in
 * its completion callback, while the tutorial reset and clearing of Facebook friends run right
 * away, before the load. Map loads go through UpdateManager first: the first map load of the
 * session runs the startup config check, and later ones only check web config updates for
 * MapLoader.locationToLoad. The firstMapLoad flag switches between the two once the first load
 * completes. The map-scene methods also reset the time scale and stop music when coming from
 * another scene.
 */
using DG.Tweening;
using Game;
using Game.ExternalServices.Facebook;
using Game.Base;
using Game.Base.Configs;
using Game.UI;
using Game.UI.Menu;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ScenesNavigator
{
    public static void GoToMenuScene()
    {
        Game.UI.Preloader.Instance.SetNight(false);
        Game.UI.Preloader.Instance.Show(() =>
        {
            // Once the final level has been loaded, the menu request goes to the map instead.
            if (PlayerParams.FinalLevelLoaded)
            {
                SceneManager.LoadScene(MAP_SCENE_NAME);
            }
            else
            {
                SceneManager.LoadScene(MENU_SCENE_NAME);
            }
        });

        // Runs right after Show is called, not after the scene loads.
        Game.Base.TutorialMain.Instance.Reset();
        FacebookManager.ClearFriends();
    }

    public static void GoToDebugScreen()
    {
        Game.UI.Preloader.Instance.SetNight(false);
        AudioManager.Instance.Notify(AudioManager.MusicEvent.MUSIC_STOP);
        Game.UI.Preloader.Instance.Show(() =>
        {
            SceneManager.LoadScene(MENU_SCENE_NAME);
        });

        Game.Base.TutorialMain.Instance.Reset();
        FacebookManager.ClearFriends();
    }

    public static void GoToGameplayeScene()
    {
        Game.UI.Preloader.Instance.Show(() =>
        {
            SceneManager.LoadScene(GAMEPLAY_SCENE_NAME);
        });

        Game.Base.TutorialMain.Instance.Reset();
        FacebookManager.ClearFriends();
    }

    public static void GoToMapImmediately()
    {
        // No preloader is shown here; the scene loads as soon as the update check completes.
        if (firstMapLoad)
        {
            MapLoader.locationToLoad = MapLoader.GetLocationForLevel(PlayerParams.AvailableLevelNum);
            Preloader.Instance.ShowCheckUpdatesText(true);
            Helpers.StartCoroutine(UpdateManager.Instance.CheckUpdatesConfigsOnStartup(() =>
            {
                // Tutorial 1 at step 1 is completed before the map is shown.
                bool tutorialLastStep = TutorialMain.Instance.TutorialNumber == 1 
                    && TutorialMain.Instance.TutorialStep == 1;
                if (tutorialLastStep)
                {
                    TutorialMain.Instance.CompleteStep();
                }

                SceneManager.LoadScene(MAP_SCENE_NAME);
                // Cleared only inside the callback, so a second call before it runs repeats the
                // startup check.
                firstMapLoad = false;
            }));
        }
        else
        {
            Helpers.StartCoroutine(UpdateManager.Instance.CheckConfigsWebUpdatesForLocation(
                MapLoader.locationToLoad, () => 
                {
                    SceneManager.LoadScene(MAP_SCENE_NAME); 
                }));
        }
    }

    public static void GoToMapScene()
    {
        // Restores normal time speed before the transition.
        Time.timeScale = 1f;

        // Music is stopped only when coming from another scene, so a map-to-map reload keeps it
        // playing.
        if (SceneManager.GetActiveScene().name != MAP_SCENE_NAME)
        {
            AudioManager.Instance.Notify(AudioManager.MusicEvent.MUSIC_STOP);    
        }

        // With 12 levels available: LoadNextLevel after level 5 shows 6, and after level 12 it
        // shows 13, capped to 12. Without it, last level 5 shows 5, and last level 0 shows 12.
        int levelToShow = PlayerParams.AvailableLevelNum;
        if (PlayerParams.LoadNextLevel)
        {
            levelToShow = PlayerParams.LastLoadedLevelNum + 1;
            if (levelToShow > PlayerParams.AvailableLevelNum)
            {
                levelToShow = PlayerParams.AvailableLevelNum;
            }
        }
        else if (PlayerParams.LastLoadedLevelNum > 0)
        {
            levelToShow = PlayerParams.LastLoadedLevelNum;
        }

        MapLoader.locationToLoad = MapLoader.GetLocationForLevel(levelToShow);

        Game.UI.Preloader.Instance.SetNight(false);
        Game.UI.Preloader.Instance.Show(() =>  
        {
            if (firstMapLoad)
            {
                Preloader.Instance.ShowCheckUpdatesText(true);
                Helpers.StartCoroutine(UpdateManager.Instance.CheckUpdatesConfigsOnStartup(() =>
                {
                    SceneManager.LoadScene(MAP_SCENE_NAME);
                    firstMapLoad = false;
                }));
            }
            else
            {
                Helpers.StartCoroutine(UpdateManager.Instance.CheckConfigsWebUpdatesForLocation(
                    MapLoader.locationToLoad, () =>
                    {
                        SceneManager.LoadScene(MAP_SCENE_NAME); 
                    }));    
            }
        });

        Game.Base.TutorialMain.Instance.Reset();
        FacebookManager.ClearFriends();
    }

    public static void GoToMapScene(LOCATION_TYPE locationType)
    {
        Time.timeScale = 1f;

        if (SceneManager.GetActiveScene().name != MAP_SCENE_NAME)
        {
            AudioManager.Instance.Notify(AudioManager.MusicEvent.MUSIC_STOP);    
        }

        // The caller's location is used as given, with no level lookup.
        MapLoader.locationToLoad = locationType;

        Game.UI.Preloader.Instance.SetNight(false);
        Game.UI.Preloader.Instance.Show(() =>  
        {
            if (firstMapLoad)
            {
                Preloader.Instance.ShowCheckUpdatesText(true);
                Helpers.StartCoroutine(UpdateManager.Instance.CheckUpdatesConfigsOnStartup(() =>
                {
                    SceneManager.LoadScene(MAP_SCENE_NAME);
                    firstMapLoad = false;
                }));
            }
            else
            {
                Helpers.StartCoroutine(UpdateManager.Instance.CheckConfigsWebUpdatesForLocation(
                    MapLoader.locationToLoad, () =>
                    {
                        SceneManager.LoadScene(MAP_SCENE_NAME); 
                    }));    
            }
        });

        Game.Base.TutorialMain.Instance.Reset();
        FacebookManager.ClearFriends();
    }

    public static bool GameplayScene
    {
        get { return SceneManager.GetActiveScene().name == GAMEPLAY_SCENE_NAME; }
    }

    public static bool MapScene
    {
        get { return SceneManager.GetActiveScene().name == MAP_SCENE_NAME; }
    }

    /// <summary>
    /// These must match the scene names known to SceneManager.
    /// </summary>
    private static string MENU_SCENE_NAME = "menu";
    private static string GAMEPLAY_SCENE_NAME = "gameplay_scene";
    private static string MAP_SCENE_NAME = "map";

    /// <summary>
    /// Static, so it holds for the whole session, across scene loads.
    /// </summary>
    private static bool firstMapLoad = true;
}

/*
 * Coordinates the match lifecycle and the switches between the manager scene, tactical battle
 * scenes and out-of-game. New or loaded matches are set up, then the "!supervisor" scene is
 * loaded; its sceneLoaded callback reads initialiseTo, forceInitialiseSceneName and startPayload
 * to choose the first mode. setGameMode unloads the current mode's scene, then either loads the
 * manager scene or creates a PreloadStatus for the battle, which LoadingScreenManager polls and
 * finishes. startPayload is the shared hand-off, holding a TacticalPayload or ManagerPayload
 * between these steps.
 */
using System.Collections.Generic;
using System.IO;
using JALNERO.Console;
using JALNERO.Core.Common;
using JALNERO.Core.Events;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical;
using JALNERO.UI.CampaignManager;
using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Sys;
using JALNERO.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace JALNERO.Core.Supervisor {
  public class SupervisorService : Service<SupervisorService> {
    /// <summary>
    /// Switching covers the time between leaving for a battle and its preload ending, when
    /// preloadEnd sets Tactical.
    /// </summary>
    public enum GameMode {
      Tactical,
      Manager,
      OutOfGame,
      Switching,
      Unset
    }

    public static string recoverToCampaign = "";
    public static string recoverToMission = "";

    public bool matchInitialised = false;
    /// <summary>
    /// Both are read by OnSceneLoaded when "!supervisor" loads, so they must be set before that
    /// load is requested.
    /// </summary>
    public GameMode initialiseTo = GameMode.Manager;
    public string forceInitialiseSceneName = null;

    public Match match = null;
    public Media media;
    public GameEvents events = null;
    public GameVarsService gameVars = null;
    public Scene supervisorScene;
    private SceneLoader sceneLoader = null;
    public GameObject loadingScreen = null;
    public PreloadStatus preloadStatus = null;
    private string lastTacticalSceneName = "";

    public StateData cachedRestartState = null;
    public StateData loadedState = null;

    // Used to define unique ids for multiple ships
    public int creationIndex = 0;
    public bool showDemoSplashOnMainMenu;

    public GameMode gameMode = GameMode.OutOfGame;
    /// <summary>
    /// Actions wait here until doManagerCallbackOnLoad runs them.
    /// </summary>
    public List<System.Action> callbackOnManagerLoad = new List<System.Action>();

    private object startPayload = null;

    /// <summary>
    /// The sceneLoaded subscription means OnSceneLoaded runs for every scene loaded while this
    /// service exists.
    /// </summary>
    public SupervisorService() {
      gameMode = GameMode.OutOfGame;

      media = new Media();

      SceneManager.sceneLoaded += OnSceneLoaded;

      events = Service<GameEvents>.GetInstance();
    }

    public void reset() {
      gameMode = GameMode.OutOfGame;
      lastTacticalSceneName = "";
    }

    /// <summary>
    /// With clear true every open scene is replaced by the supervisor scene; with false the
    /// supervisor is added beside them.
    /// </summary>
    public void jumpMatchInit(GameMode startingMode, GameType gameType, GameOptions gameOptions = null, bool clear = true, string forceInitialSceneName = null, CampaignData campaignData = null) {
      matchInit(gameType, gameOptions, campaignData);
      initialiseTo = startingMode;
      forceInitialiseSceneName = forceInitialSceneName;
      if (clear) {
        SceneManager.LoadScene("!supervisor", LoadSceneMode.Single);
      } else {
        Debug.Log("Loading supervisor");
        SceneManager.LoadScene("!supervisor", LoadSceneMode.Additive);
      }
    }

    /// <summary>
    /// The old match is unloaded first so its campaign is deactivated; commonInit resets stock,
    /// game vars and UI before the new match is set up.
    /// </summary>
    public void matchInit(GameType gameType, GameOptions gameOptions = null, CampaignData campaignData = null) {
      matchUnload();
      match = new Match(gameType, campaignData, gameOptions);
      commonInit();
      match.setupNew();
    }

    /// <summary>
    /// Returns true once the supervisor load is requested; if any step throws, the previous Match
    /// object is put back and false returned.
    /// </summary>
    public bool matchLoadInit(StateData stateData, TacticalPayload restartPayload = null) {
      Match oldMatch = matchUnload();
      try {
        match = new Match();
        match.resetTo(stateData);
        commonInit();
        match.setupLoaded(stateData);
        gameMode = GameMode.OutOfGame;
        // A save taken in tactical mode, or any restart, goes to the "battle" scene; a fresh
        // TacticalPayload then carries the loaded state.
        if (stateData.gameMode == GameMode.Tactical || restartPayload != null) {
          initialiseTo = GameMode.Tactical;
          forceInitialiseSceneName = "battle";
          if (restartPayload == null) {
            TacticalPayload tacticalPayload = new TacticalPayload(null);
            tacticalPayload.setLoadedState(stateData);
            startPayload = tacticalPayload;
          } else {
            startPayload = restartPayload;
          }
        } else {
          initialiseTo = GameMode.Manager;
          forceInitialiseSceneName = "manager";
          startPayload = new ManagerPayload() { loadedState = stateData };
        }

        SceneManager.LoadScene("!supervisor", LoadSceneMode.Single);
        return true;
      } catch (System.Exception ee) {
        match = oldMatch;
        Service<ConsoleController>.GetInstance().logException("Error initialising game state: \n" + ee.Message, ee);

        return false;
      }
    }

    public void commonInit() {
      StockManager.init();
      gameVars = new GameVarsService();

      UIController.init();
      matchInitialised = true;
    }

    /// <summary>
    /// Returns the old match so a failed load can restore it.
    /// </summary>
    public Match matchUnload() {
      if (match != null) {
        if (match.state != null) {
          if (match.state.campaign != null) {
            match.state.campaign.deactivateCampaign();
          }
        }
      }

      Match tempOldMatch = match;
      match = null;

      return tempOldMatch;
    }

    /// <summary>
    /// cachedRestartState is filled when setGameMode applies a tactical payload with a restart
    /// state; the new payload keeps the current tactical system as its location.
    /// </summary>
    public void restartMission() {
      if (cachedRestartState == null) {
        Debug.LogError("Unable to use cached restart state, it is null.");
        return;
      }
      TacticalPayload payload = new TacticalPayload(match.state.getTacticalSystem());
      payload.setRestartState(cachedRestartState);

      matchLoadInit(cachedRestartState, payload);
    }

    public void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
      if (scene.name == "!supervisor") {
        supervisorScene = scene;
        sceneLoader = (SceneLoader)Object.FindObjectOfType(typeof(SceneLoader));

        loadingScreen = GameObject.FindGameObjectWithTag("LoadingScreen");
        loadingScreen.SetActive(true);

        // A missing scene is not valid, so this test decides whether the unload is attempted.
        if (SceneManager.GetSceneByName(forceInitialiseSceneName).IsValid()) {
          Debug.Log("Unloading " + forceInitialiseSceneName);
          SceneManager.UnloadSceneAsync(forceInitialiseSceneName);
        }

        if (initialiseTo == GameMode.Tactical) {
          TacticalPayload payload;
          // A payload from a loaded save takes that save's stored restart state; without a
          // tactical payload the current match state is exported as the restart point.
          if (startPayload is TacticalPayload) {
            payload = (TacticalPayload)startPayload;

            if (payload.loadedState != null) {
              payload.setRestartState(payload.loadedState.tacticalStateData.restartState);
            }
          } else {
            payload = new TacticalPayload(null);
            payload.setRestartState(Service<SupervisorService>.GetInstance().match.state.exportStateData());
          }
          // restart.json in the persistent data path is overwritten each time the supervisor
          // starts a tactical mode.
          File.WriteAllText(Application.persistentDataPath + "/" + "restart.json", Service<SupervisorService>.GetInstance().match.state.exportStateData().getJSONObject(false).ToString());
          setGameMode(initialiseTo, payload, forceInitialiseSceneName);
        } else {
          setGameMode(initialiseTo, forceInitialiseSceneName);
        }

        OptionsService os = Service<OptionsService>.GetInstance();
        os.systemOptions.updateVolumeMixer(os.getAudioMixer());
      } else {
        // For any other scene, loadingScreen is only set once the supervisor has loaded; the new
        // scene is made active and, in tactical mode, receives the object pool.
        if (loadingScreen != null) {
          loadingScreen.SetActive(false);

          SceneManager.SetActiveScene(scene);
          if (gameMode == GameMode.Tactical) {
            Service<ObjectPool>.GetInstance().movePoolToScene(scene);
          }

          Debug.Log("SCENE LOADED: " + scene.name);

          OptionsService os = Service<OptionsService>.GetInstance();
          os.systemOptions.updateVolumeMixer(os.getAudioMixer());
        }
      }
    }

    /// <summary>
    /// Unloads by the current mode (nothing when heading out of game), shows the loading screen,
    /// then enters the new mode.
    /// </summary>
    public void setGameMode(GameMode newGameMode, string forceSceneName = null) {
      if (match != null) {
        match.resetGameSpeed();
      }

      Scene sceneToLoadInto;
      GameMode gameModeToUnload = gameMode;
      if (newGameMode == GameMode.OutOfGame) {
        gameModeToUnload = newGameMode;
      }

      switch (gameModeToUnload) {
        case GameMode.Tactical:
          if (match.state.getTacticalSystem() != null) {
            Service<TacticalSceneService>.GetInstance().packUpScene();
          }

          // if not going back out of the game, save the battle report to
          // start payload...
          if (newGameMode != GameMode.OutOfGame) {
            BattleReport br = Service<BattleReportService>.GetInstance().getBattleReport();
            // This replaces any payload an overload stored before calling here.
            startPayload = new ManagerPayload() { battleReport = br };
          }

          Debug.Log(lastTacticalSceneName);
          sceneToLoadInto = SceneManager.GetSceneByName(lastTacticalSceneName);
          if (sceneToLoadInto.IsValid()) {
            SceneManager.UnloadSceneAsync(lastTacticalSceneName);
            Debug.Log("unloading...");
          }
          break;
        case GameMode.Manager:
          Debug.Log("unload");
          SceneManager.UnloadSceneAsync("manager");
          break;
        case GameMode.OutOfGame:
          break;
      }

      if (loadingScreen != null) {
        loadingScreen.SetActive(true);
      }

      switch (newGameMode) {
        case GameMode.OutOfGame:
          gameMode = newGameMode;
          break;
        case GameMode.Tactical:
          string sceneName;

          sceneName = "battle";
          creationIndex = 0;
          if (forceSceneName != null) {
            sceneName = forceSceneName;
          }

          lastTacticalSceneName = sceneName;
          // startPayload must be null or a TacticalPayload at this point; the cast throws
          // otherwise.
          if (startPayload != null) {
            TacticalPayload loadPayload = (TacticalPayload)startPayload;

            if (loadPayload.locationRefName != null) {
              match.state.setTacticalSystem(match.state.starMap.findByRefName(loadPayload.locationRefName));
            }

            if (loadPayload.restartState != null) {
              cachedRestartState = loadPayload.restartState;
            }

            if (loadPayload.loadedState != null) {
              match.state.setTacticalSystem(match.state.starMap.findByRefName(loadPayload.loadedState.tacticalStateData.location));
              loadedState = loadPayload.loadedState;
            }
          }

          // Cleared so a later mode switch does not reapply the same payload.
          clearStartPayload();
          sceneToLoadInto = SceneManager.GetSceneByName(sceneName);
          gameMode = GameMode.Switching;
          preloadBattle(sceneToLoadInto, sceneName);

          break;
        case GameMode.Manager:
          gameMode = newGameMode;

          sceneToLoadInto = SceneManager.GetSceneByName("manager");
          // A missing manager scene is loaded asynchronously and its sceneLoaded event runs
          // OnSceneLoaded; an existing one gets the same handling by a direct call.
          if (!sceneToLoadInto.IsValid()) {
            Debug.Log("Reloading manager...");
            sceneLoader.StartSceneLoadAsync("manager", LoadSceneMode.Additive);
            Debug.Log("Carries on here...");
          } else {
            Debug.Log("Using existing manager...");
            OnSceneLoaded(sceneToLoadInto, LoadSceneMode.Additive);
          }
          break;
      }
    }

    public void preloadBattle(Scene existingScene, string sceneName) {
      preloadStatus = new PreloadStatus(this, existingScene, sceneName, GameMode.Tactical);
    }

    public void setGameMode(GameMode gameMode, ManagerPayload managerPayload) {
      startPayload = managerPayload;
      // Casting null to string picks the string overload; a bare null would be ambiguous among the
      // three overloads.
      setGameMode(gameMode, (string)null);
    }

    public void setGameMode(GameMode gameMode, TacticalPayload tacticalPayload) {
      startPayload = tacticalPayload;
      setGameMode(gameMode, (string)null);
    }

    public void setGameMode(GameMode gameMode, TacticalPayload tacticalPayload, string sceneName) {
      startPayload = tacticalPayload;
      setGameMode(gameMode, sceneName);
    }

    public GameMode getGameMode() {
      return gameMode;
    }

    public void registerCallbackOnManagerLoad(System.Action function) {
      callbackOnManagerLoad.Add(function);
    }

    public void doManagerCallbackOnLoad() {
      Debug.Log("Manager loaded: doing delayed commands");

      // Count is re-read each pass, so an action registered during the loop also runs before the
      // list is cleared.
      for (int a = 0; a < callbackOnManagerLoad.Count; a++) {
        callbackOnManagerLoad[a].Invoke();
      }

      callbackOnManagerLoad.Clear();
    }

    public object getStartPayload() {
      return startPayload;
    }

    public void clearStartPayload() {
      startPayload = null;
    }
  }
}

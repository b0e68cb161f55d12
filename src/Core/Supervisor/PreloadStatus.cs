/*
 * Runs a staged preload before a battle scene is shown. It first loads every ship, turret and
 * weapon prefab plus fixed drop, effect and explosion prefabs one at a time, instantiating each
 * briefly. It then prepares, preloads and populates the object pool, and finally reports
 * completion. A caller polls update() once per frame until it returns false, reading getProgress
 * and getLabel for display, then calls preloadEnd to set the game mode and load or reuse the
 * target scene. Asset loads are asynchronous: a completion callback, not update, moves the load
 * state on.
 */
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JALNERO.Core.Supervisor {
  public class PreloadStatus {
    /// <summary>
    /// Stages advance strictly in declared order; GFXPreload and ObjectPoolPopulate can take many
    /// update calls, the two middle stages take one each.
    /// </summary>
    enum PreloadStage {
      GFXPreload,
      ObjectPoolPrepare,
      ObjectPoolPreload,
      ObjectPoolPopulate,
      Complete
    }

    /// <summary>
    /// Started means a Resources.LoadAsync request is in flight and update waits; the callback sets
    /// FrameWait, which costs one more update before Idle issues the next load.
    /// </summary>
    enum CurrentLoadState {
      FrameWait,
      Idle,
      Started
    }

    private SupervisorService supervisorService;
    private Scene existingScene;
    private int initialAssetCount;

    private string sceneName = "";
    private List<string> assetsToLoad = new List<string>();
    private GameObject lastLoaded;
    private Ticker loadTicker = new Ticker(0.1f);
    private PreloadStage preloadStage;
    private string currentLabel = "";
    SupervisorService.GameMode setGameModeOnComplete = SupervisorService.GameMode.OutOfGame;
    CurrentLoadState loadState = CurrentLoadState.Idle;

    public PreloadStatus(SupervisorService supervisorService, Scene existingScene, string sceneName, SupervisorService.GameMode gameModeOnComplete) {
      this.supervisorService = supervisorService;
      this.existingScene = existingScene;
      this.sceneName = sceneName;
      this.setGameModeOnComplete = gameModeOnComplete;

      loadState = CurrentLoadState.Idle;
      preloadStage = PreloadStage.GFXPreload;
      populateAssetsToLoad();
    }

    /// <summary>
    /// The game mode is set first because OnSceneLoaded checks for Tactical before moving the
    /// object pool into the scene. An invalid scene is not loaded yet, so it is loaded additively
    /// and the sceneLoaded event runs OnSceneLoaded; a loaded one gets OnSceneLoaded called
    /// directly.
    /// </summary>
    public void preloadEnd() {
      supervisorService.gameMode = setGameModeOnComplete;
      if (!existingScene.IsValid()) {
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
      } else {
        supervisorService.OnSceneLoaded(existingScene, LoadSceneMode.Additive);
      }
    }

    /// <summary>
    /// Returns true while work remains and false once Complete is reached, which callers treat as
    /// the signal to finish.
    /// </summary>
    public bool update() {
      switch (preloadStage) {
        case PreloadStage.GFXPreload:
          updateGFXPreload();
          return true;
        case PreloadStage.ObjectPoolPrepare:
          // prepare runs exactly once, since the stage moves on in the same call.
          Service<ObjectPool>.GetInstance().prepare();
          preloadStage = PreloadStage.ObjectPoolPreload;
          return true;
        case PreloadStage.ObjectPoolPreload:
          updateObjectPoolPreload();
          return true;
        case PreloadStage.ObjectPoolPopulate:
          updateObjectPoolPopulate();
          return true;
        case PreloadStage.Complete:
          currentLabel = "Starting";
          return false;
      }

      return false;
    }

    private void updateObjectPoolPopulate() {
      currentLabel = "Cache warm-up";
      // poolPopulate is called on each update until it returns false, which ends the pool work.
      if (!Service<ObjectPool>.GetInstance().poolPopulate()) {
        preloadStage = PreloadStage.Complete;
      }
    }

    private void updateObjectPoolPreload() {
      currentLabel = "Preload";
      Service<ObjectPool>.GetInstance().poolPreload();
      preloadStage = PreloadStage.ObjectPoolPopulate;
    }

    private void updateGFXPreload() {
      // we're done
      if (assetsToLoad.Count == 0) {
        clearLastLoaded();
        preloadStage = PreloadStage.ObjectPoolPrepare;
        loadState = CurrentLoadState.Idle;
        return;
      }

      // Started has no case, so nothing happens here while a request is in flight.
      switch (loadState) {
        case CurrentLoadState.FrameWait:
          loadState = CurrentLoadState.Idle;
          break;

        case CurrentLoadState.Idle:
          loadState = CurrentLoadState.Started;
          loadNext();
          break;
      }
    }

    /// <summary>
    /// Ship previews with an OperationsControl get their own teardown, and their stock destroyed,
    /// before the GameObject goes.
    /// </summary>
    public void clearLastLoaded() {
      if (lastLoaded != null) {
        OperationsControl opsControl = lastLoaded.GetComponent<OperationsControl>();
        if (opsControl != null) {
          opsControl.preDestroy(false);
          opsControl.databaseShip.shipStock.destroy();
        }

        Object.Destroy(lastLoaded);
      }
    }

    private void loadNext() {
      // Takes from the front, so assets load in the order populateAssetsToLoad added them, and
      // each is tried once.
      string assetToLoad = assetsToLoad[0];
      assetsToLoad.RemoveAt(0);
      clearLastLoaded();

      // "Prefabs/Drops/salvagebox_green" splits into three parts, so the label reads "Loading
      // Drops"; a path with one or two parts is shown as-is.
      string[] breakupAssetName = assetToLoad.Split('/');
      if (breakupAssetName.Length > 2) {
        currentLabel = "Loading " + breakupAssetName[1];
      } else {
        currentLabel = assetToLoad;
      }
      ResourceRequest rr = Resources.LoadAsync(assetToLoad);
      rr.completed += loadAsyncComplete;
    }

    private void loadAsyncComplete(AsyncOperation rr) {
      // A null asset is logged and skipped by going straight to FrameWait; its entry is already
      // removed, so it is not retried.
      if ((rr as ResourceRequest).asset == null) {
        Debug.LogWarning("Could not preload: " + rr.ToString());
        loadState = CurrentLoadState.FrameWait;
      } else {
        // An asset that is not a GameObject becomes null through the cast, and loadComplete then
        // only sets FrameWait.
        loadComplete((rr as ResourceRequest).asset as GameObject);
      }
    }

    private void loadComplete(GameObject itemToLoad) {
      if (itemToLoad != null) {
        // The copy sits at z = 7000 at 1% scale and lives only until clearLastLoaded removes it
        // for the next asset or at the end of the stage.
        lastLoaded = Object.Instantiate(itemToLoad, new Vector3(0, 0, 7000.0f), Quaternion.identity);
        lastLoaded.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);

        OperationsControl opControl = lastLoaded.GetComponent<OperationsControl>();
        if (opControl != null) {
          opControl.setDemoItem(true);
        }

        // Weapons are switched off, audio sources removed and lens flares dimmed to 0.1 so the
        // temporary copy stays quiet and does not fire.
        foreach (IShipWeaponController isw in lastLoaded.GetComponentsInChildren<IShipWeaponController>()) {
          isw.setOn(false);
        }

        foreach (AudioSource audioSource in lastLoaded.GetComponentsInChildren<AudioSource>()) {
          Object.Destroy(audioSource);
        }

        foreach (LensFlare lensFlare in lastLoaded.GetComponentsInChildren<LensFlare>()) {
          lensFlare.brightness = 0.1f;
        }
      }

      // Set even when nothing was instantiated, so the load loop always continues.
      loadState = CurrentLoadState.FrameWait;
    }

    void populateAssetsToLoad() {
      // Names are added per table entry without removing duplicates, so a prefab shared by two
      // entries is loaded twice.
      foreach (KeyValuePair<string, ShipData> kvp in ShipData.list) {
        assetsToLoad.Add(kvp.Value.prefabName);
      }

      foreach (KeyValuePair<string, TurretData> kvp in TurretData.list) {
        assetsToLoad.Add(kvp.Value.prefabName);
      }

      foreach (KeyValuePair<string, WeaponData> kvp in WeaponData.list) {
        assetsToLoad.Add(kvp.Value.prefabName);
      }

      assetsToLoad.Add("Prefabs/Drops/salvagebox_green");
      assetsToLoad.Add("Prefabs/Drops/salvagebox_blue");
      assetsToLoad.Add("Prefabs/Drops/salvagebox_purple");

      // Effects
      assetsToLoad.Add("Prefabs/MiscFX/Hyperspace Flash");
      assetsToLoad.Add("Prefabs/MiscFX/LaserSource");
      assetsToLoad.Add("Prefabs/MiscFX/ProjectileFire");
      assetsToLoad.Add("Prefabs/MiscFX/ProjectileFireFighter");

      // Explosions
      assetsToLoad.Add("Prefabs/Explosions/Particles-Hit");
      assetsToLoad.Add("Prefabs/Explosions/Particles-Hit-Big");
      assetsToLoad.Add("Prefabs/Explosions/Particles-Repair");
      assetsToLoad.Add("Prefabs/Explosions/Particles-Nuclear");
      assetsToLoad.Add("Prefabs/Explosions/Particles-NuclearSmall");

      // remember it and cache it
      initialAssetCount = assetsToLoad.Count;
    }

    /// <summary>
    /// Asset loading fills 0 to 0.75 and pool population 0.75 to 1; with 40 assets and 10 left, (1
    /// - 10/40) * 0.75 = 0.5625. Complete has no case and reports 0.
    /// </summary>
    public float getProgress() {
      switch (preloadStage) {
        case PreloadStage.GFXPreload:
          return (1.0f - (float)assetsToLoad.Count / (float)initialAssetCount) * 0.75f;
        case PreloadStage.ObjectPoolPrepare:
          return 0.75f;
        case PreloadStage.ObjectPoolPreload:
          return 0.75f;
        case PreloadStage.ObjectPoolPopulate:
          return 0.75f + ((float)Service<ObjectPool>.GetInstance().getPopulateProgressCount() / (float)Service<ObjectPool>.GetInstance().getPopulateCount()) * 0.25f;
      }

      return 0.0f;
    }

    public string getLabel() {
      return currentLabel;
    }
  }
}

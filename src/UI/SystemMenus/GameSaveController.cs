/*
 * Opens a shared file box in load or save mode over the save directory and acts as its file
 * requester. On load, the chosen file is parsed by GameData.load and exactly one state object must
 * come back; otherwise an error is logged and the system menu returns to its top. With one object,
 * it is kept in stateDataToLoad and the screen fades out before loadAfterFade builds a StateData
 * and asks the supervisor to start a match from it. On save, the live match state is exported to
 * JSON, written to the chosen file name, and the pause ends. Start must run before either handler,
 * since both read paths.
 */
using JALNERO;
using JALNERO.Console;
using JALNERO.Core;
using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Editors.UI.Files;
using Defective.JSON;
using System.IO;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using Glide;
using GlideUtils;
using JALNERO.Sys;
using JALNERO.Core.Supervisor;
using JALNERO.Menu;

namespace JALNERO.UI.SystemMenus {
    public class GameSaveController : MonoBehaviour, IFileRequester {
        public LoadBoxController loadBoxController;
        private Paths paths;
        public SystemMenuController systemMenuController;
        public Fader fader;
        /// <summary>
        /// Carries the single parsed state from receiveLoadedFile to the fade-out callback that
        /// consumes it.
        /// </summary>
        private JSONObject stateDataToLoad;

        // Start is called before the first frame update
        void Start() {
	        this.paths = new JALNERO.Sys.Paths();
        }

        public void loadHandler(Action cancelCallback = null) {
            // Makes sure the save folder exists so the file box has a root to list;
            // CreateDirectory does nothing if the folder is already there.
            Directory.CreateDirectory(this.paths.getSavePath());
            string title = "";
            StringTableEntry str;
            str = this.systemMenuController.menuStrings.GetTable().GetEntry("loadGame");
		    // A missing "loadGame" entry in the localized table gives an untranslated fallback
		    // title instead of a null.
		    if (str == null) {
			    title = "NO TRANSLATION: Load game";
            }
            else {
                title = str.LocalizedValue;
            }
            // Only files ending in the state-data extension are listed, newest first, and the user
            // may browse into subfolders.
            this.loadBoxController.init(
                title:title,
                rootPath:this.paths.getSavePath(),
                requester:this,
                searchString: "*." + JALNERO.Data.GameState.StateData.extension,
                fileboxMode:LoadBoxController.FileboxMode.Load,
                defaultSortMode:LoadBoxController.SortMode.ByDateTime,
                allowNavigate:true
            );
            // cancelCallback defaults to null and is passed through unchanged.
            this.loadBoxController.setCancelCallback(cancelCallback);
        }
        
        public void saveAsHandler(Action cancelCallback = null) {
            Directory.CreateDirectory(this.paths.getSavePath());
            string title = "";
            StringTableEntry str;
            str = this.systemMenuController.menuStrings.GetTable().GetEntry("saveGame");
		    // Same fallback as the load title, keyed on "saveGame".
		    if (str == null) {
			    title = "NO TRANSLATION: Save game";
            }
            else {
                title = str.LocalizedValue;
            }
            this.loadBoxController.init(
                title: title,
                rootPath: this.paths.getSavePath(),
                requester: this,
                searchString: "*."+JALNERO.Data.GameState.StateData.extension,
                fileboxMode: LoadBoxController.FileboxMode.Save,
                defaultSortMode: LoadBoxController.SortMode.ByDateTime,
                allowNavigate: true
                );
            this.loadBoxController.setCancelCallback(cancelCallback);
        }
        public void cancel() {
            this.loadBoxController.cancel();
        }
        public void close() {
            this.loadBoxController.close();
        }

        /// <summary>
        /// Receives the file picked in Load mode.
        /// </summary>
        public void receiveLoadedFile(FileInfo file) {
            List<JSONObject> lstJsonState = GameData.load<StateData>(file);
            // Zero entries and more than one entry are both rejected without starting a load.
            if (lstJsonState.Count == 0) {
                Service<ConsoleController>.GetInstance().logError("No data found in this file");
                this.systemMenuController.goTop();
            }
            else if (lstJsonState.Count > 1) {
                Service<ConsoleController>.GetInstance().logError("Multiple items were found in this file");
                this.systemMenuController.goTop();
            }
            else {
                this.stateDataToLoad = lstJsonState[0];
                // The load itself is deferred to the fade-out's completion callback, which reads
                // stateDataToLoad.
                this.fader.fadeOut(loadAfterFade);
            }
        }
        void loadAfterFade() {
		    StateData StateData = new StateData();
		    StateData.parse(this.stateDataToLoad);
		    // If the supervisor rejects the state, the screen fades back in so the menu is visible
		    // again.
		    if (!Service<SupervisorService>.GetInstance().matchLoadInit(StateData)) {
			    this.fader.fadeIn();
		    }
		    
        }

        public void receiveSaveFilename(String fileName) {
            var matchController = Service<SupervisorService>.GetInstance();
            var match = matchController.match;
            // Saves the state of the running match, taken from the supervisor, and not any data
            // read from disk.
            var stateJObject = match.state.exportStateData().getJSONObject();
            string write = stateJObject.ToString();
            // WriteAllText replaces any existing file with the same name.
            File.WriteAllText(fileName, write);
            UnityEngine.Debug.Log(fileName);
            // After writing, the game leaves the pause menu.
            this.systemMenuController.endPause();
        }

        #region not implemented
        /// <summary>
        /// Selections of asset bundles or directories are accepted but do nothing; only FileInfo
        /// loads act.
        /// </summary>
        public void receiveLoadedFile(AssetBundleFileInfo file) {
        }
        public void receiveLoadedFile(DirectoryInfo file) {
        }
        #endregion

    }
}

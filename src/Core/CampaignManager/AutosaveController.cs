using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState;
using JALNERO.Core.Starmap;
using JALNERO.Sys;
using JALNERO.Data;
using JALNERO.Data.GameState;
using Defective.JSON;
using JALNERO.Database.Localization;

namespace JALNERO.Core.CampaignManager
{
    /// <summary>
    /// Autosave controller.  Asynchronously gathers snapshot of game state and saves to file either at frame end or over multiple frames
    /// </summary>
    public class AutosaveController : MonoBehaviour
    {
        bool autoSaveInProgress;
        float maxFrameWait = 0.014f;
        Paths paths;

        void Awake()
        {
            paths = new Paths();
            autoSaveInProgress = false;
        }

        /// <summary>
        /// Returns false without doing anything while an earlier autosave is still running, so only
        /// one save writes the file at a time.
        /// </summary>
        public bool startAutoSave()
        {
            if (!autoSaveInProgress)
            {

                // Create save path if it doesn't exist - this is first time run in a session
                Directory.CreateDirectory(paths.getSavePath());

                float time = Time.realtimeSinceStartup;
                // The state snapshot is gathered synchronously on this frame; only the JSON
                // building and the stringify step are spread out.
                var stateData = Service<SupervisorService>.GetInstance().match.state.exportStateData();
                Debug.Log("Collect data: " + (Time.realtimeSinceStartup - time).ToString());

                time = Time.realtimeSinceStartup;
                // Set before the coroutine starts, which may finish the whole save at once; it is
                // cleared only at the end of finishAutosave, so a save that never completes blocks
                // every later autosave.
                autoSaveInProgress = true;
                StartCoroutine(stateData.getJSONObjectCoroutine(
                    isSubObject: false,
                    callBack: (jsonData) =>
                    {
                        continueAutoSave(jsonData);
                    },
                    isTopLevel: true
                ));
                Debug.Log("Create JSON start: " + (Time.realtimeSinceStartup - time).ToString());
                return true;
            }
            else
            {
                return false;
            }
        }

        public void continueAutoSave(JSONObject jsonData)
        {
            StartCoroutine(finishAutosave(jsonData));
        }

        /// <summary>
        /// Stringifies in slices of about 14 ms (maxFrameWait), yielding a frame whenever a slice
        /// runs over, then writes the file in one blocking call.
        /// </summary>
        public IEnumerator finishAutosave(JSONObject jsonData)
        {
            float time = Time.realtimeSinceStartup;
            float waitTimeStart = Time.realtimeSinceStartup;

            // Convert to string
            var stringify = jsonData.PrintAsync(false).GetEnumerator();
            while (stringify.MoveNext())
            {
                if (Time.realtimeSinceStartup > waitTimeStart + maxFrameWait)
                {
                    yield return null;
                    waitTimeStart = Time.realtimeSinceStartup;
                }
            }
            // Current after the last MoveNext holds the finished string; this depends on
            // PrintAsync yielding the full output as its final value.
            string output = stringify.Current;
            Debug.Log("Convert to string: " + (Time.realtimeSinceStartup - time).ToString());

            // Save JSON to file
            time = Time.realtimeSinceStartup;
            // Always the same file name, so each autosave overwrites the previous one.
            File.WriteAllText(paths.getSavePath() + "/autosave." + StateData.extension, output);
            Debug.Log("Save file: " + (Time.realtimeSinceStartup - time).ToString());

            autoSaveInProgress = false;
            yield break;
        }
    }
}

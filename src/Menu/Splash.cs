/*
 * When the splash animation completes, loads the editor scene if the command line contains
 * -editor, and otherwise loads the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using JALNERO;

namespace JALNERO.Menu {
    public class Splash : MonoBehaviour {

        public void onAnimationComplete() {

            string[] argList = System.Environment.GetCommandLineArgs();
            bool editOnly = false;
            for (int i=0; i < argList.Length; i++) {
                if (argList[i] == "-editor") {
                    // The flag keeps the main menu load below from running as well.
                    editOnly = true;
                    SceneManager.LoadScene("editor");
                }
            }
            if (!editOnly) {
                SceneManager.LoadScene("mainMenu");
            }
        }
    }
}

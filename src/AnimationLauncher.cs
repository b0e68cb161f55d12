/*
 * Launches the director's timeline as a cutscene through the supervisor service when Ctrl+Shift+L
 * is pressed. The director's GameObject is hidden in Awake and serves only as the source of the
 * timeline asset and its track bindings.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class AnimationLauncher : MonoBehaviour
{
    public PlayableDirector director;

    private void Awake()
    {
        director.gameObject.SetActive(false);
    }

    void Update()
    {
        if(Input.GetKeyUp(KeyCode.L))
        {
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    launchAnimation();
                }
            }
        }
    }

    private void launchAnimation()
    {
        var bindings = director.playableAsset.outputs.ToArray();
        var ourBindings = new List<Object>();
        for (var i = 0; i < bindings.Length; i++ )
        {
            // Bindings are collected in output order so each list entry lines up with its track.
            ourBindings.Add(director.GetGenericBinding(bindings[i].sourceObject));
        }

        JALNERO.Service<SupervisorService>.GetInstance().events.FireCutsceneCommand((TimelineAsset)director.playableAsset, false, ourBindings);
    }
}

/*
 * Loads a cutscene timeline into a director and binds each output track to a scene object. The
 * track named CameraTrack gets the given camera. Other tracks are bound by lowercased name from
 * the spawned track items or, only when no track items are given, by position from the plain
 * bindings list. Bound ships are also switched to their animation override behaviour, so the
 * objects must be spawned before this runs.
 */
using System.Linq;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;
using UnityEngine.Playables;


namespace JALNERO.Core.Tactical.AnimationTools
{
    public static class DFAnimationScene
    {
        public static void configure(CutsceneArgs args, PlayableDirector playableDirector, GameObject camera)
        {
            playableDirector.playableAsset = args.cutscene;

            // Snapshot indexed by the same counter as the loop, so outputs[i] is the track being
            // visited.
            var outputs = playableDirector.playableAsset.outputs.ToArray();

            // Counts every track, camera and name-matched ones included, so bindings entry i pairs
            // with the i-th output, not the i-th unbound track.
            int i = 0;
            
            // create the binding from the track to the object
            foreach (var track in playableDirector.playableAsset.outputs)
            {
                // Compared case-sensitively, before any lowercasing.
                if (track.streamName == "CameraTrack")
                {
                    playableDirector.SetGenericBinding(track.sourceObject, camera);
                }
                else if (args.animationTrackItems != null && args.animationTrackItems.Count > 0)
                {
                    // Item keys must be lowercase: a track named Fighter_A is looked up as
                    // fighter_a.
                    string streamName = track.streamName.ToLower();
                    
                    // A non-empty items dictionary without this name leaves the track unbound; the
                    // positional list is not tried instead.
                    if (args.animationTrackItems.ContainsKey(track.streamName.ToLower()))
                    {
                        bool itemFound = false;
                        
                        // Each item under the name that has a spawned object is bound to this
                        // track in turn, so later items replace earlier ones.
                        for (int j = 0; j < args.animationTrackItems[streamName].Count; j++)
                        {
                            if (args.animationTrackItems[streamName][j].createdGameObject != null)
                            {
                                itemFound = true;

                                // GetComponent checks only the spawned object's root, not its
                                // children.
                                if (track.outputTargetType == typeof(AudioSource))
                                {
                                    if (args.animationTrackItems[streamName][j].createdGameObject.GetComponent<AudioSource>()
                                        != null)
                                    {
                                        playableDirector.SetGenericBinding(
                                            track.sourceObject,
                                            args.animationTrackItems[streamName][j].createdGameObject
                                        );
                                    }
                                    else
                                    {
                                        Debug.LogWarning("Target object does not have an AudioSource in the root: '"
                                                         + streamName+"'");
                                    }
                                }
                                else
                                {
                                    playableDirector.SetGenericBinding(
                                        track.sourceObject, 
                                        args.animationTrackItems[streamName][j].createdGameObject
                                    );

                                    // Ships with operations control switch the override on with no
                                    // overrides component passed; other objects fall back to
                                    // UnitSettings, if present.
                                    if (args.animationTrackItems[streamName][j].ops != null)
                                    {
                                        args.animationTrackItems[streamName][j].ops.activateAnimationOverride(null);
                                    }
                                    else
                                    {
                                        var unitSettings = args.animationTrackItems[streamName][j].createdGameObject
                                            .GetComponent<UnitSettings>();
                                        
                                        if (unitSettings != null)
                                        {
                                            unitSettings.setAnimationOverrideAtStart();
                                        }
                                    }
                                }   
                            }
                            
                        }

                        if (!itemFound)
                        {
                            Debug.LogWarning("Unable to find spawned item for track name '" + streamName + "'");
                        }
                        
                    }
                }
                else if (args.animationTrackBindings != null && args.animationTrackBindings.Count > 0)
                {
                    // Entry i goes to output i, so the list follows the timeline's output order
                    // and must reach every index visited here.
                    var obj = args.animationTrackBindings[i];
                    
                    // Animator bindings hand the AnimationOverrides on the same object to its
                    // OperationsControl, when that exists.
                    if (obj is Animator)
                    {
                        Debug.Log("Is animator");
                        var ops = ((Animator) obj).gameObject.GetComponent<OperationsControl>();
                        
                        if (ops != null)
                        {
                            ops.activateAnimationOverride(
                                ((Animator) obj).gameObject.GetComponent<AnimationOverrides>()
                            );
                            
                            Debug.Log("Activating animation override:" + ops.name);
                        }
                    }
                    
                    playableDirector.SetGenericBinding(
                        outputs[i].sourceObject, 
                        obj
                    );
                }

                i++;
            }
        }
        
    }
}

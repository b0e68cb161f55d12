/*
 * Scatters location effects over the star map. Each effect in LocationEffect.list gets one
 * independent roll per system that can hold a station. The chance is the effect's frequency scaled
 * by effectShape at the system's fraction of the greatest distance from the starting system.
 */
using System;
using System.Collections.Generic;
using JALNERO.Data;
using JALNERO.Core.GameState;
using UnityEngine;

namespace JALNERO.Core.Starmap
{
    public class LocationEffectPopulator
    {
        public float minDistanceFromPlayer;
        public float maxDistanceFromPlayer = 1f;
        public AnimationCurve effectShape;

        public void populateRandomly(StarMap starMap)
        {
            // Without a map or a starting system nothing is added.
            if (starMap != null && starMap.startingSystem != null)
            {
                // Rebuilt on every call as a flat curve at 1, so any curve set on the field
                // beforehand is replaced and the chance equals the frequency alone. A frequency of
                // 0.25 gives each eligible system a one-in-four roll.
                effectShape = new AnimationCurve();
                effectShape.AddKey(new Keyframe(0, 1f));
                effectShape.AddKey(new Keyframe(1, 1));
                
                StarSystem playerStartSystem = starMap.startingSystem;
                float maxDistance = Vector2.Distance(playerStartSystem.coords, starMap.getMostDistantSystemFrom(playerStartSystem).coords);
                
                foreach (KeyValuePair<string, LocationEffect> locationEffect in LocationEffect.list)
                {
                    for (int i = 0; i < starMap.starSystems.Count; i++)
                    {
                        if (starMap.starSystems[i].canBuildStationHere)
                        {
                            float percentDistanceFromCenter = Vector2.Distance(starMap.starSystems[i].coords, playerStartSystem.coords) / maxDistance;
                            float percentageChance = effectShape.Evaluate(percentDistanceFromCenter) * locationEffect.Value.frequency;
                            if (UnityEngine.Random.Range(0f, 1f) < percentageChance)
                            {
                                // Rolls are independent per effect, so one system can receive
                                // several different effects.
                                starMap.starSystems[i].locationEffects.Add(locationEffect.Value);
                            }
                        }
                    }
                }
            }
        }
    }
}

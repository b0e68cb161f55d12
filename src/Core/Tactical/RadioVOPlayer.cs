/*
 * Plays unit voice-over clips and mission radio messages in response to supervisor events. Awake
 * subscribes to selection and order events and loads every clip of the unit voice-over asset
 * bundle into a dictionary keyed by asset name. OnDestroy removes the same handlers and unloads
 * the bundle. Selection and order handlers react only when the first ship in the event belongs to
 * the local player's faction, and pick a random clip from folders under that ship's voiceover set.
 * Mission messages use a separate audio source and may be preceded by a start beep.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace JALNERO.Core.Tactical {
    public class RadioVOPlayer : MonoBehaviour {
        /// <summary>
        /// Keys are the bundle's asset names, which playSample matches against lowercased path
        /// prefixes.
        /// </summary>
        Dictionary<string,AudioClip> loadedAudioAssets = new Dictionary<string, AudioClip>();
        AssetBundle voAssets;
        public AudioClip messageStart;
        String[] voAssetNames;
        public AudioSource unitAudio;
        public AudioSource messageAudio;
        private FactionStates f;
        /// <summary>
        /// Source of the previous mission message; when the source changes, the start beep plays
        /// again.
        /// </summary>
        string lastMessageSource = "";
        public void Awake() {
            SupervisorService supervisor = Service<SupervisorService>.GetInstance();
            f = supervisor.match.state.factionStates;
            supervisor.events.ShipsSelected += select;
            supervisor.events.MoveOrderGiven += confirmMove;
            supervisor.events.AttackOrderGiven += confirmAttack;
            supervisor.events.CaptureOrderGiven += confirmAttack;
            supervisor.events.GeneralOrderGiven += confirmGeneric;
            supervisor.events.MissionMessageAudio += playMissionMessage;
            // The bundle is loaded synchronously from streaming assets and all clips are loaded up
            // front, so playback later needs only dictionary lookups.
            voAssets = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "Bundles/unit-vo"));
            voAssetNames = voAssets.GetAllAssetNames();
            for (int i = 0; i < voAssetNames.Length; i++) {
                loadedAudioAssets.Add(voAssetNames[i], voAssets.LoadAsset<AudioClip>(voAssetNames[i]));
            }
        }

        public void OnDestroy() {
            SupervisorService supervisor = Service<SupervisorService>.GetInstance();
            supervisor.events.ShipsSelected -= select;
            supervisor.events.MoveOrderGiven -= confirmMove;
            supervisor.events.AttackOrderGiven -= confirmAttack;
            supervisor.events.CaptureOrderGiven -= confirmAttack;
            supervisor.events.GeneralOrderGiven -= confirmGeneric;
            supervisor.events.MissionMessageAudio -= playMissionMessage;
            // Unload(true) also destroys the clips loaded from the bundle, so loadedAudioAssets
            // must not be used after this.
            voAssets.Unload(true);
        }

        private void confirmGeneric(object sender, GameEventArgsOrderInfo e) {
            // Only the first selected ship decides the faction check and the voice; silent orders
            // play nothing.
            if (e.selectedOps.Count > 0 && e.selectedOps[0].databaseShip.shipStock.getFaction() == this.f.localPlayerFaction && !e.silent) {
                playSample(e.selectedOps[0],new String[] {"confirm"});
            }
        }
        private void confirmAttack(object sender, GameEventArgsOrderInfo e) {
            if (e.selectedOps.Count > 0 && e.selectedOps[0].databaseShip.shipStock.getFaction() == this.f.localPlayerFaction && !e.silent) {
                // Candidates come from the generic confirm folder and the attack-specific one;
                // capture orders also use this handler.
                playSample(e.selectedOps[0],new String[] {"confirm", "confirm-attack"});
            }
        }

        private void confirmMove(object sender, GameEventArgsOrderInfo e) {
            if (e.selectedOps.Count > 0 && e.selectedOps[0].databaseShip.shipStock.getFaction() == this.f.localPlayerFaction && !e.silent) {
                playSample(e.selectedOps[0],new String[] {"confirm", "confirm-move"});
            }
        }

        private void select(object sender, GameEventArgsOps e) {
            if (e.ops.Count > 0 && e.ops[0].databaseShip.shipStock.getFaction() == this.f.localPlayerFaction) {
                playSample(e.ops[0], new String[] { "select" });
            }
        }

        private void loadAllAudio() {
            
        }

        /// <summary>
        /// Builds one prefix per folder, for example voiceover set "Alpha" with folder
        /// "confirm-move" gives "assets/bundlebuild/audio/unitvo/alpha/confirm-move". It then
        /// collects every asset whose name starts with any prefix. Because matching is by prefix,
        /// "confirm" also matches the "confirm-attack" and "confirm-move" folders. An asset
        /// matching two prefixes is listed twice, which doubles its chance of being picked.
        /// </summary>
        private void playSample(OperationsControl ops, string[] folders) {
            List<String> possibleAssets = new List<String>();
            String[] paths = new String[folders.Length];
            for (var i = 0; i < folders.Length; i++) {
                paths[i] = "Assets/BundleBuild/Audio/UnitVO/" + ops.databaseShip.shipData.voiceoverSet + "/" + folders[i];
                // Lowercased to match the asset names the bundle reports, which Unity gives in
                // lower case.
                paths[i] = paths[i].ToLower();
            }
            for (int i = 0; i < voAssetNames.Length; i++) {
                for (int j = 0; j < paths.Length; j++){
                    if (voAssetNames[i].StartsWith(paths[j])) {
                        possibleAssets.Add(voAssetNames[i]);
                    }
                }
            }
            if (possibleAssets.Count > 0) {
                var sample = possibleAssets[UnityEngine.Random.Range(0,possibleAssets.Count)];
                // If a clip is already playing on the unit source, the new one is dropped rather
                // than overlapped.
                if (!unitAudio.isPlaying) {
                    unitAudio.PlayOneShot(loadedAudioAssets[sample]);
                }
            }
        }

        /// <summary>
        /// Unscaled time at which the previous mission message is expected to end.
        /// </summary>
        private float lastMessageEnded = 0f;
        private void playMissionMessage(object sender, MessageAudioArgs e) {
            bool beep = false;
            // Cuts off any message still playing before the new one starts.
            messageAudio.Stop();
            // The beep plays when the speaker changes or more than 6 seconds have passed since the
            // last message ended. For example, with the same source, a last end at 10 and a
            // current time of 15, the gap is 5, so there is no beep.
            if (lastMessageSource != e.sourceInfo || Time.unscaledTime - lastMessageEnded > 6f) {
                if (messageStart != null) {
                    messageAudio.PlayOneShot(messageStart);
                    beep = true;
                }
            }
            lastMessageSource = e.sourceInfo;
            if (e.audioFile != null) {
                if (beep) {
                    // Delays the message by half a second so the beep is heard first.
                    LeanTween.delayedCall(0.5f, () => {
                        messageAudio.PlayOneShot(e.audioFile);
                    });
                } else {
                    messageAudio.PlayOneShot(e.audioFile);
                }
                // The end time is now plus the clip length; the half-second beep delay is not
                // added.
                lastMessageEnded = Time.unscaledTime + e.audioFile.length;
            } else {
                // With no clip, a nominal 6 seconds is assumed for the next beep decision.
                lastMessageEnded = Time.unscaledTime + 6f;
            }
        }
    }
}

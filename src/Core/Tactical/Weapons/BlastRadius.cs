/*
 * Expanding blast wave that damages ships as its radius grows from zero to a maximum over a set
 * time. init takes radius, duration, damage modifier and shooter from the weapon data; when
 * prepopulatedWeaponData is set, Awake calls init itself with no shooter. Each Update scales the
 * wave, fades its material and finds ships overlapping the current sphere. It then damages the
 * hull components of ships not hit before, with damage scaled down linearly by distance from the
 * centre. Each ship is hit on one frame only, however long it stays inside.
 */
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using UnityEngine;

namespace JALNERO.Core.Tactical.Weapons
{
    public class BlastRadius : MonoBehaviour
    {
        public GameObject waveObject;
        public ParticleSystem ps;    
        public Renderer blastWave;
        private Material blastWaveMaterial;

        private float createdAt;
        /// <summary>
        /// The defaults of 5000 and 5 seconds apply only until init replaces them.
        /// </summary>
        private float maxRadius = 5000f;
        private float totalTime = 5f;
        private List<OperationsControl> hitOps;
        private IHasHull excludeHullComponent;
        private Modifier modifier = new Modifier();
        public string prepopulatedWeaponData = "";

        private IHasBlastRadius weaponData;

        private float currentRadius;

        private List<OperationsControl> previouslyHitOps;
        private ShipStock firedBy;
        private OperationsControl hOps;
        
        public void init (IHasBlastRadius weaponData, Modifier modifier, ShipStock firedBy) {
            this.weaponData = weaponData;
            this.maxRadius = weaponData.GetRadius();
            this.modifier = modifier;
            this.totalTime = weaponData.GetRadiusTime();
            this.firedBy = firedBy;
            ParticleSystem.MainModule psMain = ps.main;
            ps.Stop();
            psMain.duration = totalTime;
            ps.Play();
        }

        void Awake () {
            // Backdated slightly so the first Update computes a radius above zero.
            this.createdAt = Time.time - 0.01f;
            this.previouslyHitOps = new List<OperationsControl>();
            if (this.prepopulatedWeaponData != "") {
                this.weaponData = GameDataGlobal.find<WeaponData>(this.prepopulatedWeaponData);
                this.init(
                    this.weaponData,
                    modifier,
                    null
                );
            }
            // Reading Renderer.material yields a per-instance copy, which OnDestroy destroys.
            blastWaveMaterial = blastWave.material;
            waveObject.transform.localScale = Vector3.zero;
        }

        void Start () {
            
        }
        
        void Update () {
            // For example, with max 5000, total time 5 and 2 s elapsed, the radius is 2000 and the
            // opacity is min(1, (1-0.4)*4) = 1. At 4.5 s the opacity falls to 0.4.
            currentRadius = maxRadius*((Time.time-createdAt)/totalTime);
            blastWaveMaterial.SetFloat("_Opacity",Mathf.Min(1.0f,(1.0f - ((Time.time-createdAt)/totalTime))*4));
            waveObject.transform.localScale = new Vector3(currentRadius,currentRadius,currentRadius);
            // Past full size, the blast deals no more damage, and the object lives until ten times
            // totalTime after creation unless particlesFinished destroys it sooner.
            if (currentRadius > maxRadius) {
                if (Time.time > createdAt + (totalTime*10)) {
                    Destroy (gameObject);
                }
                return;
            }
            Collider[] shipsInBlastRadius = Physics.OverlapSphere(this.transform.position, currentRadius, (int)GameManager.layers.ships);
            List<OperationsControl> ops = new List<OperationsControl>();
            for (int i = 0; i < shipsInBlastRadius.Length; i++){
                // Colliders are resolved to their root's OperationsControl, so several colliders
                // of one ship count as one hit.
                hOps = shipsInBlastRadius[i].transform.root.gameObject.GetComponent<OperationsControl>();
                if (hOps != null && !ops.Contains(hOps) && !previouslyHitOps.Contains(hOps)){
                    ops.Add(hOps);
                }
            }
            for (int i = 0; i < ops.Count; i++) {
                IHasHull[] hullComponents = ops[i].gameObject.GetComponentsInChildren<IHasHull>();
                
                for (var iterHullComponents = 0; iterHullComponents < hullComponents.Length; iterHullComponents++){
                    if (
                        hullComponents[iterHullComponents] != this.excludeHullComponent
                    ) {
                        // Damage falls off linearly with each hull component's distance from the
                        // centre. With max 5000 and a distance of 1250, the factor is 0.75;
                        // components at or beyond maxRadius take nothing.
                        float dist = Vector3.Distance(hullComponents[iterHullComponents].getHullObject().gameObject.transform.position, this.transform.position);
                        if (dist < maxRadius) {
                            hullComponents[iterHullComponents].getHullObject().takeHit(weaponData.GetEffect().damage * (1-(dist/maxRadius)), this.modifier, firedBy);
                        }
                    }
                }
            }

            // Recorded after damage, so ships found on this frame are skipped on later frames even
            // while still inside.
            previouslyHitOps.AddRange(ops);
        }

        /// <summary>
        /// Destroys the blast object at once, ending it before the ten-times-totalTime timeout.
        /// </summary>
        public void particlesFinished(){
            
            Destroy(this.gameObject);
        }

        void OnDestroy () {
            Destroy (blastWaveMaterial);
        }
    }
}

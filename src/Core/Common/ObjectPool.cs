/*
 * Reuses GameObjects for a fixed set of prefab resource paths instead of instantiating new ones
 * each time. Instances sit in per-path sets and count as free while inactive; deactivate parks
 * them under a shared "Object Pool" root, and get hands them back reset. Warm-up runs as prepare,
 * then poolPreload, which creates the keys and loads the originals, then poolPopulate repeatedly
 * until it returns false. The two count getters report warm-up progress. Paths outside the list
 * are instantiated but never tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JALNERO.Core.Common {
	public class ObjectPool : Service<ObjectPool> {
		private Dictionary<string, HashSet<GameObject>> pooledGameObject;
		private Dictionary<string, GameObject> originals;
		/// <summary>
		/// Target instance count for each pooled path; the keys also form the poolablePrefabs list
		/// that get checks.
		/// </summary>
		private Dictionary<string, int> poolablePrefabsWarmupCounts;
		private List<string> poolablePrefabs;
		
		public GameObject rootStore;

		private int tidyCount;
		int tidyBatchSize = 10;

		/// <summary>
		/// Caps how many instances one poolPopulate call creates, which spreads the warm-up across
		/// calls.
		/// </summary>
		int batchSize = 50;

		private List<GameObject> nullsFound;

		int populateCount;
		int populateProgressCount;

		public int getPopulateCount () {
			return populateCount;
		}

		public int getPopulateProgressCount () {
			return populateProgressCount;
		}
		
		public ObjectPool () : base () {
			resetPool();
			
			originals = new Dictionary<string, GameObject>();
			nullsFound = new List<GameObject>();
			
			poolablePrefabsWarmupCounts = new Dictionary<string, int>()
                    {
                            { "Prefabs/Explosions/Ship Explode",         50 },
                            { "Prefabs/Explosions/Subsystem Explode",    50 },
                            { "Prefabs/Explosions/Ship Explode No Sound",600 },
                            { "Prefabs/Explosions/Ship Explode Center",  50 },

                            { "Prefabs/Explosions/Particles-Hit",        200 },
                            { "Prefabs/Explosions/Particles-Hit-Fragments", 50 },
                            { "Prefabs/Explosions/Particles-Hit-Big",    600 },
                            { "Prefabs/Explosions/Particles-Hit-Small",  50 },

                            { "Prefabs/Weapons/projectileBolt",          800 },
                            { "Prefabs/Weapons/projectileBoltFighter",  200 },
                            { "Prefabs/Weapons/flak",                    50 }
                    };

            // Total warm-up target, 2700 for the counts above.
            populateCount = poolablePrefabsWarmupCounts.Sum(x => x.Value);
            poolablePrefabs = poolablePrefabsWarmupCounts.Keys.ToList();
		}

		public void prepare () {
			if (rootStore != null) {
				// Destroy takes effect at the end of the frame, so the old root is renamed first.
				// Otherwise the GameObject.Find in resetPool could return the root being
				// destroyed.
				rootStore.name = "Object Pool (old)";
				GameObject.Destroy(rootStore);
			}

		    resetPool();
			populateProgressCount = 0;
		}

		public void poolPreload () {
			// Warm the pool!
			Debug.Log ("Pool preload...");
			foreach (var kvp in poolablePrefabsWarmupCounts) {
				poolSetupEnsureKey(kvp.Key);
                poolSetupAddOriginal(kvp.Key);
            }
		}

		public bool poolPopulate () {
			// Warm the pool!
			Debug.Log ("Pool populate...");
			int localCount = 0;
			int boundary = 0;

			foreach (var kvp in poolablePrefabsWarmupCounts) {
				// Each path resumes from its current set size. For example, "Ship Explode" (target
				// 50) fills in the first call, and the next call skips it and fills "Subsystem
				// Explode". "Ship Explode No Sound" (target 600) takes twelve calls at 50 each.
				// The keys must already exist from poolPreload.
				int startingValue = pooledGameObject[kvp.Key].Count;
				boundary = Mathf.Min (startingValue + batchSize, kvp.Value);

				for (int i = startingValue; i < boundary; i++) {
					GameObject go = GameObject.Instantiate(originals[kvp.Key]);
					pooledGameObject[kvp.Key].Add(go);
					deactivate(go);
					localCount++;

					if (localCount == batchSize) {
						break;
					}
				}

				if (localCount == batchSize) {
					break;
				}
			}

			populateProgressCount += localCount;

			// Returns false once every path has reached its target.
			return localCount != 0;
		}

		public GameObject getPoolObject () {
			if (rootStore == null) {
				resetPool ();
			}

			return rootStore;
		}

		public void resetPool () {
			if (pooledGameObject == null) {
				pooledGameObject = new Dictionary<string, HashSet<GameObject>>();
		    } else {
		        foreach (var kvp in pooledGameObject) {
					pooledGameObject[kvp.Key].Clear();
				}
			}

			rootStore = GameObject.Find("Object Pool");
			        
			if (rootStore == null) {
				rootStore = new GameObject("Object Pool");
				refreshPool();
			}
		}

		private void refreshPool() {
			foreach (var kvp in pooledGameObject) {
				foreach (var poolObject in kvp.Value) {
					if (poolObject == null) {
						kvp.Value.Remove(poolObject);
					}
				}
			}
		}

		public void movePoolToScene (Scene newScene) {
			if (rootStore != null) {
				UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(rootStore, newScene);
			}
		}

		private void poolSetupEnsureKey (string prefabName) {
			if (!pooledGameObject.ContainsKey(prefabName)) {
				pooledGameObject.Add(prefabName, new HashSet<GameObject>());
			}
		}

		private void poolSetupAddOriginal (string prefabName) {
			if (!originals.ContainsKey(prefabName)) {
				originals.Add(prefabName, Resources.Load(prefabName) as GameObject);
			}
		}

		public GameObject get (string prefabName, Vector3 pos, Quaternion rot) {
			poolSetupAddOriginal(prefabName);

			// The original is loaded and cached for every requested path, pooled or not.
			if (poolablePrefabs.Contains(prefabName)) {
				poolSetupEnsureKey(prefabName);

				GameObject fromPool = getUnused(prefabName);

				// On a miss the new instance joins the set, so the pool can grow past its warm-up
				// count.
				if (fromPool == null) {
					if (Application.isEditor) {
						Debug.Log("Pool miss:" + prefabName);
					}

					fromPool = GameObject.Instantiate(originals[prefabName], pos, rot);
					pooledGameObject[prefabName].Add(fromPool);

					reactivate(fromPool);
					return fromPool;
				}

				reactivate(fromPool);
				fromPool.transform.position = pos;
				fromPool.transform.rotation = rot;

				return fromPool;
			} else {
				GameObject fromPool = GameObject.Instantiate(originals[prefabName], pos, rot);
				fromPool.SetActive(true);

				return fromPool;
			}
		}

		public GameObject getUnused (string prefabName) {
			HashSet<GameObject> subPool = pooledGameObject[prefabName];

			nullsFound.Clear ();

			foreach (GameObject go in subPool) {
				if (go == null) {
					nullsFound.Add(go);
					continue;
				}
				// Destroyed entries compare equal to null. They are removed only when the scan
				// finds no free object.
				if (!go.activeSelf) {
					go.transform.parent = null;
					return go;
				}
			}

			for (int i = 0; i < nullsFound.Count; i++) {
				subPool.Remove(nullsFound[i]);
			}

			return null;
		}

		/// <summary>
		/// Deactivating is how an object returns to the pool; once inactive, getUnused can hand it
		/// out again.
		/// </summary>
		public void deactivate (GameObject go) {
			go.SetActive(false);
			go.transform.SetParent(getPoolObject().transform, false);
        }

        public void reactivate (GameObject go) {
            // IPoolable components are reset and particle systems are cleared and restarted from
            // time zero before activation, so reused effects show no leftover state.
            IPoolable[] poolables = go.GetComponentsInChildren<IPoolable>();

            for (int i = 0; i < poolables.Length; i++) {
                poolables[i].poolActivate();
            }

            ParticleSystem[] pses = go.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < pses.Length; i++) {
                pses[i].time = 0f;
                pses[i].Clear(true);
                pses[i].Play(true);
            }

            go.SetActive(true);
		}

		/// <summary>
		/// The object is removed from every set so no set keeps the destroyed reference.
		/// </summary>
		public void destroyUnpooled (GameObject go) {
			foreach (var kvp in pooledGameObject) {
				kvp.Value.Remove(go);
			}

			GameObject.Destroy(go);
		}
	}
}

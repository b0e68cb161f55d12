using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Tactical.Ship.AI;

namespace JALNERO.Core.Tactical.Ship
{
	public class WormholeExitTraffic
	{
		private WormholeTraffic wormholeTraffic;
		private OperationsControl ops;
		private List<OperationsControl> jumpOutQueuedUsers = new List<OperationsControl>();

		public WormholeExitTraffic(WormholeTraffic wormholeTraffic)
		{
			this.wormholeTraffic = wormholeTraffic;
			this.ops = wormholeTraffic.ops;
		}


		#region Layers

		/// <summary>
		/// A layer is a slab along z whose depth is 2.2 times the radius of the ship that created
		/// it. Positions inside a layer are offsets in its plane.
		/// </summary>
		public class JumpOutLayer
		{
			public float zDepth;
			public Vector3 zPosition;
			public Dictionary<OperationsControl, Vector3> jumpOutPositions = new Dictionary<OperationsControl, Vector3>();
			public float slowestEta;

			public void updateEta()
			{
				slowestEta = 0f;
				float thisEta;
				foreach (KeyValuePair<OperationsControl, Vector3> item in jumpOutPositions)
				{
					// The time to arrive is distance divided by speed.
					thisEta = Vector3.Distance(item.Key.myTransform.position, item.Value) / item.Key.databaseShip.shipData.flightCharacteristics.movementSpeed;
					if (thisEta > slowestEta)
					{
						slowestEta = thisEta;
					}
				}
			}
		}

		private List<JumpOutLayer> jumpOutLayers = new List<JumpOutLayer>();
		private float radiusMultiplierForDepth = 2.2f;

		#endregion Layers

		/// <summary>
		/// Ships are only placed in layers whose depth matches their own size. If none fits, a new
		/// layer is added and the layers are reordered.
		/// </summary>
		public void findJumpOutPosition(OperationsControl otherOps)
		{
			JumpOutLayer foundLayer = null;

			//
			// If this is the first unit in the jump out queue then add a new layer and allocate the first
			// jump out position.
			//
			if (jumpOutLayers.Count == 0)
			{
				foundLayer = addNewJumpOutLayer(otherOps);
				foundLayer.jumpOutPositions.Add(otherOps, Vector3.zero);
				return;
			}

			bool found = false;
			Vector3 foundPos = Vector3.zero;
			float maxCheckDistance = 150f;
			List<Vector3> checkVectors;

			/*
			 * Go through the layers to see if there is space in an existing layer that matches the current units
			 * needs for jump out.
			 */
			bool checkFailed = false;
			float checkDistance;
			for (int l = 0; l < jumpOutLayers.Count; l++)
			{
				if (!found    //If we have already found a place to put this unit then don't do anymore checking.
					&& Mathf.Approximately(jumpOutLayers[l].zDepth,
						otherOps.radius * radiusMultiplierForDepth))
				{
					checkVectors = new List<Vector3> { Vector3.zero };
					checkDistance = 0f;
					// Rings grow by 1.1 times the radius up to 150. Example: a radius of 20 tries
					// rings at 22, 44 and so on, up to 154.
					while (checkDistance < maxCheckDistance && !found)
					{
						//
						// If there are no jump positions in this layer it is the simplest case, accept the default position
						// as no other units are jumping out in this layer.
						//
						if (jumpOutLayers[l].jumpOutPositions.Count == 0)
						{
							found = true;
						}
						else
						{
							//
							// If there are jump positions in this layer then need to check the radius of all the incoming
							// ships to check that there is room in this layer to hold this new unit.
							// Check each check vector location in turn for suitability.
							//

							for (int c = 0; c < checkVectors.Count; c++)
							{
								checkFailed = false;
								foreach (KeyValuePair<OperationsControl, Vector3> kvp in jumpOutLayers[l].jumpOutPositions)
								{
									// Slots overlap when the centres are closer than the sum of
									// the two radii.
									if (Vector3.Distance(checkVectors[c], kvp.Value) < (otherOps.radius + kvp.Key.radius))
									{
										checkFailed = true;
										break;
									}
								}

								if (!checkFailed)
								{
									found = true;
									foundPos = checkVectors[c];
									foundLayer = jumpOutLayers[l];
									break;
								}
							}
						}

						//
						// If we couldn't find anything in this concentric loop, increase the radius for the next until there couldn't possibly be.
						// any more room.
						//
						if (!found)
						{
							checkDistance += (otherOps.radius * 1.1f);
							checkVectors = wormholeTraffic.getCheckVectors(checkDistance, otherOps.radius);
						}
					}
				}
			}

			if (found)
			{
				foundLayer.jumpOutPositions.Add(otherOps, foundPos);
			}
			else
			{
				foundLayer = addNewJumpOutLayer(otherOps);
				foundLayer.jumpOutPositions.Add(otherOps, Vector3.zero);
				reorderJumpLayers();
			}
		}

		private void reorderJumpLayers()
		{
			float depthAccumulator;
			for (int i = 0; i < jumpOutLayers.Count; i++)
			{
				jumpOutLayers[i].updateEta();
			}

			jumpOutLayers.Sort(delegate (JumpOutLayer x, JumpOutLayer y)
			{
				// Sorted in descending order, so the slowest layer ends up at index 0, nearest the
				// exit.
				return y.slowestEta.CompareTo(x.slowestEta);
			});

			depthAccumulator = 0f;
			for (int i = 0; i < jumpOutLayers.Count; i++)
			{
				// Each layer is centred at the total depth before it plus half its own depth.
				// Depths of 10 and 20 give centres at 5 and 20.
				jumpOutLayers[i].zPosition = new Vector3(0f, 0f, depthAccumulator + (jumpOutLayers[i].zDepth * 0.5f));
				depthAccumulator += jumpOutLayers[i].zDepth;
			}
		}

		public JumpOutLayer addNewJumpOutLayer(OperationsControl otherOps)
		{
			float depthAccumulator = 0f;
			for (int i = 0; i < jumpOutLayers.Count; i++)
			{
				depthAccumulator = depthAccumulator + jumpOutLayers[i].zDepth;
			}

			JumpOutLayer newLayer = new JumpOutLayer();
			newLayer.zDepth = otherOps.radius * radiusMultiplierForDepth;
			newLayer.zPosition = new Vector3(0f, 0f, (depthAccumulator + newLayer.zDepth * 0.5f));
			jumpOutLayers.Add(newLayer);
			return newLayer;
		}

		public Vector3 getJumpOutPosition(OperationsControl otherOps)
		{
			for (int l = 0; l < jumpOutLayers.Count; l++)
			{
				if (jumpOutLayers[l].jumpOutPositions.ContainsKey(otherOps))
				{
					// The world offset is the position within the layer plus the layer's z.
					return jumpOutLayers[l].jumpOutPositions[otherOps] + jumpOutLayers[l].zPosition;
				}
			}

			// A ship that is not queued gets the zero position.
			return Vector3.zero;
		}

		public void addToQueueIfNotPresent(OperationsControl otherOps)
		{
			//
			// Maintenance step, remove any null entries before performing an existance check.
			//
			jumpOutQueuedUsers.RemoveAll(item => item == null);

			if (!jumpOutQueuedUsers.Contains(otherOps))
			{
				jumpOutQueuedUsers.Add(otherOps);
				findJumpOutPosition(otherOps);
			}
		}

		public void removeFromQueue(OperationsControl otherOps)
		{
			//
			// Maintenance step, remove any null entries before performing an existance check.
			//
			jumpOutQueuedUsers.RemoveAll(item => item == null);

			if (jumpOutQueuedUsers.Contains(otherOps))
			{
				jumpOutQueuedUsers.Remove(otherOps);
				removeFromLayer(otherOps);
			}
		}

		public void removeFromLayer(OperationsControl otherOps)
		{
			int removeSlot = -1;
			for (int l = 0; l < jumpOutLayers.Count; l++)
			{
				if (jumpOutLayers[l].jumpOutPositions.ContainsKey(otherOps))
				{
					jumpOutLayers[l].jumpOutPositions.Remove(otherOps);
					if (jumpOutLayers[l].jumpOutPositions.Count == 0)
					{
						// Only the last emptied layer is removed. Every later layer moves back by
						// its depth.
						removeSlot = l;
					}
				}
			}

			if (removeSlot > -1)
			{
				removeLayer(removeSlot);
			}
		}

		public void removeLayer(int layerSlot)
		{
			float removedLayerZDepth = 0f;
			for (int i = 0; i < jumpOutLayers.Count; i++)
			{
				if (i == layerSlot)
				{
					removedLayerZDepth = jumpOutLayers[i].zDepth;
				}

				if (i > layerSlot)
				{
					jumpOutLayers[i].zPosition.z = jumpOutLayers[i].zPosition.z - removedLayerZDepth;
				}
			}

			jumpOutLayers.RemoveAt(layerSlot);
		}

		public int getQueuePosition(OperationsControl otherOps)
		{
			for (int l = 0; l < jumpOutLayers.Count; l++)
			{
				if (jumpOutLayers[l].jumpOutPositions.ContainsKey(otherOps))
				{
					return l;
				}
			}

			// A ship that is not queued reports position 0, the same as the front layer.
			return 0;
		}

		/// <summary>
		/// Only ships in layer 0 are in jump position.
		/// </summary>
		public bool inJumpPosition(OperationsControl otherOps)
		{
			for (int l = 0; l < jumpOutLayers.Count; l++)
			{
				if (l == 0 && jumpOutLayers[l].jumpOutPositions.ContainsKey(otherOps))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Every step uses the radius of the first queued ship, not the radius of ship i.
		/// </summary>
		public float getQueueDistance(OperationsControl otherOps)
		{
			float distance = 0f;
			bool found = false;
			if (jumpOutQueuedUsers.Count > 0)
			{
				distance += jumpOutQueuedUsers[0].radius;
			}

			for (int i = 0; i < jumpOutQueuedUsers.Count; i++)
			{
				// Steps for the ships ahead of this one each add 2.2 times that radius, and this
				// ship adds 1 times it. The lead radius is also added once at the start.
				if (!found)
				{
					distance += jumpOutQueuedUsers[0].radius;
				}

				if (jumpOutQueuedUsers[i] == otherOps)
				{
					found = true;
				}

				if (!found)
				{
					distance += jumpOutQueuedUsers[0].radius * 1.2f;
				}
			}

			return distance;
		}
	}
}

using JALNERO.Core.Tactical.Effects;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    /// <summary>
    /// Keeps one fire effect per hullFirePer points of missing hull, rechecked once per second.
    /// </summary>
    public class HullFireController
	{

		private OperationsControl ops;
		private List<HullFire> hullFires = new List<HullFire>();
		private Ticker checkTick;
		private bool isDestroyed;
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		private int hullFirePer = 500;

		public HullFireController(OperationsControl ops)
		{
			this.ops = ops;

			//server side might not have a mesh
			if(ops.mesh != null) {
				ops.mesh.GetVertices(vertices);
				ops.mesh.GetNormals(normals);
			}
			// Without a mesh, fires are placed at the ship's origin.
			if(vertices.Count == 0) {
				vertices.Add(Vector3.zero);
				normals.Add(Vector3.forward);
			}

			checkTick = new Ticker(1f);

			// Caps fires at ten for large hulls, e.g. max hull 8000 gives one fire per 800 missing
			// points.
			if(ops.hull.getMaxHull() > hullFirePer * 10 ) {
				hullFirePer = Mathf.RoundToInt(ops.hull.getMaxHull()/10f);
			}
		}

		public void update()
		{
			if(checkTick.tick() && !isDestroyed)
			{
				//lower hp per fire for heavier ships/skins
				//up to 10 max for now, maybe that's too many?
				int numFiresNeeded = Mathf.FloorToInt((ops.hull.getMaxHull()-ops.hull.getHull())/hullFirePer);


				if(numFiresNeeded < 0) numFiresNeeded = 0;

				// Fires are only added while alive; each pass either adds or removes, never both.
				if(numFiresNeeded > hullFires.Count && ops.hull.getHull()>0) {
					int newHullFiresNum = numFiresNeeded - hullFires.Count;
					for(int i=0;i<newHullFiresNum;i++) {
						hullFires.Add(addFire());
					}
					return;
				}

				if(numFiresNeeded < hullFires.Count) {
					int delHullFiresNum = hullFires.Count - numFiresNeeded;
					for(int i=0;i<delHullFiresNum;i++) {
						removeFire(hullFires[0]);
						hullFires.RemoveAt(0);
					}
					return;
				}

			}

		}

		public void destroy()
		{
			for(int i=0;i<hullFires.Count;i++) {
				removeFire(hullFires[i]);
			}
			hullFires.Clear();
		}

		/**
		 *  If this hits a perf issue with more advanced mesh, make vert/nrml vert/tri arrays global to the ops
		 *  
		 */
		public HullFire addFire()
		{
			int index = getPointIndex();
			GameObject hf = Object.Instantiate(Resources.Load("Prefabs/Explosions/Fire")) as GameObject;
			if(ops.meshGO!=null) {
				hf.transform.SetParent(ops.meshGO.transform);
			}
			else {
				hf.transform.SetParent(ops.transform);
			}
			hf.transform.localPosition = vertices[index];
			hf.transform.localRotation = Quaternion.FromToRotation(Vector3.forward,normals[index]);
			return hf.GetComponent<HullFire>();
		}

		public void removeFire(HullFire hullFire)
		{
			hullFire.destroy();
		}

		public int getPointIndex()
		{
			return Random.Range(0, vertices.Count);
		}
	}
}

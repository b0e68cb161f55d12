using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Events;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using JALNERO.UI.Tactical.TacticalNotifications;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{

    /// <summary>
    /// Hull state and destruction for a ship or a turret/attachment; update() must be called each
    /// frame to drive regeneration and the death sequence.
    /// </summary>
    public class Hull
	{
		public OperationsControl ops;
		public IStockHull stockHull;
		public GameObject gameObject;
		public IExplodes exploder;
		private float regenRate;
		public bool markedForDeath;
		public bool hasExploded;
		public bool preDestroyComplete; //flags that the predestruct code has run
		/// <summary>
		/// Null until hull reaches zero; importStateData only restores it when it already exists,
		/// so import after it is added.
		/// </summary>
		public AutoDestruct ad; //the autodestruct component - once present, destruction has started

		private Dictionary<GameObject,MeshData> meshDataList = new Dictionary<GameObject,MeshData>();
		private MapClockService mapClockService = new MapClockService();


		public bool showDamage = true;

		public float destroyAt;

		/// <summary>
		/// Seconds that must pass since the last hit before another "under attack" notification
		/// fires.
		/// </summary>
		private static float hitNotificationFrequency = 60f;
		/// <summary>
		/// Starts far in the past so the first hit on a friendly ship always notifies.
		/// </summary>
		private float lastNotificationAt = -10000f;

		private float _calculatedDamageAmount;
		private float _cappedDamageAmount;

		public Hull(OperationsControl ops, IStockHull stockItem, GameObject gameObject, IExplodes exploder=null)
		{
			this.ops = ops;
			this.stockHull=stockItem;
			this.gameObject = gameObject;
			this.exploder = exploder;
			this.mapClockService = Service<MapClockService>.GetInstance();
		}

		/// <summary>
		/// Hull points themselves are not exported here; only the destruction flags and timer.
		/// </summary>
		public JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.HullStateData exportStateData()
		{
			JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.HullStateData hsd = new JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.HullStateData();
			hsd.markedForDeath = this.markedForDeath;
			hsd.hasExploded = this.hasExploded;
			hsd.preDestroyComplete = this.preDestroyComplete;
			hsd.showDamage = this.showDamage;
			if (this.ad != null)
			{
				hsd.ad = ad.exportStateData();
			}
			hsd.destroyAt = this.destroyAt;
			return hsd;
		}

		public void importStateData(JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.HullStateData hsd)
		{
			this.markedForDeath = hsd.markedForDeath;
			this.hasExploded = hsd.hasExploded;
			this.preDestroyComplete = hsd.preDestroyComplete;
			this.showDamage = hsd.showDamage;
			if (ad != null)
			{
				ad.importStateData(hsd.ad);
			}
			this.destroyAt = hsd.destroyAt;
		}

		/// <summary>
		/// Builds and caches per-object mesh lookup data on first request; returns null when there
		/// is no MeshFilter.
		/// </summary>
		private MeshData getMeshData(GameObject g)
		{
			if(g != null && !meshDataList.ContainsKey(g)) {
				MeshFilter m = g.GetComponent<MeshFilter>();
				if(m != null) {
					MeshData md = new MeshData();
					md.mesh = m.mesh;
					md.vt = new VertTriList(md.mesh);
					md.verts = md.mesh.vertices;
					md.kd = KDTree.MakeFromPoints(md.verts);
					md.sharedVerts = new List<int>[md.verts.Length];
					md.colors = md.mesh.colors32;
					meshDataList.Add(g,md);
				}
			}

			if(g != null && meshDataList.ContainsKey(g)) {
				return meshDataList[g];
			}
			else {
				return null;
			}
		}

		public float getMaxHull(){return stockHull.getMaxHull();}
		public float getHull(){return stockHull.getHull();}

		public void update()
		{
			// A positive destroyAt is a scheduled death time in map time; once passed, the hull is
			// zeroed so the normal death path below runs.
			if(destroyAt > 0 && destroyAt < this.mapClockService.getMapTime() && stockHull.getHull() >0)
            {
				stockHull.setHull(0);
			}

			// markedForDeath makes this block run once per hull, so XP, the AutoDestruct component
			// and the turret event are not duplicated.
			if(stockHull.getHull()<=0 && !markedForDeath)
			{
				ad = this.gameObject.AddComponent<AutoDestruct>();
				this.stockHull.getDamageLog().awardXp();

				//setup the destruction mechanism for ships vs. attachments
				if(stockHull is ShipStock) //for ships
				{
					ad.setOperationsControl(ops);
				}
				else //attachments and turrets
				{
					// Turrets and attachments explode at once and vanish after a quarter second;
					// ships wait for their lifespan below.
					ad.setLifespan(0.25f);
					exploder.explode(false);
					hasExploded = true;
				}

				markedForDeath = true;

				//lifespan adjustments
				if(stockHull is ShipStock) //for ships
				{
					// Lifespan sets how long the ship lingers; sub-explosions add 3 seconds on top
					// of the overlap, e.g. overlap 1.5 gives 4.5 seconds.
					if(exploder.hasSubExplosions()) //disruptor effect peformedon ship death (feels too fast)
					{
						ad.setLifespan(3 + Service<SupervisorService>.GetInstance().gameVars.getFloat("shipExplosionOverlap"));
					}
					else if(exploder.hasDisintegrate()) //block ship death (feels too fast)
					{
						ad.setLifespan(Service<SupervisorService>.GetInstance().gameVars.getFloat("shipExplosionOverlap"));
					}
					else
					{
						ad.setLifespan(0); //ship death, normal
					}
					ops.ad = ad;
				}
				else if(stockHull is IStockAttachment) //attachments instantly don't exist anymore
				{
					stockHull.destroy ();
				}

				if(stockHull is TurretStock)
				{
					SupervisorService sS = Service<SupervisorService>.GetInstance();
					sS.events.FireTurretDestroyed(ops); //This fires only once
				}
			}
			// Runs every frame while a ship is dying, not just once.
			if(markedForDeath && stockHull is ShipStock) //flag the last update before destruction
			{
				if(!ops.preDestroyComplete) //and ensure the requirements have been executed
				{
					ops.preDestroy(true);
				}
				//flag the hull so the mesh fragment explosion happens before the ship disappears
				if(!hasExploded)
				{
					//make sure any variables accessed by the explode function are set before this point
					if(ad.lifeRemaining() < Service<SupervisorService>.GetInstance().gameVars.getFloat("shipExplosionOverlap"))
					{
						ops.explode(false);
						hasExploded = true;
					}
					else
					{
						//Smoke effect on ships whose death is postponed (by sub-explosions or disintegrating)
						if(UnityEngine.Random.Range(0f,10f) < 1.8f)
						{
							ops.explode (true);
						}
					}
				}
			}

			// Regeneration stops for good once the hull is marked for death.
			if(!markedForDeath)
			{
				regenRate = ops.databaseShip.shipStock.getSystems().getHullRegenPerSec();
				if(regenRate!=0)
				{
					// Regen is scaled by frame time; no cap against max hull is applied here.
					stockHull.setHull(stockHull.getHull()+(regenRate*Time.deltaTime));
				}
			}
		}

		public WeightClass getMyWeightClass(){
			if(stockHull is TurretStock) return WeightClass.Turret;
			return ops.databaseShip.shipData.weightClass;
		}

		public ShipData getMyShipData(){
			if(ops != null) {
				return ops.databaseShip.shipData;
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// A negative damage value repairs; the combined modifier, attacker buff and target damage
		/// negation all scale it.
		/// </summary>
		public void takeHit(float damage, Modifier modifier, RaycastHit hit, ShipStock hitBy)
		{
			// A repair on an already full turret hull is forwarded to the parent hull object
			// instead of being applied to the turret.
			if(damage < 0 && stockHull.getHull() >= stockHull.getMaxHull() && ops != null && stockHull is TurretStock) {
				//special repair hit on a turret, send it to the small hull of the turret
				ops.getHullObject().takeHit(damage,modifier,hit,hitBy);
				return;
			}

			float weightClassMod = modifier.getModifier(getMyWeightClass());
			float shipTypeMod = modifier.getModifier(getMyShipData());
			float buff;
			if(hitBy!=null)
			{
				buff= hitBy.getSystems().getDamageBuff();
			}
			else
			{
				buff = 1;
			}

			var hullAmt = stockHull.getHull();

			// Example: damage 100, buff 1.2, modifiers 1 and 0.5, negation 0.25 gives
			// 100*1.2*0.5*0.75 = 45.
			_calculatedDamageAmount = damage * buff * (weightClassMod * shipTypeMod) * (1 - ops.databaseShip.shipStock.getSystems().getDamageNegationValue());

			_cappedDamageAmount = _calculatedDamageAmount;
            // Only the logged amount is capped at remaining hull, so kill credit never exceeds
            // what was left; the hull itself may go negative.
            if (_cappedDamageAmount > 0 && _cappedDamageAmount > hullAmt)
			{
				_cappedDamageAmount = hullAmt;
			}

            stockHull.setHull(hullAmt - _calculatedDamageAmount);

			stockHull.getDamageLog().logDamageDealt(hitBy,_cappedDamageAmount);

			if(damage > 0) {
				hitNotification();
			}
		}

		/*
		 * Use this for non combat damage types with ships (Repair ~ed and Dmg fire ~ed)
		 */
		public void takeHit(float damage, Modifier modifier, ShipStock hitBy)
		{
			float weightClassMod = modifier.getModifier(getMyWeightClass());
			float buff;
			if(hitBy!=null)
			{
				buff= hitBy.getSystems().getDamageBuff();
			}
			else
			{
				buff = 1;
			}
			var hullAmt = stockHull.getHull();

			_calculatedDamageAmount = damage * buff * weightClassMod * (1 - ops.databaseShip.shipStock.getSystems().getDamageNegationValue());

			_cappedDamageAmount = _calculatedDamageAmount;
            if (_cappedDamageAmount > 0 && _cappedDamageAmount > hullAmt)
			{
				_cappedDamageAmount = hullAmt;
			}

            stockHull.setHull(hullAmt - _calculatedDamageAmount);

			stockHull.getDamageLog().logDamageDealt(hitBy,_cappedDamageAmount);

			if(damage > 0) {
				hitNotification();
			}
		}

		public void hitNotification() {
			if(ops.databaseShip.shipStock.getFaction() == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction || ops.databaseShip.shipStock.getFaction().hasAlly(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId))
			{
				// The timestamp below is reset on every hit, not only on notified ones, so steady
				// fire under 60 seconds apart keeps notifications silenced.
				if(lastNotificationAt + hitNotificationFrequency < Time.time) {
                    Service<GameEvents>.GetInstance().FireTacticalNotification(new TacticalNotificationData { notificationType = TacticalNotificationManager.TacticalNotificationType.ShipUnderAttack, notificationSubject = ops.databaseShip.shipStock, focusItem = ops.gameObject, focusLocation = ops.databaseShip.shipStock.position });
				}
			}
			lastNotificationAt = Time.time;
		}

		private void hitAtVertex(RaycastHit hit)
		{
			MeshData md = getMeshData(hit.collider.gameObject);
			if(md != null) {
				Vector3 locHitPoint = hit.collider.gameObject.transform.InverseTransformPoint(hit.point);

                var nearVert = md.kd.FindNearest(locHitPoint);
				foreach(int i in md.getSharedVerts(nearVert)) {
				}
				md.mesh.colors32 = md.colors;
			}
		}

		/// <summary>
		/// Returns the nearest vertex index; the triangle distance loop does not affect the result.
		/// </summary>
		private int NearestVertexOnMesh(Vector3 pt, Vector3[] verts, KDTree vertProx, int[] tri, VertTriList vt) {
			//find's vert index only, ignores sharedVerts
			int vertIdx = vertProx.FindNearest(pt);
			int[] nearTris = vt[vertIdx];

			float minSqDist = 1e8f;

			//loop through all triangles next to it, finding nearest point
			for(int i=0;i<nearTris.Length;i++) {
				int trI = nearTris[i]*3;
				Vector3 a = verts[tri[trI]];
				Vector3 b = verts[tri[trI+1]];
				Vector3 c = verts[tri[trI+2]];

				Vector3 nearPt = NearestPointOnTri(pt,a,b,c);

				float sqDist = (pt-nearPt).sqrMagnitude;
				if(sqDist < minSqDist) {
					minSqDist = sqDist;
				}

			}

			return vertIdx;
		}

		private Vector3 NearestPointOnMesh(Vector3 pt, Vector3[] verts, KDTree vertProx, int[] tri, VertTriList vt) {

			//find's vert index only, ignores sharedVerts
			int vertIdx = vertProx.FindNearest(pt);
			int[] nearTris = vt[vertIdx];

			Vector3 retPt = Vector3.zero;
			float minSqDist = 1e8f;

			//loop through all triangles next to it, finding nearest point
			for(int i=0;i<nearTris.Length;i++) {
				int trI = nearTris[i]*3;
				Vector3 a = verts[tri[trI]];
				Vector3 b = verts[tri[trI+1]];
				Vector3 c = verts[tri[trI+2]];

				Vector3 nearPt = NearestPointOnTri(pt,a,b,c);

				float sqDist = (pt-nearPt).sqrMagnitude;

				if(sqDist < minSqDist) {
					retPt = nearPt;
					minSqDist = sqDist;
				}

			}

			return retPt;
		}

		/// <summary>
		/// Brute-force variant without a KD tree; an empty vertex array leaves the index at -1.
		/// </summary>
		private Vector3 NearestPointOnMesh(Vector3 pt, Vector3[] verts, int[] tri, VertTriList vt) {

			//find's vert index only, ignores sharedVerts
			int vertIdx = -1;
			float minSqDist = 1e8f;
			for(int i=0;i<verts.Length;i++) {
				float sqDist = (verts[i]-pt).sqrMagnitude;
				if(sqDist < minSqDist) {
					vertIdx = i;
					minSqDist = sqDist;
				}
			}

			int[] nearTris = vt[vertIdx];

			Vector3 retPt = Vector3.zero;
			minSqDist = 1e8f;

			//loop through all triangles next to it, finding nearest point
			for(int i=0;i<nearTris.Length;i++) {
				int trI = nearTris[i]*3;
				Vector3 a = verts[tri[trI]];
				Vector3 b = verts[tri[trI+1]];
				Vector3 c = verts[tri[trI+2]];

				Vector3 nearPt = NearestPointOnTri(pt,a,b,c);

				float sqDist = (pt-nearPt).sqrMagnitude;

				if(sqDist < minSqDist) {
					retPt = nearPt;
					minSqDist = sqDist;
				}

			}

			return retPt;
		}

		/// <summary>
		/// Given the 3 points of a triangle and a random point in space, find the point on the triangle closest to the point
		/// in space.
		/// </summary>
		public Vector3 NearestPointOnTri(Vector3 pt, Vector3 a, Vector3 b, Vector3 c) {

			float distAB = (b-a).magnitude;
			float distAC = (c-a).magnitude;
			float distBC = (c-b).magnitude;

			Vector3 a2pt = pt-a;
			Vector3 b2pt = pt-b;
			Vector3 c2pt = pt-c;

			Vector3 AB = (b-a)/distAB; //Y
			Vector3 N = Vector3.Cross((b-a),(c-a)).normalized; //Z
			Vector3 BC = Vector3.Cross(N,AB); //X

			//is pt within the triangle
			bool c1 = Vector3.Dot(Vector3.Cross((b-a),(a2pt)),N)>0; //relationship between vec AB and Is facing normal
			bool c2 = Vector3.Dot(Vector3.Cross((c-b),(b2pt)),N)>0; //relationship between vec BC and Is facing normal
			bool c3 = Vector3.Dot(Vector3.Cross((a-c),(c2pt)),N)>0; //relationship between vec CA and Is facing normal

			// All three edge tests positive means the point projects inside the triangle, so
			// return its projection onto the plane.
			if(c1 && c2 && c3){
				float xP = Vector3.Dot(a2pt,AB);//len along AB to get perpendicular
				float yP = Vector3.Dot(a2pt,BC);//len along BC to get perpendicular
				return (a+AB*xP+BC*yP);//in triangle
			}

			// Otherwise clamp the point onto each edge and keep the closest of the three.
			Vector3 ab = AB;
			Vector3 ac = (c-a).normalized;
			Vector3 bc = (c-b).normalized;

			float t1 = Mathf.Clamp(Vector3.Dot(ab, a2pt),0f,distAB);
			float t2 = Mathf.Clamp(Vector3.Dot(ac, a2pt),0f,distAC);
			float t3 = Mathf.Clamp(Vector3.Dot(bc, b2pt),0f,distBC);

			Vector3 P1 = a + (t1 * ab);
			Vector3 P2 = a + (t2 * ac);
			Vector3 P3 = b + (t3 * bc);

			float m1 = (pt-P1).sqrMagnitude;
			float m2 = (pt-P2).sqrMagnitude;
			float m3 = (pt-P3).sqrMagnitude;

			if(m1 < m2) {
				if(m1 < m3) {
					return P1;
				}
				else {
					return P3;
				}
			}
			else {
				if(m2 < m3) {
					return P2;
				}
				else {
					return P3;
				}
			}

		}

		private class MeshData
		{
			public Mesh mesh;
			public VertTriList vt;
			public KDTree kd;
			public Vector3[] verts;
			public Color32[] colors;
			public List<int>[] sharedVerts;

			/// <summary>
			/// Shared vertices are computed lazily and cached, since each lookup scans every
			/// vertex.
			/// </summary>
			public List<int> getSharedVerts(int vert)
			{
				if(sharedVerts[vert] == null) {
					setSharedVerts(vert);
				}
				return sharedVerts[vert];
			}

			private void setSharedVerts(int vert)
			{
				sharedVerts[vert] = new List<int>();
				sharedVerts[vert].Add(vert);
				for(int i=0;i<verts.Length;i++) {
					// Vertices at the same position (split for normals or UVs) are grouped,
					// including the vertex itself.
					if(vert != i && verts[vert] == verts[i]) {
						sharedVerts[vert].Add(i);
					}
				}
			}
		}
	}
}

/*
 * Destroys its object once a lifetime measured in map-clock time, not frame time, has run out.
 * Start or poolActivate stamps start and end from the clock, setLifespan restarts the countdown,
 * and Update compares the clock with end every frame. On expiry an attached OperationsControl is
 * destroyed first. The object is then either returned to the pool or destroyed outright with its
 * callbacks run. The state export saves the OperationsControl as its ship's stock reference name
 * so that import can look it up again.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using JALNERO.Core.Common;
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.GameState.Stock;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;

/**
 * An object which will check to see if its lifetime has gone past its life span, at which point it will 
 * destroy itself. It will the use its father's ObjectPool as the method to destroy itself.
 */
 
public class AutoDestruct : MonoBehaviour, IPoolable, IGameState<AutoDestructStateData>
{
    public float lifespan = 0;
    private OperationsControl ops = null;

    [HideInInspector]
    public float start;
    [HideInInspector]
    public float end;

    public bool poolMode = false;
	public List<Action> destroyCallbacks = new List<Action>();

    private MapClockService mapClockService;

    public AutoDestructStateData exportStateData()
    {
        return new AutoDestructStateData()
        {
            lifespan = this.lifespan,
            start = this.start,
            end = this.end,
            poolMode = this.poolMode,
            ops = this.ops != null ? this.ops.databaseShip.shipStock.refName : null
        };
    }

    public void importStateData(AutoDestructStateData adsd)
    {
        this.lifespan = adsd.lifespan;
        this.start = adsd.start;
        this.end = adsd.end;
        this.poolMode = adsd.poolMode;
        // An empty or missing name restores no OperationsControl; otherwise the name is resolved
        // through ShipStock. Start's call to activate overwrites start and end, so imported times
        // survive only if this runs after Start.
        this.ops = string.IsNullOrEmpty(adsd.ops) ? null : ShipStock.findByRefName(adsd.ops).ops;
    }

    // Use this for initialization
    void Start()
    {
        activate();
    }

    public void poolActivate()
    {
        poolMode = true;
        activate();
    }

    void activate()
    {
        mapClockService = JALNERO.Service<MapClockService>.GetInstance();
        start = mapClockService.getMapTime();
        // For example, lifespan 5 at map time 100 gives end 105, and Update destroys the object on
        // the first frame after 105.
        end = start + lifespan;
    }

    public void setLifespan(float l)
    {
        if(mapClockService == null)
        {
            mapClockService = JALNERO.Service<MapClockService>.GetInstance();
        }
        lifespan = l;
        start = mapClockService.getMapTime();
        end = start + lifespan;
    }

    public void setOperationsControl(OperationsControl ops)
    {
        this.ops = ops;
    }

    // Update is called once per frame
    void Update()
    {
        if (mapClockService.getMapTime() > end)
        {
            if(ops != null)
            {
                ops.doDestroy();
            }

            poolDestroy();
        }
    }

    public float lifeRemaining()
    {
        return end - mapClockService.getMapTime();
    }

    public void poolDestroy()
    {
        if (poolMode)
        {
            JALNERO.Service<ObjectPool>.GetInstance().deactivate(this.gameObject);
        }
        else
        {
            JALNERO.Service<ObjectPool>.GetInstance().destroyUnpooled(gameObject);
            // Callbacks run only for unpooled objects; pooled ones are just deactivated.
            foreach(System.Action c in destroyCallbacks)
            {
                c();
            }
        }
    }
}

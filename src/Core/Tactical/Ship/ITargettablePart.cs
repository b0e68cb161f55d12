using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    /// <summary>
    /// Targetable ship part exposing its ops, GameObject, game data, hull and an id.
    /// </summary>
    public interface ITargettablePart
    {
        OperationsControl getOps();
        GameObject getGameObject();
        GameData getGameData();
        Hull getHullObject();
        string getId();
    }
}

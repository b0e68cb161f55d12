/*
 * Serializable dictionary from each formation type to its formation; it adds no behaviour of its
 * own.
 */
using System;
using UnityEngine;
using JALNERO.Core.Tactical.Ship.AI;

namespace JALNERO.Core.Tactical.Ship.Formations
{
    [Serializable]
    public class DictionaryFormationTypeFormation : SerializableDictionary<FormationType, Formation>
    {

    }

}

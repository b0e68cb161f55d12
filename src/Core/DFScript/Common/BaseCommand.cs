/*
 * Base class that the command types here derive from, giving each an editor-exposed float delay.
 */
using UnityEngine;
using JALNERO.Core.DFScript.Exceptions;
using System.Runtime.CompilerServices;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Core.Attributes;

namespace JALNERO.Core.DFScript.Common
{
    public class BaseCommand
    {
        [ExposeInEditor]
        public float delay;
    }
}

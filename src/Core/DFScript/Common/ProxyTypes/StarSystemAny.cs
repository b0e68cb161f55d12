/*
 * Holds no fields; its only member is an empty public parameterless constructor.
 */
using UnityEngine;
using JALNERO.Core.Starmap;
using UnityEngine.UI;

namespace JALNERO.Core.DFScript.Common.ProxyTypes
{
	public class StarSystemAny
	{
		public StarSystemAny() {
		}
	}
}

/*
 * Attribute storing one DFScriptController.PortType value, set through its only constructor
 * argument.
 */
using System;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.Attributes
{
	class NodePortTypeAttribute : Attribute
	{
		public DFScriptController.PortType portType;

		public NodePortTypeAttribute(DFScriptController.PortType portType)
		{
			this.portType = portType;
		}
	}
}

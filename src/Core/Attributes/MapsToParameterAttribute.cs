/*
 * Attribute storing one integer index, taken unchanged from its constructor.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class MapsToParameterAttribute : Attribute
	{
		public int index;
		
		public MapsToParameterAttribute(int index)
		{
			this.index = index;
		}
	}
}

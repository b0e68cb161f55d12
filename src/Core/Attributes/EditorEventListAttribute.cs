/*
 * Marker attribute with no fields or arguments, applied to tag code elements.
 */
using System;

namespace JALNERO.Core.Attributes
{
	public class EditorEventListAttribute : Attribute
	{	
		public EditorEventListAttribute()
		{
		}
	}
}

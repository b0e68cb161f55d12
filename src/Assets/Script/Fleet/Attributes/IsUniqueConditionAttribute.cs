/*
 * Marker attribute with no members, constructor arguments or stored data.
 */
using System;

namespace Assets.Script.Fleet.Attributes
{
    public class IsUniqueConditionAttribute : Attribute
    {
        public IsUniqueConditionAttribute()
        {
        }
    }
}

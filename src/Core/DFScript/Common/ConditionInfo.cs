/*
 * Mirrors CommandInfo's reflection lookups for script conditions. Each condition's class is
 * resolved by appending "Condition" to its stored conditionType before building the type name.
 * Three lookups find a mapped member by parameter index, by location marker or by mission marker.
 * fillUnspecifiedFields copies class defaults into empty parameters, counting mapped members
 * through CommandInfo.getParameterCount. Nothing is stored between calls.
 */
using System.Reflection;
using UnityEngine;
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Exceptions;
using static JALNERO.Data.DFScript.DFScriptController;

namespace JALNERO.Core.DFScript.Common
{
    public class ConditionInfo
    {
        /// <summary>
        /// Returns the name of the member whose MapsToParameter index equals index, or null. The
        /// type name is the pool format with {0} set to conditionType plus "Condition", so a
        /// conditionType X is looked up as XCondition.
        /// </summary>
        public static string getParameterNameByIndex(Data.DFScript.DFScriptController.ConditionData condition, string conditionPoolNameSpace, int index)
        {
            string conditionType = condition.conditionType;
            MemberInfo[] members = System.Type.GetType(string.Format(conditionPoolNameSpace, conditionType + "Condition")).GetMembers();

            for (int i = 0; i < members.Length; i++)
            {
                object[] attributes = members[i].GetCustomAttributes(true);

                MapsToParameterAttribute mapsToParameter = null;
                foreach (object attribute in attributes)
                {
                    if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                }

                if (mapsToParameter != null && mapsToParameter.index == index)
                {
                    return members[i].Name;
                }
            }

            return null;
        }

        public static string getLocationParameter(Data.DFScript.DFScriptController.ConditionData condition, string conditionPoolNameSpace)
        {
            string conditionType = condition.conditionType;
            // This lookup joins the pool string and the name with a dot rather than formatting, so
            // here the pool must be a bare namespace rather than a format string.
            MemberInfo[] members = System.Type.GetType(conditionPoolNameSpace + "." + conditionType + "Condition").GetMembers();

            for (int i = 0; i < members.Length; i++)
            {
                object[] attributes = members[i].GetCustomAttributes(true);

                IsLocationFieldAttribute isLocationField = null;
                MapsToParameterAttribute mapsToParameter = null;

                foreach (object attribute in attributes)
                {
                    if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                    if (isLocationField == null) { isLocationField = attribute as IsLocationFieldAttribute; }
                }

                if (mapsToParameter != null && isLocationField != null)
                {
                    return members[i].Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as getLocationParameter, with IsMissionFieldAttribute as the second marker,
        /// but the name is built with string.Format as in the index lookup.
        /// </summary>
        public static string getMissionParameter(Data.DFScript.DFScriptController.ConditionData condition, string conditionPoolNameSpace)
        {
            string conditionType = condition.conditionType;
            MemberInfo[] members = System.Type.GetType(string.Format(conditionPoolNameSpace, conditionType + "Condition")).GetMembers();

            for (int i = 0; i < members.Length; i++)
            {
                object[] attributes = members[i].GetCustomAttributes(true);

                IsMissionFieldAttribute isMissionField = null;
                MapsToParameterAttribute mapsToParameter = null;

                foreach (object attribute in attributes)
                {
                    if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                    if (isMissionField == null) { isMissionField = attribute as IsMissionFieldAttribute; }
                }

                if (mapsToParameter != null && isMissionField != null)
                {
                    return members[i].Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Fills empty mapped parameters from a default instance, as
        /// CommandInfo.fillUnspecifiedFields does. It throws UnknownConditionException for an
        /// unresolved type and runs only when the condition stores fewer parameters than its class
        /// maps.
        /// </summary>
        public static void fillUnspecifiedFields(Data.DFScript.DFScriptController.ConditionData condition, string conditionPoolNameSpace)
        {
            string conditionType = condition.conditionType;
            System.Type type = System.Type.GetType(string.Format(conditionPoolNameSpace, conditionType + "Condition"));
            
            if(type == null)
            {
                throw new UnknownConditionException("Unknown condition: " + string.Format(conditionPoolNameSpace, conditionType + "Condition"));
            }
            
            MemberInfo[] members = type.GetMembers();
            
            // The command counter is reused because it only inspects attributes on the type it is
            // given.
            if(CommandInfo.getParameterCount(type) > condition.parameterData.parameters.Count)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    object[] attributes = members[i].GetCustomAttributes(true);
                    
                    ValidationIsRequiredFieldAttribute validationIsRequired = null;
                    MapsToParameterAttribute mapsToParameter = null;
                    
                    foreach (object attribute in attributes)
                    {
                        if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                        if (validationIsRequired == null) { validationIsRequired = attribute as ValidationIsRequiredFieldAttribute; }
                    }
                    
                    // Stored parameters are matched by field name, and mapped members must be
                    // fields or the cast throws InvalidCastException.
                    if (mapsToParameter != null && condition.parameterData.IsNullOrEmpty(((FieldInfo)members[i]).Name))
                    {
                        // Condition classes are built through a two-argument constructor given two
                        // nulls, so each must have one that accepts nulls; without it, Activator
                        // throws MissingMethodException.
                        var fieldValue = ((FieldInfo)members[i]).GetValue(System.Activator.CreateInstance(type, new object[2]));
                        
                        // A null default leaves the parameter empty; anything else is stored as
                        // its ToString text.
                        if (fieldValue != null)
                        {
                            condition.parameterData.setValue(((FieldInfo)members[i]).Name, fieldValue.ToString());
                        }

                    }
                }
            }
        }
    }
}

/*
 * Uses reflection to map a script command's stored parameters onto the public members of its
 * command class. Each method builds a type name by putting the command name into the pool format
 * string, lists the type's public members, and looks for MapsToParameterAttribute, either alone or
 * together with a location or mission marker. getParameterCount is also used by ConditionInfo.
 * fillUnspecifiedFields calls it to decide whether defaults need copying. No state is kept between
 * calls.
 */
using System.Reflection;
using UnityEngine;
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Exceptions;
using static JALNERO.Data.DFScript.DFScriptController;

namespace JALNERO.Core.DFScript.Common
{
    public class CommandInfo
    {
        /// <summary>
        /// Returns the name of the member whose MapsToParameter index equals index, or null when
        /// none does. For TutorialMessage, index 2 gives relatesToTrigger. Throws
        /// UnknownCommandException when the formatted name resolves to no type.
        /// </summary>
        public static string getParameterNameByIndex(Data.DFScript.DFScriptController.CommandData command, string commandPoolNameSpace, int index)
        {
            string commandType = command.command;
            // The pool string is a format whose {0} is replaced by the command name, so the result
            // must be a name Type.GetType can resolve.
            System.Type type = System.Type.GetType(string.Format(commandPoolNameSpace, commandType));
            
            if(type == null)
            {
                throw new UnknownCommandException("Unknown command: " + string.Format(commandPoolNameSpace, commandType));
            }
            
            MemberInfo[] members = type.GetMembers();

            for (int i = 0; i < members.Length; i++)
            {
                object[] attributes = members[i].GetCustomAttributes(true);

                MapsToParameterAttribute mapsToParameter = null;
                foreach (object attribute in attributes)
                {
                    // Only the first MapsToParameterAttribute found on a member is kept; any later
                    // ones are ignored.
                    if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                }

                if (mapsToParameter != null && mapsToParameter.index == index)
                {
                    return members[i].Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Counts public members carrying MapsToParameterAttribute, whatever their index.
        /// TutorialMessage gives 5 and StandingOrderStop gives 1. The inherited delay field is not
        /// counted because it lacks the attribute.
        /// </summary>
        public static int getParameterCount(System.Type commandType)
        {
            int parameterCount = 0;

            MemberInfo[] members = commandType.GetMembers();
            
            for (int i = 0; i < members.Length; i++)
            {
                object[] attributes = members[i].GetCustomAttributes(true);

                MapsToParameterAttribute mapsToParameter = null;
                foreach (object attribute in attributes)
                {
                    if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                }

                if (mapsToParameter != null)
                {
                    parameterCount++;
                }
            }
            
            return parameterCount;
        }

        /// <summary>
        /// Returns the name of the first member, in GetMembers order, tagged with both
        /// MapsToParameter and IsLocationField, or null when no member carries both.
        /// </summary>
        public static string getLocationParameter(Data.DFScript.DFScriptController.CommandData command, string commandPoolNameSpace)
        {
            string commandType = command.command;
            System.Type type = System.Type.GetType(string.Format(commandPoolNameSpace, commandType));
            MemberInfo[] members = type.GetMembers();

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
        /// Same search as getLocationParameter, with IsMissionFieldAttribute as the second marker.
        /// </summary>
        public static string getMissionParameter(Data.DFScript.DFScriptController.CommandData command, string commandPoolNameSpace)
        {
            string commandType = command.command;
            System.Type type = System.Type.GetType(string.Format(commandPoolNameSpace, commandType));
            MemberInfo[] members = type.GetMembers();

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
        /// Copies class-level default values into the command's stored parameters for mapped fields
        /// that are still null or empty. This runs only when the type declares more mapped members
        /// than the command stores; otherwise nothing is filled, even if some entries are empty.
        /// Example: a TutorialMessage storing 2 entries against 5 declared gets showButton written
        /// as "False", while its string, AudioClip and TriggerData fields default to null and stay
        /// unset.
        /// </summary>
        public static void fillUnspecifiedFields(CommandData command, string commandPoolNameSpace)
        {
            string commandType = command.command;
            System.Type type = System.Type.GetType(string.Format(commandPoolNameSpace, commandType));
            
            if(type == null)
            {
                throw new UnknownCommandException("Unknown command: " + string.Format(commandPoolNameSpace, commandType));
            }
            
            MemberInfo[] members = type.GetMembers();
            
            if(getParameterCount(type) > command.parameterData.parameters.Count)
            {
                for (int i = 0; i < members.Length; i++)
                {
                    // Writes every public member name to the Unity console, mapped or not.
                    Debug.Log(members[i].Name + " ");
                    object[] attributes = members[i].GetCustomAttributes(true);
                    
                    ValidationIsRequiredFieldAttribute validationIsRequired = null;
                    MapsToParameterAttribute mapsToParameter = null;
                    
                    foreach (object attribute in attributes)
                    {
                        if (mapsToParameter == null) { mapsToParameter = attribute as MapsToParameterAttribute; }
                        if (validationIsRequired == null) { validationIsRequired = attribute as ValidationIsRequiredFieldAttribute; }
                    }
                    
                    // Stored parameters are keyed by field name, not index. Mapped members are
                    // cast to FieldInfo, so a mapped property would throw InvalidCastException.
                    if (mapsToParameter != null && command.parameterData.IsNullOrEmpty(((FieldInfo)members[i]).Name))
                    {
                        // A fresh instance is built with the parameterless constructor for each
                        // field being filled, and that field's value on the instance serves as the
                        // default.
                        var fieldValue = ((FieldInfo)members[i]).GetValue(System.Activator.CreateInstance(type));
                        
                        // A null default leaves the parameter empty; any other value is stored as
                        // its ToString text, e.g. a bool as "True" or "False".
                        if (fieldValue != null)
                        {
                            command.parameterData.setValue(((FieldInfo)members[i]).Name, fieldValue.ToString());
                        }

                    }
                }
            }
        }
    }
}

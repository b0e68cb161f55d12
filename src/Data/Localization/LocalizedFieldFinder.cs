/*
 * Gathers translatable text from game data objects by walking their public instance fields with
 * reflection. findTextFields concatenates the results for each object in the list, and
 * findTextFieldsInObject handles one object. It descends into nested GameData fields and then
 * appends any extra fields the object supplies through IHasLocalizationInterface. Each result
 * pairs a translation key with the field's current text.
 */
namespace JALNERO.Data.Localization
{
    using System.Collections.Generic;
    using System.Reflection;
    using System.Linq;
    using UnityEngine;
    using JALNERO.Core.Attributes;

    public class LocalizedFieldFinder
    {
        public static List<LocalizedTextField> findTextFields(List<GameData> gameDataObjectList)
        {
             List<LocalizedTextField> lookupTable = new List<LocalizedTextField>();

            foreach(GameData gdo in gameDataObjectList)
            {
                lookupTable.AddRange(findTextFieldsInObject(gdo));
            }

            return lookupTable;
        }

        private static List<LocalizedTextField> findTextFieldsInObject(GameData gameDataObject)
        {
            // Only the first LocalizeCancelAttribute found, inherited ones included, is kept; its
            // fieldNames lists fields to leave out.
            object[] attributes = gameDataObject.GetType().GetCustomAttributes(true);
            LocalizeCancelAttribute lca = null;
         
            foreach (object attr in attributes)
            {
                if (lca == null)
                {
                    lca = attr as LocalizeCancelAttribute;
                }
            }

            List<LocalizedTextField> lookupTable = new List<LocalizedTextField>();

            // GetFields with no arguments returns only public fields, so private and protected
            // fields are never seen; the check below skips statics.
            foreach(FieldInfo fi in gameDataObject.GetType().GetFields())
            {
                if (!fi.IsStatic)
                {
                    // A field qualifies only if it has LocalizedTextFieldAttribute and non-empty
                    // text. An empty or cancelled text field falls through to the nested-object
                    // check instead of being added.
                    if (fi.GetCustomAttributes(typeof(LocalizedTextFieldAttribute), true).Length > 0 && fi.GetValue(gameDataObject).ToString() != "")
                    {
                        if (lca == null || !lca.fieldNames.Contains(fi.Name))
                        {
                            // A null key logs a warning and skips the field entirely, so it is
                            // neither recorded nor searched for nested data.
                            string idKey = gameDataObject.getTranslationKey(fi.Name);

                            if (idKey == null)
                            {
                                Debug.LogWarning("Couldn't find localization identifier for " + fi.Name + " in '" + gameDataObject.displayName + "' (" + gameDataObject.getFilename() + ")");
                                continue;
                            }

                            lookupTable.Add(new LocalizedTextField { identifier = idKey, baseText = fi.GetValue(gameDataObject).ToString() });
                            continue;
                        }
                    }

                    // If the field isn't diggable, we just ignore it
                    if (fi.FieldType.IsSubclassOf(typeof(GameData)) && fi.GetValue(gameDataObject) != null)
                    {
                        // Recursion happens only for fields whose declared type derives from
                        // GameData. Fields declared as GameData itself, or as lists of GameData,
                        // are not walked, and results keep the field order.
                        lookupTable.AddRange(findTextFieldsInObject((GameData)fi.GetValue(gameDataObject)));
                    }
                }
            }

            if (gameDataObject is IHasLocalizationInterface)
            {
                IHasLocalizationInterface lio = (IHasLocalizationInterface)gameDataObject;
                // Extra fields come after everything found by reflection, nested results included.
                lookupTable.AddRange(lio.getExtraTranslatableFields());
            }

            return lookupTable;
        }
    }

    public class LocalizedTextField
    {
        public string identifier;
        public string baseText;
    }
}

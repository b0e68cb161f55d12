using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Defective.JSON;
using JALNERO.Core.Attributes;


namespace JALNERO.Data
{
    public class GameData
    {
        public static Dictionary<string, IGameDataTechUnlock> globalTechList = new Dictionary<string, IGameDataTechUnlock>();

        [LocalizedTextField]
        public string displayName = "";
        
        public int tradeCost;
        
        private string filename = "";

        private float maxFrameWait = 0.014f;

        public static string extension = "json";

        /// <summary>
        /// Overridable method that allows comleting processing once all fields are parsed.
        /// </summary>
        public virtual void PostLoadProcess()
        {

        }

        /// <summary>
        /// Loads and parses every object of type T found in the data files below the given path.
        /// Objects that unlock tech are also added to the global tech list.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="requestedExtension"></param>
        /// <returns></returns>
        public static List<T> loadAll<T>(string path = null, string requestedExtension = "") where T : GameData, new()
        {
            // If no path specified, assume the root data folder
            if (path == null)
            {
                path = Application.dataPath +  "/StreamingAssets/Data";
            }

            // If no extension specified, assume the default (json)
            if (requestedExtension == "")
            {
                requestedExtension = GameData.extension;
            }

            List<T> itemsToReturn = new List<T>();

            var d = new DirectoryInfo(path);

            // AllDirectories makes every matching file in every subfolder load, in the order the
            // file system lists them.
            FileInfo[] Files = d.GetFiles("*." + requestedExtension, SearchOption.AllDirectories);


            for (int i = 0; i < Files.Length; i++)
            {
                List<JSONObject> loadedJSONObjects = GameData.load<T>(Files[i]);

                foreach (JSONObject jtd in loadedJSONObjects)
                {
                    var d1 = new T();
                    // filename is set before parse so PostLoadProcess can already read it through
                    // getFilename.
                    d1.filename = Files[i].FullName;
                    try
                    {
                        d1.parse(jtd);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        // A failed object is skipped and not registered, and the other objects in
                        // the same file still load.
                        continue;
                    }
                    itemsToReturn.Add(d1);

                    // Only objects with a non-empty prefab name are registered globally.
                    if (d1 is IGameDataTechUnlock && ((IGameDataTechUnlock)d1).getPrefabName() != "")
                    {

                        try
                        {
                            // Dictionary.Add throws on a duplicate key, so the first loaded object
                            // with a given prefab name wins and later ones are only logged. The
                            // static list is never cleared here, so loading again logs every entry
                            // as a duplicate.
                            globalTechList.Add(((IGameDataTechUnlock)d1).getPrefabName(), (IGameDataTechUnlock)d1);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Error when adding to database: " + ((IGameDataTechUnlock)d1).getPrefabName() + " - ERROR: " + ex.Message);
                        }
                    }
                }
                    
            }

            return itemsToReturn;
        }

        public string getFilename()
        {
            return this.filename;
        }

        public static Dictionary<string, List<JSONObject>> loadAllJSON<T>(string path = null, string requestedExtension = "")
        {
            // If no path specified, assume the root data folder
            if (path == null)
            {
                path = Application.dataPath + "/StreamingAssets/Data";
            }

            // If no extension specified, assume the default (json)
            if (requestedExtension == "")
            {
                requestedExtension = GameData.extension;
            }

            // Use a dictionary to store JSON indexed by filename so we can write changes back by file
            Dictionary<string, List<JSONObject>> dictionaryToReturn = new Dictionary<string, List<JSONObject>>();
            DirectoryInfo d = new DirectoryInfo(path);

            FileInfo[] Files = d.GetFiles("*." + requestedExtension, SearchOption.AllDirectories);
            for (int i = 0; i < Files.Length; i++)
            {
                List<JSONObject> jsonObjectsLoaded = load<T>(Files[i]);

                for (int j = 0; j < jsonObjectsLoaded.Count; j++)
                {
                    // Files with no objects of type T get no entry in the map.
                    if (!dictionaryToReturn.ContainsKey(Files[i].FullName))
                    {
                        dictionaryToReturn.Add(Files[i].FullName, new List<JSONObject>());
                    }
                    dictionaryToReturn[Files[i].FullName].Add(jsonObjectsLoaded[j]);
                }
            }

            return dictionaryToReturn;
        }

        /// <summary>
        /// Tries to find a single json object with matching prefabName
        /// </summary>
        /// <param name="findPrefabName"></param>
        /// <param name="jsonObjects"></param>
        /// <returns></returns>
        public static JSONObject findJSONByPrefabName(string findPrefabName, List<JSONObject> jsonObjects)
        {
            for (int i = 0; i < jsonObjects.Count; i++)
            {
                // Items with no prefabName key make the indexer return null and the stringValue
                // access throws.
                if (findPrefabName == GameData.convertStringFromJson(jsonObjects[i]["prefabName"].stringValue))
                {
                    return jsonObjects[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Searches all active mod data folders to find the file matching the supplied prefabname
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefabName"></param>
        /// <returns></returns>
        public static string getFilenameFromPrefabName<T>(string prefabName) where T : GameData, new()
        {
            // Get all active paths
            JALNERO.Sys.Paths paths = new JALNERO.Sys.Paths();
            List<string> activePaths = paths.getDataPaths(true).Values.ToList<string>();

            // Check paths in sequence, they are in active mod order
            for (int i = 0; i < activePaths.Count; i++)
            {
                if (Directory.Exists(activePaths[i]))
                {
                    // Search the path itself and all subfolders
                    foreach (string subDirectory in new[] { activePaths[i] }.Concat(Directory.GetDirectories(activePaths[i], "*", SearchOption.AllDirectories)))
                    {
                        // Search for file
                        Dictionary<string, List<JSONObject>> fileMap = loadAllJSON<T>(subDirectory, "*");

                        foreach (KeyValuePair<string, List<JSONObject>> keyVal in fileMap)
                        {
                            // The same search runs once per object in the file; the result does
                            // not depend on k.
                            for (int k = 0; k < keyVal.Value.Count; k++)
                            {
                                JSONObject foundJSON = GameData.findJSONByPrefabName(prefabName, keyVal.Value);

                                if (foundJSON != null)
                                {
                                    // The first active path in order that holds a match decides
                                    // the result, which gives earlier mod paths priority.
                                    return keyVal.Key;
                                }
                            }
                        }
                    }
                }
            }

            Debug.LogError("Could not find file for prefabName " + prefabName);

            // It wasn't found so end
            return null;

        }


        /// <summary>
        /// Loads a GameData object by a prefabName.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefabName"></param>
        /// <returns></returns>
        public static T loadByPrefabName<T>(string prefabName) where T : GameData, new()
        {
            // Get all active paths
            JALNERO.Sys.Paths paths = new JALNERO.Sys.Paths();
            List<string> activePaths = paths.getDataPaths(true).Values.ToList<string>();

            // Check paths in sequence, they are in active mod order
            for (int i = 0; i < activePaths.Count; i++)
            {
                if (Directory.Exists(activePaths[i]))
                {
                    // Search the path itself and all subfolders
                    foreach (string subDirectory in new[] { activePaths[i] }.Concat(Directory.GetDirectories(activePaths[i], "*", SearchOption.AllDirectories)))
                    {
                        // Search for file
                        Dictionary<string, List<JSONObject>> fileMap = loadAllJSON<T>(subDirectory, "*");

                        List<JSONObject> jsonItems = new List<JSONObject>();

                        foreach (KeyValuePair<string, List<JSONObject>> keyVal in fileMap)
                        {
                            jsonItems.AddRange(keyVal.Value);
                        }

                        JSONObject foundJSON = GameData.findJSONByPrefabName(prefabName, jsonItems);

                        if (foundJSON != null)
                        {
                            var d = new T();
                            // The object is parsed fresh and is not added to globalTechList, and
                            // its filename stays empty.
                            d.parse(foundJSON);
                            return d;
                        }
                    }
                }
            }

            Debug.LogError("Could not load GameData with prefabName " + prefabName);
            // It wasn't found so end
            return null;
        }

        //Returns a list of items to create
        public static List<JSONObject> load<T>(FileInfo file)
        {
            // If file exists, open file, read the data, store
            return load<T>(file.FullName);
        }

        public static List<JSONObject> load<T>(string fullName) 
        {
            
            var itemsToReturn = new List<JSONObject>();
            // Throws if the file cannot be opened; nothing here catches it.
            StreamReader sr = new StreamReader(fullName);
            string data = sr.ReadToEnd();
            sr.Close();



            JSONObject f = null;

            // JSON root key is class name
            try
            {
                f = new JSONObject(data);
            }
            catch (Exception e)
            {
                // Bad syntax is logged and gives an empty list rather than an exception, so one
                // broken file does not stop loadAll.
                Debug.LogError("Unable to load JSON file. Please check file syntax: " + fullName + "\n" + e.Message);
            }
            

            if (f != null)
            {
                if (f.type == JSONObject.Type.OBJECT)
                {
                    // Only the root key equal to the short class name (Name, not FullName) is
                    // read; other keys are ignored, so one file can hold several types.
                    for (int i = 0; i < f.list.Count; i++)
                    {
                        if (f.keys[i] == typeof(T).Name.ToString())
                        {
                            // The value under the class key is expected to be an array of objects;
                            // each element becomes one item.
                            foreach (JSONObject jtd1 in f.list[i].list)
                            {
                                itemsToReturn.Add(jtd1);
                            }
                        }

                    }
                }
            }


            return itemsToReturn;
        }

        /// <summary>
        /// Creates a list of ignore names. Use the GameDataJSONOutputSkipAttribute to tell the getJSONObject method 
        /// which fields to ignore
        /// </summary>
        /// <returns></returns>
        public string[] getOutputIgnoreNames()
        {
            // Inherit true means a skip attribute on a base class also applies to derived classes
            // when no nearer one exists.
            JALNERO.Core.Attributes.JSONOutputSkipAttribute attrib = (JSONOutputSkipAttribute)GetType().GetCustomAttributes(typeof(JALNERO.Core.Attributes.JSONOutputSkipAttribute), true).FirstOrDefault();


            if (attrib != null)
            {
                return attrib.fieldNames;
            }

            return new string[] { };
        }

        /// <summary>
        /// Tries to extract the name of the field type. Used for debug and error purposes
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private string getJSONObjectFieldTypeName(FieldInfo field)
        {
            // Type names decide which branch serialises the field: "String", "Int32", "Single",
            // etc. Enums and GameData subclasses are collapsed to "Enum" and "Object", and a null
            // value becomes "Null", which is written as a JSON null.
            string t = "";

            if (field.GetValue(this) != null)
            {
                t = field.GetValue(this).GetType().Name;

                if (field.GetValue(this).GetType().IsEnum)
                {
                    t = "Enum";
                }

                if (field.GetValue(this).GetType().IsSubclassOf(typeof(GameData)))
                {
                    t = "Object";
                }
            }
            else
            {
                t = "Null";
            }


            return t;
        }


        /// <summary>
        /// Adds the value of a single field to the given JSON object, yielding while sub objects are processed.
        /// </summary>
        /// <param name="jtd"></param>
        /// <param name="field"></param>
        /// <param name="ignoreNames"></param>
        /// <returns></returns>
        private IEnumerator getJSONObjectField(JSONObject jtd, FieldInfo field, string[] ignoreNames)
        {
            //Handles if we've found a not static field and not one we are instructed to ignore
            if (field.IsStatic == false && ignoreNames.Contains(field.Name) == false)
            {
                string typeName = "";
                
                try
                {
                    typeName = getJSONObjectFieldTypeName(field);
                }
                catch (Exception e)
                {
                    Debug.LogError("Could not process field '" + field.Name + "' from GameData. Exception: " + e);
                }


                //Main switch
                switch (typeName)
                {

                    case "String":
                        {
                            try
                            {
                                jtd.AddField(field.Name, GameData.prepareStringForJson((string)field.GetValue(this)));
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Enum":
                        {
                            try
                            {
                                jtd.AddField(field.Name, field.GetValue(this).ToString());
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Unable to serialize GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Single":
                        {
                            try
                            {
                                jtd.AddField(field.Name, (float)field.GetValue(this));
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Int32":
                        {
                            try
                            {
                                jtd.AddField(field.Name, (int)field.GetValue(this));
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Boolean":
                        {
                            try
                            {
                                jtd.AddField(field.Name, (bool)field.GetValue(this));
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Vector3":
                        {
                            try
                            {
                                Vector3 v = (Vector3)field.GetValue(this);
                                // Uses the current culture's ToString, while parse splits on
                                // commas; in cultures that use a comma as the decimal separator,
                                // "1,5" breaks the round trip.
                                jtd.AddField(field.Name, v.x.ToString() + "," + v.y.ToString() + "," + v.z.ToString());
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Color":
                        {
                            try
                            {
                                Color v = (Color)field.GetValue(this);
                                jtd.AddField(field.Name, v.r.ToString() + "," + v.g.ToString() + "," + v.b.ToString() + "," + v.a.ToString());
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Quaternion":
                        {
                            try
                            {
                                Quaternion v = (Quaternion)field.GetValue(this);
                                // Rotation is stored as Euler angles, which parse rebuilds with
                                // Quaternion.Euler; the angles written may differ from the source
                                // text but describe the same rotation.
                                jtd.AddField(field.Name, v.eulerAngles.x.ToString() + "," + v.eulerAngles.y.ToString() + "," + v.eulerAngles.z.ToString());
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                            }
                        }
                        break;

                    case "Object":
                        {
                            // We are assuming this is another GameData object
                            var subObject = field.GetValue(this);

                            MethodInfo subParseMethod = subObject.GetType().GetMethod("getJSONObjectCoroutine");
                            // Arguments are positional (isSubObject true, no callback, not top
                            // level), so this array must track the getJSONObjectCoroutine
                            // signature.
                            var processEnumerator = (IEnumerator<JSONObject>)subParseMethod.Invoke((GameData)subObject, new object[] { true, null, false });

                            // After the loop, Current holds the last value yielded, the sub
                            // object's JSON; stopping early would add an intermediate null
                            // instead.
                            while (processEnumerator.MoveNext())
                            {
                                yield return null;
                            }

                            // Any non-null field value whose type name is not matched here, such
                            // as a Dictionary or a Sprite, falls out of the switch and is silently
                            // left out of the output.
                            jtd.AddField(field.Name, processEnumerator.Current);
                        }
                        break;

                    //List
                    case "List`1":
                        {
                            //We need to determine what the abstract generic type is of the field which will mean loading in list items in a bit.
                            System.Type fieldType = field.FieldType.GetGenericArguments().Single();

                            //this is the list of subfields
                            var fList = ((IList)field.GetValue(this));

                            //New list of json subobjects
                            JSONObject subObjectList = new JSONObject();

                            if (fList.Count > 0)
                            {
                                //this is the list object reference to the Type's parse method to call
                                MethodInfo subParseMethod = fieldType.GetMethod("getJSONObjectCoroutine");


                                for (int i = 0; i < fList.Count; i++)
                                {
                                    if (fieldType.FullName == "System.String")
                                    {
                                        //Handles a list of subobject internal Strings
                                        try
                                        {
                                            string v = GameData.prepareStringForJson((string)fList[i]);
                                            subObjectList.Add(v);
                                        }
                                        catch (Exception e)
                                        {
                                            Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                                        }
                                    }
                                    else if (fieldType.FullName == "System.Int32")
                                    {
                                        subObjectList.Add((int)fList[i]);
                                    }
                                    else if (fieldType.IsEnum)
                                    {
                                        subObjectList.Add(fList[i].ToString());
                                    }
                                    else
                                    {
                                        // List element types that are neither string, int, enum nor GameData
                                        // make this cast fail with no catch, ending the whole
                                        // enumeration with an exception.
                                        var processEnumerator = (IEnumerator<JSONObject>)subParseMethod.Invoke((GameData)fList[i], new object[] { true, null, false });

                                        while (processEnumerator.MoveNext())
                                        {
                                            yield return null;
                                        }

                                        subObjectList.Add(processEnumerator.Current);
                                    }
                                }
                            }

                            // An empty list is written as an empty JSONObject, not an explicit
                            // empty array.
                            jtd.AddField(field.Name, subObjectList);
                        }
                        break;

                    case "Null":
                        try
                        {
                            jtd.AddField(field.Name, (JSONObject)null);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Could not process " + typeName + " field '" + field.Name + "' from GameData. Exception: " + e);
                        }
                        break;
                }


            }

            // Finally return the resulting field value
            yield return null;
        }

        /// <summary>
        /// A method to convert this class to a JSONObject
        /// </summary>
        /// <param name="isSubObject"></param>
        /// <returns></returns>
        public JSONObject getJSONObject(bool isSubObject = false)
        {
            // Get the ignorenames ahead of time.
            string[] ignoreNames = this.getOutputIgnoreNames();

            JSONObject jtd = new JSONObject();



            // Retrieve all public fields > ignore statics (not handled) > if in ignorenames > handle types with parse

            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo field in fields)
            {
                IEnumerator fieldGetterEnumerator = this.getJSONObjectField(jtd, field, ignoreNames);

                // Sub objects are driven to completion synchronously here; no frame is yielded, so
                // a large object can stall a frame.
                while (fieldGetterEnumerator.MoveNext())
                {
                    //We have to finish all coroutine fields, no frame management here.
                }
            }

            if (!isSubObject)
            {
                // Root JSON item is the Class Type, only subitems return a flat JSONOBject of fields
                JSONObject jtd1 = new JSONObject(new JSONObject[] { jtd });

                JSONObject jtd2 = new JSONObject();

                jtd2.AddField(GetType().Name, jtd1);

                return jtd2;
            }

            return jtd;
        }

        /// <summary>
        /// Same as getJSONObject but handles complex objects as coroutines.
        /// </summary>
        /// <param name="isSubObject"></param>
        /// <param name="callBack"></param>
        /// <param name="isTopLevel"></param>
        /// <returns></returns>
        public IEnumerator<JSONObject> getJSONObjectCoroutine(bool isSubObject = false, Action<JSONObject> callBack = null, bool isTopLevel = false)
        {
            // Get the ignorenames ahead of time.
            string[] ignoreNames = this.getOutputIgnoreNames();

            JSONObject jtd = new JSONObject();

            // Record the frame time
            float frameProcessingTime = Time.realtimeSinceStartup;

            // Retrieve all public fields > ignore statics (not handled) > if in ignorenames > handle types with parse

            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo field in fields)
            {
                IEnumerator fieldGetterEnumerator = this.getJSONObjectField(jtd, field, ignoreNames);

                while (fieldGetterEnumerator.MoveNext())
                {
                    //Handles frame yielding
                    if (isTopLevel)
                    {
                        // At top level the work is split into slices of about maxFrameWait (0.014
                        // s, roughly one frame at 60 fps); once a slice is used up, control goes
                        // back to Unity for a frame.
                        if (Time.realtimeSinceStartup > (frameProcessingTime + maxFrameWait))
                        {
                            // Yield current processing and reset the counter for our next frame.
                            yield return null;
                            frameProcessingTime = Time.realtimeSinceStartup;
                        }
                    }
                    else
                    {
                        //If we are a subobject we don't try to manage frames, we just need to complete this object.
                        yield return null;
                    }
                }
            }

            JSONObject itemToReturn = null;

            // With isSubObject false the result is only delivered through callBack, and the final
            // yield hands back null; callers that need the result must pass a callback.
            if (!isSubObject)
            {
                // Root JSON item is the Class Type, only subitems return a flat JSONOBject of fields
                JSONObject jtd1 = new JSONObject(new JSONObject[] { jtd });

                JSONObject jtd2 = new JSONObject();

                jtd2.AddField(GetType().Name, jtd1);

                if (callBack != null)
                {
                    callBack(jtd2);
                }

                yield return null;
            }
            else
            {
                // Sub objects give back their flat field object as the last yielded value, which
                // getJSONObjectField reads through Current.
                itemToReturn = jtd;
            }

            // Finally return the resulting field value
            yield return itemToReturn;
        }

        /// <summary>
        /// Method for parsing a JSON object into the class fields
        /// </summary>
        /// <param name="jtd"></param>
        public void parse(JSONObject jtd)
        {
            // Retrieve public fields. Ignore statics (not handled)
            FieldInfo[] fields = GetType().GetFields();

            foreach (FieldInfo field in fields)
            {
                // Fields missing from the JSON are left untouched, keeping their initializer
                // values; matching is by exact, case-sensitive field name.
                if (field.IsStatic == false && jtd.HasField(field.Name))
                {
                    try
                    {
                        // The branch is chosen by the JSON value's type, not the field's type, so
                        // a number written as a string for an int field goes to the STRING case
                        // and fails on SetValue.
                        switch (jtd[field.Name].type)
                        {
                            // Handles standard strings, possibly enums
                            case JSONObject.Type.STRING:
                                {
                                    if (field.FieldType.IsEnum)
                                    {
                                        try
                                        {
                                            field.SetValue(this, Enum.Parse(field.FieldType, jtd[field.Name].stringValue, true));
                                        }
                                        catch (Exception e)
                                        {
                                            Debug.LogError("Unable to parse GameData. Exception: " + e);
                                        }
                                    }
                                    else
                                    {
                                        if (field.FieldType == typeof(Sprite))
                                        {
                                            field.SetValue(this, Resources.Load<Sprite>(jtd[field.Name].stringValue));
                                        }
                                        else if (field.FieldType == typeof(Material))
                                        {
                                            field.SetValue(this, Resources.Load<Material>(jtd[field.Name].stringValue));
                                        }
                                        else
                                        {
                                            if (field.FieldType == typeof(Color))
                                            {
                                                if ((jtd[field.Name].stringValue.Trim()).IndexOf("#") == 0)
                                                {
                                                    Color newColor;
                                                    // The return value is ignored, so a malformed hex
                                                    // string such as "#zz" writes the default Color (all
                                                    // zero) into the field.
                                                    ColorUtility.TryParseHtmlString(jtd[field.Name].stringValue.Trim(), out newColor);
                                                    field.SetValue(this, newColor);
                                                }
                                                else
                                                {
                                                    string[] split = jtd[field.Name].stringValue.Split(',');
                                                    // Non-hex colour strings must be exactly four
                                                    // comma-separated floats "r,g,b,a", e.g.
                                                    // "1,0.5,0,1"; fewer parts throw and are caught by
                                                    // the outer field handler, leaving the field
                                                    // unchanged.
                                                    field.SetValue(this, new Color(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2]), float.Parse(split[3])));
                                                }
                                                // This break leaves the switch early, so for Color
                                                // fields the shared break below is never reached;
                                                // every other string type falls through to it.
                                                break;
                                            }
                                            else if (field.FieldType == typeof(Vector3))
                                            {
                                                string[] split = jtd[field.Name].stringValue.Split(',');
                                                field.SetValue(this, new Vector3(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2])));
                                            }
                                            else if (field.FieldType == typeof(Quaternion))
                                            {
                                                string[] split = jtd[field.Name].stringValue.Split(',');
                                                field.SetValue(this, Quaternion.Euler(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2])));
                                            }
                                            else
                                            {
                                                field.SetValue(this, GameData.convertStringFromJson(jtd[field.Name].stringValue));
                                            }
                                        }
                                    }
                                    break;
                                }

                            // Handle Numerics. Likely to be floats or ints (or longs?)
                            case JSONObject.Type.NUMBER:
                                // Check the class type, but need to cast if floats
                                if (field.GetValue(this).GetType() == typeof(int))
                                {
                                    field.SetValue(this, jtd[field.Name].intValue);
                                }
                                else if (jtd[field.Name].isInteger)
                                {
                                    field.SetValue(this, jtd[field.Name].intValue);
                                }
                                else
                                {
                                    field.SetValue(this, jtd[field.Name].floatValue);
                                }

                                break;

                            case JSONObject.Type.BOOL:
                                field.SetValue(this, jtd[field.Name].boolValue);
                                break;

                            case JSONObject.Type.OBJECT:
                                {
                                    // We are assuming this is another GameData object
                                    object fObject = field.GetValue(this);

                                    if (fObject == null)
                                    {
                                        // Lazily creating the sub object needs a public
                                        // parameterless constructor on the field type; without one
                                        // GetConstructor returns null and the Invoke throws.
                                        fObject = field.FieldType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
                                        // Need to set it as this object doesn't yet exist
                                        field.SetValue(this, fObject);
                                    }

                                    MethodInfo subParseMethod = fObject.GetType().GetMethod("parse");

                                    // The sub object's parse also runs its own PostLoadProcess, so
                                    // children finish before the parent's PostLoadProcess at the
                                    // end of this method.
                                    subParseMethod.Invoke((GameData)fObject, new object[] { jtd[field.Name] });
                                    break;
                                }

                            case JSONObject.Type.ARRAY:
                                // Need to determine if the array is a list of our child class, e.g. list<dfgameobject>
                                // We are assuming that inside this parsing method we WILL ONLY PARSE LISTS  because you can only pass one item at a time to 
                                // The parse method

                                System.Type fieldType = field.FieldType.GetGenericArguments().Single();

                                // Ignore empty lists
                                if (jtd[field.Name].list != null)
                                {
                                    var fList = ((IList)field.GetValue(this));

                                    // Empty list so we can populate. Don't want to add duplicates when mod reloading
                                    fList.Clear();

                                    MethodInfo subParseMethod = fieldType.GetMethod("parse");

                                    for (int i = 0; i < jtd[field.Name].list.Count; i++)
                                    {
                                        if (fieldType.FullName == "System.String")
                                        {
                                            string cleanString = GameData.convertStringFromJson(jtd[field.Name].list[i].stringValue);
                                            fList.Add(cleanString);
                                        }
                                        else if (fieldType.FullName == "System.Int32")
                                        {
                                            // Convert to regular float first, then int
                                            int f = Mathf.RoundToInt(jtd[field.Name].list[i].intValue);
                                            fList.Add(f);
                                        }
                                        else
                                        {
                                            if (fieldType.IsEnum)
                                            {
                                                try
                                                {
                                                    fList.Add((object)Enum.Parse(fieldType, jtd[field.Name].list[i].stringValue, true));
                                                }
                                                catch (Exception e)
                                                {
                                                    Debug.LogError("Unable to parse GameData. Exception: " + e);
                                                }
                                            }
                                            else
                                            {
                                                // Non-string, non-int, non-enum list elements are
                                                // assumed to be GameData subclasses with a
                                                // parameterless constructor; the cast on the next
                                                // line throws otherwise and aborts the remaining
                                                // list items.
                                                object f = Activator.CreateInstance(fieldType);

                                                subParseMethod.Invoke((GameData)f, new object[] { jtd[field.Name].list[i] });
                                                fList.Add(f);
                                            }
                                        }
                                    }
                                }
                                break;


                            // A null JSON value leaves the field at its current default rather
                            // than setting it to null.
                            case JSONObject.Type.NULL:
                                // DON'T DO ANYTHING. NULL JSON FIELDS ARE VALID AND ARE USED TO CREATE EMPTY FIELDS IN ORDER
                                // TO MAINTAIN FUTURE COMPATIBILITY WITH ADDONS.
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Could not process field '" + field.Name + "' from GameData. Exception: " + e);
                    }
                }
            }

            // Runs even if some fields failed to parse, since per-field exceptions are caught and
            // logged above.
            this.PostLoadProcess();
            return;
        }

        public static string prepareStringForJson(string s)
        {
            return s;
        }

        public static string convertStringFromJson(string input)
        {
            return input;
        }
        /// <summary>
        /// Fetches a JSON string that is used to retrieve translation later
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public virtual string getTranslationKey(string fieldName) // virtual so as not to break GameData Providers from earlier builds
        {
            // The base class gives no key, so callers must handle null.
            return null;
        }

    }





    /// <summary>
    /// GameDataGlobal is a GameData class that specifically works in the global context, i.e. the prefabName field is grounds to be 
    /// included in the global list of objects. Many game objects use this context, e.g. technology unlocks as these need to be easily referenceable
    /// from a queried prefab. The global list by default excludes many large GameData class types as this improves performance significantly.
    /// </summary>
    public class GameDataGlobal : GameData
    {
        public string prefabName = "";

        private Dictionary<string, string> keyNameCache = new Dictionary<string, string>();

        /// <summary>
        /// finds a tech item from the prefab name, which is added when the object is created at load.
        /// </summary>
        /// <param name="prefabName"></param>
        /// <returns></returns>
        public static GameDataGlobal findTech(string prefabName)
        {
            GameDataGlobal foundItem = null;

            try
            {
                // A missing key throws KeyNotFoundException, which is logged, and null is
                // returned. An entry that is not a GameDataGlobal throws InvalidCastException,
                // which is handled the same way.
                foundItem = (GameDataGlobal)GameData.globalTechList[prefabName];
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to find GameData for " + prefabName + ". Exception: " + e);
            }

            return foundItem;
        }

        /// <summary>
        /// Finds a generic item by querying the generic object list. Needs a classtype and a prefabname
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="prefabName"></param>
        /// <returns></returns>
        public static T find<T>(string prefabName) where T : GameDataGlobal
        {
            // T must declare a public static field named "list" of type Dictionary<string, T>;
            // otherwise GetField returns null and this throws outside the try.
            Dictionary<string, T> parentList = (Dictionary<string, T>)typeof(T).GetField("list").GetValue(null);
            T foundItem = null;
            try
            {
                foundItem = parentList[prefabName];
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to find " + typeof(T) + " for " + prefabName + ". Exception: " + e);
            }
            return foundItem;
        }

        /// <summary>
        /// Overrides Gamedata hook to allow providing translatable keys.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public override string getTranslationKey(string fieldName)
        {

            if (!keyNameCache.ContainsKey(fieldName))
            {
                // Keys take the form "ClassName:prefabName/fieldName", e.g.
                // "Weapon:laser_01/displayName". They are cached per field, so a prefabName
                // changed afterwards is not reflected in keys already built.
                keyNameCache.Add(fieldName, this.GetType().Name + ":" + this.prefabName + "/" + fieldName);
            }
            return keyNameCache[fieldName];
        }
    }
}

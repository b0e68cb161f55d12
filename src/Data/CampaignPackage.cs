/*
 * Represents one campaign folder on disk and the data read from it: main.campaign, stars.starmap,
 * factions.json, tech trees, a missions folder and an optional asset bundle. The constructor
 * either lays out and writes a fresh folder, or reads an existing one through load, which parses
 * each file and binds every parsed object back to this package. On the static side, two
 * registries, stock and custom, are filled by init from the stock campaign path, a custom folder
 * and installed subscribed mod.io mods; lookups check stock first. Assets come through a
 * per-package bundle with a name cache that is cleared whenever the bundle is replaced or
 * unloaded.
 */
using Defective.JSON;
using JALNERO.Core;
using JALNERO.Core.Starmap;
using JALNERO.Core.GameState;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Path = System.IO.Path;
using UnityEngine;
using JALNERO.Sys;

namespace JALNERO.Data {
    public class CampaignPackage {
        #region

        public CampaignData campaignData;
        public StarmapData starmapData;
        public FactionData factionData;

        public AssetBundle assetBundle;

        public string path = "";


        public List<TechTreeData> techTreeData = new List<TechTreeData>();

        /// <summary>
        /// Cache of assets already loaded from assetBundle, keyed by asset name; it is cleared by
        /// both loadAssets and unloadAssets.
        /// </summary>
        private Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
        #endregion


        //to keep things simple, let's make direct file paths of each file in the package, no dynamically generated needed
        public string assetPath = "";

        public string missionPath = "";

        public string starmapPath = "";

        public string campaignDataPath = "";

        public string techTreePath = "";
        public string techTreeLegacyDataPath = "";

        public string factionDataPath = "";

        /// <summary>
        /// With createNew the folder is laid out and written to disk, otherwise it is read from it.
        /// Paths are joined with '/', which every platform accepts.
        /// </summary>
        public CampaignPackage(string folderFilename, bool createNew = false) {

            this.path = folderFilename;

            // Fixed layout: each file and subfolder sits directly under the package folder.
            assetPath = folderFilename + "/assetFile.dfca";

            missionPath = folderFilename + "/missions";

            starmapPath = folderFilename + "/stars.starmap";

            campaignDataPath = folderFilename + "/main.campaign";

            // Tech trees come from two places, a single legacy techTree.json and any files in the
            // techTrees folder; refreshTechTrees reads both.
            techTreeLegacyDataPath = folderFilename + "/techTree.json";
            techTreePath = folderFilename + "/techTrees";

            factionDataPath = folderFilename + "/factions.json";

            // A new package gets its folders, a default campaign, default factions and a starmap
            // written at once, so reopening the folder with createNew false finds each of those
            // files.
            if(createNew) {
                Directory.CreateDirectory(path);
                Directory.CreateDirectory(missionPath);
                Directory.CreateDirectory(techTreePath);
                campaignData = new CampaignData();
              
                // Runs before the starmap is built, so factionData is already set when the State
                // is constructed from this package.
                createFactionDataFile();
                File.WriteAllText(campaignDataPath, campaignData.getJSONObject().ToString());
                // The starmap file is the serialized data of a new StarMap built on a State for
                // this package.
                File.WriteAllText(starmapPath, new StarMap(new State(this)).getData().getJSONObject().ToString());
            }else {
                // Reading leaves a field null for any file that is missing or fails to parse;
                // validate reports those cases.
                load(folderFilename);
            }
           
        }

        public void loadAssets() {

            // Unload(true) also destroys objects loaded from the old bundle, which is why the
            // asset cache is emptied right after.
            if(assetBundle != null) {
                assetBundle.Unload(true);
                Debug.Log("Unload existing assets...");
            }
            loadedAssets.Clear();
            assetBundle = null;
            // With no asset file, assetBundle stays null and loadAsset returns null for every
            // name.
            if(File.Exists(assetPath)) {
                assetBundle = AssetBundle.LoadFromFile(assetPath);

                Debug.Log("Asset file found + loaded...");
            }else {
                Debug.Log("No asset file found.");

            }
   
        }

        public void unloadAssets() {
            if(assetBundle != null) {
                assetBundle.Unload(true);
            }
            Debug.Log("Unloading...");
            // Clearing the cache stops destroyed objects from being handed out again.
            loadedAssets.Clear();
        }

        public T loadAsset<T>(string assetName) where T : Object {

            // Returns null when there is no bundle or the name is empty. A cached asset is
            // returned without touching the bundle; if a name was first loaded as one type and is
            // later requested as an incompatible T, the cast throws InvalidCastException.
            if(assetBundle != null && assetName != "") {
                if(loadedAssets.ContainsKey(assetName)) {
                    return (T)(loadedAssets[assetName]);
                }

                T loadedAsset = assetBundle.LoadAsset<T>(assetName) as T;
                // Misses are not cached, so a name absent from the bundle is looked up again on
                // each call.
                if(loadedAsset != null) {
                    loadedAssets.Add(assetName, loadedAsset);
                }
                return loadedAsset;
            }

            return null;
        }

        public void createTechTreeFile() {

        }

        /// <summary>
        /// Builds three factions. Id 0 is a human-controlled player faction and id 1 is the AI
        /// default enemy; each lists the other as its enemy and carries preferred ship prefabs. Id
        /// 2 is a world faction that is not counted for control and has no enemies set. The result
        /// replaces factionData and is written to factions.json.
        /// </summary>
        public void createFactionDataFile() {

            factionData = new FactionData();

            factionData.factions.Add(new Faction() {

                factionId = 0,
                name = "UEN Navy",
                active = true,
                enemies = new List<FactionReference>() {
                new FactionReference(){ factionId = 1}
            },
                isAi = false,
                line1 = new Color(0.8f, 0.8f, 0.8f,1f),
                line2 = new Color(0f, 0f, 0f, 1f),
                areas = new Color(0.325f, 0.482f, 0.804f, 1f),
                mapColor = new Color(0.325f, 0.482f, 0.804f, 1f),
                uniqueType = FactionUniqueType.Player,
                priority = 0,
                countForControl = true,
                preferredShipsAndStations = new List<ShipDataReference>() {

                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/odysseyCarrier"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/Knight"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/utility"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/refinery"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/heavyCruiser"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/lanceCruiser"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/lightCruiser"
                    },
                    new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/recon-frigate"
                    },


                }

            });

            factionData.factions.Add(new Faction() {

                factionId = 1,
                name = "D-SEC",
                active = true,
                enemies = new List<FactionReference>() {
                new FactionReference(){ factionId = 0}
            },
                isAi = true,
                line1 = new Color(0.8f, 0.8f, 0.8f, 1f),
                line2 = new Color(0f, 0f, 0f, 1f),
                areas = new Color(0.659f, 0.2f, 0.2f, 1f),
                mapColor = new Color(0.659f, 0.2f, 0.2f, 1f),
                uniqueType = FactionUniqueType.DefaultEnemy,
                priority = 1,
                countForControl = true,
                preferredShipsAndStations = new List<ShipDataReference>() {

                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/bgHeavyCruiser"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/commandShip"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/bggunship"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/bgbomber"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/utility"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/bigStation"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/bgFlagship"
                    },
                        new ShipDataReference() {
                        shipDataPrefabName = "Prefabs/Units/Ships/bgDestroyer"
                    }

                }
            });

            factionData.factions.Add(new Faction() {

                factionId = 2,
                name = "World",
                active = true,
                isAi = false,
                line1 = new Color(0.8f, 0.8f, 0.8f, 1f),
                line2 = new Color(0f, 0f, 0f, 1f),
                areas = new Color(0.4f, 0.4f, 0.4f, 1f),
                mapColor = new Color(0.4f, 0.4f, 0.4f, 1f),
                uniqueType = FactionUniqueType.WorldFaction,
                priority = 2,
                countForControl = false

            });

            File.WriteAllText(factionDataPath, factionData.getJSONObject().ToString());
        }

        /// <summary>
        /// Registries keyed by campaignId; init rebuilds both from scratch.
        /// </summary>
        public static Dictionary<string, CampaignPackage> stockCampaigns = new Dictionary<string, CampaignPackage>();
        public static Dictionary<string, CampaignPackage> customCampaigns = new Dictionary<string, CampaignPackage>();
        /// <summary>
        /// A single kill-all mission instance shared by all packages, loaded on first request.
        /// </summary>
        private static MissionData killAllMission = null;

        /// <summary>
        /// Stock campaigns win when an id is in both registries; an unknown id logs an error and
        /// returns null.
        /// </summary>
        public static CampaignPackage getCampaign(string campaignId) {
            if(stockCampaigns.ContainsKey(campaignId)) {
                return stockCampaigns[campaignId];
            }else if(customCampaigns.ContainsKey(campaignId)){
                return customCampaigns[campaignId];
            }

            Debug.LogError("Unable to find campaign: " + campaignId);

            return null;
        }

        public static List<CampaignPackage> getList() {
            // Starts from a copy of the stock registry and adds only custom ids that are not
            // already present, so a custom campaign never hides a stock one with the same id.
            Dictionary<string, CampaignPackage> dictionary = new Dictionary<string, CampaignPackage>(stockCampaigns);

            foreach(var item in customCampaigns) {
                if(!dictionary.ContainsKey(item.Key)) {
                    dictionary.Add(item.Key, item.Value);
                }
            }

            return dictionary.Values.ToList();
        }

        public MissionData findMission(string pathName) {
            // Any name containing killallmain.mission gets the shared kill-all mission, bound to
            // this package, instead of a lookup.
            if (pathName.Contains("killallmain.mission"))
            {
                return getKillAllMission(this);
            }
            // missionData is keyed by each mission's refName, as filled by refreshMissions.
            if ((missionData.ContainsKey(pathName)))
            {
                Debug.Log("Mission count:" + missionData.Count.ToString());
                Debug.Log("Campaign package:" + campaignData.campaignId);
                return missionData[pathName];
            }
            return null;
        }

        /// <summary>
        /// Both registries are emptied before loading, so calling init again fully rebuilds them.
        /// In demo mode, only stock folders on the allowed demo list are loaded, and custom
        /// campaigns are skipped entirely.
        /// </summary>
        public static async void init() {
            stockCampaigns.Clear();
            customCampaigns.Clear();
            Paths paths = new Paths();
            Dictionary<string, string> campaignPathList = paths.getCampaignPaths(true);

            List<string> campaignFoldersList = null;

            if (!Service<JALNERO.Sys.SystemService>.GetInstance().runAsDemo())
            {
                campaignFoldersList = findCampaignFolders(campaignPathList["Stock campaigns"]);
            }
            else {
                campaignFoldersList = findDemoCampaignFolders(campaignPathList["Stock campaigns"]);
            }
           
            loadCampaignList(campaignFoldersList, stockCampaigns);

            if(!Service<JALNERO.Sys.SystemService>.GetInstance().runAsDemo()){
                List<string> campaignFoldersListCustoms = new List<string>();

                // A missing custom folder is skipped rather than scanned.
                if (Directory.Exists(campaignPathList["Custom campaigns"])) {
                    campaignFoldersListCustoms.AddRange(findCampaignFolders(campaignPathList["Custom campaigns"]));
                }

                // mod.io is initialized once. The authentication check only logs its result and
                // does not gate the subscribed-mod scan below.
                if (!ModIO.ModIOUnity.IsInitialized()) {
                    ModIO.ModIOUnity.InitializeForUser("DustFleetUser");
                    ModIO.ModIOUnity.IsAuthenticated((ModIO.Result result) => {
                        if (result.Succeeded()) {
                            Debug.LogWarning("Authenticated");
                        } else {
                            Debug.LogWarning("Not Authenticated: " + result.message);
                        }
                    });
                }

                ModIO.Result subscribedResult;
                // Only mods whose status is Installed have their directory scanned; any other
                // status, or a failed query, adds nothing.
                ModIO.SubscribedMod[] subscribedMods = ModIO.ModIOUnity.GetSubscribedMods(out subscribedResult);

                if (subscribedResult.Succeeded()) {
                    foreach (ModIO.SubscribedMod subscribedMod in subscribedMods) {
                        if (subscribedMod.status == ModIO.SubscribedModStatus.Installed) {
                            campaignFoldersListCustoms.AddRange(findCampaignFolders(subscribedMod.directory));
                        }
                    }
                }

                // Custom folders load into a separate registry, so a custom campaign id never
                // replaces a stock package.
                if (campaignFoldersListCustoms.Count > 0) {
                    loadCampaignList(campaignFoldersListCustoms, customCampaigns);
                }
            }
      
        }

        /// <summary>
        /// Every folder is loaded fully through the constructor. A later folder with the same
        /// campaignId replaces an earlier one, so folder order decides which one wins. A package
        /// whose main.campaign failed to parse has null campaignData and is skipped.
        /// </summary>
        static void loadCampaignList(List<string> folders, Dictionary<string, CampaignPackage> destinationList) {



                int fc = folders.Count;
                for (int i = 0; i < fc; i++)
                {

                    CampaignPackage cpack = new CampaignPackage(folders[i]);

                    if (cpack.campaignData == null)
                    {
                        continue;
                    }

                    if (destinationList.ContainsKey(cpack.campaignData.campaignId))
                    {
                        destinationList[cpack.campaignData.campaignId] = cpack;
                    }
                    else {
                        destinationList.Add(cpack.campaignData.campaignId, cpack);
                    }
                }
        }

        /// <summary>
        /// Finds every main.campaign below path, at any depth, and returns the folders that hold
        /// them. Folders whose own name matches an allowed production folder come first, in the
        /// order of that allowed list; all other folders follow in file-search order. Because
        /// loadCampaignList lets later duplicates win, a later folder with the same campaignId
        /// overrides an allowed one.
        /// </summary>
        public static List<string> findCampaignFolders(string path) {
            
            DirectoryInfo dr = new DirectoryInfo(path);

            FileInfo[] files = dr.GetFiles("main." + CampaignData.extension, System.IO.SearchOption.AllDirectories);

            List<string> campaignFolderList = new List<string>();

            for(int i = 0; i < Service<JALNERO.Sys.SystemService>.GetInstance().allowedProductionCampaignFolders.Length; i++)
            {
                for (int j = 0; j < files.Length; j++) {
                    // Matches only the folder's last path segment; for example, .../stock/skirmish
                    // matches an allowed entry 'skirmish'. TrimEnd handles a trailing separator.
                    if (Path.GetFileName(files[j].DirectoryName.TrimEnd(Path.DirectorySeparatorChar)) == Service<JALNERO.Sys.SystemService>.GetInstance().allowedProductionCampaignFolders[i])
                    {
                        campaignFolderList.Add(files[j].DirectoryName);
                    }
                }
                  
            }

            for (int j = 0; j < files.Length; j++)
            {
                // Contains keeps a folder already added by the allowed pass from appearing twice.
                if (!campaignFolderList.Contains(files[j].DirectoryName)) {
                    campaignFolderList.Add(files[j].DirectoryName);
                }
            }


            return campaignFolderList;
        }



        /// <summary>
        /// Same search, but keeps only folders named in the allowed demo list, so any other
        /// campaign folder is left out of a demo.
        /// </summary>
        public static List<string> findDemoCampaignFolders(string path)
        {
            DirectoryInfo dr = new DirectoryInfo(path);
            FileInfo[] files = dr.GetFiles("main." + CampaignData.extension, System.IO.SearchOption.AllDirectories);
            List<string> campaignFolderList = new List<string>();

            for (int i = 0; i < Service<JALNERO.Sys.SystemService>.GetInstance().allowedDemoCampaignFolders.Length; i++)
            {
                for (int j = 0; j < files.Length; j++)
                {
                    if (Path.GetFileName(files[j].DirectoryName.TrimEnd(Path.DirectorySeparatorChar)) == Service<JALNERO.Sys.SystemService>.GetInstance().allowedDemoCampaignFolders[i])
                    {
                        campaignFolderList.Add(files[j].DirectoryName);
                    }
                }

            }
            return campaignFolderList;
        }
        /// <summary>
        /// Reads the package files in a fixed order: campaign, tech trees, factions, starmap, then
        /// missions. Each parsed object gets setCampaignPackage(this) before it is stored.
        /// </summary>
        private void load(string folderFilename) {
            if(File.Exists(folderFilename + "/main.campaign")) {

                List<Defective.JSON.JSONObject> retrievedList = GameData.load<CampaignData>(folderFilename + "/main.campaign");

                // main.campaign must hold exactly one item. Zero or several items log an error and
                // leave campaignData unset, which makes loadCampaignList skip the package.
                if(retrievedList.Count == 0) {
                    Debug.LogError("No data found in main.campaign");
                }else if(retrievedList.Count > 1) {
                    Debug.LogError("Multiple items were found in main.campaign");
                }else {

                    CampaignData newItem = new CampaignData();
                    newItem.parse(retrievedList[0]);
                    newItem.setCampaignPackage(this);
                    campaignData = newItem;
                }
                   
            }

            refreshTechTrees();

            if (File.Exists(folderFilename + "/factions.json"))
            {

                List<Defective.JSON.JSONObject> retrievedList = GameData.load<FactionData>(folderFilename + "/factions.json");

                // Unlike the other files, a factions.json with several items is accepted, and only
                // the first item is used.
                if (retrievedList.Count == 0)
                {
                    Debug.LogError("No data found in factions.json");
                }
                else {

                    FactionData newItem = new FactionData();
                    newItem.parse(retrievedList[0]);
                    newItem.setCampaignPackage(this);
                    factionData = newItem;
                }

                // Skipped when no faction data was parsed. If it is set it refers to the object
                // from createFactionDataFile or an earlier load.
                if (factionData != null)
                {
                    factionData.prepare();
                }
            }

                if(File.Exists(folderFilename + "/stars.starmap")) {

                List<Defective.JSON.JSONObject> retrievedList = GameData.load<StarmapData>(folderFilename + "/stars.starmap");

                // Same one-item rule as main.campaign; on failure starmapData stays as it was and
                // validate reports a null value.
                if (retrievedList.Count == 0)
                {
                    Debug.LogError("No data found in stars.starmap");
                }
                else if (retrievedList.Count > 1)
                {
                    Debug.LogError("Multiple items were found in stars.starmap");
                }
                else
                {

                    StarmapData newItem = new StarmapData();
                    newItem.parse(retrievedList[0]);
                    newItem.setCampaignPackage(this);
                    starmapData = newItem;
                }
            }

            

            // Missions load last, after the campaign, factions and starmap are in place.
            refreshMissions();

        }

        /// <summary>
        /// Keyed by mission refName.
        /// </summary>
        public Dictionary<string, MissionData> missionData = new Dictionary<string, MissionData>();

        /// <summary>
        /// A duplicate refName across mission files keeps the mission read last.
        /// </summary>
        public void refreshMissions() {
            // Cleared first, so a missing missions folder leaves the package with no missions.
            missionData.Clear();
            if (Directory.Exists(missionPath)) {
                // loadAll collects the files in missionPath that have MissionData.extension.
                List<MissionData> retrievedList = GameData.loadAll<MissionData>(missionPath, MissionData.extension);

                for(int i = 0; i < retrievedList.Count; i++) {
                    retrievedList[i].setCampaignPackage(this);
                    missionData[retrievedList[i].refName] = retrievedList[i];
                }
            }
        }

        public void refreshTechTrees() {
            // Rebuilt from scratch on each call.
            techTreeData.Clear();

            // Only the first item of the legacy file is used, and an empty file adds nothing.
            if(File.Exists(techTreeLegacyDataPath)) {
                List<Defective.JSON.JSONObject> retrievedList = GameData.load<TechTreeData>(techTreeLegacyDataPath);
                if(retrievedList.Count > 0) {
                    TechTreeData newItem = new TechTreeData();
                    newItem.parse(retrievedList[0]);
                    newItem.setCampaignPackage(this);
                    techTreeData.Add(newItem);
                }
            }


            if (Directory.Exists(techTreePath))
            {
                // Folder trees are appended after the legacy one, so the legacy tree, when
                // present, is at index 0.
                List<TechTreeData> retrievedList = GameData.loadAll<TechTreeData>(techTreePath, GameData.extension);

                for (int i = 0; i < retrievedList.Count; i++)
                {
                    retrievedList[i].setCampaignPackage(this);
                    techTreeData.Add(retrievedList[i]);
                }
            }

        }

        //campaign validation
        public List<string> validate() {
            // Collects user-facing messages instead of stopping at the first problem; an empty
            // list means every check passed. A missing folder and an empty missionData can both be
            // reported for the same package.
            List<string> errors = new List<string>();

            //first, look for the main campaign file
            if (campaignData == null) {
                errors.Add("Missing 'main.campaign': Unable to load campaign data");
            }
            if(starmapData == null) {
                errors.Add("Missing 'stars.starmap': Unable to load starmap data");
            }

            if(Directory.Exists(missionPath)) {
                // Counts .mission files on disk at any depth, separately from the parsed
                // missionData checked next.
                if(new DirectoryInfo(missionPath).GetFiles("*." + MissionData.extension, System.IO.SearchOption.AllDirectories).Length == 0) {
                    errors.Add("Missing *.mission files in 'missions' folder: Unable to load any mission data");
                }
            }else {
                errors.Add("Missing 'missions' folder: Unable to load any mission data");
            }

            if(missionData.Count == 0) {
                errors.Add("There are no missions in this campaign. Please create at least one mission.");
            }

            if(starmapData != null && starmapData.starSystems.Count == 0) {
                errors.Add("The starmap is empty. Please add at least one location to the starmap.");
            }

            // The null checks keep these lines from throwing when main.campaign failed to load,
            // which is already reported above.
            if(campaignData != null && campaignData.displayName == "") {
                errors.Add("Please enter a name for this mission in the campaign editor.");
            }
            if(campaignData != null && campaignData.campaignId == "") {
                errors.Add("Please enter an internal name for this mission in the campaign editor.");
            }

            return errors;
        }

        /// <summary>
        /// Loaded from the stock campaign root on first use and cached statically. Each call
        /// rebinds the shared instance to forCampaign, so every holder of it sees the most recently
        /// requested package.
        /// </summary>
        public static MissionData getKillAllMission(CampaignPackage forCampaign) {
            if(killAllMission == null) {
                Paths paths = new Paths();
                List<Defective.JSON.JSONObject> retrievedList = GameData.load<MissionData>(paths.getCampaignPaths(true)["Stock campaigns"] + "/killallmain.mission");

                if (retrievedList.Count == 0)
                {
                    Debug.LogError("No data found in killallmain.mission");
                }
                else if (retrievedList.Count > 1)
                {
                    Debug.LogError("Multiple items were found in killallmain.mission");
                }
                else
                {

                    MissionData newItem = new MissionData();
                    newItem.parse(retrievedList[0]);
                    killAllMission = newItem;
                }

     
            }

            killAllMission.setCampaignPackage(forCampaign);

            return killAllMission;
        }

        /// <summary>
        /// If no bundle is loaded, one is opened just for this lookup and released with
        /// Unload(false), which keeps the returned sprite alive. A bundle that was already loaded
        /// is left as it is.
        /// </summary>
        public Sprite getCampaignImage() {
            Sprite returnedSprite = null;
            bool previouslyLoaded = false;

            if(assetBundle != null) {
                previouslyLoaded = true;
            }

            if (!previouslyLoaded && File.Exists(assetPath)) {
                assetBundle = AssetBundle.LoadFromFile(assetPath);
            }

            if (assetBundle != null) {
                Sprite newSprite = assetBundle.LoadAsset<Sprite>("art/menuImage.png");

                if(newSprite != null) {
                    returnedSprite = newSprite;
                    Debug.Log("Was not null");
                }else {
                    Debug.Log("Was null");
                }
            }

            if (!previouslyLoaded && assetBundle != null) {
                assetBundle.Unload(false);
            }

            return returnedSprite;
        }

        /// <summary>
        /// Same temporary-load pattern as getCampaignImage, for art/starmap.png.
        /// </summary>
        public Sprite getStarmapImage() {
            Sprite returnedSprite = null;
            bool previouslyLoaded = false;

            if (assetBundle != null)
            {
                previouslyLoaded = true;
            }

            if (!previouslyLoaded && File.Exists(assetPath))
            {
                assetBundle = AssetBundle.LoadFromFile(assetPath);
            }

            if (assetBundle != null)
            {
                Sprite newSprite = assetBundle.LoadAsset<Sprite>("art/starmap.png");

                if (newSprite != null)
                {
                    returnedSprite = newSprite;
                }
            }

            if (!previouslyLoaded && assetBundle != null) {
                assetBundle.Unload(false);
            }

            return returnedSprite;
        }

        /// <summary>
        /// Maps each listed game type to a fixed stock campaign id; Skirmish and UnitTestHub share
        /// the skirmish package. A type not listed returns null, and a listed id missing from
        /// stockCampaigns throws KeyNotFoundException.
        /// </summary>
        public static CampaignPackage getCampaignFromGameType(GameType gameType)
        {
            CampaignPackage cPackage = null;

            switch (gameType)
            {
                case GameType.Campaign:
                {
                        Debug.Log("Using default campaign");
                        cPackage = CampaignPackage.stockCampaigns["campaign/sectorAssault"];
                        break;
                }
                case GameType.Skirmish:
                {
                    cPackage = CampaignPackage.stockCampaigns["campaign/skirmish"];
                    break;
                }
                case GameType.UnitTestHub: {
                        cPackage = CampaignPackage.stockCampaigns["campaign/skirmish"];
                        break;
                    }
                case GameType.ScenarioTest:
                    {
                        cPackage = CampaignPackage.stockCampaigns["campaign/scenarioTest"];
                        break;
                    }

                case GameType.TitleScreen:
                    {
                        cPackage = CampaignPackage.stockCampaigns["campaign/titleScreen"];
                        break;
                    }
                case GameType.UnitTestRandomMap: {
                        cPackage = CampaignPackage.stockCampaigns["campaign/unitTest"];
                        break;
                    }

            }

            return cPackage;
        }
    }
}

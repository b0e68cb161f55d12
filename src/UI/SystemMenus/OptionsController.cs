/*
 * Builds and drives the options menu: key rebinding rows, graphics dropdowns, language choice and
 * volume sliders, all read from and written to the OptionsService. OnEnable copies the saved
 * systemOptions into tempOptions, and every change handler then edits only that copy. applyOptions
 * later makes the copy live, saves it and activates it. A binding row's click opens the
 * BindingController, which records a key chord and passes it back through setBinding, which then
 * refreshes that row. Volume handlers push tempOptions to the audio mixer at once as a preview,
 * and cancel restores the mixer from systemOptions.
 */
using JALNERO.Core;
using JALNERO.Core.GBInput;
using JALNERO.Database.Localization;
using JALNERO.Sys;
using JALNERO.UI.Widgets.Dropdown;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Localization;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace JALNERO.UI.SystemMenus {

    /// <summary>
    /// Capture window for one binding slot: each frame it gathers held keys until one of them is
    /// released, then reports the chord to the OptionsController and hides itself.
    /// </summary>
    public class BindingController : MonoBehaviour {

        /// <summary>
        /// Keys in the order they were first seen held; the last one becomes the main key and the
        /// earlier ones become modifiers.
        /// </summary>
        private List<KeyCode> keysPressed = new List<KeyCode>();

        public string bindingFor;

        public int bindingSlot;

        public OptionsController optionsController;

        public Text bindingName;

        public Text keyFeedback;

        private string keyFeedbackText = "";

        /// <summary>
        /// Set once any collected key goes up, which ends the capture on that frame.
        /// </summary>
        private bool keyWasReleased = false;

        /// <summary>
        /// Must run before each capture, because it clears the keys and the released flag left from
        /// the previous capture and shows the window.
        /// </summary>
        public void init(string bindingFor, int bindingSlot) {
            this.bindingFor = bindingFor;
            this.bindingSlot = bindingSlot;
            this.bindingName.text = bindingFor.ToString();
            this.gameObject.SetActive(true);
            this.keyFeedback.text = "";
            this.keyFeedbackText = "";
            keyWasReleased = false;
            keysPressed.Clear();
        }

        /// <summary>
        /// Polls every KeyCode each frame rather than reacting to events, so keys first seen in the
        /// same frame are added in KeyCode enum order, not press order.
        /// </summary>
        private void Update() {

            // update with latest keys
            foreach (KeyCode vKey in Enum.GetValues(typeof(KeyCode)))
                {
                    // Keys in GBInput.ignoredKeys are skipped and never become part of a chord.
                    if (!GBInput.ignoredKeys.Contains(vKey) && GBInput.getKeySafe(vKey)) {

                        // Escape clears the slot by binding KeyCode.None with no modifiers.
                        if (vKey == KeyCode.Escape) {
                            // unset
                            this.optionsController.setBinding(bindingFor, bindingSlot, KeyCode.None, new List<KeyCode>());
                            this.gameObject.SetActive(false);
                        } else if (!keysPressed.Contains(vKey)) {
                            // Each key is added only once, so holding a key across frames does not
                            // repeat it.
                            keysPressed.Add(vKey);
                        }
                    }
            }


            // Rebuilt from scratch each frame, so the text always matches keysPressed, for example
            // "Ctrl + S" for two keys.
            keyFeedbackText = "";
            for (int i = 0; i < keysPressed.Count; i++) {
                keyFeedbackText += KeyNames.getName(keysPressed[i], null);
                if ( i < keysPressed.Count - 1 ) {
                    keyFeedbackText += " + ";
                }
            }

            // show the collected keypress
            this.keyFeedback.text = keyFeedbackText;

            // update flags
            foreach (KeyCode vKey in keysPressed)
            {
                // Only keys already collected can end the capture.
                if (Input.GetKeyUp(vKey))
                {
                    keyWasReleased = true;
                }
            }

            // once we've finished up, update the binding
            if (keyWasReleased == true ) {
                // Splits the chord into a main key and modifiers, for example [LeftShift,
                // LeftControl, A] gives main key A with modifiers [LeftShift, LeftControl]; a
                // single key gives that key with an empty modifier list.
                this.optionsController.setBinding(this.bindingFor, this.bindingSlot, keysPressed.Last(), keysPressed.Count > 1 ? new List<KeyCode>(keysPressed.Take(keysPressed.Count - 1)) : new List<KeyCode>());
                this.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// One row in the bindings list, showing the control's translated name and both of its bound
    /// inputs.
    /// </summary>
    public class BindingItem : MonoBehaviour {

        public OptionsController optionsController;

        public Text bindingName;
        public Text binding1;
        public Text binding2;

        public string inputType;

        /// <summary>
        /// Called on creation and again after every rebinding, so it overwrites all texts each
        /// time.
        /// </summary>
        public void init(string inputType, GBInput input, LocalizedStringTable controlTranslations) {

            // Looks up "control" plus the input type, for example "controlJump", and shows "NO
            // TRANSLATION: Jump" when the table has no entry.
            if (controlTranslations.GetTable().GetEntry("control" + inputType) != null) {
                this.bindingName.text = controlTranslations.GetTable().GetEntry("control" + inputType).LocalizedValue;
            } else {
                this.bindingName.text = "NO TRANSLATION: " + inputType;
            }
            
            // Display uses slots 0 and 1 here, while setBinding takes slots 1 and 2 for the same
            // two bindings.
            this.binding1.text = input.getInputAsString(0, controlTranslations);
            this.binding2.text = input.getInputAsString(1, controlTranslations);
            this.inputType = inputType;
        }
		
		/// <summary>
		/// bindSlot goes unchanged to setBinding, which acts only on 1 or 2, so the UI must pass
		/// one of those.
		/// </summary>
		public void bindClick( int bindSlot) {
            optionsController.showKeyBindWindow(inputType, bindSlot);
		}

    }


    /// <summary>
    /// Connects the options UI to the OptionsService, working on tempOptions until applyOptions
    /// commits it.
    /// </summary>
    public class OptionsController : MonoBehaviour {
        public SystemMenuController systemMenuController;
        public GameObject bindingCategoryTemplate;
        public GameObject bindingItemTemplate;
        public LocalizedStringTable controlsStringTable;
        public LocalizedStringTable menuStringTable;
        public BindingController bindingController;


        /// <summary>
        /// Category headers and binding rows keyed by category and input type, so that reopening
        /// the menu reuses existing UI objects instead of creating duplicates.
        /// </summary>
        private Dictionary<string, Text> bindingCategoryItems = new Dictionary<string, Text>();
        private Dictionary<string, BindingItem> bindingItems = new Dictionary<string, BindingItem>();

        private float audioBottom = -80;

        public AudioMixer audioMixer;

        public GameObject languageLockedInfo;

        public Dropdown languagesDropDown;

        public Dropdown resolutionDropDown;
        public Dropdown qualityPresetDropDown;
        public Dropdown vSyncDropDown;
        public Dropdown textureResolutionDropDown;
        public Dropdown antiAliasingDropDown;
        public Dropdown shadowModeDropDown;
        public Dropdown shadowResolutionDropDown;

        public Slider overallVolumeSlider;
        public Slider soundFXVolumeSlider;
        public Slider messageVoiceVolumeSlider;
        public Slider unitVoiceVolumeSlider;
        public Slider musicVolumeSlider;
        public Slider titleMusicVolumeSlider;
        public Slider ambientVolumeSlider;
        public Slider uiVolumeSlider;

        public GameObject customOptionsContainer;

        public GameObject gameOptionsTab;


        /// <summary>
        /// Order matters here: getBindingsByCategory refreshes tempOptions first, so every later
        /// handler edits a fresh copy, and any unapplied edits from the last opening are discarded.
        /// </summary>
        private void OnEnable() {

            // The game options tab is shown only when the SystemService allows choosing a
            // language.
            gameOptionsTab.SetActive(Service<SystemService>.GetInstance().allowLanguageChoice());

            // Templates stay hidden so that only the copies made from them show in the list.
            bindingItemTemplate.SetActive(false);
            bindingCategoryTemplate.SetActive(false);

            // input bindings
            foreach (KeyValuePair<string, List<GBInput>> keyValuePair in getBindingsByCategory()) {

                // create categories
                Text bindingCategoryUI;
                // A header is created once per category and only its text is refreshed after that.
                if (bindingCategoryItems.ContainsKey(keyValuePair.Key) == false) {
                    bindingCategoryUI = UIController.createFromTemplate<Text>(bindingCategoryTemplate, true, true);
                    bindingCategoryItems.Add(keyValuePair.Key, bindingCategoryUI);
                } else {
                    bindingCategoryUI = bindingCategoryItems[keyValuePair.Key];
                }
                if (controlsStringTable.GetTable().GetEntry("category" + keyValuePair.Key) != null) {
                    bindingCategoryUI.text = controlsStringTable.GetTable().GetEntry("category" + keyValuePair.Key).LocalizedValue;
                } else {
                    bindingCategoryUI.text = "NO TRANSLATION: " + keyValuePair.Key;
                }

                // create bindings
                for (int i = 0; i < keyValuePair.Value.Count; i++ ){

                    BindingItem bindingUI;

                    // Rows are keyed by input type, which setBinding also uses to find the row to
                    // refresh.
                    if ( bindingItems.ContainsKey(keyValuePair.Value[i].inputType) == false )
                    {
                        bindingUI = UIController.createFromTemplate<BindingItem>(bindingItemTemplate, true, true);
                        bindingItems.Add(keyValuePair.Value[i].inputType, bindingUI);
                    } else {
                        bindingUI = bindingItems[keyValuePair.Value[i].inputType];
                    }

                    // Re-init is needed even for reused rows because tempOptions now holds a new
                    // copy.
                    bindingUI.init(keyValuePair.Value[i].inputType, keyValuePair.Value[i], controlsStringTable);
                }
            }

            // options
            populateDropDowns();
            // Choices are set after the options are filled in, since the dropdown indexes refer to
            // those lists.
            setDropDownChoices();
            populateVolumeOptions(Service<OptionsService>.GetInstance().systemOptions);


            // lock the language choice outside the main menu
            if (this.systemMenuController.operatingMode != SystemMenuController.OperatingMode.HomeScreen) {
                languageLockedInfo.SetActive(true);
                languagesDropDown.interactable = false;
            } else {
                languageLockedInfo.SetActive(false);
                languagesDropDown.interactable = true;
            }
        }

        private void populateVolumeOptions(SystemOptions options) {
            overallVolumeSlider.value = options.overallVolume;
            soundFXVolumeSlider.value = options.soundFXVolume;
            messageVoiceVolumeSlider.value = options.messageVoiceVolume;
            unitVoiceVolumeSlider.value = options.unitVoiceVolume;
            musicVolumeSlider.value = options.musicVolume;
            titleMusicVolumeSlider.value = options.titleMusicVolume;
            ambientVolumeSlider.value = options.ambientVolume;
            uiVolumeSlider.value = options.uiVolume;
        }

        /// <summary>
        /// Keeps modes whose refresh rate is within 1 Hz of the current one, so at 60 Hz both 59
        /// and 61 are kept while 75 is dropped, and sorts them by width and then height, both
        /// descending. populateDropDowns, setDropDownChoices and resolutionSelected each call this
        /// again and depend on the same order for their indexes. The same size at two close rates
        /// appears twice.
        /// </summary>
        private Resolution[] getResolutions() {
            return Screen.resolutions.Where(x => Mathf.Abs((float)x.refreshRate - (float)Screen.currentResolution.refreshRate) <= 1).OrderByDescending(x => x.width).ThenByDescending(x => x.height).ToArray();
        }

        /// <summary>
        /// Groups the key bindings by their category field; as a side effect it replaces
        /// tempOptions with a new SystemOptions built from systemOptions.
        /// </summary>
        public static Dictionary<string, List<GBInput>> getBindingsByCategory() {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions = new SystemOptions(optionsService.systemOptions);

            Dictionary<string, List<GBInput>> outputCategories = new Dictionary<string, List<GBInput>>();

            // Categories are added in the order they first appear in keyBindings.
            foreach (KeyValuePair<string, GBInput> keyPair in optionsService.tempOptions.keyBindings) {
                if (outputCategories.ContainsKey(keyPair.Value.category) == false) {
                    outputCategories.Add(keyPair.Value.category, new List<GBInput>());
                }
                outputCategories[keyPair.Value.category].Add(keyPair.Value);
            }

            return outputCategories;
        }

        public void populateDropDowns() {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            resolutionDropDown.ClearOptions();

            Resolution[] resolutions = getResolutions();

            List<string> resolutionNames = new List<string>();
            for (int i = 0; i < resolutions.Length; i++) {
                resolutionNames.Add(resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString());
            }
            resolutionDropDown.AddOptions(resolutionNames);

            qualityPresetDropDown.ClearOptions();
             
            // "Custom" takes index 0 and shifts every quality preset up by one, so dropdown index
            // = preset + 1.
            List<string> qualityPresetsNames = QualitySettings.names.ToList();
            qualityPresetsNames.Insert(0,"Custom");
            qualityPresetDropDown.AddOptions(translateSettingsOptionList(qualityPresetsNames.ToArray(), "graphicsQuality").ToList());

            vSyncDropDown.ClearOptions();
            vSyncDropDown.AddOptions(translateSettingsOptionList(optionsService.systemOptions.getVSyncOptions()).ToList());

            textureResolutionDropDown.ClearOptions();
            textureResolutionDropDown.AddOptions(translateSettingsOptionList(optionsService.systemOptions.getTextureResolutionOptions()).ToList());

            antiAliasingDropDown.ClearOptions();
            antiAliasingDropDown.AddOptions(translateSettingsOptionList(optionsService.systemOptions.getAntiAliasingNames().Values.ToArray()).ToList());

            shadowModeDropDown.ClearOptions();
            shadowModeDropDown.AddOptions(translateSettingsOptionList(optionsService.systemOptions.getShadowModes()).ToList());

            shadowResolutionDropDown.ClearOptions();
            // Shadow resolution labels are the ShadowResolution enum names, so the dropdown index
            // equals the enum's position among its names.
            shadowResolutionDropDown.AddOptions(translateSettingsOptionList(System.Enum.GetNames(typeof(ShadowResolution)), "graphicsQuality").ToList());

            languagesDropDown.ClearOptions();
            languagesDropDown.AddOptions(optionsService.systemOptions.getLocaleNames(true));
        }

        /// <summary>
        /// Returns a list of the same length and order, so dropdown indexes still match the
        /// untranslated options. Each option is looked up as prefix + option, for example
        /// "graphicsQualityCustom", and falls back to the raw option when no entry exists.
        /// </summary>
        public string[] translateSettingsOptionList(string[] untranslatedOptions, string prefix = "")
        {
            string[] outputList = new string[untranslatedOptions.Length];
            for (int i=0; i < untranslatedOptions.Length; i++ ) {
                if (menuStringTable.GetTable().GetEntry(prefix + untranslatedOptions[i]) != null) {
                    outputList[i] = menuStringTable.GetTable().GetEntry(prefix + untranslatedOptions[i]).LocalizedValue;
                } else {
                    outputList[i] = untranslatedOptions[i];
                }
            }
            return outputList;
        }

        /// <summary>
        /// Sets each dropdown from systemOptions, with the stored index used directly for most
        /// settings.
        /// </summary>
        public void setDropDownChoices() {
            OptionsService optionsService = Service<OptionsService>.GetInstance();

            Resolution[] resolutions = getResolutions();
            // When the saved size appears more than once the last match wins; when it is absent
            // the dropdown keeps its current value.
            for (int i=0; i < resolutions.Length; i++){
                if (resolutions[i].width == optionsService.systemOptions.screenWidth && resolutions[i].height == optionsService.systemOptions.screenHeight) {
                    resolutionDropDown.value = i;
                }
            }
            // Preset -1 (custom) maps to index 0.
            qualityPresetDropDown.value = optionsService.systemOptions.qualitySettingPreset + 1;
            textureResolutionDropDown.value = optionsService.systemOptions.masterTextureLimit;
            antiAliasingDropDown.value = optionsService.systemOptions.antiAliasing;
            shadowModeDropDown.value = optionsService.systemOptions.shadowMode;
            shadowResolutionDropDown.value = optionsService.systemOptions.shadowResolution;
            vSyncDropDown.value = optionsService.systemOptions.vSyncCount;
            try {
                // Errors from the locale lookup are logged and fall back to the first language.
                Locale outputLocale = Localize.getLocaleFromCode(optionsService.systemOptions.locale);
                if ( outputLocale != null ) {
                    // IndexOf gives -1 when the native name is not in the list; a null locale
                    // leaves the dropdown unchanged.
                    languagesDropDown.value = optionsService.systemOptions.getLocaleNames(false).IndexOf(outputLocale.Identifier.CultureInfo.NativeName);
                } 
                Debug.Log(outputLocale);
                Debug.Log(optionsService.systemOptions.locale);
            } catch ( Exception e )
            {
                Debug.Log(e.ToString());
                languagesDropDown.value = 0;
            }
            
        }

        /// <summary>
        /// Promotes tempOptions to systemOptions first, so that save and activate use the edited
        /// values.
        /// </summary>
        public void applyOptions() {
            OptionsService optionsService = Service<OptionsService>.GetInstance();

            optionsService.systemOptions = optionsService.tempOptions;
            optionsService.systemOptions.save();
            optionsService.systemOptions.activate(optionsService.getAudioMixer());
        }

        public void removeOptions() {
        }

        public void showKeyBindWindow(string inputType, int slot)
        {
            this.bindingController.init(inputType, slot);
        }

        /// <summary>
        /// Writes the new chord into the tempOptions binding for one slot and then re-inits that
        /// row from bindingItems, which throws if OnEnable never created a row for inputType.
        /// </summary>
        public void setBinding(string inputType, int slot, KeyCode keyCode, List<KeyCode> modifiers)
        {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            GBInput outputInput = optionsService.tempOptions.keyBindings[inputType];

            // Slot 1 sets the primary key and modifiers and slot 2 the secondary; any other slot
            // changes nothing but still refreshes the row.
            if ( slot == 1 ) {
                outputInput.keyCode = keyCode;
                outputInput.modifiers = modifiers;
            } else if (slot == 2) {
                outputInput.keyCode2 = keyCode;
                outputInput.modifiers2 = modifiers;
            }

            // update
            this.bindingItems[inputType].init(outputInput.inputType, outputInput, controlsStringTable);
        }


        /// <summary>
        /// Unlike the other handlers this one tolerates a missing tempOptions and just ignores the
        /// change.
        /// </summary>
        public void fullScreenChange(bool setting) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            if ( optionsService.tempOptions != null )
            {
                optionsService.tempOptions.fullScreen = setting;
            }
        }

        /// <summary>
        /// Shows the custom graphics options only when "Custom" (index 0) is picked.
        /// </summary>
        public void qualityPresetChange(int index) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();

            // Undoes the +1 shift, for example index 0 gives -1 (custom) and index 2 gives preset
            // 1.
            optionsService.tempOptions.qualitySettingPreset = index - 1;

            if ( optionsService.tempOptions.qualitySettingPreset == -1) {
                customOptionsContainer.SetActive(true);
            } else {
                customOptionsContainer.SetActive(false);
            }
        }

        /// <summary>
        /// The index refers to the list getResolutions built for the dropdown, so the filter and
        /// sort must match between the two calls.
        /// </summary>
        public void resolutionSelected(int index) {
            Resolution[] resolutions = getResolutions();
            var optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.screenWidth = resolutions[index].width;
            optionsService.tempOptions.screenHeight = resolutions[index].height;
        }

        public void textureResolutionChange(int index) {
            Service<OptionsService>.GetInstance().tempOptions.masterTextureLimit = index;
        }

        public void antiAliasingChange(int index){
			Service<OptionsService>.GetInstance().tempOptions.antiAliasing = index;
        }

        public void shadowChange(int index) {
            Service<OptionsService>.GetInstance().tempOptions.shadowMode = index;
        }

        public void shadowResolutionChange(int index) {
            Service<OptionsService>.GetInstance().tempOptions.shadowResolution = index;
        }

        public void vSyncChange(int index){
            Service<OptionsService>.GetInstance().tempOptions.vSyncCount = index;
        }

        /// <summary>
        /// Only a locale found from the chosen name changes tempOptions.locale; otherwise the old
        /// code is kept.
        /// </summary>
        public void languageSelected(int index) {

            OptionsService optionsService = Service<OptionsService>.GetInstance();
            // Indexes the same list that populateDropDowns gave the dropdown.
            Locale outputLocale = Localize.getLocaleFromNativeName(optionsService.systemOptions.getLocaleNames(true)[index]);

            if (outputLocale!= null) {
                optionsService.tempOptions.locale = outputLocale.Identifier.Code;
            }
        }

        // sounds
        public void overallVolumeChange(float value) {
            // Each volume handler updates tempOptions and applies it to the mixer right away, so
            // changes can be heard before applyOptions.
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.overallVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void sfxVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.soundFXVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void messageVoiceVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.messageVoiceVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void unitVoiceVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.unitVoiceVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void musicVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.musicVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void titleMusicVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.titleMusicVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void ambientVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.ambientVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        public void uiVolumeChange(float value) {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.tempOptions.uiVolume = value;
            optionsService.tempOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }

        /// <summary>
        /// Restores the mixer from systemOptions and undoes the volume preview; tempOptions is only
        /// replaced at the next OnEnable.
        /// </summary>
        public void cancel() {
            OptionsService optionsService = Service<OptionsService>.GetInstance();
            optionsService.systemOptions.updateVolumeMixer(optionsService.getAudioMixer());
        }
        /// <summary>
        /// Only moves the sliders to the values of a new SystemOptions; tempOptions changes only if
        /// the sliders' change events reach the volume handlers.
        /// </summary>
        public void restoreDefaultVolume() {
            SystemOptions defaults = new SystemOptions();
            populateVolumeOptions(defaults);
        }


    }

}

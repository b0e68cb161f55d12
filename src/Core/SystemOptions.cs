/*
 * Holds the player's screen, graphics-quality, language, volume and key-binding settings. It saves
 * them as JSON to settings.cfg under Unity's persistent data path and pushes them into the engine.
 * A new instance starts from the current display list, the last quality level and GBInputManager's
 * bindings. load then overwrites each field the file holds, section by section, and keeps the
 * earlier values wherever a read fails. activate applies everything to Unity and sends the
 * volumes, mapped through a fixed curve, to a caller-supplied AudioMixer. The copy constructor
 * builds a separate instance with its own binding dictionary.
 */
using UnityEngine; 

namespace JALNERO.Core
{
  using System.Collections.Generic;
  using JALNERO.Core.GBInput;
  using JALNERO.Sys;
  using UnityEngine.Audio;
  using Defective.JSON;
  using System.IO;
  using JALNERO.Database.Localization;
  using Keyframe = UnityEngine.Keyframe;
  using Localization = JALNERO.Database.Localization.Localize;
  using UnityEngine.Localization;
  using UnityEngine.Localization.Settings; 


  public class SystemOptions
  {
    /**
     * All of the graphics settings we need to persist across save/loads, from the user settings. 
     * These are stored in the users settings .cfg file.
     */   
    public int screenWidth;
    public int screenHeight;
    public bool fullScreen;
    /// <summary>
    /// A value of -1 means custom values taken from the fields below. Any other value is a
    /// QualitySettings level index that activate applies and then reads back.
    /// </summary>
    public int qualitySettingPreset;
    public int masterTextureLimit;
    /// <summary>
    /// Holds a position in getAntiAliasingNames (0 to 3), not a sample count, so id 2 means 4x once
    /// idToAntialiasingSetting converts it.
    /// </summary>
    public int antiAliasing;
    /// <summary>
    /// Stored as 0 disabled, 1 hard only, 2 hard and soft, as produced by shadowModeToId.
    /// shadowResolution below is cast straight to Unity's ShadowResolution enum.
    /// </summary>
    public int shadowMode = 2;
    public int shadowResolution = 2;
    public int vSyncCount = 1;
    /// <summary>
    /// An empty string means no saved choice, and activate then leaves the selected locale
    /// untouched. Otherwise it holds a code resolved through Localize.getLocaleFromCode.
    /// </summary>
    public string locale="";
    /// <summary>
    /// Keyed by binding name. save writes every entry, and load uses these keys as the list of
    /// names to look up in the file.
    /// </summary>
    public Dictionary<string, GBInput.GBInput> keyBindings;

    /// <summary>
    /// Each volume is a 0 to 1 slider position, not a mixer level; volumeCurve converts it when the
    /// mixer is updated.
    /// </summary>
    public float overallVolume = 1.0F;
    public float soundFXVolume = 1.0F;
    public float messageVoiceVolume = 1.0F;
    public float unitVoiceVolume = 0.7F;
    public float musicVolume = 0.6F;
    public float titleMusicVolume = 1.0F;
    public float ambientVolume = 0.8F;
    public float uiVolume = 1.0F;

    private AnimationCurve volumeCurve;

    public SystemOptions()
    {
      Resolution[] resolutions = Screen.resolutions;
      // Takes the last entry of Screen.resolutions as the default size and starts in full screen.
      screenWidth = resolutions[resolutions.Length - 1].width;
      screenHeight = resolutions[resolutions.Length - 1].height;
      fullScreen = true;
      // Copies the returned dictionary, so adding or removing entries here does not change
      // GBInputManager's map.
      keyBindings = new Dictionary<string, GBInput.GBInput>(GBInputManager.getBindings());

      // Index of the last defined quality level: with six named levels this gives 5.
      qualitySettingPreset = Mathf.RoundToInt((float)(QualitySettings.names.Length - 1));
      setupVolumeCurve();
    }

    public SystemOptions(SystemOptions original)
    {
      Resolution[] resolutions = Screen.resolutions;
      screenWidth = original.screenWidth;
      screenHeight = original.screenHeight;
      fullScreen = original.fullScreen;

      keyBindings = new Dictionary<string, GBInput.GBInput>();
      foreach (KeyValuePair<string, GBInput.GBInput> current in original.keyBindings)
      {
        // Each binding is rebuilt through the GBInput copy constructor and placed in a new
        // dictionary, rather than sharing the original's.
        keyBindings.Add(current.Key, new GBInput.GBInput(current.Value));
      }

      // Graphics settings
      qualitySettingPreset = original.qualitySettingPreset;
      masterTextureLimit = original.masterTextureLimit;
      antiAliasing = original.antiAliasing;
      shadowMode = original.shadowMode;
      shadowResolution = original.shadowResolution;
      vSyncCount = original.vSyncCount;

      // Sound settings
      locale = original.locale;
      overallVolume = original.overallVolume;
      soundFXVolume = original.soundFXVolume;
      messageVoiceVolume = original.messageVoiceVolume;
      unitVoiceVolume = original.unitVoiceVolume;
      musicVolume = original.musicVolume;
      titleMusicVolume = original.titleMusicVolume;
      ambientVolume = original.ambientVolume;
      uiVolume = original.uiVolume;
      setupVolumeCurve();
    }

    private void setupVolumeCurve()
    {
      // Maps slider 0 to -80, 0.1 to -40, 0.3 to -25 and 1 to 0. The first 30% of a slider covers
      // 55 units of attenuation and the remaining 70% only 25. Between keys Unity's default
      // tangents smooth the curve, so it is not linear.
      volumeCurve = new AnimationCurve(new Keyframe(0F, -80F), new Keyframe(0.1F, -40F), new Keyframe(0.3F, -25F), new Keyframe(1F, 0F));
    }

    /// <summary>
    /// Indexed by the shadowMode id, matching shadowModeToId and idToShadowMode.
    /// </summary>
    private string[] shadowModes = new string[]{"graphicsQualityDisabled", "graphicsShadowSettingHard", "graphicsShadowSettingHardAndSoft" };

    /// <summary>
    /// Indexed by masterTextureLimit, the global texture mipmap limit, where 0 keeps full-size
    /// textures and each step down the list skips one more mip level.
    /// </summary>
    private string[] textureResolutionOptions = new string[] { "graphicsQualityMaximum", "graphicsQualityHigh", "graphicsQualityMedium", "graphicsQualityLow", "graphicsQualityVeryLow" };

    /// <summary>
    /// Indexed by vSyncCount, from 0 (off) through 4, the values Unity accepts.
    /// </summary>
    private string[] vSyncOptions = new string[] { "vSyncOff", "vSyncEvery", "vSyncEvery2", "vSyncEvery3", "vSyncEvery4" };

    /// <summary>
    /// These getters return the same array instance on every call, not a copy.
    /// </summary>
    public string[] getTextureResolutionOptions()
    {
      return textureResolutionOptions;
    }

    public string[] getShadowModes()
    {
      return shadowModes;
    }

    public string[] getVSyncOptions()
    {
      return vSyncOptions;
    }

    /// <summary>
    /// Records presetIndex but does not switch Unity's level. The other fields are copied from
    /// whatever QualitySettings holds at the moment of the call.
    /// </summary>
    public void setQualityOptionsFromPreset(int presetIndex)
    {
      qualitySettingPreset = presetIndex;
      masterTextureLimit = QualitySettings.globalTextureMipmapLimit;
      antiAliasing = antialiasingSettingToId(QualitySettings.antiAliasing);
      shadowMode = shadowModeToId(QualitySettings.shadows);
      shadowResolution = (int)QualitySettings.shadowResolution;
      vSyncCount = QualitySettings.vSyncCount;
    }

    /// <summary>
    /// Switches Unity to the level, applying expensive changes, then mirrors the resulting values
    /// into the fields so a later switch to custom starts from them. qualitySettingPreset itself is
    /// not changed.
    /// </summary>
    public void applyPresetQualityOptions(int presetIndex)
    {
      QualitySettings.SetQualityLevel(presetIndex, true);
      masterTextureLimit = QualitySettings.globalTextureMipmapLimit;
      antiAliasing = antialiasingSettingToId(QualitySettings.antiAliasing);
      shadowMode = shadowModeToId(QualitySettings.shadows);
      shadowResolution = (int)QualitySettings.shadowResolution;
      vSyncCount = QualitySettings.vSyncCount;
    }

    /// <summary>
    /// Marks the settings as custom so activate and save keep using the fields. It then writes each
    /// field into QualitySettings, converting the antiAliasing and shadowMode ids back to Unity
    /// values.
    /// </summary>
    public void applyCustomQualityOptions()
    {
      qualitySettingPreset = -1;
      QualitySettings.globalTextureMipmapLimit = masterTextureLimit;
      QualitySettings.antiAliasing = idToAntialiasingSetting(antiAliasing);
      QualitySettings.shadows = idToShadowMode(shadowMode);
      QualitySettings.shadowResolution = (ShadowResolution)shadowResolution;
      QualitySettings.vSyncCount = vSyncCount;
    }

    /// <summary>
    /// HardOnly maps to 1 and Disable to 0; anything else, including All, becomes 2.
    /// </summary>
    public int shadowModeToId(ShadowQuality quality)
    {
      int result;
      switch (quality)
      {
        case ShadowQuality.Disable:
          result = 0;
          break;
        case ShadowQuality.HardOnly:
          result = 1;
          break;
        default:
          result = 2;
          break;
      }

      return result;
    }

    /// <summary>
    /// Inverse of shadowModeToId. Any id other than 0 or 1, for example 7 read from a file, gives
    /// All.
    /// </summary>
    public ShadowQuality idToShadowMode(int index)
    {
      ShadowQuality result;
      switch (index)
      {
        case 0:
          result = ShadowQuality.Disable;
          break;
        case 1:
          result = ShadowQuality.HardOnly;
          break;
        default:
          result = ShadowQuality.All;
          break;
      }

      return result;
    }

    public void activate(AudioMixer audioMixer)
    {
      // Applies the resolution first, then quality, then locale, and the volumes last.
      Screen.SetResolution(screenWidth, screenHeight, fullScreen);
      if (qualitySettingPreset == -1)
      {
        applyCustomQualityOptions();
      }
      else
      {
        applyPresetQualityOptions(qualitySettingPreset);
      }
      // The locale is switched only when a saved code exists, SystemService allows language choice
      // and Unity Localization has finished initialising; otherwise language is left as it is.
      if (locale != "" && Service<SystemService>.GetInstance().allowLanguageChoice())
      {
        if (LocalizationSettings.InitializationOperation.IsDone)
        {
          Locale locale = Localization.getLocaleFromCode(this.locale);
          // An unrecognised code falls back to the locale with the English (United Kingdom)
          // identifier.
          if (locale != null)
            LocalizationSettings.SelectedLocale = locale;
          else
            LocalizationSettings.SelectedLocale = Localization.getLocaleFromIdentifier("English (United Kingdom)(en-GB)"); ;
        }
      }
      updateVolumeMixer(audioMixer);
    }

    /// <summary>
    /// Each slider passes through volumeCurve before reaching its named mixer parameter: 1.0 sends
    /// 0, 0.3 sends -25 and 0 sends -80.
    /// </summary>
    public void updateVolumeMixer(AudioMixer audioMixer)
    {
      audioMixer.SetFloat("Master", volumeCurve.Evaluate(overallVolume));
      audioMixer.SetFloat("Sound Effects", volumeCurve.Evaluate(soundFXVolume));
      audioMixer.SetFloat("Voice (messages)", volumeCurve.Evaluate(messageVoiceVolume));
      audioMixer.SetFloat("Voice (units)", volumeCurve.Evaluate(unitVoiceVolume));
      audioMixer.SetFloat("Music", volumeCurve.Evaluate(musicVolume));
      audioMixer.SetFloat("Title Music", volumeCurve.Evaluate(titleMusicVolume));
      audioMixer.SetFloat("Ambience", volumeCurve.Evaluate(ambientVolume));
      audioMixer.SetFloat("UI", volumeCurve.Evaluate(uiVolume));
    }

    public void save()
    {
      // Writes a root object with sections game (language), screen, gfxQuality, sound and
      // keyBindings2, the same names load reads.
      JSONObject root = new JSONObject(JSONObject.Type.OBJECT);
      JSONObject gameSection = new JSONObject(JSONObject.Type.OBJECT);
      gameSection.AddField("language", this.locale);
      JSONObject screenSection = new JSONObject(JSONObject.Type.OBJECT);
      screenSection.AddField("screenWidth", this.screenWidth);
      screenSection.AddField("screenHeight", this.screenHeight);
      screenSection.AddField("fullScreen", this.fullScreen);
      JSONObject gfxSection = new JSONObject(JSONObject.Type.OBJECT);
      gfxSection.AddField("qualitySettingPreset", this.qualitySettingPreset);
      gfxSection.AddField("masterTextureLimit", this.masterTextureLimit);
      gfxSection.AddField("antiAliasing", this.antiAliasing);
      gfxSection.AddField("shadowMode", this.shadowMode);
      gfxSection.AddField("shadowResolution", this.shadowResolution);
      gfxSection.AddField("vSyncCount", this.vSyncCount);
      JSONObject soundSection = new JSONObject(JSONObject.Type.OBJECT);
      soundSection.AddField("overallVolume", this.overallVolume);
      soundSection.AddField("soundFXVolume", this.soundFXVolume);
      soundSection.AddField("messageVoiceVolume", this.messageVoiceVolume);
      soundSection.AddField("unitVoiceVolume", this.unitVoiceVolume);
      soundSection.AddField("musicVolume", this.musicVolume);
      soundSection.AddField("ambientVolume", this.ambientVolume);
      soundSection.AddField("uiVolume", this.uiVolume);
      JSONObject keyBindingsSection = new JSONObject(JSONObject.Type.OBJECT);
      foreach (KeyValuePair<string, GBInput.GBInput> current in this.keyBindings)
      {
        JSONObject bindingJson = new JSONObject(JSONObject.Type.OBJECT);
        // Each binding name becomes a key whose object holds primary and secondary slots. Each
        // slot holds the key name and an array of modifier names, for example
        // "primary":{"key":"Space","modifiers":["LeftShift"]}.
        keyBindingsSection.AddField(current.Key.ToString(), bindingJson);
        List<JSONObject> bindingSlots = new List<JSONObject>()
        {
            new JSONObject(JSONObject.Type.OBJECT),
            new JSONObject(JSONObject.Type.OBJECT)
        };
        List<UnityEngine.KeyCode> modifierKeys;
        // Slot 0 takes keyCode and modifiers, and slot 1 takes keyCode2 and modifiers2.
        for (int i = 0; i < 2; i++)
        {
          if (i == 0)
          {
            bindingJson.AddField("primary", bindingSlots[i]);
            bindingSlots[i].AddField("key", current.Value.keyCode.ToString());
            modifierKeys = current.Value.modifiers;
          }
          else
          {
            bindingJson.AddField("secondary", bindingSlots[i]);
            bindingSlots[i].AddField("key", current.Value.keyCode2.ToString());
            modifierKeys = current.Value.modifiers2;
          }
          JSONObject modifiersJson = new JSONObject(JSONObject.Type.ARRAY);
          bindingSlots[i].AddField("modifiers", modifiersJson);
          for (int j = 0; j < modifierKeys.Count; j++)
          {
            // Written as KeyCode enum names, not numbers, so load can turn them back with
            // Enum.Parse.
            modifiersJson.Add(modifierKeys[j].ToString());
          }
        }
      }
      root.AddField("game", gameSection);
      root.AddField("screen", screenSection);
      root.AddField("gfxQuality", gfxSection);
      root.AddField("sound", soundSection);
      root.AddField("keyBindings2", keyBindingsSection);
      // Pretty-printed, then written over any existing settings.cfg in full.
      string text = root.Print(true);
      StreamWriter streamWriter = new StreamWriter(Application.persistentDataPath + "/settings.cfg");
      streamWriter.WriteLine(text);
      streamWriter.Close();
    }

    public void load()
    {
      // With no file present, every field keeps its current value, which after construction means
      // the defaults.
      if (File.Exists(Application.persistentDataPath + "/settings.cfg"))
      {
        StreamReader streamReader = new StreamReader(Application.persistentDataPath + "/settings.cfg");
        string str = streamReader.ReadToEnd();
        streamReader.Close();
        JSONObject root = new JSONObject(str);
        JSONObject gameSection = root.GetField("game");
        if (gameSection != null)
        {
          JSONObject languageField = gameSection.GetField("language");
          if (languageField != null)
            locale = languageField.stringValue;
        }
        JSONObject screenSection = root.GetField("screen");
        // All three screen values share one try block. A failure on any of them replaces all three
        // with a fresh instance's values, even ones already read from the file.
        try
        {
          screenWidth = screenSection.GetField("screenWidth").intValue;
          screenHeight = screenSection.GetField("screenHeight").intValue;
          fullScreen = screenSection.GetField("fullScreen").boolValue;
        }
        catch (System.Exception ex)
        {
          Service<Console.ConsoleController>.GetInstance().logException("Error reading resolution settings, some defaults may be used.", ex);
          // Constructing this instance also copies GBInputManager's bindings and reads the display
          // list, but only its three screen values are used.
          SystemOptions systemOptions = new SystemOptions();
          screenWidth = systemOptions.screenWidth;
          screenHeight = systemOptions.screenHeight;
          fullScreen = systemOptions.fullScreen;
        }
        JSONObject gfxSection = root.GetField("gfxQuality");
        if (gfxSection != null)
        {
          // Fields are assigned in order until the first one fails. Those read before the failure
          // keep the file's value, and the rest keep their current values. The sound section below
          // follows the same rule.
          try
          {
            qualitySettingPreset = gfxSection.GetField("qualitySettingPreset").intValue;
            masterTextureLimit = gfxSection.GetField("masterTextureLimit").intValue;
            antiAliasing = gfxSection.GetField("antiAliasing").intValue;
            shadowMode = gfxSection.GetField("shadowMode").intValue;
            shadowResolution = gfxSection.GetField("shadowResolution").intValue;
            vSyncCount = gfxSection.GetField("vSyncCount").intValue;
          }
          catch (System.Exception ex)
          {
            Service<Console.ConsoleController>.GetInstance().logException("Error reading graphics settings, some defaults may be used.", ex);
          }
        }
        JSONObject soundSection = root.GetField("sound");
        if (soundSection != null)
        {
          try
          {
            overallVolume = soundSection.GetField("overallVolume").floatValue;
            soundFXVolume = soundSection.GetField("soundFXVolume").floatValue;
            messageVoiceVolume = soundSection.GetField("messageVoiceVolume").floatValue;
            unitVoiceVolume = soundSection.GetField("unitVoiceVolume").floatValue;
            musicVolume = soundSection.GetField("musicVolume").floatValue;
            ambientVolume = soundSection.GetField("ambientVolume").floatValue;
            uiVolume = soundSection.GetField("uiVolume").floatValue;
          }
          catch (System.Exception ex)
          {
            Service<Console.ConsoleController>.GetInstance().logException("Error reading sound settings, some defaults may be used.", ex);
          }
        }
        // This is the new custom format of this field which allows mods to add key bindings 
        JSONObject keyBindingsSection = root.GetField("keyBindings2");
        // These lists and key variables are shared across iterations and reset at the top of each
        // one, so a binding never inherits another binding's keys or modifiers.
        List<KeyCode> primaryModifiers = new List<KeyCode>();
        List<KeyCode> secondaryModifiers = new List<KeyCode>();


        KeyCode primaryKey = KeyCode.None;
        KeyCode secondaryKey = KeyCode.None;

        // Loops over the names already in keyBindings, not the file's entries, so a binding in the
        // file under an unknown name is ignored.
        foreach (var bindingPair in keyBindings) {
            try {
                List<JSONObject> primaryModifierJson = null;
                List<JSONObject> secondaryModifierJson = null;

                primaryModifiers.Clear();
                secondaryModifiers.Clear();
                primaryKey = KeyCode.None;
                secondaryKey = KeyCode.None;


                JSONObject primaryBinding = null;
                JSONObject secondaryBinding = null;
            

                string bindingName = bindingPair.Key.ToString();
                // A missing entry, slot or key, or an unparsable name, throws, and the empty catch
                // skips this binding so GBInputManager keeps its current value. set runs only
                // after both slots parse, so a bad secondary also discards a good primary.
                JSONObject keybinding = keyBindingsSection.GetField(bindingName);

                primaryBinding = keybinding.GetField("primary");
                // Parses case-insensitively the KeyCode name that save wrote.
                primaryKey = (UnityEngine.KeyCode) System.Enum.Parse(
                    typeof(UnityEngine.KeyCode),
                    primaryBinding.GetField("key").stringValue, true);
                primaryModifierJson = primaryBinding.GetField("modifiers").list;

                // When the modifiers field yields no list, this slot gets no modifiers.
                if (primaryModifierJson != null)
                    for (int i = 0; i < primaryModifierJson.Count; i++)
                        primaryModifiers.Add((KeyCode) System.Enum.Parse(
                            typeof(KeyCode), primaryModifierJson[i].stringValue, true));

                secondaryBinding = keybinding.GetField("secondary");
                secondaryKey = (KeyCode) System.Enum.Parse(
                    typeof(KeyCode),
                    secondaryBinding.GetField("key").stringValue,
                    true);
                secondaryModifierJson = secondaryBinding.GetField("modifiers").list;
                if (secondaryModifierJson != null)
                    for (int j = 0; j < secondaryModifierJson.Count; j++)
                        secondaryModifiers.Add((KeyCode) System.Enum.Parse(
                            typeof(KeyCode),
                            secondaryModifierJson[j].stringValue,
                            true));

                // Pushes the parsed binding into GBInputManager; keyBindings is replaced from
                // GBInputManager only after the loop.
                GBInputManager.set(bindingName, primaryKey, primaryModifiers, secondaryKey, secondaryModifiers);
            }
            catch (System.Exception) {
            }
        }

        // Do a re-read of all the current states, since we damaged the original ones.
        this.keyBindings = GBInputManager.getBindings();
      }
    }

    /// <summary>
    /// Keys are anti-aliasing sample counts and values are the labels shown for them. Their
    /// insertion order (0, 2, 4, 8) defines the ids used by the two conversion methods below, which
    /// rebuild this dictionary on each call.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, string> getAntiAliasingNames()
    {
      System.Collections.Generic.Dictionary<int, string> result = new System.Collections.Generic.Dictionary<int, string>();
      result.Add(0, "graphicsQualityDisabled");
      result.Add(2, "2x");
      result.Add(4, "4x");
      result.Add(8, "8x");
      return result;
    }

    /// <summary>
    /// Walks the entries in order and returns the key at position settingIndex, so id 2 gives 4 and
    /// id 3 gives 8. Any id outside 0 to 3 gives 0.
    /// </summary>
    public int idToAntialiasingSetting(int settingIndex)
    {
      System.Collections.Generic.Dictionary<int, string> antiAliasingNames = getAntiAliasingNames();
      int num = 0;
      foreach (System.Collections.Generic.KeyValuePair<int, string> current in antiAliasingNames)
      {
        if (num == settingIndex)
        {
          return current.Key;
        }
        num++;
      }
      return 0;
    }

    /// <summary>
    /// Reverse lookup by position: a sample count of 8 returns id 3, and a count not listed, such
    /// as 16, returns 0.
    /// </summary>
    public int antialiasingSettingToId(int settingValue)
    {
      Dictionary<int, string> antiAliasingNames = getAntiAliasingNames();
      int num = 0;

      foreach (KeyValuePair<int, string> current in antiAliasingNames)
      {
        if (current.Key == settingValue)
        {
          return num;
        }
        num++;
      }
      return 0;
    }

    /// <summary>
    /// Returns one entry per available Unity locale, in the same order, using each culture's native
    /// name. With fixFirstLetter the first character is upper-cased, so "français (France)" becomes
    /// "Français (France)".
    /// </summary>
    public System.Collections.Generic.List<string> getLocaleNames(bool fixFirstLetter=true)
    {
      List<string> locales = new System.Collections.Generic.List<string>();

      for(int i=0; i<UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales.Count; i++)
      {
        string nativeName = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[i].Identifier.CultureInfo.NativeName;
        if(fixFirstLetter)
          locales.Add(char.ToUpper(nativeName[0]) + nativeName.Substring(1));
        else
          locales.Add(nativeName);
      }

      
      return locales;
    }

  }
}

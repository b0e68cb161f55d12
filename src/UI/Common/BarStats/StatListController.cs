/*
 * Builds a stat list UI from objects whose fields carry stat attributes. parseObject walks the
 * object's type by reflection and, recursing into nested objects, turns each tagged field that
 * differs from its default into a StatData. createStatList then clones the template that matches
 * each row's kind. Toggle events from headers queue the rows with a matching tag, and Update shows
 * or hides one queued row per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Core.Supervisor;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace JALNERO.UI.Common.BarStats {
	public class StatListController : MonoBehaviour {
		public GameObject statSectionHeaderTemplate;
		public GameObject statSectionHeaderWithStatTemplate;
		public GameObject statItemTemplate;
		public GameObject statItemGraphTemplate;
		public GameObject statItemTextTemplate;
		public GameObject statHeaderTemplate;

		public LocalizedStringTable statStrings;

		/// <summary>
		/// Every row this list has spawned; init destroys them all before rebuilding, while append
		/// adds to them.
		/// </summary>
		private List<AbstractStatItem> listedStats = new List<AbstractStatItem>();

		/// <summary>
		/// The templates are hidden so that only the clones made from them appear in the list.
		/// </summary>
		public void Start() {
			SupervisorService.GetInstance().events.Toggle += toggleAction;
			
			statSectionHeaderTemplate.SetActive(false);
			statSectionHeaderWithStatTemplate.SetActive(false);
			statItemTemplate.gameObject.SetActive(false);
			statItemGraphTemplate.gameObject.SetActive(false);
			statItemTextTemplate.gameObject.SetActive(false);
			statHeaderTemplate.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unsubscribes so the event source no longer holds this destroyed component.
		/// </summary>
		private void OnDestroy() {
			SupervisorService.GetInstance().events.Toggle -= toggleAction;
		}

		/// <summary>
		/// Rows waiting to be shown or hidden, kept in order; toggleAction fills it and Update
		/// drains it.
		/// </summary>
		List<AbstractStatItem> itemsNeedingToggle = new List<AbstractStatItem>();

		/// <summary>
		/// Handles at most one row per frame by flipping its active state, so a section of 5 rows
		/// takes 5 frames to collapse or expand.
		/// </summary>
		public void Update() {
			if (itemsNeedingToggle.Count > 0) {
				if (itemsNeedingToggle[0].gameObject.activeSelf) {
					itemsNeedingToggle[0].gameObject.SetActive(false);
				} else {
					itemsNeedingToggle[0].gameObject.SetActive(true);
				}
				itemsNeedingToggle.RemoveAt(0);
			}
		}

		public void init(object statSource, string[] tags = null) {
			init(parseObject(statSource, tags));
		}
		
		public void append(object statSource, string[] tags = null) {
			append(parseObject(statSource, tags));
		}
		
		/// <summary>
		/// Without tags, only stats tagged "default" are picked. The source type needs a
		/// parameterless constructor, because a fresh instance t2 serves as the default to compare
		/// against.
		/// </summary>
		public List<StatData> parseObject(object statSource, string[] tags = null) {
			if (tags == null) {
				tags = new[] {"default"}; 
			}
			
			Type t = statSource.GetType();

			object t2 = Activator.CreateInstance(t);

			List<StatData> statDataBase = new List<StatData>();
			List<StatData> subStatData = null;
			
			// Both attributes are read from GetMembers, but any member carrying them is cast to
			// FieldInfo, so they are meant for fields only.
			MemberInfo[] m = t.GetMembers();
			for (int i = 0; i < m.Length; i++) {
				object[] attrs = m[i].GetCustomAttributes(true);

				for (int j = 0; j < attrs.Length; j++) {
					StatInfoAttribute info = attrs[j] as StatInfoAttribute;
					if (info != null) {
						if (info.tags.Intersect(tags).Any()) {
							FieldInfo fieldInfo = (FieldInfo)m[i];            
							object currentValue = fieldInfo.GetValue(statSource);
							object previousValue = fieldInfo.GetValue(t2);

							// A field is listed only if its value is non-null and either the
							// default is null or the two differ as text: value 5 against a default
							// 0 is listed, while 0 against 0 or a null value is skipped.
							if ((currentValue != null && previousValue == null) || (currentValue != null && previousValue != null && currentValue.ToString() != previousValue.ToString())) {
								statDataBase.Add(createFromField(info, statSource, fieldInfo));
							}
						}
					}

					StatUnpackAttribute unpackAttribute = attrs[j] as StatUnpackAttribute;

					// Nested objects are parsed with the same tags and their rows added inline;
					// the heading is added only when the nested object gave at least one row and
					// the title is not empty.
					if (unpackAttribute != null) {
						FieldInfo fieldInfo = (FieldInfo)m[i];            
						object obj = fieldInfo.GetValue(statSource);

						if (obj != null) {
							subStatData = parseObject(fieldInfo.GetValue(statSource), tags);

							if (subStatData.Count > 0) {
							
								if (unpackAttribute.title != "") {
									statDataBase.Add(createHeading(unpackAttribute.title));
								}

								statDataBase.AddRange(subStatData);
							}
						
						}
					}
				}
			}
			
			return statDataBase;
		}
		
		
		private StatData createHeading(string title) {
			return new StatData {
				name = getTranslatedText(title),
				statType = StatData.StatType.SectionHeader
			};
		}

		/// <summary>
		/// float and int fields fill both the number and its text. A WeightClass field uses the
		/// class's localized display name, or the bare number if no data is found. Other fields use
		/// their text, localized when the source is GameData, or a ship's localized name when the
		/// typeHint is ShipData; null becomes an empty string.
		/// </summary>
		private StatData createFromField(StatInfoAttribute stAttribute, object statSource, FieldInfo fieldInfo) {
			StatData stat = new StatData();
			
			stat.name = getTranslatedText(stAttribute.statName);

			Type type = statSource.GetType();

			if (fieldInfo.FieldType == typeof(float)) {
				stat.value = (float)fieldInfo.GetValue(statSource);
				stat.stringValue = stat.value.ToString();
			} else if (fieldInfo.FieldType == typeof(int)) {
				stat.value = (int)fieldInfo.GetValue(statSource);
				stat.stringValue = stat.value.ToString();
			} else if (fieldInfo.FieldType == typeof(WeightClass)) {
				// The enum is unboxed as int, so this relies on WeightClass having int as its
				// underlying type.
				stat.value = (int)fieldInfo.GetValue(statSource);
				JALNERO.Data.WeightClassData weightClassData = JALNERO.Data.WeightClassData.getFromEnum((WeightClass)(int)stat.value);
				
				if (weightClassData != null) {
					stat.stringValue = JALNERO.Database.Localization.Localize.GetText(weightClassData.getTranslationKey("displayName"), weightClassData.displayName);
				} else {
					stat.stringValue = stat.value.ToString();
				}
            } else {
				object value = fieldInfo.GetValue(statSource);

				if (value != null) {
					if (stAttribute.typeHint == null) {
						stat.stringValue = value.ToString();
						
						if (type.IsSubclassOf(typeof(JALNERO.Data.GameData))) {
							stat.stringValue = JALNERO.Database.Localization.Localize.GetText(((JALNERO.Data.GameData)statSource).getTranslationKey(fieldInfo.Name), value.ToString());
						}
					} else if (stAttribute.typeHint == typeof(JALNERO.Data.ShipData)) {
						// The field's text is used as the lookup key for the ship.
						JALNERO.Data.ShipData ship = Data.GameDataGlobal.find<JALNERO.Data.ShipData>(value.ToString());
						stat.stringValue = JALNERO.Database.Localization.Localize.GetText(ship.getTranslationKey("displayName"), ship.displayName);
					}
				} else {
					stat.stringValue = "";
				}
            }

			stat.statType = stAttribute.statType;
			stat.icon = IconService.GetInstance().getStatIcon(stAttribute.icon);

			return stat;
		}

		/// <summary>
		/// Clearing the queue keeps Update from toggling rows that were just destroyed.
		/// </summary>
		public void init(List<StatData> statData) {
			for (int i = 0; i < listedStats.Count; i++) {
				Destroy(listedStats[i].gameObject);
			}
			listedStats.Clear();
			itemsNeedingToggle.Clear();
			createStatList(statData);
		}

		public void append(List<StatData> statData) {
			createStatList(statData);
		}

		/// <summary>
		/// A null list adds nothing. Item and any kind not listed here use the plain item template.
		/// </summary>
		private void createStatList(List<StatData> statData) {
			if (statData != null) {
				for (int i = 0; i < statData.Count; i++) {
					GameObject t;
					AbstractStatItem itemStat;
					if (statData[i].statType == StatData.StatType.ItemWithGraph) {
						t = UIController.createFromTemplate(statItemGraphTemplate);
					} else if (statData[i].statType == StatData.StatType.Header) {
						t = UIController.createFromTemplate(statHeaderTemplate);
					} else if (statData[i].statType == StatData.StatType.SectionHeader) {
						t = UIController.createFromTemplate(statSectionHeaderTemplate);
					} else if (statData[i].statType == StatData.StatType.SectionHeaderWithStat) {
						t = UIController.createFromTemplate(statSectionHeaderWithStatTemplate);
					} else if (statData[i].statType == StatData.StatType.ItemWithText) {
						t = UIController.createFromTemplate(statItemTextTemplate);
					} else {
						t = UIController.createFromTemplate(statItemTemplate);
					}
					
					itemStat = t.GetComponent<AbstractStatItem>();
					itemStat.init(statData[i]);
					
					listedStats.Add(itemStat);
				}
			}
		}
		
		/// <summary>
		/// Tags that already have queued rows are skipped, so a second click on the same header
		/// before the first one has finished does not queue those rows again; other tags queue
		/// every listed row that carries them.
		/// </summary>
		public void toggleAction(object sender, JALNERO.Core.Events.Args.GameEventArgs e) {
			String eventTag = e.eventName;
			List<String> currentTags = new List<String>();

			for (int j = 0; j < itemsNeedingToggle.Count; j++) {
				if (!currentTags.Contains(itemsNeedingToggle[j].toggleTag)) {
					currentTags.Add(itemsNeedingToggle[j].toggleTag);
				}
			}

			if (currentTags.Contains(eventTag) == false) {
				for (int i = 0; i < listedStats.Count; i++) {
					if (listedStats[i].toggleTag == eventTag) {
						itemsNeedingToggle.Add(listedStats[i]);
					}
				}
			}
		}

		/// <summary>
		/// The key itself is returned while localization is still loading or when the "Stats" table
		/// has no entry for it, so untranslated stats show their raw key.
		/// </summary>
		public string getTranslatedText(string key) {
			if (!LocalizationSettings.InitializationOperation.IsDone) {
				Debug.Log("Localization not initialized yet");
				
				return key;
			}
			
			if (statStrings == null) {
				// Used only when no table is assigned in the inspector.
				statStrings = new LocalizedStringTable("Stats");
			}

			StringTableEntry stingTable = statStrings.GetTable().GetEntry(key);

			if (stingTable == null) {
				return key;
			} else {
				return stingTable.LocalizedValue;
			}
		}

	}
}

using System;
using System.Collections.Generic;
using System.Reflection;
using JALNERO.Data;
using JALNERO.UI.Animation;
using UnityEngine;

namespace JALNERO.UI
{
    /// <summary>
    /// Shared helpers for the UI: list items copied from templates, the stat and port size icons,
    /// and the root panels.
    /// </summary>
    public static class UIController
    {
        /// <summary>
        /// Stat icons keyed by the name of the data field they stand for, e.g. "hull" or
        /// "fireRate". Filled by init; a field with no sprite in Resources has no entry.
        /// </summary>
        public static Dictionary<string, Sprite> effectIcons = new Dictionary<string, Sprite>();

        private static Dictionary<string, Sprite> sizeIcons = new Dictionary<string, Sprite>();

        private static List<TabController> rootPanels = new List<TabController>();

        /// <summary>
        /// The latest copy placed after each template.
        /// </summary>
        private static Dictionary<GameObject, GameObject> lastCopies = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Loads the icons once per match set-up; a second call reloads them.
        /// </summary>
        public static void init()
        {
            effectIcons = new Dictionary<string, Sprite>();
            List<Type> statTypes = new List<Type>() { typeof(ShipData), typeof(TurretData) };
            foreach (Type t in typeof(Effect).Assembly.GetTypes())
            {
                if (typeof(Effect).IsAssignableFrom(t))
                {
                    statTypes.Add(t);
                }
            }

            for (int i = 0; i < statTypes.Count; i++)
            {
                FieldInfo[] fields = statTypes[i].GetFields(BindingFlags.Public | BindingFlags.Instance);
                for (int f = 0; f < fields.Length; f++)
                {
                    if (!effectIcons.ContainsKey(fields[f].Name))
                    {
                        Sprite icon = Resources.Load<Sprite>("UI/icons/effectIcons/" + fields[f].Name);
                        if (icon != null)
                        {
                            effectIcons.Add(fields[f].Name, icon);
                        }
                    }
                }
            }

            sizeIcons = new Dictionary<string, Sprite>();
            foreach (Core.PortSizes size in Enum.GetValues(typeof(Core.PortSizes)))
            {
                sizeIcons.Add(size.ToString(), Resources.Load<Sprite>("UI/icons/sizeIcons/" + size.ToString()));
            }
        }

        /// <summary>
        /// Finds the root panels of the freshly loaded tactical scene.
        /// </summary>
        public static void tacticalInit()
        {
            rootPanels = new List<TabController>(UnityEngine.Object.FindObjectsOfType<TabController>(true));
            for (int i = 0; i < rootPanels.Count; i++)
            {
                rootPanels[i].init();
            }
        }

        /// <summary>
        /// Shows the root panel of that name and hides its siblings.
        /// </summary>
        public static void activateRootPanel(string name)
        {
            for (int i = 0; i < rootPanels.Count; i++)
            {
                if (rootPanels[i] != null && rootPanels[i].tabPanels.ContainsKey(name))
                {
                    rootPanels[i].activateTab(name);
                }
            }
        }

        /// <summary>
        /// Null for a size name that has no icon.
        /// </summary>
        public static Sprite getSizeIcon(string portSize)
        {
            if (sizeIcons.Count == 0)
            {
                init();
            }
            Sprite icon;
            sizeIcons.TryGetValue(portSize, out icon);
            return icon;
        }

        /// <summary>
        /// Copies the template under the template's parent and makes the copy active. With
        /// cloneAfterTemplateObject the copy goes straight after the template and the copies made
        /// from it before, otherwise to the end of the parent. With animate its animations are played.
        /// </summary>
        public static GameObject createFromTemplate(GameObject template, bool cloneAfterTemplateObject = false, bool animate = false)
        {
            GameObject copy = UnityEngine.Object.Instantiate(template, template.transform.parent, false);
            copy.SetActive(true);

            if (cloneAfterTemplateObject && template.transform.parent != null)
            {
                // After the last copy still standing beside the template, so copies keep the
                // order they were made in.
                GameObject lastCopy;
                Transform after = template.transform;
                if (lastCopies.TryGetValue(template, out lastCopy) && lastCopy != null && lastCopy.transform.parent == template.transform.parent)
                {
                    after = lastCopy.transform;
                }
                int index = after.GetSiblingIndex() + 1;
                if (copy.transform.GetSiblingIndex() < index)
                {
                    index--;
                }
                copy.transform.SetSiblingIndex(index);
                lastCopies[template] = copy;
            }

            if (animate)
            {
                startAnimation(copy);
            }

            return copy;
        }

        public static T createFromTemplate<T>(GameObject template, bool cloneAfterTemplateObject = false, bool animate = false)
        {
            return createFromTemplate(template, cloneAfterTemplateObject, animate).GetComponent<T>();
        }

        public static void removeButton(GameObject button)
        {
            UnityEngine.Object.Destroy(button);
        }

        /// <summary>
        /// Plays every animation on the object, from its start state.
        /// </summary>
        public static void startAnimation(GameObject target)
        {
            IGBAnimation[] animations = target.GetComponents<IGBAnimation>();
            for (int i = 0; i < animations.Length; i++)
            {
                animations[i].Play();
            }
        }
    }
}

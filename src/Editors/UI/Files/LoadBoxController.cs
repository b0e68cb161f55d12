using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALNERO.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Editors.UI.Files
{
    /// <summary>
    /// File box for loading and saving. It lists the files under a folder that match a search
    /// pattern, one copy of the item template each, and hands the chosen file (Load) or the typed
    /// name (Save) to its requester, then closes.
    /// </summary>
    public class LoadBoxController : MonoBehaviour
    {
        public enum FileboxMode
        {
            Load,
            Save
        }

        public enum SortMode
        {
            ByName,
            ByDateTime
        }

        [Header("Elements")]
        public TextMeshProUGUI titleText;
        /// <summary>
        /// Inactive template of one list entry: a Button with a TextMeshProUGUI label under it.
        /// </summary>
        public GameObject itemTemplate;
        /// <summary>
        /// Where the save name is typed; shown in Save mode only.
        /// </summary>
        public TMP_InputField saveNameField;

        private string rootPath;
        private string currentPath;
        private IFileRequester requester;
        private string searchString;
        private FileboxMode fileboxMode;
        private SortMode sortMode;
        private bool allowNavigate;
        private Action cancelCallback;

        /// <summary>
        /// What is listed, in display order: folders first (only when navigation is allowed), then
        /// files.
        /// </summary>
        public List<FileSystemInfo> entries = new List<FileSystemInfo>();
        private List<GameObject> listedItems = new List<GameObject>();

        public void init(string title, string rootPath, IFileRequester requester, string searchString,
            FileboxMode fileboxMode, SortMode defaultSortMode, bool allowNavigate)
        {
            this.rootPath = rootPath;
            this.currentPath = rootPath;
            this.requester = requester;
            this.searchString = searchString;
            this.fileboxMode = fileboxMode;
            this.sortMode = defaultSortMode;
            this.allowNavigate = allowNavigate;
            this.cancelCallback = null;

            gameObject.SetActive(true);
            if (titleText != null)
            {
                titleText.text = title;
            }
            if (saveNameField != null)
            {
                saveNameField.gameObject.SetActive(fileboxMode == FileboxMode.Save);
                saveNameField.text = "";
            }
            refresh();
        }

        public void setCancelCallback(Action cancelCallback)
        {
            this.cancelCallback = cancelCallback;
        }

        /// <summary>
        /// Rebuilds the list for the current folder. ByDateTime puts the newest first.
        /// </summary>
        public void refresh()
        {
            clearList();
            if (itemTemplate != null)
            {
                itemTemplate.SetActive(false);
            }

            DirectoryInfo dir = new DirectoryInfo(currentPath);
            if (!dir.Exists)
            {
                return;
            }

            List<FileSystemInfo> folders = new List<FileSystemInfo>();
            if (allowNavigate)
            {
                folders.AddRange(sort(dir.GetDirectories()));
            }
            List<FileSystemInfo> files = sort(dir.GetFiles(string.IsNullOrEmpty(searchString) ? "*" : searchString));

            // Inside a sub folder the parent comes first, so the user can climb back to the root.
            if (allowNavigate && !isRoot(dir))
            {
                entries.Add(dir.Parent);
            }
            entries.AddRange(folders);
            entries.AddRange(files);

            for (int i = 0; i < entries.Count; i++)
            {
                if (itemTemplate == null)
                {
                    break;
                }
                int index = i;
                GameObject item = UIController.createFromTemplate(itemTemplate, true);
                TextMeshProUGUI label = item.GetComponentInChildren<TextMeshProUGUI>();
                if (label != null)
                {
                    label.text = (i == 0 && allowNavigate && !isRoot(dir)) ? ".." : entryName(entries[i]);
                }
                Button button = item.GetComponent<Button>();
                if (button != null)
                {
                    button.onClick.AddListener(() => selectEntry(index));
                }
                listedItems.Add(item);
            }
        }

        /// <summary>
        /// What a list entry's button calls. A folder is opened; a file is handed over in Load
        /// mode, and in Save mode its name goes into the save name field.
        /// </summary>
        public void selectEntry(int index)
        {
            FileSystemInfo entry = entries[index];
            if (entry is DirectoryInfo)
            {
                currentPath = entry.FullName;
                refresh();
            }
            else if (fileboxMode == FileboxMode.Load)
            {
                IFileRequester to = requester;
                close();
                to.receiveLoadedFile((FileInfo)entry);
            }
            else if (saveNameField != null)
            {
                saveNameField.text = entryName(entry);
            }
        }

        /// <summary>
        /// What the save button calls: hands the typed name, as a full path in the current folder
        /// with the box's extension, to the requester. An empty name does nothing.
        /// </summary>
        public void confirmSaveName()
        {
            confirmSaveName(saveNameField != null ? saveNameField.text : "");
        }

        public void confirmSaveName(string name)
        {
            if (name == null || name.Trim() == "")
            {
                return;
            }
            string fileName = name.Trim();
            string extension = getExtension();
            if (extension != "" && !fileName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                fileName += extension;
            }
            IFileRequester to = requester;
            string path = Path.Combine(currentPath, fileName);
            close();
            to.receiveSaveFilename(path);
        }

        public void cancel()
        {
            Action callback = cancelCallback;
            close();
            if (callback != null)
            {
                callback();
            }
        }

        public void close()
        {
            clearList();
            requester = null;
            cancelCallback = null;
            gameObject.SetActive(false);
        }

        private void clearList()
        {
            for (int i = 0; i < listedItems.Count; i++)
            {
                Destroy(listedItems[i]);
            }
            listedItems.Clear();
            entries.Clear();
        }

        private List<FileSystemInfo> sort(FileSystemInfo[] items)
        {
            if (sortMode == SortMode.ByDateTime)
            {
                return items.OrderByDescending(x => x.LastWriteTime).ToList();
            }
            return items.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private bool isRoot(DirectoryInfo dir)
        {
            return Path.GetFullPath(dir.FullName).TrimEnd(Path.DirectorySeparatorChar) ==
                Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The extension of a "*.ext" search pattern, with its dot; empty for other patterns.
        /// </summary>
        private string getExtension()
        {
            if (searchString != null && searchString.StartsWith("*.") && searchString.IndexOfAny(new char[] { '*', '?' }, 1) < 0)
            {
                return searchString.Substring(1);
            }
            return "";
        }

        /// <summary>
        /// Files show without the box's extension.
        /// </summary>
        private string entryName(FileSystemInfo entry)
        {
            string extension = getExtension();
            if (entry is FileInfo && extension != "" && entry.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
            {
                return entry.Name.Substring(0, entry.Name.Length - extension.Length);
            }
            return entry.Name;
        }
    }
}

/*
 * Collects child TabPanels by GameObject name and shows one at a time. When the object is enabled
 * again, the next Update hides all active panels and shows the last one of them again through
 * activateTab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI
{
	public class TabController : MonoBehaviour
	{
		public GameObject canvas_game;
		public Dictionary<string, TabPanel> tabPanels = new Dictionary<string, TabPanel>();

		public bool justEnabled = false;

		void Start()
		{
			if(tabPanels.Count == 0)
			{
				init();
			}
		}

		public void init()
		{
			tabPanels = new Dictionary<string, TabPanel>();
			// The true argument includes inactive children, so hidden tabs are registered too.
			var panels = base.gameObject.GetComponentsInChildren<TabPanel>(true);
			foreach (var panel in panels)
			{
				// Two panels with the same name make Dictionary.Add throw.
				tabPanels.Add(panel.name, panel);
			}
		}
		void Update()
		{
			if (justEnabled)
			{
				restart();
			}
		}

		private void OnEnable()
		{
			justEnabled = true;
		}

		/// <summary>
		/// If several panels are active, the last one in dictionary order is kept; if none is
		/// active, all stay hidden.
		/// </summary>
		private void restart()
		{
			string lastPanel = "";
			foreach (var _panelPair in tabPanels)
			{
				if (_panelPair.Value.gameObject.activeSelf)
				{
					lastPanel = _panelPair.Value.name;
					_panelPair.Value.gameObject.SetActive(false);
				}
			}
			if (lastPanel != "")
			{
				activateTab(lastPanel);
			}
			justEnabled = false;
		}

		#region Public Methods
		/// <summary>
		/// Hides every panel, then shows each one whose name matches; an unknown name leaves all
		/// hidden.
		/// </summary>
		public void activateTab(string name)
		{
			foreach (var _panelPair in tabPanels)
				_panelPair.Value.gameObject.SetActive(false);
			foreach (var _panelPair in tabPanels)
				if (_panelPair.Value.name == name)
				{
					_panelPair.Value.gameObject.SetActive(true);
					Debug.Log(name);
				}
		}
		#endregion
	}
}

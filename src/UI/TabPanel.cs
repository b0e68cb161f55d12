/*
 * Marker component that TabController finds among its children and treats as a tab.
 */
using UnityEngine;

namespace JALNERO.UI
{
	public class TabPanel : MonoBehaviour
	{
		void Start()
		{

		}

		void Update()
		{

		}
	}
}

/*
 * Button handler that switches to the named root panel and then disables the item view service.
 */
using UnityEngine;
using JALNERO.UI.Common.ItemView;

namespace JALNERO.UI
{
	public class SelectRootPanel : MonoBehaviour
	{
		void Start()
		{

		}

		void Update()
		{

		}

		#region Public Methods
		public void selectRootPanel(string name)
		{
			UIController.activateRootPanel(name);
			Service<ItemViewService>.GetInstance().disable(  );
		}
		#endregion
	}
}

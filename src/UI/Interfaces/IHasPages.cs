/*
 * Paging contract: jump to a page, count pages, list visible pages, get current index.
 */
using System.Collections.Generic;

namespace JALNERO.UI.Interfaces
{
	public interface IHasPages
	{
		void goToPage(int requestedPage);
		int getPageCount();
		List<int> getVisiblePages();
		int getCurrentPageIndex();
	}
}

using System;
using JALNERO.Data;
using JALNERO.UI.Interfaces;

namespace JALNERO.Core.Attributes
{
	/**
	 * Attribute which marks commands that will require the CampaignManager to be passed in the command args.
	 */
	class CampaignCommandRequiresManagerAttribute : Attribute
	{
		/// <summary>
		/// Marker only. It carries no data, so whether it is present is the whole signal.
		/// </summary>
		public CampaignCommandRequiresManagerAttribute()
		{
		}
	}
}

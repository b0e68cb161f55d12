using System;

namespace JALNERO.Core.Attributes
{
	class LocalizationObjectSourceAttribute : Attribute
	{
		/**
		 * Use this fqnFunction alongside the inbuilt namespace resolver for the Localization Tool to replace the
		 * variables within in the descriptions. Full yaml instructions on how to use this are within:
		 * Tools/LocalizationParser/localization_tool.yml
		 */
		public string fqnFunction = "";

		/// <summary>
		/// An empty string means no function is given, and it is the default.
		/// </summary>
		public LocalizationObjectSourceAttribute(string fqnFunction = "")
		{
			this.fqnFunction = fqnFunction;
		}
	}
}

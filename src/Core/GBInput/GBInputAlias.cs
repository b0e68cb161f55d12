/*
 * A second name for an existing GBInput, with its own optional display name that falls back to the
 * target binding's.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.GBInput
{
    public class GBInputAlias
    {
        public GBInput aliasFor;
        public string displayName;
        public string summaryName;

        public GBInputAlias(GBInput aliasFor)
        {
            this.aliasFor = aliasFor;
        }

        public GBInputAlias setDisplayName(string newName)
        {
            displayName = newName;
            return this;
        }

        /// <summary>
        /// A null or empty display name falls back to the target's display name, and from there to
        /// its title-cased inputType.
        /// </summary>
        public string getDisplayName()
        {
            if(!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }
            return aliasFor.getDisplayName();
        }
    }
}

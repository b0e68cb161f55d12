/*
 * Serializable credits entry holding a role name, its localized translation and the strings
 * credited under that role.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;

namespace JALNERO.Menu
{
    [System.Serializable]
    public class CreditPair
    {
        public string roleName;
        public LocalizedString roleNameTranslation;
        public string[] roleCredit;
    }
}

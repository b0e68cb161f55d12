/*
 * Cycles through creditPairs on a timer that uses unscaled time, so it keeps running while the
 * game is paused. Each change writes the role name into lines[0] and the newline-joined credits
 * into lines[1]. The role name is the localized string when a translation reference is set, and
 * otherwise roleName.
 */
using JALNERO.UI.Animation;
using Glide;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace JALNERO.Menu {
    public class Credits : MonoBehaviour {

        [SerializeField]
        public CreditPair[] creditPairs;
        /// <summary>
        /// Starts at -1 because the first Update fires at once (nextCreditChangeAt is 0) and
        /// advances the index to entry 0.
        /// </summary>
        public int creditIndex = -1;
        public float creditTime = 5;
        private float nextCreditChangeAt = 0;
        public List<TextPrinter> lines;

        void Update() {
            if (nextCreditChangeAt <= Time.unscaledTime) {
                creditIndex++;
                // After the last entry the index wraps to 0, so the credits loop.
                if (creditIndex > creditPairs.Length - 1) {
                    creditIndex = 0;
                }
                nextCreditChangeAt = Time.unscaledTime + creditTime;


                if (!creditPairs[creditIndex].roleNameTranslation.IsEmpty) {
                    lines[0].text = creditPairs[creditIndex].roleNameTranslation.GetLocalizedString();
                } else {
                    lines[0].text = creditPairs[creditIndex].roleName;
                }

                if (creditPairs[creditIndex].roleCredit.Length > 0) {
                    lines[1].text = string.Join('\n', creditPairs[creditIndex].roleCredit);
                } else {
                    lines[1].text = "";
                }
            }
        }
    }
}

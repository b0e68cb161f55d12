/*
 * Animates a command point bar and its number for the local player's faction. Start subscribes to
 * the CommandPointsChange event and fires it once, so the bar shows the starting value. OnDestroy
 * unsubscribes. Each change tweens the main bar and a highlight bar to the new fill, and Update
 * advances the tweener on unscaled time.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core;
using JALNERO.Core.Tactical;
using JALNERO.Service;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.Supervisor;
using Glide;

namespace JALNERO.UI.Tactical
{
    public class CommandPointsUIController : MonoBehaviour
    {


        public Image commandPointBar;
        public Image commandPointBarHighlight;
        public Text commandPointValue;

        public CommandPointService commandPointService;
        public Match match;

        /// <summary>
        /// Total animation time in seconds. Each of the two tween stages takes half of it.
        /// </summary>
        float tweenerUpdateTime = 0.5f;
        /// <summary>
        /// The last shown value, starting at 0. New values are compared with it to pick the tween
        /// order.
        /// </summary>
        int commandPoints;
        Tweener tweener;


        void Start()
        {
            ServiceLocator.GetInstance<SupervisorService>().events.CommandPointsChange += updateCommandPoints;

            tweener = new Tweener();

            commandPointService = ServiceLocator.GetInstance<CommandPointService>();
            match = ServiceLocator.GetInstance<SupervisorService>().match;

            // This fires only after the subscription, the tweener and both services are set,
            // because the handler uses all of them.
            ServiceLocator.GetInstance<SupervisorService>().events.FireCommandPointsChange(ServiceLocator.GetInstance<SupervisorService>().match.state.factionStates.localPlayerFaction);


        }

        private void OnDestroy()
        {
            ServiceLocator.GetInstance<SupervisorService>().events.CommandPointsChange -= updateCommandPoints;
        }

        void updateCommandPoints(object sender, GameEventArgs args)
        {
            if (args.faction == ServiceLocator.GetInstance<SupervisorService>().match.state.factionStates.localPlayerFaction)
            {
                int newCommandPoints = commandPointService.getPoints(ServiceLocator.GetInstance<SupervisorService>().match.state.factionStates.localPlayerFaction);
                float amount = 0;
                // Fill is points divided by the campaign maximum; for example, 30 of 120 gives
                // 0.25. Zero or negative points give an empty bar and skip the division.
                if (newCommandPoints > 0)
                {
                    amount = (float)newCommandPoints / (float)match.state.campaignPackage.campaignData.commandPointMaximum;
                }

                if (newCommandPoints > commandPoints)
                {
                    // On a gain, the highlight moves to the new fill first and the main bar
                    // follows after a delay of 0.25. On a loss the order flips, so the highlight
                    // shows the lost part until it catches up.
                    commandPointBarHighlight.fillAmount = commandPointBar.fillAmount;
                    tweener.Tween(commandPointBarHighlight, new { fillAmount = amount }, tweenerUpdateTime / 2, 0);
                    tweener.Tween(commandPointBar, new { fillAmount = amount }, tweenerUpdateTime / 2, tweenerUpdateTime / 2);
                }
                else if (newCommandPoints < commandPoints)
                {
                    commandPointBarHighlight.fillAmount = commandPointBar.fillAmount;
                    tweener.Tween(commandPointBar, new { fillAmount = amount }, tweenerUpdateTime / 2, 0);
                    tweener.Tween(commandPointBarHighlight, new { fillAmount = amount }, tweenerUpdateTime / 2, tweenerUpdateTime / 2);
                }
                commandPoints = newCommandPoints;
                commandPointValue.text = newCommandPoints.ToString();
            }
        }


        // Update is called once per frame
        void Update()
        {


            // Unscaled time keeps the animation moving when Time.timeScale is 0.
            tweener.Update(Time.unscaledDeltaTime);
            tweener.Resume();
        }
    }
}

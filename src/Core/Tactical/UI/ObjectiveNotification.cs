/*
 * Shows mission objective notices one at a time. addNotification queues objectives, and Update
 * shows the next one when nothing is showing by setting its text, activating the container and
 * playing the sound effect. The notice is hidden once displayTime seconds of scaled time (6 by
 * default) have passed.
 */
namespace JALNERO.Core.Tactical.UI
{
    using JALNERO.Core.DFScript.Missions;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class ObjectiveNotification : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI messageText;
        public GameObject container;
        public AudioSource sfx;
        private float startDisplay;
        private float displayTime = 6f;
        private IMissionObjective current;
        public Queue<IMissionObjective> queuedObjectives = new Queue<IMissionObjective>();

        public void addNotification(IMissionObjective objective)
        {
            this.queuedObjectives.Enqueue(objective);
        }

        public void Awake()
        {
            // Hides the container on start, so nothing shows before the first objective arrives.
            this.clearObjective();
        }

        public void Update()
        {
            if (null == this.current && this.queuedObjectives.Count > 0)
                this.configureForObjective(this.queuedObjectives.Dequeue());
            // For example, a notice shown at time 10 with a 6 s display clears on the first frame
            // after 16, and the next queued objective appears on the following Update.
            if (null != this.current && this.startDisplay + this.displayTime < Time.time)
                this.clearObjective();
        }

        private void configureForObjective(IMissionObjective objectiveData)
        {
            this.current = objectiveData;
            this.messageText.text = objectiveData.getText();
            this.startDisplay = Time.time;
            this.container.SetActive(true);
            this.sfx.Play();
        }

        private void clearObjective()
        {
            this.current = null;
            this.container.SetActive(false);
        }
    }
}

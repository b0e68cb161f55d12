/*
 * Shows queued notifications one at a time with a typing effect. Update takes the next
 * notification when idle, reveals its title, subtitle and description over notificationDrawTime
 * seconds, and hides everything once notificationShowTime seconds have passed since it started.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.Notifications
{
    public class NotificationManager : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI subtitle;
        public TextMeshProUGUI description;

        public Image background;

        private Queue<Notification> notifications;
        private float notificationStartTime;
        /// <summary>
        /// Seconds for the typing reveal, and seconds from the start until the notification is
        /// hidden.
        /// </summary>
        private float notificationDrawTime = 1;
        private float notificationShowTime = 6;

        private Notification currentNotification;

        public void Awake()
        {
            notifications = new Queue<Notification>();
            clearNotification();
        }

        /// <summary>
        /// Queued notifications wait until the current one is cleared.
        /// </summary>
        public void add(Notification n)
        {
            notifications.Enqueue(n);
        }

        private void Update()
        {
            if (notifications.Count > 0 && currentNotification == null)
            {
                getNextNotification();
            }

            if (currentNotification != null)
            {
                updateCurrent();
            }

            // The timer starts when a notification is dequeued; when idle, this just hides the
            // already hidden widgets each frame.
            if ((notificationStartTime + notificationShowTime) < Time.unscaledTime)
            {
                clearNotification();
            }
        }

        /// <summary>
        /// Only the text fields that are non-null are switched on, so missing parts stay hidden.
        /// </summary>
        private void getNextNotification()
        {
            currentNotification = notifications.Dequeue();
            if (currentNotification.title != null) { title.gameObject.SetActive(true); }
            if (currentNotification.subtitle != null) { subtitle.gameObject.SetActive(true); }
            if (currentNotification.description != null) { description.gameObject.SetActive(true); }
            background.gameObject.SetActive(true);
            notificationStartTime = Time.unscaledTime;
        }

        private void updateCurrent()
        {
            // this approach makes the text both appear to be typed at the same time, but also to take up their full space from the get go in only a single textmeshpro
            float progress = (Time.unscaledTime - notificationStartTime) / notificationDrawTime;
            // Worked example: a 10-character title at 0.35 seconds gives progress 0.35, ceil(3.5)
            // = 4 visible characters, and the other 6 wrapped in a fully transparent color tag.
            if (progress < 1)
            {
                if (currentNotification.title != null) { title.text = currentNotification.title.Substring(0, Mathf.CeilToInt(currentNotification.title.Length * progress)) + "<color=#ffffff00>" + currentNotification.title.Substring(Mathf.CeilToInt(currentNotification.title.Length * progress)) + "</color>"; }
                if (currentNotification.subtitle != null) { subtitle.text = currentNotification.subtitle.Substring(0, Mathf.CeilToInt(currentNotification.subtitle.Length * progress)) + "<color=#ffffff00>" + currentNotification.subtitle.Substring(Mathf.CeilToInt(currentNotification.subtitle.Length * progress)) + "</color>"; }
                if (currentNotification.description != null) { description.text = currentNotification.description.Substring(0, Mathf.CeilToInt(currentNotification.description.Length * progress)) + "<color=#ffffff00>" + currentNotification.description.Substring(Mathf.CeilToInt(currentNotification.description.Length * progress)) + "</color>"; }
            }
            else
            {
                // After the reveal the plain strings replace the tagged ones.
                title.text = currentNotification.title;
                subtitle.text = currentNotification.subtitle;
                description.text = currentNotification.description;
            }
        }

        /// <summary>
        /// Hides all widgets and frees the slot so the next queued notification can show.
        /// </summary>
        private void clearNotification()
        {
            title.gameObject.SetActive(false);
            subtitle.gameObject.SetActive(false);
            description.gameObject.SetActive(false);
            background.gameObject.SetActive(false);
            currentNotification = null;
        }
    }
}

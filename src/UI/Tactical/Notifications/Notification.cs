/*
 * Plain data holder pairing a title, a subtitle and a description, each set once through the
 * constructor.
 */
namespace JALNERO.UI.Tactical.Notifications
{
    public class Notification
    {
        public string title;
        public string subtitle;
        public string description;
        
        public Notification(string title, string subtitle, string description)
        {
            this.title = title;
            this.subtitle = subtitle;
            this.description = description;
        }
    }
}

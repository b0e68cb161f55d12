using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Utility.Line
{
    /// <summary>
    /// Draws straight UI lines as stretched, rotated Images in the local space of a parent
    /// RectTransform.
    /// </summary>
    public static class Line
    {
        /// <summary>
        /// Places a line from "from" to "to" (parent local coordinates). With an existing Image it
        /// is only moved and keeps its colour; otherwise a new Image of colour col is made under
        /// parent. leftMargin and rightMargin shorten the line at its start and end. Returns null,
        /// making nothing, when the line left over is shorter than minLength.
        /// </summary>
        public static Image MakeLine(Vector2 from, Vector2 to, Color col, RectTransform parent, Image existing = null,
            float width = 2f, int minLength = 1, bool centerPivot = true, float rightMargin = 0f, float leftMargin = 0f)
        {
            Vector2 dir = to - from;
            float length = dir.magnitude;
            if (length > 0f)
            {
                dir = dir / length;
            }
            from = from + dir * leftMargin;
            to = to - dir * rightMargin;
            length = length - leftMargin - rightMargin;

            if (length < minLength)
            {
                if (existing != null)
                {
                    existing.gameObject.SetActive(false);
                }
                return null;
            }

            Image line = existing;
            if (line == null)
            {
                GameObject go = new GameObject("Line", typeof(RectTransform));
                go.transform.SetParent(parent, false);
                line = go.AddComponent<Image>();
                line.color = col;
            }
            line.gameObject.SetActive(true);

            RectTransform rt = line.rectTransform;
            // Centred pivot: the line sits at its midpoint; otherwise it grows from its start.
            rt.pivot = centerPivot ? new Vector2(0.5f, 0.5f) : new Vector2(0f, 0.5f);
            rt.sizeDelta = new Vector2(length, width);
            rt.localPosition = centerPivot ? (Vector3)((from + to) / 2f) : (Vector3)from;
            rt.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);

            return line;
        }
    }
}

// Stand-in for the Glide tweening library's Tweener (not the library's code). A tween does not
// animate: at the tweener's next Update it sets the target's members to their end values and
// calls its OnComplete callback.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Glide
{
    public class Tweener
    {
        private readonly List<Tween> tweens = new List<Tween>();

        // Tweens the members of target named like dests' members to dests' values.
        public Tween Tween(object target, object dests, float duration, float delay)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (dests != null)
            {
                foreach (PropertyInfo p in dests.GetType().GetProperties())
                {
                    values[p.Name] = p.GetValue(dests);
                }
            }
            return Add(new Tween(target, values));
        }

        // A tween that changes nothing and only completes.
        public Tween Timer(float duration)
        {
            return Add(new Tween(null, new Dictionary<string, object>()));
        }

        internal Tween Add(Tween tween)
        {
            tweens.Add(tween);
            return tween;
        }

        // Finishes every tween started before this call.
        public void Update(float elapsed)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tweens.Remove(tween))
                {
                    tween.Finish();
                }
            }
        }

        // Tweens are never paused here, so there is nothing to resume.
        public void Resume()
        {
        }

        public void Cancel()
        {
            tweens.Clear();
        }

        public void TargetCancel(object target)
        {
            tweens.RemoveAll(t => ReferenceEquals(t.target, target));
        }
    }

    public class Tween
    {
        internal readonly object target;
        private readonly Dictionary<string, object> values;
        private Action onComplete;

        internal Tween(object target, Dictionary<string, object> values)
        {
            this.target = target;
            this.values = values;
        }

        public Tween OnComplete(Action callback)
        {
            onComplete = callback;
            return this;
        }

        // The easing only shapes the motion, which is skipped here.
        public Tween Ease(Func<float, float> ease)
        {
            return this;
        }

        internal void Finish()
        {
            if (target != null)
            {
                foreach (KeyValuePair<string, object> value in values)
                {
                    SetMember(target, value.Key, value.Value);
                }
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static void SetMember(object target, string name, object value)
        {
            Type type = target.GetType();
            PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                property.SetValue(target, Convert(value, property.PropertyType));
                return;
            }
            FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            if (field != null)
            {
                field.SetValue(target, Convert(value, field.FieldType));
                return;
            }
            throw new MissingMemberException(type.Name, name);
        }

        private static object Convert(object value, Type type)
        {
            if (value != null && type.IsPrimitive && value.GetType() != type)
            {
                return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }
    }

    // Easing curves, mapping progress 0..1 to eased progress.
    public static class Ease
    {
        public static float SineInOut(float t)
        {
            return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
        }
    }
}

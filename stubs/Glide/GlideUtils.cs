// Stand-in for the GlideUtils helpers that tween engine value types with Glide (not their code):
// like every Glide tween here, the named member takes its end value at the tweener's next Update.
using Glide;
using UnityEngine;

namespace GlideUtils
{
    public static class GlideVector3
    {
        public static Tween TweenVector3(Tweener tweener, object target, string property, Vector3 to, float duration, float delay = 0)
        {
            return tweener.Add(new Tween(target, new System.Collections.Generic.Dictionary<string, object> { { property, to } }));
        }
    }

    public static class GlideColor
    {
        public static Tween TweenColor(this Tweener tweener, object target, string property, Color to, float duration)
        {
            return tweener.Add(new Tween(target, new System.Collections.Generic.Dictionary<string, object> { { property, to } }));
        }
    }
}

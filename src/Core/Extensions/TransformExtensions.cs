using UnityEngine;

namespace JALNERO.Core.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The transform as a RectTransform; throws InvalidCastException for a plain Transform.
        /// </summary>
        public static RectTransform RectTransform(this Transform transform)
        {
            return (RectTransform)transform;
        }
    }
}

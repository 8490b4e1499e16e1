/*
 * Extension methods that build a new Rect from an existing one, either by adding offsets to its
 * position and size or by taking per-component minima and maxima. Inputs are never changed.
 */
using UnityEngine;

namespace LorriMex
{
	public static class RRectExtensions
	{
        /// <summary>
        /// Adds all four components, so (1,2,10,20) plus (3,4,5,6) gives (4,6,15,26).
        /// </summary>
        public static Rect Plus(this Rect rect, Rect rect2)
        {
            float x = rect.xMin + rect2.xMin;
            float y = rect.yMin + rect2.yMin;
            float width = rect.width + rect2.width;
            float height = rect.height + rect2.height;

            return new Rect(x, y, width, height);
        }

        public static Rect Plus(this Rect rect, float xMin, float yMin, float width, float height)
        {
            return new Rect(rect.xMin + xMin, rect.yMin + yMin, rect.width + width, rect.height + height);
        }
        public static Rect Plus(this Rect rect, float xMin, float yMin)
        {
            return new Rect(rect.xMin + xMin, rect.yMin + yMin, rect.width, rect.height);
        }

        public static Rect Move(this Rect rect, float x, float y)
        {
            return new Rect(rect.x + x, rect.y + y, rect.width, rect.height);
        }


        /// <summary>
        /// Keeps the origin and caps the size, so a 50×80 rect with limits 40 and 100 becomes
        /// 40×80.
        /// </summary>
        public static Rect MinWH(this Rect rect, float width, float height)
        {
            return new Rect(rect.xMin, rect.yMin, Mathf.Min(rect.width, width), Mathf.Min(rect.height, height));
        }

        /// <summary>
        /// Each component is chosen on its own, so the result need not match either input
        /// rectangle.
        /// </summary>
        public static Rect Min(this Rect rect, Rect rect2)
        {
            return new Rect(
                Mathf.Min(rect.xMin, rect2.xMin),
                Mathf.Min(rect.yMin, rect2.yMin),
                Mathf.Min(rect.width, rect2.width),
                Mathf.Min(rect.height, rect2.height));
        }
        public static Rect Max(this Rect rect, Rect rect2)
        {
            return new Rect(
                Mathf.Max(rect.xMin, rect2.xMin),
                Mathf.Max(rect.yMin, rect2.yMin),
                Mathf.Max(rect.width, rect2.width),
                Mathf.Max(rect.height, rect2.height));
        }
	}
}

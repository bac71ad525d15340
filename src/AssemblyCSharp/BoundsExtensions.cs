/*
 * Extension helpers on Unity Bounds, mostly for flat XY layout: edge midpoints and corners placed
 * at the box's own center depth, width, height and their ratios, scaling about the center, screen
 * projection, containment tests and sliding one box inside another. Width and Height feed the
 * ratio, area and Rect helpers, and the four corner helpers feed ToRect3D. The containment tests
 * return a three-way Containment value instead of a bool, so callers can tell partial overlap from
 * full enclosure.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public static class BoundsExtensions
    {
        /// <summary>
        /// Result of ContainsEx and ContainsXY: Disjoint when the boxes share no point, Intersects
        /// when they overlap but other pokes out, Contains when other lies wholly inside; faces
        /// that only touch still count as overlapping or inside.
        /// </summary>
        public enum Containment
        {
            Disjoint,
            Intersects,
            Contains
        }

        public static float Width(this Bounds bounds)
        {
            return bounds.max.x - bounds.min.x;
        }

        public static float Height(this Bounds bounds)
        {
            return bounds.max.y - bounds.min.y;
        }

        public static Vector3 TopCenter(this Bounds bounds)
        {
            return bounds.center + new Vector3(0, bounds.extents.y, 0);
        }

        public static Vector3 BottomCenter(this Bounds bounds)
        {
            return bounds.center - new Vector3(0, bounds.extents.y, 0);
        }

        public static Vector3 RightCenter(this Bounds bounds)
        {
            return bounds.center + new Vector3(bounds.extents.x, 0, 0);
        }

        public static Vector3 LeftCenter(this Bounds bounds)
        {
            return bounds.center - new Vector3(bounds.extents.x, 0, 0);
        }

        /// <summary>
        /// A flat box with zero height returns 0 instead of dividing by zero; width 4 and height 2
        /// give 2.
        /// </summary>
        public static float RatioWidthHeight(this Bounds bounds)
        {
            float height = bounds.Height();

            if (height == 0)
            {
                return 0;
            }

            return bounds.Width() / height;
        }

        /// <summary>
        /// The inverse ratio, with the same guard: a zero width returns 0, and width 4 with height
        /// 2 gives 0.5.
        /// </summary>
        public static float RatioHeightWidth (this Bounds bounds)
        {
            float width = bounds.Width();

            if (width == 0)
            {
                return 0;
            }

            return bounds.Height() / width;
        }

        public static float Depth(this Bounds bounds)
        {
            return bounds.max.z - bounds.min.z;
        }

        public static float Area2D(this Bounds bounds)
        {
            return bounds.Width() * bounds.Height();
        }

        /// <summary>
        /// Each size component is multiplied and the center is kept, so the box grows or shrinks
        /// about its middle; size (2,4,1) scaled by (0.5,1,2) becomes (1,4,2).
        /// </summary>
        public static Bounds Scale(this Bounds bounds, Vector3 scale)
        {
            return new Bounds(bounds.center, new Vector3(bounds.size.x * scale.x, bounds.size.y * scale.y, bounds.size.z * scale.z));
        }

        public static Bounds Scale(this Bounds bounds, float x, float y, float z)
        {
            return new Bounds(bounds.center, new Vector3(bounds.size.x * x, bounds.size.y * y, bounds.size.z * z));
        }

        /// <summary>
        /// Only the min and max corners are projected, so the result is the screen box spanned by
        /// those two points, and its z holds the camera distance Unity returns for each corner.
        /// </summary>
        public static Bounds ToScreen(this Bounds bounds, Camera camera)
        {
            Bounds screenBounds = new Bounds();
            screenBounds.SetMinMax(camera.WorldToScreenPoint(bounds.min), camera.WorldToScreenPoint(bounds.max));
            return screenBounds;
        }

        public static bool Contains2d(this Bounds bounds, Vector2 point)
        {
            // The point's z is set to the box's own center z, so only x and y decide the result.
            return bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
        }

        public static Containment ContainsEx(this Bounds bounds, Bounds other)
        {
            Vector3 min0 = bounds.min;
            Vector3 max0 = bounds.max;
            Vector3 min1 = other.min;
            Vector3 max1 = other.max;

            // Early reject: the boxes are apart if on any axis one interval starts after the other
            // ends; equal edges, such as min1.x == max0.x, count as overlap.
            if (min1.x > max0.x ||
                max1.x < min0.x ||
                min1.y > max0.y ||
                max1.y < min0.y ||
                min1.z > max0.z ||
                max1.z < min0.z)
            {
                return Containment.Disjoint;
            }

            // Because a min never exceeds its max, this reduces to other's min >= this min and
            // other's max <= this max on every axis; this 0..10 with other 2..5 gives Contains,
            // other 8..12 on x gives Intersects.
            return min1.x >= min0.x && min1.x <= max0.x &&
                    max1.x >= min0.x && max1.x <= max0.x &&
                    min1.y >= min0.y && min1.y <= max0.y &&
                    max1.y >= min0.y && max1.y <= max0.y &&
                    min1.z >= min0.z && min1.z <= max0.z &&
                    max1.z >= min0.z && max1.z <= max0.z
                ? Containment.Contains
                : Containment.Intersects;
        }

        /// <summary>
        /// The same three-way test with z ignored, for boxes treated as flat rectangles.
        /// </summary>
        public static Containment ContainsXY(this Bounds bounds, Bounds other)
        {
            Vector3 min0 = bounds.min;
            Vector3 max0 = bounds.max;
            Vector3 min1 = other.min;
            Vector3 max1 = other.max;

            if (min1.x > max0.x ||
                max1.x < min0.x ||
                min1.y > max0.y ||
                max1.y < min0.y)
            {
                return Containment.Disjoint;
            }

            return min1.x >= min0.x && min1.x <= max0.x &&
                max1.x >= min0.x && max1.x <= max0.x &&
                min1.y >= min0.y && min1.y <= max0.y &&
                max1.y >= min0.y && max1.y <= max0.y
                ? Containment.Contains
                : Containment.Intersects;
        }

        /// <summary>
        /// Moves other, keeping its size, so it lies inside bounds in x and y; z is left as it was.
        /// Left is checked before right and bottom before top, so when other is wider or taller
        /// than bounds the right or top edge wins. With bounds x 0..10 and other x -3..2 (size 5),
        /// other becomes 0..5.
        /// </summary>
        public static Bounds BringInsideXY (this Bounds bounds, Bounds other)
        {
            Vector3 size = other.size;
            Vector3 min = other.min;
            Vector3 max = other.max;

            if(min.x < bounds.min.x)
            {
                min = new Vector3(bounds.min.x, min.y, min.z);
                max = min + size;
            }

            if(max.x > bounds.max.x)
            {
                max = new Vector3(bounds.max.x, max.y, max.z);
                min = max - size;
            }

            if(min.y < bounds.min.y)
            {
                min = new Vector3(min.x, bounds.min.y, min.z);
                max = min + size;
            }

            if(max.y > bounds.max.y)
            {
                max = new Vector3(max.x, bounds.max.y, max.z);
                min = max - size;
            }

            // Bounds is a struct, so this copy is changed and returned while the caller's value
            // stays as it was.
            Bounds newBounds = other;
            newBounds.SetMinMax(min, max);
            return newBounds;
        }

        public static Bounds EncapsulateNonZero(this Bounds bounds, Bounds other)
        {
            // A zero-extent box is skipped so a default box at the origin does not stretch the
            // union to reach the origin; the receiver is a copy, so the result must be taken from
            // the return value.
            if (other.extents != Vector3.zero)
            {
                bounds.Encapsulate(other);
            }
            return bounds;
        }

        public static Rect ToRect(this Bounds bounds)
        {
            // The Rect starts at the top-left with a negative height, so it extends downward from
            // max.y; min (1,2) and max (5,8) give Rect(1, 8, 4, -6).
            return new Rect(bounds.min.x, bounds.max.y, bounds.Width(), -bounds.Height());
        }

        public static Vector3 TopLeft(this Bounds bounds)
        {
            return new Vector3(bounds.min.x, bounds.max.y, bounds.center.z);
        }

        public static Vector3 TopRight(this Bounds bounds)
        {
            return new Vector3(bounds.max.x, bounds.max.y, bounds.center.z);
        }

        public static Vector3 BottomLeft(this Bounds bounds)
        {
            return new Vector3(bounds.min.x, bounds.min.y, bounds.center.z);
        }

        public static Vector3 BottomRight(this Bounds bounds)
        {
            return new Vector3(bounds.max.x, bounds.min.y, bounds.center.z);
        }

        /// <summary>
        /// Passes the top-left, top-right and bottom-left corners, all at the box's center z.
        /// </summary>
        public static Rect3D ToRect3D(this Bounds bounds)
        {
            return new Rect3D(bounds.TopLeft(), bounds.TopRight(), bounds.BottomLeft());
        }
    }
}

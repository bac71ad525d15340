/*
 * Converts between screen fractions, inches, pixels and a camera's world space, and moves
 * screen-space bounds inside the screen rectangle. Every result reads Unity's current Screen size
 * and dpi at call time.
 */
using UnityEngine;

/// Engine-agnostic set of utilities to make Screen/Camera do cool things.
namespace AssemblyCSharp
{
    public static class ScreenUtils
    {
        public static int LogicalWidthToPixels(float logicalWidth)
        {
            // Fractions outside 0 to 1 are clamped first, so on a 1920-pixel-wide screen 1.5 gives
            // 1920 and 0.25 gives 480.
            logicalWidth = Mathf.Clamp(logicalWidth, 0.0f, 1.0f);
            return Mathf.RoundToInt(Screen.width * logicalWidth);
        }

        public static int LogicalHeightToPixels(float logicalHeight)
        {
            logicalHeight = Mathf.Clamp(logicalHeight, 0.0f, 1.0f);
            return Mathf.RoundToInt(Screen.height * logicalHeight);
        }

        public static int InchesToPixels(float inches)
        {
            // A zero dpi is only logged; the product below still runs and returns 0. The cast
            // truncates, so 1.019 inches at 100 dpi gives 101.
            if (Screen.dpi == 0.0f)
            {
                Debug.LogError("Requesting inches to pixels, but unable to determine Screen.dpi");
            }

            return (int)(Screen.dpi * inches);
        }

        public static Rect ScreenWorldRect(Camera camera)
        {
            // Unity's screen origin is the bottom-left pixel, so the rect starts at the world
            // point under that corner and spans to the opposite corner.
            Vector3 topLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, 0));
            Vector3 bottomRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
            return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
        }

        public static Bounds ScreenWorldBounds(Camera camera)
        {
            var rect = ScreenWorldRect(camera);
            return new Bounds(rect.center, rect.size);
        }


        public static Bounds ScreenBounds()
        {
            var screenSize = new Vector3(Screen.width, Screen.height, 0);
            // The centre is half the screen size, so these bounds run from 0 to width and 0 to
            // height at z 0.
            return new Bounds(screenSize / 2.0f, screenSize);
        }

        // Where boundInScreenSpace is in screen-coordinates, with z == 0.
        public static Bounds BringBoundsInsideScreen(Bounds boundInScreenSpace)
        {
            var screenBounds = ScreenBounds();
            BoundsExtensions.Containment containment = BoundsExtensions.ContainsXY(screenBounds, boundInScreenSpace);
            // Bounds already fully inside are returned unchanged; any other containment result is
            // passed to BringInsideXY.
            if (containment != BoundsExtensions.Containment.Contains)
            {
                return BoundsExtensions.BringInsideXY(screenBounds, boundInScreenSpace);
            }

            return boundInScreenSpace;
        }

        public static float PixelWidthToWorld(Camera camera, int pixels)
        {
            Vector3 translatedZeroVec = camera.ScreenToWorldPoint(Vector3.zero);
            // Both points are taken from the screen origin, so the difference is the world x
            // distance that this many pixels covers.
            Vector3 translatedOneVec = camera.ScreenToWorldPoint(new Vector3(pixels, 0));
            return translatedOneVec.x - translatedZeroVec.x;
        }

        public static float PixelHeightToWorld(Camera camera, int pixels)
        {
            Vector3 translatedZeroVec = camera.ScreenToWorldPoint(Vector3.zero);
            Vector3 translatedOneVec = camera.ScreenToWorldPoint(new Vector3(0, pixels));
            return translatedOneVec.y - translatedZeroVec.y;
        }
    }
}

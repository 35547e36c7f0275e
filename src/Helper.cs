/*
 * Static math helpers: one wraps an angle into 0 to 360 degrees before clamping it, the other
 * gives the four corners of the main camera's near clip plane, placed on the line between two
 * points.
 */
using UnityEngine;

public static class Helper
{


    #region Angles
    /// <summary>
    /// Adds or subtracts 360 until the angle lies in [0, 360], then clamps it: -30 becomes 330 and
    /// 725 becomes 365, then 5, before Mathf.Clamp.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        do
        {
            if (angle < 0f)
            {
                angle += 360f;
            }
            if (angle > 360)
            {
                angle -= 360;
            }
        } while (angle < 0f || angle > 360f);
        return Mathf.Clamp(angle, min, max);
    }
    #endregion

    #region ClipPlane
    public struct ClipPlanePoints
    {
        public Vector3 UpLeft;
        public Vector3 UpRight;
        public Vector3 DownLeft;
        public Vector3 DownRight;
    }

    public static ClipPlanePoints ClipPlaneAtNear(Vector3 from, Vector3 to)
    {

        // With no main camera the four corners are returned as zero vectors.
        var result = new ClipPlanePoints();
        if (Camera.main == null)
        {
            return result;
        }
        // The direction runs from `to` back toward `from`, so each corner lies one near-plane
        // distance from `to` on the `from` side.
        var inBetween = (from - to).normalized;
        var right = Vector3.Cross(inBetween, Vector3.up).normalized;
        var up = Vector3.Cross(inBetween, right).normalized;

        var distance = Camera.main.nearClipPlane;
        var halfFov = (Camera.main.fieldOfView / 2) * Mathf.Deg2Rad;
        var aspect = Camera.main.aspect;

        // Half-height is near distance times tan(fov/2): near 0.3 and fov 60 give about 0.173, and
        // a 16:9 aspect gives a half-width of about 0.308.
        var height = distance * Mathf.Tan(halfFov);
        var width = height * aspect;

        result.DownRight = (to + right * width);
        result.DownRight -= up * height;
        result.DownRight += inBetween * distance;

        result.DownLeft = to - right * width;
        result.DownLeft -= up * height;
        result.DownLeft += inBetween * distance;

        result.UpRight = to + right * width;
        result.UpRight += up * height;
        result.UpRight += inBetween * distance;

        result.UpLeft = to - right * width;
        result.UpLeft += up * height;
        result.UpLeft += inBetween * distance;

        return result;
    }
    #endregion
}

/*
 * Vector and angle helpers used for rotation and for tolerant position matching.
 */
using UnityEngine;

public static partial class MathUtil
{
    /// <summary>
    /// Values closer than this count as equal in Approximately and as zero in Sign.
    /// </summary>
    private const float Threshold = 0.00001f;

    public static Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle) {
        return angle * (point - pivot) + pivot;
    }
	
	public static float SignedAngle(Vector2 from, Vector2 to) {
		// The sign of the 2D cross product makes the angle positive when to lies counterclockwise
		// from from; parallel vectors give 0 or 180.
		float sign = Mathf.Sign(from.x * to.y - from.y * to.x);
		return Vector2.Angle(from, to) * sign;
	}

	/// <summary>
	/// Wraps angleB - angleA into the range -180 to 180; for example, 350 to 10 first gives -340,
	/// which wraps to 20.
	/// </summary>
	public static float SignedDeltaAngle(float angleA, float angleB) {
		float delta = angleB - angleA;
		while (delta < -180f)
			delta += 360.0f;
		while (delta > 180f)
			delta -= 360.0f;
		return delta;
	}

    public static bool Approximately(Vector3 a, Vector3 b) {
        return Approximately(a.x, b.x) && Approximately(a.y, b.y) && Approximately(a.z, b.z);
    }

    private static bool Approximately(float a, float b) {
        return Mathf.Abs(a - b) < Threshold;
    }

    public static Vector3 Sign(Vector3 vector) {
        return new Vector3(Sign(vector.x), Sign(vector.y), Sign(vector.z));
    }

    private static float Sign(float f) {
        if (Approximately(f, 0)) {
            return 0;
        }
        return Mathf.Sign(f);
    }
}

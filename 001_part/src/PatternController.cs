/*
 * Reads tangible patterns from VPatternDetector and turns each detected position into a two-unit
 * square and its direction into a rotation snapped to 45 degrees. GetSquares is the entry point.
 * It runs detection, which writes the snapped angle into every TangibleObjectScript passed in,
 * then wraps the four corners into a single Square. The angle passes between the helpers through
 * the angleObject field, so SetAngleArranged must run before CheckCoordinates for each pattern.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatternController : MonoBehaviour
{
    [Header("Scripts :")]
    public GridScript GridScript;

    private int angleObject;

    private Vector3 position;

    private int guiScale;

    void Start()
    {
        VPatternDetector.SetDistanceTolerance(4.0f);
    }

    void Awake()
    {
        // Integer division: heights below 1024 give 0, which is replaced by 1, while 2048 gives 2.
        // Detected positions are divided by this value.
        guiScale = Screen.height / 1024;
        if (guiScale == 0) guiScale = 1;
    }

    private List<Vector2> ObjectsDetection(TangibleObjectScript[] tangibleObjectScripts)
    {
        var positions = new List<Vector2>();
        // Returns null when detection is unsupported, and an empty list when nothing is detected.
        if (!VPatternDetector.IsSupported())
        {
            return null;
        }
        // DetectPatterns is called on each loop test. Each pattern overwrites positions, so only
        // the last pattern's corners are returned.
        for (var i = 0; i < VPatternDetector.DetectPatterns(); i++)
        {
            var pattern = VPatternDetector.GetDetectedPattern(i);

            SetAngleArranged(AngleSigned(pattern.direction));

            positions = CheckCoordinates(pattern.position / guiScale, tangibleObjectScripts, (int)pattern.userData);
        }
        return positions;
    }

    private float AngleSigned(Vector2 direction)
    {
        var up = new Vector2(0, 1.0f);

        direction.Normalize();
        up.Normalize();

        // Atan2 of the cross and dot products gives the signed angle from up: (1, 0) gives 90
        // degrees and (-1, 0) gives -90.
        var angleInRadians = Mathf.Atan2(direction.x * up.y - direction.y * up.x, Vector2.Dot(direction, up));
        if (Mathf.Abs(angleInRadians) < Mathf.Epsilon)
        {
            return 0f;
        }
        return angleInRadians * Mathf.Rad2Deg;
    }

    private void SetAngleArranged(float angle)
    {
        // Snaps to the nearest multiple of 45 with the sense reversed, then adds 90 and wraps into
        // 0 to 359. For example, 0 becomes 90, 90 becomes 270 and then 0, and -90 becomes 90 and
        // then 180.
        if(angle > - 22.5f && angle <= 22.5f)
        {
            angleObject = 0;
        }
        else if (angle > 22.5f && angle <= 67.5f)
        {
            angleObject = 315;
        }
        else if (angle > 67.5f && angle <= 112.5f)
        {
            angleObject = 270;
        }
        else if (angle > 112.5f && angle <= 157.5f)
        {
            angleObject = 225;
        }
        else if (angle > 157.5f || angle <= -157.5f)
        {
            angleObject = 180;
        }
        else if (angle > -157.5f && angle <= -112.5f)
        {
            angleObject = 135;
        }
        else if (angle > -112.5f && angle <= -67.5f)
        {
            angleObject = 90;
        }
        else if (angle > -67.5f && angle <= -22.5f)
        {
            angleObject = 45;
        }
        angleObject += 90;

        if (angleObject < 0)
        {
            angleObject += 360;
        }

        angleObject %= 360;
    }

    private List<Vector2> CheckCoordinates(Vector2 pos, TangibleObjectScript[] tangibleObjectScripts, int identifier)
    {
        List<Vector2> result = null;
        // Corners of a 2 by 2 square around pos, in the order (min, min), (min, max), (max, max),
        // (max, min); pos (10, 20) gives (9, 19), (9, 21), (11, 21), (11, 19).
        var min = new Vector2(pos.x - 1, pos.y - 1);
        var max = new Vector2(pos.x + 1, pos.y + 1);

        foreach (var script in tangibleObjectScripts)
        {
            result = new List<Vector2>();
            result.Add(new Vector2 (min.x, min.y));
            result.Add(new Vector2(min.x, max.y));
            result.Add(new Vector2(max.x, max.y));
            result.Add(new Vector2(max.x, min.y));
            // Every script receives the same snapped angle; an empty script array leaves result
            // null.
            script._objectRotation = angleObject;
        }
        return result;
    }

    public IEnumerable<Square> GetSquares(TangibleObjectScript[] tangibleObjects)
    {
        List<Square> squares = null;

        var patternsVertices = ObjectsDetection(tangibleObjects);

        // Yields one Square only when exactly four vertices come back; otherwise it returns null
        // rather than an empty list.
        if (patternsVertices != null && patternsVertices.Count == 4)
        {
            squares = new List<Square>();
            squares.Add(new Square(patternsVertices));
        }
        return squares;
    }
}

/*
 * Draws a path as round connector sprites at each added point, joined by line segments, and reuses
 * any connector or segment already at the same spot so that retraced paths add no duplicates. The
 * prefabs and parent container are static: the first instance to wake loads them, and all
 * instances share them. Each AddPoint call joins the new point to the previous point of the same
 * renderer.
 */
using System.Linq;
using UnityEngine;

public class PathRendererScript : MonoBehaviour
{
    public Color LineColor = Color.white;

    /// <summary>
    /// Set through SetWidthAndSize; _drawSize also shifts points along z in AddPoint.
    /// </summary>
    private float _lineWidth;
    private int _drawSize;

    private static Object _pathConnectorPrefab;
    private static GameObject _pathContainer;
    private static Object _lineContainerPrefab;

    private Vector3 _previousPosition;
    /// <summary>
    /// False until the first point, so the first AddPoint draws a connector but no segment.
    /// </summary>
    private bool _wasPreviousPositionChanged;

    void Awake()
    {
        // An existing static container means the prefabs are already loaded, so later instances
        // skip loading.
        if (_pathContainer != null) {
            return;
        }

        _pathConnectorPrefab = Resources.Load("Prefabs/PathConnector");
        _lineContainerPrefab = Resources.Load("Prefabs/LineContainer");

        _pathContainer = new GameObject("Path Container");
    }

    public void SetWidthAndSize(float width, int size)
    {
        _lineWidth = width;
        _drawSize = size;
    }

    /// <summary>
    /// Adds a position to the path
    /// </summary>
    /// <param name="position">The position to add</param>
    public void AddPoint(Vector3 position) {
        // Vector3.back is -z, so each point moves 0.5 - 0.2 * _drawSize toward negative z; for
        // example, 0.3 for size 1.
        position += Vector3.back * (0.5f - _drawSize * 0.2f);

        var scale = new Vector3(_lineWidth, _lineWidth);
        // Connectors sit a further 0.05 toward negative z than the line segments.
        var positionOffset = Vector3.back * 0.05f;

        var currentConnector = CreateOrGetPathConnector(position + positionOffset);
        currentConnector.GetComponent<SpriteRenderer>().color = LineColor;
        currentConnector.transform.localScale = scale;

        if (_wasPreviousPositionChanged)
        {
            // A reused segment is recolored and resized with this renderer's settings.
            var lineRenderer = CreateOrGetLineRenderer(_previousPosition, position);
            lineRenderer.startColor = LineColor;
            lineRenderer.endColor = LineColor;
            lineRenderer.startWidth = _lineWidth;
            lineRenderer.endWidth = _lineWidth;
            // The previous connector is recolored as well, since a newly created connector starts
            // green.
            var previousConnector = CreateOrGetPathConnector(_previousPosition + positionOffset);
            previousConnector.transform.localScale = scale;
            previousConnector.GetComponent<SpriteRenderer>().color = LineColor;
        }
        else
        {
            _wasPreviousPositionChanged = true;
        }

        _previousPosition = position;
    }

    private LineRenderer CreateOrGetLineRenderer(Vector3 positionA, Vector3 positionB) {
        // A LineContainer-tagged object matches when each stored position is near positionA or
        // positionB, so A-to-B and B-to-A find the same segment. Every such object needs a
        // LineContainerScript with Positions set.
        var existingGameObject = GameObject.FindGameObjectsWithTag("LineContainer").FirstOrDefault(container =>
            container.GetComponent<LineContainerScript>().Positions.ToList().TrueForAll(position =>
                MathUtil.Approximately(position, positionA) || MathUtil.Approximately(position, positionB)));

        if (existingGameObject != null)
        {
            return existingGameObject.GetComponent<LineRenderer>();
        }

        var lineContainer = Instantiate(_lineContainerPrefab) as GameObject;
        lineContainer.GetComponent<LineContainerScript>().Positions = new[] { positionA, positionB };
        lineContainer.transform.parent = _pathContainer.transform;

        var lineRenderer = lineContainer.GetComponent<LineRenderer>();
        lineRenderer.SetPosition(0, positionA);
        lineRenderer.SetPosition(1, positionB);

        return lineRenderer;
    }

    /// <summary>
    /// Returns a PathConnector-tagged object within the MathUtil threshold of position, or else
    /// creates one under the shared container, green until the caller recolors it.
    /// </summary>
    private GameObject CreateOrGetPathConnector(Vector3 position)
    {
        var pathConnector =
            GameObject.FindGameObjectsWithTag("PathConnector")
            .FirstOrDefault(connector => MathUtil.Approximately(connector.transform.position, position));

        if (pathConnector != null) {
            return pathConnector;
        }

        pathConnector = Instantiate(_pathConnectorPrefab) as GameObject;
        pathConnector.transform.parent = _pathContainer.transform;
        pathConnector.transform.position = position;
        pathConnector.GetComponent<SpriteRenderer>().color = Color.green;

        return pathConnector;
    }
}

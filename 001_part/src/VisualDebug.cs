using UnityEngine;

public class VisualDebug
{
    /// <summary>
    /// Draw a line in the game.
    /// </summary>
    /// <param name="start">a vector representing the start</param>
    /// <param name="end">a vector representing the end</param>
    public static void DrawLine(Vector3 start, Vector3 end)
    {
        DrawLine(start, end, Color.white);
    }

    /// <summary>
    /// Draw a color line in the game.
    /// </summary>
    /// <param name="start">a vector representing the start</param>
    /// <param name="end">a vector representing the end</param>
    /// <param name="lineColor">the color of the line to draw</param>
    public static void DrawLine(Vector3 start, Vector3 end, Color lineColor, float thickness = 0.02f)
    {
        var lineObject = new GameObject();
        var line = lineObject.AddComponent<LineRenderer>();

        line.useWorldSpace = true;
        line.SetVertexCount(2);
        line.SetWidth(thickness, thickness);

        line.SetPositions(new[] { start, end });

        var lineMaterial = new Material(Shader.Find("Sprites/Default")) { color = lineColor };
        line.material = lineMaterial;
        
        // The line and its material are destroyed after one fixed timestep, so it has to be drawn
        // again every frame to stay visible.
        MonoBehaviour.Destroy(lineObject, Time.fixedDeltaTime);
        MonoBehaviour.Destroy(lineMaterial, Time.fixedDeltaTime);
    }

    /// <summary>
    /// Draw a point in the game.
    /// </summary>
    /// <param name="point">point to draw</param>
    public static void DrawPoint(Vector3 point)
    {
        DrawPoint(point, Color.white);
    }
    
    /// <summary>
    /// Instantiate a given debug objet.
    /// </summary>
    /// <param name="pointPosition">position to instantiate</param>
    public static void DrawPoint(Vector3 pointPosition, Color color, float size = 0.2f)
    {
        // Uses the PathConnector prefab loaded by the static constructor, which must have a
        // SpriteRenderer.
        var point = MonoBehaviour.Instantiate(_pathConnectorPrefab);
        point.transform.position = pointPosition;
        point.name = "Visual Debug Point";
        point.GetComponent<SpriteRenderer>().material.color = color;
        point.transform.localScale = new Vector3(size, size);
        
        // Lasts one fixed timestep, like the lines, with the material copy made above.
        MonoBehaviour.Destroy(point, Time.fixedDeltaTime);
        MonoBehaviour.Destroy(point.GetComponent<SpriteRenderer>().material, Time.fixedDeltaTime);
    }

    /// <summary>
    /// Draw a square in the game
    /// </summary>
    /// <param name="center">center of the square to draw</param>
    /// <param name="size">size of the square to draw</param>
    public static void DrawSquare(Vector3 center, float size)
    {
        DrawSquare(center, size, Color.white);
    }

    /// <summary>
    /// Draw a colored square in the game
    /// </summary>
    /// <param name="center">center of the square to draw</param>
    /// <param name="size">size of the square to draw</param>
    /// <param name="squareColor">color of the square to draw</param>
    public static void DrawSquare(Vector3 center, float size, Color squareColor, float thickness = 0.02f)
    {
        float half = size / 2;
        float otherHalf = -half;

        // Corner names assume y grows downward; only the four edges matter.
        Vector3 topLeft = center + new Vector3(otherHalf, otherHalf);
        Vector3 topRight = center + new Vector3(half, otherHalf);
        Vector3 bottomRight = center + new Vector3(half, half);
        Vector3 bottomLeft = center + new Vector3(otherHalf, half);

        DrawLine(topLeft, topRight, squareColor, thickness);
        DrawLine(topRight, bottomRight, squareColor, thickness);
        DrawLine(bottomRight, bottomLeft, squareColor, thickness);
        DrawLine(bottomLeft, topLeft, squareColor, thickness);
    }

    /// <summary>
    /// Draw a cross in the game
    /// </summary>
    /// <param name="center">center of the cross to draw</param>
    public static void DrawCross(Vector3 center)
    {
        DrawCross(center, Color.white, 1, 0.02f, 0);
    }

    /// <summary>
    /// Draw a colored cross in the game
    /// </summary>
    /// <param name="center">center of the cross to draw</param>
    /// <param name="crossColor">color of the cross to draw</param>
    /// <param name="crossSize">size of the cross to draw</param>
    public static void DrawCross(Vector3 center, Color crossColor, float crossSize = 1.0f, float crossThickness = 0.02f,
        float rotation = 0f)
    {
        float halfSize = crossSize / 2;

        Vector3 up = new Vector3(0, halfSize);
        Vector3 right = new Vector3(halfSize, 0);
        Quaternion crossRotation = Quaternion.Euler(0, 0, rotation);

        // Each arm goes from the centre outward and is rotated around the centre by the given
        // angle.
        DrawLine(center, MathUtil.RotateAroundPoint(center + up, center, crossRotation), crossColor, crossThickness);
        DrawLine(center, MathUtil.RotateAroundPoint(center - up, center, crossRotation), crossColor, crossThickness);
        DrawLine(center, MathUtil.RotateAroundPoint(center + right, center, crossRotation), crossColor, crossThickness);
        DrawLine(center, MathUtil.RotateAroundPoint(center - right, center, crossRotation), crossColor, crossThickness);
    }
    
    private static GameObject _pathConnectorPrefab; // Prefab Path connector instanciable
    
    static VisualDebug()
    {
        // Loaded once, when the class is first used. If the prefab is missing this is null, and
        // DrawPoint fails.
        _pathConnectorPrefab = Resources.Load("Prefabs/PathConnector") as GameObject;
    }
}

/*
 * Holds the four corner points of a square and derives its centre and heading from them. The angle
 * helpers measure a corner's direction from the centre with MathUtil.SignedAngle and add 45 to
 * turn it into a square heading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Square
{
    #region Attributes

    public List<Vector2> Vertices;
    #endregion

    #region Properties

    /// <summary>
    /// Barycenter of square
    /// </summary>
    public Vector2 Center
    {
        get
        {
            // This is the plain average of the corners, divided by 4 to match the count the
            // constructor enforces.
            Vector2 center = Vector2.zero;
            Vertices.ForEach((vertex) => center += vertex);
            return center / 4;
        }
    }

    public Vector2 RightmostVertex
    {
        get
        {
            // This sorts the public Vertices list in place by x, so reading the property reorders
            // the corners.
            Vertices.Sort((vertexA, vertexB) => vertexA.x.CompareTo(vertexB.x));
            return Vertices.Last();
        }
    }

    public int GetClosestRotation(int previousRotation)
    {
        // Looks for the corner nearest to previousRotation - 45, then returns that corner's
        // rounded angle plus 45. For example, with previousRotation 90 it finds a corner at 44.6°
        // and returns 45 + 45 = 90.
        Vector2 vertex = GetVertexClosestToRotation(previousRotation - 45);
        return Mathf.RoundToInt(MathUtil.SignedAngle(Vector2.right, vertex - Center)) + 45;
    }

    public Vector2 GetVertexClosestToRotation(float rotation)
    {
        Vector2 center = Center;
        Vector2 closestVertex = Vertices.First();
        foreach (Vector2 vertex in Vertices.Skip(1))
        {
            float centerToVertexAngle = MathUtil.SignedAngle(Vector2.right, vertex - center),
                centerToClosestVertex = MathUtil.SignedAngle(Vector2.right, closestVertex - center);
            // DeltaAngle wraps around, so 350° and 10° count as 20° apart; the strict < keeps the
            // earlier corner on a tie.
            if (Mathf.Abs(Mathf.DeltaAngle(rotation, centerToVertexAngle))
                < Mathf.Abs(Mathf.DeltaAngle(rotation, centerToClosestVertex)))
            {
                closestVertex = vertex;
            }
        }
        return closestVertex;
    }

    public float RightMostRotation => Mathf.Floor(MathUtil.SignedAngle(Vector2.right, RightmostVertex - Center)) + 45;

    #endregion

    #region Methods

    #region Constructors

    public Square(ICollection<Vector2> vertices)
    {
        if(vertices.Count != 4)
        {
            throw new Exception("A square must be composed of exactly 4 vertices");
        }
        Vertices = vertices.ToList();
    }

    #endregion

    #endregion
}

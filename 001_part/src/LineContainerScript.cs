/*
 * Stores a drawn segment's endpoints so the path renderer can find and reuse it.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineContainerScript : MonoBehaviour
{
    public IEnumerable<Vector3> Positions;
}

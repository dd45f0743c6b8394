/*
 * Computes world-space axis-aligned bounds that cover every renderer on an object and its
 * children. Width and Height read the x and y size of those bounds, so each call recomputes them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameObjectExtensions
{
  public static Bounds Bounds(this GameObject gameObject)
  {
    List<Bounds> boundsList = gameObject.GetComponentsInChildren<Renderer>().ToList()
                             .ConvertAll(input => input.bounds);
    if (boundsList.Count == 0)
    {
      // With no renderers, this returns zero-size bounds at the origin, so Width and Height return
      // 0.
      return new Bounds();
    }
    Bounds firstBound = boundsList.First();
    // Starting from the first renderer, rather than a default Bounds, keeps the origin out of the
    // union.
    Bounds totalBounds = new Bounds(firstBound.center, firstBound.size);
    boundsList.Skip(1).ToList().ForEach(bound => { totalBounds.Encapsulate(bound); });
    return totalBounds;
  }

  public static float Width(this GameObject gameObject)
  {
    return gameObject.Bounds().size.x;
  }

  public static float Height(this GameObject gameObject)
  {
    return gameObject.Bounds().size.y;
  }
}

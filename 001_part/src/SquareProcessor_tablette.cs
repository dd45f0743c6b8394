  /*
   * Turns tablet input into shapes or squares for tangible objects. A click close to an object
   * selects it: the object, its cell color and its screen position are kept in static fields, and
   * later clicks farther away shift that selection one grid cell along or against its rotation. A
   * two-finger twist on the selected object turns it in 45-degree steps. GetForme reports these
   * changes as Forme lists, the object-array GetSquares as a rotated marker Square, and the layer
   * GetSquares finds squares from groups of equally long edges between touches. Setting reinit to
   * true restores the saved color and stops twist tracking.
   */
  using System.Collections.Generic;
  using System.Linq;
  using UnityEngine;
  
  public static class SquareProcessor_tablette {

      /// <summary>
      /// Screen position, taken from Input.mousePosition, where the selected object currently
      /// stands; each step replaces it with the neighbouring cell position, and the marker square
      /// is built around it.
      /// </summary>
      public static Vector3 prevPosition;
      /// <summary>
      /// Color the selected object had before it was turned white; it is written back on the next
      /// click and when reinit is set to true.
      /// </summary>
      static Color oldColor;
      /// <summary>
      /// Currently selected object, null until the first click close enough to an object; every
      /// step and rotation applies to it.
      /// </summary>
      static TangibleObjectScript oldObj = null;
      /// <summary>
      /// Backing flag for reinit, read directly by traitementPc to block twist detection.
      /// </summary>
      static bool valReinit = false;
      /// <summary>
      /// Forty touch-tracking slots, null until initialiserSuivi fills them; constituerNuage and
      /// supprimerForme index into them and need that call first.
      /// </summary>
      static SuiviTouche[] suivi = null;
      /// <summary>
      /// Layer mask stored by the layer GetSquares overload and read by the raycast in
      /// getObjectConcernee.
      /// </summary>
      static LayerMask _layer;
  
      /// <summary>
      /// True from the frame a wide enough two-finger start is recorded until a 45-degree step is
      /// applied or the touch count changes.
      /// </summary>
      static bool rotating = false;
      /// <summary>
      /// Vector from the first touch to the second when tracking began; later frames measure the
      /// twist against it.
      /// </summary>
      static Vector2 startVector;
      /// <summary>
      /// Setting true while an object is selected gives it back its saved color; setting false
      /// changes only the flag, so the white highlight stays.
      /// </summary>
      public static bool reinit {
          get { return valReinit;}
          set {
              if (oldObj != null) {
                  if (value) {
                      oldObj.OccupiedCellColor = oldColor;
                  }
              }
              valReinit = value;
          }
      }
  
      /// <summary>
      /// Routes to the click and twist handling, which works from the object array alone.
      /// </summary>
      public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, TangibleObjectScript[] tangibleObjet) {
          return GetMouseSquare(tangibleObjet);
      }
  
      /// <summary>
      /// Stores the layer for raycasts, then detects squares from the live touches using the
      /// calibration's edge-length range and tolerance.
      /// </summary>
      public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, LayerMask layer) {
          _layer = layer;
          return GetSquares(calibration.Minimum, calibration.Maximum, calibration.Precision);
      }
  
      /// <summary>
      /// Returns null when nothing happened this frame, otherwise a list holding the shape that was
      /// selected, moved or rotated.
      /// </summary>
      public static List<Forme> GetForme(TangibleObjectScript[] tangibleObjet) {
          return traitementPc(tangibleObjet);
      }
  
  
      /// <summary>
      /// Adds a vertex for each slot that has no shape, whose numeroSommet is not -3 and whose x is
      /// positive.
      /// </summary>
      private static void constituerNuage(List<Sommet> horsForme) {
          for (int i = 0 ; i < suivi.Length ; i++){
              if (suivi[i].formeAssocie == null && suivi[i].numeroSommet != -3 && suivi[i].x > 0) {
                  Sommet monSom = new Sommet(suivi[i].x,  suivi[i].y);
                  horsForme.Add(monSom);
              }
          }
      }
  
      /// <summary>
      /// Shapes are matched by hash code rather than by reference, so every slot whose shape hashes
      /// like forme is cleared through detruite.
      /// </summary>
      private static void supprimerForme(Forme forme) {
          for (int i = 0 ; i < suivi.Length ; i++){
              if (suivi[i].formeAssocie != null && suivi[i].formeAssocie.GetHashCode() == forme.GetHashCode()) {
                  suivi[i].detruite();
              }
          }
      }
  
      /// <summary>
      /// Allocates 40 fresh slots, dropping any previous tracking.
      /// </summary>
      private static void initialiserSuivi() {
          suivi = new SuiviTouche[40];
          for (int i = 0 ; i < suivi.Length ; i++) {
              suivi[i] = new SuiviTouche();
          }
      }
  
      /// <summary>
      /// A press with exactly one touch is handled as a click; otherwise a selected object, while
      /// reinit is false, is checked for a two-finger twist, which returns an empty list rather
      /// than null when no step occurs.
      /// </summary>
      private static List<Forme> traitementPc(TangibleObjectScript[] tangibleObjet) {
          if (Input.GetMouseButtonDown(0) && Input.touchCount == 1) {
              return traitementClic(tangibleObjet);
          }
          if (oldObj != null && !valReinit) {
              return detecterRotation();
          }
          return null;
      }
  
      /// <summary>
      /// Rotation spans frames: the first frame with two touches records the start vector, later
      /// frames compare against it, and one step is applied once the fingers have turned more than
      /// 35 degrees. Any frame without exactly two touches resets tracking.
      /// </summary>
      private static List<Forme> detecterRotation() {
          float minStartingDistance = 90;
          float finishingAngle = 35;
          List<Forme> lesF = new List<Forme>();
          if (Input.touchCount == 2) {
              if (!rotating){
  
                  // First touch position
                  startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                  // Comparing squared lengths avoids a square root. The two fingers must start
                  // more than 90 screen units apart before a twist is tracked.
                  rotating = startVector.sqrMagnitude > minStartingDistance * minStartingDistance;
              }
              else {
  
                  Vector2 endVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                  float angleInBetween = Vector2.Angle(startVector, endVector);
  
                      
                  // The Vector2 operands convert to Vector3 with z 0, so cross.z is start.x*end.y
                  // - start.y*end.x, positive for a counter-clockwise turn. Example: start
                  // (100,0), end (80,80) gives an angle of 45 and cross.z 8000, so the rotation
                  // goes up by 45.
                  Vector3 cross = Vector3.Cross(startVector, endVector);
                  if (angleInBetween > finishingAngle) {
                      if (cross.z > 0)
                      {
                          // Adding 45 modulo 360 keeps a rotation that starts on a multiple of 45
                          // within 0..315; clearing rotating makes the next step need a new start
                          // vector.
                          oldObj._objectRotation = (oldObj._objectRotation + 45) % 360;
                          lesF.Add(oldObj.Forme);
                          rotating = false;
                      }
                      else if (cross.z < 0)
                      {
                          // Adding 315 modulo 360 is a 45-degree step the other way without going
                          // negative: 0 becomes 315.
                          oldObj._objectRotation = (oldObj._objectRotation + 315) % 360;
                          lesF.Add(oldObj.Forme);
                          rotating = false;
                      }
                  }
              }
          }
          else
          {
              rotating = false;
          }
          return lesF;
      }
      
      /// <summary>
      /// Resolves a click against the objects: very close selects, fairly close only reports the
      /// shape, and anything farther steps the selected object one cell.
      /// </summary>
      private static List<Forme> traitementClic(TangibleObjectScript[] tangibleObjet) {
  
          // The previous highlight is removed first, so at most one object shows white.
          if (oldObj != null) {
              oldObj.OccupiedCellColor = oldColor;
          }
          List<Forme>  lesF = new List<Forme>();
  
          Vector3 prevPos = Input.mousePosition;
  
          
          Vector3 pos = new Vector3(prevPos.x, prevPos.y, 0);
          // The screen point is converted to world space and given the first object's z, so the
          // distance tests compare positions in one plane; the array must not be empty.
          Vector3 mousePos = Camera.main.ScreenToWorldPoint(pos);
          mousePos.z = tangibleObjet[0].transform.position.z; //The distance between the camera and object
          
          float seuil1 = 1.7f, seuil2 = 0.5f, seuil3 = 0.9f;
          int i = 0;
          // Stops at the first object in array order within seuil1 (1.7), not at the nearest one.
          for (; i < tangibleObjet.Length && Vector3.Distance(mousePos, tangibleObjet[i].transform.position)  > seuil1 ; i++) ;
          if (i >= tangibleObjet.Length) {
              return null;
          }
  
          if (Vector3.Distance(mousePos, tangibleObjet[i].transform.position)  > seuil1 && reinit) {
              return null;
          }
          List<Forme> lesFormes = new List<Forme>();
          
  
          // Within 0.5 the object is selected: the click's screen position becomes prevPosition,
          // its color is saved and replaced by white, and reinit is cleared through its setter.
          if (Vector3.Distance(mousePos, tangibleObjet[i].transform.position) < seuil2) {
              prevPosition = prevPos;
              oldObj = tangibleObjet[i];
              oldObj.Simul = true;
              oldColor = tangibleObjet[i].OccupiedCellColor;
              tangibleObjet[i].OccupiedCellColor = Color.white;
              tangibleObjet[i].DefaultColor = false;
              // The marker angle is the object's rotation plus 225, modulo 360; rotation 90 gives
              // 315.
              _fakeSquareRotation = (tangibleObjet[i]._objectRotation + 225) % 360;
              reinit = false;
              lesFormes.Add(tangibleObjet[i].Forme);
              return lesFormes;
          }
          else if (Vector3.Distance(mousePos, tangibleObjet[i].transform.position) < seuil3) {
              lesFormes.Add(tangibleObjet[i].Forme);
              return lesFormes;
          }
          else {
              // Farther clicks only step an existing selection.
              if (oldObj == null) {
                  return null;
              }
  
              float size = GridScript.cellSize;
  
              

              TangibleObjectScript objetSelectionne = oldObj;
  
              Vector3 rightPos = new Vector3();
              Vector3 leftPos = new Vector3();
              // rightPos is one cell from prevPosition in the direction of the rotation angle and
              // leftPos one cell the opposite way; diagonal angles move by size on both axes. A
              // rotation outside the eight listed values leaves both at the origin.
              switch (objetSelectionne._objectRotation)
              {
                  case 0:
                      rightPos = new Vector3(prevPosition.x + size, prevPosition.y, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x - size, prevPosition.y, prevPosition.z);
                      break;
                  case 45:
                      rightPos = new Vector3(prevPosition.x + size, prevPosition.y + size, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x - size, prevPosition.y - size, prevPosition.z);
                      break;
                  case 90:
                      rightPos = new Vector3(prevPosition.x, prevPosition.y + size, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x, prevPosition.y - size, prevPosition.z);
                      break;
                  case 135:
                      rightPos = new Vector3(prevPosition.x - size, prevPosition.y + size, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x + size, prevPosition.y - size, prevPosition.z);
                      break;
                  case 180:
                      rightPos = new Vector3(prevPosition.x - size, prevPosition.y, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x + size, prevPosition.y, prevPosition.z);
                      break;
                  case 225:
                      rightPos = new Vector3(prevPosition.x - size, prevPosition.y - size, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x + size, prevPosition.y + size, prevPosition.z);
                      break;
                  case 270:
                      rightPos = new Vector3(prevPosition.x, prevPosition.y - size, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x, prevPosition.y + size, prevPosition.z);
                      break;
                  case 315:
                      rightPos = new Vector3(prevPosition.x + size, prevPosition.y - size, prevPosition.z);
                      leftPos = new Vector3(prevPosition.x - size, prevPosition.y + size, prevPosition.z);
                      break;
              }
              // On met tout à 0 pour n'avoir la distance que en 2D (on se doute bien que y'a pas de 4ème dimension lol)
              rightPos.z = 0;
              prevPos.z = 0;
              // A click within one cell of rightPos steps forward, any other click steps back.
              // Example: rotation 90, prevPosition (100,200), size 50 gives rightPos (100,250); a
              // click at (110,240) is about 14 away, so the object moves to (100,250).
              if (Vector3.Distance(prevPos, rightPos) < size) {
                  List<Sommet> lesS = objetSelectionne.Forme.lesSommets;
                  Vector3 anciennePosition = prevPosition;
                  prevPosition = rightPos;
                  // The shape's vertices are translated by the vector from the old to the new
                  // position, giving a new Forme that keeps the original object's number.
                  Forme f = new Forme(SommetsUtil.opTranslation(lesS, new Vecteur(new Sommet(anciennePosition.x,  anciennePosition.y),new Sommet(prevPosition.x,  prevPosition.y))));
                  f.numeroObjet = objetSelectionne.formeOrigine.numeroObjet;
                  lesF.Add(f);
              }
              else {
                  List<Sommet> lesS = objetSelectionne.Forme.lesSommets;
                  Vector3 anciennePosition = prevPosition;
                  prevPosition = leftPos;
                  Forme f = new Forme(SommetsUtil.opTranslation(lesS, new Vecteur(new Sommet(anciennePosition.x,  anciennePosition.y),new Sommet(prevPosition.x,  prevPosition.y))));
                  f.numeroObjet = objetSelectionne.formeOrigine.numeroObjet;
                  lesF.Add(f);
              }
              
              
              return lesF;
          }
      }
      
      /// <summary>
      /// Same selection and stepping as traitementClic, but the output is a marker square around
      /// prevPosition instead of a shape, and twist handling runs on every frame, not only on a
      /// click.
      /// </summary>
      private static IEnumerable<Square> GetMouseSquare(TangibleObjectScript[] tangibleObjet) {
          List<Square> squares = new List<Square>();
  
          if (Input.GetMouseButtonDown(0)) {
              if (oldObj != null) {
                  oldObj.OccupiedCellColor = oldColor;
              }
              float radius = 1.7f, distanceMin = 0.9f;
              Vector3 prevPos = Input.mousePosition;
              Vector3 pos = new Vector3(prevPos.x, prevPos.y, 0);
              Vector3 mousePos = Camera.main.ScreenToWorldPoint(pos);
              mousePos.z = tangibleObjet[0].transform.position.z; //The distance between the camera and object
  
              
              // On Android and iOS players the thresholds widen to a radius of 3.1 and a selection
              // distance of 1.1.
              if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                  radius = 3.1f; distanceMin = 1.1f;
              }
              // numObjetProche starts past the array end as a no-object marker and distanceMini at
              // 15; the loop keeps the nearest object inside radius.
              int i = 0, numObjetProche = tangibleObjet.Length + 1;
              float distanceMini = 15;
              for (; i < tangibleObjet.Length ; i++) {
                  float distance = Vector3.Distance(mousePos, tangibleObjet[i].transform.position);
                  if (distance < radius && distance < distanceMini) {
                      distanceMini = distance;
                      numObjetProche = i;
                  }
              }
              i = numObjetProche;
              if (i >= tangibleObjet.Length) {
                  return squares;
              }
              // While reinit is set, clicks neither select nor move anything.
              if (reinit) {
                  return squares;
              }
              // Close enough: select as in traitementClic and return an empty list, since the
              // marker appears only after a step or a twist.
              if (distanceMini < distanceMin) {
                  prevPosition = prevPos;
                  oldObj = tangibleObjet[i];
                  oldObj.Simul = true;
                  oldColor = tangibleObjet[i].OccupiedCellColor;
                  tangibleObjet[i].OccupiedCellColor = Color.white;
                  tangibleObjet[i].DefaultColor = false;
                  _fakeSquareRotation = (tangibleObjet[i]._objectRotation + 225) % 360;
                  reinit = false;
                  return squares;
              }
              else {
                  if (oldObj == null) {
                      return squares;
                  }
  
                  float size = GridScript.cellSize;
  
                  TangibleObjectScript objetSelectionne = oldObj;
  
                  Vector3 rightPos = new Vector3();
                  Vector3 leftPos = new Vector3();
                  switch (objetSelectionne._objectRotation)
                  {
                      case 0:
                          rightPos = new Vector3(prevPosition.x + size, prevPosition.y, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x - size, prevPosition.y, prevPosition.z);
                          break;
                      case 45:
                          rightPos = new Vector3(prevPosition.x + size, prevPosition.y + size, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x - size, prevPosition.y - size, prevPosition.z);
                          break;
                      case 90:
                          rightPos = new Vector3(prevPosition.x, prevPosition.y + size, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x, prevPosition.y - size, prevPosition.z);
                          break;
                      case 135:
                          rightPos = new Vector3(prevPosition.x - size, prevPosition.y + size, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x + size, prevPosition.y - size, prevPosition.z);
                          break;
                      case 180:
                          rightPos = new Vector3(prevPosition.x - size, prevPosition.y, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x + size, prevPosition.y, prevPosition.z);
                          break;
                      case 225:
                          rightPos = new Vector3(prevPosition.x - size, prevPosition.y - size, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x + size, prevPosition.y + size, prevPosition.z);
                          break;
                      case 270:
                          rightPos = new Vector3(prevPosition.x, prevPosition.y - size, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x, prevPosition.y + size, prevPosition.z);
                          break;
                      case 315:
                          rightPos = new Vector3(prevPosition.x + size, prevPosition.y - size, prevPosition.z);
                          leftPos = new Vector3(prevPosition.x - size, prevPosition.y + size, prevPosition.z);
                          break;
                  }
                  // On met tout à 0 pour n'avoir la distance que en 2D (on se doute bien que y'a pas de 4ème dimension lol)
                  rightPos.z = 0;
                  prevPos.z = 0;
                  // Same forward or back choice as traitementClic; only prevPosition changes, and
                  // no translated shape is built here.
                  if (Vector3.Distance(prevPos, rightPos) < size) {
                      prevPosition = rightPos;
                  }
                  else {
                      prevPosition = leftPos;
                  }
                  // Four points at FakeSquareExtent along the axes form a diamond around
                  // prevPosition. They pass through MathUtil.RotateAroundPoint with a z rotation
                  // of _fakeSquareRotation and are flattened to 2D.
                  Quaternion rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
                  List<Vector2> vertices = new List<Vector3>()
                  {
                      prevPosition + Vector3.right * FakeSquareExtent,
                      prevPosition + Vector3.up * FakeSquareExtent,
                      prevPosition + Vector3.left * FakeSquareExtent,
                      prevPosition + Vector3.down * FakeSquareExtent,
                  }.ConvertAll(corner => MathUtil.RotateAroundPoint(corner, prevPosition, rotation)).ConvertAll(corner => new Vector2(corner.x, corner.y));
                  squares.Add(new Square(vertices));
              }
  
              
              
          }
          // The twist handling below runs on every frame with a selection, but not while reinit is
          // set.
          if (reinit) {
              return squares;
          }
          if (oldObj != null) {
              
  
              // The start spread of 90 matches detecterRotation, but the turn threshold here is
              // only 20 degrees.
              float seuilL = 90, seuilF = 20;
  
              if (Input.touchCount == 2) {
                  if (!rotating){
  
                      // First touch position
                      startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                      rotating = startVector.sqrMagnitude > seuilL * seuilL;
                  }
                  else {
  
                      Vector2 endVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                      float angleInBetween = Vector2.Angle(startVector, endVector);
  
                      
                      Vector3 cross = Vector3.Cross(startVector, endVector);
                      // The object and the marker rotate together and are both reduced modulo 360
                      // afterwards, so the marker keeps its 225 offset.
                      if (angleInBetween > seuilF) {
                          if (cross.z > 0)
                          {
                              oldObj.Simul = true;
                              oldObj._objectRotation += 45;
                              _fakeSquareRotation += 45;
                              rotating = false;
                          }
                          else if (cross.z < 0)
                          {
                              oldObj.Simul = true;
                              oldObj._objectRotation += 315;
                              _fakeSquareRotation += 315;
                              rotating = false;
                          }
                          oldObj._objectRotation = oldObj._objectRotation % 360;
                          _fakeSquareRotation = _fakeSquareRotation % 360;
  
                          Quaternion rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
                          List<Vector2> vertices = new List<Vector3>()
                          {
                              prevPosition + Vector3.right * FakeSquareExtent,
                              prevPosition + Vector3.up * FakeSquareExtent,
                              prevPosition + Vector3.left * FakeSquareExtent,
                              prevPosition + Vector3.down * FakeSquareExtent,
                          }.ConvertAll(corner => MathUtil.RotateAroundPoint(corner, prevPosition, rotation)).ConvertAll(corner => new Vector2(corner.x, corner.y));
                          squares.Add(new Square(vertices));
                      }
                  }
              }
              else {
                  // Without two touches the marker angle is derived again from the object's
                  // rotation, and tracking resets.
                  _fakeSquareRotation = (oldObj._objectRotation + 225) % 360;
                  rotating = false;
              }
          }
  
          return squares;
      }
      
      /// <summary>
      /// Distance from the marker's center to each corner before rotation, in the same units as
      /// prevPosition.
      /// </summary>
      private static float FakeSquareExtent = 42;
      /// <summary>
      /// Marker rotation in degrees: the object's rotation plus 225, modulo 360, set on selection
      /// and on every frame without a twist.
      /// </summary>
      private static float _fakeSquareRotation = 45;
  
      
  
      /// <summary>
      /// Casts from the camera through prevPosition on the stored layer and returns the
      /// TangibleObjectScript of the first sorted hit, or null when nothing is hit.
      /// </summary>
      private static TangibleObjectScript getObjectConcernee() {
          var ray = Camera.main.ScreenPointToRay(prevPosition);
  
          List<RaycastHit2D> hits = Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity, _layer).ToList();
  
          if (hits.Count == 0) {
              return null;
          }
          // Hits are ordered by how close each hit point lies to its own object's transform
          // position.
          hits.Sort(new RaycastHitDistanceComparer());
          return hits.First().transform.gameObject.GetComponent<TangibleObjectScript>();
      }
  
      /// <summary>
      /// Orders 2D hits by the distance from the hit point to the hit object's position, smallest
      /// first.
      /// </summary>
      internal class RaycastHitDistanceComparer : IComparer<RaycastHit2D> {
          public int Compare(RaycastHit2D hitA, RaycastHit2D hitB) {
              var distA = Vector3.Distance(hitA.point, hitA.transform.position);
              var distB = Vector3.Distance(hitB.point, hitB.transform.position);
              return distA.CompareTo(distB);
          }
      }
  
      /// <summary>
      /// Finds squares formed by touches. Each touch pair within the length range is an edge, edges
      /// of similar length are grouped, each group's endpoints are tried four at a time, and the
      /// results are pruned to one square per four distinct vertices.
      /// </summary>
      private static IEnumerable<Square> GetSquares(float minEdgeLength, float maxEdgeLength, float precision) {
          List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float>> edges = new List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float>>();
          // Each pair from Choose(2) becomes an edge only if its length lies within
          // [minEdgeLength, maxEdgeLength], both ends included.
          foreach (var touchPair in Input.touches.Choose(2)) {
              Vector2 position = new Vector2(touchPair[0].position.x, touchPair[0].position.y);
              Vector2 otherPosition = new Vector2(touchPair[1].position.x, touchPair[1].position.y);
              float distance = Vector2.Distance(position, otherPosition);
              if (minEdgeLength <= distance && distance <= maxEdgeLength) {
                  edges.Add(new KeyValuePair<KeyValuePair<Vector2, Vector2>, float> (new KeyValuePair<Vector2, Vector2>(position, otherPosition), distance));
              }
          }
          // Sorting by length makes edges of similar length sit next to each other.
          edges.Sort((a, b) => a.Value.CompareTo(b.Value));
          int edgesKeeped = 0;
          List<int> edgesGroupBySize = new List<int>();
          // Each pass takes the first unchecked edge and counts the run of edges within precision
          // of its length; the list is sorted, so FindLastIndex marks where that run ends. Runs of
          // at least 4 are kept, shorter runs are removed, and the loop ends once every remaining
          // edge is kept. Example with precision 3: lengths 100, 101, 102, 103, 150, 151 give one
          // group of 4, and 150 and 151 are dropped.
          while (edgesKeeped != edges.Count) {
              var edgesCount = edges.FindLastIndex(e => Mathf.Abs(e.Value - edges[edgesKeeped].Value) <= precision) - edgesKeeped + 1;
              if (edgesCount >= 4) {
                  edgesKeeped += edgesCount;
                  edgesGroupBySize.Add(edgesCount);
              } else {
                  edges.RemoveRange(edgesKeeped, edgesCount);
              }
          }
          List<Square> squares = new List<Square>();
          int edgesDone = 0;
          // edgesDone tracks where each group starts in the filtered edge list.
          foreach (var edgesGroupSize in edgesGroupBySize) {
              HashSet<Vector2> vertices = new HashSet<Vector2>();
              for (int i = edgesDone; i < edgesDone + edgesGroupSize; i++) {
                  var edge = edges[i].Key;
                  vertices.Add(edge.Key);
                  vertices.Add(edge.Value);
              }
              // Each four-vertex combination is a candidate; with exactly four distinct endpoints
              // it is accepted without checks.
              foreach (var potentialVertices in vertices.ToArray().Choose(4)) {
                  bool constraintsMakeSquare = true;
                  if (vertices.Count != 4) {//special case where each edges group can make several squares
                      var indexSortedByDistance = new List<int>();
                      for (int i = 1; i < 4; i++) indexSortedByDistance.Add(i);
                      // The other three vertices are sorted by distance from vertex 0; in a square
                      // the first two are sides and the last is the diagonal.
                      indexSortedByDistance.Sort((u, v) => Vector2.Distance(potentialVertices[0], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[0], potentialVertices[v])));
                      int firstIndex = indexSortedByDistance[0];
                      var indexSecondSortedByDistance = new List<int>();
                      for (int i = 0; i < 4; i++) {
                          if (i != firstIndex) {
                              indexSecondSortedByDistance.Add(i);
                          }
                      }
                      // This list still holds firstIndex itself at distance zero, so element 1 is
                      // the vertex nearest to firstIndex.
                      indexSecondSortedByDistance.Sort((u, v) => Vector2.Distance(potentialVertices[firstIndex], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[firstIndex], potentialVertices[v])));
                      // Three tests, each within precision: the two sides from vertex 0 are equal,
                      // the distance between those two neighbours equals the diagonal from vertex
                      // 0, and firstIndex's nearest other vertex is as far as the first side.
                      // Example: a 100-unit square gives 100, 100 and 141 from vertex 0, and 141
                      // between the neighbours.
                      constraintsMakeSquare = Mathf.Abs(Vector2.Distance(potentialVertices[0], potentialVertices[firstIndex]) - Vector2.Distance(potentialVertices[0], potentialVertices[indexSortedByDistance[1]])) <= precision && Mathf.Abs(Vector2.Distance(potentialVertices[firstIndex], potentialVertices[indexSortedByDistance[1]]) - Vector2.Distance(potentialVertices[0], potentialVertices[indexSortedByDistance[2]])) <= precision && Mathf.Abs(Vector2.Distance(potentialVertices[0], potentialVertices[firstIndex]) - Vector2.Distance(potentialVertices[firstIndex], potentialVertices[indexSecondSortedByDistance[1]])) <= precision;
                  }
                  if (constraintsMakeSquare) {
                      squares.Add(new Square(potentialVertices));
                  }
              }
              edgesDone += edgesGroupSize;
          }
          // Counts how many accepted squares each vertex belongs to.
          Dictionary<Vector2, int> vertexOccurrenceCount = new Dictionary<Vector2, int>();
          foreach (var vertex in squares.SelectMany(square => square.Vertices)) {
              if (!vertexOccurrenceCount.ContainsKey(vertex)) {
                  vertexOccurrenceCount.Add(vertex, 0);
              }
              vertexOccurrenceCount[vertex]++;
          }
          // Integer division: 10 distinct vertices give 2. When the number of accepted squares
          // differs, they are sorted by the summed counts of their vertices and at most that many
          // of the least shared are kept.
          var pieceCount = vertexOccurrenceCount.Keys.Count / 4;
          if (squares.Count != pieceCount) {
              squares.Sort((squareA, squareB) => {
                  var overlapA = squareA.Vertices.ConvertAll(vertex => vertexOccurrenceCount[vertex]).Sum();
                  var overlapB = squareB.Vertices.ConvertAll(vertex => vertexOccurrenceCount[vertex]).Sum();
                  return overlapA.CompareTo(overlapB);
              });
              squares = squares.Take(pieceCount).ToList();
          }
          return squares;
      }
  }

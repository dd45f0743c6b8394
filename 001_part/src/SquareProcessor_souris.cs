/*
 * Simulates tangible objects with the mouse and separately detects squares formed by touch points.
 * A click within 0.5 world units of an object selects it, saves its colour and highlights it
 * white; later clicks further out move a saved screen position one grid cell along the selected
 * object's orientation, and the mouse wheel turns the selection by 45 degrees. GetForme reports
 * the resulting shapes, while the tangible-object GetSquares overload turns the same state into
 * one rotated fake Square. Both paths change the shared position, selection and rotation fields,
 * so calling both in one frame applies a click step or wheel turn twice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SquareProcessor_souris {

	/// <summary>
	/// Distance from the fake square's centre to each corner, in the screen units of prevPosition;
	/// with the initial 45 degree rotation this gives an axis-aligned square of side about 59.4.
	/// </summary>
	private const float FakeSquareExtent = 42.0f;

	/// <summary>
	/// Screen position (from Input.mousePosition) of the selected object's simulated location; it
	/// is (0,0,0) until the first selection.
	/// </summary>
	public static Vector3 prevPosition;
	/// <summary>
	/// Colour the selected object had before it was highlighted white, written back on the next
	/// click or when reinit is set to true.
	/// </summary>
	private static Color oldColor;

	/// <summary>
	/// Currently selected object, or null before any selection; it is never cleared here.
	/// </summary>
	private static TangibleObjectScript oldObj;

	private static bool valReinit = false;

	private static SuiviTouche[] suivi;

    /// <summary>
    /// Rotation of the fake square in degrees; wheel steps add to it without wrapping, which
    /// Quaternion.Euler accepts.
    /// </summary>
    private static float _fakeSquareRotation = 45.0f;

	public static bool reinit {
		get { return valReinit; }
		// Setting true while an object is selected restores its saved colour; setting false only
		// stores the flag.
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
	/// Mouse simulation path: the calibration is ignored and one fake square is built from the
	/// click and wheel state.
	/// </summary>
	public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, TangibleObjectScript[] tangibleObjet) {
		return GetMouseSquare (tangibleObjet);
	}

	/// <summary>
	/// Layer mask used by getObjectConcernee; it is only assigned by the touch overload below.
	/// </summary>
	private static LayerMask _layer;
	/// <summary>
	/// Touch path: stores the layer, then searches the current touches for squares using the
	/// calibration's edge limits and precision.
	/// </summary>
	public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, LayerMask layer) {
		_layer = layer;
		return GetSquares(calibration.Minimum, calibration.Maximum, calibration.Precision);
	}

	/// <summary>
	/// Returns null when there was no click and nothing is selected, and an empty list when
	/// something is selected but the wheel did not move.
	/// </summary>
	public static List<Forme> GetForme(TangibleObjectScript[] tangibleObjet){
		return traitementPc (tangibleObjet);
	}

	/// <summary>
	/// Collects into horsForme the tracked touches that have no shape, are not marked -3 and have a
	/// positive x; suivi must have been created by initialiserSuivi first.
	/// </summary>
	private static void constituerNuage(List<Sommet> horsForme) {
		for (int i = 0; i < suivi.Length; i++) {
			if (suivi [i].formeAssocie == null && suivi [i].numeroSommet != -3 && suivi [i].x > 0) {
				Sommet pt = new Sommet (suivi [i].x, suivi [i].y);
				horsForme.Add (pt);
			}
		}
	}

	private static void supprimerForme(Forme forme) {
		for (int i = 0; i < suivi.Length; i++) {
			// Shapes are matched by hash code, so every tracked touch whose shape hashes like
			// forme is destroyed.
			if (suivi [i].formeAssocie != null && suivi [i].formeAssocie.GetHashCode () == forme.GetHashCode ()) {
				suivi [i].detruite ();
			}
		}
	}

	/// <summary>
	/// Creates 40 fresh tracking slots, discarding any earlier tracking state.
	/// </summary>
	private static void initialiserSuivi() {
		suivi = new SuiviTouche[40];
		for (int i=0; i<suivi.Length; i++) {
			suivi [i] = new SuiviTouche ();
		}
	}

	private static List<Forme> traitementPc(TangibleObjectScript[] tangibleObjet) {
		if (Input.GetMouseButtonDown (0)) {
			return traitementClic(tangibleObjet);
		} else if (oldObj != null) {
			return detecterRotation ();
		}
		return null;
	}

	/// <summary>
	/// Wheel up adds 45 and wheel down adds 315, which is minus 45 modulo 360: rotation 0 turned
	/// down becomes 315.
	/// </summary>
	private static List<Forme> detecterRotation() {
		List<Forme> listeForme = new List<Forme> ();
		float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
		if (scrollDelta > 0.0f) {
			oldObj._objectRotation = (oldObj._objectRotation+45)%360;
			listeForme.Add (oldObj.Forme);
		} else if (scrollDelta < 0.0f) {
			oldObj._objectRotation = (oldObj._objectRotation+315)%360;
			listeForme.Add (oldObj.Forme);
		}
		return listeForme;
	}

	/// <summary>
	/// On a click, chooses between selecting an object, reporting a nearby object's shape, or
	/// stepping the selected object by one cell.
	/// </summary>
	private static List<Forme> traitementClic(TangibleObjectScript[] tangibleObjet) {
		if (oldObj != null) {
			// The previous highlight is undone first, so at most one object shows white.
			oldObj.OccupiedCellColor = oldColor;
		}
		Vector3 mousePosition = Input.mousePosition;
		Vector3 screenPoint = new Vector3 (mousePosition.x, mousePosition.y, 0);
		Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(screenPoint);
		// Uses the first object's depth so the search below measures distance in its plane; the
		// array must not be empty.
		mouseWorldPos.z = tangibleObjet [0].transform.position.z;
		int i = 0;
		// Linear search for the first object within 1.7 world units; if several are that close,
		// array order decides, not proximity.
		while (i < tangibleObjet.Length && Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) > 1.7f) {
			i++;
		}
		if (i >= tangibleObjet.Length) {
			return null;
		}
		if (Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) > 1.7f && reinit) {
			return null;
		}
		//si un précédent a été posé dans grille mais un nouveau à sélectionner de la table
		List<Forme> listeForme = new List<Forme> ();
		// Clicking within 0.5 units selects the object: its colour is saved, it is drawn white and
		// the fake square rotation becomes objectRotation plus 225, for example 90 gives 315.
		if (Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) < 0.5f) {
            //déplacement d'un forme
			prevPosition = mousePosition;
			oldObj = tangibleObjet [i];
			oldObj.Simul = true;
            oldColor = tangibleObjet[i].OccupiedCellColor;
			tangibleObjet [i].OccupiedCellColor = Color.white;
			tangibleObjet [i].DefaultColor = false;
            _fakeSquareRotation = (tangibleObjet[i]._objectRotation + 225) % 360;
            reinit = false;
			listeForme.Add (tangibleObjet [i].Forme);
			return listeForme;
		} else if (Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) < 0.9f) {
			listeForme.Add (tangibleObjet [i].Forme);
			return listeForme;
		} else {
			// Beyond 0.9 units the click is read as a step of the selected object, so nothing
			// happens without a selection.
			if (oldObj == null) {
				return null;
			}
			// The cell size is added to screen coordinates here, so one step moves the saved
			// position by cellSize pixels.
			int size = GridScript.cellSize;
			//initialisation des deux nouveaux points en fonction de l'ancien
			TangibleObjectScript objetSelectionne = oldObj;
			Vector3 nvPos1 = new Vector3();
			Vector3 nvPos2 = new Vector3();
			// Builds the two neighbours one cell away along the object's orientation; with size 30
			// at rotation 90 and prevPosition (100,200) they are (100,230) and (100,170). A
			// rotation outside these eight values leaves both at the origin.
			switch (objetSelectionne._objectRotation){
			case 0:
				nvPos1 = new Vector3 (prevPosition.x + size, prevPosition.y, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x - size, prevPosition.y, prevPosition.z);
				break;
			case 45: 
				nvPos1 = new Vector3 (prevPosition.x + size, prevPosition.y + size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x - size, prevPosition.y - size, prevPosition.z);
				break;
			case 90: 
				nvPos1 = new Vector3 (prevPosition.x, prevPosition.y + size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x, prevPosition.y - size, prevPosition.z);
				break;
			case 135: 
				nvPos1 = new Vector3 (prevPosition.x - size, prevPosition.y + size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x + size, prevPosition.y - size, prevPosition.z);
				break;
			case 180: 
				nvPos1 = new Vector3 (prevPosition.x - size, prevPosition.y, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x + size, prevPosition.y, prevPosition.z);
				break;
			case 225: 
				nvPos1 = new Vector3 (prevPosition.x - size, prevPosition.y - size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x + size, prevPosition.y + size, prevPosition.z);
				break;
			case 270: 
				nvPos1 = new Vector3 (prevPosition.x, prevPosition.y - size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x, prevPosition.y + size, prevPosition.z);
				break;
			case 315: 
				nvPos1 = new Vector3 (prevPosition.x + size, prevPosition.y - size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x - size, prevPosition.y + size, prevPosition.z);
				break;
			}
			nvPos1.z = 0;
			mousePosition.z = 0;
			//Test pour savoir quel point est le plus proche du click.
			if (Vector3.Distance(mousePosition, nvPos1) < size) {
				List<Sommet> nouvelleListe = objetSelectionne.Forme.lesSommets;
				Vector3 anciennePosition = prevPosition;
				prevPosition = nvPos1;
				// The shape's vertices are translated by the old-to-new offset, and the new shape
				// keeps the object number of the original shape.
				Forme localForme =new Forme(SommetsUtil.opTranslation(nouvelleListe, new Vecteur(new Sommet(anciennePosition.x, anciennePosition.y), new Sommet(prevPosition.x, prevPosition.y))));
				localForme.numeroObjet = objetSelectionne.formeOrigine.numeroObjet;
				listeForme.Add(localForme);
			} else {
				List<Sommet> nouvelleListe = objetSelectionne.Forme.lesSommets;
				Vector3 anciennePosition = prevPosition;
				prevPosition = nvPos2;
				Forme localForme =new Forme (SommetsUtil.opTranslation (nouvelleListe, new Vecteur (new Sommet (anciennePosition.x, anciennePosition.y), new Sommet (prevPosition.x, prevPosition.y))));
				localForme.numeroObjet = objetSelectionne.formeOrigine.numeroObjet;
				listeForme.Add(localForme);
			}
			return listeForme;
		}
	}

	/// <summary>
	/// Follows the same click rules as traitementClic but has no 0.5 to 0.9 case, so every click
	/// from 0.5 to 1.7 units with a selection performs a step.
	/// </summary>
	private static IEnumerable<Square> GetMouseSquare(TangibleObjectScript[] tangibleObjet) { 
        // return a fake square, whose center is at the mouse position and whose rotation changes with the mouse wheel
		List<Square> results = new List<Square>();

		if (Input.GetMouseButtonDown (0)) {
			if (oldObj != null) {
				oldObj.OccupiedCellColor = oldColor;
			}
			Vector3 mousePosition = Input.mousePosition;
			Vector3 screenPoint = new Vector3 (mousePosition.x, mousePosition.y, 0);
			Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(screenPoint);
			// Uses the first object's depth so the search measures distance in its plane; an empty
			// array fails here.
			mouseWorldPos.z = tangibleObjet [0].transform.position.z;
			int i = 0;
			while (i < tangibleObjet.Length && Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) > 1.7f) {
				i++;
			}
			if (i >= tangibleObjet.Length) {
				return results;
			}
			// Selecting an object returns no square for that frame; the fake square appears from
			// the next call on.
			if (Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) > 1.7f && reinit) {
				return results;
			}
			//si un précédent a été posé dans grille mais un nouveau à sélectionner de la table
			if (Vector3.Distance (mouseWorldPos, tangibleObjet [i].transform.position) < 0.5f) {
                //déplacement d'un forme
				prevPosition = mousePosition;
				oldObj = tangibleObjet [i];
				oldObj.Simul = true;
                oldColor = tangibleObjet[i].OccupiedCellColor;
				tangibleObjet [i].OccupiedCellColor = Color.white;
				tangibleObjet [i].DefaultColor = false;
                _fakeSquareRotation = (tangibleObjet[i]._objectRotation + 225) % 360;
				reinit = false;
				return results;
			}
			// Steps need a selection; otherwise the click yields no square.
			if (oldObj == null) {
				return results;
			}
			// Cell size is applied in screen pixels, like prevPosition; for rotation 0 and size 30
			// the candidates are 30 pixels right and left of the saved position.
			int size = GridScript.cellSize;
			//initialisation des deux nouveaux points en fonction de l'ancien
			TangibleObjectScript objetSelectionne = oldObj;
			Vector3 nvPos1 = new Vector3();
			Vector3 nvPos2 = new Vector3();
			switch (objetSelectionne._objectRotation){
			case 0:
				nvPos1 = new Vector3 (prevPosition.x + size, prevPosition.y, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x - size, prevPosition.y, prevPosition.z);
				break;
			case 45: 
				nvPos1 = new Vector3 (prevPosition.x + size, prevPosition.y + size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x - size, prevPosition.y - size, prevPosition.z);
				break;
			case 90: 
				nvPos1 = new Vector3 (prevPosition.x, prevPosition.y + size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x, prevPosition.y - size, prevPosition.z);
				break;
			case 135: 
				nvPos1 = new Vector3 (prevPosition.x - size, prevPosition.y + size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x + size, prevPosition.y - size, prevPosition.z);
				break;
			case 180: 
				nvPos1 = new Vector3 (prevPosition.x - size, prevPosition.y, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x + size, prevPosition.y, prevPosition.z);
				break;
			case 225: 
				nvPos1 = new Vector3 (prevPosition.x - size, prevPosition.y - size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x + size, prevPosition.y + size, prevPosition.z);
				break;
			case 270: 
				nvPos1 = new Vector3 (prevPosition.x, prevPosition.y - size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x, prevPosition.y + size, prevPosition.z);
				break;
			case 315: 
				nvPos1 = new Vector3 (prevPosition.x + size, prevPosition.y - size, prevPosition.z);
				nvPos2 = new Vector3 (prevPosition.x - size, prevPosition.y + size, prevPosition.z);
				break;
			}
			nvPos1.z = 0;
			mousePosition.z = 0;
			//Test pour savoir quel point est le plus proche du click.
			if (Vector3.Distance(mousePosition, nvPos1) < size) {
				prevPosition = nvPos1;
			} else {
				prevPosition = nvPos2;
			}

                // The four corners start right, up, left and down of the centre and are passed
                // with the centre and rotation to MathUtil.RotateAroundPoint, then flattened to
                // 2D.
                Quaternion rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
				List<Vector2> squareVertices = (new Vector3[]{
					prevPosition + Vector3.right * FakeSquareExtent, prevPosition + Vector3.up * FakeSquareExtent, prevPosition + Vector3.left * FakeSquareExtent, prevPosition + Vector3.down * FakeSquareExtent
				}).ToList().ConvertAll(corner => MathUtil.RotateAroundPoint(corner, prevPosition, rotation)).ConvertAll(corner => new Vector2(corner.x, corner.y));

				results.Add (new Square (squareVertices)); // give 4 vertices to Square for graph manipulation
		} else {
            // detecting squares to build a fake square collider to simulate an object, returning a new "Square", therefore changing the overlaps detection.
            float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
			// The wheel changes both the object's stored angle, kept within 0 to 315 by the
			// modulo, and the unwrapped fake square angle.
			if (oldObj != null && scrollDelta > 0.0f) {
				oldObj._objectRotation = (oldObj._objectRotation + 45) % 360;
				oldObj.Simul = true;
                _fakeSquareRotation = _fakeSquareRotation + 45f;
			} else if (oldObj != null && scrollDelta < 0.0f) {
                oldObj.Simul = true;
                oldObj._objectRotation = (oldObj._objectRotation + 315) % 360;
                _fakeSquareRotation = _fakeSquareRotation + 315f;
			}

			// Without a click a square is still built every call, centred on (0,0,0) if nothing
			// was ever selected.
			Quaternion rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
			List<Vector2> squareVertices = (new Vector3[]{
				prevPosition + Vector3.right * FakeSquareExtent, prevPosition + Vector3.up * FakeSquareExtent, prevPosition + Vector3.left * FakeSquareExtent, prevPosition + Vector3.down * FakeSquareExtent
			}).ToList().ConvertAll(corner => MathUtil.RotateAroundPoint(corner, prevPosition, rotation)).ConvertAll(corner => new Vector2(corner.x, corner.y));
			
			results.Add (new Square (squareVertices)); // give 4 vertices to Square for graph manipulation
        }
        return results;
    }

	/// <summary>
	/// Casts a ray through the saved screen position and returns the TangibleObjectScript on the
	/// hit whose point is closest to its object's centre, or null when nothing on _layer is hit.
	/// </summary>
	private static TangibleObjectScript getObjectConcernee() {
		Ray ray = Camera.main.ScreenPointToRay(prevPosition);
		List<RaycastHit2D> hits = Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity, _layer).ToList();
		if (hits.Count == 0) {
			return null;
		}
		hits.Sort(new RaycastHitDistanceComparer());

		return hits.First().transform.gameObject.GetComponent<TangibleObjectScript>();
	}

	/// <summary>
	/// Orders hits by the distance from the hit point to the hit object's own position, not by
	/// distance along the ray.
	/// </summary>
	internal class RaycastHitDistanceComparer : IComparer<RaycastHit2D> {
		public int Compare(RaycastHit2D hitA, RaycastHit2D hitB) {
			float distanceA = Vector3.Distance(hitA.point, hitA.transform.position);
			float distanceB = Vector3.Distance(hitB.point, hitB.transform.position);
			return distanceA.CompareTo(distanceB);
		}
	}

	private static IEnumerable<Square> GetSquares(float minEdgeLength, float maxEdgeLength, float precision) {
        // implement the naive O(n^5) algorithm to detect squares among a point cloud
        // I also filter by edge size

		List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float>> edges = new List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float> >();
		// Each pair of current touches whose distance lies within the inclusive limits becomes an
		// edge labelled with its length.
		foreach (Touch[] combination in  Combinations.Choose(Input.touches, 2)) {
			Vector2 finger0 = new Vector2(combination [0].position.x, combination [0].position.y);
			Vector2 finger1 = new Vector2(combination [1].position.x, combination [1].position.y);
			float fingerDistance = Vector2.Distance (finger0, finger1);
			if (minEdgeLength <= fingerDistance && fingerDistance <= maxEdgeLength) {
				edges.Add (new KeyValuePair<KeyValuePair<Vector2, Vector2>, float>(new KeyValuePair<Vector2, Vector2>(finger0, finger1), fingerDistance));
			}
		}

		// Sorting by length makes edges of similar length adjacent, which the grouping loop relies
		// on.
		edges.Sort(delegate(KeyValuePair<KeyValuePair<Vector2, Vector2>, float> a, KeyValuePair<KeyValuePair<Vector2, Vector2>, float> b) {
			return a.Value.CompareTo(b.Value);
		});

		// now we search for groups of 4 edges with same length. The distance is not always the same, thus the use of precision
		int edgesKeeped = 0;
		List<int> groupsToLook = new List<int>();
		while (edgesKeeped != edges.Count) {
			// The group is anchored on the current edge's length, not chained: with precision 0.5,
			// lengths 10, 10.4 and 10.8 give a group from 10 that stops before 10.8.
			int numberOfEdgeWithTheSameLength = edges.FindLastIndex(e => Mathf.Abs (e.Value - edges[edgesKeeped].Value) <= precision) - edgesKeeped + 1; // +1 to include the current item, which matches the Predicate

			// A group of four or more is kept and the cursor jumps past it; a smaller group is
			// removed from the list, so the loop ends once every remaining edge belongs to a kept
			// group. For lengths 10, 10.2, 10.3, 10.4, 20, 20.1 with precision 0.5, the first four
			// are kept and the last two removed.
			if (numberOfEdgeWithTheSameLength >= 4) {
				edgesKeeped += numberOfEdgeWithTheSameLength;
				groupsToLook.Add (numberOfEdgeWithTheSameLength);
			} else {
				// not enough items with the same length (<4), no need to keep them
				edges.RemoveRange (edgesKeeped, numberOfEdgeWithTheSameLength);
			}
		}

		// now we have the groups. For each, we take their extremities (and delete duplicates) to create a little (or not) graph


		List<Square> squares = new List<Square>();

		// Index of the first edge of the current group; kept groups lie back to back in the list
		// in the order they were recorded.
		int beginning = 0;
		foreach (int groupLength in groupsToLook) {
			// A set merges endpoints shared by several edges of the group.
			HashSet<Vector2> verticesOfPotentialSquares = new HashSet<Vector2>();
			for (int i = beginning; i < beginning + groupLength; ++i) {
				KeyValuePair<Vector2, Vector2> edge = edges [i].Key;
				verticesOfPotentialSquares.Add (edge.Key);
				verticesOfPotentialSquares.Add (edge.Value);
			}
				
			// we now have the potential square vertices. There are at least 4, we must check every combination of 4 squares with the potential corners
			// annnnnd yes, at this moment, we don't check opposite sides
			foreach (Vector2[] potentialVertices in  Combinations.Choose(verticesOfPotentialSquares.ToArray(), 4)) {
				// Luckily the algorithm above, even with the precision thing, won't detect rectangle as there must be a minimum of 6 edges
				// So any squares must appear in combinations
                // not true. There must be other shapes than squares: lines.
				bool areDistancesCorrect = true;
			    // Vertex 0's two nearest neighbours must be equally far, the two presumed
			    // diagonals must match, and the nearest neighbour's closest other vertex must lie
			    // at the same side length.
			    if (verticesOfPotentialSquares.Count != 4) { // if there is only 4 vertices, we would use the whole combinations even if they are wrong
                    List<int> sortedIndices = new List<int>();
					for (int i = 1; i < 4; ++i) {
						sortedIndices.Add (i);
					}
						
					// sorted by distance, so we can match the bigger distances with the smaller ones
					sortedIndices.Sort(delegate(int u, int v) {
						return Vector2.Distance(potentialVertices[0], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[0], potentialVertices[v]));
					});

					// The nearest neighbour of vertex 0 is taken as an adjacent corner;
					// sortedIndices[2], the farthest, is taken as the opposite corner.
					int closestIndex = sortedIndices [0];
					List<int> sortedIndices2 = new List<int> ();
					for (int i = 0; i < 4; ++i) {
						if (i != closestIndex) {
							sortedIndices2.Add (i);
						}
					}
					// The other three vertices, vertex 0 included, sorted by distance from the
					// nearest neighbour, so index 1 is that corner's second-closest vertex.
					sortedIndices2.Sort (delegate(int u, int v) {
						return Vector2.Distance (potentialVertices [closestIndex], potentialVertices [u]).CompareTo (Vector2.Distance (potentialVertices [closestIndex], potentialVertices [v]));
					});

					// Unit square check: from (0,0) the sides are 1 and 1, the diagonals
					// (1,0)-(0,1) and (0,0)-(1,1) are both about 1.414, and (1,0) has side 1 to
					// (1,1), so all three differences are 0.
					areDistancesCorrect = 
							Mathf.Abs (Vector2.Distance(potentialVertices[0], potentialVertices[closestIndex]) - Vector2.Distance(potentialVertices[0], potentialVertices[sortedIndices[1]])) <= precision
						&& Mathf.Abs (Vector2.Distance(potentialVertices[closestIndex], potentialVertices[sortedIndices[1]]) - Vector2.Distance(potentialVertices[0], potentialVertices[sortedIndices[2]])) <= precision
						&& Mathf.Abs (Vector2.Distance(potentialVertices[0], potentialVertices[closestIndex]) - Vector2.Distance(potentialVertices[closestIndex], potentialVertices[sortedIndices2[1]])) <= precision;
				}

				if (areDistancesCorrect) {
					squares.Add (new Square(potentialVertices));
				}
			}

			beginning += groupLength;
		}


		// Counts how many accepted squares use each vertex, so overlapping candidates can be
		// ranked.
		Dictionary<Vector2, int> vertexOccurrenceCount = new Dictionary<Vector2, int>();
		foreach (Vector2 vertex in squares.SelectMany(square => square.Vertices)) {
			if (!vertexOccurrenceCount.ContainsKey(vertex)) {
				vertexOccurrenceCount.Add (vertex, 0);
			}

			++vertexOccurrenceCount[vertex];
		}


		// Integer division: 9 distinct vertices give 2 expected squares.
		int expectedNumberOfSquares = vertexOccurrenceCount.Keys.Count / 4;
		if (squares.Count != expectedNumberOfSquares) { 
			// remove the squares using the same items to have as much cardinal directions as possible (we don't need to select the items which are already being used.

			squares.Sort (delegate(Square squareA, Square squareB) {
				// Squares are ordered by the summed usage counts of their vertices, so those built
				// from the least shared vertices come first.
				int occurrencesA = squareA.Vertices.ConvertAll (vertex => vertexOccurrenceCount [vertex]).Sum ();
				return occurrencesA.CompareTo (squareB.Vertices.ConvertAll (vertex => vertexOccurrenceCount [vertex]).Sum ());
			});

			// Keeps only as many squares as the distinct vertices allow; for example, 5 candidates
			// over 8 distinct vertices are cut to the 2 least overlapping.
			squares = squares.Take(expectedNumberOfSquares).ToList ();
		}
			
		return squares;
	}
}

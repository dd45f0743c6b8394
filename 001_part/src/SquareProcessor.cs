/*
 * Turns player input into squares (GetSquares) or recognised shapes (GetForme). With real touches
 * and a calibration, it pairs touches into edges, groups edges of similar length and tests
 * four-point subsets for square geometry. In the editor, or without a calibration, a click selects
 * the tangible object under the cursor and highlights its cell, and arrow keys then move or turn a
 * simulated square or shape from that selection. The click and arrow handlers share static state:
 * oldObj and oldColor hold the selection and the colour to restore, prevPosition holds the cursor
 * position the arrows move, and _fakeSquareRotation, reinit and _layer are also shared. A click
 * must come first, because the arrow handlers do nothing while oldObj is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class SquareProcessor
{
    #region Statics

    #region Public

    /// <summary>
    /// Half-diagonal of the simulated square that GetMouseSquare builds around prevPosition; each
    /// corner lies this far from it, in screen pixels.
    /// </summary>
    private const float FakeSquareExtent = 42;
    /// <summary>
    /// Angle of the simulated square. A selection sets it to the object's rotation + 225, arrow
    /// keys turn it by ±45 together with the object, and each update wraps it into 0..359.
    /// </summary>
    private static float _fakeSquareRotation = 45;

    private static bool valReinit = false;
    /// <summary>
    /// oldObj is the object chosen by the last successful click, oldColor is its cell colour before
    /// it was turned white, and _layer is the raycast mask, which only the two-argument GetSquares
    /// stores.
    /// </summary>
    private static Color oldColor;
    private static TangibleObjectScript oldObj;
    private static LayerMask _layer;

    /// <summary>
    /// If set to <see langword="true"/>, this class will revert the selected object's cell back to its old color.
    /// </summary>
    /// <remarks>Setting this property to <see langword="true"/> and getting its value does not have the same statement. Setting it to <see langword="true"/> is more of a "command" than an action.</remarks>
    public static bool reinit 
    {
        set
        {
            // Only a true value with a selection restores the colour; assigning false just records
            // the flag. traitementPc and GetMouseSquare read this flag and ignore arrow keys while
            // it is true, until the next selection clears it.
            if(oldObj != null)
            {
                if (value)
                {
                    oldObj.OccupiedCellColor = oldColor; 
                }
            }
            valReinit = value;
        }
        get 
        {
            return valReinit;
        }
    }
    /// <summary>
    /// Returns the squares forming a grid given the current prototype's configuration
    /// </summary>
    /// <param name="calibration"></param>
    /// <returns></returns>
    public static IEnumerable<Square> GetSquares (CalibrationConfiguration calibration)
    {
        // Touch detection runs only in a built player with a calibration; in the editor, or when
        // calibration is null, the mouse-and-arrow simulation runs instead.
        if (!Application.isEditor && calibration != null)
            return GetSquares(calibration.Minimum, calibration.Maximum, calibration.Precision);
        else return GetMouseSquare();
    }
    public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, LayerMask layer)
    {
        // The mask stays stored after this call, so later calls to the one-argument overload still
        // raycast on it.
        _layer = layer;
        return GetSquares(calibration);
    }

    /// <summary>
    /// Ou traitement du clic
    /// </summary>
    /// <param name="tangibleObjet"></param>
    /// <returns></returns>
    public static List<Forme> GetForme (TangibleObjectScript[] tangibleObjet)
    {
        // With touches present, fewer than three give null; with no touches, the mouse path runs
        // only on a frame where ActionPc sees a click or an arrow press.
        if (Input.touchCount > 0)
        {
            if (Input.touchCount >= 3)
            {
                return traitementTable(tangibleObjet);
            }
            else
            {
                return null;
            }
        }
        else
        {
            if (!ActionPc())
            {
                return null;
            }
            else
            {
                return traitementPc(tangibleObjet);
            }
        }
    }

    #endregion

    #region Private

    /// <summary>
    /// Retourne la forme de la représentation correspondante
    /// </summary>
    /// <param name="tangibleObjet"></param>
    /// <returns></returns>
    private static List<Forme> traitementTable (TangibleObjectScript[] tangibleObjet)
    {
        #region Verif

        // A null array or any null entry aborts the call with null, since later steps read
        // formeOrigine and transform from every object.
        if (tangibleObjet == null)
            return null;
        for (int objetCourant = 0; objetCourant < tangibleObjet.Length; objetCourant++)
        {
            if (tangibleObjet[objetCourant] == null)
            {
                return null;
            }
        }

        #endregion

        // A fresh array of 40 slots is built on every call, so no tracking carries over between
        // calls; each touch then fills the slot indexed by its fingerId.
        initialiserSuivi();

        List<Sommet> hsForme = new List<Sommet>(); //Liste des points de cet ensemble
        for (int i = 0; i < Input.touchCount; i++)
        {
            suivi[Input.GetTouch(i).fingerId].nouvelleValeur(Input.GetTouch(i));
            suivi[Input.GetTouch(i).fingerId].traite = true;
        }

        // Only points from slots with no associated shape go into hsForme; with none, there is
        // nothing to match and null is returned.
        constituerNuage(hsForme);

        if (hsForme.Count == 0)
        {
            return null;
        }

        List<Forme> retour = new List<Forme>();
        List<Forme> listeFormes = new List<Forme>();
        foreach (TangibleObjectScript objet in tangibleObjet)
        {
            listeFormes.Add(objet.formeOrigine);
        }
        for (int np = 0; np < listeFormes.Count; np++)
        {
            // A model is tried only when the cloud holds at least as many points as the model has
            // vertices. Each try gets its own Reconnaissance filled with every cloud point.
            if (listeFormes[np].getNombreSommet() <= hsForme.Count)
            {
                Reconnaissance formeRetour = new Reconnaissance();
                formeRetour.modele = listeFormes[np];
                foreach (Sommet sommetCourant in hsForme)
                {
                    formeRetour.nuage.Add(sommetCourant);
                }

                List<Forme> rep = formeRetour.detecter();

                if (rep.Count > 0)
                {
                    TangibleObjectScript correspondance = TangibleObjectScript.FindTangibleObjectNumber(listeFormes[np].numeroObjet);
                    if (correspondance != null)
                    {
                        for (int i = 0; i < rep.Count; i++)
                        {
                            Sommet repiCentre = SommetsUtil.getCentre(rep[i].lesSommets);
                            Vector3 centrePositionCamera = new Vector3((float)repiCentre.x, (float)repiCentre.y, 0);
                            // The detected centre is treated as a screen point. After conversion
                            // to world space its z is replaced by the object's z, so the 1.9
                            // distance test compares positions in the object's plane only.
                            Vector3 centreUnity = Camera.main.ScreenToWorldPoint(centrePositionCamera);
                            centreUnity.z = correspondance.transform.position.z;
                            if (Vector3.Distance(centreUnity, correspondance.transform.position) < 1.9f)
                            {
                                // Each match near its object becomes a new Forme in the object's
                                // coordinates, tagged with the model's object number and the
                                // rotation averaged against the model.
                                Forme nouvelle = new Forme(correspondance.transformeToUnity(rep[i].lesSommets, correspondance.transform.position));
                                nouvelle.numeroObjet = listeFormes[np].numeroObjet;
                                rep[i].calculMoyenneRotation(listeFormes[np]);
                                nouvelle.rotation = rep[i].rotation;
                                retour.Add(nouvelle);
                            }
                        }
                    }
                }
            }
        }

        return retour;
    }

    /// <summary>
    /// Methode qui supprime de la liste de forme une forme trouvée
    /// </summary>
    /// <param name="forme"></param>
    private static void supprimerForme (Forme forme)
    {
        for (int i = 0; i < suivi.Length; i++)
        {
            if (suivi[i].formeAssocie != null)
            {
                // Slots are matched to the shape by GetHashCode alone, and every matching slot is
                // cleared through detruite.
                if (suivi[i].formeAssocie.GetHashCode() == forme.GetHashCode())
                {
                    suivi[i].detruite();
                }
            }
        }
    }
    //Tableau qui stock les objets de type SuiviTouche
    private static SuiviTouche[] suivi;

    /// <summary>
    /// Méthode qui initialise le suivi des positions des points
    /// </summary>
    private static void initialiserSuivi ()
    {
        suivi = new SuiviTouche[40];
        for (int i = 0; i < suivi.Length; i++)
        {
            suivi[i] = new SuiviTouche();
        }
    }

    /// <summary>
    /// Constitue un nuage de Sommet à partir de la position des points
    /// </summary>
    /// <param name="horsForme"></param>
    private static void constituerNuage (List<Sommet> horsForme)
    {
        for (int i = 0; i < suivi.Length; i++)
        {
            if (suivi[i].formeAssocie == null && suivi[i].numeroSommet != -3 && suivi[i].x > 0)
            {
                Sommet s = new Sommet(suivi[i].x, suivi[i].y);
                horsForme.Add(s);
            }
        }
    }

    #endregion

    #region Pc

    /// <summary>
    /// Position du curseur servant à repérer la cellule sélectionné
    /// </summary>
    public static Vector3 prevPosition;

    /// <summary>
    /// Ou on traitement del'action envoyé par la souris
    /// </summary>
    /// <param name="tangibleObjet"></param>
    /// <returns></returns>
    private static List<Forme> traitementPc (TangibleObjectScript[] tangibleObjet)
    {
        if (Input.GetMouseButtonDown(0)) //Si on a fait un clic
        {
            return traitementClic(tangibleObjet); //Traitement du clic
        }
        else
        {
            if (!reinit)                //Si on a action sur les flèches
            {
                return traitementFleches(); //Traitement des flèches
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Traitement des flèches
    /// </summary>
    /// <returns></returns>
    private static List<Forme> traitementFleches ()
    {
        // Arrows act on the object chosen by the last click; with no selection, nothing happens
        // and null is returned.
        TangibleObjectScript objetConcerne = oldObj; //Objet concerne par l'action du user

        if (objetConcerne == null)
        {
            return null;
        }

        objetConcerne.Simul = true;

        List<Forme> retour = new List<Forme>(); //Retour de la fonction
        if (Input.GetKeyDown(KeyCode.LeftArrow)) //Si action flèche gauche on effectue la rotation
        {
            // Left adds 45 and Right adds 315, which is −45 modulo 360; for example, 0 with Right
            // gives 315. A turn returns the object's current Forme at once without moving it.
            objetConcerne._objectRotation = (objetConcerne._objectRotation + 45) % 360;
            retour.Add(objetConcerne.Forme);
            return retour;
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow)) //Idem à droite
        {
            objetConcerne._objectRotation = (objetConcerne._objectRotation + 315) % 360;
            retour.Add(objetConcerne.Forme);
            return retour;
        }
        // anciennePos keeps the position before the move, so the translation below runs from it to
        // the updated prevPosition.
        Vector3 anciennePos = prevPosition;
        float offset = 1.1f; //Offset de position

        // Down uses +1.1 and Up uses −1.1, so at rotation 0 Up raises x by 1.1 and Down lowers it.
        // A rotation that is not a multiple of 45 matches no case and leaves prevPosition
        // unchanged.
        if (Input.GetKeyDown(KeyCode.UpArrow)) //En haut inverse le déplacement
        {
            offset = -1.1f;
        }

        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            switch (objetConcerne._objectRotation)
            {
                case 0:
                    prevPosition = new Vector3(prevPosition.x - offset, prevPosition.y, prevPosition.z);
                    break;
                case 45:
                    prevPosition = new Vector3(prevPosition.x - offset, prevPosition.y - offset, prevPosition.z);
                    break;
                case 90:
                    prevPosition = new Vector3(prevPosition.x, prevPosition.y - offset, prevPosition.z);
                    break;
                case 135:
                    prevPosition = new Vector3(prevPosition.x + offset, prevPosition.y - offset, prevPosition.z);
                    break;
                case 180:
                    prevPosition = new Vector3(prevPosition.x + offset, prevPosition.y, prevPosition.z);
                    break;
                case 225:
                    prevPosition = new Vector3(prevPosition.x + offset, prevPosition.y + offset, prevPosition.z);
                    break;
                case 270:
                    prevPosition = new Vector3(prevPosition.x, prevPosition.y + offset, prevPosition.z);
                    break;
                case 315:
                    prevPosition = new Vector3(prevPosition.x - offset, prevPosition.y + offset, prevPosition.z);
                    break;

            }
        }

        // The object's current vertices are shifted by the move just made, and the new shape takes
        // the original form's object number.
        Forme nouvelleForme = new Forme(SommetsUtil.opTranslation(objetConcerne.Forme.lesSommets, new Vecteur(new Sommet(anciennePos.x, anciennePos.y), new Sommet(prevPosition.x, prevPosition.y))));
        nouvelleForme.numeroObjet = objetConcerne.formeOrigine.numeroObjet;
        retour.Add(nouvelleForme);
        return retour;
    }

    /// <summary>
    /// Traitement d'un clic de souris
    /// </summary>
    /// <param name="tangibleObjet"></param>
    /// <returns></returns>
    private static List<Forme> traitementClic (TangibleObjectScript[] tangibleObjet)
    {
        // The previous selection's colour is restored first, even when this click then hits no
        // object.
        if (oldObj != null)
        {
            oldObj.OccupiedCellColor = oldColor;
        }

        Vector3 prevPositionSouris = Input.mousePosition; //Position du clic
        Vector3 pointEcran = new Vector3(prevPositionSouris.x, prevPositionSouris.y, 0);
        Vector3 positionFinale = Camera.main.ScreenToWorldPoint(pointEcran);
        // This reads element 0, so the array must not be empty, and its z is used for every
        // object. The first object within 1 world unit of the click in that plane is chosen.
        positionFinale.z = tangibleObjet[0].transform.position.z;

        #region Detection objet

        int compteur;
        for (compteur = 0; compteur < tangibleObjet.Length; compteur++)
        {
            if (Vector3.Distance(positionFinale, tangibleObjet[compteur].transform.position) <= 1f)
            {
                break;
            }
        }


        #endregion

        // compteur only reaches Length when no object was close enough; oldObj then keeps its
        // previous value.
        if (compteur >= tangibleObjet.Length)
        {
            return null;
        }

        // prevPosition keeps the click in screen pixels, the space in which the arrow handlers
        // move it.
        prevPosition = prevPositionSouris;
        oldObj = tangibleObjet[compteur];
        oldObj.Simul = true;
        oldColor = tangibleObjet[compteur].OccupiedCellColor;
        tangibleObjet[compteur].OccupiedCellColor = Color.white;
        tangibleObjet[compteur].DefaultColor = false;
        // The simulated square's angle is the object's rotation offset by 225 and wrapped; for
        // example, rotation 180 gives 405 % 360 = 45.
        _fakeSquareRotation = (tangibleObjet[compteur]._objectRotation + 225) % 360;
        // Assigning false only clears the flag, so arrow keys are handled again after an earlier
        // reset.
        reinit = false;
        List<Forme> retour = new List<Forme>();
        retour.Add(tangibleObjet[compteur].Forme);

        return retour;
    }

    /// <summary>
    /// On vérfie si il y a action pc
    /// </summary>
    /// <returns></returns>
    private static bool ActionPc ()
    {
        if (Input.GetMouseButtonDown(0))
        {
            return true;
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gets the mouse cell
    /// </summary>
    /// <returns></returns>
    private static IEnumerable<Square> GetMouseSquare()
    {
        // Every path returns this list; it stays empty unless an arrow key acts on a selected
        // object, which adds one simulated square.
        List<Square> squares = new List<Square>();
        TangibleObjectScript objetConcerne;
        // A click only selects and highlights the object hit by the raycast and yields no square;
        // the arrow presses that follow produce the squares.
        if (Input.GetMouseButtonDown(0))
        {
            if (oldObj != null)
            {
                oldObj.OccupiedCellColor = oldColor;
            }
            prevPosition = Input.mousePosition;
            TangibleObjectScript tangibleObject = getObjectConcernee();
            if (tangibleObject == null)
            {
                return squares;
            }
            oldObj = tangibleObject;
            oldColor = tangibleObject.OccupiedCellColor;
            tangibleObject.OccupiedCellColor = Color.white;
            tangibleObject.DefaultColor = false;
            _fakeSquareRotation = (tangibleObject._objectRotation + 225) % 360;
            reinit = false;
            return squares;
        }
        else
        {
            if (reinit)
            {
                return squares;
            }

            // Only a newly pressed arrow key counts, so holding a key does not repeat the move.
            if (!(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow)))
            {
                return squares;
            }

            objetConcerne = oldObj;
            if (objetConcerne != null)
            {
                //Action sur les flèches
                int step = GridScript.cellSize;
                if (Input.GetKeyDown(KeyCode.UpArrow)) //En haut avance dans le sens de l'objet
                {
                    switch (objetConcerne._objectRotation)
                    {
                        case 0:
                            prevPosition = new Vector3(prevPosition.x + step, prevPosition.y, prevPosition.z);
                            break;
                        case 45:
                            prevPosition = new Vector3(prevPosition.x + step, prevPosition.y + step, prevPosition.z);
                            break;
                        case 90:
                            prevPosition = new Vector3(prevPosition.x, prevPosition.y + step, prevPosition.z);
                            break;
                        case 135:
                            prevPosition = new Vector3(prevPosition.x - step, prevPosition.y + step, prevPosition.z);
                            break;
                        case 180:
                            prevPosition = new Vector3(prevPosition.x - step, prevPosition.y, prevPosition.z);
                            break;
                        case 225:
                            prevPosition = new Vector3(prevPosition.x - step, prevPosition.y - step, prevPosition.z);
                            break;
                        case 270:
                            prevPosition = new Vector3(prevPosition.x, prevPosition.y - step, prevPosition.z);
                            break;
                        case 315:
                            prevPosition = new Vector3(prevPosition.x + step, prevPosition.y - step, prevPosition.z);
                            break;
                    }
                }
                if (Input.GetKeyDown(KeyCode.DownArrow)) //En bas recule dans le sens de l'objet
                {
                    switch (objetConcerne._objectRotation)
                    {
                        case 0:
                            prevPosition = new Vector3(prevPosition.x - step, prevPosition.y, prevPosition.z);
                            break;
                        case 45:
                            prevPosition = new Vector3(prevPosition.x - step, prevPosition.y - step, prevPosition.z);
                            break;
                        case 90:
                            prevPosition = new Vector3(prevPosition.x, prevPosition.y - step, prevPosition.z);
                            break;
                        case 135:
                            prevPosition = new Vector3(prevPosition.x + step, prevPosition.y - step, prevPosition.z);
                            break;
                        case 180:
                            prevPosition = new Vector3(prevPosition.x + step, prevPosition.y, prevPosition.z);
                            break;
                        case 225:
                            prevPosition = new Vector3(prevPosition.x + step, prevPosition.y + step, prevPosition.z);
                            break;
                        case 270:
                            prevPosition = new Vector3(prevPosition.x, prevPosition.y + step, prevPosition.z);
                            break;
                        case 315:
                            prevPosition = new Vector3(prevPosition.x - step, prevPosition.y + step, prevPosition.z);
                            break;
                    }
                }
                if (Input.GetKeyDown(KeyCode.LeftArrow)) //A gauche tourne de 45 degrés
                {
                    objetConcerne.Simul = true;
                    // The object and the simulated square turn together, so their 225 offset is
                    // kept; the sums can pass 360 here and are wrapped just after.
                    objetConcerne._objectRotation += 45;
                    _fakeSquareRotation += 45;
                }
                if (Input.GetKeyDown(KeyCode.RightArrow)) //A droite tourne de -45 degrés
                {
                    objetConcerne.Simul = true;
                    objetConcerne._objectRotation += 315;
                    _fakeSquareRotation += 315;//Comme y a 8 angles on pourrait en fait le faire à l'envers si c'est plus simple
                }
                objetConcerne._objectRotation %= 360;
                _fakeSquareRotation %= 360;
                // The four corners start on the axes at FakeSquareExtent from prevPosition and are
                // all turned about it by _fakeSquareRotation. They are then reduced to Vector2 by
                // dropping z, leaving them in screen space like touch positions.
                Quaternion rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
                List<Vector2> vertices = new Vector3[] {
                    prevPosition + Vector3.right * FakeSquareExtent,
                    prevPosition + Vector3.up * FakeSquareExtent,
                    prevPosition + Vector3.left * FakeSquareExtent,
                    prevPosition + Vector3.down * FakeSquareExtent,
                }.ToList().ConvertAll((corner) =>
                {
                    return MathUtil.RotateAroundPoint(corner, prevPosition, rotation); 
                }).ConvertAll((corner) =>
                {
                    return new Vector2(corner.x, corner.y);
                });
                squares.Add(new Square(vertices));
            }
            return squares;
        }
    }

    /// <summary>
    /// Comparer used to compare raycast hits by the distance between the hit point and the hit object's position
    /// </summary>
    internal class RaycastHitDistanceComparer : IComparer<RaycastHit2D>
    {
        public int Compare(RaycastHit2D hitA, RaycastHit2D hitB)
        {
            // A smaller distance sorts first, so after sorting the first hit is the one whose
            // point lies nearest its own object's position.
            float distanceA = Vector3.Distance(hitA.point, hitA.transform.position);
            float distanceB = Vector3.Distance(hitB.point, hitB.transform.position);
            return distanceA.CompareTo(distanceB);
        }
    }

    /// <summary>
    /// Renvoi l'objet concerné
    /// </summary>
    /// <returns></returns>
    private static TangibleObjectScript getObjectConcernee ()
    {
        // Casts from the camera through the stored cursor with no distance limit, filtered by
        // _layer. If the chosen hit's object has no TangibleObjectScript, GetComponent returns
        // null.
        Ray ray = Camera.main.ScreenPointToRay(prevPosition);
        List<RaycastHit2D> hits = Physics2D.RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, _layer).ToList();
        if (hits.Count == 0)
        {
            return null;
        }
        hits.Sort(new RaycastHitDistanceComparer());
        return hits.First().transform.gameObject.GetComponent<TangibleObjectScript>();
    }

    #endregion

    #region Squares

    private static IEnumerable<Square> GetSquares (float minEdgeLength, float maxEdgeLength, float precision)
    {
        List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float>> edges = new List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float>>();
        // Each pair of current touches is a candidate edge, kept only when its length lies within
        // [minEdgeLength, maxEdgeLength] inclusive.
        foreach (Touch[] pair in Combinations.Choose(Input.touches, 2))
        {
            Vector2 firstVertex = new Vector2(pair[0].position.x, pair[0].position.y);
            Vector2 secondVertex = new Vector2(pair[1].position.x, pair[1].position.y);
            float distance = Vector2.Distance(firstVertex, secondVertex);
            if (minEdgeLength <= distance && distance <= maxEdgeLength)
            {
                edges.Add(new KeyValuePair<KeyValuePair<Vector2, Vector2>, float>
                    (new KeyValuePair<Vector2, Vector2>(firstVertex, secondVertex), distance));
            }
        }
        // Sorting by length puts edges of similar length next to each other, so the loop below can
        // split them into runs.
        edges.Sort((a, b) => a.Value.CompareTo(b.Value));
        int edgesKeeped = 0;
        List<int> squareEdgeSegments = new List<int>();
        while (edgesKeeped != edges.Count)
        {
            // A run goes from edgesKeeped to the last edge within precision of the run's first
            // length; because the list is sorted, that index is never before edgesKeeped. Runs of
            // 4 or more edges, enough for four sides, are kept and their sizes recorded; shorter
            // runs are removed. For example, lengths 100,101,102,103,150,151 with precision 5 keep
            // one run of 4 and drop 150 and 151.
            int edgeSegmentLength = edges.FindLastIndex
                (e => Mathf.Abs(e.Value - edges[edgesKeeped].Value) <= precision) - edgesKeeped + 1;
            if (edgeSegmentLength >= 4)
            {
                edgesKeeped += edgeSegmentLength;
                squareEdgeSegments.Add(edgeSegmentLength);
            }
            else
            {
                edges.RemoveRange(edgesKeeped, edgeSegmentLength);
            }
        }
        List<Square> squares = new List<Square>();
        int computedEdgesEnd = 0;
        foreach (int squareEdgeSegment in squareEdgeSegments)
        {
            // Endpoints are gathered by value, so a touch shared by several edges in the run
            // counts as one vertex.
            HashSet<Vector2> vertices = new HashSet<Vector2>();
            for (int index = computedEdgesEnd; index < computedEdgesEnd + squareEdgeSegment; index++)
            {
                KeyValuePair<Vector2, Vector2> edge = edges[index].Key;
                vertices.Add(edge.Key);
                vertices.Add(edge.Value);
            }
            foreach (Vector2[] potentialVertices in Combinations.Choose(vertices.ToArray(), 4))
            {
                bool isSquare = true;
                // When the run has exactly four distinct points, they are accepted as a square
                // without the geometric checks.
                if (vertices.Count != 4)
                {
                    List<int> distanceFromVertices = new List<int>();
                    for (int i = 1; i < 4; i++)
                    {
                        distanceFromVertices.Add(i);
                    }
                    // Otherwise the candidate is tested from corner 0, with every comparison
                    // within precision. Its nearest corner (firstVertex) and second-nearest corner
                    // must give equal sides, the two remaining lengths (the diagonals) must match,
                    // and a side at firstVertex must equal the first side. For example,
                    // (0,0),(100,0),(100,100),(0,100) gives sides 100 and 100 and diagonals 141
                    // and 141.
                    distanceFromVertices.Sort((u, v) => Vector2.Distance(potentialVertices[0], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[0], potentialVertices[v])));
                    int firstVertex = distanceFromVertices[0];
                    List<int> legDistances = new List<int>();
                    for (int i = 0; i < 4; i++)
                    {
                        if (i != firstVertex)
                        {
                            legDistances.Add(i);
                        }
                    }
                    // legDistances includes corner 0; in a true square the two shortest legs from
                    // firstVertex are sides, so entry 1 is a side and not the diagonal.
                    legDistances.Sort((u, v) => Vector2.Distance(potentialVertices[firstVertex], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[firstVertex], potentialVertices[v])));
                    isSquare = Mathf.Abs(Vector2.Distance(potentialVertices[0], potentialVertices[firstVertex]) - Vector2.Distance(potentialVertices[0], potentialVertices[distanceFromVertices[1]])) <= precision
                        && Mathf.Abs(Vector2.Distance(potentialVertices[firstVertex], potentialVertices[distanceFromVertices[1]]) - Vector2.Distance(potentialVertices[0], potentialVertices[distanceFromVertices[2]])) <= precision
                        && Mathf.Abs(Vector2.Distance(potentialVertices[0], potentialVertices[firstVertex]) - Vector2.Distance(potentialVertices[firstVertex], potentialVertices[legDistances[1]])) <= precision;
                }
                if (isSquare)
                {
                    squares.Add(new Square(potentialVertices));
                }
            }
            computedEdgesEnd += squareEdgeSegment;
        }
        // Counts how many accepted squares use each vertex, so corners shared by overlapping
        // candidates get higher counts.
        Dictionary<Vector2, int> vertexOccurrenceCount = new Dictionary<Vector2, int>();
        foreach (Vector2 vertex in squares.SelectMany(square =>square.Vertices))
        {
            if (!vertexOccurrenceCount.ContainsKey(vertex))
            {
                vertexOccurrenceCount.Add(vertex, 0);
            }
            vertexOccurrenceCount[vertex]++;
        }
        // Integer division: 8 distinct corners allow 2 squares, and so do 10. When more candidates
        // were accepted than that, the ones whose corners are least shared (lowest sum of counts)
        // are kept.
        int squareCount = vertexOccurrenceCount.Keys.Count / 4;
        if (squares.Count != squareCount)
        {
            squares.Sort((squareA, squareB) => squareA.Vertices.ConvertAll(vertex => vertexOccurrenceCount[vertex]).Sum()
                .CompareTo(squareB.Vertices.ConvertAll(vertex => vertexOccurrenceCount[vertex]).Sum()));
            squares = squares.Take(squareCount).ToList();
        }
        // squares.Count may not be equal to squareCount but =< than it
        return squares;
    }

    #endregion

    #endregion
}

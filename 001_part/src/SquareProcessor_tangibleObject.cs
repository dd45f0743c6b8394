using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SquareProcessor_tangibleObject : MonoBehaviour
{
    private const float FakeSquareExtent = 42f;
    static float _fakeSquareRotation = 45f;



    public static Vector3 prevPosition;
    private static Color oldColor;
    private static TangibleObjectScript oldObj;
    private static bool valReinit = false;

    private static SuiviTouche[] suivi;
    public static bool reinit
    {
        get { return valReinit; }

        set
        {
            // Setting the property to true puts back the colour saved for the currently selected
            // object. Setting it to false changes only the flag.
            if (oldObj != null)
            {
                if (value)
                {
                    oldObj.OccupiedCellColor = oldColor;
                }
            }
            valReinit = value;
        }
    }

    private static LayerMask _layer;


    private static bool rotating = false;
    private static Vector2 startVector = new Vector2();

    public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, TangibleObjectScript[] tangibleObjet)
    {
        // The calibration argument is not used here. The squares come only from mouse and gesture
        // input.
        return GetMouseSquare(tangibleObjet);
    }

    /// <summary>
    /// Obtient la liste des carrés dans les points touchés sur la surface de la Multitouch wall.
    /// </summary>
    /// <param name="calibration">Informations sur le carré à rechercher.</param>
    /// <param name="layer">Layer utilisé pour séparer les interfaces.</param>
    /// <returns>La liste des carrés trouvés, en coordonnées de la feuille de travail (tel que définies dans la configuration de l'environnement).</returns>
    /// <remarks>
    /// Pour trouver la liste des carrés, des vecteurs entre 2 touches seront créés pour chacun des couples de touches possibles.
    /// Les vecteurs trop longs ou trop courts seront rejetés. Les touches qui seront liées à aucun vecteur seront aussi rejetées.
    /// Pour chaque combinaison possible de 4 touches, vérifier de quel vecteur chaque touche est originaire et compter le nombre de touches dont elle est la destination.
    /// Les combinaisons respectivement sans touche liée entrante, avec 2 touches liées entrantes (cas où il y a une touche de trop) et avec plus de 1 touche liée sortante (cas où il n'y en a pas assez) sont rejetées.
    /// Pour chaque combinaison restante de 4 touches, calculer les distances entre chaque touche de façon ordonnée (première touche ayant le plus de touches liées sortantes jusqu'à la dernière touche). S'il y a des coïncidances pour chaque paire de distances
    /// non-diagonales, l'union des touches de cette combinaison forment un carré.
    /// Finalement, pour chaque carré, vérifier le compte des touches liées sortantes dans ses sommets, puis additionner ces comptes pour toutes les touches liées sortantes. S'il y a des doublons, rejeter les carrés dont les comptes sont les plus bas.
    /// Au total, cet algorithme a une complexité en O(n²+q^c[n, 4]) où n est le nombre de touches, q est le nombre de groupes de touches de longueurs similaires et c[n, 4] est le nombre de combinaison de 4 touches choisies parmi n.
    /// </remarks>
    public static IEnumerable<Square> GetSquares(CalibrationConfiguration calibration, LayerMask layer)
    {
        // The layer is stored statically, so it also applies to later raycasts made through
        // getObjectConcernee.
        _layer = layer;
        return GetSquares(calibration.Minimum, calibration.Maximum, calibration.Precision);
    }

    public static List<Forme> GetForme(TangibleObjectScript[] tangibleObjet)
    {
        return traitementPc(tangibleObjet);
        
    }

    

    /// <summary>
    /// Permet de constituer un nuage de point du côté pc constitué des touches qui ne sont pas associées à une forme.
    /// </summary>
    /// <param name="horsForme"></param>
    private static void constituerNuage(List<Sommet> horsForme)
    {

        for (int i = 0; i < suivi.Length; i++)
        {

            // Only slots that have no associated shape, whose vertex number is not -3, and whose x
            // is positive are added to the cloud. An x of zero or below is never added.
            if (suivi[i].formeAssocie == null && suivi[i].numeroSommet != -3 && suivi[i].x > 0)
            {
                Sommet s = new Sommet(suivi[i].x, suivi[i].y);
                horsForme.Add(s);
            }
        }
    }

    /// <summary>
    /// Permet de supprimer une forme du côté pc
    /// </summary>
    /// <param name="forme"></param>
    private static void supprimerForme(Forme forme)
    {
        for (int i = 0; i < suivi.Length; i++)
        {

            if (suivi[i].formeAssocie != null)
            {
                // Slots are matched by hash code rather than by reference, so any shape with an
                // equal hash is treated as the one being removed.
                if (suivi[i].formeAssocie.GetHashCode() == forme.GetHashCode())
                {
                    suivi[i].detruite();
                }
            }
        }
    }

    /// <summary>
    /// Permet d'initialiser les suivis de touche du côté pc
    /// </summary>
    private static void initialiserSuivi()
    {
        // The number of tracked touch slots is fixed at 40.
        suivi = new SuiviTouche[40];
        for (int i = 0; i < suivi.Length; i++)
        {
            suivi[i] = new SuiviTouche();
        }
    }





    /// <summary>
    /// Permet de traiter les déplacement du côté pc
    /// </summary>
    /// <param name="tangibleObjet"></param>
    /// <returns></returns>
    private static List<Forme> traitementPc(TangibleObjectScript[] tangibleObjet)
    {
        // A new mouse press together with exactly one touch counts as a click. That click is
        // handled instead of a rotation on the same frame.
        if (Input.GetMouseButtonDown(0) && Input.touchCount == 1)
        {

            return traitementClic(tangibleObjet);

        }

        // Rotation is checked only when an object is selected and the reinit flag is not raised.
        if((oldObj != null) && !valReinit)
        {
          return detecterRotation();
        }
        
        return null;
    }

    /// <summary>
    /// Détecte une rotation à deux doigts de l'objet sélectionné du côté pc.
    /// </summary>
    /// <returns>La forme de l'objet tourné, ou une liste vide si aucune rotation.</returns>
    private static List<Forme> detecterRotation()
    {
        float MIN_DISTANCE_BEFORE_CHECKING_ANGLE = 90.0f;
        float MIN_ROTATION_ANGLE = 35f;

        var formes = new List<Forme>();

        if (Input.touchCount == 2)
        {
            if (!rotating)
            {
                startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                // Tracking starts only once the two fingers are more than 90 pixels apart, which
                // is compared in squared form. Closer fingers keep re-sampling the start vector on
                // every frame.
                rotating = startVector.sqrMagnitude > MIN_DISTANCE_BEFORE_CHECKING_ANGLE * MIN_DISTANCE_BEFORE_CHECKING_ANGLE;
            }
            else
            {
                var currentVector = Input.GetTouch(1).position - Input.GetTouch(0).position;

                var angle = Vector2.Angle(startVector, currentVector);
                Vector3 cross = Vector3.Cross(startVector, currentVector);

                // Vector2.Angle is unsigned, so the z sign of the cross product supplies the
                // direction. Each gesture that passes 35° turns the object by exactly one 45° step
                // and then restarts tracking.
                if (angle > MIN_ROTATION_ANGLE)
                {
                    if (cross.z > 0)
                    {
                        // Left
                        oldObj._objectRotation = (oldObj._objectRotation + 45) % 360;
                        formes.Add(oldObj.Forme);
                        rotating = false;
                    }
                    else if (cross.z < 0)
                    {
                        // Right
                        oldObj._objectRotation = (oldObj._objectRotation + 315) % 360;
                        formes.Add(oldObj.Forme);
                        rotating = false;
                    }
                }
            }
        }
        else
        {
            // Any touch count other than two cancels a rotation that is in progress.
            rotating = false;
        }

        return formes;
    }

    /// <summary>
    /// Traite un clic du côté pc : sélection d'un objet ou déplacement de l'objet sélectionné d'une case.
    /// </summary>
    /// <param name="tangibleObjet"></param>
    /// <returns>Les formes concernées par le clic, ou null si aucune.</returns>
    private static List<Forme> traitementClic(TangibleObjectScript[] tangibleObjet)
    {
        if (oldObj != null)
        {
            oldObj.OccupiedCellColor = oldColor;
        }

        Vector3 mousePosition = Input.mousePosition;
        Vector3 screenPoint = new Vector3(mousePosition.x, mousePosition.y, 0);
        Vector3 v_mousePos = Camera.main.ScreenToWorldPoint(screenPoint);
        v_mousePos.z = tangibleObjet[0].transform.position.z;

        int i = 0;
        // The loop stops at the first object within 1.7 world units of the click, not at the
        // nearest one. tangibleObjet must not be empty, because element 0 is read above to get the
        // plane's z.
        for (; i < tangibleObjet.Length && Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) > 1.7f; i++) ;
        if (i >= tangibleObjet.Length)
        {
            return null;
        }

        // Once the loop has stopped inside the array, the distance here is always 1.7 or less, so
        // this branch never returns.
        if (Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) > 1.7f && reinit)
        {
            return null;
        }

        var formes = new List<Forme>();

        // A click within 0.5 of the object selects it. A click between 0.5 and 0.9 only reports
        // its shape. Anything farther away moves the current selection by one cell.
        if (Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) < .5f)
        {
            prevPosition = mousePosition;
            oldObj = tangibleObjet[i];
            oldObj.Simul = true;
            oldColor = tangibleObjet[i].OccupiedCellColor;
            tangibleObjet[i].OccupiedCellColor = Color.white;
            tangibleObjet[i].DefaultColor = false;
            // The marker square is drawn at the object's rotation plus 225°, wrapped to 0–359. For
            // example, a rotation of 90 gives 315.
            _fakeSquareRotation = (tangibleObjet[i]._objectRotation + 225) % 360;
            reinit = false;
            formes.Add(tangibleObjet[i].Forme);
            return formes;
        }

        if (Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) < .9f)
        {
            formes.Add(tangibleObjet[i].Forme);
            return formes;
        }

        if (oldObj == null)
            return null;
        int taille_grille = GridScript.cellSize;

        TangibleObjectScript objetSelectionne = oldObj;
        Vector3 v1 = new Vector3();
        Vector3 v2 = new Vector3();
        // The two candidate positions are one cell forward and one cell backward along the
        // object's orientation. A rotation that is not a multiple of 45 in the range 0–315 leaves
        // both at the origin.
        switch (objetSelectionne._objectRotation)
        {
            case 0:
                v1 = new Vector3(prevPosition.x + taille_grille, prevPosition.y, prevPosition.z);
                v2 = new Vector3(prevPosition.x - taille_grille, prevPosition.y, prevPosition.z);
                break;
            case 45:
                v1 = new Vector3(prevPosition.x + taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                v2 = new Vector3(prevPosition.x - taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                break;
            case 90:
                v1 = new Vector3(prevPosition.x, prevPosition.y + taille_grille, prevPosition.z);
                v2 = new Vector3(prevPosition.x, prevPosition.y - taille_grille, prevPosition.z);
                break;
            case 135:
                v1 = new Vector3(prevPosition.x - taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                v2 = new Vector3(prevPosition.x + taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                break;
            case 180:
                v1 = new Vector3(prevPosition.x - taille_grille, prevPosition.y, prevPosition.z);
                v2 = new Vector3(prevPosition.x + taille_grille, prevPosition.y, prevPosition.z);
                break;
            case 225:
                v1 = new Vector3(prevPosition.x - taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                v2 = new Vector3(prevPosition.x + taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                break;
            case 270:
                v1 = new Vector3(prevPosition.x, prevPosition.y - taille_grille, prevPosition.z);
                v2 = new Vector3(prevPosition.x, prevPosition.y + taille_grille, prevPosition.z);
                break;
            case 315:
                v1 = new Vector3(prevPosition.x + taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                v2 = new Vector3(prevPosition.x - taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                break;
        }
        // Only v1 and mousePosition are flattened to z = 0 before the distance test. v2 keeps
        // prevPosition.z.
        v1.z = 0;
        mousePosition.z = 0;

        List<Sommet> sommets = objetSelectionne.Forme.lesSommets;
        Vector3 anciennePosition = prevPosition;
        // The click moves the piece to v1 only when it lands within one cell of v1. Otherwise the
        // piece goes to v2.
        if (Vector3.Distance(mousePosition, v1) < taille_grille)
        {
            prevPosition = v1;
        }
        else
        {
            prevPosition = v2;
        }

        // The shape is translated by exactly the step prevPosition just made, so the moved shape
        // follows the piece one cell at a time.
        var translation = new Vecteur(new Sommet(anciennePosition.x, anciennePosition.y), new Sommet(prevPosition.x, prevPosition.y));
        Forme deplacee = new Forme(SommetsUtil.opTranslation(sommets, translation));
        deplacee.numeroObjet = objetSelectionne.formeOrigine.numeroObjet;
        formes.Add(deplacee);

        return formes;
    }



    private static IEnumerable<Square> GetMouseSquare(TangibleObjectScript[] tangibleObjet)
    {
        var squares = new List<Square>();


        if (Input.GetMouseButtonDown(0))
        {
            #region REMISE COULEUR
            if (oldObj != null)
            {
                oldObj.OccupiedCellColor = oldColor;
            }
            #endregion

            #region CALCUL OBJET APROCHE

            Vector3 mousePosition = Input.mousePosition;


            Vector3 screenPoint = new Vector3(mousePosition.x, mousePosition.y, 0);
            Vector3 v_mousePos = Camera.main.ScreenToWorldPoint(screenPoint);
            v_mousePos.z = tangibleObjet[0].transform.position.z;
            #endregion



            #region DETECTION OBJET
            int i = 0;
            for (; i < tangibleObjet.Length && Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) > 1.7f; i++) ;
            if (i >= tangibleObjet.Length)
            {
                return squares;
            }

            #endregion

            #region PRÉ-CONDITIONS


            if (Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) > 1.7f && reinit)
            {
                return squares;
            }

            #endregion

            #region SELECTION OBJET
            // In this path the selection radius is 0.9, and selecting an object returns no square.
            if (Vector3.Distance(v_mousePos, tangibleObjet[i].transform.position) < .9f)
            {
                prevPosition = mousePosition;
                oldObj = tangibleObjet[i];
                oldObj.Simul = true;
                oldColor = tangibleObjet[i].OccupiedCellColor;
                tangibleObjet[i].OccupiedCellColor = Color.white;
                tangibleObjet[i].DefaultColor = false;
                _fakeSquareRotation = (tangibleObjet[i]._objectRotation + 225) % 360;
                reinit = false;

                return squares;
            }
            #endregion

            if (oldObj == null)
                return squares;
            int taille_grille = GridScript.cellSize;

            TangibleObjectScript objetSelectionne = oldObj;
            Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();
            switch (objetSelectionne._objectRotation)
            {
                // Horizontal
                case 0:
                    v1 = new Vector3(prevPosition.x + taille_grille, prevPosition.y, prevPosition.z);
                    v2 = new Vector3(prevPosition.x - taille_grille, prevPosition.y, prevPosition.z);
                    break;
                // Haut-droite
                case 45:
                    v1 = new Vector3(prevPosition.x + taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                    v2 = new Vector3(prevPosition.x - taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                    break;
                // Vertical
                case 90:
                    v1 = new Vector3(prevPosition.x, prevPosition.y + taille_grille, prevPosition.z);
                    v2 = new Vector3(prevPosition.x, prevPosition.y - taille_grille, prevPosition.z);
                    break;
                // Haut-gauche
                case 135:
                    v1 = new Vector3(prevPosition.x - taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                    v2 = new Vector3(prevPosition.x + taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                    break;
                // Horizontal
                case 180:
                    v1 = new Vector3(prevPosition.x - taille_grille, prevPosition.y, prevPosition.z);
                    v2 = new Vector3(prevPosition.x + taille_grille, prevPosition.y, prevPosition.z);
                    break;
                // Haut-droite
                case 225:
                    v1 = new Vector3(prevPosition.x - taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                    v2 = new Vector3(prevPosition.x + taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                    break;
                // Vertical
                case 270:
                    v1 = new Vector3(prevPosition.x, prevPosition.y - taille_grille, prevPosition.z);
                    v2 = new Vector3(prevPosition.x, prevPosition.y + taille_grille, prevPosition.z);
                    break;
                // Haut-gauche
                case 315:
                    v1 = new Vector3(prevPosition.x + taille_grille, prevPosition.y - taille_grille, prevPosition.z);
                    v2 = new Vector3(prevPosition.x - taille_grille, prevPosition.y + taille_grille, prevPosition.z);
                    break;
            }
            v1.z = 0;
            mousePosition.z = 0;
            if (Vector3.Distance(mousePosition, v1) < taille_grille)
            {
                prevPosition = v1;
            }
            else
            {
                prevPosition = v2;
            }


            // The marker is a square with a 42-unit extent whose corners sit on the axes, turned
            // by _fakeSquareRotation around the new position. It is reported as if the table had
            // detected it.
            var rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
            var vertices = new List<Vector3>
            {
                prevPosition + Vector3.right * FakeSquareExtent,
                prevPosition + Vector3.up * FakeSquareExtent,
                prevPosition + Vector3.left * FakeSquareExtent,
                prevPosition + Vector3.down * FakeSquareExtent
            }
            .ConvertAll(corner => MathUtil.RotateAroundPoint(corner, prevPosition, rotation))
            .ConvertAll(corner => new Vector2(corner.x, corner.y));
            squares.Add(new Square(vertices));
        }

        // Si on change l'angle de l'objet physique
        if (reinit)
        {
            return squares;
        }

        #region ROTATION
        if (oldObj != null)
        {

            float MIN_DISTANCE_BEFORE_CHECKING_ANGLE = 90.0f;
            float MIN_ROTATION_ANGLE = 35f;

            if (Input.touchCount == 2)
            {
                if (!rotating)
                {
                    startVector = Input.GetTouch(1).position - Input.GetTouch(0).position;
                    rotating = startVector.sqrMagnitude > MIN_DISTANCE_BEFORE_CHECKING_ANGLE * MIN_DISTANCE_BEFORE_CHECKING_ANGLE;
                }
                else
                {
                    var currentVector = Input.GetTouch(1).position - Input.GetTouch(0).position;

                    var angle = Vector2.Angle(startVector, currentVector);
                    Vector3 cross = Vector3.Cross(startVector, currentVector);

                    if (angle > MIN_ROTATION_ANGLE)
                    {
                        if (cross.z > 0)
                        {
                            oldObj.Simul = true;
                            // Left
                            oldObj._objectRotation += 45;
                            _fakeSquareRotation += 45f;
                            rotating = false;

                        }
                        else if (cross.z < 0)
                        {
                            oldObj.Simul = true;
                            // Right
                            oldObj._objectRotation += 315;
                            _fakeSquareRotation += 315f;
                            rotating = false;
                        }

                        // The modulo is applied even when the cross z is 0, in which case no turn
                        // happens but a square is still emitted.
                        oldObj._objectRotation = oldObj._objectRotation % 360;
                        _fakeSquareRotation %= 360;

                        var rotation = Quaternion.Euler(0, 0, _fakeSquareRotation);
                        var vertices = new List<Vector3>
                        {
                            prevPosition + Vector3.right * FakeSquareExtent,
                            prevPosition + Vector3.up * FakeSquareExtent,
                            prevPosition + Vector3.left * FakeSquareExtent,
                            prevPosition + Vector3.down * FakeSquareExtent
                        }
                        .ConvertAll(corner => MathUtil.RotateAroundPoint(corner, prevPosition, rotation))
                        .ConvertAll(corner => new Vector2(corner.x, corner.y));
                        squares.Add(new Square(vertices));
                    }


                }
            }
            else
            {
                rotating = false;
            }
        }
        #endregion

        return squares;
    }

    /// <summary>
    /// Obtient l'TangibleObjectScript que touche l'utilisateur actuellement.
    /// </summary>
    /// <returns>L'TangibleObjectScript que touche l'utilisateur, ou null si aucun.</returns>
    private static TangibleObjectScript getObjectConcernee()
    {
        // prevPosition is used as a screen point here, so it has to hold screen coordinates.
        var ray = Camera.main.ScreenPointToRay(prevPosition);

        var hits = Physics2D.RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, _layer).ToList();
        if (hits.Count == 0)
        {
            return null;
        }

        // The hits are ordered by the distance from the hit point to each hit object's own
        // position, not by distance along the ray.
        hits.Sort(new RaycastHitDistanceComparer());
        return hits.First().transform.gameObject.GetComponent<TangibleObjectScript>();
    }

    /// <summary>
    /// Obtient la liste des carrés dans les points touchés sur la surface de la Multitouch wall.
    /// </summary>
    /// <param name="minEdgeLength">La longueur minimum d'un arc reliant 2 points.</param>
    /// <param name="maxEdgeLength">La longueur maximum d'un arc reliant 2 points.</param>
    /// <param name="precision">Le niveau de précision sur les longueurs</param>
    /// <returns>La liste des carrés trouvés, en coordonnées de la feuille de travail (tel que définies dans la configuration de l'environnement).</returns>
    /// <remarks>
    /// Pour trouver la liste des carrés, des vecteurs entre 2 touches seront créés pour chacun des couples de touches possibles.
    /// Les vecteurs trop longs ou trop courts seront rejetés. Les touches qui seront liées à aucun vecteur seront aussi rejetées.
    /// Pour chaque combinaison possible de 4 touches, vérifier de quel vecteur chaque touche est originaire et compter le nombre de touches dont elle est la destination.
    /// Les combinaisons respectivement sans touche liée entrante, avec 2 touches liées entrantes (cas où il y a une touche de trop) et avec plus de 1 touche liée sortante (cas où il n'y en a pas assez) sont rejetées.
    /// Pour chaque combinaison restante de 4 touches, calculer les distances entre chaque touche de façon ordonnée (première touche ayant le plus de touches liées sortantes jusqu'à la dernière touche). S'il y a des coïncidances pour chaque paire de distances
    /// non-diagonales, l'union des touches de cette combinaison forment un carré.
    /// Finalement, pour chaque carré, vérifier le compte des touches liées sortantes dans ses sommets, puis additionner ces comptes pour toutes les touches liées sortantes. S'il y a des doublons, rejeter les carrés dont les comptes sont les plus bas.
    /// Au total, cet algorithme a une complexité en O(n²+q^c[n, 4]) où n est le nombre de touches, q est le nombre de groupes de touches de longueurs similaires et c[n, 4] est le nombre de combinaison de 4 touches choisies parmi n.
    /// </remarks>
    private static IEnumerable<Square> GetSquares(float minEdgeLength, float maxEdgeLength, float precision)
    {
        var edges = new List<KeyValuePair<KeyValuePair<Vector2, Vector2>, float>>();
        foreach (var touches in Combinations.Choose(Input.touches, 2))
        {
            Vector2 pointOne = new Vector2(touches[0].position.x, touches[0].position.y);
            Vector2 pointTwo = new Vector2(touches[1].position.x, touches[1].position.y);
            float edgeDistance = Vector2.Distance(pointOne, pointTwo);
            if (minEdgeLength <= edgeDistance && edgeDistance <= maxEdgeLength)
            {
                edges.Add(new KeyValuePair<KeyValuePair<Vector2, Vector2>, float>(new KeyValuePair<Vector2, Vector2>(pointOne, pointTwo), edgeDistance));
            }
        }

        // The sort by length must come before the grouping loop, because the grouping assumes
        // edges of similar length are next to each other.
        edges.Sort((a, b) => a.Value.CompareTo(b.Value));
        int edgesKeeped = 0;
        var groups = new List<int>();
        // Group by edge group
        while (edgesKeeped != edges.Count)
        {
            // The edges are sorted by length, so FindLastIndex returns the end of the run of edges
            // within precision of the first unconsumed edge. This holds as long as the lengths
            // stay sorted. count is always at least 1, because the edge at edgesKeeped matches
            // itself, so the loop always advances.
            int count = edges.FindLastIndex(e => Mathf.Abs(e.Value - edges[edgesKeeped].Value) <= precision) - edgesKeeped + 1;
            // A square needs 4 edges of similar length. A run shorter than that is removed in
            // place, which keeps edgesKeeped pointing at the next candidate run without advancing
            // it.
            if (count >= 4)
            {
                edgesKeeped += count;
                groups.Add(count);
            }
            else
            {
                edges.RemoveRange(edgesKeeped, count);
            }
        }

        // Group by square
        var squares = new List<Square>();
        int index = 0;
        foreach (var group in groups)
        {
            // The HashSet merges endpoints that several edges in the group share, so each touch
            // point appears only once when the 4-point combinations are built.
            var vertices = new HashSet<Vector2>();
            for (int i = index; i < index + group; i++)
            {
                var vertex = edges[i].Key;
                vertices.Add(vertex.Key);
                vertices.Add(vertex.Value);
            }

            foreach (var potentialVertices in Combinations.Choose(vertices.ToArray(), 4))
            {
                bool hasSquare = true;
                // When the group has exactly 4 distinct vertices, they are accepted as a square
                // without any distance check. The checks below run only when there are more
                // vertices than that.
                if (vertices.Count != 4)
                {
                    // Find the 2 closest vertices
                    var indicesA = new List<int>();
                    for (int j = 1; j < 4; j++)
                    {
                        indicesA.Add(j);
                    }

                    // indicesA orders the other three vertices by their distance from vertex 0.
                    // The nearest one, vertexB, is taken as an adjacent corner, and the farthest
                    // one, indicesA[2], is taken as the diagonal.
                    indicesA.Sort((u, v) => Vector2.Distance(potentialVertices[0], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[0], potentialVertices[v])));
                    int vertexB = indicesA[0];
                    var indicesB = new List<int>();
                    for (int j = 0; j < 4; j++)
                    {
                        if (j != vertexB)
                        {
                            indicesB.Add(j);
                        }
                    }

                    indicesB.Sort((u, v) => Vector2.Distance(potentialVertices[vertexB], potentialVertices[u]).CompareTo(Vector2.Distance(potentialVertices[vertexB], potentialVertices[v])));
                    // Each of these tests compares two side lengths within precision: 0–B against
                    // 0–second-nearest, B–second-nearest against 0–farthest, and 0–B against B's
                    // second-nearest.
                    hasSquare = Mathf.Abs(Vector2.Distance(potentialVertices[0], potentialVertices[vertexB]) - Vector2.Distance(potentialVertices[0], potentialVertices[indicesA[1]])) <= precision &&
                          Mathf.Abs(Vector2.Distance(potentialVertices[vertexB], potentialVertices[indicesA[1]]) - Vector2.Distance(potentialVertices[0], potentialVertices[indicesA[2]])) <= precision &&
                          Mathf.Abs(Vector2.Distance(potentialVertices[0], potentialVertices[vertexB]) - Vector2.Distance(potentialVertices[vertexB], potentialVertices[indicesB[1]])) <= precision;
                }

                if (hasSquare)
                {
                    squares.Add(new Square(potentialVertices));
                }
            }

            index += group;
        }

        // Eliminate conflicts
        var vertexOccurrenceCount = new Dictionary<Vector2, int>();
        foreach (var vertex in squares.SelectMany(square => square.Vertices))
        {
            if (!vertexOccurrenceCount.ContainsKey(vertex))
            {
                vertexOccurrenceCount.Add(vertex, 0);
            }

            vertexOccurrenceCount[vertex]++;
        }

        // Each real square is expected to own 4 distinct vertices, so the distinct vertex count
        // divided by 4 (integer division) gives how many squares to keep. With 10 vertices, 2
        // squares are expected.
        int expectedSquareCount = vertexOccurrenceCount.Keys.Count / 4;
        if (squares.Count != expectedSquareCount)
        {
            // Squares are ordered by the summed occurrence counts of their vertices, so squares
            // whose corners are shared least come first. Taking the first vertexCount/4 keeps that
            // many. For example, 8 distinct vertices and 3 candidate squares keeps the 2 with the
            // lowest sums.
            squares.Sort((squareA, squareB) => squareA.Vertices.ConvertAll(vertex => vertexOccurrenceCount[vertex]).Sum().CompareTo(squareB.Vertices.ConvertAll(vertex => vertexOccurrenceCount[vertex]).Sum()));
            squares = squares.Take(expectedSquareCount).ToList();
        }

        return squares;
    }

    internal class RaycastHitDistanceComparer : IComparer<RaycastHit2D>
    {
        public int Compare(RaycastHit2D hitA, RaycastHit2D hitB)
        {
            // The comparison measures how far each hit point lies from the centre of the object it
            // hit.
            float distanceA = Vector3.Distance(hitA.point, hitA.transform.position);
            float distanceB = Vector3.Distance(hitB.point, hitB.transform.position);
            return distanceA.CompareTo(distanceB);
        }
    }
}

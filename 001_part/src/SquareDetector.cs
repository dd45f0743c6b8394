/*
 * Each frame outside Automatic mode, gets squares from a source chosen by the interaction type and
 * casts a ray through each square's center onto the tangible layer. The object nearest the hit
 * gets the square as a user interaction and is highlighted, while unmatched objects revert to
 * their default color. An empty raycast, or a hit without a TangibleObjectScript, sets
 * SquareProcessor.reinit. Update2 follows the same pattern, but maps forms to objects by number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SquareDetector : MonoBehaviour
{
    /// <summary>
    /// Orders hits by the distance from each hit point to the hit object's own transform position,
    /// not by distance along the ray.
    /// </summary>
    internal class RaycastHitDistanceComparer : IComparer<RaycastHit2D>
    {
        public int Compare(RaycastHit2D hitA, RaycastHit2D hitB)
        {
            float distanceA = Vector3.Distance(hitA.point, hitA.transform.position);
            float distanceB = Vector3.Distance(hitB.point, hitB.transform.position);
            return distanceA.CompareTo(distanceB);
        }
    }

    [Header("Scripts : ")]
    public PatternController patternController;

    private CalibrationConfiguration _calibration;
    private LayerMask _layer;
    private GameObject gameObjectPattern;


    public void Disable()
    {
        enabled = false;
    }

    public void Enable()
    {
        enabled = true;
    }
    
    private void Awake()
    {
        gameObjectPattern = GameObject.FindGameObjectWithTag("PatternController");
        _calibration = CalibrationManager.LoadConfiguration();
        _layer = LayerMask.GetMask("TangibleLayer");
    }

    // Update is called once per frame
    private void Update()
    {
        // Gathered before the mode check; later the array serves as the list of objects still to
        // revert, with matched entries set to null.
        GameObject[] to = GameObject.FindGameObjectsWithTag("TangibleObject");
        TangibleObjectScript[] tos = new TangibleObjectScript[to.Length];
        IEnumerable<Square> carres = null;
        for(int i = 0; i < to.Length; i++)
        {
            tos[i] = to[i].GetComponent<TangibleObjectScript>();
        }

        // Automatic mode skips detection and leaves all colors unchanged.
        if (GameModeManager.CurrentGameMode.Equals(GameMode.Automatic)) return;
        
        // Compute the set of squares or forms (icon du pixel)
        if(GameModeManager.CurrentInteractionType.Equals(InteractionType.UniquementSouris))
        {
            carres = SquareProcessor_souris.GetSquares(_calibration, tos);
        }
        else if (GameModeManager.CurrentInteractionType.Equals(InteractionType.UniquementTactile))
        {
            carres = SquareProcessor_tablette.GetSquares(_calibration, tos);

        }
        else if (GameModeManager.CurrentInteractionType.Equals(InteractionType.TabletteObjetsTangibles))
        {
            carres = patternController.GetSquares(tos);
        }
        else
        {
            // Any other interaction type uses SquareProcessor with the calibration and layer mask.
            carres = SquareProcessor.GetSquares(_calibration, _layer);
        }

        // A null set ends the frame without reverting colors; an empty set reverts nothing either,
        // since the loop never runs.
        if (carres == null) return;
        



        // For each square, check for game object in position.
        foreach (var square in carres)
        {
            // Setup a Vector3 with squarePosition.
            Vector3 position = new Vector3(square.Center.x, square.Center.y, Camera.main.transform.position.z);

            // Raycast at center, to find all TangibleObjects and then apply interationOnMe to the closer one.
            // This interaction will be process only if there is a TangibleObjectScript found.
            var ray = Camera.main.ScreenPointToRay(position);
            // Ray through the square's center in screen coordinates, filtered to the tangible
            // layer.
            var hits = (Physics2D.RaycastAll(ray.origin, ray.direction, Mathf.Infinity, _layer)).ToList();
            // With no hit, colors for this square stay untouched.
            if (hits.Count == 0) SquareProcessor.reinit = true;//Reinit demande
            else
            {
                hits.Sort(new RaycastHitDistanceComparer());

                var closestHit = hits.First();
                TangibleObjectScript hitObject = closestHit.transform.gameObject.GetComponent<TangibleObjectScript>();

                if (hitObject != null)
                {
                    //On enleve l'objet trouvé de la liste des objets qui doivent etre éteint.
                    int i = 0;
                    // Linear search for the slot holding the hit object, skipping slots cleared by
                    // earlier squares; nulling it keeps it from being reverted this frame.
                    while (i < to.Length && (to[i] == null || !to[i].GetComponent<TangibleObjectScript>().Equals(hitObject))) { i++; }
                    if (i < to.Length) to[i] = null;

                    //L'objet va se mettre à briller.
                    hitObject.DefaultColor = false;
                    hitObject.OccupiedCellColor = Color.white;
                    hitObject.ApplyUserInteraction(square, closestHit);
                }
                else SquareProcessor.reinit = true;//Reinit demande

                // Reset all other invisible interaction.
                if (carres.Count() > 0)
                {
                    // Runs after every square, so an object not yet matched reverts, and one
                    // matched by a later square is highlighted again then.
                    for (int id = 0; id < to.Length; id++)
                    {
                        if (to[id] != null) to[id].GetComponent<TangibleObjectScript>().DefaultColor = true;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Same flow using forms: each form names its object by number, and the reset runs once, only
    /// if at least one form was applied.
    /// </summary>
    private void Update2()
    {
        if (GameModeManager.CurrentGameMode.Equals(GameMode.Automatic)) return;

        // Compute the set of squares or forms (icon du pixel)
        GameObject[] go = GameObject.FindGameObjectsWithTag("TangibleObject");
        if (go == null) return;
        // One flag per object number, so numbers must lie in 0 to 9 or indexing throws.
        int[] off = new int[10];
        TangibleObjectScript[] tangibleObjects = new TangibleObjectScript[go.Length];
        for(int i = 0; i < go.Length; i++)
        {
            tangibleObjects[i] = go[i].GetComponent<TangibleObjectScript>();
        }
        var forms = SquareProcessor.GetForme(tangibleObjects);


        if (forms == null) return;

        int cmp = 0;
        foreach (var f in forms)
        {
            int tangibleObjectNumber = f.numeroObjet;
            var tangibleObject = TangibleObjectScript.FindTangibleObjectNumber(tangibleObjectNumber);

            tangibleObject.ApplyUserInteraction(f);
            off[tangibleObjectNumber] = 1;
            cmp++;
        }

        // Reset all other invisible interaction.
        if (cmp > 0)
        {
            for (int i = 0; i < go.Length; i++)
            {
                if (off[go[i].GetComponent<TangibleObjectScript>().TangibleObjectNumber] == 0)
                {
                    go[i].GetComponent<TangibleObjectScript>().DefaultColor = true;
                }
            }
        }
    }
}

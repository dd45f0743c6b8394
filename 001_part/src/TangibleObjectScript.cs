/*
 * Places a numbered marker on a grid cell, recolours and labels that cell, and turns input into
 * grid moves. Configure must run first; Update throws until it has. Input arrives either as a
 * raycast hit on a square or as a detected polygon. Both overloads of ApplyUserInteraction reduce
 * it to a Movement for ApplyMovement. ApplyMovement turns the arrow or records a target point,
 * reports player moves to the grid's interpreter, moves to the target cell when it is free,
 * re-aims the colliders and rebuilds the shape. _objectRotation holds the logical heading in
 * degrees, and the arrow's z angle holds the displayed one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TangibleScript.Movements;
using UnityEngine;

/// <summary>
/// Configure fetches this component with GetComponent, so the attribute keeps it present.
/// </summary>
[RequireComponent(typeof(PathRendererScript))]
public class TangibleObjectScript : MonoBehaviour
{
    public int TangibleObjectNumber;
    public Color OccupiedCellColor;
    public Color InitialColor;
    public GridScript GridScript;
    public Forme formeOrigine { get; set; }
    public Boolean Simul;
    public Boolean DefaultColor;
    /// <summary>
    /// Logical heading in degrees; determineMvt recognises only 0, 45, … 315, and any other value
    /// yields no move.
    /// </summary>
    public int _objectRotation;
    public GameObject Arrow{
        // The arrow is a child of the occupied cell, so this getter needs OccupiedCell set and
        // returns a different object after each cell change.
        get { return OccupiedCell.transform.Find("Arrow").gameObject; }
    }
    
    public GameObject OccupiedCell
    {
        get { return _occupiedCell; }
        set
        {
            // The old cell's arrow angle is carried to the new cell's arrow, since each cell has
            // its own.
            int? previousArrowRotation = null;
            if (_occupiedCell != null)
            {
                _occupiedCell.GetComponent<SpriteRenderer>().color = DefaultCellColor;
                _occupiedCell.GetComponentInChildren<TextMesh>().color = DefaultCellColor;
                var position = _occupiedCell.transform.position;
                // Puts the old cell back on the grid's z plane, undoing the Vector3.back offset
                // applied when it was occupied.
                position.z = GridScript.transform.position.z;
                _occupiedCell.transform.position = position;
                // Read before _occupiedCell changes, because ArrowRotation looks up the arrow
                // under the current cell.
                previousArrowRotation = ArrowRotation;
            }

            var newPosition = value.transform.position;
            newPosition.z = GridScript.transform.position.z;
            
            // Every assigned cell, including the first from Configure, adds a point to the drawn
            // trail.
            _pathRenderer.AddPoint(newPosition);

            transform.position = newPosition;

            _occupiedCell = value;
            _occupiedCell.GetComponent<SpriteRenderer>().color = Color.gray;
            // Shifts the occupied cell one unit along −z, off the grid plane, until the object
            // leaves it.
            _occupiedCell.transform.position += Vector3.back;
            TextMesh tm = _occupiedCell.GetComponentInChildren<TextMesh>();
            tm.color = OccupiedCellColor;
            tm.text = TangibleObjectNumber.ToString();

            // On the first assignment there is no previous angle; Configure sets the arrow
            // afterwards.
            if (previousArrowRotation.HasValue)
            {
                ArrowRotation = previousArrowRotation.Value;
            }
        }
    }

    private void Update()
    {
        if (!_isConfigured)
        {
            // Disabling first stops the exception from being thrown again every frame.
            enabled = false;
            throw new InvalidOperationException("This object needs to be configured before you can use it");
        }
        
        // While DefaultColor is set, any outside change to OccupiedCellColor is undone each frame;
        // the polygon path clears the flag when it switches to white.
        if (DefaultColor)
        {
            OccupiedCellColor = InitialColor;
        }
        
        var occupiedCellRenderer = _occupiedCell.GetComponent<SpriteRenderer>();

        if (InteractionDelay > MaxInteractionDelay)
        {
            // The blend factor climbs from 0 at 0.3 s to 1 at 1.3 s after the last move, e.g. 0.8
            // s gives 0.5, halfway to the half-alpha copy of the colour given to Configure.
            occupiedCellRenderer.color = Color.Lerp(OccupiedCellColor, _occupiedCellTransparentColor, Mathf.Clamp01(InteractionDelay - MaxInteractionDelay));
            return;
        }

        // Within MaxInteractionDelay of the last move, the cell shows the opaque colour.
        if (occupiedCellRenderer.color == OccupiedCellColor) return;
        occupiedCellRenderer.color = OccupiedCellColor;
    }
    
    /// <summary>
    /// Set once in Configure as the configured colour with alpha 0.5.
    /// </summary>
    private Color _occupiedCellTransparentColor;

    private bool _isConfigured;
    private PathRendererScript _pathRenderer;

    private int _drawSize;
    public int DrawSize
    {
        get { return _drawSize; }
        set
        {
            // Size is clamped to 1 or 2, so width is 0.06 or 0.24 times the grid's cell size;
            // _pathRenderer and GridScript must already be set.
            _drawSize = Mathf.Clamp(value, 1, 2);
            var width = 0.06f * Mathf.Pow(_drawSize, 2.0f);
            _pathRenderer.SetWidthAndSize(width * GridScript.AbsoluteCellSize, _drawSize);
        }
    }

    public Color DrawColor
    {
        get { return _pathRenderer.LineColor; }
        set { _pathRenderer.LineColor = value; }
    }

    /// <summary>
    /// Seconds after the last move before the cell starts fading.
    /// </summary>
    private const float MaxInteractionDelay = 0.3f;
    
    private float _lastInteractionTime;
    /// <summary>
    /// World point set by a forward or backward move, consumed and cleared by UpdateOccupiedCell.
    /// </summary>
    private Vector3? _lastInteractionPosition;
    
    /// <summary>
    /// UpdateColliders aims their offsets along the arrow; a zero offset marks that direction as
    /// leaving the grid.
    /// </summary>
    private BoxCollider2D _forwardCollider;
    private BoxCollider2D _backwardCollider;

    public float InteractionDelay
    {
        // Seconds since the last ApplyMovement; before any, this equals Time.time.
        get { return Time.time - _lastInteractionTime; }
    }

    private Color DefaultCellColor
    {
        get { return GridScript.CellColor; }
    }

    private int ArrowRotation
    {
        // Euler angles come back in 0–360, so an arrow set to −45 reads 315.
        get { return Mathf.RoundToInt(Arrow.transform.localRotation.eulerAngles.z); }
        set
        {
            Arrow.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, value));
        }
    }

    public Bounds Limits
    {
        // Grid bounds, used to zero collider offsets that would leave the grid.
        get { return GridScript.gameObject.Bounds(); }
    }

    private Forme _forme;
    private Forme zrForme;

    public Forme Forme
    {
        get { return _forme; }
        // Keeps the given shape as formeOrigine and builds _forme at the object's current screen
        // position; ApplyMovement calls this again after each move to re-centre it.
        set
        {
            formeOrigine = value;
            Vector3 posEcran = Camera.main.WorldToScreenPoint(this.transform.position);
            List<Sommet> sommets = formeOrigine.lesSommets;

            // transforme centimètres en points unity
            List<Sommet> lesSommets = transformeToUnity(sommets, posEcran);

            _forme = new Forme(lesSommets);
            _forme.numeroObjet = formeOrigine.numeroObjet;
        }
    }
    
    /// <summary>
    /// Adds each vertex's (x, y) to the screen position and converts to world with z 0; e.g. vertex
    /// (10, −5) with the object at screen (400, 300) becomes screen point (410, 295). The input
    /// list is not modified.
    /// </summary>
    public List<Sommet> transformeToUnity(List<Sommet> sommets, Vector3 posEcran)
    {
        List<Sommet> sommetsUnity = new List<Sommet>();
        
        foreach (Sommet s in sommets)
        {
            Vector3 pointEcran = new Vector3((float)s.x + posEcran.x, (float)s.y + posEcran.y, 0);
            Vector3 pointMonde = Camera.main.ScreenToWorldPoint(pointEcran);
            sommetsUnity.Add(new Sommet(pointMonde.x, pointMonde.y));
        }

        return sommetsUnity;
    }

    /// <summary>
    /// Order matters: GridScript before DrawSize and the OccupiedCell setter, which read it;
    /// _pathRenderer before DrawColor and DrawSize; OccupiedCell before Forme, the arrow and
    /// UpdateColliders.
    /// </summary>
    public void Configure(GridScript gridScript, int objectNumber, GameObject occupiedCell, int arrowRotation, Color cellColor, Forme figure)
    {
        var colliders = GetComponents<BoxCollider2D>();
        _forwardCollider = colliders[0];
        // Needs at least three BoxCollider2D components; the first is forward and the third
        // backward, and index 1 is not used here.
        _backwardCollider = colliders[2];
        
        GridScript = gridScript;

        OccupiedCellColor = cellColor;
        InitialColor = cellColor;

        _pathRenderer = GetComponent<PathRendererScript>();
        DrawColor = InitialColor;
        DrawSize = 1;
        
        _occupiedCellTransparentColor = OccupiedCellColor;
        _occupiedCellTransparentColor.a = 0.5f;

        TangibleObjectNumber = objectNumber;
        OccupiedCell = occupiedCell;
        transform.position = OccupiedCell.transform.position;
        // The logical heading keeps the raw value while the arrow is snapped, e.g. 100 gives
        // heading 100 but arrow 90.
        _objectRotation = arrowRotation;

        Forme = figure;
        // zrForme holds the latest detected shape; its precision is handed on to each new detected
        // shape.
        zrForme = new Forme(figure.lesSommets);
        zrForme.precision = formeOrigine.precision;
        
        // snap orientation à l'angle de 45 degrés le plus proche
        ArrowRotation = 45 * Mathf.RoundToInt(arrowRotation / 45.0f);

        UpdateColliders();
        
        _isConfigured = true;
    }

    public void ApplyUserInteraction(Square square, RaycastHit2D hit)
    {
        Movement? mvt = null;

        // Outside tablet mode and simulation, the heading is taken from the square's closest
        // rotation and normalised, e.g. −45 becomes 315.
        if (!GameModeManager.CurrentInteractionType.Equals(InteractionType.TabletteObjetsTangibles) && !Simul)
        {
            _objectRotation = square.GetClosestRotation(_objectRotation);
            _objectRotation = (_objectRotation + 360) % 360;
        }
        float rotationArrondie = Mathf.Repeat(45 * Mathf.RoundToInt(_objectRotation / 45.0f), 360.0f);

        // The signed gap between the arrow and the snapped heading; a turn always wins over a
        // move, and only one 45° step is taken per call, so a 90° gap needs two calls.
        float rotation = Mathf.RoundToInt(MathUtil.SignedDeltaAngle(ArrowRotation, rotationArrondie));

        if (rotation >= 45.0f)
        {
            mvt = Movement.TurnCW;
        }
        else if (rotation <= -45.0f)
        {
            mvt = Movement.TurnCCW;
        }
        else if (hit.collider == _forwardCollider && _forwardCollider.offset != Vector2.zero)
        {
            mvt = Movement.MoveForward;
        }
        else if (hit.collider == _backwardCollider && _backwardCollider.offset != Vector2.zero)
        {
            mvt = Movement.MoveBackward;
        }
        // Even with no movement, ApplyMovement refreshes the cell, colliders, timer and shape.
        ApplyMovement(mvt, true);
    }

    /// <summary>
    /// Handles a detected polygon: a shift of its centre of at least 0.9 units is tried as a move;
    /// otherwise, or if no move fits, a rotation is tried.
    /// </summary>
    public void ApplyUserInteraction(Forme formePresente)
    {
        formePresente.precision = zrForme.precision;
        zrForme = formePresente;
        Movement? mvt = null;

        Sommet cpresente = SommetsUtil.getCentre(formePresente.lesSommets);
        Vector3 pos = this.transform.position;
        Sommet cattendu = new Sommet(pos.x, pos.y);

        // Vector from the object's position to the detected centre.
        Vecteur translation = new Vecteur(cattendu, cpresente);

        if(translation.taille >= 0.9)
        {
            mvt = this.determineMvt(translation);
        }

        if (mvt == null) {
            // calcul de la rotation
            float rotationArrondie = Mathf.Repeat(45 * Mathf.RoundToInt(_objectRotation / 45.0f), 360.0f);

            float rotation = Mathf.RoundToInt(MathUtil.SignedDeltaAngle(ArrowRotation, rotationArrondie));

            if(!Simul)
            {
                rotation = 0;

                // Differences below −180 wrap up by 360, e.g. detected 10 and heading 315 give
                // −305, then 55, which exceeds 43 and turns clockwise.
                int r = (int)formePresente.rotation - _objectRotation;
                int r1 = r + 360;
                if (r1 < Mathf.Abs(r))
                {
                    r = r1 ;
                }

                if (r > 43)
                {
                    rotation =  45;
                }
                // Any difference above 180 becomes counter-clockwise, e.g. 270 with heading 0
                // turns −45.
                if (r < -43 || r > 180)
                {
                    rotation =  -45;
                }
                // Within 43° of a full turn counts as aligned, e.g. detected 350 and heading 0
                // give 350, which ends at 0.
                if (r >= 317)
                {
                    rotation =  0;
                }

            }
            int rotationOrigine = _objectRotation;
            if (rotation >= 45.0f)
            {
                // The heading is advanced here because ApplyMovement leaves it alone for player
                // moves.
                _objectRotation = (_objectRotation + 45) % 360;
                mvt = Movement.TurnCW;
            }
            else if (rotation <= -45.0f)
            {
                _objectRotation = (_objectRotation + 315) % 360;
                mvt = Movement.TurnCCW;
            }
            // In simulation the logical rotation is restored: the square processor has already set
            // it, and ApplyMovement only turns the arrow.
            if(Simul)
            {
                _objectRotation =rotationOrigine;
            }
        }
        // The first detected interaction switches the cell from the configured colour to white and
        // stops Update resetting it.
        if(OccupiedCellColor == InitialColor)
        {
            OccupiedCellColor = Color.white;
            DefaultColor = false;
        }
        // Unlike the square path, nothing is refreshed when no movement was found.
        if (mvt != null)
        {
            ApplyMovement(mvt, true);
        }
    }

    /// <summary>
    /// Each translation component becomes −1, 0 or 1 with a 0.4 dead zone. A move is chosen only
    /// when that direction matches the heading, giving forward, or its opposite, giving backward.
    /// Heading 0 points to +x and 90 to +y; e.g. heading 45 with (0.7, 0.8) gives (1, 1) and moves
    /// forward, while (0.85, 0.3) gives (1, 0) and no move.
    /// </summary>
    public Movement? determineMvt(Vecteur translation)
    {
        double marge = 0.4;
        Movement? mvt = null;
        int x = 0;

        if (translation.getX() > marge)
        {
            x = 1;
        }
        if (translation.getX() < - marge)
        {
            x = -1;
        }

        int y = 0;
        if (translation.getY() > marge)
        {
            y = 1;
        }
        if (translation.getY() < - marge)
        {
            y = -1;
        }
        
        switch (_objectRotation)
        {
            case 0:
            {
                if (x == 1 && y == 0)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == -1 && y == 0)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 45:
            {
                if (x == 1 && y == 1)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == -1 && y == -1)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 90:
            {
                if (x == 0 && y == 1)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == 0 && y == -1)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 135:
            {
                if (x == -1 && y == 1)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == 1 && y == -1)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 180:
            {
                if (x == -1 && y == 0)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == 1 && y == 0)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 225:
            {
                if (x == -1 && y == -1)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == 1 && y == 1)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 270:
            {
                if (x == 0 && y == -1)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == 0 && y == 1)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            case 315:
            {
                if (x == 1 && y == -1)
                {
                    mvt = Movement.MoveForward;
                }
                if (x == -1 && y == 1)
                {
                    mvt = Movement.MoveBackward;
                }

                break;
            }
            
        }
        if (mvt == null) {
            print("deplacement impossible : x, y, rotation" + x + "," + y + " " + _objectRotation);
        }
        return mvt;
    }

    /// <summary>
    /// Turns change the arrow by 45°; the heading changes only for non-player moves, since the
    /// player paths set _objectRotation themselves. Forward and backward moves record a target
    /// point. Player moves are reported to the interpreter. Then the cell, the colliders, the
    /// timestamp and the shape are updated.
    /// </summary>
    public void ApplyMovement(Movement? movement, Boolean isPlayerMovement)
    {
        if (movement != null)
        {
            if (movement == Movement.TurnCW)
            {
                ArrowRotation += 45;
                if (!isPlayerMovement)
                {
                    _objectRotation = (_objectRotation + 45) % 360;
                }
            }
            else if (movement == Movement.TurnCCW)
            {
                ArrowRotation -= 45;
                if (!isPlayerMovement)
                {
                    // Adding 315 is a 45° counter-clockwise step kept in 0–359.
                    _objectRotation = (_objectRotation + 315) % 360;
                }
            }
            else if (movement == Movement.MoveForward)
            {
                // The collider centre sits one offset step ahead; UpdateOccupiedCell later
                // raycasts it to find the target cell.
                _lastInteractionPosition = _forwardCollider.bounds.center;
            }
            else if (movement == Movement.MoveBackward)
            {
                _lastInteractionPosition = _backwardCollider.bounds.center;
            }

            if (isPlayerMovement)
            {
                GridScript.Interpreter.RegisterMovement(TangibleObjectNumber, movement.Value);
            }
        }

        // Runs before UpdateColliders so the colliders are re-aimed from the new cell.
        UpdateOccupiedCell();

        UpdateColliders();

        _lastInteractionTime = Time.time;
        // Rebuilds _forme from formeOrigine at the current position.
        Forme = formeOrigine;
    }

    public static TangibleObjectScript GetOccupyingObject(GameObject cell, TangibleObjectScript toIgnore = null)
    {
        if (cell == null) return null;
        // Scans every active instance; passing no toIgnore means a caller's own object counts as
        // an occupant.
        return List().FirstOrDefault(tangible => tangible != toIgnore && tangible.GetComponent<TangibleObjectScript>().OccupiedCell == cell);
    }

    public static List<TangibleObjectScript> List()
    {
        return FindObjectsOfType<TangibleObjectScript>().ToList();
    }

    public static GameObject RaycastCell(Vector3 position)
    {
        // Projects the world point to the screen at the camera's z and casts a ray against the
        // GridLayer only.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(new Vector3(position.x, position.y, Camera.main.transform.position.z));
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);

        var layerMask = LayerMask.GetMask("GridLayer");
        
        var hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, layerMask);
        // Anything hit that isn't tagged "Cell" is treated as no cell.
        if (hit.transform == null || hit.transform.tag != "Cell") return null;

        return hit.transform.gameObject;
    }

    public static TangibleObjectScript FindTangibleObject(int objectNumber)
    {
        var tangibleList = List().Select(tangibleObject => tangibleObject.GetComponent<TangibleObjectScript>());
        // An empty scene gives null, but a non-empty one without a matching number makes First
        // throw InvalidOperationException.
        return tangibleList.Count() > 0 ? tangibleList.First(tangibleObjectScript => tangibleObjectScript.TangibleObjectNumber == objectNumber) : null;
    }

    public static TangibleObjectScript FindTangibleObjectNumber(int objectNumber)
    {
       // Linear search over objects tagged "TangibleObject"; returns null when none matches.
       var tangibles = GameObject.FindGameObjectsWithTag("TangibleObject");
        if (tangibles == null || tangibles.Count() == 0) return null;

        var i = 0;
        while(i < tangibles.Length && tangibles[i].GetComponent<TangibleObjectScript>().TangibleObjectNumber != objectNumber)
        {
            ++i;
        }
        if (i < tangibles.Length)
        {
            return tangibles[i].GetComponent<TangibleObjectScript>();
        }
        else
        {
            return null;
        }
        
    }
    
    private void UpdateColliders()
    {
        // Forward and backward offsets point along and against MathUtil.Sign of the arrow's local
        // right direction.
        Vector3 normalizedDirection = MathUtil.Sign(Arrow.transform.localRotation * Vector3.right);
        _forwardCollider.offset = normalizedDirection;
        _backwardCollider.offset = -normalizedDirection;

        var bounds = Limits;
        
        if (!bounds.Contains(_forwardCollider.bounds.center))
        {
            // An offset that would put the collider centre off the grid is zeroed, which blocks
            // that move.
            _forwardCollider.offset = Vector2.zero;
        }
        
        bounds = Limits;
        
        if (!bounds.Contains(_backwardCollider.bounds.center))
        {
            _backwardCollider.offset = Vector2.zero;
        }
    }
    
    private GameObject _occupiedCell;
    
    private void UpdateOccupiedCell()
    {
        // Only forward or backward moves leave a pending point; turns return here.
        if (!_lastInteractionPosition.HasValue) return;
        
        var hitCell = RaycastCell(_lastInteractionPosition.Value);
        // Cleared before the occupancy check, so a blocked move is dropped, not retried.
        _lastInteractionPosition = null;
        
        var occupyingObject = GetOccupyingObject(hitCell);
        // The target is rejected when any object holds it, including this one, which stops a move
        // onto its own cell.
        if (occupyingObject != null) return;

        // déplacer aussi la forme
        var origine = OccupiedCell.transform.position;

        OccupiedCell = hitCell;

        var final = hitCell.transform.position;

        List<Sommet> lesSommets = _forme.lesSommets;
        // The shape is shifted by the same vector as the cell, from the old cell position to the
        // new one.
        Vecteur translation = new Vecteur(new Sommet(origine.x, origine.y), new Sommet(final.x, final.y));
        
        _forme = new Forme(SommetsUtil.opTranslation(lesSommets, translation));
        _forme.numeroObjet = formeOrigine.numeroObjet;
        
        transform.position = OccupiedCell.transform.position;
    }
}

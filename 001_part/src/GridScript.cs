/*
 * Builds a grid of cell objects from GridConfig, scales and positions it to fit the camera view,
 * and places configured tangible objects on its cells. initialise clears old cells and tagged
 * objects, creates the cells row by row into _cellMatrix, calls TransformToFit, and then spawns
 * the tangible objects, which need the finished matrix. getPosition and getCellAt convert between
 * cells and (column, row) coordinates over that same row-major matrix. cellSize and topBandHeight
 * are static, so every GridScript instance shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class GridScript : MonoBehaviour
{

    /******************/
    /* INITIALISATION */
    /******************/

    public TangibleScript.Configuration.GridConfiguration GridConfig;

    [Header("Configuration :")]
    public Color CellColor;
    /// <summary>
    /// The space between cells, expressed as a percentage of the cell size
    /// </summary>
    [Tooltip("The space between cells, expressed as a percentage of the cell size")]
    public float RelativeCellSpacing;

    [Space(10)]
    [Header("Scripts :")]
    public InterpreterScript Interpreter;

    /*********************/
    /* OBJET A MANIPULER */
    /*********************/

    public static int cellSize;
    /// <summary>
    /// Subtracted from the available height in TransformToFit, in world units.
    /// </summary>
    public static float topBandHeight;
    /// <summary>
    /// The outer list is indexed by row (i, y) and each inner list by column (j, x).
    /// </summary>
    private List<List<GameObject>> _cellMatrix;

    public float AbsoluteCellSpacing
    {
        // The cell's world size is the grid's x scale, so spacing scales with it; for example,
        // scale 2 with relative spacing 0.1 gives 0.2.
        get { return RelativeCellSpacing * transform.localScale.x; }
    }

    public float AbsoluteCellSize
    {
        // Cells sit one unscaled unit apart (plus spacing), so the grid's x scale is the world
        // width of one cell.
        get { return transform.localScale.x; }
    }

    public int Columns { get; set; }
    public int Lines { get; set; }

    /**
     * Lignes (Liste de 1*n) puis colonnes (Liste de n*n)
     */
    public List<List<GameObject>> CellsMatrix
    {
        get { return _cellMatrix; }
    }

    /// <summary>
    /// Permet de créer les cellules et les objets tangibles avec leurs formes respectives ainsi que de modifier la taille de la grille si elle est trop grande ou petite.
    /// </summary>
    /// <param name="modeles">Liste des modèles attendus.</param>
    public void initialise(List<Forme> modeles)
    {
        // A negative spacing is flipped, so offsets and colliders never shrink below one cell.
        RelativeCellSpacing = Mathf.Abs(RelativeCellSpacing);

        Columns = GridConfig.HorizontalCellCount;
        Lines = GridConfig.VerticalCellCount;

        // Integer pixel size is limited by half the screen width per column, then by the screen
        // height per line; 1920/(2*8)=120 and 1080/10=108 gives 108. TransformToFit later
        // overwrites this value.
        cellSize = Screen.width / (2 * Columns);

        if (cellSize > Screen.height / Lines)
        {
            cellSize = Screen.height / Lines;
        }

        GameObject gridOrigin = GameObject.FindGameObjectWithTag("GridOrigin");

        // DestroyImmediate removes these at once, so no earlier cell or tangible object remains
        // alongside the new ones.
        DestroyAll("Cell");
        DestroyAll("TangibleObject");

        // place the grid in the correct position
        gridOrigin.transform.position = new Vector3(0.0f, -3f, 0f);
        gridOrigin.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // destroy the grid first
        if (_cellMatrix != null)
        {
            foreach (List<GameObject> cells in _cellMatrix)
            {
                foreach (GameObject cell in cells)
                {
                    Destroy(cell);
                }
            }
        }

        _cellMatrix = new List<List<GameObject>>();

        // places cells
        UnityEngine.Object cellPrefab = Resources.Load("Prefabs/Cell");

        for (int i = 0; i < Lines; ++i)
        {
            List<GameObject> cells = new List<GameObject>();

            // instantiates a new cell, if possible
            for (int j = 0; j < Columns; ++j)
            {
                // A null instance is skipped, which leaves that row shorter than Columns.
                GameObject cell = Instantiate(cellPrefab) as GameObject;
                if (cell == null)
                    continue;

                // Column j goes to x=(1+s)*j+0.5 and row i to y=(1+s)*i+0.1; with s=0.1 and j=2, x
                // is 2.7.
                Vector3 celloffset = new Vector3((1.0f + RelativeCellSpacing) * j + 0.5f, (1.0f + RelativeCellSpacing) * i + 0.1f);
                cell.transform.position = gameObject.transform.position + celloffset;
                cell.transform.parent = gameObject.transform;

                // The collider is enlarged by the spacing so that the gap between neighbouring
                // cells still belongs to a cell.
                cell.GetComponent<BoxCollider2D>().size = Vector2.one + new Vector2(RelativeCellSpacing, RelativeCellSpacing);

                // sets cell color
                cell.GetComponentsInChildren<SpriteRenderer>().ToList().ForEach(spriteRenderer =>
                {
                    spriteRenderer.color = CellColor;
                });
                cell.GetComponentInChildren<TextMesh>().color = CellColor;

                // adds new cell
                cells.Add(cell);
            }

            // add cells to the rows list
            _cellMatrix.Add(cells);
        }

        // Cells are already parented, so scaling the grid here scales and moves them with it.
        TransformToFit();

        UnityEngine.Object tangibleObjectPrefab = Resources.Load("Prefabs/TangibleObject");
        Vector2 spacePadding = new Vector2((1.0f + RelativeCellSpacing), (1.0f + RelativeCellSpacing));

        foreach (KeyValuePair<int, TangibleScript.Evaluation.TangibleObjectConfiguration> kvp in GridConfig.TangibleObjects)
        {
            int id = kvp.Key;
            TangibleScript.Evaluation.TangibleObjectConfiguration config = kvp.Value;
            GameObject cell = _cellMatrix[config.PositionY][config.PositionX];
            GameObject tgbObject = Instantiate(tangibleObjectPrefab) as GameObject;

            // This return stops the placement of all remaining tangible objects.
            if (tgbObject == null)
                return;

            tgbObject.transform.parent = gameObject.transform;
            // The scale is relative to the already-scaled grid, so each object spans one cell plus
            // one gap.
            tgbObject.transform.localScale =
                    spacePadding; // Redimmensionne l'Objet Tangible la largeur de la case + la taille de l'écart entre deux cases
            // modeles is indexed by id-1, so ids start at 1; id 1 uses modeles[0].
            tgbObject
                    .GetComponent<TangibleObjectScript>()
                    .Configure(this, id, cell, config.Rotation, config.Color, modeles[id - 1]);
        }
    }

    /// <summary>
    /// Scans row by row and returns (column, row). If the cell is absent, the loop ends with j=0
    /// and i equal to the row count, and it returns (0, Lines).
    /// </summary>
    public Vector2 getPosition(GameObject cell)
    {
        int i = 0, j = 0;
        while (_cellMatrix[i][j] != cell)
        {
            j++;
            if (j >= _cellMatrix[i].Count)
            {
                j = 0;
                i++;
            }

            if (i >= _cellMatrix.Count)
                break;
        }

        return new Vector2(j, i);
    }

    public GameObject getCellAt(Vector2 vect)
    {
        int i = (int)vect.x;
        // The sign check below uses the raw floats because the int cast truncates toward zero, so
        // -0.5 would otherwise become 0.
        int j = (int)vect.y;

        // Indices below 0 are off the grid.
        if (vect.x < 0 || vect.y < 0)
            return null;


        // Column bounds come from the first row's count.
        if (i >= _cellMatrix[0].Count || j >= _cellMatrix.Count)
            return null;

        return _cellMatrix[j][i];
    }

    /******************************/
    /* ADAPTABILITE A LA TABLETTE */
    /******************************/


    private void TransformToFit()
    {
        // WIDTH & HEIGHT determination
        Vector3 cameraOrigin = Camera.main.ViewportToWorldPoint(Vector3.zero);
        // Distance in unit
        float availableWidth = Vector3.Distance(cameraOrigin, Camera.main.ViewportToWorldPoint(Vector3.right * 0.62f));
        // The usable area is 62% of the viewport width and 92% of its height, minus the top band,
        // measured as world distances from the bottom-left corner.
        float availableHeight = Vector3.Distance(cameraOrigin, Camera.main.ViewportToWorldPoint(Vector3.up * 0.92f)) - topBandHeight;

        float borderX = availableWidth / gameObject.Width();
        float borderY = availableHeight / gameObject.Height();
        // The smaller ratio keeps the grid inside both limits; width 10 over 5 gives 2, height 6
        // over 4 gives 1.5, so 1.5 is used.
        float borderFactor = Mathf.Min(borderX, borderY);

        // Recomputes the pixel cell size from the same screen fractions.
        cellSize = (int)(Screen.width * 0.62f / Columns);
        if (cellSize > (int)(Screen.height * 0.92f / Lines))
        {
            cellSize = (int)(Screen.height * 0.92f / Lines);
        }

        transform.localScale = transform.localScale * borderFactor;

        // Position grid in middle of the screen
        Vector3 middle = Camera.main.ViewportToWorldPoint(new Vector3(0.7f, 0.57f));
        // Shifts by half of Width() and Height() after scaling, relative to the viewport point
        // (0.7, 0.57).
        transform.position = new Vector3(middle.x - gameObject.Width() * 0.5f, middle.y - gameObject.Height() * 0.5f);
    }


    /* Manipule le jeu */

    private void DestroyAll(string tag)
    {
        GameObject[] taggedObjects = GameObject.FindGameObjectsWithTag(tag);
        if (taggedObjects.Count() > 0)
        {
            for (int i = 0; i < taggedObjects.Count(); i++)
            {
                // DestroyImmediate removes each object immediately instead of at the end of the
                // frame.
                DestroyImmediate(taggedObjects[i]);
            }
        }
    }
}

// Part of the example host (it plays the engine's part): the prefabs and the placeholder art the scripts load
// with Resources.Load, registered as the engine would find them in a Resources folder. Each prefab is shaped as
// its scripts use it (their GetComponent, tag and Find calls); the art is blank, each piece with its name.
//   Prefabs/Cell            GridScript, TangibleObjectScript, InterpreterScript (victory effect), Shaker
//   Prefabs/TangibleObject  GridScript, TangibleObjectScript (+ PathRendererScript by RequireComponent)
//   Prefabs/CodeLine        InterpreterScript.afficherSourceScript
//   Prefabs/PathConnector   PathRendererScript, VisualDebug
//   Prefabs/LineContainer   PathRendererScript
//   Images/CircleRing, Images/Tick (Sprite)             CalibrationScript
//   Images/Aide/intro, collaboration, si, pour, indentation, final (Texture)   LevelSelectorScript
using EngineStandIn;
using UnityEngine;

namespace Host
{
    public static class Prefabs
    {
        /// <summary>The help pictures LevelSelectorScript.showPopupInstructionWindow loads (as Texture).</summary>
        public static readonly string[] HelpPictures = { "intro", "collaboration", "si", "pour", "indentation", "final" };

        /// <summary>Registers every prefab and placeholder with the engine (after Engine.Reset, before a scene loads).</summary>
        public static void Register()
        {
            Engine.RegisterAsset("Prefabs/Cell", Cell());
            Engine.RegisterAsset("Prefabs/TangibleObject", TangibleObject());
            Engine.RegisterAsset("Prefabs/CodeLine", CodeLine());
            Engine.RegisterAsset("Prefabs/PathConnector", PathConnector());
            Engine.RegisterAsset("Prefabs/LineContainer", LineContainer());

            Engine.RegisterAsset("Images/CircleRing", SceneKit.Sprite("CircleRing"));
            Engine.RegisterAsset("Images/Tick", SceneKit.Sprite("Tick"));
            foreach (string picture in HelpPictures)
            {
                Engine.RegisterAsset("Images/Aide/" + picture, SceneKit.Texture(picture));
            }
        }

        /// <summary>
        /// A grid cell: tag Cell on GridLayer; a one-unit sprite with a box collider of the same size (GridScript widens
        /// it to cover the spacing); Shaker (shaken on a wrong move); a TrailRenderer, off until the victory effect; a
        /// child with the TextMesh showing the piece's number; a child named Arrow showing the piece's heading.
        /// </summary>
        static GameObject Cell()
        {
            GameObject cell = Prefab("Cell", "Cell", "GridLayer");
            cell.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("Cell");
            cell.AddComponent<BoxCollider2D>().size = Vector2.one;
            Shaker shaker = cell.AddComponent<Shaker>();
            shaker.Duration = 0.5f;
            shaker.Magnitude = 0.1f;
            TrailRenderer trail = cell.AddComponent<TrailRenderer>();
            trail.material = new Material(Shader.Find("Sprites/Default"));
            trail.enabled = false;

            GameObject number = new GameObject("Number");
            number.transform.SetParent(cell.transform, false);
            number.transform.localPosition = new Vector3(-0.3f, 0.3f, -0.1f);
            TextMesh text = AddTextMesh(number);
            text.characterSize = 0.1f;
            text.text = "";

            GameObject arrow = new GameObject("Arrow");
            arrow.transform.SetParent(cell.transform, false);
            arrow.transform.localPosition = new Vector3(0f, 0f, -0.1f);
            arrow.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            arrow.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("Arrow");
            return cell;
        }

        /// <summary>
        /// A piece: tag TangibleObject on TangibleLayer, TangibleObjectScript (PathRendererScript comes first through its
        /// RequireComponent), and three one-unit box colliders in the order Configure reads them: forward, body,
        /// backward (UpdateColliders moves the first and the last one cell ahead and behind).
        /// </summary>
        static GameObject TangibleObject()
        {
            GameObject piece = Prefab("TangibleObject", "TangibleObject", "TangibleLayer");
            piece.AddComponent<TangibleObjectScript>();
            piece.AddComponent<BoxCollider2D>().size = Vector2.one;   // forward
            piece.AddComponent<BoxCollider2D>().size = Vector2.one;   // body
            piece.AddComponent<BoxCollider2D>().size = Vector2.one;   // backward
            return piece;
        }

        /// <summary>A line of the code display: a TextMesh with its renderer (InterpreterScript tags it CODE).</summary>
        static GameObject CodeLine()
        {
            GameObject line = Prefab("CodeLine", null, null);
            // InterpreterScript sets the character size to 1 and puts the lines 0.22 apart: the prefab's scale makes
            // a line 0.2 high (and a character 0.1 wide), as the real prefab's small font does.
            line.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
            TextMesh text = AddTextMesh(line);
            text.characterSize = 1f;
            text.text = "";
            return line;
        }

        /// <summary>A dot joining two segments of a piece's path: tag PathConnector, a sprite.</summary>
        static GameObject PathConnector()
        {
            GameObject connector = Prefab("PathConnector", "PathConnector", null);
            connector.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("PathConnector");
            return connector;
        }

        /// <summary>One segment of a piece's path: tag LineContainer, a two-point LineRenderer, LineContainerScript.</summary>
        static GameObject LineContainer()
        {
            GameObject container = Prefab("LineContainer", "LineContainer", null);
            LineRenderer line = container.AddComponent<LineRenderer>();
            line.positionCount = 2;
            line.material = new Material(Shader.Find("Sprites/Default"));
            container.AddComponent<LineContainerScript>();
            return container;
        }

        // ---- helpers ----

        /// <summary>A TextMesh and the renderer that draws it (added only if the TextMesh did not bring one).</summary>
        static TextMesh AddTextMesh(GameObject go)
        {
            TextMesh text = go.AddComponent<TextMesh>();
            if (go.GetComponent<MeshRenderer>() == null)
            {
                go.AddComponent<MeshRenderer>();
            }
            return text;
        }

        /// <summary>
        /// A prefab's root, tagged and on its layer if given. It is built inactive, so that no Awake runs while it is
        /// built; Engine.RegisterAsset then keeps it out of the scene (no Find, no messages) and makes its root active,
        /// so that Instantiate gives active copies.
        /// </summary>
        static GameObject Prefab(string name, string tag, string layer)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            if (tag != null)
            {
                go.tag = tag;
            }
            if (layer != null)
            {
                go.layer = LayerMask.NameToLayer(layer);
            }
            return go;
        }
    }
}

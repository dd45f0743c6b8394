// Part of the example host (it plays the engine's part): small helpers that build scene objects by code,
// as the engine would load them from a scene file. An inspector value is a field set here in code.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class SceneKit
    {
        /// <summary>The main camera: tag MainCamera, orthographic of size 5, at (0, 0, -10).</summary>
        public static GameObject Camera()
        {
            GameObject go = Make("Main Camera", null, "MainCamera");
            UnityEngine.Camera cam = go.AddComponent<UnityEngine.Camera>();
            cam.orthographicSize = 5f;
            go.transform.position = new Vector3(0f, 0f, -10f);
            return go;
        }

        /// <summary>An empty active object, under parent if given, with a tag if given.</summary>
        public static GameObject Make(string name, GameObject parent = null, string tag = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            if (tag != null)
                go.tag = tag;
            return go;
        }

        /// <summary>An inactive object: add the components, set their fields, then SetActive(true) (Awake runs then).</summary>
        public static GameObject MakeInactive(string name, GameObject parent = null, string tag = null)
        {
            GameObject go = Make(name, parent, tag);
            go.SetActive(false);
            return go;
        }

        /// <summary>A control: an object with that name holding an Image and a Button calling onClick.</summary>
        public static Button Button(string name, GameObject parent, UnityAction onClick)
        {
            GameObject go = Make(name, parent);
            go.AddComponent<RectTransform>();
            Image image = go.AddComponent<UnityEngine.UI.Image>();
            image.sprite = Sprite(name);
            Button button = go.AddComponent<UnityEngine.UI.Button>();
            if (onClick != null)
                button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>A UI text.</summary>
        public static Text Text(string name, GameObject parent, string text = "")
        {
            GameObject go = Make(name, parent);
            go.AddComponent<RectTransform>();
            Text t = go.AddComponent<UnityEngine.UI.Text>();
            t.text = text;
            return t;
        }

        /// <summary>A UI image showing the sprite given (none when null).</summary>
        public static Image Image(string name, GameObject parent, Sprite sprite = null)
        {
            GameObject go = Make(name, parent);
            go.AddComponent<RectTransform>();
            Image image = go.AddComponent<UnityEngine.UI.Image>();
            image.sprite = sprite;
            return image;
        }

        /// <summary>A dropdown calling onChanged with the index picked.</summary>
        public static Dropdown Dropdown(string name, GameObject parent, UnityAction<int> onChanged)
        {
            GameObject go = Make(name, parent);
            go.AddComponent<RectTransform>();
            Dropdown dropdown = go.AddComponent<UnityEngine.UI.Dropdown>();
            if (onChanged != null)
                dropdown.onValueChanged.AddListener(onChanged);
            return dropdown;
        }

        /// <summary>A dropdown holding these options.</summary>
        public static Dropdown Dropdown(string name, GameObject parent, UnityAction<int> onChanged, params string[] options)
        {
            Dropdown dropdown = Dropdown(name, parent, onChanged);
            foreach (string option in options)
                dropdown.options.Add(new UnityEngine.UI.Dropdown.OptionData(option));
            return dropdown;
        }

        /// <summary>An input field calling onEndEdit with the text typed.</summary>
        public static InputField Input(string name, GameObject parent, UnityAction<string> onEndEdit)
        {
            GameObject go = Make(name, parent);
            go.AddComponent<RectTransform>();
            InputField field = go.AddComponent<InputField>();
            if (onEndEdit != null)
                field.onEndEdit.AddListener(onEndEdit);
            return field;
        }

        /// <summary>A blank placeholder sprite with that name (from a 1x1 white texture).</summary>
        public static Sprite Sprite(string name)
        {
            Texture2D texture = Texture(name);
            Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        /// <summary>A blank 1x1 white texture with that name.</summary>
        public static Texture2D Texture(string name)
        {
            Texture2D texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, Color.white);
            texture.Apply();
            texture.name = name;
            return texture;
        }

        /// <summary>Places a UI object at screen pixel (x, y) with a size of w x h pixels; returns it.</summary>
        public static T At<T>(T component, float x, float y, float w = 160f, float h = 40f) where T : Component
        {
            component.transform.position = new Vector3(x, y, 0f);
            RectTransform rect = component.GetComponent<RectTransform>();
            if (rect != null)
                rect.sizeDelta = new Vector2(w, h);
            return component;
        }

        /// <summary>A screen-space canvas: an object at the origin holding the UI, placed in screen pixels.</summary>
        public static GameObject Canvas(string name = "Canvas")
        {
            GameObject go = Make(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>The log viewer: an object holding Reporter then ReporterGUI.</summary>
        public static GameObject LogViewer()
        {
            GameObject go = Make("Reporter");
            go.AddComponent<Reporter>();
            go.AddComponent<ReporterGUI>();
            return go;
        }
    }
}

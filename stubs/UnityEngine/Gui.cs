// Stand-in for the Unity 4 engine (UnityEngine): immediate-mode GUI (GUI, GUIUtility, GUISkin, GUIStyle), recorded into Engine.Drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        public GUIStyle[] customStyles = new GUIStyle[0];

        /// <summary>The custom style with that name, or null.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            return customStyles.FirstOrDefault(s => s != null && s.name == styleName);
        }
    }

    public static class GUI
    {
        static GUISkin _skin, _defaultSkin;

        // The GUI matrix, a 2D affine map: x' = a x + c y + tx, y' = b x + d y + ty.
        internal static float a = 1, b, c, d = 1, tx, ty;

        public static Color color = Color.white;
        public static int depth;

        /// <summary>The skin set by the scripts, or a default one when never set (or set to null).</summary>
        public static GUISkin skin
        {
            get
            {
                if (_skin != null) return _skin;
                if (_defaultSkin == null) _defaultSkin = new GUISkin { name = "DefaultSkin" };
                return _defaultSkin;
            }
            set { _skin = value; }
        }

        internal static void ResetState()
        {
            _skin = _defaultSkin = null;
            color = Color.white;
            depth = 0;
            BeginScript(0);
        }

        /// <summary>Before each script's OnGUI: identity matrix, that script's last depth.</summary>
        internal static void BeginScript(int scriptDepth)
        {
            a = d = 1; b = c = tx = ty = 0;
            depth = scriptDepth;
        }

        /// <summary>new matrix = m after the current one.</summary>
        internal static void Compose(float ma, float mb, float mc, float md, float mtx, float mty)
        {
            float na = ma * a + mc * b, nb = mb * a + md * b;
            float nc = ma * c + mc * d, nd = mb * c + md * d;
            float ntx = ma * tx + mc * ty + mtx, nty = mb * tx + md * ty + mty;
            a = na; b = nb; c = nc; d = nd; tx = ntx; ty = nty;
        }

        /// <summary>The on-screen rect: bounding box of the rect's corners through the matrix.</summary>
        static Rect ToScreen(Rect r)
        {
            float[] xs = new float[4], ys = new float[4];
            int i = 0;
            foreach (var (px, py) in new[] { (r.xMin, r.yMin), (r.xMax, r.yMin), (r.xMin, r.yMax), (r.xMax, r.yMax) })
            {
                xs[i] = a * px + c * py + tx;
                ys[i] = b * px + d * py + ty;
                i++;
            }
            return new Rect(xs.Min(), ys.Min(), xs.Max() - xs.Min(), ys.Max() - ys.Min());
        }

        static Rect Record(string kind, Rect position, string text, Texture texture)
        {
            var onScreen = ToScreen(position);
            Engine.Drawn.Add(new GuiItem { Kind = kind, Rect = onScreen, Text = text, Texture = texture is null ? null : texture.name });
            return onScreen;
        }

        /// <summary>True in the frame mouse button 0 went down inside the rect; the first such button takes the click.</summary>
        static bool Clicked(Rect onScreen)
        {
            if (Engine.clickUsed || !Input.GetMouseButtonDown(0)) return false;
            var pointer = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            if (!onScreen.Contains(pointer)) return false;
            Engine.clickUsed = true;
            return true;
        }

        public static bool Button(Rect position, string text) { return Clicked(Record("Button", position, text, null)); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(Record("Button", position, text, null)); }
        public static bool Button(Rect position, Texture image) { return Clicked(Record("Button", position, null, image)); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(Record("Button", position, null, image)); }
        public static void Box(Rect position, string text) { Record("Box", position, text, null); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null); }
        public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, null, image); }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            GUI.Compose(scale.x, 0, 0, scale.y, pivot.x - scale.x * pivot.x, pivot.y - scale.y * pivot.y);
        }

        /// <summary>Rotates by angle degrees (clockwise on screen) around pivot.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            double rad = angle * Math.PI / 180.0;
            float cos = (float)Math.Cos(rad), sin = (float)Math.Sin(rad);
            GUI.Compose(cos, sin, -sin, cos, pivot.x - cos * pivot.x + sin * pivot.y, pivot.y - sin * pivot.x - cos * pivot.y);
        }
    }
}

/*
 * Draws text as a SimpleSprite. The font properties all forward to one GUIStyle, which Draw hands
 * with Text to GUI.Label inside the Position, Width and Height box. ConvertHexToDec turns
 * "#RRGGBB" text into a Color.
 */
using UnityEngine;

namespace Velvetra.Game.Engine.Unity.Plugin.BaseFreamework
{
    public class Label : SimpleSprite
    {
        #region constructors
        public Label()
        {
            // Width and Height start at 0 and must be set to give the label its box.
            Style = new GUIStyle();
            Text = string.Empty;
            Visible = true;
        }
        #endregion constructors

        #region Public methods

        public string Text { get; set; }
        public GUIStyle Style { get; set; }

        /// <summary>
        /// These wrap fields of Style, so assigning a new Style drops any values set through them.
        /// </summary>
        public int FontSize
        {
            get { return Style.fontSize; }
            set { Style.fontSize = value; }
        }

        public Color FontColor
        {
            get
            { return Style.normal.textColor; }
            set { Style.normal.textColor = value; }
        }

        public FontStyle FontStyle
        {
            get { return Style.fontStyle; }
            set { Style.fontStyle = value; }
        }

        public TextAnchor Alignment
        {
            get { return Style.alignment; }
            set { Style.alignment = value; }
        }

        public override void Draw()
        {
            // Color, Alpha and RenderMode from the base class are not applied here; the text
            // colour comes only from FontColor.
            GUI.Label(new Rect(Position.x, Position.y, Width, Height), Text, Style);
        }

        public static Color ConvertHexToDec(string hexColor)
        {
            // Reads only the text between the first and second '#', so a '#' must come before the
            // digits. Each pair of hex digits fills r, g and b in turn: "#FF8000" gives 255, 128
            // and 0, which becomes (1, 0.502, 0) with alpha 1. Characters after the sixth are
            // collected but never converted.
            var hexValue = hexColor.Trim().Split(new[] { '#' })[1].ToCharArray();
            float r = 0, g = 0, b = 0;
            string hex = string.Empty;
            for (int i = 0; i < hexValue.Length; i++)
            {
                hex += hexValue[i];
                if (i == 1)
                {
                    r = System.Convert.ToInt32(hex, 16);
                    hex = string.Empty;
                }
                else if (i == 3)
                {
                    g = System.Convert.ToInt32(hex, 16);
                    hex = string.Empty;
                }
                else if (i == 5)
                {
                    b = System.Convert.ToInt32(hex, 16);
                    hex = string.Empty;
                }
            }

            return new Color(r / 255, g / 255, b / 255);
        }


        #endregion Public methods
    }
}

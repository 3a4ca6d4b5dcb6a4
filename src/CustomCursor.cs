/*
 * Hides the system cursor and draws a 50×50 texture loaded from Resources "Cursor" in its place.
 * Update must run with the GUI scale before Draw is called from OnGUI.
 */
using UnityEngine;

public class CustomCursor
{
    private Texture _cursorTexture;
    private Vector2 _position;

    public CustomCursor()
    {
        this._position = new Vector2();
        Screen.showCursor = false;
        this._cursorTexture = Resources.Load("Cursor") as Texture;
    }

    public void Update(Vector2 scale)
    {
        // Divides by scale to map screen pixels into the scaled GUI space, and flips y because
        // mouse input counts from the bottom and GUI counts from the top.
        this._position = new Vector2(Input.mousePosition.x/scale.x,
            (Screen.height - Input.mousePosition.y)/scale.y);
    }

    public void Draw()
    {
        GUI.DrawTexture(new Rect(this._position.x, this._position.y, 50, 50), this._cursorTexture);
    }
}

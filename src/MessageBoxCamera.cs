/*
 * Builds a three-part message box in the IMGUI layer. Start creates a background and two
 * click-enabled buttons and keeps them in one list, and OnGUI draws that list on each GUI pass.
 * Because each button has a click subscriber, SimpleSprite.Draw renders it as a button, not a
 * plain texture.
 */
using System.Collections.Generic;
using Velvetra.Game.Engine.Unity.Plugin.BaseFreamework;
using UnityEngine;

[ExecuteInEditMode]
public class MessageBoxcamera : MonoBehaviour
{
	#region Private Fields
	
	private SimpleSprite _background;
	private SimpleSprite _confirmButton;
	private SimpleSprite _cancelButton;
	
	private List<SimpleSprite> _sprites;

	#endregion

	public void Start()
	{
		// List order is draw order, so the background, added first, lies under both buttons.
		_sprites = new List<SimpleSprite> ();

		_background = new SimpleSprite ("MessageBox/background");
		_background.Position = new Vector2 (640f, 400f);
		_sprites.Add (_background);

		_confirmButton = new SimpleSprite ("MessageBox/confirm");
		// The right edge sits 10 px left of the background's left edge plus half its width, and
		// the bottom edge sits 10 px above the background's bottom. For example, a 400x300
		// background and a 100x40 button give (730, 650).
		_confirmButton.Position = new Vector2 (_background.Position.x + _background.Width / 2 - _confirmButton.Width - 10f, _background.Position.y + _background.Height - _confirmButton.Height - 10f);
		_confirmButton.OnClick += _confirmButton_OnClick;
		_sprites.Add (_confirmButton);
		
		_cancelButton = new SimpleSprite ("MessageBox/cancel" );
		// Mirrors the confirm button: the left edge is 10 px right of the same midpoint, with the
		// same bottom gap.
		_cancelButton.Position = new Vector2 (_background.Position.x + _background.Width / 2 + 10f, _background.Position.y + _background.Height - _cancelButton.Height - 10f);
		_cancelButton.OnClick += _cancelButton_OnClick;
		_sprites.Add (_cancelButton);
	}

	void _cancelButton_OnClick()
	{
	}
	
	void _confirmButton_OnClick()
	{
	}
	
	public void OnGUI()
	{
		_sprites.ForEach(x => x.Draw());
	}
}

/*
 * Draws a scaled options menu whose first button toggles the stored Sound preference and this
 * object's AudioSource, while the other buttons open external pages or return to the menu scene;
 * Start loads or creates the preference before OnGUI first shows it.
 */
using UnityEngine;
using System;

public class OptionsMenu : MonoBehaviour {
	public string Title = "Title";
	public Rect WindowRect = new Rect(635, 395, 10, 10);
	
	public Vector2 ButtonSize;
	public string[] ButtonLabel;		
	private string _sound = string.Empty;
	public GUISkin skin;
	
	float _scaleX;
	float _scaleY;

	// Use this for initialization
	void Start () {
		// Moves the window so its bottom-right corner sits at the layout centre (640, 400).
		WindowRect = new Rect(640 - WindowRect.width, 400 - WindowRect.height, WindowRect.width, WindowRect.height);

		_scaleX = Screen.width / 1280.0f;
		_scaleY = Screen.height / 800.0f;

		if(PlayerPrefs.HasKey("Sound"))
		{
			if(PlayerPrefs.GetString("Sound").Equals("ON"))
			{
				if(audio != null)
				{
					audio.mute = false;
				}
				_sound = "ON";
			}
			else
			{
				if(audio != null)
				{
					audio.mute = true;
				}
				_sound = "OFF";
			}
		}
		else
		{
			PlayerPrefs.SetString("Sound", "ON");
			_sound = "ON";
		}
	}
	
	void OnGUI()
	{	
		GUI.skin = skin;
		GUIUtility.ScaleAroundPivot(new Vector2 (_scaleX, _scaleY), Vector2.zero);

		GUI.Box(WindowRect, Title);
		
		// Centres the button column on y = 550 with 30-unit gaps; for example, four buttons 60
		// high start at 550 - 4*90/2 = 370 and sit at 370, 460, 550 and 640.
		float starterPosition = 550 - ((ButtonLabel.Length * (ButtonSize.y + 30)) / 2);
		
		for (int i = 0; i < ButtonLabel.Length; i++)
		{
			if(i == 0)
			{			
				if(GUI.Button (new Rect( 640 -ButtonSize.x /2, starterPosition + ((30 + ButtonSize.y)* i), ButtonSize.x, ButtonSize.y), ButtonLabel[i] + ":   " + _sound))
				{	
					ClickActions(i);			
				}
			}
			else
			{
				if(GUI.Button (new Rect( 640 -ButtonSize.x /2, starterPosition + ((30 + ButtonSize.y) * i), ButtonSize.x, ButtonSize.y), ButtonLabel[i]))
				{
					ClickActions(i);
				}
			}			
		}
	}
	
	public void ClickActions(int id)
	{		
		switch (id) 
		{
		case 0:
			// Any stored value other than ON is treated as OFF and switched to ON.
			if(PlayerPrefs.GetString("Sound").Equals("ON"))
			{
				PlayerPrefs.SetString("Sound", "OFF");
				if(audio != null)
				{
					audio.mute = true;
				}
				_sound = "OFF";
			}
			else
			{
				PlayerPrefs.SetString("Sound", "ON");
				if(audio != null)
				{
					audio.mute = false;
				}
				_sound = "ON";
			}
			break;
		case 1:
			Application.OpenURL("http://www.gamestudio.example/site/contact");
			break;
		case 2:
			Application.OpenURL("http://www.gamestudio.example/");
			break;
		case 3:
			Application.LoadLevel ( "MenuScene" );
			break;
		default:
			break;
		}
	}
}

/*
 * Shows a splash texture centred on screen through OnGUI. After SplashTime seconds, it loads
 * NextSceneName and destroys this object's camera and this component. LoadNextScene does the same
 * at once.
 */
using UnityEngine;

public class VelvetraIntroScene : MonoBehaviour
{
    public Texture Splash;
  
    public float SplashTime = 2.0f;

    public string NextSceneName = string.Empty;

    private float _time = 0;

    private Rect _splashPosition;

    // Use this for initialization
    public void Start()
    {
        // Computed once from the screen size with integer division. Example: a 1920-wide screen
        // and a 512-wide splash give x = 960 − 256 = 704.
        _splashPosition = new Rect(Screen.width / 2 - Splash.width / 2, Screen.height / 2 - Splash.height / 2,
            Splash.width, Splash.height);
    }


    // Update is called once per frame
    private void Update()
    {
        _time += Time.deltaTime;

        if (_time > SplashTime)
        {
            // Reset before loading, so the timer starts from zero if the component keeps running.
            _time = 0;
            Application.LoadLevel(NextSceneName);
            Destroy(GetComponent<Camera>());
            Destroy(this);
        }
    }

    public void LoadNextScene()
    {
        Application.LoadLevel(NextSceneName);
        Destroy(GetComponent<Camera>());
        Destroy(this);
    }

    public void OnGUI()
    {
        GUI.DrawTexture(_splashPosition, Splash);
    }
}

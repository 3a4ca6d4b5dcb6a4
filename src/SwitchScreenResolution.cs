using UnityEngine;

public class SwitchScreenResolution : MonoBehaviour {
	public enum Aspects
	{
		WideScreen,
		FullScreen
	}

	/// <summary>
	/// Exact float comparison: 768/1024 is exactly 0.75. Any other shape, even one close to 4:3,
	/// gets a 16:10 camera.
	/// </summary>
	public void Start () {
		//Pegamos o aspecto atual.
		float screenRatio = (float) Screen.height / Screen.width;
		//Se for em fullscreen (iPad).
		if (screenRatio == 0.75) {
			Camera.main.aspect = 4f/3f;
		} else
			//Camera normal (WideScreen - iPhone)
			Camera.main.aspect = 16f/10f;
	}

	//Descobre o aspecto de tela.
	public static Aspects GetAspect(){
		float screenRatio = (float)Screen.height / Screen.width;
		if (screenRatio == 0.75f)
			//Se for iPad (4:3) retorna fullscreen
			return Aspects.FullScreen;
		
		//Se não for iPad retorna WideScreen (iPhone)
		return Aspects.WideScreen;
	
	}
}

using UnityEngine;
using UnityEngine.UI;


public class SplashTimer : MonoBehaviour 
{
	public Image logo;
	public float timer;
	public Color startColor;
	public Color endColor;
	public string sceneToLoad;

	private float timerCounter;

	private float startFadeInTime;
	private float startFadeOutTime;

	private bool fadeIn;
	private bool fadeOut;

	private AsyncOperation nextLevel;

	void Start () 
	{
		timerCounter = 0f;
		logo.color = startColor;
		fadeIn = true;
		fadeOut = false;

		// The next scene loads in the background from the start but stays inactive until timer
		// seconds pass.
		nextLevel = Application.LoadLevelAsync (sceneToLoad);
		nextLevel.allowSceneActivation = false;

		startFadeInTime = Time.time;
	}

	void Update () 
	{
		timerCounter += Time.deltaTime;

		if(timerCounter >= timer)
		{
			nextLevel.allowSceneActivation = true;
		}

		// Si se completo el fadeIn comienza el fadeOut
		// 1.- Se cambia la bandera fadeIn a false
		// 2.- Se establece startFadeOutTime
		// 3.- Se cambia la bandera fadeOut a true
		if (logo.color == endColor && fadeIn)
		{
			startFadeOutTime = Time.time;
			fadeIn = false;
			fadeOut = true;
		} 

		// Si el fadeIn no se completo y el bool es true se llama normal al lerp
		if(logo.color != endColor && fadeIn)
		{
			// Each fade lasts 1.5 s, so at 0.75 s the factor is 0.5. Color.Lerp clamps the factor
			// at 1, so the logo reaches endColor exactly, which the check above needs.
			logo.color = Color.Lerp(startColor,endColor,(Time.time - startFadeInTime) / 1.5f);
		}

		// Si el fadeIn esta completo y el fadeOut no se ha completado 
		// se puede ejecutar el calculo de fadeOut y ya no realizara acciones
		if(logo.color != startColor && fadeOut)
		{
			// Once the logo is back at startColor, it stops changing.
			logo.color = Color.Lerp(endColor,startColor,(Time.time - startFadeOutTime) / 1.5f);
		}
	}
}

/*
 * Draws a full-screen black fade overlay and a loading screen with a spinning ring, progress bar
 * and optional help image, applies shadow and ambient-occlusion preferences, and loads scenes
 * asynchronously. Start covers the screen at full opacity with audio muted and starts the Fade
 * coroutines, while OnGUI reads Fade.alphaVal every frame as the overlay's alpha. StartLoading
 * sets loading, which switches OnGUI to the loading screen while LoadLevelWithRealProgress updates
 * the bar width.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;

public class FadeGUI : MonoBehaviour
{
	public GUISkin skin;

	AsyncOperation ao;
	/// <summary>
	/// The screen may not be read while the component is created, so Start sets the bar length.
	/// </summary>
	float loadBarLength;
	float loadBarProg;
	public bool loading;
	public Texture help;
	float rotAngle;
	IEnumerator Start ()
	{
		loadBarLength = Screen.width / 1.5f;
		DoShadows ();
		Fade.alphaVal = 1;
		AudioListener.volume = 0f;
		StartCoroutine(Fade.FadeScreen(0f, 0.5f));
		StartCoroutine(Fade.FadeAudio(1f, 0.5f));
		yield return new WaitForSeconds (0.6f);
	}
	public void ChangeAO ()
	{
		// Only the exact strings "True" and "False" change anything, and a component on this
		// object is used before one in a child.
		if (PlayerPrefs.GetString ("AO") == "True")
		{
			if (GetComponent<ScreenSpaceAmbientOcclusion>())
			{
				GetComponent<ScreenSpaceAmbientOcclusion> ().enabled = true;
			}
			else if (GetComponentInChildren<ScreenSpaceAmbientOcclusion>())
			{
				GetComponentInChildren<ScreenSpaceAmbientOcclusion> ().enabled = true;
			}
		}
		else if (PlayerPrefs.GetString ("AO") == "False")
		{
			if (GetComponent<ScreenSpaceAmbientOcclusion>())
			{
				GetComponent<ScreenSpaceAmbientOcclusion> ().enabled = false;
			}
			else if (GetComponentInChildren<ScreenSpaceAmbientOcclusion>())
			{
				GetComponentInChildren<ScreenSpaceAmbientOcclusion> ().enabled = false;
			}	
		}
	}
	public void DoShadows ()
	{
		// Any value other than "True", including a missing key, turns shadows off for every light
		// found at the time of the call.
		if (PlayerPrefs.GetString ("Shadows") == "True")
		{
			Light[] lights = FindObjectsOfType<Light>();
			foreach (Light light in lights)
			{
				light.shadows = LightShadows.Hard;
			}
		}
		else
		{
			Light[] lights = FindObjectsOfType<Light>();
			foreach (Light light in lights)
			{
				light.shadows = LightShadows.None;
			}
		}
	}
	public void StartLoading (string levelName)
	{
		StartCoroutine (LoadLevelWithRealProgress (levelName));
		loading = true;
	}
	void OnGUI ()
	{
		GUI.skin = skin;
		// Lower depth draws on top, so this overlay covers OnGUI output of scripts with a higher
		// depth.
		GUI.depth = -20;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Fade.alphaVal);
		GUI.Box(new Rect(0f,0f,Screen.width,Screen.height),string.Empty,"Black");
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
		if (loading)
		{
			GUI.Box (new Rect (0f,0f,Screen.width,Screen.height), string.Empty, "Black");
			ShowLoading ();
		}
	}
	void ShowLoading ()
	{
		rotAngle += 40f * Time.deltaTime;
		// Screen.height / 6 uses integer division; at 1080 pixels the inner ring is 180 wide, the
		// outer about 233, centred near (117, 963) in the bottom-left corner.
		Vector2 loadCircCenter = new Vector2 ((Screen.height / 6 * 1.2965117f) / 2, Screen.height - (Screen.height / 6 * 1.2965117f) / 2);
		GUI.Box (new Rect (loadCircCenter.x - Screen.height / 6 / 2, loadCircCenter.y - Screen.height / 6 / 2, Screen.height / 6, Screen.height / 6), string.Empty, "InnerRing");
		// Rotating, drawing and rotating back makes only the outer ring spin.
		GUIUtility.RotateAroundPivot (rotAngle, loadCircCenter);
		GUI.Box (new Rect (loadCircCenter.x - (Screen.height / 6 * 1.2965117f) / 2, loadCircCenter.y - (Screen.height / 6 * 1.2965117f) / 2, Screen.height / 6 * 1.2965117f, Screen.height / 6 * 1.2965117f), string.Empty, "OuterRing");
		GUIUtility.RotateAroundPivot (-rotAngle, loadCircCenter);
		GUI.Box (new Rect (loadCircCenter.x + (Screen.height / 6 * 1.2965117f) / 1.5f, loadCircCenter.y - (Screen.height / 14) / 2, loadBarProg, Screen.height / 14), string.Empty, "LoadingFill");
		GUI.Box (new Rect (loadCircCenter.x + (Screen.height / 6 * 1.2965117f) / 1.5f, loadCircCenter.y - (Screen.height / 14) / 2, loadBarLength, Screen.height / 14), string.Empty, "LoadingBackground");
		if (help != null)
		{
			// A centred 16:9 image two thirds of the screen wide; at 1920x1080 it is 1280 by 720
			// at x 320, y 180.
			GUI.DrawTexture (new Rect (Screen.width / 6, Screen.height / 2 - ((Screen.width / 1.5f) / (16f / 9f)) / 2, Screen.width / 1.5f, (Screen.width / 1.5f) / (16f / 9f)), help);
		}
	}
	public IEnumerator LoadLevelWithRealProgress (string levelName)
	{
		loading = true;
		yield return new WaitForSeconds (0.25f);
		ao = SceneManager.LoadSceneAsync(levelName);
		// While activation is held back, progress stops at 0.9 and isDone stays false, so the
		// branch below fills the bar and lets the scene activate to end the loop.
		ao.allowSceneActivation = false;
		while (!ao.isDone)
		{
			// At 1920 wide the bar is 1280 long, so progress 0.45 draws 576.
			loadBarProg = loadBarLength * ao.progress;
        	if(ao.progress == 0.9f)
			{
				loadBarProg = loadBarLength;
				ao.allowSceneActivation = true;
			}
        	yield return null;
   		}
	}
}

/*
 * Runs the main menu: an intro animation of textures, a fade into the menu, Play, Options and Quit
 * buttons, and an options page for detail and texture quality. Start forces ambient occlusion off
 * through the FadeGUI on the same object and starts DoAnim, which steps through animClips and then
 * runs FadeScreen to lower transparency from 1 to 0. OnGUI draws the intro at alpha transparency
 * and the menu at 1 - transparency, so one crossfade swaps them. Play hands off to FadeGUI's
 * loader, and detail choices are stored in PlayerPrefs and pushed to every DetailSetting.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour
{
	public GUISkin skin;
	public bool showOptions;
	public AudioClip pressNoise;
	public AudioClip pressSmallNoise;

	public Texture[] animClips;
	/// <summary>
	/// Index of the animClips frame drawn by OnGUI; animClips needs at least one texture or OnGUI
	/// fails on its first frame.
	/// </summary>
	public int anim;

	/// <summary>
	/// 1 while the intro plays, 0 once the menu is fully shown.
	/// </summary>
	public float transparency = 1;

	void Start ()
	{
		// Any saved AO value is overwritten with "False" on each menu start, so ambient occlusion
		// is off here.
		PlayerPrefs.SetString ("AO", "False");
		GetComponent<FadeGUI> ().ChangeAO ();
		StartCoroutine (DoAnim (0.1f));
	}
	void OnGUI ()
	{
		GUI.skin = skin;
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, transparency);
		GUI.Box(new Rect(0f,0f,Screen.width,Screen.height),string.Empty,"Black");
		GUI.DrawTexture(new Rect(0f,0f,Screen.width,Screen.height),animClips[anim]);
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1 - transparency);
		GUI.Box(new Rect(0f,0f,Screen.width,Screen.height),string.Empty,"Space");
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
		GUI.Box(new Rect(0f,0f,Screen.width,Screen.height),string.Empty,"Border");
		// This alpha stays set for all buttons below, so they fade in together with the menu
		// background.
		GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1 - transparency);

		if (!showOptions)
		{
			GUI.Box (new Rect (Screen.width / 4, Screen.height / 14, Screen.width / 2, (Screen.width / 2) / 3.121f), string.Empty, "Title");

			GUILayout.BeginArea (new Rect (Screen.width / 4, Screen.height / 2.25f, Screen.width / 2, Screen.height / 2));
			
			GUILayout.BeginHorizontal ();
			// Centres the button in the half-screen-wide area: at 1920x1080 the button is 108 high
			// and 517.2 wide, so the gap is 480 - 258.6 = 221.4.
			GUILayout.Space (Screen.width / 4 - (((Screen.height / 10) * 4.789f) / 2));
			if (GUILayout.Button (string.Empty, "Play", GUILayout.Height (Screen.height / 10), GUILayout.Width ((Screen.height / 10) * 4.789f)))
			{
				// Repeated clicks during a load don't start a second load, but the click sound
				// still plays.
				if (!GetComponent<FadeGUI>().loading)
				{
					GetComponent<FadeGUI>().StartLoading("Test");
				}
				PlayNoise();
			}
			GUILayout.EndHorizontal ();

			GUILayout.Space (Screen.height / 15);

			GUILayout.BeginHorizontal ();
			GUILayout.Space (Screen.width / 4 - (((Screen.height / 10) * 8.072f) / 2));
			if (GUILayout.Button (string.Empty, "Options", GUILayout.Height (Screen.height / 10), GUILayout.Width ((Screen.height / 10) * 8.072f)))
			{
				showOptions = true;
				PlayNoise();
			}
			GUILayout.EndHorizontal ();

			GUILayout.Space (Screen.height / 15);

			GUILayout.BeginHorizontal ();
			GUILayout.Space (Screen.width / 4 - (((Screen.height / 10) * 3.699f) / 2));
			if (GUILayout.Button (string.Empty, "Quit", GUILayout.Height (Screen.height / 10), GUILayout.Width ((Screen.height / 10) * 3.699f)))
			{
				PlayNoise();
				Application.Quit ();
			}
			GUILayout.EndHorizontal ();

			GUILayout.EndArea ();
		}

		if (showOptions)
		{
			GUILayout.BeginArea(new Rect(Screen.width / 5, Screen.height / 4, Screen.width / 1.6f, Screen.height / 1.1f));
			GUILayout.Box (string.Empty, "Detail", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 6.225f));
			GUILayout.BeginHorizontal ();
			// The "On" style marks the current choice; clicking either style stores the level and
			// reapplies it at once to every active DetailSetting.
			if (PlayerPrefs.GetString("Detail") != "Low")
			{
				if (GUILayout.Button (string.Empty, "LowOff", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlayerPrefs.SetString ("Detail", "Low");
					PlaySmallNoise();
					DetailSetting[] detailSettings = FindObjectsOfType<DetailSetting>();
					foreach (DetailSetting detailSetting in detailSettings)
					{
						detailSetting.ApplyDetail();
					}
				}
			}
			else
			{
				if (GUILayout.Button (string.Empty, "LowOn", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlayerPrefs.SetString ("Detail", "Low");
					PlaySmallNoise();
					DetailSetting[] detailSettings = FindObjectsOfType<DetailSetting>();
					foreach (DetailSetting detailSetting in detailSettings)
					{
						detailSetting.ApplyDetail();
					}
				}
			}
			if (PlayerPrefs.GetString("Detail") != "Med")
			{
				if (GUILayout.Button (string.Empty, "MedOff", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlayerPrefs.SetString ("Detail", "Med");
					PlaySmallNoise();
					DetailSetting[] detailSettings = FindObjectsOfType<DetailSetting>();
					foreach (DetailSetting detailSetting in detailSettings)
					{
						detailSetting.ApplyDetail();
					}
				}
			}
			else 
			{
				if (GUILayout.Button (string.Empty, "MedOn", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlayerPrefs.SetString ("Detail", "Med");
					DetailSetting[] detailSettings = FindObjectsOfType<DetailSetting>();
					foreach (DetailSetting detailSetting in detailSettings)
					{
						detailSetting.ApplyDetail();
					}
				}
			}
			// A missing key shows High as selected, matching how DetailSetting.ApplyDetail treats
			// no key.
			if (PlayerPrefs.GetString("Detail") == "High" || !PlayerPrefs.HasKey ("Detail"))
			{
				if (GUILayout.Button (string.Empty, "HighOn", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlayerPrefs.SetString ("Detail", "High");
					PlaySmallNoise();
					DetailSetting[] detailSettings = FindObjectsOfType<DetailSetting>();
					foreach (DetailSetting detailSetting in detailSettings)
					{
						detailSetting.ApplyDetail();
					}
				}
			}
			else if (PlayerPrefs.GetString("Detail") != "High")
			{
				if (GUILayout.Button (string.Empty, "HighOff", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlayerPrefs.SetString ("Detail", "High");
					PlaySmallNoise();
					DetailSetting[] detailSettings = FindObjectsOfType<DetailSetting>();
					foreach (DetailSetting detailSetting in detailSettings)
					{
						detailSetting.ApplyDetail();
					}
				}
			}
			GUILayout.EndHorizontal ();

			GUILayout.Box (string.Empty, "Textures", GUILayout.Width ((Screen.width / 5) / 6.225f * 9.903f), GUILayout.Height ((Screen.width / 5) / 6.225f));
			GUILayout.BeginHorizontal ();
			// Texture buttons map to quality levels 2, 1 and 0 from left to right; passing true
			// also applies the expensive changes.
			if (QualitySettings.GetQualityLevel () != 2)
			{
				if (GUILayout.Button (string.Empty, "LowOff", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlaySmallNoise();
					QualitySettings.SetQualityLevel (2, true);
				}
			}
			else
			{
				if (GUILayout.Button (string.Empty, "LowOn", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlaySmallNoise();
					QualitySettings.SetQualityLevel (2, true);
				}
			}
			if (QualitySettings.GetQualityLevel () != 1)
			{
				if (GUILayout.Button (string.Empty, "MedOff", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlaySmallNoise();
					QualitySettings.SetQualityLevel (1, true);
				}
			}
			else
			{
				if (GUILayout.Button (string.Empty, "MedOn", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlaySmallNoise();
					QualitySettings.SetQualityLevel (1, true);
				}
			}
			if (QualitySettings.GetQualityLevel () != 0)
			{
				if (GUILayout.Button (string.Empty, "HighOff", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlaySmallNoise();
					QualitySettings.SetQualityLevel (0, true);
				}
			}
			else
			{
				if (GUILayout.Button (string.Empty, "HighOn", GUILayout.Width (Screen.width / 5), GUILayout.Height ((Screen.width / 5) / 1.605f)))
				{
					PlaySmallNoise();
					QualitySettings.SetQualityLevel (0, true);
				}
			}
			GUILayout.EndHorizontal ();
			GUILayout.EndArea ();

			// A square of Screen.width / 8.4 near the bottom-left, with a gap of a fifth of its
			// size below; at 1920x1080 it is about 229 wide at x 18, y 806.
			if (GUI.Button (new Rect(Screen.width/105,Screen.height-Screen.width/8.4f*1.2f,Screen.width/8.4f,Screen.width/8.4f),string.Empty,"Back"))
			{
				showOptions = false;
				PlaySmallNoise();
			}
		}
	}
	IEnumerator DoAnim (float speed)
	{
		// With N clips this waits N - 1 steps, so 20 clips at 0.1 seconds take 1.9 seconds before
		// the fade, and a single clip fades at once.
		while (anim < animClips.Length - 1)
		{
			yield return new WaitForSeconds (speed);
			anim += 1;
		}
		StartCoroutine (FadeScreen (1f));
	}
	void PlayNoise ()
	{
		GetComponent<AudioSource>().PlayOneShot (pressNoise);
	}
	void PlaySmallNoise ()
	{
		GetComponent<AudioSource>().PlayOneShot (pressSmallNoise);
	}
	/// <summary>
	/// speed is the fade's length in seconds, not a rate.
	/// </summary>
	IEnumerator FadeScreen (float speed)
	{
		float elapsedTime = 0.0f;
		float startVal = 1;
		while (elapsedTime < speed)
		{
			transparency = Mathf.Lerp (startVal, 0, (elapsedTime / speed));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		// The last loop step stops short of 0, so the end value is set directly.
		transparency = 0f;
	}
}

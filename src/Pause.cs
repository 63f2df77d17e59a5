/*
 * Runs an in-game pause menu using Unity's immediate-mode GUI. A corner button sets the paused
 * flag, and Update turns that flag into Time.timeScale 0 or 1 on every frame. While paused, OnGUI
 * draws either the main buttons (resume, options, quit to MainMenu) or, when showOptions is set,
 * an options panel. The panel's Detail row saves a string in PlayerPrefs and calls ApplyDetail on
 * each DetailSetting found. Its Textures row picks a Unity quality level by index. Most presses
 * play one of two clips through the AudioSource on this object.
 */
using UnityEngine;

public class Pause : MonoBehaviour {

	public PlayerController pC;
	public bool paused;
	public GUISkin skin;
	/// <summary>
	/// Chooses which paused view OnGUI draws: false for the main buttons, true for the options
	/// panel.
	/// </summary>
	bool showOptions;

	public AudioClip pressNoise;
	public AudioClip pressSmallNoise;

	// Use this for initialization
	void Start () {

		// Integer division sets the slider thumb width from the screen height, e.g. 1080 / 15 = 72
		// pixels.
		skin.horizontalSliderThumb.fixedWidth = Screen.height / 15;

		// Replaces any value assigned in the Inspector with the PlayerController on this same
		// GameObject.
		pC = GetComponent<PlayerController>();
	
	}
	
	// Update is called once per frame
	void Update () {
		// The scale is rewritten on every frame, so only paused decides whether time-scaled motion
		// is frozen.
		if (paused){
			Time.timeScale = 0;
		}	else {
			Time.timeScale = 1;
		}
	}

	void OnGUI () {
		
		GUI.skin = skin;
		// A lower depth draws this GUI on top of OnGUI calls that use a higher depth.
		GUI.depth = -10;

		// The pause button is a square of one sixth of the screen height. It stays clickable while
		// paused, where pressing it again changes nothing.
		if (GUI.Button(new Rect (0,0,Screen.height / 6, Screen.height / 6), string.Empty ,"Pause")){
			paused = true;
		}

		if (paused){
			GUI.Box(new Rect (0,0,Screen.width, Screen.height), string.Empty,"PauseBackground");

			if (!showOptions){
				GUILayout.BeginArea(new Rect (Screen.width / 4, Screen.height / 3f, Screen.width / 2, Screen.height / 2));
				GUILayout.BeginHorizontal();
				
				// Centres the button in the area, which is half the screen wide: a quarter screen
				// width minus half the button width. At 1920x1080 the button is 108 * 4.789 ≈ 517
				// wide, so the space is 480 - 258.6 ≈ 221.
				GUILayout.Space(Screen.width / 4 - Screen.height/ 10 * 4.789f / 2);
				if (GUILayout.Button(string.Empty ,"Play", GUILayout.Height(Screen.height/ 10), GUILayout.Width(Screen.height/ 10 * 4.789f))){
					paused = false;
					PlayNoise();
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(Screen.height / 15);
				GUILayout.BeginHorizontal();
				GUILayout.Space(Screen.width / 4 - Screen.height/ 10 * 8.072f / 2);
				if (GUILayout.Button(string.Empty ,"Options", GUILayout.Height(Screen.height/ 10), GUILayout.Width(Screen.height/ 10 * 8.072f))){
					showOptions = true;
					PlayNoise();
				}
				GUILayout.EndHorizontal();
				GUILayout.Space(Screen.height / 15);
			
			
				GUILayout.BeginHorizontal();
				GUILayout.Space(Screen.width / 4 - Screen.height/ 10 * 3.699f / 2);

		if (GUILayout.Button(string.Empty,"Quit", GUILayout.Height(Screen.height/ 10), GUILayout.Width(Screen.height/ 10 * 3.699f))){
			PlayNoise();
					paused = false;
					// Restores the time scale at once, since Update would not do it until the next
					// frame.
					Time.timeScale = 1;
			GetComponent<FadeGUI>().StartLoading("MainMenu");
				}
				GUILayout.EndHorizontal();
				GUILayout.EndArea();
			}

			// This is not an else branch, so after Options is pressed above, the options panel is
			// drawn in the same OnGUI pass.
			if (showOptions){

				GUILayout.BeginArea(new Rect (Screen.width / 5, Screen.height / 4, Screen.width/1.6f, Screen.height/1.1f));
				GUILayout.Box(string.Empty,"Detail", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/6.225f));
				GUILayout.BeginHorizontal();

				// Each level shows an Off or an On style depending on the saved value. Pressing
				// either one writes the value and reapplies detail to the scene.
				if (PlayerPrefs.GetString("Detail") != "Low"){
				if (GUILayout.Button(string.Empty,"LowOff", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
					PlayerPrefs.SetString("Detail", "Low");
					PlaySmallNoise();

				DetailSetting[] allDetails = FindObjectsOfType<DetailSetting>();

				foreach (DetailSetting thisDetail in allDetails){
					thisDetail.ApplyDetail();
				}
				}
				} else {
					if (GUILayout.Button(string.Empty,"LowOn", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
						PlayerPrefs.SetString("Detail", "Low");
						PlaySmallNoise();
						
						DetailSetting[] allDetails = FindObjectsOfType<DetailSetting>();
						
						foreach (DetailSetting thisDetail in allDetails){
							thisDetail.ApplyDetail();
						}
					}
				}

				if (PlayerPrefs.GetString("Detail") != "Med"){
					if (GUILayout.Button(string.Empty,"MedOff", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
					PlayerPrefs.SetString("Detail", "Med");
						PlaySmallNoise();
						
						DetailSetting[] allDetails = FindObjectsOfType<DetailSetting>();
						
						foreach (DetailSetting thisDetail in allDetails){
							thisDetail.ApplyDetail();
						}
					}
				} else {
					if (GUILayout.Button(string.Empty,"MedOn", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
						PlayerPrefs.SetString("Detail", "Med");
						DetailSetting[] allDetails = FindObjectsOfType<DetailSetting>();
						
						foreach (DetailSetting thisDetail in allDetails){
							thisDetail.ApplyDetail();
						}
					}
				}

				// A missing Detail key shows High as selected, so High is the default.
				if (PlayerPrefs.GetString("Detail") == "High" || !PlayerPrefs.HasKey("Detail")){
					if (GUILayout.Button(string.Empty,"HighOn", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
					PlayerPrefs.SetString("Detail", "High");
						PlaySmallNoise();
						
						DetailSetting[] allDetails = FindObjectsOfType<DetailSetting>();
						
						foreach (DetailSetting thisDetail in allDetails){
							thisDetail.ApplyDetail();
						}
					
					}
				} else {
					if (PlayerPrefs.GetString("Detail") != "High"){
					if (GUILayout.Button(string.Empty,"HighOff", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
						PlayerPrefs.SetString("Detail", "High");
						PlaySmallNoise();
						
						DetailSetting[] allDetails = FindObjectsOfType<DetailSetting>();
						
						foreach (DetailSetting thisDetail in allDetails){
							thisDetail.ApplyDetail();
						}
					}
					}
				}

				GUILayout.EndHorizontal();
				GUILayout.Box(string.Empty,"Textures", GUILayout.Width(Screen.width / 5 / 6.225f * 9.903f), GUILayout.Height(Screen.width/5/6.225f));
				GUILayout.BeginHorizontal();
				// Quality indices run opposite to the labels: Low selects index 2, Med index 1 and
				// High index 0.
				if (QualitySettings.GetQualityLevel() != 2){
						if (GUILayout.Button(string.Empty,"LowOff", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
							PlaySmallNoise();
							QualitySettings.SetQualityLevel(2);
						}
						} else {
							if (GUILayout.Button(string.Empty,"LowOn", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
							PlaySmallNoise();
							QualitySettings.SetQualityLevel(2);
						}
					}
					
				if (QualitySettings.GetQualityLevel() != 1){
					if (GUILayout.Button(string.Empty,"MedOff", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
						PlaySmallNoise();
						QualitySettings.SetQualityLevel(1);
					}
						} else {
							if (GUILayout.Button(string.Empty,"MedOn", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
							PlaySmallNoise();
							QualitySettings.SetQualityLevel(1);
						}
					}
					
				if (QualitySettings.GetQualityLevel() != 0){
						if (GUILayout.Button(string.Empty,"HighOff", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
							PlaySmallNoise();
							QualitySettings.SetQualityLevel(0);
						}
						} else {
							if (GUILayout.Button(string.Empty,"HighOn", GUILayout.Width(Screen.width/5), GUILayout.Height(Screen.width/5/1.605f))){
							PlaySmallNoise();
							QualitySettings.SetQualityLevel(0);

							} 
					}

				

				GUILayout.EndHorizontal();
				GUILayout.EndArea();

				// The Back button is a square of width / 8.4 at the bottom-left, raised by 1.2
				// sizes. At 1920x1080 the size is about 228.6 and the top is at 1080 - 274.3 ≈
				// 805.7.
				if (GUI.Button(new Rect(Screen.width/105, Screen.height - Screen.width/8.4f * 1.2f, Screen.width/8.4f, Screen.width/8.4f), string.Empty, "Back")){
					showOptions = false;
					PlaySmallNoise();
				}

			}

			
		}
	}

	/// <summary>
	/// Stops any clip on the source and resets volume to 1 before the one-shot, so a new press cuts
	/// off the previous sound.
	/// </summary>
	void PlayNoise(){
		GetComponent<AudioSource>().volume = 1;
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().PlayOneShot(pressNoise);
	}

	/// <summary>
	/// Works like PlayNoise but plays the smaller clip used for option toggles and the Back button.
	/// </summary>
	void PlaySmallNoise(){
		GetComponent<AudioSource>().volume = 1;
		GetComponent<AudioSource>().Stop();
		GetComponent<AudioSource>().PlayOneShot(pressSmallNoise);
	}
}

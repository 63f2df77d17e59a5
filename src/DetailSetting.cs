/*
 * Switches a LODGroup between its original levels and reduced-detail versions according to the
 * "Detail" player preference. Awake captures the starting levels and the children, Start applies
 * the setting once, and ApplyDetail can run again later because it restores the snapshot first.
 */
using UnityEngine;

public class DetailSetting : MonoBehaviour
{
	LOD[] LODs;
	LOD[] startLOD;
	GameObject[] lodObjects;
	void Awake ()
	{
		// Snapshot of the original levels, restored at the start of every ApplyDetail call so detail
		// changes never stack.
		startLOD = GetComponent<LODGroup>().GetLODs ();
		// One child per LOD level is taken by child index; ApplyDetail always touches children 0
		// and 1, so at least two are needed.
		lodObjects = new GameObject[GetComponent<LODGroup>().GetLODs().Length];
		for (int i = 0; i < lodObjects.Length; i++)
		{
			lodObjects [i] = transform.GetChild (i).gameObject;
		}
	}
	void Start ()
	{
		ApplyDetail ();
	}
	public void ApplyDetail ()
	{
		lodObjects [0].SetActive (true);
		lodObjects [1].SetActive (true);

		GetComponent<LODGroup>().SetLODs (startLOD);

		// A missing key counts as High, and an unrecognized value also leaves the restored
		// original levels.
		if (PlayerPrefs.GetString ("Detail") == "High" || !PlayerPrefs.HasKey("Detail"))
		{
			return;
		}
		else if (PlayerPrefs.GetString ("Detail") == "Med")
		{
			LODs = GetComponent<LODGroup>().GetLODs ();
			LOD[] lods = new LOD[LODs.Length];
			for (int i = 0; i < lods.Length; i++)
			{
				lods[i] = LODs [i];
			}
			LOD firstLOD = lods [0];
			// Level 1 takes slot 0 but keeps slot 0's transition height, and child 0 is hidden, so
			// the top level is never shown.
			lods [0] = lods [1];
			lods [0].screenRelativeTransitionHeight = firstLOD.screenRelativeTransitionHeight;
			lodObjects [0].SetActive (false);
			GetComponent<LODGroup>().SetLODs (lods);
		}
		else if (PlayerPrefs.GetString ("Detail") == "Low")
		{
			LODs = GetComponent<LODGroup>().GetLODs ();
			LOD[] lods = new LOD[LODs.Length];
			for (int i = 0; i < lods.Length; i++)
			{
				lods[i] = LODs [i];
			}
			LOD[] tempLODHeight = new LOD[2] { lods [0], lods [1] };
			// Level 2 fills slots 0 and 1, each keeping its own original height, so this branch
			// needs at least three levels.
			lods [0] = lods [2];
			lods [0].screenRelativeTransitionHeight = tempLODHeight [0].screenRelativeTransitionHeight;
			lods [1] = lods [2];
			lods [1].screenRelativeTransitionHeight = tempLODHeight [1].screenRelativeTransitionHeight;
			lodObjects [0].SetActive (false);
			lodObjects [1].SetActive (false);
			GetComponent<LODGroup>().SetLODs (lods);
		}
	}
}

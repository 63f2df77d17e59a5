/*
 * Asset holding a gradient, a size and two flags, created from the Assets menu.
 */
using UnityEngine;

[CreateAssetMenu]
public class RampAsset : ScriptableObject 
{
	public bool up = false;
	public Gradient gradient = new Gradient();
	public int size = 16;
	public bool overwriteExisting = true;
}

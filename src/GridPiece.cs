/*
 * Marks a placement slot as free or taken and shows the matching material on its renderer.
 */
using UnityEngine;

public class GridPiece : MonoBehaviour
{
	public bool taken;
	public Material takenMaterial;
	public Material freeMaterial;

	public void SetMaterial()
	{
		GetComponent<Renderer>().material = taken ? takenMaterial : freeMaterial;
	}
}

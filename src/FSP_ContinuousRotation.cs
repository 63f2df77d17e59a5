using UnityEngine;

public class FSP_ContinuousRotation : MonoBehaviour
{
	/// <summary>
	/// Rotation speeds in degrees per second about each axis.
	/// </summary>
	public float X;
	public float Y;
	public float Z;
	/// <summary>
	/// False rotates about world axes, true about the object's own axes.
	/// </summary>
	public bool local;
	
	void Update ()
	{
		// Rotates the cube with with amounts for X, Y and Z
		if(local == false)
			transform.Rotate (X * Time.deltaTime, Y * Time.deltaTime, Z * Time.deltaTime, Space.World);
		else
			transform.Rotate (X * Time.deltaTime, Y * Time.deltaTime, Z * Time.deltaTime);
	}
}

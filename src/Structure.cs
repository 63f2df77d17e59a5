using UnityEngine;

public class Structure : Entity
{
	public GridPiece[] troopPositions;
	public GridPiece[] turretPositions;
	public ItemInfo info;
	public Transform player;

	public override void Die()
	{
		if(dead)
		{
			return;
		}
		dead = true;
		info.amountLost++;
		// The structure is parented to the GridPiece it was placed on.
		if(transform.parent != null && transform.parent.GetComponent<GridPiece>())
		{
			transform.parent.GetComponent<GridPiece>().taken = false;
			transform.parent.GetComponent<GridPiece>().SetMaterial();
		}
		Destroy(gameObject);
	}
}

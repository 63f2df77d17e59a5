using UnityEngine;

public class Bullet : MonoBehaviour
{
	public float damage;

	void Start()
	{
		// A bullet that hits nothing is removed after 5 seconds.
		Destroy(gameObject, 5);
	}

	void OnCollisionEnter(Collision collision)
	{
		// The collider may sit on a child of the Entity.
		Entity entity = collision.gameObject.GetComponentInParent<Entity>();
		if(entity != null)
		{
			entity.TakeDamage(damage);
		}
		Destroy(gameObject);
	}
}

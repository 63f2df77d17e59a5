using UnityEngine;

public abstract class Entity : MonoBehaviour
{
	public float health;
	public float maxHealth;
	public bool dead;

	public virtual void TakeDamage(float dmg)
	{
		health -= dmg;
		// The dead check makes Die run only once, also for subclasses whose Die has no guard.
		if(health <= 0 && !dead)
		{
			Die();
		}
	}

	public abstract void Die();
}

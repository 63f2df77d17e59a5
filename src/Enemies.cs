/*
 * Runs one enemy. Every 4 s SetTarget picks the nearest object with targetTag and sends the
 * NavMeshAgent there. Each frame Update sets the Moving and Attacking flags or, for Acid, starts a
 * spray at a near, faced target. Start scales non-Boss enemies at random and sets the stopping
 * distance from the new size. Slow, SpeedUp and SpiderJumping share the motion field, and Die
 * reports the kill to the Spawner once.
 */
using UnityEngine;
using UnityEngine.AI;


public class Enemies : Entity {

	public enum EnemyType
	{
        Warrior,
        Acid,
        Spider
    }
	[Header("")]
	public string targetTag;
	public EnemyType enemyType;
	public NavMeshAgent agent;
    public GameObject arrow;
    public Transform attackTarget;
    public float moveSpeed = 3.5f;
    public float attackRange = 30;
    public float stopDistance = 10;
    /// <summary>
    /// Speed to resume after a jump pause: moveSpeed, or half of it while slowed.
    /// </summary>
    private float motion;
	Quaternion targetRotation;
	public Animator currentAnim;
	public ParticleSystem acidParticles;
    public AudioClip hit;
    public GameObject deathSound;
    /// <summary>
    /// Colour of the first child's material, captured in Start and restored by SpeedUp.
    /// </summary>
    private Color startCol;

    // Use this for initialization
    void Start () 
	{
		// The destination also refreshes only on this 4 s timer.
		InvokeRepeating("SetTarget", 0.0f, 4.0f);

        // One random factor in [-0.2, 1] grows size and health together; e.g. 0.5 turns a scale of
        // 1 into 1.5 and 100 max health into 150.
        float randomNum = Random.Range(-0.2f, 1.0f);

		if (!gameObject.name.Contains("Boss"))
		{
            transform.localScale += new Vector3(randomNum, randomNum, randomNum);
            maxHealth += maxHealth * randomNum;
			health = maxHealth;
			// Animation speed shifts by the factor times a value in [-0.5, 0.5], so by at most
			// 0.5.
			currentAnim.speed += randomNum * Random.Range(-0.5f, 0.5f);


		}

        motion = moveSpeed;

        agent.speed = motion;

        // Non-Acid enemies stop at the length of their scale vector, e.g. about 1.73 for unit
        // scale; Acid keeps the inspector value.
        if(enemyType != EnemyType.Acid)
            stopDistance = 1 * transform.localScale.magnitude;

		agent.stoppingDistance = stopDistance;
        


        startCol = transform.GetChild(0).GetComponent<Renderer>().material.color;
    }

	void Update()
	{
		if (attackTarget == null || dead)
			return;
		if (agent.enabled && currentAnim.enabled) 
		{
			// Spiders count as moving while farther than stopDistance even at zero velocity, e.g.
			// while SpiderJumping has set the speed to 0.
			if (agent.velocity != Vector3.zero || (enemyType == EnemyType.Spider && agent.remainingDistance > stopDistance)) 
			{
				
				currentAnim.SetBool ("Moving", true);
			}
			else if(agent.velocity == Vector3.zero) 
			{
				
				currentAnim.SetBool ("Moving", false);
			}
		}
		// Within attackRange, yaw turns toward the target at up to 360 degrees per second.
		if (GetDistance (attackTarget) <= attackRange && !dead) 
		{
			
			targetRotation = Quaternion.LookRotation (attackTarget.position - transform.position);
			transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle (transform.eulerAngles.y, targetRotation.eulerAngles.y, 360 * Time.deltaTime);
			if(enemyType == EnemyType.Warrior || enemyType == EnemyType.Spider)
			{
				// Melee types attack within about 60 degrees of forward and 1.25 times
				// stopDistance; a stopDistance of 1.73 gives a reach of about 2.17.
				if (Direction (attackTarget.position) > 0.5f && GetDistance (attackTarget) <= stopDistance * 1.25f) 
				{
					
					currentAnim.SetBool ("Attacking", true);
				}
				else
				{
					
					currentAnim.SetBool ("Attacking", false);
				}
			}
			else if(enemyType == EnemyType.Acid)
			{
				// Acid needs a tighter cone (dot above 0.8, about 37 degrees) and twice
				// stopDistance, and restarts only once the particles have stopped.
				if (Direction (attackTarget.position) > 0.8f && GetDistance (attackTarget) <= stopDistance * 2 && !acidParticles.isPlaying) 
				{
					acidParticles.Play ();
				}
			}
		}
		else
		{
			if(enemyType != EnemyType.Acid)
				currentAnim.SetBool ("Attacking", false);

		}
		}
	public float Direction(Vector3 targetPosition)
	{
		Vector3 targetDirection = (targetPosition - transform.position).normalized;

		float dotProduct = Vector3.Dot (targetDirection, transform.forward);

		return dotProduct;
	}
		
    float GetDistance(Transform target)
    {
		return Vector3.Distance (target.position, transform.position);
    }

    float SideOf(Vector3 position)
    {
        // Sign of the point's local X: -1 left, 1 right, 0 when it lies on the forward axis.
        Vector3 targetDir = transform.InverseTransformPoint(position);
        if (targetDir.x < 0)
        {
            return -1;
        }
        else if (targetDir.x > 0)
        {
            return 1;
        }
        else
            return 0;
    }

    GameObject FindClosestTarget(string find)
    {
        GameObject[] allTargets = GameObject.FindGameObjectsWithTag(find);
        GameObject currentEnemy = null;
        var distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject go in allTargets)
        {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                currentEnemy = go;
                distance = curDistance;
            }

        }

        return currentEnemy;

    }

	void SetTarget()
	{
		// A Wall target is replaced whenever something with targetTag exists; other targets are
		// kept until they become null.
		if(attackTarget == null || attackTarget.tag == "Wall") 
		{
          
            if (FindClosestTarget(targetTag) != null) //sets target to the closest one with the target tag
            {
                attackTarget = FindClosestTarget(targetTag).transform;
            }
       
			
		}

		if(attackTarget != null) 
		{

            agent.SetDestination(attackTarget.position); // sets enemy destination to the target position   

        }


	}

    public void Slow()
    {
        
        // Halves speed for 2 s. Cancelling the pending SpeedUp first makes a repeat hit extend the
        // slow rather than stack it.
        motion = moveSpeed / 2;
        agent.speed = motion;
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            rend.material.color = Color.blue;
        }
        CancelInvoke("SpeedUp");
        Invoke("SpeedUp", 2f);
    }

    void SpeedUp()
    {
        foreach (Renderer rend in GetComponentsInChildren<Renderer>())
        {
            rend.material.color = startCol;
        }
        motion = moveSpeed;
        agent.speed = motion;
    }

	void SpiderJumping(int jumping)
	{
		if (!agent)
			return;
		
		// 0 freezes the agent and 1 resumes at motion; other values change nothing.
		if (jumping == 0)
			agent.speed = 0;
		else if(jumping == 1)
			agent.speed = motion;
	}

    public override void TakeDamage(float dmg)
    {
        base.TakeDamage(dmg);

        // Assumes an AudioSource on this object.
        GetComponent<AudioSource>().PlayOneShot(hit);
    }

    public override void Die()
    {
        // The dead guard makes repeated calls count only one kill.
        if (!dead)
        {
            Instantiate(deathSound, transform.position, transform.rotation);
            dead = true;
            Spawner currentSpawner = FindObjectOfType<Spawner>();

            // Every entry whose name contains the type name, such as Spider, gains a kill, so
            // several entries can match.
            foreach(EnemyKills kill in currentSpawner.enemyKills)
            {
                if (kill.enemyName.Contains(enemyType.ToString())){
                    kill.amountKilled++;
                }
            }
            currentSpawner.enemiesKilled++;
            currentAnim.SetBool("Dead", true);
            Destroy(agent);
            Destroy(GetComponent<Collider>());
            gameObject.layer = 13;
            CancelInvoke();
            // The body stays for 2 s while the Dead animation plays.
            Destroy(gameObject, 2);
        }
      
    }
}

/*
 * Runs one allied troop. Every 0.3 s, FindAttackTarget picks the nearest object tagged targetTag,
 * and CheckIfCanSee raycasts to it and moves the NavMeshAgent. Both write attackTarget and
 * canSeeTarget, which Update reads each frame to turn toward the target, aim the spine and fire
 * currentGun; with nothing visible, the troop walks back to where it started. Die turns the body
 * into a ragdoll, tears down movement and frees the GridPiece it stands on.
 */
using UnityEngine;
using UnityEngine.AI;

public class Ally : Entity
{
    public enum TroopType
    {
        Rifleman,
        Sniper,
        Vanguard
    }

    /// <summary>
    /// Recorded in Start only when a NavMeshAgent exists. Update sends the agent back here whenever
    /// there is no visible target.
    /// </summary>
    private Vector3 startPosition;
    [Header("Combat")]
    public TroopType troopType;
    public string targetTag = "Enemy";
    public float moveSpeed = 15f;
    public float visionRange = 80f;
    public float attackRange = 80f;
    /// <summary>
    /// attackTarget and canSeeTarget are refreshed on the 0.3 s timers and read by Update every
    /// frame.
    /// </summary>
    public Transform attackTarget;
    public bool canSeeTarget;
    public LayerMask mask;
    /// <summary>
    /// Written by LookAtTarget and read straight after by RotateSpine, so its pitch is the aim
    /// toward the target's middle.
    /// </summary>
    Quaternion targetRotation;
    [Header("Weapon")]
    public Gun currentGun;
    [Header("Spine Rotation")]
    public Transform spineRotatePoint;
    public Transform spineReference;
    public Transform spineToRotate;
    public float aimheight;
    [Header("Animations")]
    public Animator animator;
    NavMeshAgent agent;
    // Use this for initialization
    void Awake()
    {
        // Health is filled in Awake, so it is already full before any Start runs.
        health = maxHealth;
    }
    void Start()
    {
        // Ragdoll bodies start kinematic with colliders off so they stay out of the living
        // character's physics; Die reverses both.
        foreach (Rigidbody ragdollPart in GetComponentsInChildren<Rigidbody>())
        {
            ragdollPart.GetComponent<Collider>().enabled = false;
            ragdollPart.isKinematic = true;
        }

        if (GetComponent<NavMeshAgent>())
        {
            agent = GetComponent<NavMeshAgent>();

        }

        // Called directly so a target exists from the first frame, before the repeating timers
        // take over.
        FindAttackTarget();
        InvokeRepeating("FindAttackTarget", 0f, 0.3f);
        // Starts 0.1 s after the target search and repeats at the same rate, so sight checks fall
        // between searches.
        InvokeRepeating("CheckIfCanSee", 0.1f, 0.3f);

        if (agent)
        {
            agent.speed = moveSpeed;
            startPosition = transform.position;
        }
    }



    void UpdateAnim()
    {
        // Projects the agent velocity onto the troop's own axes for the blend parameters; e.g.
        // velocity (3,0,4) with the troop facing +Z gives Side 3 and Forward 4.
        float sideVelocity = Vector3.Dot(transform.right, agent.velocity);
        float forwardVelocity = Vector3.Dot(transform.forward, agent.velocity);

        animator.SetFloat("Side", sideVelocity);
        animator.SetFloat("Forward", forwardVelocity);
    }

    

    // Update is called once per frame
    void Update()
    {
        // Once dead, each frame stops the agent, cancels the timers, removes agent and collider,
        // and skips all combat logic.
        if (dead)
        {
            if (agent)
            {
                agent.isStopped = true;
            }
            StopAllCoroutines();
            CancelInvoke();
            Destroy(agent);
            Destroy(GetComponent<Collider>());
            return;
        }
        if (moveSpeed > 0)
        {
            UpdateAnim();
        }
        if (attackTarget == null || !canSeeTarget)
        {
            //not something to attack
            animator.SetBool("Fire", false);
            if (agent)
            {
                agent.SetDestination(startPosition);
                aimheight = 0;
            }
           
        }
        else if(canSeeTarget)
        {
            LookAtTarget();
            // Snipers fire at any distance once the target is seen; other types need it closer
            // than attackRange, and only they set the Fire animation.
            if (Vector3.Distance(attackTarget.position, transform.position) < attackRange || troopType == TroopType.Sniper) //if there is something to attack, look at it and shoot it
            {
                if(troopType != TroopType.Sniper)
                {
                    animator.SetBool("Fire", true);
                }
                // A dot above 0.5 means the target is within about 60 degrees of forward, so shots
                // start only once the troop has mostly turned.
                if (attackTarget != null && Direction(attackTarget.position, transform) > 0.5f && currentGun.CanShoot())
                    currentGun.Shoot();

                

            }
            else
            {
                animator.SetBool("Fire", false);
            }
        }
        
    }

    void LookAtTarget()
    {
        //look at something based on current position
        Vector3 targetBody = new Vector3(attackTarget.position.x, attackTarget.position.y + (attackTarget.localScale.y / 2), attackTarget.position.z);
        targetRotation = Quaternion.LookRotation(targetBody - (transform.position + (Vector3.up * 4)));
        transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetRotation.eulerAngles.y, 180 * Time.deltaTime);
        //so the guns don't point at the sky or the ground when it tries to fire
        if (spineRotatePoint != null)
            RotateSpine();
    }


    void RotateSpine()
    {
        // Unity reports this pitch in the 0–360 range, so a slight upward aim reads near 360
        // rather than negative. spineToRotate then copies the reference bone's world rotation.
        aimheight = targetRotation.eulerAngles.x;
        spineRotatePoint.localEulerAngles = new Vector3(aimheight, 0, 0);
        spineToRotate.eulerAngles = spineReference.eulerAngles;

    }

    void FindAttackTarget()
    {
        // A target that is still visible is kept even if another enemy is now closer.
        if (attackTarget != null)
        {
            if (canSeeTarget) // If we have a target we can still see, keep it
                return;
        }

        // Assumes the target carries an Entity component.
        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead) // The target is dead
        {


            attackTarget = null;
            canSeeTarget = false;
        }


        // Otherwise switches to the closest tagged object; each ClosestEnemy call scans the scene
        // by tag again.
        if (ClosestEnemy(targetTag) != null && ClosestEnemy(targetTag) != attackTarget)
            attackTarget = ClosestEnemy(targetTag).transform;
    }

    void CheckIfCanSee()
    {

        // Dead targets are cleared here too, since this method runs on its own timer.
        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead) // The target is dead
        {

            attackTarget = null;
            canSeeTarget = false;
        }

        if (!attackTarget) //if there's no target
            return;

        RaycastHit hit;

        bool sensed = false;
        Debug.DrawRay(transform.position + Vector3.up, (attackTarget.position + Vector3.up * attackTarget.localScale.y / 2 - (transform.position + Vector3.up)) * visionRange, Color.red);
        // Casts from 1 unit up toward the target's mid-height, up to visionRange and against mask
        // layers only. The target counts as seen only if the first hit's root is the target
        // itself, so anything in between blocks sight.
        if (Physics.Raycast(transform.position + Vector3.up, attackTarget.position + Vector3.up * attackTarget.localScale.y / 2 - (transform.position + Vector3.up), out hit, visionRange, mask))
        {
            if (hit.transform.root == attackTarget)//if the target is within view, sense it
            {
                 sensed = true;
            }
        }

        if (agent)
        {
            // These checks use canSeeTarget from the previous run, since it is only updated below.
            // Between attackRange and visionRange the agent chases; inside attackRange it holds
            // its spot. With both ranges at 80, the chase branch never runs.
            if(canSeeTarget && Vector3.Distance(attackTarget.position, transform.position) < visionRange && Vector3.Distance(attackTarget.position, transform.position) > attackRange)
            {
                agent.isStopped = false;
                agent.SetDestination(attackTarget.position);
            }
            else if(canSeeTarget && Vector3.Distance(attackTarget.position, transform.position) < attackRange)
            {
                agent.SetDestination(transform.position);
            }
        }

        canSeeTarget = sensed;
       
     
    }


    public float Direction(Vector3 targetPosition, Transform viewer)
    {
        // Cosine of the angle between viewer's forward and the direction to targetPosition: 1
        // ahead, 0 sideways, -1 behind.
        Vector3 targetDirection = (targetPosition - viewer.position).normalized;

        float dotProduct = Vector3.Dot(targetDirection, viewer.forward);

        return dotProduct;
    }

    GameObject ClosestEnemy(string find)
    {
        // Compares squared distances, which order the same as real ones. Returns null when nothing
        // has the tag; on a tie, the first found is kept.
        GameObject[] allTargets = GameObject.FindGameObjectsWithTag(find);
        GameObject closestEnemy = null;
        var distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject go in allTargets)
        {
            Vector3 diff = go.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                closestEnemy = go;
                distance = curDistance;
            }
        }
        return closestEnemy;
    }

    void RpcPlaySound()
    {
        // Plays the gun's clip through the animator object's AudioSource, with pitch varied by up
        // to 5 percent either way.
        animator.GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
        animator.GetComponent<AudioSource>().PlayOneShot(currentGun.GetComponent<AudioSource>().clip);
    }

    void Disable()
    {

        // Removes movement, animation and collision so the ragdoll takes over. Untagging hides the
        // body from tag searches, and the object is destroyed after 5 seconds.
        Destroy(agent);
        Destroy(animator);
        Destroy(GetComponent<Collider>());
        gameObject.tag = "Untagged";
        Destroy(gameObject, 5);
    }

    public override void Die()
    {
        // dead is set first so Update takes its teardown path from the next frame on.
        dead = true;
        Disable();

        foreach (Rigidbody ragdollPart in GetComponentsInChildren<Rigidbody>())
        {
            ragdollPart.GetComponent<Collider>().enabled = true;
            ragdollPart.isKinematic = false;
        }
        //tell the tile the ally was on that they're no longer on it
        if (transform.parent.GetComponent<GridPiece>())
        {
            // Requires the troop to have a parent transform; the GridPiece check runs on that
            // parent.
            transform.parent.GetComponent<GridPiece>().taken = false;
            transform.parent.GetComponent<GridPiece>().SetMaterial();
        }
            
    }
}

/*
 * Keeps a turret circling the player. Each frame its parent is moved to 1 unit above the
 * PlayerController and spun, while the drone turns toward its target and sets the Firing animator
 * flag. A tag search every 0.8 s and a raycast every 0.6 s write attackTarget and canSeeTarget,
 * which Update reads. currentGun is never called here.
 */
using UnityEngine;

public class Drone : MonoBehaviour
{
    public Transform attackTarget;
    public Transform player;
    [Header("Combat")]
    public string targetTag = "Enemy";
    public float attackRange = 80f;
    public bool canSeeTarget;
    public LayerMask mask;
    Quaternion targetRotation;
    [Header("Weapon")]
    public Gun currentGun;
    public float aimheight;
    [Header("Animations")]
    public Animator animator;
    // Use this for initialization
    void Awake()
    {
        // Requires a PlayerController in the scene when Awake runs; the timers also start here
        // rather than in Start.
        player = FindObjectOfType<PlayerController>().transform;

        FindAttackTarget();
        InvokeRepeating("FindAttackTarget", 0f, 0.8f);
        InvokeRepeating("CheckIfCanSee", 0.1f, 0.6f);
    }

    // Update is called once per frame
    void Update()
    {
        if(player != null)
        {
            // Moves and spins the parent, not the drone, so the drone keeps its offset from the
            // player while the parent turns 10 degrees per second.
            transform.parent.position = player.position + Vector3.up;
            transform.parent.Rotate(0, 10 * Time.deltaTime, 0);
        }
        // A missing or unseen target stops the firing.
        if (attackTarget == null || !canSeeTarget)
        {
            //not something to attack
            animator.SetBool("Firing", false);
            // Turns the idle drone back by the same 10 degrees per second, offsetting the parent's
            // yaw.
            transform.Rotate(0, -10 * Time.deltaTime, 0);
        }
        else if (canSeeTarget)
        {
            LookAtTarget();
            // Firing needs the target inside attackRange and within about 60 degrees of forward
            // (dot above 0.5). In range but outside that cone, the flag keeps its last value.
            if (Vector3.Distance(attackTarget.position, transform.position) < attackRange) //if there is something to attack, look at it and shoot it
            {
                
                if (attackTarget != null && Direction(attackTarget.position, transform) > 0.5f)
                    animator.SetBool("Firing", true);
                

            }
            else
            {
                animator.SetBool("Firing", false);
            }
        }

    }

    void LookAtTarget()
    {
        //look at something based on current position
        Vector3 targetBody = new Vector3(attackTarget.position.x, attackTarget.position.y + (attackTarget.localScale.y / 2), attackTarget.position.z);
        // Aims at the target's mid-height with pitch included. Vector3.Lerp clamps t, so at 60 fps
        // t is 3, clamped to 1, and the drone takes the new angles at once.
        targetRotation = Quaternion.LookRotation(targetBody - transform.position);
        transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, targetRotation.eulerAngles, 180 * Time.deltaTime);
    }

    void FindAttackTarget()
    {
        // A target that is still visible is kept even if another enemy is now closer.
        if (attackTarget != null)
        {
            if (canSeeTarget) // If we have a target we can still see, keep it
                return;
        }

        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead) // The target is dead
        {


            attackTarget = null;
            canSeeTarget = false;
        }


        // Each ClosestEnemy call runs a fresh tag search.
        if (ClosestEnemy(targetTag) != null && ClosestEnemy(targetTag) != attackTarget)
            attackTarget = ClosestEnemy(targetTag).transform;
    }

    void CheckIfCanSee()
    {

        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead) // The target is dead
        {

            attackTarget = null;
            canSeeTarget = false;
        }

        if (!attackTarget) //if there's no target
            return;

        RaycastHit hit;

        bool sensed = false;
        Debug.DrawRay(transform.position, (attackTarget.position + Vector3.up * attackTarget.localScale.y / 2 - transform.position) * attackRange, Color.red);
        // Casts from the drone's centre to the target's mid-height, limited to attackRange. Sight
        // counts only when the first hit's root is the target.
        if (Physics.Raycast(transform.position, attackTarget.position + Vector3.up * attackTarget.localScale.y / 2 - transform.position, out hit, attackRange, mask))
        {
            if (hit.transform.root == attackTarget)//if the target is within view, sense it
            {
                sensed = true;
            }
        }
        canSeeTarget = sensed;


    }


    public float Direction(Vector3 targetPosition, Transform viewer)
    {
        // Dot of the unit direction with forward: 1 straight ahead, 0 sideways, -1 behind.
        Vector3 targetDirection = (targetPosition - viewer.position).normalized;

        float dotProduct = Vector3.Dot(targetDirection, viewer.forward);

        return dotProduct;
    }

    GameObject ClosestEnemy(string find)
    {
        // Squared distances decide the nearest; returns null when nothing has the tag.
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
}

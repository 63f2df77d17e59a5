/*
 * Aims a turret at the nearest tagged enemy it can see and fires at it. Start schedules two
 * repeating checks: FindAttackTarget every 0.8 seconds picks a new target only when the current
 * one is missing, dead or hidden, and CheckIfCanSee every 0.6 seconds raycasts to set
 * canSeeTarget. Each frame, Update acts on those two fields, turning toward a visible target. When
 * the target is in range and roughly ahead, it fires the gun for Normal turrets or runs the
 * particle and audio effect for Special ones, stopping that effect when the conditions fail.
 */
using UnityEngine;

public class Turret : MonoBehaviour
{
    [Header("Combat")]
    public TurretType turretType;
    /// <summary>
    /// Normal fires currentGun; Special uses the element particle system and the AudioSource
    /// instead.
    /// </summary>
    public enum TurretType{
        Normal,Special
    }
    public string targetTag = "Enemy";
    /// <summary>
    /// Limits both the firing distance and the length of the visibility raycast.
    /// </summary>
    public float attackRange = 80f;
    public Transform attackTarget;
    public bool canSeeTarget;
    /// <summary>
    /// Layers the visibility ray can hit; any collider on them between turret and target blocks
    /// sight.
    /// </summary>
    public LayerMask mask;
    Quaternion targetRotation;
    [Header("Weapon")]
    public Gun currentGun;
    public ParticleSystem element;
    void Awake(){
    }

    void Start()
    {
        FindAttackTarget();
        // The 0.1 second start offset staggers visibility checks from target searches.
        InvokeRepeating("FindAttackTarget", 0.0f, 0.8f);
        InvokeRepeating("CheckIfCanSee", 0.1f, 0.6f);
    }

    void Update()
    {
        if (attackTarget == null) //Stop related effects if turret do not have a target when not using normal turrets
        {
            // Normal turrets have no continuous effect to stop, so they just return.
            if (turretType != TurretType.Normal)
            {
                element.Stop();
                GetComponent<AudioSource>().Stop();
            }
            return;
        }
        if (canSeeTarget)
        {
            LookAtTarget();
            if (Vector3.Distance(attackTarget.position, transform.position) < attackRange)
            {
                // A dot product above 0.6 puts the target within about 53 degrees of the turret's
                // forward, so nothing fires or plays until the turret has turned far enough.
                if (attackTarget != null && Direction(attackTarget.position, transform) > 0.6f) //Fire if certain angle is in that level, do effects otherwise
                {
                    if (turretType == TurretType.Normal)
                    {
                        if (currentGun.CanShoot())
                        {
                            currentGun.Shoot();
                        }
                    }
                    else if (!element.isPlaying)
                    {
                        // Play is called only when the effect is not already playing, so it is not
                        // restarted every frame.
                        element.Play();
                        GetComponent<AudioSource>().Play();
                    }
                }
                else if (turretType != TurretType.Normal)
                {
                    element.Stop();
                    GetComponent<AudioSource>().Stop();
                }
            }
        }
        else if (turretType != TurretType.Normal)
        {
            element.Stop();
            GetComponent<AudioSource>().Stop();
        }
    }
    /// <summary>
    /// Returns the cosine of the angle between viewer's forward and the direction to
    /// targetPosition: 1 means straight ahead, 0 means sideways, and negative means behind.
    /// </summary>
    public float Direction(Vector3 targetPosition, Transform viewer) //Compare fired direction
    {
        Vector3 toOther = (targetPosition - viewer.position).normalized;
        float dotAngle = Vector3.Dot(toOther, viewer.forward);
        return dotAngle;
    }
    void LookAtTarget() //Look at target
    {
        if (!attackTarget)
        {
            return;
        }
        // Aims at a point half the target's localScale.y above its position, the same point
        // CheckIfCanSee raycasts to.
        Vector3 targetBody = new Vector3(attackTarget.position.x,
            attackTarget.position.y + (attackTarget.localScale.y / 2),
            attackTarget.position.z);
        targetRotation = Quaternion.LookRotation(targetBody - transform.position);
        // Vector3.Lerp clamps its factor to 1, so below 180 frames per second the turret takes the
        // full target angles each frame.
        transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, targetRotation.eulerAngles, 180 * Time.deltaTime);
    }

    void FindAttackTarget() //Find the nearest target in front of the turret
    {
        // A visible target is kept even if a closer enemy appears.
        if (attackTarget != null && canSeeTarget == true)
        {
            return;
        }
        if(attackTarget != null && attackTarget.GetComponent<Entity>().dead)
        {
            attackTarget = null;
            canSeeTarget = false;
        }
        // A target that is alive but hidden is replaced by the closest enemy when that is a
        // different object.
        if (ClosestEnemy(targetTag) != null && ClosestEnemy(targetTag) != attackTarget)
        {
            attackTarget = ClosestEnemy(targetTag).transform;
        }
    }
    void CheckIfCanSee() //Check if anything is blocking view to target using raycasting
    {
        if (attackTarget != null && attackTarget.GetComponent<Entity>().dead)
        {
            attackTarget = null;
            canSeeTarget = false;
        }
        if (!attackTarget)
        {
            return;
        }
        RaycastHit hit;
        bool result = false;
        Debug.DrawRay(transform.position,
            (attackTarget.position + (Vector3.up*attackTarget.localScale.y/2) - transform.position) * attackRange,
            Color.red);
        // The ray runs from the turret toward the target's mid-height and stops at attackRange. It
        // counts as sight only when the first collider hit belongs to a hierarchy whose root is
        // attackTarget.
        if (Physics.Raycast(transform.position,
            attackTarget.position + (Vector3.up * attackTarget.localScale.y / 2) - transform.position, out hit, attackRange, mask))
        {
            if (hit.transform.root == attackTarget)
            {
                result = true;
            }
        }
        canSeeTarget = result;
    }
    GameObject ClosestEnemy(string find)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag(find);
        GameObject closest = null;
        float distance = Mathf.Infinity;
        Vector3 position = transform.position;
        foreach (GameObject go in gos)
        {
            Vector3 diff = (go.transform.position) - position;
            // Squared distances rank candidates the same as true distances without taking a square
            // root.
            float curDistance = diff.sqrMagnitude;
            // The facing test uses the parent's forward, which LookAtTarget does not rotate, so
            // candidates must lie within about 84 degrees of the base's facing rather than the
            // current aim.
            if (curDistance < distance && Direction(go.transform.position, transform.parent) > 0.1f)
            {
                closest = go;
                distance = curDistance;
            }
        }
        // Null when no tagged object passes the facing test.
        return closest;
    }
}

/*
 * Fires for whichever owner holds it (player, ally or turret). Shoot checks CanShoot, which tests
 * the fire cooldown, the magazine and the reloading flag. It then aims aimPoint for that owner and
 * spawns bullets, or damages a sniper's target directly. Last it spends ammo and starts a reload
 * when the magazine is empty. Non-player owners reload through the Reload coroutine. Player owners
 * only set the animator's Reload bool here, and the magazine refills only when ReloadAmmo runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gun : MonoBehaviour
{
    public Transform aimPoint;
    public Transform[] firePoints;
    public Rigidbody bullet;
    public GameObject bloodSplat;
    public int totalBulletsLeft;
    public int currentAmmoInMag;
    /// <summary>
    /// Set in Start from shotsPerMinute: 60 gives 1 second between shots, 600 gives 0.1.
    /// </summary>
    [HideInInspector] public float secondsBetweenShots;
    /// <summary>
    /// The Time.time before which CanShoot returns false; Shoot moves it forward after each shot.
    /// </summary>
    private float nextPossibleShootTime;
    public bool reloading;
    public ParticleSystem muzzleFlash;
    public float bulletSpeed = 7000;
    public float bulletDamage = 2;
    public float shotsPerMinute = 60;
    public int ammoPerMag = 30;
    public int totalBullets = 180;
    public float bulletSpread = 1;

    private void Awake()
    {
        currentAmmoInMag = ammoPerMag;

        // Only objects with these two names get their reserve filled from totalBullets; any other
        // gun keeps its inspector value of totalBulletsLeft.
        if (gameObject.name == "M1 Garand" || gameObject.name == "M1911")
        {
            totalBulletsLeft = totalBullets;
        }
    }

    private void Start()
    {
        secondsBetweenShots = 60 / shotsPerMinute;
    }

    public void Shoot()
    {
        if (CanShoot())
        {
            Debug.Log("Bang");

            // For a player owner, an active Gun in child 0 fires in the same call, so stacked guns
            // shoot together. The aim then comes from the player's camera.
            if (GetComponentInParent<PlayerController>())
            {
                if(transform.GetChild(0).GetComponent<Gun>())
                {
                    if (transform.GetChild(0).gameObject.activeInHierarchy)
                    {
                        transform.GetChild(0).GetComponent<Gun>().Shoot();
                    }
                }

                RaycastHit hit;

                // Casts up to 200 units from the camera with layer mask 15, and turns aimPoint
                // toward the hit so shots meet at the point the camera faces.
                if (Physics.Raycast(transform.GetComponentInParent<PlayerController>().cam.position, transform.GetComponentInParent<PlayerController>().cam.forward, out hit, 200, 15))
                {
                    aimPoint.rotation = Quaternion.LookRotation(hit.point - aimPoint.position);
                }
                else if (hit.collider == null)
                {
                    // With no hit, aimPoint takes the camera's forward direction.
                    aimPoint.rotation = Quaternion.LookRotation(transform.GetComponentInParent<PlayerController>().cam.forward * 200);
                }
            }
            else if (GetComponentInParent<Ally>())
            {
                // Aims half the target's world height above its pivot, roughly its middle.
                aimPoint.LookAt(GetComponentInParent<Ally>().attackTarget.position + Vector3.up * (GetComponentInParent<Ally>().attackTarget.lossyScale.y / 2));
            }
            else if (GetComponentInParent<Turret>())
            {
                aimPoint.LookAt(GetComponentInParent<Turret>().attackTarget.position + Vector3.up * (GetComponentInParent<Turret>().attackTarget.lossyScale.y / 2));
            }

            // Non-sniper owners fire physical bullets; sniper allies skip projectiles and deal
            // damage at once.
            if (!GetComponentInParent<Ally>() || GetComponentInParent<Ally>().troopType != Ally.TroopType.Sniper)
            {
                foreach (Transform firePoint in firePoints)
                {
                    // Each fire point gets its own random pitch and yaw within plus or minus
                    // bulletSpread degrees. For example, a fire point pitch of 10 with spread 1
                    // yields a pitch between 9 and 11.
                    Rigidbody clone = Instantiate(bullet, firePoint.position, Quaternion.Euler(Random.Range(firePoint.eulerAngles.x - bulletSpread, firePoint.eulerAngles.x + bulletSpread), Random.Range(firePoint.eulerAngles.y - bulletSpread, firePoint.eulerAngles.y + bulletSpread), firePoint.eulerAngles.z));

                    if (clone.GetComponent<Bullet>())
                    {
                        clone.GetComponent<Bullet>().damage = bulletDamage;
                    }

                    clone.AddForce(clone.transform.forward * bulletSpeed);

                    // The cooldown is set inside the loop, but each pass writes the same value.
                    nextPossibleShootTime = Time.time + secondsBetweenShots;
                }
            }
            else if (GetComponentInParent<Ally>() && GetComponentInParent<Ally>().troopType == Ally.TroopType.Sniper)
            {
                // Sniper shots hit instantly through the target's Entity, with no bullet in
                // flight.
                GetComponentInParent<Ally>().attackTarget.GetComponent<Entity>().TakeDamage(bulletDamage);

                if (bloodSplat)
                {
                    // Blood is spawned only if the target is still alive after this damage, at the
                    // point on its collider nearest this gun.
                    if (!GetComponentInParent<Ally>().attackTarget.GetComponent<Entity>().dead)
                    {
                        Instantiate(bloodSplat, GetComponentInParent<Ally>().attackTarget.GetComponent<Collider>().ClosestPoint(transform.position), transform.rotation);
                    }
                }

                nextPossibleShootTime = Time.time + secondsBetweenShots;
            }

            if (muzzleFlash)
            {
                muzzleFlash.Play();
            }

            if(GetComponent<AudioSource>())
            {
                GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
                GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
            }

            // Drone-held guns and an object named BFG never use up magazine ammo.
            if (!GetComponentInParent<Drone>() && gameObject.name != "BFG")
            {
                currentAmmoInMag--;
            }

            // When the magazine is empty, a player owner gets reloading set and the animation
            // started. That blocks CanShoot until ReloadAmmo runs.
            if(currentAmmoInMag <= 0)
            {
                if(!transform.GetComponentInParent<PlayerController>())
                {
                    StartCoroutine(Reload());
                }
                else if (transform.GetComponentInParent<PlayerController>() && !reloading)
                {
                    reloading = true;

                    transform.GetComponentInParent<PlayerController>().anim.SetBool("Reload", true);
                }
            }
        }
        else if(CanShoot() != true && ShouldReload() && !reloading)
        {
            // Reached when a shot is refused while the magazine is empty, reserve ammo remains and
            // no reload is running.
            if (!transform.GetComponentInParent<PlayerController>())
            {
                StartCoroutine(Reload());
            }
            else if (transform.GetComponentInParent<PlayerController>())
            {
                transform.GetComponentInParent<PlayerController>().anim.SetBool("Reload", true);
            }
        }
    }

    public void AddAmmo(int i)
    {
        totalBulletsLeft += i;
        // Keeps the reserve between 0 and totalBullets: with 170 left of 180, AddAmmo(30) gives
        // 180, not 200.
        totalBulletsLeft = Mathf.Clamp(totalBulletsLeft, 0, totalBullets);
    }

    public bool CanShoot()
    {
        bool _canShoot = true;

        if (Time.time < nextPossibleShootTime)
        {
            _canShoot = false;
        }

        // Any one of cooldown, empty magazine or reloading is enough to refuse the shot.
        if (currentAmmoInMag == 0 || reloading)
        {
            _canShoot = false;
        }

        return _canShoot;
    }

    public bool CanReload()
    {
        // True when the magazine is not full and at least one reserve bullet exists.
        if (currentAmmoInMag < ammoPerMag && totalBulletsLeft >= 1)
        {
            return true;
        }

        return false;
    }

    public bool ShouldReload()
    {
        if (currentAmmoInMag == 0 && totalBulletsLeft >= 1)
        {
            return true;
        }

        return false;
    }

    public IEnumerator Reload()
    {
        if(transform.GetComponentInParent<PlayerController>())
        {
            transform.GetComponentInParent<PlayerController>().anim.SetBool("Reload", true);
        }

        reloading = true;

        // Real-time wait, so a reload takes one second however far AdjustTimeScale has slowed
        // time.
        yield return new WaitForSecondsRealtime(1);

        reloading = false;

        ReloadAmmo();
    }

    public void ReloadAmmo()
    {
        // Refills to a full magazine; totalBulletsLeft is not changed here.
        currentAmmoInMag = ammoPerMag;
        reloading = false;
    }
}

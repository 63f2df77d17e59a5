/*
 * Drives a touch-controlled first-person player. Each frame, Update splits touches by screen half:
 * the left half becomes a floating movement stick and the right half a look drag. It then applies
 * jetpack fuel, gravity and movement through a CharacterController, and sets body yaw and camera
 * pitch. OnGUI draws the health, shield and fuel bars, the weapon picker, the injury overlay and
 * the on-screen buttons, and turns taps into animator parameters for firing, melee, jetpack and
 * grenades. TakeDamage drains armour before health and schedules armour recharge, while OnEnable
 * must first fill stats, lay out the buttons and apply shop ownership from Fortifications.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : Entity
{
    //Variables

    #region HealthStats

    public float maxArmour;
    /// <summary>
    /// Shield value that absorbs damage before health. TakeDamage may push it below zero for a
    /// moment before setting it to 0, and recharge in Update clamps it to 0..maxArmour.
    /// </summary>
    public float armour;

    /// <summary>
    /// Set by SetCharge three seconds after the latest hit; cleared again by the next hit or once
    /// armour reaches maxArmour.
    /// </summary>
    public bool recharging;

    /// <summary>
    /// Holds the fade-out started by Injury, so a new hit can stop a fade that is still running.
    /// </summary>
    private Coroutine injuryCo;
    /// <summary>
    /// The VolumeChange fade currently running on the jetpack source. Every toggle stops it before
    /// starting another, so two fades never fight over the volume.
    /// </summary>
    private Coroutine jetpackCo;

    #endregion

    #region Weapons

    [Header("\t\tWeapons")]
    public static float aimSensitivity = 240;

    [Header("")]
    public Gun currentGun;

    [Header("")]
    public Gun secondaryGun;

    public GameObject leftHand;

    /// <summary>
    /// Indexed in step with gunsThatCanBeUsed and forts.shopWeaponList; index 3 selects the second
    /// animator controller in ChangeWeapon.
    /// </summary>
    public Gun[] possibleGuns;
    #endregion

    //Movement
    [Header("")]
    public Transform cam;

    public Animator anim;
    public float moveSpeed = 4;
    public float jetPackSpeed = 6;
    /// <summary>
    /// Fuel capacity in seconds of flight. Update clamps fuelRemaining to 0..fuel every frame.
    /// </summary>
    public float fuel = 1;
    public float fuelRemaining;
    /// <summary>
    /// World height at and above which the jetpack stops adding lift and zeroes vertical velocity.
    /// </summary>
    public float maxHeight;

    public bool flying;
    /// <summary>
    /// Pitch limit in degrees, applied both up and down.
    /// </summary>
    public float upDownRange = 60f;

    /// <summary>
    /// Yaw limits, applied only while leftClamp is negative and rightClamp positive; otherwise yaw
    /// turns freely.
    /// </summary>
    public float leftClamp;
    public float rightClamp;

    /// <summary>
    /// Screen position where the look finger landed; each drag is measured from it.
    /// </summary>
    private Vector3 firstPointAim;
    private Vector3 secondPointAim;
    /// <summary>
    /// Screen position where the move finger landed; the stick knob offset is measured from it.
    /// </summary>
    private Vector3 firstPointMove;
    private Vector3 secondPointMove;

    /// <summary>
    /// GUI-space centre of the stick knob. Negative values keep the knob drawn off-screen while no
    /// move finger is down.
    /// </summary>
    private float xMovePos = -400;
    private float yMovePos = -400;

    /// <summary>
    /// GUI-space centre of the stick base, placed where the move finger landed. A value at or below
    /// zero means no stick is active, and Update then skips the knob math.
    /// </summary>
    private float xMovePosTemp = -400;
    private float yMovePosTemp = -400;

    /// <summary>
    /// Yaw and pitch in degrees. A drag sets them to the values saved at touch start plus the drag
    /// offset, so lifting and touching again continues from the current view.
    /// </summary>
    public float xAngle;
    public float yAngle;
    /// <summary>
    /// Angles saved when the current look drag began.
    /// </summary>
    private float xAngTemp;
    private float yAngTemp;

    /// <summary>
    /// Stick base diameter, a fifth of the screen height; the knob can move half of this from the
    /// centre on each axis.
    /// </summary>
    private float analogueSize;
    private float miniAnalogueSize;

    public bool pressing;

    private float forwardSpeed;
    private float sideSpeed;
    private float verticalVelocity;

    private Vector3 motion;

    public bool dualling;

    /// <summary>
    /// OnEnable only ever sets entries to true, one for each shop weapon with amountOwned above
    /// zero. It assumes this array is at least as long as shopWeaponList. True entries appear in
    /// the weapon picker.
    /// </summary>
    public bool[] gunsThatCanBeUsed;
    public Rigidbody grenade;
    public Transform grenadePoint;
    /// <summary>
    /// Blocks another throw trigger until ResetGrenade clears it, one second after ThrowGrenade.
    /// </summary>
    private bool grenadeCD;
    /// <summary>
    /// Static, so every PlayerController instance shares it. While true, the HUD shows the weapon
    /// list in place of the current-gun button.
    /// </summary>
    public static bool changingWeapons;

    /// <summary>
    /// Button rects in GUI space, where y grows downward; the touch checks in OnGUI flip them into
    /// screen space.
    /// </summary>
    private Rect attackRect;
    private Rect jetPackRect;
    private Rect meleeRect;
    private Rect grenadeRect;

    /// <summary>
    /// Stick deflection per axis, from -1 to 1 once the knob is clamped.
    /// </summary>
    private float xMovePercent;
    private float yMovePercent;

    #region GUI

    public GUISkin skin;
    private bool showGuns;
    private bool canPlaySound;
    /// <summary>
    /// Index 0 is drawn once armour is empty and on the death screen; index 1 while armour remains.
    /// </summary>
    public Texture[] injuries;

    /// <summary>
    /// Alpha of the injury overlay; Injury raises it to 1 and fades it back to 0.
    /// </summary>
    public float injuryOpac;

    /// <summary>
    /// Bar heights and full lengths are fixed fractions of the screen size. Health and shield bars
    /// run sideways; the jetpack bars stand upright.
    /// </summary>
    private float healthBarHeight = Screen.height / 4.3357143f;
    private float maxHealthBarLength = Screen.width / 4.007843f;
    private float healthBarLength;

    private float shieldHeight = Screen.height / 3.8910255f;
    private float maxShieldLength = Screen.width / 4.120968f;
    private float shieldLength;

    private float jetPackHeight = Screen.height / 3.81761f;
    private float maxJetPackLength = Screen.height / 3.81761f;
    private float jetPackLength;
    #endregion

    #region Sounds
    /// <summary>
    /// Index 3 plays when armour takes a hit, index 4 when recharge starts below a quarter armour,
    /// and Play can fire any clip by index.
    /// </summary>
    public AudioClip[] animClips;
    /// <summary>
    /// Two animator controllers: element 1 serves weapon index 3, element 0 every other weapon.
    /// </summary>
    public RuntimeAnimatorController[] normalMinigun;
    #endregion

    public GameObject drone;

    /// <summary>
    /// Finger ids of the touches driving the stick and the look drag; 20 means no finger is
    /// assigned.
    /// </summary>
    private int moveFinger = 20;
    private int lookFinger = 20;

    /// <summary>
    /// Found in OnEnable. Consumable 0 is the grenade count and consumable 2 the dual-wield item,
    /// and this component spends both.
    /// </summary>
    private Fortifications forts;
    public Spawner spawny;

    /// <summary>
    /// Resets stats and bars to full, sizes the controls from the screen and applies shop
    /// ownership. It runs on every enable, so each enable spends one dual-wield item if any is
    /// owned.
    /// </summary>
    private void OnEnable()
    {
        canPlaySound = true;

        health = maxHealth;
        armour = maxArmour;
        healthBarLength = maxHealthBarLength;
        shieldLength = maxShieldLength;
        jetPackLength = maxJetPackLength;

        injuryOpac = 0;

        analogueSize = Screen.height / 5;
        miniAnalogueSize = analogueSize * 0.75f;

        // Melee is a square a tenth of the screen width, near the bottom-right corner. Jetpack and
        // grenade step leftward by 1.2 widths, and attack sits 1.2 heights above melee. At
        // 1920x1080, melee is 192 square at x 1632, y 864; jetpack is at x 1401.6, grenade at x
        // 1171.2, attack at y 633.6.
        meleeRect = new Rect(Screen.width - (Screen.width / 10) - Screen.width / 20, Screen.height - (Screen.width / 10) - Screen.width / 80, Screen.width / 10, Screen.width / 10);
        jetPackRect = new Rect(meleeRect.x - meleeRect.width * 1.2f, meleeRect.y, meleeRect.width, meleeRect.height);
        attackRect = new Rect(meleeRect.x, (meleeRect.y - meleeRect.height * 1.2f), meleeRect.width, meleeRect.height);
        grenadeRect = new Rect(jetPackRect.x - jetPackRect.width * 1.2f, jetPackRect.y, jetPackRect.width, jetPackRect.height);
        

        // Custom styles 11 to 14 get a font size and upward label offset scaled to the screen.
        for (int i = 11; i < 15; i++)
        {
            skin.customStyles[i].contentOffset = new Vector2(0, -(Screen.width / 5 / 2.56f / 8));
            skin.customStyles[i].fontSize = Screen.height / 30;
        }

        forts = FindObjectOfType<Fortifications>();

        for (int i = 0; i < forts.shopWeaponList.Length; i++)
        {
            if (forts.shopWeaponList[i].amountOwned > 0)
            {
                gunsThatCanBeUsed[i] = true;
            }
        }

        skin.customStyles[8].fontSize = Screen.height / 25;

        // The secondary gun is the first child of the current gun in both branches. Owning the
        // item spends one, shows that child and hides the spare left hand; otherwise the child is
        // hidden and the hand shown.
        if (forts.shopConsumableList[2].amountOwned > 0)
        {
            dualling = true;
            forts.shopConsumableList[2].amountOwned--;
            secondaryGun = currentGun.transform.GetChild(0).GetComponent<Gun>();
            secondaryGun.gameObject.SetActive(true);
            leftHand.SetActive(false);
        }

        else
        {
            dualling = false;

            secondaryGun = currentGun.transform.GetChild(0).GetComponent<Gun>();
            secondaryGun.gameObject.SetActive(false);
            leftHand.SetActive(true);
        }
    }

    /// <summary>
    /// Unity calls this once per GUI event, so several times a frame. Buttons answer mouse-style
    /// clicks, while the touch loop below handles holds and releases.
    /// </summary>
    private void OnGUI()
    {
        // Fuel is recomputed on every GUI call, while health and shield lengths change only
        // through AdjustLengthHP.
        AdjustLengthJP();

        GUI.skin = skin;

        if (!dead)
        {
            // Each bar is drawn between a rotation and its exact inverse, so the tilt applies to
            // that box alone; a mismatched pair would tilt everything drawn later.
            GUIUtility.RotateAroundPivot(4.5f, new Vector2(Screen.width - (Screen.width / 4.137652f), Screen.height - healthBarHeight));
            // The right bar has a fixed outer edge and a negative width, and the left bar a fixed
            // outer edge and a positive width, so both shrink from the centre toward the screen
            // edges.
            GUI.Box(new Rect((Screen.width - (Screen.width / 4.137652f)) + maxHealthBarLength, (Screen.height - healthBarHeight), -healthBarLength, Screen.height / 11.673077f), string.Empty, "Health");
            GUIUtility.RotateAroundPivot(-4.5f, new Vector2(Screen.width - (Screen.width / 4.137652f), Screen.height - healthBarHeight));

            GUIUtility.RotateAroundPivot(-4.5f, new Vector2(Screen.width / 4.137652f, Screen.height - healthBarHeight));
            GUI.Box(new Rect((Screen.width / 4.137652f) - maxHealthBarLength, (Screen.height - healthBarHeight), healthBarLength, Screen.height / 11.673077f), string.Empty, "Health");
            GUIUtility.RotateAroundPivot(4.5f, new Vector2(Screen.width / 4.137652f, Screen.height - healthBarHeight));

            GUIUtility.RotateAroundPivot(4.25f, new Vector2(Screen.width - (Screen.width / 4.258333f), Screen.height - shieldHeight));
            GUI.Box(new Rect((Screen.width - (Screen.width / 4.258333f)) + maxShieldLength, (Screen.height - shieldHeight), -shieldLength, Screen.height / 40.466667f), string.Empty, "Shield");
            GUIUtility.RotateAroundPivot(-4.25f, new Vector2(Screen.width - (Screen.width / 4.258333f), Screen.height - shieldHeight));

            GUIUtility.RotateAroundPivot(-4.25f, new Vector2(Screen.width / 4.258333f, Screen.height - shieldHeight));
            GUI.Box(new Rect((Screen.width / 4.258333f) - maxShieldLength, (Screen.height - shieldHeight), shieldLength, Screen.height / 40.466667f), string.Empty, "Shield");
            GUIUtility.RotateAroundPivot(4.25f, new Vector2(Screen.width / 4.258333f, Screen.height - shieldHeight));

            GUIUtility.RotateAroundPivot(5, new Vector2(Screen.width - (Screen.width / 3.7f), Screen.height - jetPackHeight));
            // A negative height keeps the bottom of each fuel bar fixed, so the level drops
            // downward as fuel runs out.
            GUI.Box(new Rect(Screen.width - (Screen.width / 3.7f), (Screen.height - jetPackHeight) + maxJetPackLength, Screen.width / 35.24138f, -jetPackLength), string.Empty, "Jet");
            GUIUtility.RotateAroundPivot(-5, new Vector2(Screen.width - (Screen.width / 3.7f), Screen.height - jetPackHeight));

            GUIUtility.RotateAroundPivot(-6, new Vector2((Screen.width / 3.9f), (Screen.height - jetPackHeight) + maxJetPackLength));
            GUI.Box(new Rect(Screen.width / 3.9f, (Screen.height - jetPackHeight) + maxJetPackLength * 1.02f, Screen.width / 35.24138f, -jetPackLength), string.Empty, "Jet");
            GUIUtility.RotateAroundPivot(6, new Vector2((Screen.width / 3.9f), (Screen.height - jetPackHeight) + maxJetPackLength));

            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "Helmet");

            // The collapsed picker shows the current gun with its ammo plus a down arrow, and
            // either one opens the list.
            if (!changingWeapons)
            {
                if (GUI.Button(new Rect(Screen.width - Screen.width / 10 - (Screen.width / 48), (Screen.width / 5 / 2.56f), (Screen.width / 24), (Screen.width / 24 / 1.375f)), string.Empty, "DownArrow"))
                {
                    changingWeapons = true;
                }


                // The gun named BFG shows infinity for both counts; every other gun shows its
                // magazine ammo over infinity.
                if (currentGun.name != "BFG")
                {
                    if (GUI.Button(new Rect(Screen.width - Screen.width / 5, 0, Screen.width / 5, Screen.width / 5 / 2.56f), string.Empty + currentGun.currentAmmoInMag.ToString() + " / ∞", currentGun.name))
                    {
                        changingWeapons = true;
                    }
                }

                else if (GUI.Button(new Rect(Screen.width - Screen.width / 5, 0, Screen.width / 5, Screen.width / 5 / 2.56f), "∞ / ∞", currentGun.name))
                {
                    changingWeapons = true;
                }
            }

            else if (changingWeapons)
            {
                // The area holds four rows of gun buttons. Guns not owned are skipped and counted,
                // so the up arrow sits just below the last shown row; with two skipped and row
                // height h, the arrow's top is at 2h.
                GUILayout.BeginArea(new Rect(Screen.width - Screen.width / 5, 0, Screen.width / 5, Screen.width / 5 / 2.56f * 4));

                int gunsThatAreZero = 0;

                for (int i = 0; i < possibleGuns.Length; i++)
                {
                    if (gunsThatCanBeUsed[i])
                    {
                        if (possibleGuns[i].name != "BFG")
                        {
                            if (GUILayout.Button(string.Empty + possibleGuns[i].currentAmmoInMag.ToString() + " / ∞", possibleGuns[i].name, GUILayout.Height(Screen.width / 5 / 2.56f)))
                            {
                                ChangeWeapon(i);
                            }
                        }

                        else if (GUILayout.Button("∞ / ∞", possibleGuns[i].name, GUILayout.Height(Screen.width / 5 / 2.56f)))
                        {
                            ChangeWeapon(i);
                        }

                    }

                    else if (!gunsThatCanBeUsed[i])
                    {
                        gunsThatAreZero++;
                    }
                }

                GUILayout.EndArea();

                if (GUI.Button(new Rect(Screen.width - (Screen.width / 10) - Screen.width / 48, (Screen.width / 5 / 2.56f) * (4 - gunsThatAreZero), (Screen.width / 24), (Screen.width / 24 / 1.375f)), string.Empty, "UpArrow"))
                {
                    changingWeapons = false;
                }
            }

            // The overlay alpha is applied only for these draws and reset to 1, so later HUD
            // elements stay opaque.
            if (injuryOpac > 0)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, injuryOpac);

                if (armour <= 0)
                {
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injuries[0], ScaleMode.StretchToFill);
                }

                else if (armour > 0)
                {
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injuries[1], ScaleMode.StretchToFill);
                }

                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
            }

            // The stick stays parked off-screen at negative coordinates until a move finger lands.
            if (moveSpeed > 0)
            {
                GUI.Box(new Rect(xMovePosTemp - (analogueSize / 2), yMovePosTemp - (analogueSize / 2), analogueSize, analogueSize), string.Empty, "AnalogueBG");
                GUI.Box(new Rect(xMovePos - (miniAnalogueSize / 2), yMovePos - (miniAnalogueSize / 2), miniAnalogueSize, miniAnalogueSize), string.Empty, "AnalogueStick");
            }

            // Only guns whose object name contains "Rail" get a centre crosshair.
            if (currentGun.gameObject.name.Contains("Rail"))
            {
                GUI.Box(new Rect(Screen.width / 2 - Screen.height / 30, Screen.height / 2 - Screen.height / 30, Screen.height / 15, Screen.height / 15), string.Empty, "Crosshair");
            }

            // Fires one shot per click; holding a finger on the button is handled in the touch
            // loop below.
            if (GUI.Button(attackRect, string.Empty, "Fire"))
            {
                currentGun.Shoot();
            }

            // Mouse or tap path for the jetpack toggle. Flying fades the loop in over half a
            // second, and landing fades it out over a quarter second and then stops it.
            if (GUI.Button(jetPackRect, string.Empty, "Jetpack"))
            {
                flying = !flying;

                if (flying)
                {
                    if (!GetComponent<AudioSource>().isPlaying)
                    {
                        GetComponent<AudioSource>().Play();
                    }

                    if (jetpackCo != null)
                    {
                        StopCoroutine(jetpackCo);
                    }

                    jetpackCo = StartCoroutine(VolumeChange(1f, 0.5f, false));
                }

                else if (!flying)
                {
                    if (jetpackCo != null)
                    {
                        StopCoroutine(jetpackCo);
                    }

                    jetpackCo = StartCoroutine(VolumeChange(0f, 0.25f, true));
                }

                // Zeroing on the ground clears the constant downward pull, so lift starts from
                // rest.
                if (GetComponent<CharacterController>().isGrounded)
                {
                    verticalVelocity = 0;
                }
            }

            if (GUI.Button(meleeRect, string.Empty, "Melee"))
            {
                anim.SetBool("Melee", true);
            }

            // The count check comes first, so the button exists only while grenades are owned. The
            // cooldown check comes last, so the button still shows during cooldown but ignores
            // presses.
            if (forts.shopConsumableList[0].amountOwned > 0 && GUI.Button(grenadeRect, string.Empty + forts.shopConsumableList[0].amountOwned, "Grenade") && !grenadeCD)
            {
                grenadeCD = true;
                anim.SetTrigger("ThrowGrenade");
            }

            // GUI rects have y downward and touches y upward, so each rect becomes y = height − y
            // − h. On a 1080 screen, the attack rect at y 633.6 with h 192 covers 254.4 to 446.4
            // from the bottom.
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began && new Rect(attackRect.x, Screen.height - attackRect.y - attackRect.height, attackRect.width, attackRect.height).Contains(touch.position))
                {
                    if (currentGun.name != "BFG")
                    {
                        if (IsInvoking("SetShootingAnim"))
                        {
                            CancelInvoke("SetShootingAnim");
                        }

                        // Except for BFG, firing repeats SetShootingAnim at the gun's shot
                        // interval, starting now; any earlier repeat is cancelled first so two
                        // never stack. BFG holds a Firing bool instead.
                        InvokeRepeating("SetShootingAnim", 0, currentGun.secondsBetweenShots);
                    }

                    else
                    {
                        anim.SetBool("Firing", true);
                    }
                }

                if (touch.phase == TouchPhase.Began && new Rect(meleeRect.x, Screen.height - meleeRect.y - meleeRect.height, meleeRect.width, meleeRect.height).Contains(touch.position))
                {
                    anim.SetBool("Melee", true);
                }

                // OnGUI runs for several events each frame, so the toggle is read in the repaint
                // pass alone, or one tap would switch the jetpack more than once.
                if (touch.phase == TouchPhase.Began && Event.current.type == EventType.Repaint &&
                    new Rect(jetPackRect.x, Screen.height - jetPackRect.y - jetPackRect.height, jetPackRect.width, jetPackRect.height).Contains(touch.position))
                {
                    flying = !flying;

                    if (flying)
                    {
                        if (!GetComponent<AudioSource>().isPlaying)
                        {
                            GetComponent<AudioSource>().Play();
                        }

                        if (jetpackCo != null)
                        {
                            StopCoroutine(jetpackCo);
                        }

                        jetpackCo = StartCoroutine(VolumeChange(1f, 0.5f, false));
                    }

                    else if (!flying)
                    {
                        if (jetpackCo != null)
                        {
                            StopCoroutine(jetpackCo);
                        }

                        jetpackCo = StartCoroutine(VolumeChange(0f, 0.25f, true));
                    }

                    if (GetComponent<CharacterController>().isGrounded)
                    {
                        verticalVelocity = 0;
                    }
                }

                // Grenades thrown by touch obey the same cooldown as the button.
                if (forts.shopConsumableList[0].amountOwned > 0 && touch.phase == TouchPhase.Began && new Rect(grenadeRect.x, Screen.height - grenadeRect.y - grenadeRect.height, grenadeRect.width, grenadeRect.height).Contains(touch.position))
                {
                    Debug.Log("Throw");

                    if (!grenadeCD)
                    {
                        grenadeCD = true;
                        anim.SetTrigger("ThrowGrenade");
                    }
                }

                // Any touch ending on the right half stops firing, including a look drag that ends
                // there.
                if (touch.phase == TouchPhase.Ended && new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height).Contains(touch.position))
                {
                    if (currentGun.name != "BFG")
                    {
                        CancelInvoke("SetShootingAnim");
                    }

                    else
                    {
                        anim.SetBool("Firing", false);
                    }

                }
            }

        }

        else if (dead)
        {
            // The death screen shows cleared waves as the current wave minus one; a tap shows an
            // ad and reloads a second later.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injuries[0], ScaleMode.StretchToFill);

            skin.box.fontSize = Screen.height / 15;
            GUI.Box(new Rect(Screen.width / 4, Screen.height / 4, Screen.width / 2, Screen.height / 2), "Waves cleared: " + (spawny.currentWave - 1) + "\nTap the screen to retry!");

            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                FindObjectOfType<PlayRewardedAd>().ShowAd();

                Invoke("ReloadLevel", 1.0f);
            }
        }
    }

    /// <summary>
    /// Starts loading the scene "Test" unless FadeGUI already reports a load in progress, so
    /// repeated taps start only one load.
    /// </summary>
    void ReloadLevel()
    {
        if (!GetComponent<FadeGUI>().loading)
        {
            GetComponent<FadeGUI>().StartLoading("Test");
        }
    }

    /// <summary>
    /// All guns are deactivated before the chosen one is switched on, so it stays active. The
    /// secondary gun is then rebound to the new gun's first child and shown or hidden to match
    /// dualling, and the picker closes.
    /// </summary>
    void ChangeWeapon(int weap)
    {
        if (weap == 3)
        {
            anim.runtimeAnimatorController = normalMinigun[1];
        }

        else
        {
            anim.runtimeAnimatorController = normalMinigun[0];
        }

        foreach (Gun gun in possibleGuns)
        {
            gun.gameObject.SetActive(false);
        }

        possibleGuns[weap].gameObject.SetActive(true);
        currentGun = possibleGuns[weap];

        secondaryGun = currentGun.transform.GetChild(0).GetComponent<Gun>();

        if (dualling)
        {
            secondaryGun.gameObject.SetActive(true);
            leftHand.SetActive(false);
        }

        else
        {
            secondaryGun.gameObject.SetActive(false);
            leftHand.SetActive(true);
        }

        changingWeapons = false;
    }

    /// <summary>
    /// Spends one grenade, spawns it at grenadePoint, pushes it with force 800 along its own
    /// forward axis, and lifts the cooldown one second later. Nothing in this class calls it by
    /// name.
    /// </summary>
    void ThrowGrenade()
    {
        forts.shopConsumableList[0].amountOwned--;
        Rigidbody newGrenade = Instantiate(grenade, grenadePoint.position, grenadePoint.rotation);
        newGrenade.AddForce(newGrenade.transform.forward * 800f);
        Invoke("ResetGrenade", 1f);
    }

    void ResetGrenade()
    {
        grenadeCD = false;
    }

    /// <summary>
    /// Plays on the camera's source as a one-shot, so it does not cut off the jetpack loop on this
    /// object's source.
    /// </summary>
    void Play(int i)
    {
        cam.GetComponent<AudioSource>().PlayOneShot(animClips[i]);
    }

    void ResetMelee()
    {
        anim.SetBool("Melee", false);
    }

    /// <summary>
    /// Called repeatedly while firing is held; the Fire trigger is set only when the gun says it
    /// can shoot.
    /// </summary>
    void SetShootingAnim()
    {
        if (currentGun.CanShoot())
        {
            anim.SetTrigger("Fire");
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            TakeDamage(4);
        }

        if (!dead)
        {
            // Armour returns at 2.5 per second, so with maxArmour 10 it refills from empty in 4
            // seconds. The bars are refreshed each frame while this runs.
            if (recharging)
            {
                armour += Time.deltaTime * 2.5f;
                AdjustLengthHP();

                if (armour >= maxArmour)
                {
                    recharging = false;
                }

                armour = Mathf.Clamp(armour, 0, maxArmour);
            }

            // A touch is assigned at touch start by screen half: the right half claims the look
            // finger, the left half the move finger.
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    if (Input.touches[i].position.x > Screen.width / 2)
                    {
                        lookFinger = Input.touches[i].fingerId;
                        firstPointAim = Input.touches[i].position;

                        xAngTemp = xAngle;
                        yAngTemp = yAngle;

                    }
                }

                if (Input.touches[i].phase == TouchPhase.Moved && Input.touches[i].fingerId == lookFinger)
                {
                    // Only movement that stays on the right half turns the view; dragging past the
                    // middle freezes the angles.
                    if (Input.touches[i].position.x > Screen.width / 2)
                    {
                        secondPointAim = Input.touches[i].position;
                        // At width 1920, a 480-pixel drag right adds 480 × 240 / 1920 = 60 degrees
                        // of yaw. Dragging up lowers yAngle, which tilts the camera upward.
                        xAngle = xAngTemp + (secondPointAim.x - firstPointAim.x) * aimSensitivity / Screen.width;
                        yAngle = yAngTemp - (secondPointAim.y - firstPointAim.y) * (aimSensitivity / 2) / Screen.height;
                    }
                }

                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    if (Input.touches[i].position.x < Screen.width / 2)
                    {
                        moveFinger = Input.touches[i].fingerId;

                        firstPointMove = Input.touches[i].position;

                        xMovePosTemp = firstPointMove.x;
                        // Touch y is flipped into GUI space, where the stick is drawn.
                        yMovePosTemp = Screen.height - firstPointMove.y;
                    }
                }

                // This runs for every phase of the move finger, including Began, so the knob
                // appears at the base at once.
                if (Input.touches[i].fingerId == moveFinger && xMovePosTemp > 0)
                {
                    secondPointMove = Input.touches[i].position;

                    xMovePos = xMovePosTemp + ((secondPointMove.x - firstPointMove.x));
                    yMovePos = yMovePosTemp - (secondPointMove.y - firstPointMove.y);

                    // The knob is held inside a square of half the base size around the base
                    // centre.
                    xMovePos = Mathf.Clamp(xMovePos, xMovePosTemp - (analogueSize / 2), xMovePosTemp + (analogueSize / 2));
                    yMovePos = Mathf.Clamp(yMovePos, yMovePosTemp - (analogueSize / 2), yMovePosTemp + (analogueSize / 2));

                    // These reduce to the knob offset divided by half the base size, with x
                    // positive to the right and y positive upward. With a 216 base and the knob 54
                    // pixels right, xMovePercent is 0.5. A zero offset gives 0.
                    xMovePercent = 100 / -((((analogueSize / 2)) / (xMovePosTemp - xMovePos))) / 100;
                    yMovePercent = 100 / (((analogueSize / 2)) / (yMovePosTemp - yMovePos)) / 100;

                    // A dead zone of 0.2 on each axis ignores small stick offsets.
                    if (xMovePercent < -0.2f || xMovePercent > 0.2f)
                    {
                        sideSpeed = (xMovePercent * moveSpeed);
                    }

                    else
                    {
                        sideSpeed = 0;
                    }

                    if (yMovePercent < -0.2f || yMovePercent > 0.2f)
                    {
                        forwardSpeed = yMovePercent * moveSpeed;
                    }

                    else
                    {
                        forwardSpeed = 0;
                    }
                }

                // Releasing the move finger stops movement, parks the stick off-screen and frees
                // the finger slot.
                if (Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == moveFinger)
                {
                    forwardSpeed = 0;
                    sideSpeed = 0;

                    xMovePos = -500;
                    yMovePos = -500;

                    xMovePosTemp = -500;
                    yMovePosTemp = -500;

                    moveFinger = 20;
                }

                if (Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == lookFinger)
                {
                    lookFinger = 20;
                }
            }

            if (GetComponent<CharacterController>())
            {
                if (flying)
                {
                    if (fuelRemaining > 0)
                    {
                        // Flight drains one unit of fuel per second and adds jetPackSpeed of
                        // upward velocity per second until maxHeight.
                        fuelRemaining -= Time.smoothDeltaTime;

                        if (transform.position.y < maxHeight)
                        {
                            verticalVelocity += jetPackSpeed * Time.smoothDeltaTime;
                        }

                        else
                        {
                            verticalVelocity = 0;
                        }
                    }

                    else if (fuelRemaining <= 0)
                    {
                        // Running dry ends the flight and fades the loop out the same way the
                        // toggle does.
                        flying = false;

                        if (jetpackCo != null)
                        {
                            StopCoroutine(jetpackCo);
                        }

                        jetpackCo = StartCoroutine(VolumeChange(0f, 0.25f, true));
                    }
                }

                else if (!flying)
                {
                    if (GetComponent<CharacterController>().isGrounded)
                    {
                        fuelRemaining += Time.smoothDeltaTime;
                        // On the ground, a fixed downward velocity keeps the controller pressed to
                        // the floor and fuel refills at full rate. In the air, gravity builds at
                        // 8.4 per second squared and fuel refills at a quarter rate.
                        verticalVelocity = -8.4f;
                    }

                    else
                    {
                        fuelRemaining += Time.smoothDeltaTime / 4;
                        verticalVelocity += -8.4f * Time.deltaTime;
                    }
                }

                fuelRemaining = Mathf.Clamp(fuelRemaining, 0, fuel);

                // Speeds are local and are turned by the body's yaw-only rotation, so vertical
                // velocity stays vertical.
                motion = transform.rotation * new Vector3(sideSpeed, verticalVelocity, forwardSpeed);

                // The percents range from -1 to 1 after the clamp; a stick pushed fully into a
                // corner is slowed so that diagonal movement is no faster than straight movement.
                motion *= (Mathf.Abs(xMovePercent) == 1 && Mathf.Abs(yMovePercent) == 1) ? .7f : 1;

                if (!flying)
                {
                    // The animation speed comes from horizontal input alone and is zero while
                    // flying.
                    anim.SetFloat("MoveSpeed", new Vector2(sideSpeed, forwardSpeed).magnitude);
                }

                else
                {
                    anim.SetFloat("MoveSpeed", 0);
                }

                GetComponent<CharacterController>().Move(motion * Time.deltaTime);
            }

            if (leftClamp < 0 && rightClamp > 0)
            {
                xAngle = Mathf.Clamp(xAngle, leftClamp, rightClamp);
            }

            // With a parent, yaw is applied relative to it.
            if (transform.parent != null)
            {
                transform.localRotation = Quaternion.Euler(0, xAngle, 0);
            }

            else
            {
                transform.rotation = Quaternion.Euler(0, xAngle, 0);
            }

            yAngle = Mathf.Clamp(yAngle, -upDownRange, upDownRange);

            // Pitch turns only the camera, so the body and its movement stay level.
            cam.localRotation = Quaternion.Euler(yAngle, 0, 0);
        }

        else
        {
            // Dead players take no input and only fall under the same gravity rules.
            if (GetComponent<CharacterController>().isGrounded)
            {
                fuelRemaining += Time.smoothDeltaTime;
                verticalVelocity = -8.4f;
            }

            else
            {
                fuelRemaining += Time.smoothDeltaTime / 4;
                verticalVelocity += -8.4f * Time.deltaTime;
            }

            GetComponent<CharacterController>().Move(new Vector3(0, verticalVelocity, 0) * Time.deltaTime);
        }
    }

    /// <summary>
    /// Fades the jetpack source volume linearly to goal over speed seconds, then sets it exactly to
    /// the goal, and with end set stops the source. Starting a new fade stops the old one, so the new fade begins from the current
    /// volume.
    /// </summary>
    private IEnumerator VolumeChange(float goal, float speed, bool end)
    {
        // The source is restarted if stopped, so a fade-in can be heard.
        if (!GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }

        float elapsedTime = 0.0f;
        float startVal = GetComponent<AudioSource>().volume;

        while (elapsedTime < speed)
        {
            GetComponent<AudioSource>().volume = Mathf.Lerp(startVal, goal, (elapsedTime / speed));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        GetComponent<AudioSource>().volume = goal;

        if (end && GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Lengths scale with the ratio: 30 health of 100 gives 30 percent of the full bar.
    /// </summary>
    void AdjustLengthHP()
    {
        healthBarLength = maxHealthBarLength * (health / maxHealth);
        shieldLength = maxShieldLength * (armour / maxArmour);
    }

    void AdjustLengthJP()
    {
        jetPackLength = maxJetPackLength * (fuelRemaining / fuel);
    }

    /// <summary>
    /// Reloads both guns even when only one is shown, then clears the Reload animator bool.
    /// </summary>
    public void Reload()
    {
        currentGun.ReloadAmmo();
        secondaryGun.ReloadAmmo();

        anim.SetBool("Reload", false);
    }

    /// <summary>
    /// The secondary gun fires only while dual wielding.
    /// </summary>
    public void Shoot()
    {
        currentGun.Shoot();

        if (dualling)
        {
            secondaryGun.Shoot();
        }
    }

    /// <summary>
    /// Invoked three seconds after the latest hit. It starts armour regen, allows the hit sound
    /// again, and warns with clip 4 when armour is under a quarter.
    /// </summary>
    void SetCharge()
    {
        recharging = true;
        canPlaySound = true;

        if (armour < maxArmour / 4)
        {
            GetComponent<AudioSource>().PlayOneShot(animClips[4]);
        }
    }

    /// <summary>
    /// Each hit cancels any pending SetCharge and schedules a new one, so regen begins only three
    /// seconds after the last hit.
    /// </summary>
    public override void TakeDamage(float dmg)
    {
        recharging = false;

        if (IsInvoking("SetCharge"))
        {
            CancelInvoke("SetCharge");
        }

        Invoke("SetCharge", 3.0f);

        if (armour > 0)
        {
            StartCoroutine(Injury());

            // The hit sound plays once per recharge cycle, because only SetCharge sets
            // canPlaySound back to true.
            if (canPlaySound)
            {
                GetComponent<AudioSource>().PlayOneShot(animClips[3]);
                canPlaySound = false;
            }

            armour -= dmg;

            if (armour <= 0)
            {
                // Carries the overflow into health: armour is negative here, so the damage it
                // could not absorb comes off health. With armour 2 and dmg 5, armour goes to -3
                // and health drops by 3.
                health += armour;
                armour = 0;

                if (health <= 0)
                {
                    health = 0;

                    if (!dead)
                    {
                        Die();
                    }
                }

                if (dmg > 0)
                {
                    StartCoroutine(Injury());
                }
            }
        }

        else if (armour <= 0)
        {
            // With armour gone, the full damage comes off health.
            health -= dmg;

            if (dmg > 0)
            {
                StartCoroutine(Injury());
            }

            if (health <= 0)
            {
                health = 0;

                if (!dead)
                {
                    Die();
                }
            }
        }

        AdjustLengthHP();
    }

    /// <summary>
    /// Resets the overlay, raises it to full over 0.1 seconds, waits 0.2 seconds, then fades it out
    /// over 0.8. Stopping the stored fade first keeps an earlier hit's fade from pulling the new
    /// flash down.
    /// </summary>
    IEnumerator Injury()
    {
        injuryOpac = 0;

        if (injuryCo != null)
        {
            StopCoroutine(injuryCo);
        }

        StartCoroutine(ChangeInjuryOpac(1, 0.1f));

        yield return new WaitForSeconds(0.2f);

        injuryCo = StartCoroutine(ChangeInjuryOpac(0, 0.8f));
    }

    /// <summary>
    /// Lerps linearly from the current opacity to the goal, then sets the goal exactly, because the
    /// last frame can stop short of it.
    /// </summary>
    private IEnumerator ChangeInjuryOpac(float goal, float speed)
    {
        float elapsedTime = 0.0f;
        float startVal = injuryOpac;

        while (elapsedTime < speed)
        {
            injuryOpac = Mathf.Lerp(startVal, goal, (elapsedTime / speed));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        injuryOpac = goal;
    }

    /// <summary>
    /// Marks death only once and sets the Dead animator bool; from then on, Update and OnGUI run
    /// their death branches.
    /// </summary>
    public override void Die()
    {
        if (!dead)
        {
            dead = true;
            anim.SetBool("Dead", true);
        }
    }
}

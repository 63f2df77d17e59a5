/*
 * Runs enemy waves and the end-of-wave summary. Each time the object is enabled, SpawnBug places
 * the whole wave at once at random spawn points, adding a boss on every fifth wave. OnGUI shows
 * the remaining count and turns on enemy markers when ten or fewer remain. Once kills reach the
 * wave size, it schedules CompleteWave, which gathers the shop lists and sets waveComplete so the
 * kills, losses and reward are shown. The Next button calls EndWave, which pays out, scales the
 * next wave, hands control to the shop object and deactivates this one, so the next enabling
 * starts the next wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject[] bugsToSpawn;
    public GameObject[] playerBuilder;
    public GameObject[] bosses;
    /// <summary>
    /// Read as cumulative percent thresholds: each spawn picks the first index whose value exceeds
    /// a random 0 to 100 roll, and falls back to index 0 when none does.
    /// </summary>
    public float[] chance;
    public Transform[] spawnPoints;
    public int enemiesInWave = 20;
    public int enemiesSpawned;
    public int enemiesKilled;
    public int currentWave = 1;
    public int moneyPerWave;
    /// <summary>
    /// Multiplies the prefab maxHealth of every enemy and boss spawned; it only grows, by 0.2 each
    /// time EndWave hits the 200-enemy cap.
    /// </summary>
    public float healthMultiplier = 1f;
    public EnemyKills[] enemyKills;
    public Fortifications itemDatabase;
    public bool waveComplete;
    /// <summary>
    /// Set once per wave when ten or fewer enemies remain, so the markers are switched on only
    /// once; EndWave clears it.
    /// </summary>
    public bool lastTen;
    /// <summary>
    /// Scales both enemiesInWave and moneyPerWave at the end of each wave.
    /// </summary>
    public float difficultyMultiplier;
    public GUISkin skin;
    public List<ItemInfo[]> databaseItems;
    Vector2 scrollPos;
    Touch touch;

    void OnEnable()
    {
        SpawnBug();
    }
    void SpawnBug() //Spawn Enemies Method
    {
        if (currentWave % 5 == 0 && currentWave % 10 != 0) //Spawn Bosses on every 5th Wave except 10th wave
        {
            int spawnNumber = UnityEngine.Random.Range(0, spawnPoints.Length);
            GameObject boss;
            // Integer Random.Range excludes its maximum, so the offset on x and z runs from -20 to
            // 19 units around the chosen spawn point.
            boss = Instantiate(bosses[0], spawnPoints[spawnNumber].position + new Vector3(UnityEngine.Random.Range(-20, 20), 0, UnityEngine.Random.Range(-20, 20)), spawnPoints[spawnNumber].rotation);
            // maxHealth is scaled first and health is copied from it, so the boss starts at full
            // scaled health.
            boss.GetComponent<Entity>().maxHealth = boss.GetComponent<Entity>().maxHealth * healthMultiplier;
            boss.GetComponent<Entity>().health = boss.GetComponent<Entity>().maxHealth;
        }
        else if (currentWave % 10 == 0)
        {
            // Waves 10, 20, 30 and so on take bosses[1], while waves 5, 15, 25 take bosses[0]. The
            // boss comes on top of the regular enemies and is not counted in enemiesSpawned.
            int spawnNumber = UnityEngine.Random.Range(0, spawnPoints.Length);
            GameObject boss;
            boss = Instantiate(bosses[1], spawnPoints[spawnNumber].position + new Vector3(UnityEngine.Random.Range(-20, 20), 0, UnityEngine.Random.Range(-20, 20)), spawnPoints[spawnNumber].rotation);
            boss.GetComponent<Entity>().maxHealth = boss.GetComponent<Entity>().maxHealth * healthMultiplier;
            boss.GetComponent<Entity>().health = boss.GetComponent<Entity>().maxHealth;
        }
        for (int i = 0; i < enemiesInWave; i++) //Spawn all the Enemies in the wave
        {
            // enemiesSpawned is only reset in EndWave, so a second OnEnable within the same wave
            // spawns nothing more.
            if (enemiesSpawned >= enemiesInWave) //Stop if enemies spawned is the same as enemies to be spawned
            {
                return;
            }
            int type = 0;
            float random = UnityEngine.Random.value;
            for (int j = 0; j < chance.Length; j++) //Random enemy spawns based on chance
            {
                // Example: with chance {50, 80, 100}, a roll of 0.65 gives 65, which fails 50 but
                // passes 80, so type 1 is spawned.
                if (random * 100 < chance[j])
                {
                    type = j;
                    break;
                }
            }

            int spawnNumber = UnityEngine.Random.Range(0, spawnPoints.Length); //Random spawn point of enemies
            var bug = Instantiate(bugsToSpawn[type], spawnPoints[spawnNumber].position + new Vector3(UnityEngine.Random.Range(-20, 20), 0, UnityEngine.Random.Range(-20, 20)), spawnPoints[spawnNumber].rotation);
            bug.GetComponent<Entity>().maxHealth = bug.GetComponent<Entity>().maxHealth * healthMultiplier;
            bug.GetComponent<Entity>().health = bug.GetComponent<Entity>().maxHealth;
            enemiesSpawned++;
        }
    }
    void Update()
    {
        // touch keeps the last touch seen when no finger is down, so only a touch present in this
        // frame may scroll or schedule SetCanClick.
        if (Input.touchCount > 0)
        {
            touch = Input.touches[0];
        }
        // Same rectangle as the summary box drawn in OnGUI, so drags outside that box do not
        // scroll it.
        Rect allowableScrollArea = new Rect(Screen.width / 3, Screen.height / 6, Screen.width / 3f, Screen.height / 1.5f); //Scroll area of the wave summary
        if (Input.touchCount > 0 && allowableScrollArea.Contains(touch.position))
        {
            if (touch.phase == TouchPhase.Moved)
            {
                // A drag cancels any SetCanClick scheduled by an earlier release, so it runs only
                // when a touch ends and no drag follows within 0.25 seconds.
                CancelInvoke("SetCanClick");
                // Half of the finger's vertical movement since the last frame is added to the
                // scroll position.
                scrollPos.y += touch.deltaPosition.y / 2;
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                Invoke("SetCanClick", 0.25f);
            }
        }
    }
    private void OnGUI()
    {
        GUI.skin = skin;
        GUI.depth = -1;
        // OnGUI can run several times per frame, so IsInvoking keeps CompleteWave from being
        // scheduled again during its two-second delay; after that, waveComplete blocks it until
        // EndWave resets the kill count.
        if (enemiesKilled >= enemiesInWave && waveComplete == false && IsInvoking("CompleteWave") == false) //Go to shop when all enemies are killed
        {
            Invoke("CompleteWave", 2);
        }
        if (lastTen == false && (enemiesInWave - enemiesKilled) <= 10) //Compare all enemies killed to set wave size and check how many more enemies left
        {
            // With a wave of 10 or fewer enemies this fires on the first OnGUI call. Only Enemies
            // objects that exist at this moment get their markers turned on.
            lastTen = true;
            foreach (Enemies enemy in FindObjectsOfType<Enemies>()) //Enabling enemy positional markers
            {
                enemy.arrow.SetActive(true);
            }
        }
        if (waveComplete == false) //Prints GUI when wave is still going
        {
            GUI.Box(new Rect(Screen.width / 3, Screen.height / 60, Screen.width / 3, Screen.height / 8), "Enemies remaining: " + (enemiesInWave - enemiesKilled) + "\nWave: " + currentWave);
        }
        else if (waveComplete == true) //Wave GUI
        {
            GUI.Box(new Rect(Screen.width / 3, Screen.height / 6, Screen.width / 3f, Screen.height / 1.5f), "", "WaveEndBox");

            GUILayout.BeginArea(new Rect(Screen.width / 2.9f, Screen.height / 5.25f, Screen.width / 2.65f, Screen.height / 1.6f));

            // The scrollbar width is written to the shared skin every GUI call, so it follows the
            // current screen width.
            skin.verticalScrollbar.fixedWidth = Screen.width / 20;
            skin.verticalScrollbarThumb.fixedWidth = Screen.width / 20;

            scrollPos = GUILayout.BeginScrollView(scrollPos);

            // All three section headers use the height Screen.width / 5.7 / 5.105 and differ only
            // in width.
            GUILayout.Box("", "Kills", GUILayout.Width(Screen.width / 5.7f), GUILayout.Height(Screen.width / 5.7f / 5.105f));

            foreach (EnemyKills kills in enemyKills)
            {
                // Only enemy types killed this wave are listed.
                if (kills.amountKilled > 0)
                    GUILayout.Label("" + kills.enemyName + " bugs: " + kills.amountKilled);
            }
            GUILayout.Space(Screen.height / 40);
            GUILayout.Box("", "Losses", GUILayout.Width(Screen.width / 5.7f / 5.105f * 7.159f), GUILayout.Height(Screen.width / 5.7f / 5.105f));
            // databaseItems is null until CompleteWave runs. That is why the summary is only
            // drawn after waveComplete is set.
            for (int i = 0; i < databaseItems.Count; i++)
            {
                // Prints every item across the five shop lists with a nonzero amountLost.
                foreach (ItemInfo resource in databaseItems[i])
                {
                    if (resource.amountLost > 0)
                        GUILayout.Label("" + resource.itemName + ": " + resource.amountLost);
                }
            }
            GUILayout.Space(Screen.height / 40);
            GUILayout.Box("", "Reward", GUILayout.Width(Screen.width / 5.7f / 5.105f * 8.543f), GUILayout.Height(Screen.width / 5.7f / 5.105f));
            // Shows this wave's reward before EndWave scales moneyPerWave for the next wave.
            GUILayout.Label("Credits: " + moneyPerWave);

            GUILayout.EndScrollView();

            GUILayout.EndArea();

            // The button's top edge is the summary box's bottom edge, height/6 + height/1.5, so it
            // sits directly below the box.
            if (GUI.Button(new Rect(Screen.width / 3, Screen.height / 6 + Screen.height / 1.5f, Screen.width / 3, ((Screen.width / 3) / 5.229f)), "", "Next"))
            {
                EndWave();
            }
        }
    }
    void CompleteWave() //Set shop items
    {
        // A new list is built each time, in the order structures, soldiers, turrets, weapons,
        // consumables, which is the order the Losses section prints.
        databaseItems = new List<ItemInfo[]>();
        databaseItems.Add(itemDatabase.shopStructureList);
        databaseItems.Add(itemDatabase.shopSoldierList);
        databaseItems.Add(itemDatabase.shopTurretList);
        databaseItems.Add(itemDatabase.shopWeaponList);
        databaseItems.Add(itemDatabase.shopConsumableList);
        waveComplete = true;
    }
    void EndWave() //End current wave and start new wave
    {
        // The reward is paid before scaling: with moneyPerWave 100 and difficultyMultiplier 1.2,
        // the player gets 100 now and the next wave pays 120.
        ShopPhase.dosh += moneyPerWave;
        moneyPerWave = Mathf.RoundToInt(moneyPerWave * difficultyMultiplier);
        currentWave++;
        enemiesSpawned = 0;
        enemiesKilled = 0;
        foreach (EnemyKills kills in enemyKills) //Reset amount killed per enemy
        {
            kills.amountKilled = 0;
        }
        // Hands control to the shop: playerBuilder[0] is hidden and playerBuilder[1] is shown with
        // ShopPhase enabled and BuildPhase disabled.
        playerBuilder[0].SetActive(false);
        playerBuilder[1].SetActive(true);
        playerBuilder[1].GetComponent<BuildPhase>().enabled = false;
        playerBuilder[1].GetComponent<ShopPhase>().enabled = true;
        waveComplete = false;
        // Example: 20 enemies times 1.2 rounds to 24. Once at the cap, any multiplier that still
        // pushes the rounded count above 200 adds 0.2 to healthMultiplier each wave instead of
        // growing the wave.
        enemiesInWave = Mathf.RoundToInt(enemiesInWave*difficultyMultiplier);
        if (enemiesInWave > 200) //Cap to the amount of enemies spawned per wave
        {
            enemiesInWave = 200;
            healthMultiplier += 0.2f;
        }
        lastTen = false;
        FindObjectOfType<SavingData>().Save("/playerInfo.dat");
        FindObjectOfType<PlayRewardedAd>().ShowAd();
        // Deactivating stops this object's OnGUI and Update. The next wave spawns from OnEnable
        // when the object is activated again, with counters and flags already reset above.
        gameObject.SetActive(false);
    }
}
/// <summary>
/// Kill tally for one enemy type, editable in the inspector; the summary lists it when amountKilled
/// is above zero, and EndWave resets it to zero.
/// </summary>
[Serializable]
public class EnemyKills{
    public string enemyName;
    public int amountKilled;
}

/*
 * Saves and restores a game to JSON files in the persistent data folder: the wall on each grid
 * piece with its rotation and the troops and turrets in its slots, the amounts owned of each shop
 * item, the spawner's wave settings, and the money held. Start sizes the per-piece arrays from the
 * build grid, writes a starting snapshot once, and loads the last save if there is one. Save walks
 * the board into these arrays and a PlayerData, and Load clears the board, reads the file back and
 * rebuilds it from prefabs found by name in Resources.
 */
using UnityEngine;
using System.IO;

public class SavingData : MonoBehaviour
{
    public BuildPhase builder;
    public Fortifications forts;
    public GridPiece[] gridPieces;
    /// <summary>
    /// Prefab name of the wall on each grid piece, at the same index as gridPieces; a free piece
    /// gets an empty string.
    /// </summary>
    public string[] wallsOnGrid;
    /// <summary>
    /// Y rotation in degrees of each piece's wall, indexed like gridPieces.
    /// </summary>
    public float[] wallRotations;
    /// <summary>
    /// Slot contents of each piece's wall, indexed like gridPieces.
    /// </summary>
    public WallData[] wallInfo;
    public Spawner spawner;

    void Start()
    {
        // The index order of builder.gridPositions is what ties saved entries to board pieces, so
        // it must be the same when saving and loading.
        gridPieces = new GridPiece[builder.gridPositions.Length];

        for (int i = 0; i < gridPieces.Length; i++)
        {
            gridPieces[i] = builder.gridPositions[i].GetComponent<GridPiece>();
        }

        wallsOnGrid = new string[gridPieces.Length];
        wallRotations = new float[gridPieces.Length];
        wallInfo = new WallData[gridPieces.Length];

        // The start snapshot is written only when it does not exist yet, before any load, so it
        // holds the scene's own board with 200 money.
        if (!File.Exists(Application.persistentDataPath + "/playerInfoStart.dat"))
        {
            ShopPhase.dosh = 200;
            Save("/playerInfoStart.dat");
        }

        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            Load("/playerInfo.dat");
        }
    }

    void Update()
    {
        // Space saves, A reloads the last save and B reloads the start snapshot.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            Save("/playerInfo.dat");
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            Load("/playerInfo.dat");
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            Load("/playerInfoStart.dat");
        }

    }

    /// <summary>
    /// Fills wallsOnGrid, wallRotations and wallInfo from the board, gathers the owned amounts,
    /// wave settings and money into a PlayerData, and writes it as JSON to fileName under the
    /// persistent data folder.
    /// </summary>
    public void Save(string fileName)
    {
        for (int i = 0; i < gridPieces.Length; i++)
        {
            if(gridPieces[i].taken)
            {
                // Only the piece's first child is read as its wall. The stored name must be a
                // prefab path under Resources, because Load passes it to Resources.Load.
                wallsOnGrid[i] = gridPieces[i].transform.GetChild(0).name;

                // Instantiate gives copies the suffix "(Clone)", which is seven characters;
                // "Wall(Clone)" becomes "Wall". The last seven characters are cut whenever the
                // name contains the suffix.
                if (wallsOnGrid[i].Contains("(Clone)"))
                {
                    wallsOnGrid[i] = wallsOnGrid[i].Substring(0, wallsOnGrid[i].Length - 7);
                }

                wallRotations[i] = gridPieces[i].transform.GetChild(0).eulerAngles.y;

                // Walls whose name contains "Van" get no slot data, and Load skips their slots by
                // the same test.
                if(!wallsOnGrid[i].Contains("Van"))
                {
                    WallData wallData = new WallData();
                    // Both arrays are sized to the wall's slot counts, so entry t stands for slot
                    // t; slots that are not taken keep a null entry.
                    wallData.troopsInSlots = new string[gridPieces[i].GetComponentInChildren<Structure>().troopPositions.Length];
                    wallData.turretsInSlots = new string[gridPieces[i].GetComponentInChildren<Structure>().turretPositions.Length];

                    for (int t = 0; t < gridPieces[i].GetComponentInChildren<Structure>().troopPositions.Length; t++)
                    {
                        if(gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].taken)
                        {
                            wallData.troopsInSlots[t] = gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].transform.GetChild(0).name;

                            if (wallData.troopsInSlots[t].Contains("(Clone)"))
                            {
                                wallData.troopsInSlots[t] = wallData.troopsInSlots[t].Substring(0, wallData.troopsInSlots[t].Length - 7);
                            }
                        }
                    }

                    for (int t = 0; t < gridPieces[i].GetComponentInChildren<Structure>().turretPositions.Length; t++)
                    {
                        if (gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].taken)
                        {
                            wallData.turretsInSlots[t] = gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].transform.GetChild(0).name;

                            if (wallData.turretsInSlots[t].Contains("(Clone)"))
                            {
                                wallData.turretsInSlots[t] = wallData.turretsInSlots[t].Substring(0, wallData.turretsInSlots[t].Length - 7);
                            }

                        }
                    }

                    wallInfo[i] = wallData;

                }
            }
            else
            {
                wallsOnGrid[i] = string.Empty;
            }
        }

        // Owned amounts are stored in shop list order, and Load puts them back by the same index.
        int[] troops = new int[forts.shopSoldierList.Length];
        for (int i = 0; i < forts.shopSoldierList.Length; i++)
        {
            troops[i] = forts.shopSoldierList[i].amountOwned;
        }

        int[] turrets = new int[forts.shopTurretList.Length];
        for (int i = 0; i < forts.shopTurretList.Length; i++)
        {
            turrets[i] = forts.shopTurretList[i].amountOwned;
        }

        int[] walls = new int[forts.shopStructureList.Length];
        for (int i = 0; i < forts.shopStructureList.Length; i++)
        {
            walls[i] = forts.shopStructureList[i].amountOwned;
        }

        int[] consumables = new int[forts.shopConsumableList.Length];
        for (int i = 0; i < forts.shopConsumableList.Length; i++)
        {
            consumables[i] = forts.shopConsumableList[i].amountOwned;
        }

        int[] weapons = new int[forts.shopWeaponList.Length];
        for (int i = 0; i < forts.shopWeaponList.Length; i++)
        {
            weapons[i] = forts.shopWeaponList[i].amountOwned;
        }

        // FileMode.Create makes a new file or overwrites an old one, so each save replaces the
        // previous one whole.
        FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Create);

        PlayerData data = new PlayerData();

        data.wallsOnGrid = wallsOnGrid;
        data.wallRotations = wallRotations;
        data.wD = wallInfo;
        data.troopAmounts = troops;
        data.turretAmounts = turrets;
        data.wallAmounts = walls;
        data.consumableAmounts = consumables;
        data.weaponAmounts = weapons;

        data.enemiesInWave = spawner.enemiesInWave;
        data.currentWave = spawner.currentWave;
        data.moneyPerWave = spawner.moneyPerWave;
        data.healthMultiplier = spawner.healthMultiplier;

        data.moneyOwned = ShopPhase.dosh;

        // Closing the writer also closes the FileStream under it.
        StreamWriter writer = new StreamWriter(file);
        writer.Write(JsonUtility.ToJson(data));
        writer.Close();
    }

    /// <summary>
    /// Does nothing if the file is missing. Otherwise it clears the board, restores money, wave
    /// settings and owned amounts, then places each saved wall, troop and turret again.
    /// </summary>
    public void Load(string fileName)
    {
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            // The old board is cleared and every piece marked free first, because the rebuild
            // below only places a wall on a piece that is not taken. Destroy only acts at the end
            // of the frame, so the old wall is also taken off its piece now, or the rebuild would
            // put the troops and turrets on it.
            foreach (GridPiece gridPiece in gridPieces)
            {
                if(gridPiece.transform.childCount > 0)
                {
                    Destroy(gridPiece.transform.GetChild(0).gameObject);
                    gridPiece.transform.GetChild(0).parent = null;
                }
                gridPiece.taken = false;
                gridPiece.SetMaterial();
            }

            FileStream file = File.Open(Application.persistentDataPath + fileName, FileMode.Open);
            StreamReader reader = new StreamReader(file);

            PlayerData data = JsonUtility.FromJson<PlayerData>(reader.ReadToEnd());
            // The whole file is read into one string and parsed before the stream is closed.
            file.Close();

            ShopPhase.dosh = data.moneyOwned;

            // These arrays are replaced by the ones from the file, so later saves write into
            // arrays of the saved length.
            wallsOnGrid = data.wallsOnGrid;
            wallRotations = data.wallRotations;
            wallInfo = data.wD;
            spawner.enemiesInWave = data.enemiesInWave;
            spawner.currentWave = data.currentWave;
            spawner.moneyPerWave = data.moneyPerWave;
            spawner.healthMultiplier = data.healthMultiplier;

            // Each loop runs over the current shop list and indexes the saved array, so the saved
            // arrays need at least as many entries, in the same order.
            for (int i = 0; i < forts.shopSoldierList.Length; i++)
            {
                forts.shopSoldierList[i].amountOwned = data.troopAmounts[i];
            }

            for (int i = 0; i < forts.shopTurretList.Length; i++)
            {
                forts.shopTurretList[i].amountOwned = data.turretAmounts[i];
            }

            for (int i = 0; i < forts.shopStructureList.Length; i++)
            {
                forts.shopStructureList[i].amountOwned = data.wallAmounts[i];
            }

            for (int i = 0; i < forts.shopConsumableList.Length; i++)
            {
                forts.shopConsumableList[i].amountOwned = data.consumableAmounts[i];
            }

            for (int i = 0; i < forts.shopWeaponList.Length; i++)
            {
                forts.shopWeaponList[i].amountOwned = data.weaponAmounts[i];
            }

            for (int i = 0; i < gridPieces.Length; i++)
            {
                // A wall is placed only where the saved name loads a prefab and the piece is still
                // free.
                if (Resources.Load(wallsOnGrid[i]) != null && !gridPieces[i].taken)
                {
                    GameObject go = Instantiate(Resources.Load(wallsOnGrid[i]) as GameObject, gridPieces[i].transform.position, Quaternion.identity);
                    // Making the wall a child of the piece is what lets Save find it again as
                    // child 0.
                    go.transform.parent = gridPieces[i].transform;
                    go.transform.eulerAngles = new Vector3(go.transform.rotation.x, wallRotations[i], go.transform.rotation.z);
                    gridPieces[i].taken = true;
                    gridPieces[i].SetMaterial();

                    if (!go.name.Contains("Van"))
                    {
                        // Saved entry t goes into slot t of the new wall's Structure, so the
                        // prefab's slots must be laid out as they were when saving. Entries that
                        // load no prefab leave their slot free.
                        for (int t = 0; t < wallInfo[i].troopsInSlots.Length; t++)
                        {
                            if (Resources.Load(wallInfo[i].troopsInSlots[t]) != null)
                            {
                                GameObject goT = Instantiate(Resources.Load(wallInfo[i].troopsInSlots[t]) as GameObject, gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].transform.position, gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].transform.rotation);
                                goT.transform.parent = gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].transform;
                                gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].taken = true;
                                gridPieces[i].GetComponentInChildren<Structure>().troopPositions[t].SetMaterial();
                            }
                        }
                        // Turret slots are restored the same way as troop slots.
                        for (int t = 0; t < wallInfo[i].turretsInSlots.Length; t++)
                        {
                            if (Resources.Load(wallInfo[i].turretsInSlots[t]) != null)
                            {
                                GameObject goT = Instantiate(Resources.Load(wallInfo[i].turretsInSlots[t]) as GameObject, gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].transform.position, gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].transform.rotation);
                                goT.transform.parent = gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].transform;
                                gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].taken = true;
                                gridPieces[i].GetComponentInChildren<Structure>().turretPositions[t].SetMaterial();
                            }
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// Shape of the JSON in a save file. JsonUtility writes and reads its public fields, and wD holds
/// the slot contents of each grid piece's wall.
/// </summary>
[System.Serializable]
class PlayerData
{
    public string[] wallsOnGrid;
    public float[] wallRotations;
    public int[] troopAmounts;
    public int[] turretAmounts;
    public int[] wallAmounts;
    public int[] consumableAmounts;
    public int[] weaponAmounts;
    public int enemiesInWave;
    public int currentWave;
    public int moneyPerWave;
    public int moneyOwned;
    public float healthMultiplier;
    public WallData[] wD;
}

/// <summary>
/// Names of the troop and turret prefabs in each slot of one wall, by slot index.
/// </summary>
[System.Serializable]
public class WallData
{
    public string[] troopsInSlots;
    public string[] turretsInSlots;
}

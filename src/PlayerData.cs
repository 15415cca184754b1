/*
 * Keeps the player's progress, money, fuel, durability, vehicles, trailers, fields and parked car
 * positions in one object that survives scene loads, mostly as static members that any script can
 * read. Awake makes the first instance the persistent one and calls LoadData. LoadData takes gold
 * from PlayerPrefs and everything else from a BinaryFormatter file under
 * Application.persistentDataPath. SaveData, which also runs on quit, writes them back the same
 * way. Fuel, Durability and Gold are properties whose setters send change notifications, while the
 * loaders sometimes write the backing fields directly. Car poses are read from or applied to scene
 * objects only in the free-ride game scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Runtime;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;

/// <summary>
/// Stored by BinaryFormatter inside the saved game data, which needs this attribute on every type
/// it writes. Capacity is the current load and MaxCapacity the refill target; a maximum of 0 means
/// the implement holds nothing.
/// </summary>
[Serializable]
public class PlayerTrailer
{
    public TraktorInstrumentType type;
    public int price;
    public bool bought;
    public bool current;
    /// <summary>
    /// Kept private behind the properties below; Shop refills a trailer by copying MaxCapacity into
    /// Capacity.
    /// </summary>
    private int _capacity;
    private int _maxCapacity;

    public PlayerTrailer(TraktorInstrumentType type, int price, bool bought, int capacity = 0, int maxcapacity = 0)
    {
        this.type = type;
        this.price = price;
        this.bought = bought;
        this._capacity = capacity;
        this._maxCapacity = maxcapacity;
        current = false;
    }
    public int Capacity
    {
        get
        {
            return _capacity;
        }

        set
        {
            _capacity = value;
        }
    }

    public int MaxCapacity
    {
        get
        {
            return _maxCapacity;
        }

        set
        {
            _maxCapacity = value;
        }
    }
}

/// <summary>
/// Saved along with the trailers. The constructor copies the starting tank and durability into the
/// readonly maxima, so a car built with 100 fuel always reports a maximum of 100. MaxCapacity is
/// not set by the constructor and starts at 0.
/// </summary>
[Serializable]
public class PlayerCar
{
    public CarType type;
    public int price;
    public bool bought;
    public bool current;
    public float tankVolume;
    public float durability;
    public readonly float maxTankVolume;
    public readonly float maxDurability;

    public PlayerCar(CarType type, int price, bool bought, float tankVolume, float durability, int capacity)
    {
        this.type = type;
        this.price = price;
        this.bought = bought;
        this.tankVolume = tankVolume;
        this.durability = durability;
        maxTankVolume = tankVolume;
        maxDurability = durability;
        Capacity = capacity;
        current = false;
    }

    /// <summary>
    /// The grain the car carries.
    /// </summary>
    public int Capacity { get; set; }

    public int MaxCapacity { get; set; }
}

public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves rather than replace it.
    /// </summary>
    public static PlayerData instance;
    public static int playerLevel;
    public static int missionLevel;
    public static int highestLevel;
    public static int steeringType;

    /// <summary>
    /// Each tutorial flag is 0 until its TutorialCompleted method sets it to 1. The flags
    /// round-trip through the binary file, the timber one under the name tutorialCompletedLogging.
    /// </summary>
    public static int tutorialCompleted;
    public static int tutorialCompletedTimber;
    public static int tutorialCompletedTow;

    public static int menuSteeringChoose;

    public static event Action FuelChanged;
    public static event Action DurabilityChanged;

    /// <summary>
    /// Plain static delegates rather than events, raised by the Gold setter and the tutorial
    /// methods; listeners attach with += and detach with -=.
    /// </summary>
    public static Action GoldChanged;
    public static Action TutorialComplitedEvent;

    /// <summary>
    /// Appended to Application.persistentDataPath on every file access.
    /// </summary>
    string savePath = "/playerDatav0_2.dat";

    public PlayerCar[] playerCars;
    public PlayerTrailer[] playerTrailers;

    public List<FieldInformation> fieldInfos;

    /// <summary>
    /// Parallel to playerCars: entry i holds the last saved pose of the car at index i of
    /// GameManager.instance.cars.
    /// </summary>
    public Vector3Serializer[] carPositions;
    public QuaternionSerializer[] carRotations;

    public static int currentCar;
    public bool goToUpgradeMenuFlag;

    #region Fuel
    public static float MaxFuel;
    private static float fuel;

    /// <summary>
    /// The setter notifies FuelChanged on every assignment, even when the value does not change.
    /// </summary>
    public static float Fuel
    {
        get
        {
            return fuel;
        }
        set
        {
            fuel = value;

            if (FuelChanged != null)
                FuelChanged();
        }
    }
    #endregion

    #region Durability
    public static float MaxDurability;
    private static float durability;

    public static float Durability
    {
        get
        {
            return durability;
        }
        set
        {
            durability = value;

            if (DurabilityChanged != null)
                DurabilityChanged();
        }
    }

    #endregion

    private static int gold;

    public static GameRegime GameRegime { get; set; }

    /// <summary>
    /// Every write, including += and -=, raises GoldChanged and logs the new total. LoadData and
    /// LoadDefault assign the backing field directly, so loading notifies no one.
    /// </summary>
    public static int Gold
    {
        get
        {
            return gold;
        }
        set
        {
            gold = value;
            if (GoldChanged != null)
                GoldChanged();

            Debug.Log("GOLD: " + value);
        }
    }

    private static int showRateUsCounter;
    /// <summary>
    /// Shows the rate-us prompt only when the counter lands exactly on 1, 3 or 5. Adding 2 to a
    /// counter at 0 gives 2 and shows nothing, and values past 5 never show it again.
    /// </summary>
    public static int ShowRateUsConuter
    {
        get
        {
            return showRateUsCounter;
        }
        set
        {
            showRateUsCounter = value;
            if (showRateUsCounter == 1 || showRateUsCounter == 3 || showRateUsCounter == 5)
                AppAdvisory.VSRATE.RateUsManager.ShowRateUsMessage();
        }
    }

    /// <summary>
    /// Counts only in the Free regime; in Story it does nothing.
    /// </summary>
    public void IncrementRateUsCounterInFreeRideMode(int count = 1)
    {
        if (PlayerData.GameRegime == global::GameRegime.Free) ShowRateUsConuter += count;
    }

    /// <summary>
    /// Upgrade price by level, from 1 to 11; for example, level 8 costs 5000. The brake and
    /// steering tables below hold the same numbers.
    /// </summary>
    public static Dictionary<int, int> EngineUpgrade = new Dictionary<int, int>
    {
        { 1, 1000},
        { 2, 1500},
        { 3, 2000},
        { 4, 2500},
        { 5, 3000},
        { 6, 3500},
        { 7, 4000},
        { 8, 5000},
        { 9, 6000},
        { 10, 7000},
        { 11, 10000},
    };
    public static Dictionary<int, int> BreaksUpgrade = new Dictionary<int, int>
    {
        { 1, 1000},
        { 2, 1500},
        { 3, 2000},
        { 4, 2500},
        { 5, 3000},
        { 6, 3500},
        { 7, 4000},
        { 8, 5000},
        { 9, 6000},
        { 10, 7000},
        { 11, 10000},
    };
    public static Dictionary<int, int> SteerUpgrade = new Dictionary<int, int>
    {
        { 1, 1000},
        { 2, 1500},
        { 3, 2000},
        { 4, 2500},
        { 5, 3000},
        { 6, 3500},
        { 7, 4000},
        { 8, 5000},
        { 9, 6000},
        { 10, 7000},
        { 11, 10000},
    };

    /// <summary>
    /// The first instance is kept across scene loads and loads the data once. Any later copy, such
    /// as one in a reloaded scene, is destroyed, so its fields never replace the loaded state.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
            goToUpgradeMenuFlag = false;
            LoadData();
            goToUpgradeMenuFlag = false;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A missing GoldCurrent key marks a first run or a ClearData. In that case defaults are set
    /// and the binary file, if present, overrides them, but gold keeps its default because
    /// LoadBinaryFile never touches gold. Otherwise gold depends on regime and scene: Free in the
    /// game scene, or any regime in the menu, reads the saved value; Story in the game scene starts
    /// from a fixed 2000; any other combination keeps whatever gold already holds.
    /// </summary>
    public void LoadData()
    {
        Debug.Log("Load data");
        
        if(!PlayerPrefs.HasKey("GoldCurrent"))
        {
            LoadDefault();
            // Story and campaign progress is kept in the binary file alone.
            if (File.Exists(Application.persistentDataPath + savePath))
            {
                LoadBinaryFile();
            }
            return;
        }
        if ((GameRegime == global::GameRegime.Free && SceneManager.GetActiveScene().name == "game") || SceneManager.GetActiveScene().name == "menu")
        {
            gold = PlayerPrefs.GetInt("GoldCurrent");
        }
        else if (GameRegime == global::GameRegime.Story)
        {
            if (SceneManager.GetActiveScene().name == "game")
            {
                gold = 2000;
            }
        }

        Debug.Log("gold: " + gold);
        LoadBinaryFile();
    }

    /// <summary>
    /// Starting gold is 400, or 50400 in a development build; Initialize then builds the starter
    /// car and trailers.
    /// </summary>
    void LoadDefault()
    {
        gold = 400;

        if (Debug.isDebugBuild)
        {
            gold += 50000;
        }

        playerLevel = 1;

        highestLevel = 1;

        tutorialCompleted = 0;

        menuSteeringChoose = 1;

        Initialize();
    }

    /// <summary>
    /// Fires TutorialComplitedEvent only on the first change from 0 to 1, so repeated calls are
    /// silent. The timber and tow variants below follow the same rule and share the same event.
    /// </summary>
    public void TutorialCompleted()
    {
        if (tutorialCompleted == 0)
        {
            tutorialCompleted = 1;
            if(TutorialComplitedEvent != null)
            {
                TutorialComplitedEvent();
            }
        }
    }

    public void TutorialCompletedTimber()
    {
        if (tutorialCompletedTimber == 0)
        {
            tutorialCompletedTimber = 1;
            if (TutorialComplitedEvent != null)
            {
                TutorialComplitedEvent();
            }
        }
    }
    public void TutorialCompletedTow()
    {
        if (tutorialCompletedTow == 0)
        {
            tutorialCompletedTow = 1;
            if (TutorialComplitedEvent != null)
            {
                TutorialComplitedEvent();
            }
        }
    }

    /// <summary>
    /// Main save method
    /// </summary>
    public void SaveData()
    {
        // Gold goes to PlayerPrefs only in the Free regime, so the fixed Story gold never
        // overwrites the free-ride balance. The binary file is written in every regime.
        if (GameRegime == global::GameRegime.Free)
        {            
            PlayerPrefs.SetInt("GoldCurrent", gold);
            PlayerPrefs.Save();
        } 

        SaveToBinaryFile();      
    }  

    void OnApplicationQuit()
    {
        SaveData();
    }

    public void SetSteeringType(int type)
    {
        steeringType = type;
    }

    /// <summary>
    /// Clear all player data
    /// </summary>
    [ContextMenu(@"Clear")]
    public void ClearData()
    {
        // Deleting all PlayerPrefs removes GoldCurrent, so the next LoadData takes the first-run
        // path. Initialize resets cars, trailers and fields in memory. The binary file stays as it
        // is until the next save overwrites it.
        PlayerPrefs.DeleteAll();
        Initialize();
    }
    //*****************   BINARY    SAVE    *****************
    void SaveToBinaryFile()
    {       
        // File.Create replaces any existing file, so each save is a full snapshot. The GameData
        // object refers to the same playerCars and playerTrailers arrays, so the car edits made
        // below, before Serialize, still reach the file.
        using(FileStream fs = File.Create(Application.persistentDataPath + savePath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            Debug.Log("<b>File saved at: </b>" + Application.persistentDataPath + savePath);

            GameData dataToSave = new GameData
            {

                playerLevel = playerLevel,
                missionLevel = missionLevel,
                highestLevel = highestLevel,
                steeringType = steeringType,
                tutorialCompleted = tutorialCompleted,
                tutorialCompletedLogging = tutorialCompletedTimber,
                tutorialCompletedTow = tutorialCompletedTow,

                menuSteeringChoose = menuSteeringChoose,

                cars = playerCars,
                trailers = playerTrailers,
                currentCar = 0,               
            };

            // In free ride with a live fields controller, SaveFields is called before fieldInfos
            // is taken. Elsewhere the stored fieldInfos is saved as it is, and the field stays
            // unset when it is null.
            if (GameManager.instance != null && GameManager.instance.fieldsController != null && GameRegime == global::GameRegime.Free)
            {
                GameManager.instance.fieldsController.SaveFields();
                dataToSave.fields = instance.fieldInfos;
            }
            else if (instance != null && instance.fieldInfos != null)
            {
                dataToSave.fields = instance.fieldInfos;
            }

            // Copies the live static fuel and durability into the current car so the saved car
            // carries them; LoadBinaryFile copies them back the other way.
            PlayerCar car = GetCurrentCar();
            if (car != null)
            {
                GetCurrentCar().tankVolume = Fuel;
                GetCurrentCar().durability = Durability;
            }

            // In the free-ride game scene, the pose arrays are rebuilt and filled from the scene
            // cars, which needs GameManager.instance.cars to have at least as many entries as
            // playerCars. In the menu or in Story, the poses loaded earlier are copied through
            // unchanged. With no stored poses, none are saved.
            if(SceneManager.GetActiveScene().name == "game" && GameRegime == GameRegime.Free)
            {
                carPositions = new Vector3Serializer[playerCars.Length];
                carRotations = new QuaternionSerializer[playerCars.Length];
            }

            if (carPositions != null && carPositions.Length > 0)
            {
                dataToSave.carPositions = new Vector3Serializer[playerCars.Length];
                dataToSave.carRotations = new QuaternionSerializer[playerCars.Length];

                for (int i = 0; i < playerCars.Length; i++)
                {
                    if (SceneManager.GetActiveScene().name == "game" && GameRegime == GameRegime.Free)
                    {
                        dataToSave.carPositions[i] = new Vector3Serializer(GameManager.instance.cars[i].view.transform.position);
                        dataToSave.carRotations[i] = new QuaternionSerializer(GameManager.instance.cars[i].view.transform.rotation);
                        
                        carPositions[i] = new Vector3Serializer(GameManager.instance.cars[i].view.transform.position);
                        carRotations[i] = new QuaternionSerializer(GameManager.instance.cars[i].view.transform.rotation);
                    }
                    else if (SceneManager.GetActiveScene().name == "menu" || GameRegime == GameRegime.Story)
                    {
                        dataToSave.carPositions[i] = carPositions[i];
                        dataToSave.carRotations[i] = carRotations[i];
                    }
                }
            }


            bf.Serialize(fs, dataToSave);
        }
    }

    /// <summary>
    /// Restores every saved member. When no file exists, it builds the default car and trailers and
    /// writes them out, so the next load finds a file.
    /// </summary>
    void LoadBinaryFile()
    {
        if (File.Exists(Application.persistentDataPath + savePath))
        {
            using (FileStream fs = File.Open(Application.persistentDataPath + savePath, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();

                GameData dataToLoad = (GameData)bf.Deserialize(fs);

                playerLevel = dataToLoad.playerLevel;
                missionLevel = dataToLoad.missionLevel;
                highestLevel = dataToLoad.highestLevel;
                steeringType = dataToLoad.steeringType;
                tutorialCompleted = dataToLoad.tutorialCompleted;
                tutorialCompletedTimber = dataToLoad.tutorialCompletedLogging;
                tutorialCompletedTow = dataToLoad.tutorialCompletedTow;

                menuSteeringChoose = dataToLoad.menuSteeringChoose;
                playerCars = dataToLoad.cars;
                
                currentCar = dataToLoad.currentCar;
                
                playerTrailers = dataToLoad.trailers;
                fieldInfos = dataToLoad.fields;
                carPositions = dataToLoad.carPositions;
                carRotations = dataToLoad.carRotations;

                // Setting through the properties raises FuelChanged and DurabilityChanged; the
                // maxima come from the readonly values fixed when the car was created.
                var playerCar = GetCurrentCar();
                if (playerCar != null)
                {
                    Fuel = GetCurrentCar().tankVolume;
                    Durability = GetCurrentCar().durability;
                    MaxFuel = playerCar.maxTankVolume;
                    MaxDurability = playerCar.maxDurability;
                }

                // Places the scene cars at their saved poses, index by index, only in the
                // free-ride game scene. GameManager.instance.cars and both saved arrays must be at
                // least as long as playerCars.
                if (SceneManager.GetActiveScene().name == "game" && GameRegime == GameRegime.Free && GameManager.instance != null && dataToLoad.carPositions != null)
                {
                    for (int i = 0; i < playerCars.Length; i++)
                    {
                        GameManager.instance.cars[i].view.transform.position = dataToLoad.carPositions[i].V3;
                        GameManager.instance.cars[i].view.transform.rotation = dataToLoad.carRotations[i].Q;
                    }
                }

            }
        }
        else
        {
            Initialize();
            SaveToBinaryFile();
        }
    }

    /// <summary>
    /// Starts with one free Traktor holding 100 fuel and 100 durability, which also become the
    /// static values and their maxima. Of the ten trailers, six are owned at no cost and four are
    /// for sale at 5000, 10000, 3000 and 3000. Seeder and Fertilizer start full at 3000, while the
    /// containers start empty with room for 3000.
    /// </summary>
    private void Initialize()
    {
        playerCars = new PlayerCar[1];
        playerCars[0] = new PlayerCar(CarType.Traktor, 0, true, 100f, 100f, 0);

        Fuel = playerCars[0].tankVolume;
        MaxFuel = Fuel;

        Durability = playerCars[0].durability;
        MaxDurability = Durability;

        playerTrailers = new PlayerTrailer[] {
            new PlayerTrailer(TraktorInstrumentType.Plow,                               0, true, 0,0 ),
            new PlayerTrailer(TraktorInstrumentType.Seeder,                             0, true, 3000,3000 ),
            new PlayerTrailer(TraktorInstrumentType.Sprinkler,                          0, true, 0,0 ),
            new PlayerTrailer(TraktorInstrumentType.Fertilizer,                         0, true, 3000,3000 ),
            new PlayerTrailer(TraktorInstrumentType.Bandit750_Container,                0, true, 0,3000 ),
            new PlayerTrailer(TraktorInstrumentType.E8041_Container,                    5000, false, 0,3000 ),
            new PlayerTrailer(TraktorInstrumentType.Euroboss_Container,                 10000, false, 0,3000 ),
            new PlayerTrailer(TraktorInstrumentType.Rapid_Sprinkler,                    3000, false,0,0),
            new PlayerTrailer(TraktorInstrumentType.ZGB_Seeder,                         3000, false,0,0),
            new PlayerTrailer(TraktorInstrumentType.srezalkaBotvi,                      0, true,0,0),
        };

        fieldInfos = null;
        fieldInfos = new List<FieldInformation>();
    }

    /// <summary>
    /// Returns the first car of that type, or null when there is none.
    /// </summary>
    public PlayerCar GetCarOfType(CarType type)
    {
        return playerCars.FirstOrDefault(car => car.type == type);
    }

    /// <summary>
    /// Returns the first car whose current flag is set, or null. Cars built by Initialize have the
    /// flag cleared, which is why the callers here check for null.
    /// </summary>
    public PlayerCar GetCurrentCar()
    {
        return playerCars.FirstOrDefault(car => car.current == true);
    }
    //For tests
    [ContextMenu(@"Make fuel tank empty")]
    public void MakeTankEmpty()
    {
        // Editor context-menu helper; assigning through Fuel also notifies FuelChanged.
        Fuel = 0f;
    }
}

/*
 * Runs career missions: Init picks the task for PlayerData.missionLevel from tasks, places a
 * trigger sphere and a guiding arrow at its target, and puts the world in the state the required
 * action needs. It then subscribes a handler to ItemIncremented that raises MissionCompleted once
 * the task's counter reaches quantityActionRequired. IncrementItem adds to counters through
 * properties that raise ItemIncremented on every write, so the handler re-checks after each
 * change. The trigger callbacks keep correct_zone and the arrow in step with whether the player is
 * inside the zone. CompleteMission unlocks the next level, plays the win sound and shows the win
 * screen with the task's reward.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(SphereCollider))]
public class TaskController : MonoBehaviour
{
    public WinScreen win_screen;
    public GameObject lose_screen;
    public TextManager textManager;
    public TextManager textManagerCareerRegime;
    public GameObject gameGUI;
    public Transform arrow;
    public GameObject[] logginTruckLogsContainers;
    /// <summary>
    /// True while the player is inside the task's trigger sphere; SetMission also sets it true for
    /// tasks with radius 0, whose trigger is disabled.
    /// </summary>
    public bool correct_zone;
    public Task[] tasks;
    public Task currentTask;
    /// <summary>
    /// Raised by Init's handlers when the task's counter reaches its target, and by
    /// CompleteMission; Timer subscribes to it.
    /// </summary>
    public Action MissionCompleted;
    /// <summary>
    /// Raised by each counter property setter with that property's ItemType, whatever value is
    /// written, including a reset to zero.
    /// </summary>
    public Action<ItemType> ItemIncremented;
    int ID;
    /// <summary>
    /// Backing counters; write them through the properties so ItemIncremented fires, while Init's
    /// handlers read these fields directly.
    /// </summary>
    int _harvested, _dig, _plowed, _seedsBought, _sowed, _watered,_fertilizerBought, _fertilized, _loadedInContainer, _sold, _refueled, _repaired,_deliveredToHomeStore, _fieldBought, _workerHired;

    #region Item events
    /// <summary>
    /// Each property below stores the value, then raises ItemIncremented with its ItemType; some
    /// names differ, e.g. Harvested raises Harvest, Sowed raises Sow and Refueled raises Refuel.
    /// </summary>
    public int Harvested
    {
        get { return _harvested; }
        set 
        { 
            _harvested = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Harvest); 
        }
    }

    public int Dig
    {
        get { return _dig; }
        set
        {
            _dig = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Dig);
        }
    }

    public int Plowed
    {
        get { return _plowed; }
        set
        {
            _plowed = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Plowed);
        }
    }

    public int SeedsBought
    {
        get { return _seedsBought; }
        set
        {
            _seedsBought = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.SeedsBought);
        }
    }

    public int Sowed
    {
        get { return _sowed; }
        set
        {
            _sowed = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Sow);
        }
    }

    public int Watered
    {
        get { return _watered; }
        set
        {
            _watered = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Watered);
        }
    }

    public int FertilizerBought
    {
        get { return _fertilizerBought; }
        set
        {
            _fertilizerBought = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.FertilizerBought);
        }
    }

    public int Fertilized
    {
        get { return _fertilized; }
        set
        {
            _fertilized = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Fertilized);
        }
    }

    public int LoadedInContainer
    {
        get { return _loadedInContainer; }
        set
        {
            _loadedInContainer = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.LoadedInContainer);
        }
    }

    public int Sold
    {
        get { return _sold; }
        set
        {
            _sold = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Sold);
        }
    }

    public int Refueled
    {
        get { return _refueled; }
        set
        {
            _refueled = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Refuel);
        }
    }

    public int Repaired
    {
        get { return _repaired; }
        set
        {
            _repaired = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.Repaired);
        }
    }

    public int DeliveredToHomeStore
    {
        get { return _deliveredToHomeStore; }
        set
        {
            _deliveredToHomeStore = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.DeliveredToHomeStore);
        }
    }

    public int FieldBought
    {
        get { return _fieldBought; }
        set
        {
            _fieldBought = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.FieldBought);
        }
    }

    public int WorkerHired
    {
        get { return _workerHired; }
        set
        {
            _workerHired = value;
            if (ItemIncremented != null)
                ItemIncremented(ItemType.WorkerHired);
        }
    }
    #endregion

    /// <summary>
    /// Scratch vector shared by both arrow coroutines; each refills it from arrow.eulerAngles
    /// before changing x.
    /// </summary>
    Vector3 tmpVect3 = new Vector3();
    /// <summary>
    /// Handle of the free-ride arrow coroutine, kept so StopUseArrow can stop it.
    /// </summary>
    Coroutine arrowRoutine;

    /// <summary>
    /// Adds 2000 to the player's gold.
    /// </summary>
    void GetSomeMoreGold()
    {
        PlayerData.Gold += 2000;   
    }

    /// <summary>
    /// Needs tasks filled, since SetMission indexes it with PlayerData.missionLevel; in free mode
    /// nothing is set up, no gold is added and no handler is subscribed.
    /// </summary>
    public void Init()
    {
        if (PlayerData.GameRegime == GameRegime.Free)
            return;

        // Runs one second after Init.
        Invoke("GetSomeMoreGold", 1f);
        SetMission(PlayerData.missionLevel);
        // The arrow coroutine starts only when the task has a target Transform and a non-zero
        // radius; with radius 0 SetMission has already hidden the arrow.
        if (currentTask.position != null && currentTask.radius != 0)
            StartCoroutine(CrUpdateArrow());

        #region ItemIncremented
        // At most one branch runs, chosen by actionRequired; for ItemType.No or a type not listed
        // none runs and no handler is added. Each handler ignores the type passed in and compares
        // only its own counter with quantityActionRequired using >=, so it fires when the count
        // reaches the target and again on each later increment while it stays there. Example:
        // required 5, _harvested goes from 4 to 5, MissionCompleted fires.
        if (currentTask.actionRequired == ItemType.Harvest)
        {
            ItemIncremented += delegate(ItemType obj)
                {
                    if (_harvested >= currentTask.quantityActionRequired)
                        if (MissionCompleted != null)
                            MissionCompleted();
                };
        }
        else if (currentTask.actionRequired == ItemType.Plowed)
        {
            // Resets every cell of the field named "Field" to Raw wheat and sets the required
            // instrument to Plow, one frame later.
            StartCoroutine(ChangeFieldStateTo(FieldState.Raw,TraktorInstrumentType.Plow));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_plowed >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.SeedsBought)
        {
            // Empties the seeder trailers (capacity 0) one frame later.
            StartCoroutine(SetSeedsCount(0));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_seedsBought >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Sow)
        {
            StartCoroutine(ChangeFieldStateTo(FieldState.Fertilized, TraktorInstrumentType.Seeder));
            // Pairs the Fertilized field state with seeder trailers filled to 3000.
            StartCoroutine(SetSeedsCount(3000));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_sowed >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Watered)
        {
            StartCoroutine(ChangeFieldStateTo(FieldState.Seeded, TraktorInstrumentType.Sprinkler));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_watered >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.FertilizerBought)
        {            
            StartCoroutine(SetFertilizerCount(0));
            // Fertilizer trailers are emptied and the field is set to Plowed with
            // Bandit750_Container required.
            StartCoroutine(ChangeFieldStateTo(FieldState.Plowed, TraktorInstrumentType.Bandit750_Container));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_fertilizerBought >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Fertilized)
        {
            StartCoroutine(SetFertilizerCount(3000));
            StartCoroutine(ChangeFieldStateTo(FieldState.Plowed, TraktorInstrumentType.Fertilizer));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_fertilized >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Dig)
        {
            // The field is set to ReadyToBeHarvested with srezalkaBotvi required.
            StartCoroutine(ChangeFieldStateTo(FieldState.ReadyToBeHarvested, TraktorInstrumentType.srezalkaBotvi));

            ItemIncremented += delegate(ItemType obj)
            {
                if (_dig >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.LoadedInContainer)
        {
            // The field is set to ReadyToBeDig with Harvester required.
            StartCoroutine(ChangeFieldStateTo(FieldState.ReadyToBeDig, TraktorInstrumentType.Harvester));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_loadedInContainer >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Sold)
        {            
            // Every active CargoContainer gets capacity 2500 and the field is reset to Raw.
            StartCoroutine(MakeTrailerFullOfCargo());
            StartCoroutine(ChangeFieldStateTo(FieldState.Raw, TraktorInstrumentType.Bandit750_Container));
            ItemIncremented += delegate(ItemType obj)
            {
                if (_sold >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Refuel)
        {
            // Fuel is set to 20 one frame later.
            StartCoroutine(MakeTankEmpty());
            ItemIncremented += delegate(ItemType obj)
            {
                if (_refueled >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.Repaired)
        {
            // Durability is set to 20 one frame later.
            StartCoroutine(MakeCarBroken());
            ItemIncremented += delegate(ItemType obj)
            {
                if (_repaired >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.DeliveredToHomeStore)
        {           
            // No world setup for this action and the two below; only the counter handler is added.
            ItemIncremented += delegate(ItemType obj)
            {
                if (_deliveredToHomeStore >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.FieldBought)
        {
            ItemIncremented += delegate(ItemType obj)
            {
                if (_fieldBought >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        else if (currentTask.actionRequired == ItemType.WorkerHired)
        {
            ItemIncremented += delegate(ItemType obj)
            {
                if (_workerHired >= currentTask.quantityActionRequired)
                    if (MissionCompleted != null)
                        MissionCompleted();
            };
        }
        #endregion
    }

    private IEnumerator MakeCarBroken()
    {
        yield return null;
        PlayerData.Durability = 20f;
    }

    /// <summary>
    /// Like the other setup coroutines it waits one frame before writing; it needs
    /// GameManager.instance.fieldsController by then, sets every cell of "Field" to the given state
    /// with wheat, then sets the required instrument.
    /// </summary>
    private IEnumerator ChangeFieldStateTo(FieldState state, TraktorInstrumentType type)
    {
        yield return null;
        GameManager.instance.fieldsController.SetAllCellsTo("Field", state,Agriculture.Wheat);
        GameManager.instance.fieldsController.SetFieldRequirement(type);
    }

    private IEnumerator MakeTankEmpty()
    {
        yield return null;
        PlayerData.Fuel = 20f;
    }

    /// <summary>
    /// FindObjectsOfType returns only active objects, so containers that are inactive at that frame
    /// keep their capacity.
    /// </summary>
    private IEnumerator MakeTrailerFullOfCargo()
    {
        yield return null;
        CargoContainer[] containers = FindObjectsOfType<CargoContainer>();
        for (int i = 0; i < containers.Length; i++)
        {
            containers[i].ContainerCapacity = 2500;
        }
    }

    /// <summary>
    /// Sets every Fertilizer trailer to the given capacity: 0 empties them and 3000 fills them.
    /// </summary>
    private IEnumerator SetFertilizerCount(int capacity)
    {
        yield return null;
        // Trailers of any other type keep their capacity.
        foreach (var trailer in PlayerData.instance.playerTrailers)
        {
            if (trailer.type == TraktorInstrumentType.Fertilizer)
                trailer.Capacity = capacity;
        }
    }

    private IEnumerator SetSeedsCount(int capacity)
    {
        yield return null;
        foreach (var trailer in PlayerData.instance.playerTrailers)
        {
            // Both seeder types, Seeder and ZGB_Seeder, are set.
            if (trailer.type == TraktorInstrumentType.Seeder || trailer.type == TraktorInstrumentType.ZGB_Seeder)
                trailer.Capacity = capacity;
        }
    }

    /// <summary>
    /// Moves this object, which the career arrow points at and whose sphere collider forms the
    /// zone; the task and radius are left as they are.
    /// </summary>
    public void SetNewTarget(Transform target)
    {
        transform.position = target.position;
    }

    /// <summary>
    /// Each frame turns the arrow toward this object, then forces its x rotation to 60 degrees
    /// while keeping the yaw from LookAt; it loops as long as currentTask.radius is non-zero.
    /// </summary>
    IEnumerator CrUpdateArrow()
    {
        while (currentTask.radius != 0)
        {
            arrow.LookAt(transform);
            tmpVect3 = arrow.eulerAngles;
            tmpVect3.x = 60f;
            arrow.eulerAngles = tmpVect3;
            yield return null;
        }
    }

    /// <summary>
    /// Activates the task's active set before deactivating its inactive set, so an object listed in
    /// both ends up inactive; a null set is skipped.
    /// </summary>
    void SetObjects(Task task)
    {
        if (task.setObjectsActiveForTask != null)
        {
            foreach (var obj in task.setObjectsActiveForTask.objects)
            {
                obj.SetActive(true);
            }
        }
        if (task.setObjectsInactiveForTask != null)
        {
            foreach (var obj in task.setObjectsInactiveForTask.objects)
            {
                obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Calling this twice starts a second coroutine and keeps only the latest handle, so
    /// StopUseArrow stops only that one.
    /// </summary>
    public void UseArrow()
    {
        arrowRoutine = StartCoroutine(SetUpArrow());
    }
    /// <summary>
    /// Stopping the coroutine skips the SetActive(false) at the end of SetUpArrow, so the arrow
    /// keeps whatever state it had.
    /// </summary>
    public void StopUseArrow()
    {
        if (arrowRoutine != null)
        {
            StopCoroutine(arrowRoutine);
            arrowRoutine = null;
        }
    }

    /// <summary>
    /// Shows and aims the arrow every frame while the free-ride controller has a current task with
    /// non-zero radius; when that ends, the arrow is hidden.
    /// </summary>
    IEnumerator SetUpArrow()
    {
        while (GameManager.instance.freeRideTaskController.CurrentTask != null && GameManager.instance.freeRideTaskController.CurrentTask.radius != 0)
        {
            arrow.gameObject.SetActive(true);
            arrow.LookAt(GameManager.instance.freeRideTaskController.transform);
            tmpVect3 = arrow.eulerAngles;
            tmpVect3.x = 60f;
            arrow.eulerAngles = tmpVect3;
            yield return null;
        }
        arrow.gameObject.SetActive(false);
    }

    /// <summary>
    /// id indexes tasks directly; an id outside the array throws IndexOutOfRangeException.
    /// </summary>
    public void SetMission(int id)
    {
        currentTask = tasks[id];
        ID = id;

        // Radius 0 means the task has no zone: the trigger is turned off and the player counts as
        // already in place.
        if (currentTask.radius == 0)
        {
            GetComponent<SphereCollider>().enabled = false;
            correct_zone = true;
            if (arrow != null)
                arrow.gameObject.SetActive(false);
        }
        else
        {
            // Here arrow is used without a null check, so it must be assigned for tasks with a
            // radius.
            GetComponent<SphereCollider>().enabled = true;
            arrow.gameObject.SetActive(true);
            if (currentTask.position != null)
                transform.position = currentTask.position.position;
            GetComponent<SphereCollider>().radius = currentTask.radius;
            correct_zone = false;
        }
        // On the first career mission before the tutorial is done, the mission text waits until
        // the tutorial completes. The subscription replaces the one an earlier load of the mission
        // made.
        if (PlayerData.missionLevel == 1 && PlayerData.tutorialCompleted == 0
            && PlayerData.GameRegime == GameRegime.CareerRegime)
        {
            PlayerData.TutorialComplitedEvent = () =>
            {
                // The lambda reads currentTask when the tutorial finishes, not when it is set;
                // literal backslash-n pairs become line breaks, so "Plow\\nthe field" shows on two
                // lines.
                textManagerCareerRegime.ShowText(currentTask.description.Replace("\\n", "\n"));
            };
        }
        else if (PlayerData.GameRegime == GameRegime.Free)
        {
            // Free mode shows the text on textManager; career mode uses textManagerCareerRegime.
            textManager.ShowText(currentTask.description.Replace("\\n", "\n"));
        }
        else
        {
            textManagerCareerRegime.ShowText(currentTask.description.Replace("\\n", "\n"));
        }
        SetObjects(currentTask);
    }

    public void AddGold(int reward)
    {
        PlayerData.Gold += reward;
    }

    /// <summary>
    /// Only objects tagged Player count; entering sets correct_zone and hides the arrow, leaving
    /// reverses both, and with radius 0 the collider is disabled so neither fires.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {

        if (col.tag != "Player")
            return;

        correct_zone = true;
        arrow.gameObject.SetActive(false);

    }
    
    void OnTriggerExit(Collider col)
    {


        if (col.tag != "Player")
            return;

        correct_zone = false;
        arrow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Editor view of the zone: a half-transparent red sphere of the current task's radius at this
    /// object's position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawSphere(transform.position, currentTask.radius);
    }

    /// <summary>
    /// MissionCompleted is invoked directly, so it must have a subscriber. highestLevel grows only
    /// when the mission just played is the highest unlocked one and below 30, and then progress is
    /// saved; e.g. missionLevel 7 with highestLevel 7 gives 8, while missionLevel 5 with
    /// highestLevel 7 changes nothing.
    /// </summary>
    public void CompleteMission()
    {        
        MissionCompleted();
        if (PlayerData.missionLevel == PlayerData.highestLevel && PlayerData.missionLevel < 30)
        {
            PlayerData.highestLevel++;
            PlayerData.instance.SaveData();
        }
        AudioManager.instance.PlaySound("win");
        GameManager.instance.TurnOffCarsGUI();
        GameManager.instance.commonGUI.SetActive(false);
        win_screen.Show(currentTask.reward);
    }

    /// <summary>
    /// Zeroes only the Harvest, Sow, SeedsBought and Plowed counters; each setter still raises
    /// ItemIncremented, so the subscribed handler re-checks against the new value.
    /// </summary>
    public void ResetTaskCounters()
    {
        Harvested = 0;
        Sowed = 0;
        SeedsBought = 0;
        Plowed = 0;
    }

    /// <summary>
    /// Adds quantity (default 1) through the matching property, so ItemIncremented fires;
    /// ItemType.No and unmatched types change nothing. Example: _sold 2,
    /// IncrementItem(ItemType.Sold, 3) gives 5, and with a Sold task needing 5 the handler raises
    /// MissionCompleted. A negative quantity lowers the counter and still raises the event.
    /// </summary>
    public void IncrementItem(ItemType item,int quantity = 1)
    {
        switch (item)
        {
            case ItemType.No:
                break;
            case ItemType.Harvest:
                Harvested += quantity;
                break;
            case ItemType.Plowed:
                Plowed += quantity;
                break;
            case ItemType.SeedsBought:
                SeedsBought += quantity;
                break;
            case ItemType.Sow:
                Sowed += quantity;
                break;

            case ItemType.Watered:
                Watered += quantity;
                break;

            case ItemType.FertilizerBought:
                FertilizerBought += quantity;
                break;

            case ItemType.Fertilized:
                Fertilized += quantity;
                break;

            case ItemType.LoadedInContainer:
                LoadedInContainer += quantity;
                break;

            case ItemType.Sold:
                Sold += quantity;
                break;

            case ItemType.Refuel:
                Refueled += quantity;
                break;

            case ItemType.Repaired:
                Repaired += quantity;
                break;

            case ItemType.DeliveredToHomeStore:
                DeliveredToHomeStore += quantity;
                break;

            case ItemType.FieldBought:
                FieldBought += quantity;
                break;

            case ItemType.WorkerHired:
                WorkerHired += quantity;
                break;

            default:
                break;
        }
    }
}



/// <summary>
/// One mission entry, edited in the inspector as an element of TaskController.tasks.
/// </summary>
[System.Serializable]
public class Task
{
    /// <summary>
    /// Transform whose position SetMission copies to the controller as the zone centre; may be left
    /// empty.
    /// </summary>
    public Transform position;
    /// <summary>
    /// Zone radius; 0 turns off the trigger and the arrow for this task.
    /// </summary>
    public float radius;
    /// <summary>
    /// Passed to win_screen.Show by CompleteMission.
    /// </summary>
    public int reward;
    public string special_name;
    /// <summary>
    /// Literal backslash-n sequences in this text become line breaks when shown.
    /// </summary>
    [TextArea]
    public string description;
    public Transform startPosition;
    public CarType carType;
    /// <summary>
    /// Для всех типов кроме Sell или Fuel пишем число
    /// в случае Sell или Fuel пишем количество необходимых машин в сумме
    /// </summary>
    public ItemType actionRequired;
    /// <summary>
    /// Threshold compared with &gt;=, so 0 is met on the first increment of any counter.
    /// </summary>
    public int quantityActionRequired;
    public ObjectSet setObjectsActiveForTask;
    public ObjectSet setObjectsInactiveForTask;
    public ObjectSet setObjectsInactiveAfterTask;
    public ObjectSet setObjectsActiveAfterTask;
}

/// <summary>
/// Wraps an array of GameObjects so SetObjects can switch each one on or off.
/// </summary>
[System.Serializable]
public class ObjectSet
{
    public GameObject[] objects;
}

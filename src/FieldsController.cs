/*
 * Coordinates the tractor's instruments, the plugged trailer and the farm fields. Awake gathers
 * the fields, builds an instrument array parallel to instrumentTransforms, wires the plug button
 * and caches three percentage labels. UnplugOrPlugInstrument attaches the nearest instrument to
 * the player with its ConfigurableJoint, or detaches the current one. It binds or clears the
 * matching PlayerTrailer and raises TrailerPluged or TrailerUnpluged. Harvested, Seeded and
 * Fertilized change capacities, refresh the labels, raise FieldChangedByVehicle and show a popup
 * that cannot repeat for 10 seconds. SaveFields writes field and cell state into PlayerData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FieldsController : MonoBehaviour
{
    [Header("Instruments")]
    public Button plugUnplugInstrument;
    /// <summary>
    /// Index i here matches index i in _instruments, which FindClosestInstrument relies on when it
    /// turns a transform index into an instrument.
    /// </summary>
    public Transform[] instrumentTransforms;
    /// <summary>
    /// Holds the last selected instrument type. It is set even when no instrument matches, and it
    /// is the value reported through FieldChangedByVehicle.
    /// </summary>
    public TraktorInstrumentType type;
    public Text capacityText;
    [HideInInspector]
    public Terrain terrain;
    [HideInInspector]
    public TraktorInstrument currentInstrument;
    public Field[] farmFields;

    private bool _traktorNearTrailer;
    /// <summary>
    /// Each blocker is raised when its popup is shown and cleared by the popup's coroutine after 10
    /// seconds, so a message shows at most once in that window.
    /// </summary>
    private bool _messageFullHarvesterBlocker;
    private bool _messageEmptySeederBlocker;
    private bool _messageEmptyFertilizerBlocker;
    private TraktorInstrument[] _instruments;
    private Text harvesterCapacity;
    private Text fertilizerCapacity;
    private Text seededCapacity;
    private PlayerTrailer _currentTrailer;

    /// <summary>
    /// Every assignment, including repeated ones from the trigger zone, reruns
    /// CheckIfPlayerAndTrailerCollinear, so the plug button's visibility is re-evaluated at once.
    /// </summary>
    public bool TraktorNearTrailer
    {
        get
        {
            return _traktorNearTrailer;
        }
        set
        {
            _traktorNearTrailer = value;
            CheckIfPlayerAndTrailerCollinear();
        }
    }

    public PlayerTrailer CurrentTrailer
    {
        get { return _currentTrailer; }
    }

    /// <summary>
    /// These capacity properties read and write the bound trailer directly, so they need
    /// _currentTrailer to be set. Seeded and Fertilized return early when it is null.
    /// </summary>
    public int CurrentTrailerCapacity
    {
        get
        {
            return _currentTrailer.Capacity;
        }
        set
        {
            _currentTrailer.Capacity = value;
        }
    }

    public int CurrentTrailerMaxCapacity
    {
        get
        {
            return _currentTrailer.MaxCapacity;
        }
        set
        {
            _currentTrailer.MaxCapacity = value;
        }
    }

    #region Debug Funcs
    /// <summary>
    /// Debug helper that affects only farmFields[0], whichever Field FindObjectsOfType returned
    /// first. Each cell gets its seed before its state changes.
    /// </summary>
    public void SetAllCellsTo(FieldState fieldState, Agriculture agriculture = Agriculture.Wheat)
    {
        foreach (FieldCell cell in farmFields[0].fieldCells)
        {
            cell.ChooseSeed(agriculture);
            cell.ChangeStateTo(fieldState);
        }
    }

    public void SetAllCellsTo(string fieldName, FieldState fieldState, Agriculture agriculture = Agriculture.Wheat)
    {
        // LINQ First throws InvalidOperationException when no field has this name.
        Field field = farmFields.First(i => i.fieldInfo.fieldName == fieldName);
        foreach (FieldCell cell in field.fieldCells)
        {
            cell.ChooseSeed(agriculture);
            cell.ChangeStateTo(fieldState);
        }
    }
    #endregion

    public void SetFieldRequirement(TraktorInstrumentType type)
    {
       // Always targets the field named "Field", which must exist for First to succeed. The sprite
       // is updated to match the new requirement.
       Field field = farmFields.First(i => i.fieldInfo.fieldName == "Field");
        field.fieldRequiresInstrument = type;
        field.SetSpriteToField(type);
    }

    public TraktorInstrument GetInstrumentOfType(TraktorInstrumentType type)
    {
        // Returns null when no instrument has this type. It also needs _instruments to have been
        // built by Awake.
        return _instruments.FirstOrDefault(i => i.type == type);
    }

    /// <summary>
    /// ChangeInstrument may call this again before Unity does, so every step here must tolerate
    /// running twice.
    /// </summary>
    private void Awake()
    {
        _traktorNearTrailer = false;
        farmFields = FindObjectsOfType<Field>();
        // The array is rebuilt from scratch on every run, so a second run replaces rather than
        // appends.
        _instruments = new TraktorInstrument[instrumentTransforms.Length];
        for (int i = 0; i < instrumentTransforms.Length; i++)
        {
            _instruments[i] = instrumentTransforms[i].GetComponent<TraktorInstrument>();
        }
        // The scene is searched only when no terrain was assigned beforehand, so a second run
        // keeps the first result.
        if (terrain == null)
        {
            terrain = FindObjectOfType<Terrain>();
        }

        // The listener is removed before it is added, so running Awake twice still leaves exactly
        // one handler on the button.
        ButtonUnplugInstrumentLogic();
        harvesterCapacity = GameManager.instance.individualHarvesterGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        fertilizerCapacity = GameManager.instance.individualFertilizerGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();
        seededCapacity = GameManager.instance.individualSeederGUI.Find("ContainerPercentage").GetComponentInChildren<Text>();

        // All three popup blockers start lowered.
        _messageFullHarvesterBlocker = false;
        _messageEmptyFertilizerBlocker = false;
        _messageEmptySeederBlocker = false;
    }

    private void Start()
    {
        // Whenever a trailer is plugged, the percentage labels are redrawn for the newly bound
        // trailer.
        TrailerPluged += RenewContainerText;
        //Если игрок садится в комбайн, то назначаем его текущим инструментом.
        GameManager.instance.CarChanged += () =>
        {
            // Leaving the harvester clears the current instrument. Entering it makes the harvester
            // instrument current, and the labels are redrawn in both cases.
            if (GameManager.instance.currentPlayerCarInfo.type != CarType.Harvester)
            {
                currentInstrument = null;
            }
            else
            {
                ChangeInstrument(TraktorInstrumentType.Harvester);
            }
            RenewContainerText();
        };
    }

    private void RenewContainerText()
    {
        // Zero counts change no capacity and raise no event, because Harvested needs a count above
        // 0 and the others need one below 0. Only the labels refresh.
        Harvested(Agriculture.Wheat, 0);
        Seeded(0);
        Fertilized(0);
    }

    public void ChangeInstrument(TraktorInstrumentType type)
    {
        // When this runs before Awake has, the instrument array is still null, so Awake is run
        // here first.
        if (_instruments == null)
        {
            Awake();
        }
        this.type = type;
        currentInstrument = _instruments.FirstOrDefault(i => i.type == type);
    }

    public event Action TrailerPluged;
    public event Action TrailerUnpluged;
    public event Action<TraktorInstrumentType> FieldChangedByVehicle;

    #region Trailers Logic
    private void ButtonUnplugInstrumentLogic()
    {
        // Removing before adding keeps the handler single even if this method runs more than once.
        plugUnplugInstrument.onClick.RemoveListener(UnplugOrPlugInstrument);
        plugUnplugInstrument.onClick.AddListener(UnplugOrPlugInstrument);
    }

    private TraktorInstrument FindClosestInstrument()
    {
        float dist = float.MaxValue;
        // Starting at index 0 means the first instrument is returned whenever no distance beats
        // float.MaxValue. Ties keep the earlier index.
        int chosenInstrument = 0;

        Vector3 playerPos = GameManager.instance.playerTransform.position;
        for (int i = 0; i < instrumentTransforms.Length; i++)
        {
            if (Vector3.Distance(playerPos, instrumentTransforms[i].position) < dist)
            {
                dist = Vector3.Distance(playerPos, instrumentTransforms[i].position);
                chosenInstrument = i;
            }
        }

        return _instruments[chosenInstrument];
    }

    public void UnplugOrPlugInstrument()
    {
        if (currentInstrument != null)
        {
            // Unplug branch. The instrument's collider named as spelled below is switched back on
            // while it stands alone.
            TurnAntiSpaceCollider(currentInstrument, true);
            var joint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (joint)
            {
                // Clearing the connected body and making the body kinematic leaves the instrument
                // parked where it was detached.
                joint.connectedBody = null;
                joint.autoConfigureConnectedAnchor = false;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = true;

                // Instruments whose name contains "UF1801" are moved one unit down after
                // detaching.
                if (currentInstrument.name.Contains("UF1801"))
                {
                    currentInstrument.gameObject.transform.position =
                        currentInstrument.gameObject.transform.position - Vector3.up;
                }
            }

            // The binding is cleared, the trailer GUI is hidden and the plug button is hidden
            // before TrailerUnpluged is raised, so subscribers see the unplugged state.
            currentInstrument = null;
            GameManager.instance.SetOffTrailersGUI();
            _currentTrailer = null;
            plugUnplugInstrument.gameObject.SetActive(false);
            
            if (TrailerUnpluged != null)
            {
                TrailerUnpluged();
            }
        }
        else
        {
            // Plug branch. The nearest instrument is turned to face the same way as the player.
            currentInstrument = FindClosestInstrument();
            currentInstrument.gameObject.transform.rotation = GameManager.instance.playerTransform.rotation;
            var joint = currentInstrument.GetComponent<ConfigurableJoint>();
            if (joint)
            {
                currentInstrument.gameObject.transform.position =
                    GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position
                    - (GameManager.instance.playerTransform.Find("TrailerConnectionPoint").position
                        - currentInstrument.gameObject.transform.position);
                // The joint links to the player's Rigidbody, and the player is held kinematic. The
                // anchor is restored from the value TraktorInstrument saved in Start, and the
                // instrument becomes dynamic.
                joint.connectedBody = GameManager.instance.playerTransform.GetComponent<Rigidbody>();
                GameManager.instance.playerTransform.GetComponent<Rigidbody>().isKinematic = true;
                joint.connectedAnchor = currentInstrument.jointConnectedAnchorSettings;
                currentInstrument.GetComponent<Rigidbody>().isKinematic = false;
                // The coroutine receives the player's Rigidbody and makes it non-kinematic again
                // after 0.5 seconds.
                StartCoroutine(MakeInstrumentNotKinematic(GameManager.instance.playerTransform.GetComponent<Rigidbody>()));
            }
            type = currentInstrument.type;
            // This is the first PlayerTrailer of the same type, or null when none exists. With
            // null, Seeded and Fertilized skip all capacity work.
            _currentTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == currentInstrument.type);
            GameManager.instance.SetOnTrailersGUI(type);
            // The collider is switched off only after the joint and trailer binding are set.
            TurnAntiSpaceCollider(currentInstrument, false);

            if (TrailerPluged != null)
            {
                TrailerPluged();
            }
        }
    }

    private void TurnAntiSpaceCollider(TraktorInstrument instrument, bool enable)
    {
        // The child must be named exactly "AnitSpaceCollider" and carry a BoxCollider.
        instrument.transform.Find("AnitSpaceCollider").GetComponent<BoxCollider>().enabled = enable;
    }

    private IEnumerator MakeInstrumentNotKinematic(Rigidbody instrumentRigidbody)
    {
        yield return new WaitForSeconds(0.5f);
        instrumentRigidbody.isKinematic = false;
    }

    private void CheckIfPlayerAndTrailerCollinear()
    {
        // With an instrument attached, the button stays visible so it can be used to unplug.
        if (currentInstrument != null)
        {
            plugUnplugInstrument.gameObject.SetActive(true);
        }
        else
        {
            TraktorInstrument instrument = FindClosestInstrument();
            // Both forward vectors have unit length, so a dot product above 0.8 means the player
            // and the closest instrument face within about 36.9 degrees of each other. For
            // example, 90 degrees gives 0 and hides the button.
            float dotProduct = Vector3.Dot(GameManager.instance.playerTransform.forward, instrument.transform.forward);
            if (dotProduct > 0.8f)
            {
                plugUnplugInstrument.gameObject.SetActive(true);
            }
            else
            {
                plugUnplugInstrument.gameObject.SetActive(false);
            }
        }
    }



    #endregion

    #region Field Interaction
    public void Harvested(Agriculture type = Agriculture.Wheat, int count = 1)
    {
        // The field-change event fires only for positive counts and reports the controller's type
        // field, not the Agriculture argument.
        if (FieldChangedByVehicle != null && count > 0)
        {
            FieldChangedByVehicle(this.type);
        }

        GameManager.instance.currentPlayerCarInfo.Capacity += count;
        // When MaxCapacity is zero, it is set to 1000 and the label is left unchanged for this
        // call. The division happens on a later call.
        if (GameManager.instance.currentPlayerCarInfo.MaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            GameManager.instance.currentPlayerCarInfo.MaxCapacity = 1000;
        }
        else
        {
            // The float cast avoids integer division. For example, Capacity 250 and MaxCapacity
            // 1000 give 0.25 times 100, which displays "25%".
            harvesterCapacity.text = Mathf.RoundToInt((float)GameManager.instance.currentPlayerCarInfo.Capacity / GameManager.instance.currentPlayerCarInfo.MaxCapacity * 100f) + "%";
        }

        // The full popup needs Capacity to equal MaxCapacity exactly, a harvester as current
        // instrument and a lowered blocker. A count that jumps past the maximum does not trigger
        // it.
        if (currentInstrument != null && GameManager.instance.currentPlayerCarInfo.Capacity == GameManager.instance.currentPlayerCarInfo.MaxCapacity &&
            !_messageFullHarvesterBlocker && currentInstrument.type == TraktorInstrumentType.Harvester)
        {
            _messageFullHarvesterBlocker = true;
            StartCoroutine(ShowMessageHarvested());
        }
    }

    private IEnumerator ShowMessageHarvested()
    {
        GameManager.instance.popupInfo.Show("Your harvester is Full");
        // After 10 seconds the blocker drops, so the message can appear again.
        yield return new WaitForSeconds(10);
        _messageFullHarvesterBlocker = false;
    }
    private IEnumerator ShowMessageSeeder()
    {
        GameManager.instance.popupInfo.Show("Your seeding machine is empty. Buy some seeds.");
        yield return new WaitForSeconds(10);
        _messageEmptySeederBlocker = false;
    }
    private IEnumerator ShowMessageFertilizer()
    {
        GameManager.instance.popupInfo.Show("Your fertilizer machine is empty. Buy some fertilizers.");
        yield return new WaitForSeconds(10);
        _messageEmptyFertilizerBlocker = false;
    }

    /// <summary>
    /// Only raises the field-change event. No capacity or label changes.
    /// </summary>
    public void Watered()
    {
        if (FieldChangedByVehicle != null)
        {
            FieldChangedByVehicle(type);
        }
    }

    /// <summary>
    /// Like Seeded, a field change is reported for negative counts, the consuming case.
    /// </summary>
    public void Fertilized(int count = -1)
    {
        // The field-change event is raised before the trailer check, so it still fires when no
        // trailer is bound.
        if (FieldChangedByVehicle != null && count < 0)
        {
            FieldChangedByVehicle(type);
        }

        if (_currentTrailer == null)
        {
            return;
        }

        // Negative counts consume fertilizer, and positive counts refill it.
        CurrentTrailerCapacity += count;
        if (CurrentTrailerMaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю.");
            // A zero maximum is replaced by 3000, and the label is left unchanged for this call.
            CurrentTrailerMaxCapacity = 3000;
        }
        else
        {
            // Multiplying by 100f first makes the division floating point. For example, 1500 of
            // 3000 gives 50, shown as "50%".
            fertilizerCapacity.text = Mathf.RoundToInt(100f * CurrentTrailerCapacity / CurrentTrailerMaxCapacity) + "%";
        }

        // The empty popup needs the capacity to be exactly 0 and the fertilizer to be the current
        // instrument.
        if (CurrentTrailerCapacity == 0 &&
            !_messageEmptyFertilizerBlocker &&
            currentInstrument &&
            currentInstrument.type == TraktorInstrumentType.Fertilizer)
        {
            _messageEmptyFertilizerBlocker = true;
            StartCoroutine(ShowMessageFertilizer());
        }
    }

    /// <summary>
    /// A field change is reported for negative counts, the consuming case.
    /// </summary>
    public void Seeded(int count = -1)
    {
        if (FieldChangedByVehicle != null && count < 0)
        {
            FieldChangedByVehicle(type);
        }

        // Follows the same order as Fertilized: event, trailer check, capacity change, label, then
        // the empty-seeder popup.
        if(_currentTrailer == null)
        {
            return;
        }

        CurrentTrailerCapacity+=count;
        if (CurrentTrailerMaxCapacity == 0)
        {
            Debug.LogWarning("CurrentTrailerMaxCapacity равна нулю");
            CurrentTrailerMaxCapacity = 3000;
        }
        else
        {
            // For example, Capacity 750 and MaxCapacity 3000 give 0.25 times 100, which displays
            // "25%".
            seededCapacity.text = Mathf.RoundToInt((float)CurrentTrailerCapacity / CurrentTrailerMaxCapacity * 100f) + "%";
        }

        // The popup appears only at exactly 0 while the seeder is the current instrument.
        if (CurrentTrailerCapacity == 0 && 
            !_messageEmptySeederBlocker && 
            currentInstrument && 
            currentInstrument.type == TraktorInstrumentType.Seeder)
        {
            _messageEmptySeederBlocker = true;
            StartCoroutine(ShowMessageSeeder());
        }
    }


    [ContextMenu("Harvest Cheat")]
    public void AddHarvestedUnits()
    {
        // Adds 100 to the car's capacity and writes "capacity / max" instead of a percentage. The
        // next Harvested call restores the percentage format.
        GameManager.instance.currentPlayerCarInfo.Capacity += 100;
        harvesterCapacity.text = GameManager.instance.currentPlayerCarInfo.Capacity + " / " + GameManager.instance.currentPlayerCarInfo.MaxCapacity;
    }
    #endregion

    #region World<->Trailer logic

    public int CountCargoValue(CargoContainer cargoContainer)
    {
        // A non-empty, completely full container pays a flat 600. Anything else pays
        // floor(capacity times 0.17), for example 2000 units giving 340. A full container with
        // MaxCapacity 3000 still pays 600 rather than 510.
        if (cargoContainer.ContainerCapacity > 0 &&
            cargoContainer.ContainerCapacity == cargoContainer.MaxCapacity)
        {
            return 600;
        }

        return Mathf.FloorToInt(cargoContainer.ContainerCapacity * 0.17f);
    }
    #endregion

    public void SaveFields()
    {
        Field[] allFields = FindObjectsOfType<Field>();
        // The list is cleared before filling, so fieldInfos[i] corresponds to allFields[i] in the
        // copy loop below.
        PlayerData.instance.fieldInfos.Clear();
        
        for (int i = 0; i < allFields.Length; i++)
        {
            PlayerData.instance.fieldInfos.Add(allFields[i].fieldInfo);
            // Every cell's live state is copied into the stored cell at the same [j,k] position,
            // across both dimensions of the grid.
            for (int j = 0; j < allFields[i].fieldInfo.cells.GetLength(0); j++)
            {
                for (int k = 0; k < allFields[i].fieldInfo.cells.GetLength(1); k++)
                {
                    PlayerData.instance.fieldInfos[i].cells[j,k].state = allFields[i].fieldCells[j,k].cellInfo.state;
                }
            }

            PlayerData.instance.fieldInfos[i].bought = allFields[i].fieldInfo.bought;
        }
    }
}

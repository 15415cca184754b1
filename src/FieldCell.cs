/*
 * Holds one grid cell's stage and shows the matching child objects. When a collider tagged
 * Instrument enters a cell of a bought field, the instrument type held by fieldsController decides
 * the move. The move happens only if the cell is in the stage that instrument needs. It then
 * changes state, increments the owning Field's counter, where one applies, and the task counters,
 * and adjusts resources through fieldsController. The cycle runs Raw, Plowed, Fertilized, Seeded
 * and Wet. A coroutine then takes the cell to PlantGrowing and ReadyToBeHarvested. After that come
 * ReadyToBeDig and Raw again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FieldCell : MonoBehaviour
{
    /// <summary>
    /// Only colliders with this tag advance the cell; all other triggers are ignored.
    /// </summary>
    private const string TAG_INSTRUMENT = "Instrument";

    /// <summary>
    /// Information about cell
    /// </summary>
    public FieldCellInformation cellInfo;
    /// <summary>
    /// Reference to field holder
    /// </summary>
    public Field fieldRef;

    [Header("Cell State Gameobjects")]
    public GameObject ground;
    public GameObject seeded;
    public GameObject groundWet;
    public GameObject fertilized;
    public GameObject wheatGrass;
    public GameObject groundDig;

    //Choose from cell state to show corresponding inactive gameobject for state.
    private GameObject plantedSeed;
    /// <summary>
    /// Zero scale hides the plant and makes the next GrowPlant start from nothing.
    /// </summary>
    private readonly Vector3 vector3NoPlants = Vector3.zero;

    /// <summary>
    /// Called when trakor changes shas been changed. Need to update particular object thet is active for every particular instrument state.
    /// </summary>
    /// <param name="state">State of the cell</param>
    public void ChangeStateTo(FieldState state)
    {
        // The state is stored before any visuals change, so Field and the trigger checks read the
        // new stage at once. groundDig is not turned off below; only Raw and ReadyToBeDig set it,
        // and every other state leaves it as it was.
        cellInfo.state = state;
        TurnOffAllCellStateGameobjects();
        switch (state)
        {
            case FieldState.Raw:
                if (plantedSeed)
                {
                    plantedSeed.SetActive(false);
                    plantedSeed.transform.localScale = vector3NoPlants;
                }
                ground.SetActive(false);
                seeded.SetActive(false);
                groundWet.SetActive(false);
                fertilized.SetActive(false);
                groundDig.SetActive(false);
                break;
            case FieldState.Plowed:
                ground.SetActive(true);
                break;
            case FieldState.Seeded:
                // The seeded stage always selects the wheat model, whatever the field's type.
                ChooseSeed(Agriculture.Wheat);
                seeded.SetActive(true);
                break;
            case FieldState.Wet:
                groundWet.SetActive(true);
                break;
            case FieldState.Fertilized:
                fertilized.SetActive(true);
                break;
            case FieldState.PlantGrowing:
                // The plant is chosen from the field's type only if none was chosen earlier, e.g.
                // for a cell restored straight into this state.
                if (plantedSeed == null)
                    ChooseSeed(fieldRef.fieldInfo.type);
                plantedSeed.SetActive(true);
                groundWet.SetActive(true);
                break;
            case FieldState.ReadyToBeHarvested:
                if (plantedSeed == null)
                    ChooseSeed(fieldRef.fieldInfo.type);
                plantedSeed.SetActive(true);
                groundWet.SetActive(true);
                // Restored ready cells show at half size; GrowPlant then sets the full size it reaches.
                plantedSeed.transform.localScale = Vector3.one / 2;
                break;
            case FieldState.ReadyToBeDig:
                if (plantedSeed)
                {
                    plantedSeed.SetActive(false);
                    plantedSeed.transform.localScale = vector3NoPlants;
                }
                ground.SetActive(false);
                seeded.SetActive(false);
                groundWet.SetActive(false);
                fertilized.SetActive(false);
                groundDig.SetActive(true);
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Chooses the preplanted seed gameobject state according to the current type of field. Every time when field is changed its type to the new one,
    /// in every FieldCell component the type of plat has to be updated.
    /// </summary>
    /// <param name="seedType">Type of planted provided.</param>
    public void ChooseSeed(Agriculture seedType)
    {
        // Only Wheat maps to a model; any other type leaves plantedSeed as it was.
        switch (seedType)
        {
            case Agriculture.Wheat:
                plantedSeed = wheatGrass;
                break;
            default:
                break;
        }
    }

    private void TurnOffAllCellStateGameobjects()
    {
        ground.SetActive(false);
        seeded.SetActive(false);
        fertilized.SetActive(false);
        groundWet.SetActive(false);
        wheatGrass.SetActive(false);
    }

    /// <summary>
    /// To know when instruments were dragged to a field.
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other)
    {
        // Each branch requires the previous stage, so repeated contact with the same instrument
        // counts a cell only once.
        if (other.CompareTag(TAG_INSTRUMENT))
        {

            if (!fieldRef.fieldInfo.bought)
            {
                return;
            }
            // The active instrument comes from the shared fieldsController, not from the colliding
            // object.
            switch (GameManager.instance.fieldsController.type)
            {
                case TraktorInstrumentType.Plow:
                    if (cellInfo.state == FieldState.Raw)
                    {
                        ChangeStateTo(FieldState.Plowed);
                        fieldRef.PlowedCells++;
                        // Unity's object check, so the task counters are updated only when a task
                        // controller exists.
                        if (GameManager.instance.taskController)
                        {
                            GameManager.instance.taskController.Plowed++;
                        }
                    }
                    break;
                case TraktorInstrumentType.Fertilizer:
                    // Needs a plowed cell and trailer capacity above zero; Fertilized(-1) takes
                    // one unit for the cell.
                    if (cellInfo.state == FieldState.Plowed && GameManager.instance.fieldsController.CurrentTrailerCapacity > 0)
                    {
                        GameManager.instance.fieldsController.Fertilized(-1);
                        fieldRef.FertilizedCells++;
                        ChangeStateTo(FieldState.Fertilized);
                        if (GameManager.instance.taskController)
                        {
                            GameManager.instance.taskController.Fertilized++;
                        }
                    }
                    break;
                case TraktorInstrumentType.Seeder:
                    if (cellInfo.state == FieldState.Fertilized)
                    {
                        fieldRef.SowedCells++;
                        ChangeStateTo(FieldState.Seeded);
                        if (GameManager.instance.taskController)
                        {
                            GameManager.instance.taskController.Sowed++;
                        }

                        GameManager.instance.fieldsController.Seeded(-1);
                    }
                    break;
                case TraktorInstrumentType.Sprinkler:
                    if (cellInfo.state == FieldState.Seeded)
                    {
                        GameManager.instance.fieldsController.Watered();
                        fieldRef.WateredCells++;
                        ChangeStateTo(FieldState.Wet);
                        // Starts the timed growth that takes this cell through PlantGrowing to
                        // ReadyToBeHarvested.
                        StartCoroutine(GrowPlant());
                        if (GameManager.instance.taskController)
                        {
                            GameManager.instance.taskController.Watered++;
                        }
                    }
                    break;
                case TraktorInstrumentType.Harvester:
                    // Needs a dig-ready cell and free room in the player's car; Harvested adds one
                    // unit of this cell's agriculture.
                    if (cellInfo.state == FieldState.ReadyToBeDig && GameManager.instance.currentPlayerCarInfo.Capacity < GameManager.instance.currentPlayerCarInfo.MaxCapacity)
                    {
                        fieldRef.HarvestedCells++;
                        ChangeStateTo(FieldState.Raw);
                        GameManager.instance.fieldsController.Harvested(cellInfo.agriculture, 1);
                        if (GameManager.instance.taskController)
                        {
                            GameManager.instance.taskController.Harvested++;
                        }
                    }
                    break;
                case TraktorInstrumentType.srezalkaBotvi:
                    // Moves the cell on to ReadyToBeDig and counts only the task's Dig; no Field
                    // counter is incremented here.
                    if (cellInfo.state == FieldState.ReadyToBeHarvested)
                    {
                        ChangeStateTo(FieldState.ReadyToBeDig);
                        if (GameManager.instance.taskController)
                        {
                            GameManager.instance.taskController.Dig++;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Waits one second, then grows the plant by 0.025 per axis each second until its y scale
    /// reaches 1, and snaps it to full size. From zero scale that takes about 40 steps; a plant
    /// restored at half size needs about 20.
    /// </summary>
    IEnumerator GrowPlant()
    {
        WaitForSeconds wfs = new WaitForSeconds(1f);
        yield return wfs;
        ChangeStateTo(FieldState.PlantGrowing);
        while (plantedSeed.transform.localScale.y < 1)
        {
            plantedSeed.transform.localScale += Vector3.one * 0.025f;
            yield return wfs;
        }
        ChangeStateTo(FieldState.ReadyToBeHarvested);
        plantedSeed.transform.localScale = Vector3.one;
    }
}

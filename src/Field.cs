/*
 * Divides a field's box collider into a grid of cell objects, counts how many cells sit in each
 * farming stage, and picks the sprite and instrument the field needs next. Start either builds a
 * fresh grid from the cells' own defaults or restores cell states from a saved FieldInformation
 * found by object name in PlayerData. In both cases the live fieldInfo ends up in PlayerData's
 * list. Each cell is counted into the stage counters through DetermineState. FieldCell instances
 * later increment those counters; when one reaches the full cell count, the field recomputes its
 * sprite and instrument and that counter drops back to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Snapshot of one field that is kept in PlayerData.instance.fieldInfos and matched back to a Field
/// by fieldName in Start.
/// </summary>
[Serializable]
public class FieldInformation
{
    public string fieldName;
    public Agriculture type;
    /// <summary>
    /// Grid indexed [x step, z step]. SetUpField reads a saved copy at the same indices, so a saved
    /// grid must be at least as large as the one the current collider yields.
    /// </summary>
    public FieldCellInformation[,] cells;
    public bool bought;
    /// <summary>
    /// Stage counters backing the Field properties of the same names. SetUpField does not copy them
    /// from the save; DetermineState increments them once per cell while the grid is built.
    /// </summary>
    public int harvestedCells;
    public int sowedCells;
    public int plowedCells;
    public int fertilizedCells;
    public int wateredCells;
    public int botvaCells;
    /// <summary>
    /// Cell spacing in collider-local units. Each axis gets floor(collider size / cellStep) cells,
    /// e.g. a collider 21 wide with step 2 gives 10 cells.
    /// </summary>
    public float cellStep = 2; //distance between instantiated cells
}

/// <summary>
/// Class to save cell state in cell info
/// </summary>
[Serializable]
public class FieldCellInformation
{
    public FieldState state;            //cell state
    public Agriculture agriculture;     //cell type of planted agriculture
}


public class Field : MonoBehaviour
{
    /// <summary>
    /// Used as a layer name, not a tag: Start converts it with LayerMask.NameToLayer, and the
    /// trigger handlers compare the result with the other object's layer.
    /// </summary>
    private const string PLAYER_TAG = "Player";

    /// <summary>
    /// Renderer on the "activeMarker" child; spriteRendererMark is on "MapMark". Stage changes
    /// write both, so the field and its map mark show the same sprite.
    /// </summary>
    SpriteRenderer spriteRenderer;
    SpriteRenderer spriteRendererMark;

    /// <summary>
    /// Next instrument the field expects, set by SetInitialState and CalculateCurrentState.
    /// SetSpriteToField changes only the sprites, not this value.
    /// </summary>
    public TraktorInstrumentType fieldRequiresInstrument;

    public Sprite plowSprite;
    public Sprite seedSprite;
    public Sprite wetSprite;
    public Sprite fertilizeSprite;
    public Sprite rawSprite;
    public Sprite botvaSprite;
    public Sprite harviestSprite;

    /// <summary>
    /// Number of cells found in FieldState.Raw while the grid is built. Unlike the other counters,
    /// it has no threshold check and is not stored in fieldInfo.
    /// </summary>
    public int Raw { get; set; }

    /// <summary>
    /// Setter pattern shared by all six stage properties. The new value is stored first so that
    /// CalculateCurrentState sees it as the maximum, and only then is the counter zeroed. Example:
    /// a 10×5 grid has 50 cells, so the 50th increment recomputes the field, calls MIBEVO_Show and
    /// bumps the free-ride rate-us counter, and the next increment starts again from 1.
    /// </summary>
    public int HarvestedCells
    {
        get { return fieldInfo.harvestedCells; }
        set
        {
            fieldInfo.harvestedCells = value;
            if (value == fieldCellsHarvestThreshold)
            {
                CalculateCurrentState();
                fieldInfo.harvestedCells = 0;

                MIBEVO_Show.Instance.ShowNow();
                PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);
            }
            else if (value == fieldCellsLength)
                fieldInfo.harvestedCells = 0;
        }
    }

    public int SowedCells
    {
        get { return fieldInfo.sowedCells; }
        set
        {
            fieldInfo.sowedCells = value;
            if (value == fieldCellsSowThreshold)
            {
                CalculateCurrentState();
                fieldInfo.sowedCells = 0;

                MIBEVO_Show.Instance.ShowNow();
                PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);
            }
            else if (value == fieldCellsLength)
                fieldInfo.sowedCells = 0;
        }
    }

    public int PlowedCells
    {
        get { return fieldInfo.plowedCells; }
        set
        {
            fieldInfo.plowedCells = value;
            if (value == fieldCellsPlowThreshold)
            {
                CalculateCurrentState();
                fieldInfo.plowedCells = 0;

                MIBEVO_Show.Instance.ShowNow();
                PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);
            }
            else if (value == fieldCellsLength)
                fieldInfo.plowedCells = 0;
        }
    }
    /// <summary>
    /// BotvaCells counts cells in FieldState.ReadyToBeHarvested (see DetermineState), and
    /// CalculateCurrentState maps it to the harvester stage.
    /// </summary>
    public int BotvaCells
    {
        get { return fieldInfo.botvaCells; }
        set
        {
            fieldInfo.botvaCells = value;
            if (value == fieldCellsBotvaThreshold)
            {
                CalculateCurrentState();
                fieldInfo.botvaCells = 0;

                MIBEVO_Show.Instance.ShowNow();
                PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);

            }
            else
            if (value == fieldCellsLength)
                fieldInfo.botvaCells = 0;
        }
    }
    public int FertilizedCells
    {
        get { return fieldInfo.fertilizedCells; }
        set
        {
            fieldInfo.fertilizedCells = value;
            if (value == fieldCellsFertThreshold)
            {
                CalculateCurrentState();
                fieldInfo.fertilizedCells = 0;

                MIBEVO_Show.Instance.ShowNow();
                PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);
            }
            else if (value == fieldCellsLength)
                fieldInfo.fertilizedCells = 0;
        }
    }

    /// <summary>
    /// WateredCells maps to the fertilizer sprite and instrument in both SetInitialState and
    /// CalculateCurrentState.
    /// </summary>
    public int WateredCells
    {
        get { return fieldInfo.wateredCells; }
        set
        {
            fieldInfo.wateredCells = value;
            if (value == fieldCellsWaterThreshold)
            {
                CalculateCurrentState();
                fieldInfo.wateredCells = 0;

                MIBEVO_Show.Instance.ShowNow();
                PlayerData.instance.IncrementRateUsCounterInFreeRideMode(1);
            }
            else if (value == fieldCellsLength)
                fieldInfo.wateredCells = 0;
        }
    }

    /// <summary>
    /// The field info.
    /// </summary>
    public FieldInformation fieldInfo;

    /// <summary>
    /// Store all cells here
    /// </summary>
    public FieldCell[,] fieldCells;

    /// <summary>
    /// Prefab to instantiate a cell
    /// </summary>
    public GameObject cellPrefab;

    /// <summary>
    /// row/marker that inidicates current field
    /// </summary>
    [HideInInspector]
    public GameObject marker;

    /// <summary>
    /// Its center and size define the grid area. Start fetches it before BuildUpField or SetUpField
    /// reads it.
    /// </summary>
    private BoxCollider boxCollider;

    /// <summary>
    /// Player layer mask
    /// </summary>
    private LayerMask playerLayer;

    private GameObject agricultureCellPrefab;

    /// <summary>
    /// Total cell count, columns × rows, set in Start once fieldCells exists; every threshold below
    /// copies it.
    /// </summary>
    private int fieldCellsLength;
    private int fieldCellsPlowThreshold;
    private int fieldCellsSowThreshold;
    private int fieldCellsWaterThreshold;
    private int fieldCellsFertThreshold;
    private int fieldCellsBotvaThreshold;
    private int fieldCellsHarvestThreshold;

    public void Start()
    {

        playerLayer = LayerMask.NameToLayer(PLAYER_TAG);

        fieldInfo.fieldName = name;

        boxCollider = GetComponent<BoxCollider>();

        /*if current scene conatins nothing about the field,
         then build fresh field else restore state from PlayerInfo
        */
        FieldInformation tempField = null;
        // FirstOrDefault returns the first saved entry whose name matches this GameObject's name.
        if (PlayerData.instance.fieldInfos != null)
        {
            tempField = PlayerData.instance.fieldInfos.FirstOrDefault(i => i.fieldName == fieldInfo.fieldName);
        }
        // A fresh grid is built when there is no list, no matching entry, or an entry without
        // cells; otherwise the saved cell states are replayed.
        if (PlayerData.instance.fieldInfos == null || tempField == null || tempField.cells == null)
        {
            BuildUpField();
        }
        else
        {
            SetUpField(tempField);
            // Puts this component's fieldInfo in place of the saved entry, so later counter and
            // cell changes land in the object PlayerData holds.
            PlayerData.instance.fieldInfos[PlayerData.instance.fieldInfos.IndexOf(tempField)] = fieldInfo;
        }
        // Lengths and thresholds are still zero while DetermineState runs during the build, so
        // counters of 1 or more never match them. The setters therefore cannot reach
        // CalculateCurrentState before the sprite renderers below are found.
        fieldCellsLength = fieldCells.GetLength(0) * fieldCells.GetLength(1);
        fieldCellsPlowThreshold = fieldCellsLength;
        fieldCellsSowThreshold = fieldCellsLength;
        fieldCellsWaterThreshold = fieldCellsLength;
        fieldCellsFertThreshold = fieldCellsLength;
        fieldCellsHarvestThreshold = fieldCellsLength;
        fieldCellsBotvaThreshold = fieldCellsLength;
        // The child objects "activeMarker" and "MapMark" must exist; Find returns null otherwise,
        // and the GetComponent call then throws.
        spriteRenderer = gameObject.transform.Find("activeMarker").GetComponent<SpriteRenderer>();
        spriteRendererMark = gameObject.transform.Find("MapMark").GetComponent<SpriteRenderer>();
        // Must come after the renderers are assigned, because every branch writes their sprites.
        SetInitialState();


        // The marker is shown only for bought fields. In Scenario mode it stays hidden while the
        // current task asks for FieldBought.
        marker = transform.FindChild("activeMarker").gameObject;
        marker.SetActive(fieldInfo.bought);

        if (PlayerData.GameRegime == GameRegime.Scenario && GameManager.instance.taskController.currentTask.actionRequired == ItemType.FieldBought)
        {
            marker.SetActive(false);
        }

    }

    /// <summary>
    /// Checks the counters in a fixed priority and stops at the first non-zero one. For example,
    /// Raw 3 and PlowedCells 47 still give the plow sprite. If every counter is zero, nothing is
    /// changed.
    /// </summary>
    private void SetInitialState()
    {

        if (Raw > 0)
        {
            spriteRenderer.sprite = plowSprite;
            spriteRendererMark.sprite = plowSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
            return;
        }
        if (PlowedCells > 0)
        {
            spriteRenderer.sprite = seedSprite;
            spriteRendererMark.sprite = seedSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Seeder;
            return;
        }
        if (SowedCells > 0)
        {
            spriteRenderer.sprite = wetSprite;
            spriteRendererMark.sprite = wetSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Sprinkler;
            return;
        }
        if (WateredCells > 0)
        {
            spriteRenderer.sprite = fertilizeSprite;
            spriteRendererMark.sprite = fertilizeSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Fertilizer;
            return;
        }
        if (FertilizedCells > 0)
        {

            spriteRenderer.sprite = botvaSprite;
            spriteRendererMark.sprite = botvaSprite;
            fieldRequiresInstrument = TraktorInstrumentType.srezalkaBotvi;
            return;
        }
        if (BotvaCells > 0)
        {

            spriteRenderer.sprite = harviestSprite;
            spriteRendererMark.sprite = harviestSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Harvester;
            return;
        }
        if (HarvestedCells > 0)
        {
            spriteRenderer.sprite = rawSprite;
            spriteRendererMark.sprite = rawSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
            return;
        }

    }
    /// <summary>
    /// Shows the sprite for the given instrument on both renderers. Unlisted types fall back to the
    /// plow sprite, and fieldRequiresInstrument is left as it was.
    /// </summary>
    public void SetSpriteToField(TraktorInstrumentType type)
    {
        switch (type)
        {
            case TraktorInstrumentType.Plow:
                spriteRenderer.sprite = plowSprite;
                spriteRendererMark.sprite = plowSprite;
                break;
            case TraktorInstrumentType.Seeder:
                spriteRenderer.sprite = seedSprite;
                spriteRendererMark.sprite = seedSprite;
                break;
            case TraktorInstrumentType.Sprinkler:
                spriteRenderer.sprite = wetSprite;
                spriteRendererMark.sprite = wetSprite;
                break;
            case TraktorInstrumentType.Fertilizer:
                spriteRenderer.sprite = fertilizeSprite;
                spriteRendererMark.sprite = fertilizeSprite;
                break;
            case TraktorInstrumentType.Harvester:
                spriteRenderer.sprite = harviestSprite;
                spriteRendererMark.sprite = harviestSprite;
                break;
            case TraktorInstrumentType.srezalkaBotvi:
                spriteRenderer.sprite = botvaSprite;
                spriteRendererMark.sprite = botvaSprite;
                break;
            default:
                spriteRenderer.sprite = plowSprite;
                spriteRendererMark.sprite = plowSprite;
                break;
        }
    }
    /// <summary>
    /// Picks the stage whose counter is largest. Every block runs, so on a tie the block checked
    /// last wins. Example: Raw 20 and PlowedCells 20 give the seeder, because the PlowedCells block
    /// overwrites the Raw one.
    /// </summary>
    private void CalculateCurrentState()
    {
        // Fallback so that the renderers hold a sprite before any comparison.
        if (spriteRenderer.sprite == null)
        {
            spriteRenderer.sprite = plowSprite;
        }
        if (spriteRendererMark.sprite == null)
        {
            spriteRendererMark.sprite = plowSprite;
        }
        int maxValue = Mathf.Max(new int[] { HarvestedCells,
            SowedCells,
            PlowedCells,
            FertilizedCells,
            WateredCells,
            Raw ,BotvaCells});

        if (Raw == maxValue)
        {
            spriteRenderer.sprite = plowSprite;
            spriteRendererMark.sprite = plowSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
            Debug.Log("1_");
        }

        if (PlowedCells == maxValue)
        {
            spriteRenderer.sprite = seedSprite;
            spriteRendererMark.sprite = seedSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Seeder;
            Debug.Log("2_");
        }
        if (SowedCells == maxValue)
        {
            spriteRenderer.sprite = wetSprite;
            spriteRendererMark.sprite = wetSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Sprinkler;
            Debug.Log("3_");
        }
        if (WateredCells == maxValue)
        {
            spriteRenderer.sprite = fertilizeSprite;
            spriteRendererMark.sprite = fertilizeSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Fertilizer;
            Debug.Log("4_");
        }
        if (FertilizedCells == maxValue)
        {
            spriteRenderer.sprite = botvaSprite;
            spriteRendererMark.sprite = botvaSprite;
            fieldRequiresInstrument = TraktorInstrumentType.srezalkaBotvi;
            Debug.Log("5_");
        }
        if (BotvaCells == maxValue)
        {
            spriteRenderer.sprite = harviestSprite;
            spriteRendererMark.sprite = harviestSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Harvester;
            Debug.Log("6_");
        }
        // Checked last, so a tie that includes HarvestedCells always ends on the raw sprite and
        // the plow.
        if (HarvestedCells == maxValue)
        {
            spriteRenderer.sprite = rawSprite;
            spriteRendererMark.sprite = rawSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
        }
        // Covers the case where the chosen sprite field itself holds no sprite.
        if (spriteRenderer.sprite == null)
        {
            Debug.Log("NETSPRITE");
            spriteRenderer.sprite = plowSprite;
            spriteRendererMark.sprite = plowSprite;
            fieldRequiresInstrument = TraktorInstrumentType.Plow;
        }

    }

    /// <summary>
    /// Field gameobject instantiated once. Use tempField to build field instead information from player data.
    /// </summary>
    /// <param name="tempField">Info about field</param>
    private void SetUpField(FieldInformation tempField)
    {
        var fieldsController = GameManager.instance.fieldsController;
        var terrainY = fieldsController.terrain.transform.position.y;
        // The corner is in collider-local space, and TransformPoint turns each offset from it into
        // a world position.
        var boxCorner = boxCollider.center - boxCollider.size / 2;
        // Example: a collider of 21 × 9 with step 2 gives a grid of 10 × 4.
        int stepCountX = Mathf.FloorToInt(boxCollider.size.x / fieldInfo.cellStep);
        int stepCountZ = Mathf.FloorToInt(boxCollider.size.z / fieldInfo.cellStep);
        fieldCells = new FieldCell[stepCountX, stepCountZ];
        fieldInfo.cells = new FieldCellInformation[stepCountX, stepCountZ];
        fieldInfo.bought = tempField.bought;

        bool areCellsPresented = false;
        // With more than 10 children, the cells are taken to exist already as children and are
        // reused instead of instantiated.
        if (transform.childCount > 10)
        {
            areCellsPresented = true;
        }

        for (int i = 0; i < stepCountX; i++)
        {
            for (int j = 0; j < stepCountZ; j++)
            {
                GameObject tempCell;
                if (!areCellsPresented)
                {
                    var cellPosition = boxCorner + Vector3.right * fieldInfo.cellStep * i + Vector3.forward * fieldInfo.cellStep * j;
                    tempCell = Instantiate(cellPrefab, transform.TransformPoint(cellPosition), Quaternion.identity);
                    tempCell.name = "cell " + i + " " + j;
                }
                else
                {
                    // Reused cells are expected in row-major order after two leading children.
                    // With stepCountZ 5, cell (1, 3) is child 2 + 5 + 3 = 10.
                    tempCell = transform.GetChild(2 + i * stepCountZ + j).gameObject;
                }

                tempCell.transform.SetParent(transform);
                var currentCellPosition = tempCell.transform.position;
                // Terrain.SampleHeight returns height relative to the terrain, so the terrain's
                // own y is added to get world height.
                currentCellPosition.y = fieldsController.terrain.SampleHeight(tempCell.transform.position) + terrainY;
                tempCell.transform.position = currentCellPosition;

                // Builds a new per-cell object instead of keeping the saved instance, so the live
                // fieldInfo owns its own cells.
                fieldInfo.cells[i, j] = new FieldCellInformation()
                {
                    agriculture = tempField.cells[i, j].agriculture,
                    state = tempField.cells[i, j].state
                };
                tempCell.GetComponent<FieldCell>().fieldRef = this;
                fieldCells[i, j] = tempCell.GetComponent<FieldCell>();
                // Shows the restored stage's visuals and writes the state into the cell's own
                // cellInfo.
                fieldCells[i, j].ChangeStateTo(fieldInfo.cells[i, j].state);

                DetermineState(i, j);
            }
        }

        GC.Collect();
    }

    /// <summary>
    /// Same grid layout as SetUpField, but states come from each FieldCell's existing cellInfo, and
    /// the new fieldInfo is appended to PlayerData.
    /// </summary>
    private void BuildUpField()
    {
        fieldInfo.fieldName = name;
        var fieldsController = GameManager.instance.fieldsController;
        var terrainY = fieldsController.terrain.transform.position.y;

        var boxCorner = boxCollider.center - boxCollider.size / 2;
        int stepCountX = Mathf.FloorToInt(boxCollider.size.x / fieldInfo.cellStep);
        int stepCountZ = Mathf.FloorToInt(boxCollider.size.z / fieldInfo.cellStep);
        fieldInfo.cells = new FieldCellInformation[stepCountX, stepCountZ];
        fieldCells = new FieldCell[stepCountX, stepCountZ];
        bool areCellsPresented = false;
        if (transform.childCount > 10)
        {
            areCellsPresented = true;
        }
        for (int i = 0; i < stepCountX; i++)
        {
            for (int j = 0; j < stepCountZ; j++)
            {
                GameObject tempCell;
                if (!areCellsPresented)
                {
                    var cellPosition = boxCorner + Vector3.right * fieldInfo.cellStep * i + Vector3.forward * fieldInfo.cellStep * j;
                    tempCell = Instantiate(cellPrefab, transform.TransformPoint(cellPosition), Quaternion.identity);
                    tempCell.name = "cell " + i + " " + j;

                }
                else
                {
                    tempCell = transform.GetChild(2 + i * stepCountZ + j).gameObject;
                }

                tempCell.transform.SetParent(transform);
                var currentCellPosition = tempCell.transform.position;
                currentCellPosition.y = fieldsController.terrain.SampleHeight(tempCell.transform.position) + terrainY;
                tempCell.transform.position = currentCellPosition;
                tempCell.GetComponent<FieldCell>().fieldRef = this;
                fieldCells[i, j] = tempCell.GetComponent<FieldCell>();
                // The state is read from the cell as it stands, with no ChangeStateTo call, so the
                // cell's visuals are left as they already are.
                fieldInfo.cells[i, j] = new FieldCellInformation()
                {
                    agriculture = fieldCells[i, j].cellInfo.agriculture,
                    state = fieldCells[i, j].cellInfo.state
                };

                DetermineState(i, j);
            }
        }
        Debug.Log(stepCountX * stepCountZ);

        // The first field built without a saved list creates it.
        if (PlayerData.instance.fieldInfos == null)
        {
            PlayerData.instance.fieldInfos = new List<FieldInformation>();
        }

        PlayerData.instance.fieldInfos.Add(fieldInfo);
    }


    /// <summary>
    /// Maps one cell's state to its counter. PlantGrowing and ReadyToBeDig both count as
    /// HarvestedCells, ReadyToBeHarvested counts as BotvaCells, and any other state counts nowhere.
    /// </summary>
    private void DetermineState(int i, int j)
    {
        switch (fieldInfo.cells[i, j].state)
        {
            case FieldState.Raw:
                Raw++;
                break;
            case FieldState.Plowed:
                PlowedCells++;
                break;
            case FieldState.Wet:
                WateredCells++;
                break;
            case FieldState.Fertilized:
                FertilizedCells++;
                break;
            case FieldState.PlantGrowing:
                HarvestedCells++;
                break;
            case FieldState.Seeded:
                SowedCells++;
                break;
            case FieldState.ReadyToBeHarvested:
                Debug.Log(123);
                BotvaCells++;
                break;
            case FieldState.ReadyToBeDig:
                HarvestedCells++;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Entering and leaving both request the "farm" background clip whenever a player-layer
    /// collider crosses the field's trigger.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.layer == playerLayer)
        {
            AudioManager.instance.PlayBackgroundClip("farm", true);
        }
    }

    private void OnTriggerExit(Collider other)
    {

        if (other.gameObject.layer == playerLayer)
        {
            AudioManager.instance.PlayBackgroundClip("farm", true);
        }
    }
}

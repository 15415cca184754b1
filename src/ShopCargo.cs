/*
 * Shows the seed and fertilizer cargo objects once the task controller reports the matching
 * purchase. The property setters keep each flag and its object's active state together.
 */
using UnityEngine;

public class ShopCargo : MonoBehaviour {

    [SerializeField]
    GameObject seedObject;
    [SerializeField]
    GameObject fertilizeObject;

    bool seedsBought = false;

    public bool SeedsBought
    {
        set
        {
            seedsBought = value;
            seedObject.SetActive(value);
        }
        get
        {
            return seedsBought;
        }
    }

    bool fertilizerBought = false;

    public bool FertilizerBought
    {
        set
        {
            Debug.Log("123343");
            Debug.Log(value);
            fertilizerBought = value;
            fertilizeObject.SetActive(value);
        }
        get
        {
            return fertilizerBought;
        }
    }

    void Start()
    {
        GameManager.instance.taskController.ItemIncremented += EnableCargoWhenPlayerBoughtSomething;
    }

    /// <summary>
    /// This handler only turns cargo on; other item types are ignored.
    /// </summary>
    void EnableCargoWhenPlayerBoughtSomething(ItemType type)
    {
        if(type == ItemType.SeedsBought)
        {
            SeedsBought = true;
        }
        if (type == ItemType.FertilizerBought)
        {
            FertilizerBought = true;
        }
    }
}

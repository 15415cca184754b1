/*
 * Shop screen where the player spends gold to refill seeds for 150 and fertilizer for 100, and can
 * watch a rewarded video for 150 gold. OnEnable re-enables both buy buttons and subscribes to gold
 * changes and the video reward; OnDisable unsubscribes. Each refill can therefore be bought once
 * per opening. Purchases are reported to the task controller when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Shop : MonoBehaviour
{
    const float FERTILIZER_UNIT_VALUE = 0.3f;
    const float SEEDS_UNIT_VALUE = 0.2f;

    public Button seedsButton;
    public Button fertilizerButton;
    public Button homeButton;
    public Button earnButton;

    public Text moneyText;

    public Text fertilizerPriceText;
    public Text seedsPriceText;

    void Start()
    {
        seedsButton.onClick.AddListener(BuySeeds);
        fertilizerButton.onClick.AddListener(BuyFertilizer);
        // Hiding the shop also runs OnDisable before play resumes through the game manager.
        homeButton.onClick.AddListener(() => 
        { 
            gameObject.SetActive(false);
            GameManager.instance.Play();
        });
    }

    void GiveReward()
    {
        PlayerData.Gold += 150;
        moneyText.text = PlayerData.Gold.ToString();
    }

    void Update()
    { 
        earnButton.interactable = GMHZ_Show.IncentivizedAvailable;
    }

    public void EarnButton()
    {
        GMHZ_Show.Instance.ShowIncentivized();
    }

    void OnEnable()
    {
        seedsButton.interactable = true;
        fertilizerButton.interactable = true;

        // Clearing listeners first keeps repeated activations from stacking EarnButton calls.
        earnButton.onClick.RemoveAllListeners();
        earnButton.onClick.AddListener(EarnButton);

        GMHZ_Show.IncentivizedComplited += GiveReward;

        PlayerData.GoldChanged += ChangeMoneyText;

        ChangeMoneyText();
    }

    void OnDisable()
    {
        PlayerData.GoldChanged -= ChangeMoneyText;
        GMHZ_Show.IncentivizedComplited -= GiveReward;
    }

    /// <summary>
    /// Redraws the balance and prices; runs on every GoldChanged while the shop is open.
    /// </summary>
    void ChangeMoneyText()
    {
        moneyText.text = PlayerData.Gold.ToString();

        seedsPriceText.text = GetPrice(Products.Seeds).ToString();
        fertilizerPriceText.text = GetPrice(Products.Fertilizer).ToString();
    }

    int GetPrice(Products product)
    {
        switch (product)
        {
            case Products.Seeds:
                return 150;
            case Products.Fertilizer:
                return 100;
            default:
                break;
        }

        return 0;
    }

    void BuyFertilizer()
    {
        var fertilizerTrailer = PlayerData.instance.playerTrailers.FirstOrDefault(i => i.type == TraktorInstrumentType.Fertilizer);
        int fertilizerPrice = GetPrice(Products.Fertilizer);
        // Does nothing when gold is short. With 120 gold, paying 100 leaves 20 and fills the
        // fertilizer trailer to its maximum.
        if (PlayerData.Gold < fertilizerPrice) return;
        PlayerData.Gold -= fertilizerPrice;
        fertilizerTrailer.Capacity = fertilizerTrailer.MaxCapacity;

        if (GameManager.instance.taskController) GameManager.instance.taskController.FertilizerBought++;



        fertilizerButton.interactable = false;
    }

    void BuySeeds()
    {
        int seedsPrice = GetPrice(Products.Seeds);
        if (PlayerData.Gold < seedsPrice) return;
        PlayerData.Gold -= seedsPrice;

        // One purchase refills both seeder kinds, whether or not they are bought.
        foreach (var trailer in PlayerData.instance.playerTrailers)
        {
            if (trailer.type == TraktorInstrumentType.Seeder || trailer.type == TraktorInstrumentType.ZGB_Seeder)
                trailer.Capacity = trailer.MaxCapacity;
        }

        if (GameManager.instance.taskController) GameManager.instance.taskController.SeedsBought++;

        seedsButton.interactable = false;
    }
}

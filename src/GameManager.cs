using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MelveRel.Views.Tasks;

/// <summary>
/// The scene's hub: its controllers, the GUI, the car the player drives and the mission's end.
/// </summary>
public class GameManager : MonoBehaviour
{
	/// <summary>
	/// The scene object of one PlayerData car, at the same index.
	/// </summary>
	[Serializable]
	public class Car
	{
		public GameObject view;
	}

	public static GameManager instance;

	public TaskController taskController;
	public FieldsController fieldsController;
	public FreeRideTaskController freeRideTaskController;
	public PopupInfo popupInfo;
	public Transform playerTransform;
	public Car[] cars;

	[Header("GUI")]
	public Transform individualPlowGUI;
	public Transform individualSeederGUI;
	public Transform individualFertilizerGUI;
	public Transform individualHarvesterGUI;
	public GameObject commonGUI;
	public GameObject carGUI;
	public Button fuelButton;
	public Button repairButton;
	public Button sellButton;
	public GameObject shopWindow;
	public GameObject rescueWindow;

	[HideInInspector]
	public PlayerCar currentPlayerCarInfo;
	[HideInInspector]
	public bool inDirt;

	/// <summary>
	/// Raised a frame after Start, once every script has started.
	/// </summary>
	public event Action CarChanged;

	private bool missionCompleted;
	private bool missionFinished;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		taskController.MissionCompleted += () => missionCompleted = true;
		taskController.Init();
		SetOffTrailersGUI();
		currentPlayerCarInfo = PlayerData.instance.playerCars[PlayerData.currentCar];
		currentPlayerCarInfo.current = true;
		StartCoroutine(RaiseCarChanged());
	}

	IEnumerator RaiseCarChanged()
	{
		yield return null;
		if (CarChanged != null)
			CarChanged();
	}

	/// <summary>
	/// The mission ends once it is done and the player is in its zone; CompleteMission raises
	/// MissionCompleted again, so it is called only once.
	/// </summary>
	void Update()
	{
		if (missionCompleted && !missionFinished && taskController.correct_zone)
		{
			missionFinished = true;
			taskController.CompleteMission();
		}
	}

	public void Play()
	{
		Time.timeScale = 1f;
	}

	public void Pause()
	{
		Time.timeScale = 0f;
	}

	public void Popup(string text)
	{
		popupInfo.Show(text);
	}

	public void SetFuelInteractionButton(bool active, string text, UnityAction onClick, bool interactable, bool hideOnClick)
	{
		SetInteractionButton(fuelButton, active, text, onClick, interactable, hideOnClick);
	}

	public void SetRepairInteractionButton(bool active, string text, UnityAction onClick, bool interactable, bool hideOnClick)
	{
		SetInteractionButton(repairButton, active, text, onClick, interactable, hideOnClick);
	}

	/// <summary>
	/// Shows or hides the button with its label, its click and its state; with hideOnClick the
	/// button goes away once it is used.
	/// </summary>
	private void SetInteractionButton(Button button, bool active, string text, UnityAction onClick, bool interactable, bool hideOnClick)
	{
		button.gameObject.SetActive(active);
		button.GetComponentInChildren<Text>(true).text = text;
		button.interactable = interactable;
		button.onClick.RemoveAllListeners();
		if (onClick != null)
			button.onClick.AddListener(onClick);
		if (hideOnClick)
			button.onClick.AddListener(() => button.gameObject.SetActive(false));
	}

	public void SetShop(bool active)
	{
		shopWindow.SetActive(active);
		if (active)
			Pause();
	}

	/// <summary>
	/// The goods bought in the shop are unloaded at the barn.
	/// </summary>
	public void SetHomeStore(ShopCargo cargo)
	{
		cargo.SeedsBought = false;
		cargo.FertilizerBought = false;
		taskController.DeliveredToHomeStore++;
		Popup("Your goods are stored in the barn");
	}

	public void SetSellButton(bool active, CargoContainer container)
	{
		sellButton.gameObject.SetActive(active);
		sellButton.onClick.RemoveAllListeners();
		if (!active)
			return;
		sellButton.onClick.AddListener(() =>
		{
			PlayerData.Gold += fieldsController.CountCargoValue(container);
			container.ContainerCapacity = 0;
			taskController.Sold++;
			sellButton.gameObject.SetActive(false);
		});
	}

	public void SetOnTrailersGUI(TraktorInstrumentType type)
	{
		switch (type)
		{
			case TraktorInstrumentType.Plow:
				individualPlowGUI.gameObject.SetActive(true);
				break;
			case TraktorInstrumentType.Seeder:
			case TraktorInstrumentType.ZGB_Seeder:
				individualSeederGUI.gameObject.SetActive(true);
				break;
			case TraktorInstrumentType.Fertilizer:
				individualFertilizerGUI.gameObject.SetActive(true);
				break;
			case TraktorInstrumentType.Harvester:
				individualHarvesterGUI.gameObject.SetActive(true);
				break;
		}
	}

	public void SetOffTrailersGUI()
	{
		individualPlowGUI.gameObject.SetActive(false);
		individualSeederGUI.gameObject.SetActive(false);
		individualFertilizerGUI.gameObject.SetActive(false);
		individualHarvesterGUI.gameObject.SetActive(false);
	}

	public void TurnOffCarsGUI()
	{
		carGUI.SetActive(false);
		SetOffTrailersGUI();
	}

	public void GameOver()
	{
		taskController.lose_screen.SetActive(true);
		TurnOffCarsGUI();
		Pause();
	}

	public void RescueButton()
	{
		rescueWindow.SetActive(true);
	}
}

/*
 * Lets the player hire a worker who moves the field one step forward for a set price. When the
 * player enters this object's PlayerTrigger, ShowDialog picks the step from the field's required
 * instrument, pauses the game and offers a deny/accept dialog. Accepting raises
 * PlayerStartedWorking, which runs a timed progress countdown. Afterwards every cell of the field
 * is set to the chosen state, the field counters and the player's gold are updated, and a finish
 * message appears. A blockWorker flag with timed unblocking keeps the dialog from reopening at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using MelveRel.Views.Tasks;
using EasyRoads3Dv3;

public class WorkerDialog : MonoBehaviour
{
	/// <summary>
	/// Charged per step, and also the minimum gold needed for the accept button to be enabled.
	/// </summary>
	[SerializeField] private int oneStepOfWorkPrice;

	[Header ("Billboad Materials with field State")]
	[SerializeField] private Material questionMarkMaterial;
	[SerializeField] private Material plowMarkMaterial;
	[SerializeField] private Material seedMarkMaterial;
	[SerializeField] private Material wetMarkMaterial;
	[SerializeField] private Material harviestMarkMaterial;
	[SerializeField] private Material srezaibotvuMarkMaterial;
	[SerializeField] private Material fertilizeMarkMaterial;

	[SerializeField][Header ("TextMesh References")] private TextMesh textMesh;
	[SerializeField] private TextMesh textMapMesh;

	[SerializeField][Header("Dialogs")] private WorkerDialogMessage dialogMessage;
	[SerializeField] private WorkerDialogMessage dialogFinishMessage;
	[SerializeField] private GameObject dialogHarviestFinishMessage;
		
	[SerializeField][Space(20)] private Field field;

	/// <summary>
	/// Set by WhatWillWorkerDo when the dialog opens and read by FinishWorkCoroutine, so the
	/// finished step is the one that was offered.
	/// </summary>
	private FieldState stateWhenWorkerFinish;

	private Sprite workSprite;

	private bool blockWorker;

	private PlayerTrigger player;

	private MeshRenderer workerMarkMeshRenderer;
	private SpriteRenderer workMarkSprite;
	private MeshRenderer textMeshRenderer;		
	private MeshRenderer textMapMeshRenderer;	

	private string firstPartOfMessage;

	public event Action PlayerStartedWorking;

	void Start ()
	{
		player = gameObject.GetComponent<PlayerTrigger> ();

		if (dialogMessage == null)
		{
			dialogMessage = FindObjectOfType<WorkerDialogMessage> ();
		}

		workerMarkMeshRenderer = transform.Find ("activeMarker").GetComponent<MeshRenderer>();
		workMarkSprite = transform.Find ("activeMarker").GetChild (0).gameObject.GetComponent<SpriteRenderer>();
		player.PlayerEntered += ShowDialog;
		blockWorker = false;
		// The component subscribes to its own event, so DoWork starts the progress countdown.
		PlayerStartedWorking += OnPlayerFinishWork;
		textMeshRenderer = textMesh.gameObject.GetComponent<MeshRenderer> ();
		textMapMeshRenderer = textMapMesh.gameObject.GetComponent<MeshRenderer> ();
		textMeshRenderer.enabled = false;
		textMapMeshRenderer.enabled = false;
	}

	private void OnPlayerFinishWork()
	{
		StartCoroutine (FinishWorkCoroutine ());
	}

	private IEnumerator FinishWorkCoroutine()
	{
		textMeshRenderer.enabled = true;
		textMapMeshRenderer.enabled = true;
		textMesh.text = "0%";
		textMapMesh.text = textMesh.text;

		Transform  playerCameraTr;

		if (Camera.main != null)
		{
			playerCameraTr =  Camera.main.transform;
		}
		else
		{
			// Falls back to an object tagged FPC when there is no main camera.
			playerCameraTr = GameObject.FindGameObjectWithTag ("FPC").gameObject.transform;
		}

		textMesh.transform.LookAt(playerCameraTr);
		// Shows 0%, then after each second 0, 10 … 90 percent; with the final one-second wait, the
		// work takes eleven seconds, inside the twelve-second block set on accept.
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds (1);
			textMesh.transform.LookAt(playerCameraTr); 
			textMesh.text = (i * 10) + "%";
			textMapMesh.text = textMesh.text;
		}

		yield return new WaitForSeconds (1);

		GameManager.instance.fieldsController.SetAllCellsTo (field.name, stateWhenWorkerFinish, Agriculture.Wheat);

		SetFieldCounter(stateWhenWorkerFinish);

		Debug.Log (stateWhenWorkerFinish);

		// Harvest (Raw) pays the player 250; every other step costs oneStepOfWorkPrice.
		if (stateWhenWorkerFinish != FieldState.Raw)
		{
			PlayerData.Gold = PlayerData.Gold - oneStepOfWorkPrice;
		}
		else
		{
			PlayerData.Gold = PlayerData.Gold + 250;
		}
		GameManager.instance.Pause ();
		string firstPartOfFinishMessage = GetMessage ();
		dialogFinishMessage.ShowMoneyMessage (false);
		if (stateWhenWorkerFinish != FieldState.Raw)
		{
			dialogFinishMessage.ShowMessage (firstPartOfFinishMessage, "and earned " + oneStepOfWorkPrice, string.Empty, () => { GameManager.instance.Play ();}, () => {GameManager.instance.Play ();}, false, false, workSprite, null, false);
		}
		else
		{
			dialogHarviestFinishMessage.SetActive (true);
		}
		SetGUI (questionMarkMaterial, null);

		textMeshRenderer.enabled = false;
		textMapMeshRenderer.enabled = false;
	}

	private string GetMessage()
	{
		switch (stateWhenWorkerFinish)
		{
			case FieldState.Plowed:
				return "Worker has plowed the field ";
			case FieldState.Wet:
				return " Worker has poured the field ";
			case FieldState.Fertilized:
				return "Worker has bought fertilizers, fertilized the field ";
			case FieldState.Seeded:
				return "Worker has bought seeds, sowed the field ";
			
			case FieldState.ReadyToBeDig:
				return  "Worker has cut haulm ";
			case FieldState.ReadyToBeHarvested:
				return  "Worker has harvest the field ";
			default:
				return "Worker has bought all necessary things, completed ";
		}
	}
	
	private void ShowDialog()
	{
		if (blockWorker)
		{
			return;
		}
		Debug.Log ("Show!!");
		// Accept is enabled and the short-of-money note hidden only when gold covers the price.
		bool acceptInteractable = PlayerData.Gold >= oneStepOfWorkPrice;
		if (acceptInteractable)
		{
			dialogMessage.ShowMoneyMessage (false);
		}
		else
		{
			dialogMessage.ShowMoneyMessage (true);
		}

		GameManager.instance.Pause ();

		// Must run before ShowMessage, because it sets firstPartOfMessage, workSprite and the
		// markers.
		stateWhenWorkerFinish = WhatWillWorkerDo ();

		dialogMessage.ShowMessage (firstPartOfMessage, " this field for " + oneStepOfWorkPrice, "?",
		() =>
		{
			GameManager.instance.Play ();

			// Deny resets the marker and starts a one-second block alongside the three-second one
			// started below; whichever timer ends first clears the flag.
			SetGUI (questionMarkMaterial, null);
			blockWorker = true;
			StartCoroutine (UnblockWorker (1.0f));
		},
		() =>
		{
			Debug.Log ("Accept");
			GameManager.instance.Play ();
			blockWorker = true;
			// Stops pending unblock timers, including the three-second one, so only the
			// twelve-second block applies; it runs before DoWork so the countdown DoWork starts is
			// not stopped.
			StopAllCoroutines ();
			StartCoroutine (UnblockWorker (12.0f));
			DoWork ();
			GameManager.instance.taskController.IncrementItem(ItemType.WorkerHired, 1);
		},
		true, acceptInteractable, workSprite, null);
		// Blocks re-entry for three seconds while the dialog is open.
		blockWorker = true;
		StartCoroutine (UnblockWorker (3.0f));
	}

	private void SetGUI(Material markNearWorker, Sprite markOnMap)
    {
		workerMarkMeshRenderer.material = markNearWorker;
		workMarkSprite.sprite = markOnMap;
	}

	private void DoWork()
    {
		if (PlayerStartedWorking != null)
        {
			PlayerStartedWorking ();
		}
	}

	private IEnumerator UnblockWorker(float time)
    {
		yield return new WaitForSeconds (time);
		blockWorker = false;
	}

	private void SetFieldCounter(FieldState stateWhenWorkerFinish)
	{
		field.Raw = 0;
		field.HarvestedCells = 0;
		field.SowedCells = 0;
		field.PlowedCells = 0;
		field.FertilizedCells = 0;
		field.WateredCells = 0;
		field.BotvaCells = 0;
		
		// Total cell count of the two-dimensional grid, e.g. 10 by 8 gives 80; after all counters
		// are zeroed, it goes to the one counter matching the finished state.
		int fieldLength = field.fieldCells.GetLength (0) * field.fieldCells.GetLength (1);

		switch (stateWhenWorkerFinish)
		{
			case FieldState.Plowed:
				field.PlowedCells = fieldLength;
				break;
			case FieldState.Seeded:
				field.SowedCells = fieldLength;
				break;
			case FieldState.Wet:
				field.WateredCells = fieldLength;
				break;
			case FieldState.Fertilized:
				field.FertilizedCells = fieldLength;
				break;
			case FieldState.ReadyToBeHarvested:
				field.FertilizedCells = fieldLength;
				break;
			case FieldState.ReadyToBeDig:
				field.BotvaCells = fieldLength;
				break;
			case FieldState.Raw:
				field.HarvestedCells = fieldLength;
				break;
		}
	
	}

	private FieldState WhatWillWorkerDo()
	{
		switch (field.fieldRequiresInstrument)
		{
			case TraktorInstrumentType.Plow:
				workSprite = field.plowSprite;
				SetGUI (plowMarkMaterial, field.plowSprite);
				firstPartOfMessage = "Plow ";
				return FieldState.Plowed;
			case TraktorInstrumentType.Seeder:
				workSprite = field.seedSprite;
				SetGUI (seedMarkMaterial, field.seedSprite);
				firstPartOfMessage = "Sow ";
				return FieldState.Seeded;
			case TraktorInstrumentType.Sprinkler:
				workSprite = field.wetSprite;
				SetGUI (wetMarkMaterial, field.wetSprite);
				firstPartOfMessage = "Pour ";
				return FieldState.Wet;
			case TraktorInstrumentType.Fertilizer:
				workSprite = field.fertilizeSprite;
				SetGUI (fertilizeMarkMaterial, field.fertilizeSprite);
				firstPartOfMessage = "Fertilize ";
				return FieldState.ReadyToBeHarvested;
			case TraktorInstrumentType.srezalkaBotvi:
				workSprite = field.botvaSprite;
				SetGUI (srezaibotvuMarkMaterial, field.botvaSprite );
				firstPartOfMessage = "Cut potatoes ";
				return FieldState.ReadyToBeDig;
			case TraktorInstrumentType.Harvester:
				workSprite = field.harviestSprite;
				SetGUI (harviestMarkMaterial, field.harviestSprite);
				firstPartOfMessage = "Harvest the crop ";
				return FieldState.Raw;
		}
		// An instrument type with no case returns Raw, leaving the previous sprite, markers and
		// message text in place.
		return FieldState.Raw;
	}
}

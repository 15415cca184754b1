/*
 * Checks, one at a time, the rules behind the jobs: when a field changes stage, how loads run out
 * or fill up, how each campaign level sets up the world, and how task counters, timers, the
 * worker, service points, popups and saves behave. Each test starts a fresh game with Farm.Start.
 * Many then jump the world straight to a state with SetAllCellsTo, SetFieldRequirement or a
 * written capacity, so only the rule under test is played out. A quit followed by Farm.Start with
 * the same folder plays a restart that reads the save back.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests
{
	/// <summary>
	/// Read after each Farm.Start, since every start replaces GameManager.instance.
	/// </summary>
	static TaskController Tasks => GameManager.instance.taskController;

	/// <summary>
	/// Returns the player's first trailer of the given type; First throws if there is none.
	/// </summary>
	static PlayerTrailer Trailer(TraktorInstrumentType type) => PlayerData.instance.playerTrailers.First(t => t.type == type);

	[Fact]
	public void FieldChangesStageOnlyWhenEveryCellIsDone()
	{
		var game = Farm.Start();
		var field = Farm.Field;

		// Stopping at z 38 plows 5 cells and the field still wants the plow; only the full pass to
		// z 55 moves it on to the seeder and resets PlowedCells to 0.
		game.Hitch("Plow");
		game.Run("move -1 25");
		game.Run("move -1 38");
		Assert.Equal(5, Farm.Count(FieldState.Plowed));
		Assert.Equal(TraktorInstrumentType.Plow, field.fieldRequiresInstrument);
		game.Run("move -1 55");
		Assert.Equal(TraktorInstrumentType.Seeder, field.fieldRequiresInstrument);
		Assert.Equal(0, field.PlowedCells);
	}

	[Fact]
	public void RestoredFieldShowsTheMarkerOfItsStage()
	{
		var game = Farm.Start();
		var folder = Application.persistentDataPath;
		// Two fields in different stages are saved by quitting, to check that each restored field
		// picks its own marker and instrument.
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.Fertilized);
		GameManager.instance.fieldsController.SetAllCellsTo("Field2", FieldState.ReadyToBeHarvested);
		game.Run("quit");

		Farm.Start(folder: folder);
		var field2 = Farm.Find<Field>("Field2");
		Assert.Equal("haulm", Farm.Field.transform.Find("MapMark").GetComponent<SpriteRenderer>().sprite.name);
		// A Fertilized field wants srezalkaBotvi and shows the haulm sprite; a field ready for
		// harvest wants the Harvester and hides its active marker.
		Assert.Equal(TraktorInstrumentType.srezalkaBotvi, Farm.Field.fieldRequiresInstrument);
		Assert.Equal("harvest", field2.transform.Find("MapMark").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(TraktorInstrumentType.Harvester, field2.fieldRequiresInstrument);
		Assert.False(field2.marker.activeSelf);
		Assert.Contains(Farm.Field.fieldInfo, PlayerData.instance.fieldInfos);
	}

	[Fact]
	public void EmptyFertilizerAndFullHarvesterStopTheirWork()
	{
		var game = Farm.Start();
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.Plowed);
		// A load of 10 fertilizes exactly 10 cells before the machine reports empty.
		Trailer(TraktorInstrumentType.Fertilizer).Capacity = 10;

		game.Hitch("Fertilizer");
		game.Run("click FertilizeButton");
		game.WorkField();
		Assert.Equal(10, Farm.Count(FieldState.Fertilized));
		Assert.Equal("0%", Farm.Text("FertilizerPercentage"));
		Assert.Equal("Your fertilizer machine is empty. Buy some fertilizers.", Farm.Text("PopupText"));

		game.Run("click PlugButton");
		// The 3-second wait lets the empty-fertilizer popup go before the harvester's popup is
		// checked.
		game.Run("wait 3");
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.ReadyToBeDig);
		game.Hitch("Harvester");
		// A harvester maximum of 5 stops the harvest with 20 cells still ReadyToBeDig.
		GameManager.instance.currentPlayerCarInfo.MaxCapacity = 5;
		game.WorkField();
		Assert.Equal(20, Farm.Count(FieldState.ReadyToBeDig));
		Assert.Equal("Your harvester is Full", Farm.Text("PopupText"));
	}

	[Fact]
	public void EmptyMessageWaitsTenSecondsBeforeItShowsAgain()
	{
		var game = Farm.Start();
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.Fertilized);
		// Five seeds run out during the pass, which shows the empty popup.
		Trailer(TraktorInstrumentType.Seeder).Capacity = 5;
		game.Hitch("Seeder");
		game.Run("click SeedButton");
		game.Run("wait 2");
		game.WorkField();
		Assert.True(Farm.Shown("Popup"));

		// Three seconds later the popup has gone and a fresh empty report is held back; 8 seconds
		// after that, 11 in all, the same report shows it again.
		game.Run("wait 3");
		Trailer(TraktorInstrumentType.Seeder).Capacity = 0;
		GameManager.instance.fieldsController.Seeded(0);
		Assert.False(Farm.Shown("Popup"));
		game.Run("wait 8");
		GameManager.instance.fieldsController.Seeded(0);
		Assert.True(Farm.Shown("Popup"));
	}

	[Fact]
	public void CargoIsWorthItsShareAndCannotPassItsMaximum()
	{
		var game = Farm.Start();
		var cargo = Farm.Find<CargoContainer>("Cargo");
		var fields = GameManager.instance.fieldsController;

		// The cargo's value grows with its load: 0 is worth 0, 1000 is worth 170 and 3000 is worth
		// 600. Writing 3001 is held at the 3000 maximum and shows the full-trailer popup.
		Assert.Equal(0, fields.CountCargoValue(cargo));
		cargo.ContainerCapacity = 1000;
		Assert.Equal(170, fields.CountCargoValue(cargo));
		Assert.True(Farm.Shown("CargoLevel"));
		cargo.ContainerCapacity = 3000;
		Assert.Equal(600, fields.CountCargoValue(cargo));
		cargo.ContainerCapacity = 3001;
		Assert.Equal(3000, cargo.ContainerCapacity);
		Assert.Equal("Trailer is full!", Farm.Text("PopupText"));
	}

	[Theory]
	[InlineData(1, "Plowed Fertilizer seeds 3000 fertilizer 3000 cargo 0 fuel 100 durability 100")]
	[InlineData(2, "Fertilized Seeder seeds 3000 fertilizer 3000 cargo 0 fuel 100 durability 100")]
	[InlineData(3, "Seeded Sprinkler seeds 3000 fertilizer 3000 cargo 0 fuel 100 durability 100")]
	[InlineData(4, "ReadyToBeHarvested srezalkaBotvi seeds 3000 fertilizer 3000 cargo 0 fuel 100 durability 100")]
	[InlineData(6, "ReadyToBeDig Harvester seeds 3000 fertilizer 3000 cargo 0 fuel 100 durability 100")]
	[InlineData(7, "Raw Bandit750_Container seeds 3000 fertilizer 3000 cargo 2500 fuel 100 durability 100")]
	[InlineData(8, "Raw Plow seeds 0 fertilizer 3000 cargo 0 fuel 100 durability 100")]
	[InlineData(9, "Plowed Bandit750_Container seeds 3000 fertilizer 0 cargo 0 fuel 100 durability 100")]
	[InlineData(11, "Raw Plow seeds 3000 fertilizer 3000 cargo 0 fuel 20 durability 100")]
	[InlineData(12, "Raw Plow seeds 3000 fertilizer 3000 cargo 0 fuel 100 durability 20")]
	public void EachMissionPreparesTheWorldForItsAction(int level, string world)
	{
		Farm.Start(GameRegime.CampaignMode, level);

		// Joins the field's distinct states, its required instrument, both loads, cargo, fuel and
		// durability into one line, so each row reads as a level's starting world. Level 8 starts
		// with no seeds, 9 with no fertilizer, 11 with 20 fuel and 12 with 20 durability.
		Assert.Equal(world, string.Join(" ", Farm.Cells(Farm.Field)) + " " + Farm.Field.fieldRequiresInstrument
			+ " seeds " + Trailer(TraktorInstrumentType.Seeder).Capacity + " fertilizer " + Trailer(TraktorInstrumentType.Fertilizer).Capacity
			+ " cargo " + Farm.Find<CargoContainer>("Cargo").ContainerCapacity + " fuel " + PlayerData.Fuel + " durability " + PlayerData.Durability);
	}

	[Fact]
	public void IncrementItemCountsTheListedActions()
	{
		Farm.Start();
		var counted = new System.Collections.Generic.List<ItemType>();
		// ItemIncremented reports each item that IncrementItem counts, so the list shows which
		// types are counted.
		Tasks.ItemIncremented += counted.Add;

		foreach (ItemType item in Enum.GetValues(typeof(ItemType)))
		{
			Tasks.IncrementItem(item, 2);
		}
		// Every item type except No and Dig is counted, each by the amount of 2.
		Assert.Equal(Enum.GetValues(typeof(ItemType)).Cast<ItemType>().Except(new[] { ItemType.No, ItemType.Dig }), counted);
		Assert.Equal(new[] { 2, 2, 2, 2 }, new[] { Tasks.Harvested, Tasks.Sold, Tasks.FieldBought, Tasks.WorkerHired });
		// ResetTaskCounters sets Harvested and Plowed to 0 but leaves Watered at 2.
		Tasks.ResetTaskCounters();
		Assert.Equal(new[] { 0, 0, 2 }, new[] { Tasks.Harvested, Tasks.Plowed, Tasks.Watered });
	}

	[Fact]
	public void MissionEndsOnlyInItsZone()
	{
		// In level 11 the refuel count alone does not win; the win comes only on entering the
		// mission's zone through the lane at x -80, which also turns the arrow off.
		var game = Farm.Start(GameRegime.CampaignMode, 11);
		var arrow = Tasks.arrow.gameObject;

		Assert.True(arrow.activeSelf);
		Tasks.IncrementItem(ItemType.Refuel);
		game.Run("wait 0.1");
		Assert.False(Farm.Shown("WinScreen"));
		game.Run("move -80 -20");
		game.Run("move -80 -35");
		Assert.True(Tasks.correct_zone);
		Assert.False(arrow.activeSelf);
		Assert.True(Farm.Shown("WinScreen"));
	}

	[Fact]
	public void CompletingTheNewestLevelBelow30RaisesTheHighestAndSavesIt()
	{
		Farm.Start(GameRegime.CampaignMode, 1);
		// Completing level 1 raises highestLevel to 2 and writes it to playerDatav0_2.dat, which
		// is read back here with BinaryFormatter.
		Tasks.CompleteMission();
		Assert.Equal(2, PlayerData.highestLevel);
		using (var file = File.OpenRead(Application.persistentDataPath + "/playerDatav0_2.dat"))
		{
			Assert.Equal(2, ((GameData)new BinaryFormatter().Deserialize(file)).highestLevel);
		}

		// Replaying level 0 in the same folder loads 2, and completing level 0 does not lower it.
		Farm.Start(GameRegime.CampaignMode, 0, Application.persistentDataPath);
		Assert.Equal(2, PlayerData.highestLevel);
		Tasks.CompleteMission();
		Assert.Equal(2, PlayerData.highestLevel);
		// At level 30, completing the mission leaves highestLevel at 30.
		PlayerData.missionLevel = PlayerData.highestLevel = 30;
		Tasks.CompleteMission();
		Assert.Equal(30, PlayerData.highestLevel);
	}

	[Fact]
	public void TimerEndsTheGameUnlessTheMissionIsDone()
	{
		// Level 12 runs a one-minute timer: it reads 00:59 after 1.2 seconds, and once it runs out
		// the lose screen appears and time stops.
		var game = Farm.Start(GameRegime.CampaignMode, 12);
		Assert.Equal("01:00", Farm.Text("TimerText"));
		game.Run("wait 1.2");
		Assert.Equal("00:59", Farm.Text("TimerText"));
		game.Run("wait 60");
		Assert.True(Farm.Shown("LoseScreen"));
		Assert.Equal(0, Time.timeScale);

		game = Farm.Start(GameRegime.CampaignMode, 12);
		// Doing the mission's repair first stops the timer, so 61 seconds later there is no lose
		// screen and the timer is hidden.
		Tasks.IncrementItem(ItemType.Repaired);
		game.Run("wait 61");
		Assert.False(Farm.Shown("LoseScreen"));
		Assert.False(Farm.Shown("Timer"));
	}

	[Fact]
	public void WorkerChargesForAStepPaysForTheHarvestAndNeedsGold()
	{
		var game = Farm.Start();
		// With the field set to need the harvester, the worker harvests it back to Raw and the
		// player ends with 650 gold.
		GameManager.instance.fieldsController.SetFieldRequirement(TraktorInstrumentType.Harvester);
		game.MeetWorker();
		Assert.Equal("Harvest the crop ", Farm.Text("WorkerDialogText1"));
		game.Run("click AcceptButton");
		game.Run("wait 12");
		Assert.Equal(650, PlayerData.Gold);
		Assert.Equal(new[] { FieldState.Raw }, Farm.Cells(Farm.Field));
		Assert.True(Farm.Shown("HarvestFinishMessage"));
		game.Run("click HarvestOkButton");

		game = Farm.Start();
		GameManager.instance.fieldsController.SetFieldRequirement(TraktorInstrumentType.Fertilizer);
		game.MeetWorker();
		// Denying closes the dialog and restores time; driving out and back in, with a second's
		// wait, brings the dialog back so the offer can be accepted.
		game.Run("click DenyButton");
		Assert.False(Farm.Shown("WorkerDialog"));
		Assert.Equal(1, Time.timeScale);
		game.Run("move -20 20");
		game.Run("wait 1");
		game.Run("move -20 38");
		game.Run("click AcceptButton");
		game.Run("wait 12");
		// After the fertilizing step the field is ReadyToBeHarvested and the gold is 300.
		Assert.Equal(new[] { FieldState.ReadyToBeHarvested }, Farm.Cells(Farm.Field));
		Assert.Equal(300, PlayerData.Gold);

		game = Farm.Start();
		// With 50 gold the accept button is not interactable and the money message shows.
		PlayerData.Gold = 50;
		game.MeetWorker();
		Assert.Equal("AcceptButton is not interactable", game.Run("click AcceptButton"));
		Assert.True(Farm.Shown("MoneyMessage"));
	}

	[Fact]
	public void ServiceIsOfferedBelow80PercentAndPaidWithEnoughGold()
	{
		// Level 12 starts with durability at 20, so the repair point is highlighted, while the
		// refilling point, with a full tank, is not.
		var game = Farm.Start(GameRegime.CampaignMode, 12);
		Assert.True(Farm.Find("Repairing").transform.Find("Highlight").gameObject.activeSelf);
		Assert.False(Farm.Find("Refilling").transform.Find("Highlight").gameObject.activeSelf);
		game.Run("wait 1");
		game.Visit("Repairing");
		game.Run("click RepairButton");
		Assert.Equal(100, PlayerData.Durability);
		// The gold is the 2400 of a campaign start, less CarInteraction.repairValue, plus the
		// mission reward of 100.
		Assert.Equal(2400 - CarInteraction.repairValue + 100, PlayerData.Gold);

		game = Farm.Start();
		// At 85 fuel the refilling point refuses. At 70 it offers FuelButton, but with 60 gold the
		// button is not interactable, and backing out hides it.
		PlayerData.Fuel = 85;
		game.Visit("Refilling");
		Assert.Equal("You don't need to refill", Farm.Text("PopupText"));
		game.Run("move -80 -20");
		PlayerData.Fuel = 70;
		PlayerData.Gold = 60;
		game.Run("move -80 -40");
		Assert.Equal("FuelButton is not interactable", game.Run("click FuelButton"));
		game.Run("move -80 -20");
		Assert.False(Farm.Shown("FuelButton"));
	}

	[Fact]
	public void LoadedSaveKeepsTheTankAndDurabilityMaximums()
	{
		var game = Farm.Start();
		var folder = Application.persistentDataPath;
		game.Run("quit");

		game = Farm.Start(folder: folder);
		Assert.Equal(100, PlayerData.MaxFuel);
		Assert.Equal(100, PlayerData.MaxDurability);
		game.Run("menu PlayerData Make fuel tank empty");
		game.Visit("Refilling");
		Assert.True(Farm.Shown("FuelButton"));
	}

	[Fact]
	public void FullTrailerTakesNoGrainFromTheHarvester()
	{
		var game = Farm.Start();
		var car = GameManager.instance.currentPlayerCarInfo;
		// The trailer has room for only 10 more, so 10 of the car's 25 units move across and 15
		// stay; the trailer reaches 3000 and reports full.
		Trailer(TraktorInstrumentType.Bandit750_Container).Capacity = 2990;

		game.Hitch("Harvester");
		car.Capacity = 25;
		game.Run("move 74 -5");
		game.Run("move 74 3");
		game.Run("wait 10");
		Assert.Equal(15, car.Capacity);
		Assert.Equal(3000, Farm.Find<CargoContainer>("Cargo").ContainerCapacity);
		Assert.Equal(10, Tasks.LoadedInContainer);
		Assert.Equal("Trailer is full!", Farm.Text("PopupText"));
	}

	[Fact]
	public void FertilizingReportsAFieldChange()
	{
		var game = Farm.Start();
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.Plowed);
		int reports = 0;
		// The listener counts only fertilizer reports: none on hitching and 25 over the pass.
		GameManager.instance.fieldsController.FieldChangedByVehicle += type => reports += type == TraktorInstrumentType.Fertilizer ? 1 : 0;

		game.Hitch("Fertilizer");
		Assert.Equal(0, reports);
		game.Run("click FertilizeButton");
		game.WorkField();
		Assert.Equal(25, reports);
	}

	[Fact]
	public void PopupIgnoresASecondShowAndCanShowWhilePaused()
	{
		var game = Farm.Start();
		var popup = GameManager.instance.popupInfo;

		// While one popup is up, a second Show is dropped; the first hides within 2.5 seconds.
		popup.Show("first");
		popup.Show("second");
		Assert.Equal("first", Farm.Text("PopupText"));
		game.Run("wait 2.5");
		Assert.False(Farm.Shown("Popup"));

		// After Pause, a normal popup stays up through 3 seconds of waiting, while
		// ShowTimeIndependent replaces its text and hides within 1.5 seconds.
		GameManager.instance.Pause();
		popup.Show("paused");
		game.Run("wait 3");
		Assert.True(Farm.Shown("Popup"));
		popup.ShowTimeIndependent("independent");
		Assert.Equal("independent", Farm.Text("PopupText"));
		game.Run("wait 1.5");
		Assert.False(Farm.Shown("Popup"));
	}

	[Fact]
	public void LevelObjectsTextsAndThePlayerCanvasFollowTheirState()
	{
		Farm.Start();
		// Free ride shows its own sign and LevelSign0; ShowText with an empty string hides the
		// mission text.
		Assert.True(Farm.Shown("FreeRideSign") && Farm.Shown("LevelSign0"));
		Farm.Find<TextManager>("TextManager").ShowText("");
		Assert.False(Farm.Shown("MissionText"));

		// PlayerCanvas follows whether the first-person controller is active, and turning the
		// controller off also disables its joystick.
		var firstPerson = Farm.Find("Walker").transform.Find("FirstPersonController").gameObject;
		firstPerson.SetActive(true);
		Assert.True(Farm.Shown("PlayerCanvas"));
		firstPerson.SetActive(false);
		Assert.False(Farm.Shown("PlayerCanvas"));
		Assert.False(firstPerson.GetComponent<FirstPersonControllerGUI>().joystick.enabled);

		// Campaign level 4 shows its own level sign and neither free-ride sign.
		Farm.Start(GameRegime.CampaignMode, 4);
		Assert.False(Farm.Shown("FreeRideSign") || Farm.Shown("LevelSign0"));
		Assert.True(Farm.Shown("LevelSign4"));
	}

	[Fact]
	public void RateUsTutorialAndSteeringFollowThePlayer()
	{
		var game = Farm.Start();
		var folder = Application.persistentDataPath;
		// Console output is captured to count the rate-us prompts: six increments print Rate us
		// three times.
		var output = new StringWriter();
		var console = Console.Out;
		Console.SetOut(output);
		for (int i = 0; i < 6; i++)
		{
			PlayerData.instance.IncrementRateUsCounterInFreeRideMode();
		}
		Console.SetOut(console);
		Assert.Equal(3, output.ToString().Split("Rate us").Length - 1);
		// The steering type survives a quit and a restart in the same folder.
		PlayerData.instance.SetSteeringType(2);
		game.Run("quit");
		Farm.Start(folder: folder);
		Assert.Equal(2, PlayerData.steeringType);

		// In the career regime the free-ride rate-us counter stays at 0.
		Farm.Start(GameRegime.CareerRegime, 1);
		PlayerData.instance.IncrementRateUsCounterInFreeRideMode();
		Assert.Equal(0, PlayerData.ShowRateUsConuter);
		int events = 0;
		// For two calls TutorialCompleted raises its event once, and then the level's mission text
		// shows.
		PlayerData.TutorialComplitedEvent += () => events++;
		Assert.False(Farm.Shown("CareerMissionText"));
		PlayerData.instance.TutorialCompleted();
		PlayerData.instance.TutorialCompleted();
		Assert.Equal(1, events);
		Assert.Equal("Fertilize the plowed field.", Farm.Text("CareerMissionTextLabel"));
	}
}

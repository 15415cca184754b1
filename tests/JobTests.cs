/*
 * Plays each job of the game from start to finish, through Farm.Start and text commands such as
 * move, click, wait, goto, menu and quit, then checks the world by looking up objects by name.
 * Farm.Start clears every writable static and gives each run a fresh save folder, so each test
 * reads PlayerData and GameManager.instance as if the process had just begun. Because those
 * statics are shared, the assembly runs tests one at a time. Tests that pass a folder back in are
 * checking what a quit left on disk. The movement helpers each make two moves: the first lines the
 * tractor up, and the second arrives.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One short test a job of the game, played through the start's scene and the player's commands.
/// </summary>
public class JobTests
{
	[Fact]
	public void StartChoosesTheCarAndSetsUpTheMission()
	{
		// Level 3 is the watering mission: its field starts seeded and wants the sprinkler.
		var game = Farm.Start(GameRegime.CampaignMode, 3);

		var tasks = GameManager.instance.taskController;
		Assert.Same(tasks.tasks[3], tasks.currentTask);
		Assert.Equal("Water the sown field.", Farm.Text("CareerMissionTextLabel"));
		Assert.Equal(new[] { FieldState.Seeded }, Farm.Cells(Farm.Field));
		Assert.Equal(TraktorInstrumentType.Sprinkler, Farm.Field.fieldRequiresInstrument);
		Assert.True(Farm.Shown("LevelSign3"));
		Assert.Same(PlayerData.instance.playerCars[0], GameManager.instance.currentPlayerCarInfo);
		Assert.True(GameManager.instance.currentPlayerCarInfo.current);
		// Gold starts at 400 and reaches 2400 within about a second of play, a rise of 2000 that
		// the later campaign figures build on.
		Assert.Equal(400, PlayerData.Gold);
		game.Run("wait 1.1");
		Assert.Equal(2400, PlayerData.Gold);
	}

	[Fact]
	public void FieldWorkTakesTheBoughtFieldThroughEveryStage()
	{
		// Free ride with no level, where Field is the player's own field and Field2 stays raw
		// throughout.
		var game = Farm.Start();
		var field = Farm.Field;
		// The marker's sprite name shows which stage the field is waiting for next.
		var marker = field.transform.Find("activeMarker").GetComponent<SpriteRenderer>();

		game.Hitch("Plow");
		game.WorkField();
		Assert.Equal(new[] { FieldState.Plowed }, Farm.Cells(field));
		Assert.Equal(TraktorInstrumentType.Seeder, field.fieldRequiresInstrument);
		Assert.Equal("seed", marker.sprite.name);
		Assert.Equal(new[] { FieldState.Raw }, Farm.Cells(Farm.Find<Field>("Field2")));

		// Every stage unhitches the previous implement before hitching the next one.
		game.Run("click PlugButton");
		game.Hitch("Fertilizer");
		// Hitching the fertilizer alone does nothing; it works only after FertilizeButton turns it
		// on.
		game.Run("click FertilizeButton");
		game.WorkField();
		Assert.Equal(new[] { FieldState.Fertilized }, Farm.Cells(field));
		Assert.Equal("haulm", marker.sprite.name);

		game.Run("click PlugButton");
		game.Hitch("Seeder");
		game.Run("click SeedButton");
		// The seeder's trigger collider comes on about 1.5 seconds after SeedButton, so the pass
		// waits 2 seconds first.
		game.Run("wait 2");
		game.WorkField();
		Assert.Equal(new[] { FieldState.Seeded }, Farm.Cells(field));
		Assert.Equal(TraktorInstrumentType.Sprinkler, field.fieldRequiresInstrument);

		game.Run("click PlugButton");
		game.Hitch("Sprinkler");
		game.WorkField();
		Assert.Equal(TraktorInstrumentType.Fertilizer, field.fieldRequiresInstrument);
		game.Run("wait 42");
		Assert.Equal(new[] { FieldState.ReadyToBeHarvested }, Farm.Cells(field));
		Assert.Equal(1, field.fieldCells[0, 0].wheatGrass.transform.localScale.y);

		game.Run("click PlugButton");
		game.Hitch("HaulmCutter");
		game.WorkField();
		Assert.Equal(new[] { FieldState.ReadyToBeDig }, Farm.Cells(field));

		game.Run("click PlugButton");
		game.Hitch("Harvester");
		game.WorkField();
		Assert.Equal(new[] { FieldState.Raw }, Farm.Cells(field));
		// After the harvester pass the car holds 25, and the field is back to Raw, waiting for the
		// plow.
		Assert.Equal(25, GameManager.instance.currentPlayerCarInfo.Capacity);
		Assert.Equal(TraktorInstrumentType.Plow, field.fieldRequiresInstrument);
		Assert.Equal("raw", marker.sprite.name);
	}

	[Fact]
	public void HitchingNeedsTheTractorNearAndFacingTheImplement()
	{
		var game = Farm.Start(GameRegime.CampaignMode, 1);
		// This zone checker is built by hand with only a HighlightTrailer child, and
		// TrailerZoneChecker still switches the highlight on within 0.2 seconds.
		var bareChecker = new GameObject("BareChecker");
		bareChecker.transform.SetParent(Farm.Find("Fertilizer").transform);
		new GameObject("HighlightTrailer").transform.SetParent(bareChecker.transform);
		bareChecker.AddComponent<TrailerZoneChecker>();
		game.Run("wait 0.2");
		Assert.True(bareChecker.transform.Find("HighlightTrailer").gameObject.activeSelf);

		Assert.True(Farm.Find("Fertilizer").transform.Find("ZoneChecker/HighlightTrailer").gameObject.activeSelf);
		Assert.False(Farm.Find("Plow").transform.Find("ZoneChecker/HighlightTrailer").gameObject.activeSelf);
		// This reaches the implement row by moving along x rather than from the south as Hitch
		// does, and no PlugButton appears.
		game.Run("move 0 3");
		game.Run("move 19 3");
		Assert.False(Farm.Shown("PlugButton"));

		game.Hitch("Plow");
		Assert.Equal(TraktorInstrumentType.Plow, GameManager.instance.fieldsController.currentInstrument.type);
		Assert.True(Farm.Shown("PlowButton"));
		// Once hitched, the plow follows: a move to z 20 leaves it at z 17, three units behind.
		// After unhitching, driving on to z 30 leaves it where it was.
		game.Run("move 20 20");
		Assert.Equal(17, Farm.Find("Plow").transform.position.z, 3);

		game.Run("click PlugButton");
		// Unhitching clears the controller's current instrument and hides the plow's controls.
		Assert.Null(GameManager.instance.fieldsController.currentInstrument);
		Assert.False(Farm.Shown("PlowGUI"));
		game.Run("move 20 30");
		Assert.Equal(17, Farm.Find("Plow").transform.position.z, 3);
	}

	[Fact]
	public void ImplementButtonsSwitchTheWorkAndUnhitchingSwitchesItOff()
	{
		var game = Farm.Start();
		// The plow's Animator Active flag and the trigger colliders on the seeder and fertilizer
		// show whether each implement is working.
		var plow = Farm.Find<Animator>("Plow");
		var seederTrigger = Farm.Find<Transform>("Seeder").GetComponents<Collider>().Single(c => c.isTrigger);
		var fertilizerTrigger = Farm.Find<Transform>("Fertilizer").GetComponents<Collider>().Single(c => c.isTrigger);

		game.Hitch("Plow");
		var plowButton = Farm.Find<Image>("PlowButton");
		// PlowButton starts the work and swaps its sprite from work to drive; unhitching stops the
		// plow and puts the work sprite back.
		game.Run("click PlowButton");
		Assert.True(plow.GetBool("Active"));
		Assert.Equal("drive", plowButton.overrideSprite.name);
		game.Run("click PlugButton");
		Assert.False(plow.GetBool("Active"));
		Assert.Equal("work", plowButton.overrideSprite.name);

		game.Hitch("Seeder");
		game.Run("click SeedButton");
		Assert.False(seederTrigger.enabled);
		// The seeder's trigger is still off right after the click and on 1.5 seconds later; after
		// unhitching it is off again by the next 1.5 seconds.
		game.Run("wait 1.5");
		Assert.True(seederTrigger.enabled);
		game.Run("click PlugButton");
		game.Run("wait 1.5");
		Assert.False(seederTrigger.enabled);

		game.Hitch("Fertilizer");
		// The fertilizer's trigger follows its button at once, and a second click turns it off.
		game.Run("click FertilizeButton");
		Assert.True(fertilizerTrigger.enabled);
		game.Run("click FertilizeButton");
		Assert.False(fertilizerTrigger.enabled);
	}

	[Fact]
	public void LoadsShowTheirPercentagesAndWarnWhenEmpty()
	{
		var game = Farm.Start();
		// Setting the field to Fertilized readies it for the seeder without playing the earlier
		// stages.
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.Fertilized);
		var seeder = PlayerData.instance.playerTrailers.First(t => t.type == TraktorInstrumentType.Seeder);

		game.Hitch("Seeder");
		Assert.Equal("100%", Farm.Text("SeederPercentage"));
		// The pass takes 25 from these 20, so the capacity ends at -5 and the label shows 0%, not
		// a negative percentage.
		seeder.Capacity = 20;
		game.Run("click SeedButton");
		game.Run("wait 2");
		game.WorkField();
		Assert.Equal(-5, seeder.Capacity);
		Assert.Equal("0%", Farm.Text("SeederPercentage"));
		Assert.Equal("Your seeding machine is empty. Buy some seeds.", Farm.Text("PopupText"));
	}

	[Fact]
	public void ServicePointsRefuelAndAnswerWithPopupsAndMusic()
	{
		var game = Farm.Start();
		// The music source is read up front, so its clip can be checked as the tractor enters and
		// leaves the train point.
		var music = AudioManager.instance.backgroundSource;

		game.Visit("Garage");
		Assert.Equal("You can’t buy any vehicles right now", Farm.Text("PopupText"));
		// Visit ends inside a service point, so the tractor backs out to the lane at z -20 before
		// heading to the next one.
		game.Run("move -40 -20");
		game.Visit("Shop");
		// With no trailer hitched, the shop answers with a popup and keeps its window closed; the
		// shop test hitches ContainerTrailer first.
		Assert.Equal("You don’t have any trailer.", Farm.Text("PopupText"));
		Assert.False(Farm.Shown("ShopWindow"));

		game.Run("move -20 -20");
		game.Visit("Train");
		Assert.Equal("industrial_zones", music.clip.name);
		game.Run("move 20 -20");
		Assert.Equal("farm", music.clip.name);

		// The editor menu empties the tank; refilling from empty fills it to 100 and hides
		// FuelButton once paid.
		game.Run("menu PlayerData Make fuel tank empty");
		game.Visit("Refilling");
		Assert.Equal("Clicked FuelButton", game.Run("click FuelButton"));
		Assert.Equal(100, PlayerData.Fuel);
		Assert.Equal(330, PlayerData.Gold);
		Assert.False(Farm.Shown("FuelButton"));
	}

	[Fact]
	public void ShopSellsSeedsAndFertilizerThatTheTrailerBringsToTheBarn()
	{
		var game = Farm.Start();
		// Emptying the seeder first makes the purchase show as a jump from 0 to 3000.
		var seeder = PlayerData.instance.playerTrailers.First(t => t.type == TraktorInstrumentType.Seeder);
		seeder.Capacity = 0;

		game.Hitch("ContainerTrailer");
		// Visit returns the last move's answer; entering the shop pauses the game, and HomeButton
		// later brings the time scale back to 1.
		Assert.StartsWith("The game is paused", game.Visit("Shop"));
		Assert.True(Farm.Shown("ShopWindow"));
		game.Run("click BuySeedsButton");
		game.Run("click BuyFertilizerButton");
		game.Run("click EarnButton");
		Assert.Equal(300, PlayerData.Gold);
		Assert.Equal(3000, seeder.Capacity);
		Assert.Equal("300", Farm.Text("MoneyText"));
		// Bought goods ride on the container trailer as SeedsCargo and FertilizerCargo until they
		// are delivered at Home.
		Assert.True(Farm.Shown("SeedsCargo") && Farm.Shown("FertilizerCargo"));
		game.Run("click HomeButton");
		Assert.False(Farm.Shown("ShopWindow"));
		Assert.Equal(1, Time.timeScale);

		game.Run("move -20 -20");
		game.Visit("Home");
		Assert.False(Farm.Shown("SeedsCargo") || Farm.Shown("FertilizerCargo"));
		Assert.Equal(1, GameManager.instance.taskController.DeliveredToHomeStore);

		seeder.Capacity = 0;
		// With only 50 gold neither purchase goes through, so gold and seed capacity stay
		// unchanged.
		PlayerData.Gold = 50;
		game.Visit("Shop");
		game.Run("click BuySeedsButton");
		game.Run("click BuyFertilizerButton");
		Assert.Equal(50, PlayerData.Gold);
		Assert.Equal(0, seeder.Capacity);
	}

	[Fact]
	public void HarvestIsUnloadedIntoTheTrailerAndSold()
	{
		var game = Farm.Start();
		// Starting at ReadyToBeDig lets the harvester collect straight away; Cargo is the
		// container that receives the grain.
		GameManager.instance.fieldsController.SetAllCellsTo("Field", FieldState.ReadyToBeDig);
		var cargo = Farm.Find<CargoContainer>("Cargo");

		game.Hitch("Harvester");
		game.WorkField();
		// These are the same two moves Hitch makes, to x 74, but nothing is hitched; 10 seconds of
		// play then move all 25 units from the car into Cargo.
		game.Run("move 74 -5");
		game.Run("move 74 3");
		game.Run("wait 10");
		Assert.Equal(0, GameManager.instance.currentPlayerCarInfo.Capacity);
		Assert.Equal(25, cargo.ContainerCapacity);
		Assert.Equal(25, GameManager.instance.taskController.LoadedInContainer);

		game.Run("click PlugButton");
		game.Hitch("ContainerTrailer");
		game.Run("move 60 -20");
		// goto drives straight to a named object; selling the load empties Cargo and counts one
		// sale.
		game.Run("goto SellPoint");
		game.Run("click SellButton");
		Assert.Equal(404, PlayerData.Gold);
		Assert.Equal(0, cargo.ContainerCapacity);
		Assert.Equal(1, GameManager.instance.taskController.Sold);
	}

	[Fact]
	public void CompletedMissionShowsTheWinScreenAndPaysTheReward()
	{
		// Level 0 is the plowing mission, and a single pass over the field completes it.
		var game = Farm.Start(GameRegime.CampaignMode, 0);

		Assert.Equal("Plow the field.\nHitch the plow and drive over the field.", Farm.Text("CareerMissionTextLabel"));
		game.Hitch("Plow");
		game.WorkField();
		// The win screen hides CommonGUI, shows a reward of +100 and leaves the gold at 2500.
		Assert.True(Farm.Shown("WinScreen"));
		Assert.Equal("+100", Farm.Text("RewardText"));
		Assert.Equal(2500, PlayerData.Gold);
		Assert.False(Farm.Shown("CommonGUI"));
	}

	[Fact]
	public void HiredWorkerTakesTheFieldToItsNextStageForGold()
	{
		var game = Farm.Start();

		// Meeting the worker opens a dialog offering the field's next step, and the time scale
		// stays at 0 until the dialog closes.
		game.MeetWorker();
		Assert.Equal("Plow ", Farm.Text("WorkerDialogText1"));
		Assert.Equal(0, Time.timeScale);
		game.Run("click AcceptButton");
		// Twelve seconds of play give the worker time to finish a whole stage.
		game.Run("wait 12");
		Assert.Equal(new[] { FieldState.Plowed }, Farm.Cells(Farm.Field));
		Assert.Equal(300, PlayerData.Gold);
		Assert.Equal(1, GameManager.instance.taskController.WorkerHired);
		Assert.Equal("Worker has plowed the field ", Farm.Text("WorkerFinishDialogText1"));
		game.Run("click OkButton");
		Assert.Equal(1, Time.timeScale);

		// ShowMessage is called once without a sprite and once with one; after the call with a
		// sprite, WorkerDialogIcon is shown.
		var message = Farm.Find<WorkerDialogMessage>("WorkerDialogMessage");
		message.ShowMessage("", "", "", () => { }, () => { }, true, true);
		message.ShowMessage("", "", "", () => { }, () => { }, true, true, new Sprite("plow"));
		Assert.True(Farm.Shown("WorkerDialogIcon"));
	}

	[Fact]
	public void FreeRideRestartRestoresGoldFieldsAndTheCar()
	{
		// The first run hires the worker to plow, parks at (10, 10) and quits, which writes the
		// save into folder.
		var game = Farm.Start();
		var folder = Application.persistentDataPath;
		game.MeetWorker();
		game.Run("click AcceptButton");
		game.Run("wait 12");
		game.Run("click OkButton");
		game.Run("move 10 10");
		game.Run("quit");

		// Starting again in the same folder brings back the gold, the field's stage and
		// requirement, the tractor's position and the 10 trailers.
		Farm.Start(folder: folder);
		Assert.Equal(300, PlayerData.Gold);
		Assert.Equal(new[] { FieldState.Plowed }, Farm.Cells(Farm.Field));
		Assert.Equal(TraktorInstrumentType.Seeder, Farm.Field.fieldRequiresInstrument);
		Assert.Equal("(10.0, 0.0, 10.0)", Farm.Find("HeadTracktor").transform.position.ToString());
		Assert.Equal(10, PlayerData.instance.playerTrailers.Length);

		// A Story-regime run that quits in the same folder leaves the free-ride tractor position
		// unchanged.
		Farm.Start(GameRegime.Story, folder: folder).Run("quit");
		Farm.Start(folder: folder);
		Assert.Equal("(10.0, 0.0, 10.0)", Farm.Find("HeadTracktor").transform.position.ToString());
	}

	[Fact]
	public void ResetZoneOffersAPaidRescue()
	{
		var game = Farm.Start();

		// Entering the reset zone opens the rescue window; the paid call closes it and leaves 200
		// gold.
		game.Run("goto ResetZone");
		Assert.True(Farm.Shown("RescueWindow"));
		game.Run("click CallButton");
		Assert.Equal(200, PlayerData.Gold);
		Assert.False(Farm.Shown("RescueWindow"));
	}

	[Fact]
	public void DirtTowAndRopeFollowTheTractor()
	{
		var game = Farm.Start();
		var rope = Farm.Find<LineRenderer>("Rope");

		// inDirt is set only while the tractor is in the dirt, and the tow rope stays off until
		// the broken car is reached.
		game.Run("goto Dirt");
		Assert.True(GameManager.instance.inDirt);
		game.Run("move 0 0");
		Assert.False(GameManager.instance.inDirt);
		Assert.False(rope.enabled);
		game.Run("goto BrokenCar");
		Assert.Same(Farm.Find("BrokenCar"), Farm.Find<Tow>("TowZone").carToEvacuate);
		Assert.True(rope.enabled);
		// Driving off to (40, -60) drops the car being towed.
		game.Run("move 40 -60");
		Assert.Null(Farm.Find<Tow>("TowZone").carToEvacuate);
	}

	[Fact]
	public void EditorMenusRunTheirHelpers()
	{
		var game = Farm.Start();

		// With the harvester hitched, the cheat's load shows on its label as 100 / 1000.
		game.Hitch("Harvester");
		Assert.Equal("Ran Harvest Cheat", game.Run("menu FieldsController Harvest Cheat"));
		Assert.Equal("100 / 1000", Farm.Text("HarvesterPercentage"));
		game.Run("menu PlayerData Make fuel tank empty");
		Assert.Equal(0, PlayerData.Fuel);
		// Clear deletes PlayerPrefs keys such as GoldCurrent and refills the tank to 100.
		PlayerPrefs.SetInt("GoldCurrent", 5);
		game.Run("menu PlayerData Clear");
		Assert.False(PlayerPrefs.HasKey("GoldCurrent"));
		Assert.Equal(100, PlayerData.Fuel);
		// This overload of SetAllCellsTo takes no field name and still changes Field.
		GameManager.instance.fieldsController.SetAllCellsTo(FieldState.Seeded);
		Assert.Equal(new[] { FieldState.Seeded }, Farm.Cells(Farm.Field));
	}

	[Fact]
	public void FreeRideArrowPointsAtTheTaskWhileItHasAZone()
	{
		var game = Farm.Start();
		// The free-ride task points at the Forest object with a radius of 5, which gives the arrow
		// a target.
		var arrow = GameManager.instance.taskController.arrow;
		GameManager.instance.freeRideTaskController.CurrentTask = new Task { position = Farm.Find("Forest").transform, radius = 5 };

		GameManager.instance.taskController.UseArrow();
		game.Run("wait 0.1");
		Assert.True(arrow.gameObject.activeSelf);
		// The arrow tilts 60 degrees on x and turns on y to atan2(100, -40) in degrees, about
		// 111.8.
		Assert.Equal(60, arrow.eulerAngles.x, 3);
		Assert.Equal(System.Math.Atan2(100, -40) * 180 / System.Math.PI, arrow.eulerAngles.y, 2);
		// Stopping the arrow does not hide it; the next UseArrow, finding no task, does.
		GameManager.instance.taskController.StopUseArrow();
		GameManager.instance.freeRideTaskController.CurrentTask = null;
		game.Run("wait 0.1");
		Assert.True(arrow.gameObject.activeSelf);
		GameManager.instance.taskController.UseArrow();
		Assert.False(arrow.gameObject.activeSelf);
	}
}

/*
 * Builds the farm scene in code after loading the "game" scene, then returns the command handler
 * bound to the tractor and canvas. Load records the regime, then makes the managers, the canvas
 * GUI, the tractor, the implements, the fields, the service points, the worker, the zones and the
 * tasks. It fills public fields directly and other fields by name through Set. MakeTasks looks up
 * the zone objects named in its missions with First, so it must come after MakeServicePoints and
 * MakeZones. The closing frames let the scripts start before the first command.
 */
using System;
using System.Linq;
using MelveRel.Views.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part of starting the game: the farm scene, built in code from the game's components
/// with the names the scripts look up, loaded as the menu would load it. Art is blank placeholders.
/// </summary>
public static class FarmScene
{
	/// <summary>
	/// The menu's choice of level, made once PlayerData has loaded the save.
	/// </summary>
	class MenuChoice : MonoBehaviour
	{
		public int level;

		void Awake()
		{
			PlayerData.missionLevel = level;
		}
	}

	public static Commands Load(GameRegime regime, int level)
	{
		// The regime is stored before any scene object exists, so scripts that read it on start
		// see the chosen value.
		PlayerData.GameRegime = regime;
		SceneManager.LoadScene("game");

		// GameManager comes first, so its GUI and controller fields can be filled as each part is
		// built.
		var gameManager = Make("GameManager").AddComponent<GameManager>();
		Make("PlayerData").AddComponent<PlayerData>();
		// The command-line level reaches PlayerData.missionLevel through MenuChoice.Awake, not
		// through a direct assignment here.
		Make("Menu").AddComponent<MenuChoice>().level = level;
		Make("Terrain").AddComponent<Terrain>();
		MakeAudio();

		// Every GUI part hangs under this object, so Commands.Look can describe the GUI by walking
		// its children.
		var canvas = Make("Canvas").transform;
		var common = Make("CommonGUI", canvas);
		var carGUI = Make("CarGUI", common.transform);
		// The plug button starts hidden and is handed to FieldsController further down.
		var plug = MakeButton("PlugButton", carGUI.transform, false);
		gameManager.commonGUI = common;
		gameManager.carGUI = carGUI;
		// The fuel, repair and sell buttons start hidden. GameManager's interaction-button methods
		// show them and set their labels.
		gameManager.fuelButton = MakeButton("FuelButton", carGUI.transform, false);
		gameManager.repairButton = MakeButton("RepairButton", carGUI.transform, false);
		gameManager.sellButton = MakeButton("SellButton", carGUI.transform, false);
		// The plow GUI holds only its button. The other implement GUIs also get a percentage text
		// through MakeImplementGUI.
		gameManager.individualPlowGUI = Make("PlowGUI", common.transform).transform;
		MakeButton("PlowButton", gameManager.individualPlowGUI);
		gameManager.individualSeederGUI = MakeImplementGUI("SeederGUI", "SeedButton", common.transform);
		gameManager.individualFertilizerGUI = MakeImplementGUI("FertilizerGUI", "FertilizeButton", common.transform);
		// A null button name gives the harvester GUI a percentage text and no button.
		gameManager.individualHarvesterGUI = MakeImplementGUI("HarvesterGUI", null, common.transform);
		var popup = Make("Popup", canvas, active: false).AddComponent<PopupInfo>();
		popup.label = MakeText("PopupText", popup.transform);
		popup.show_time = 1f;
		popup.flash_time = 1f;
		gameManager.popupInfo = popup;
		gameManager.shopWindow = MakeShop(canvas);
		gameManager.rescueWindow = MakeRescue(canvas);

		var tractor = MakeTractor();
		gameManager.playerTransform = tractor.transform;
		// There is one car view, at index 0, matching the player's first car entry.
		gameManager.cars = new[] { new GameManager.Car { view = tractor } };
		gameManager.freeRideTaskController = Make("FreeRideTask").AddComponent<FreeRideTaskController>();
		MakeTimer(common.transform);
		MakeLevelObjects();

		var fields = Make("FieldsController");
		var fieldsController = fields.AddComponent<FieldsController>();
		fieldsController.plugUnplugInstrument = plug;
		// names and types are paired by index, so both arrays must keep the same order and length.
		string[] names = { "Plow", "Seeder", "Sprinkler", "Fertilizer", "HaulmCutter", "Harvester", "ContainerTrailer" };
		TraktorInstrumentType[] types =
		{
			TraktorInstrumentType.Plow, TraktorInstrumentType.Seeder, TraktorInstrumentType.Sprinkler, TraktorInstrumentType.Fertilizer,
			TraktorInstrumentType.srezalkaBotvi, TraktorInstrumentType.Harvester, TraktorInstrumentType.Bandit750_Container
		};
		// x = 20 + 10 × i spaces the implements along z = 0: Plow at 20, Seeder at 30, up to
		// ContainerTrailer at 80.
		fieldsController.instrumentTransforms = names.Select((n, i) => MakeImplement(n, types[i], 20 + 10 * i)).ToArray();
		// The three button controllers share the object that holds FieldsController, and each gets
		// the work and drive sprites.
		SetButtonSprites(fields.AddComponent<PlowController>());
		SetButtonSprites(fields.AddComponent<SeederController>());
		SetButtonSprites(fields.AddComponent<FertilizerController>());
		gameManager.fieldsController = fieldsController;

		var cell = MakeCell();
		// Field, at x 0, is bought. Field2, at x 40, is not. Both sit at z 40 and share the one
		// cell template.
		var field = MakeField("Field", 0, true, cell);
		MakeField("Field2", 40, false, cell);
		MakeServicePoints();
		MakeWorker(canvas, field);
		MakeZones(canvas, tractor.transform);
		gameManager.taskController = MakeTasks(canvas, common.transform, tractor.transform);

		// Five frames let Awake and Start run, and GameManager's CarChanged fires one frame after
		// its Start, before the first command is read.
		PlayerLoop.RunFrames(5);
		return new Commands(tractor.transform, canvas);
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float z = 0, bool active = true)
	{
		var go = new GameObject(name);
		// A null parent places the object at the scene root.
		go.transform.SetParent(parent);
		go.transform.localPosition = new Vector3(x, 0, z);
		// The active flag is set last, after the parent and position.
		go.SetActive(active);
		return go;
	}

	static T Set<T>(T target, string field, object value)
	{
		// Finds the field by name on the object's runtime type, public or not. Returning the
		// target lets calls chain, as in SetButtonSprites.
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		return target;
	}

	/// <summary>The work and drive sprites of an implement's button.</summary>
	static void SetButtonSprites(MonoBehaviour controller)
	{
		Set(Set(controller, "workState", new Sprite("work")), "driveState", new Sprite("drive"));
	}

	static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger)
	{
		var box = go.AddComponent<BoxCollider>();
		// The size is in local units, centred on the object.
		box.size = new Vector3(x, y, z);
		box.isTrigger = trigger;
		return box;
	}

	static Text MakeText(string name, Transform parent, string text = "")
	{
		var label = Make(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static Button MakeButton(string name, Transform parent, bool active = true)
	{
		var go = Make(name, parent, active: active);
		go.AddComponent<Image>();
		// The label child carries the button's own name as its text. Commands.Describe reads this
		// text through GetComponentInChildren.
		MakeText(name + "Label", go.transform, name);
		return go.AddComponent<Button>();
	}

	static Transform MakeImplementGUI(string name, string button, Transform parent)
	{
		var gui = Make(name, parent).transform;
		if (button != null)
		{
			MakeButton(button, gui);
		}
		// "SeederGUI" gives a text named "SeederPercentage" under a "ContainerPercentage" child.
		MakeText(name.Replace("GUI", "Percentage"), Make("ContainerPercentage", gui).transform);
		return gui;
	}

	static void MakeAudio()
	{
		var audio = Make("AudioManager").AddComponent<AudioManager>();
		audio.backgroundSource = Make("Music", audio.transform).AddComponent<AudioSource>();
		audio.soundSource = Make("Sounds", audio.transform).AddComponent<AudioSource>();
		// AudioManager picks clips by these names. A name not in the list leaves the source with a
		// null clip.
		audio.clips = new[] { "farm", "forest", "industrial_zones", "win" }.Select(n => new AudioClip(n)).ToArray();
	}

	static GameObject MakeShop(Transform canvas)
	{
		var shop = Make("ShopWindow", canvas, active: false).AddComponent<Shop>();
		shop.seedsButton = MakeButton("BuySeedsButton", shop.transform);
		shop.fertilizerButton = MakeButton("BuyFertilizerButton", shop.transform);
		shop.homeButton = MakeButton("HomeButton", shop.transform);
		shop.earnButton = MakeButton("EarnButton", shop.transform);
		shop.moneyText = MakeText("MoneyText", shop.transform);
		shop.seedsPriceText = MakeText("SeedsPriceText", shop.transform);
		shop.fertilizerPriceText = MakeText("FertilizerPriceText", shop.transform);
		return shop.gameObject;
	}

	static GameObject MakeRescue(Transform canvas)
	{
		var window = Make("RescueWindow", canvas, active: false);
		var rescue = window.AddComponent<RescueLogic>();
		rescue.callButton = MakeButton("CallButton", window.transform);
		// Listeners run in the order they are added, so the call button pays first and then hides
		// the window.
		rescue.callButton.onClick.AddListener(rescue.PayForRescue);
		rescue.callButton.onClick.AddListener(() => window.SetActive(false));
		// The close button only hides the window, with no payment.
		MakeButton("CloseButton", window.transform).onClick.AddListener(() => window.SetActive(false));
		MakeText("RescueText", window.transform, "Call a tow truck for 200?");
		return window;
	}

	static GameObject MakeTractor()
	{
		// The tag and layer are both "Player", and the name must stay as written, since other code
		// finds the tractor by it.
		var tractor = Make("HeadTracktor");
		tractor.tag = "Player";
		tractor.layer = LayerMask.NameToLayer("Player");
		Box(tractor, 2, 2, 4, false);
		tractor.AddComponent<Rigidbody>();
		// The hitch point sits 2.5 units behind the tractor. MakeZones starts the tow rope from
		// it.
		Make("TrailerConnectionPoint", tractor.transform, z: -2.5f);
		// The camera rides 6 units behind the tractor, as its child.
		var camera = Make("Main Camera", tractor.transform, z: -6);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The arrow starts hidden, 3 units above the tractor. MakeTasks hands it to TaskController
		// by its name, and Commands.Look reports whether it is shown.
		Make("Arrow", tractor.transform, active: false).transform.localPosition = new Vector3(0, 3, 0);
		return tractor;
	}

	static TaskController MakeTasks(Transform canvas, Transform common, Transform tractor)
	{
		var go = Make("TaskController");
		// The sphere trigger is added disabled.
		var zone = go.AddComponent<SphereCollider>();
		zone.isTrigger = true;
		zone.enabled = false;
		var tasks = go.AddComponent<TaskController>();
		var win = Make("WinScreen", canvas, active: false).AddComponent<WinScreen>();
		win.rewardText = MakeText("RewardText", win.transform);
		tasks.win_screen = win;
		tasks.lose_screen = Make("LoseScreen", canvas, active: false);
		MakeText("LoseText", tasks.lose_screen.transform, "Time is up");
		tasks.textManager = MakeTextManager("TextManager", "MissionText", common);
		tasks.textManagerCareerRegime = MakeTextManager("CareerTextManager", "CareerMissionText", common);
		tasks.gameGUI = common.gameObject;
		tasks.arrow = tractor.Find("Arrow");
		tasks.logginTruckLogsContainers = new GameObject[0];
		(ItemType action, int quantity, string zone, string text)[] missions =
		{
			(ItemType.Plowed, 10, null, "Plow the field.\\nHitch the plow and drive over the field."),
			(ItemType.Fertilized, 10, null, "Fertilize the plowed field."),
			(ItemType.Sow, 10, null, "Sow the fertilized field."),
			(ItemType.Watered, 10, null, "Water the sown field."),
			(ItemType.Dig, 10, null, "Cut the haulm."),
			(ItemType.Harvest, 10, null, "Harvest the field."),
			(ItemType.LoadedInContainer, 10, null, "Unload the harvest into the trailer."),
			(ItemType.Sold, 1, "SellPoint", "Sell the grain at the sell point."),
			(ItemType.SeedsBought, 1, null, "Buy seeds in the shop."),
			(ItemType.FertilizerBought, 1, null, "Buy fertilizer in the shop."),
			(ItemType.DeliveredToHomeStore, 1, "Home", "Bring the goods to your barn."),
			(ItemType.Refuel, 1, "Refilling", "Refuel your tractor."),
			(ItemType.Repaired, 1, null, "Repair your tractor in time."),
			(ItemType.WorkerHired, 1, null, "Hire a worker."),
		};
		// Every task pays 100. Zoned tasks get radius 8 and the Transform found by the zone's
		// name; First throws if that object does not exist yet. Tasks without a zone get radius 0
		// and no position.
		tasks.tasks = missions.Select(m => new Task
		{
			actionRequired = m.action,
			quantityActionRequired = m.quantity,
			description = m.text,
			reward = 100,
			radius = m.zone == null ? 0 : 8,
			position = m.zone == null ? null : GameObject.FindObjectsOfType<Transform>().First(t => t.name == m.zone),
		}).ToArray();
		// Starts with an empty task.
		tasks.currentTask = new Task();
		return tasks;
	}

	static TextManager MakeTextManager(string name, string textName, Transform common)
	{
		// The mission text object is hidden under the common GUI. The TextManager, on its own root
		// object, receives it through its "textObject" field.
		var text = Make(textName, common, active: false);
		MakeText(textName + "Label", text.transform);
		return Set(Make(name).AddComponent<TextManager>(), "textObject", text);
	}

	static void MakeTimer(Transform common)
	{
		var timer = Make("Timer").AddComponent<Timer>();
		timer.timerObj = Make("TimerObj", common);
		timer.timerText = MakeText("TimerText", timer.timerObj.transform);
		// levels and time are paired by index and hold one entry each.
		timer.levels = new[] { 12 };
		timer.time = new[] { 60f };
	}

	/// <summary>A sign for each mission level; the free-ride sign is hidden on the other levels.</summary>
	static void MakeLevelObjects()
	{
		var levels = Make("LevelObjects").AddComponent<SetObjActiveOnLevel>();
		var freeRideSign = Make("FreeRideSign", levels.transform);
		// Fourteen hidden signs, LevelSign0 to LevelSign13, one per index.
		levels.setActiveObj = Enumerable.Range(0, 14).Select(i => Make("LevelSign" + i, levels.transform, active: false)).ToArray();
		// Index 0 hides nothing. Each of indexes 1 to 13 lists the free-ride sign, for example
		// index 3 → { FreeRideSign }.
		levels.setInactiveObj = Enumerable.Range(0, 14).Select(i => new SetObjActiveOnLevel.InactiveObjects
		{
			objects = i == 0 ? new GameObject[0] : new[] { freeRideSign }
		}).ToArray();
	}

	static Transform MakeImplement(string name, TraktorInstrumentType type, float x)
	{
		var implement = Make(name, x: x);
		// The "Instrument" tag, kinematic Rigidbody, joint and Animator are given to every
		// implement, container trailer included.
		implement.tag = "Instrument";
		implement.AddComponent<TraktorInstrument>().type = type;
		implement.AddComponent<Rigidbody>().isKinematic = true;
		implement.AddComponent<ConfigurableJoint>();
		implement.AddComponent<Animator>();
		Box(Make("AnitSpaceCollider", implement.transform), 2, 1, 2, false);
		// A 1.5-radius trigger sphere 3 units ahead of the implement, with the highlight object
		// under it.
		var checker = Make("ZoneChecker", implement.transform, z: 3);
		checker.AddComponent<SphereCollider>().isTrigger = true;
		checker.GetComponent<SphereCollider>().radius = 1.5f;
		Make("HighlightTrailer", checker.transform);
		var mapMark = Make("TrailerMapMark", implement.transform);
		// The map mark's sprite carries the implement's name, for example "Plow".
		mapMark.AddComponent<SpriteRenderer>().sprite = new Sprite(name);
		checker.AddComponent<TrailerZoneChecker>().trailerSprite = mapMark;
		if (type != TraktorInstrumentType.Bandit750_Container)
		{
			// The work trigger reaches the cells across the field's width.
			Box(implement, 10, 1, 1, true);
		}
		else
		{
			// The container trailer gets a solid 3×2×3 box instead of a work trigger. Its seed and
			// fertilizer cargo objects start hidden.
			Box(implement, 3, 2, 3, false);
			var cargo = implement.AddComponent<ShopCargo>();
			Set(cargo, "seedObject", Make("SeedsCargo", implement.transform, active: false));
			Set(cargo, "fertilizeObject", Make("FertilizerCargo", implement.transform, active: false));
			var container = Make("Cargo", implement.transform);
			// The cargo child is tagged "Container" and holds its own solid box and the
			// CargoContainer.
			container.tag = "Container";
			Box(container, 3, 2, 3, false);
			var cargoContainer = container.AddComponent<CargoContainer>();
			cargoContainer.type = type;
			Set(cargoContainer, "lowerLevel", Make("LowerLevel", container.transform).transform);
			var upperLevel = Make("UpperLevel", container.transform).transform;
			// The upper fill level sits 1 unit above the lower one. The current level object
			// starts hidden.
			upperLevel.localPosition = Vector3.up;
			Set(cargoContainer, "upperLevel", upperLevel);
			Set(cargoContainer, "currentLevel", Make("CargoLevel", container.transform, active: false).transform);
		}
		if (type == TraktorInstrumentType.Harvester)
		{
			// Only the Harvester gets a pipe: a 2×2×2 trigger 6 units to its side, whose filler
			// drives a ParticleSystem on the same object.
			var pipe = Make("Pipe", implement.transform, x: 6);
			Box(pipe, 2, 2, 2, true);
			pipe.AddComponent<ContainerFillerInstrument>().particles = pipe.AddComponent<ParticleSystem>();
		}
		return implement.transform;
	}

	static GameObject MakeCell()
	{
		// The cell sits under an inactive "Prefabs" root, so the template itself is never active
		// in the scene.
		var cell = Make("Cell", Make("Prefabs", active: false).transform);
		Box(cell, 2, 1, 2, true);
		var fieldCell = cell.AddComponent<FieldCell>();
		fieldCell.cellInfo = new FieldCellInformation();
		fieldCell.ground = Make("Ground", cell.transform, active: false);
		fieldCell.seeded = Make("Seeded", cell.transform, active: false);
		fieldCell.groundWet = Make("GroundWet", cell.transform, active: false);
		fieldCell.fertilized = Make("Fertilized", cell.transform, active: false);
		fieldCell.wheatGrass = Make("WheatGrass", cell.transform, active: false);
		// The wheat starts at zero scale, in addition to being hidden.
		fieldCell.wheatGrass.transform.localScale = Vector3.zero;
		fieldCell.groundDig = Make("GroundDig", cell.transform, active: false);
		return cell;
	}

	static Field MakeField(string name, float x, bool bought, GameObject cell)
	{
		// Fields sit at (x, 0, 40), each covered by a 10×10 trigger box.
		var go = Make(name, x: x, z: 40);
		Box(go, 10, 2, 10, true);
		var field = go.AddComponent<Field>();
		field.fieldInfo = new FieldInformation { bought = bought, type = Agriculture.Wheat };
		field.cellPrefab = cell;
		field.plowSprite = new Sprite("plow");
		field.seedSprite = new Sprite("seed");
		field.wetSprite = new Sprite("wet");
		field.fertilizeSprite = new Sprite("fertilize");
		field.rawSprite = new Sprite("raw");
		field.botvaSprite = new Sprite("haulm");
		field.harviestSprite = new Sprite("harvest");
		// The marker's SpriteRenderer starts with no sprite. Commands.Look reports its sprite name
		// while the marker is active.
		Make("activeMarker", go.transform).AddComponent<SpriteRenderer>();
		Make("MapMark", go.transform).AddComponent<SpriteRenderer>();
		return field;
	}

	/// <summary>A service point of every kind, in a row at z = -40, 20 apart.</summary>
	static void MakeServicePoints()
	{
		// The points are named after the CarEvents values. That is how MakeTasks finds "Home" and
		// "Refilling".
		foreach (CarEvents kind in Enum.GetValues(typeof(CarEvents)))
		{
			// x = -80 + 20 × value: Refilling (0) at -80, Home (4) at 0 and Forest (9) at 100, all
			// at z -40.
			var point = Make(kind.ToString(), x: -80 + 20 * (int)kind, z: -40);
			Box(point, 8, 4, 8, true);
			point.AddComponent<CarInteraction>().carStat = kind;
			Make("Highlight", point.transform, active: false);
		}
	}

	static void MakeWorker(Transform canvas, Field field)
	{
		// The worker stands at (-20, 0, 40), between the reset zone and Field, with a solid 1×2×1
		// body.
		var worker = Make("Worker", x: -20, z: 40);
		Box(worker, 1, 2, 1, false);
		var zone = Make("WorkerZone", worker.transform);
		var trigger = worker.AddComponent<PlayerTrigger>();
		// The 6×2×6 trigger on the "WorkerZone" child is the one collider PlayerTrigger watches.
		trigger.triggers = new Collider[] { Box(zone, 6, 2, 6, true) };
		zone.AddComponent<PlayerTriggerPart>();
		var marker = Make("activeMarker", worker.transform);
		marker.AddComponent<MeshRenderer>();
		Make("MarkSprite", marker.transform).AddComponent<SpriteRenderer>();
		var text = Make("ProgressText", worker.transform).AddComponent<TextMesh>();
		text.gameObject.AddComponent<MeshRenderer>();
		var mapText = Make("MapProgressText", worker.transform).AddComponent<TextMesh>();
		mapText.gameObject.AddComponent<MeshRenderer>();
		var dialog = worker.AddComponent<WorkerDialog>();
		Set(dialog, "oneStepOfWorkPrice", 100);
		foreach (var mark in new[] { "questionMark", "plowMark", "seedMark", "wetMark", "harviestMark", "srezaibotvuMark", "fertilizeMark" })
		{
			// Each material is set into a field named after the mark plus "Material", for example
			// "plowMarkMaterial".
			Set(dialog, mark + "Material", new Material(mark));
		}
		Set(dialog, "textMesh", text);
		Set(dialog, "textMapMesh", mapText);
		// The empty prefix gives "AcceptButton" and "DenyButton". The "Finish" prefix gives
		// "FinishAcceptButton" and "FinishDenyButton", so click commands can tell them apart.
		Set(dialog, "dialogMessage", MakeDialog("WorkerDialog", "", canvas));
		Set(dialog, "dialogFinishMessage", MakeDialog("WorkerFinishDialog", "Finish", canvas));
		var harvestFinish = Make("HarvestFinishMessage", canvas, active: false);
		MakeText("HarvestFinishText", harvestFinish.transform, "Worker has harvested the field and earned 250");
		MakeOkButton("HarvestOkButton", harvestFinish);
		Set(dialog, "dialogHarviestFinishMessage", harvestFinish);
		Set(dialog, "field", field);
	}

	static WorkerDialogMessage MakeDialog(string name, string prefix, Transform canvas)
	{
		var message = Make(name + "Message", canvas).AddComponent<WorkerDialogMessage>();
		var window = Make(name, message.transform, active: false);
		Set(message, "messageGO", window);
		// Sets the fields messageTextComponent1 to messageTextComponent3, each holding its own
		// text object.
		for (int i = 1; i <= 3; i++)
		{
			Set(message, "messageTextComponent" + i, MakeText(name + "Text" + i, window.transform));
		}
		Set(message, "image1", Make(name + "Icon", window.transform).AddComponent<Image>());
		Set(message, "image2", Make(name + "Coin", window.transform).AddComponent<Image>());
		Set(message, "acceptButton", MakeButton(prefix + "AcceptButton", window.transform));
		Set(message, "denyButton", MakeButton(prefix + "DenyButton", window.transform));
		Set(message, "moneyMessage", Make(prefix + "MoneyMessage", window.transform, active: false));
		message.coinSprite = new Sprite("coin");
		// Only the prefixed dialog, here the finish dialog, gets an OK button.
		if (prefix != "")
		{
			MakeOkButton("OkButton", window);
		}
		return message;
	}

	/// <summary>Closes a message that the worker's finish paused the game for.</summary>
	static void MakeOkButton(string name, GameObject window)
	{
		MakeButton(name, window.transform).onClick.AddListener(() =>
		{
			// The window is hidden first, then GameManager.Play sets timeScale back to 1.
			window.SetActive(false);
			GameManager.instance.Play();
		});
	}

	static void MakeZones(Transform canvas, Transform tractor)
	{
		// The sell point is at (-40, 0, 0), the origin of the "SellPoint" zone task.
		Box(Make("SellPoint", x: -40), 8, 4, 8, true).gameObject.AddComponent<CargoSellPoint>();
		Box(Make("ResetZone", x: -80, z: 40), 8, 4, 8, true).gameObject.AddComponent<ResetCar>();
		Box(Make("Dirt", x: -40, z: 40), 8, 4, 8, true).gameObject.AddComponent<DirtTrigger>();
		Box(Make("EvacuationZone", x: 40, z: -60), 8, 4, 8, true).gameObject.AddComponent<EvacuationZone>();
		// The tow trigger rides 3 units behind the tractor, as its child.
		var towZone = Make("TowZone", tractor, z: -3);
		Box(towZone, 2, 2, 2, true);
		towZone.AddComponent<Tow>();
		// The car to tow, tagged "CarToEvacuate", stands at (40, 0, -80), 20 units past the
		// evacuation zone at z -60.
		var car = Make("BrokenCar", x: 40, z: -80);
		car.tag = "CarToEvacuate";
		Box(car, 2, 2, 4, false);
		var rope = Make("Rope");
		rope.AddComponent<LineRenderer>();
		var ropeScript = rope.AddComponent<Rope>();
		// The rope runs from the tractor's hitch point to the broken car.
		ropeScript.startPosition = tractor.Find("TrailerConnectionPoint");
		ropeScript.endPosition = car.transform;
		// The walking controller and its canvas start hidden under a "Walker" root. Its joystick
		// and look images are bare Images.
		var player = Make("FirstPersonController", Make("Walker").transform, active: false).AddComponent<FirstPersonControllerGUI>();
		player.playerCanvas = Make("PlayerCanvas", canvas, active: false);
		player.joystick = Make("Joystick", player.playerCanvas.transform).AddComponent<Image>();
		player.lookImage = Make("LookImage", player.playerCanvas.transform).AddComponent<Image>();
	}
}

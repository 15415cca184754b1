/// <summary>
/// Shared enumerations: service points, task actions, game regimes, field cell states, crops,
/// implement types, car kinds and shop products. FarmScene.MakeServicePoints takes the CarEvents
/// value names as object names and the numeric values for positions, so reordering CarEvents moves
/// the points.
/// </summary>
public enum CarEvents
{
	Refilling,
	Repairing,
	Garage,
	Shop,
	Home,
	Train,
	Bakery,
	Grainary,
	CantBuyField,
	Forest
}

public enum ItemType
{
	No,
	Harvest,
	Dig,
	Plowed,
	SeedsBought,
	Sow,
	Watered,
	FertilizerBought,
	Fertilized,
	LoadedInContainer,
	Sold,
	Refuel,
	Repaired,
	DeliveredToHomeStore,
	FieldBought,
	WorkerHired
}

public enum GameRegime
{
	CampaignMode,
	Scenario,
	Free,
	Story,
	CareerRegime
}

public enum FieldState
{
	Raw,
	Plowed,
	Seeded,
	Wet,
	Fertilized,
	PlantGrowing,
	ReadyToBeHarvested,
	ReadyToBeDig
}

public enum Agriculture
{
	Wheat
}

public enum TraktorInstrumentType
{
	Plow,
	Seeder,
	Sprinkler,
	Fertilizer,
	Harvester,
	srezalkaBotvi,
	Bandit750_Container,
	E8041_Container,
	Euroboss_Container,
	Rapid_Sprinkler,
	ZGB_Seeder
}

public enum CarType
{
	Traktor,
	Harvester
}

public enum Products
{
	Seeds,
	Fertilizer
}

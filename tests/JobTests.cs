using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test a job of the game, played through the start's scene and the player's commands.
/// </summary>
public class JobTests
{
	[Fact]
	public void StartChoosesTheCarAndSetsUpTheMission()
	{
		var game = Farm.Start(GameRegime.CampaignMode, 3);

		var tasks = GameManager.instance.taskController;
		Assert.Same(tasks.tasks[3], tasks.currentTask);
		Assert.Equal("Water the sown field.", Farm.Text("CareerMissionTextLabel"));
		Assert.Equal(new[] { FieldState.Seeded }, Farm.Cells(Farm.Field));
		Assert.Equal(TraktorInstrumentType.Sprinkler, Farm.Field.fieldRequiresInstrument);
		Assert.True(Farm.Shown("LevelSign3"));
		Assert.Same(PlayerData.instance.playerCars[0], GameManager.instance.currentPlayerCarInfo);
		Assert.True(GameManager.instance.currentPlayerCarInfo.current);
		Assert.Equal(400, PlayerData.Gold);
		game.Run("wait 1.1");
		Assert.Equal(2000, PlayerData.Gold);
	}
}

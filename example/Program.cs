using System;

// The start: does Unity's part (loads the farm scene and runs its frames) and reads the player's
// commands. Usage: dotnet run --project example -- [Free|CampaignMode|Scenario|Story|CareerRegime] [mission level]
var regime = GameRegime.Free;
int level = 0;
if ((args.Length > 0 && !Enum.TryParse(args[0], out regime)) || (args.Length > 1 && !int.TryParse(args[1], out level)))
{
	Console.WriteLine("Usage: dotnet run --project example -- [Free|CampaignMode|Scenario|Story|CareerRegime] [mission level]");
	return 1;
}
var commands = FarmScene.Load(regime, level);
Console.WriteLine(Commands.Help);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	Console.WriteLine(commands.Run(line));
}
Console.WriteLine(commands.Run("quit"));
return 0;

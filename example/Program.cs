using System;
using UnityEngine;

// The start: does Unity's part (loads the farm scene and runs its frames) and reads the player's
// commands. Usage: dotnet run --project example -- [Free|CampaignMode|Scenario|Story|CareerRegime] [mission level]
var regime = args.Length > 0 ? Enum.Parse<GameRegime>(args[0]) : GameRegime.Free;
int level = args.Length > 1 ? int.Parse(args[1]) : 0;
var commands = FarmScene.Load(regime, level);
Console.WriteLine(Commands.Help);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	Console.WriteLine(commands.Run(line));
}
Console.WriteLine(commands.Run("quit"));

using System;
using UnityEngine;

/// <summary>
/// dotnet run --project host -- [--slot NAME] [--scene NAME] [--server URL] [--seed N] [--data DIR] [--tournament SPINS:SECONDS]
/// Starts at a scene, then reads one command a line from standard input until its end, `quit` or the game quits.
/// </summary>
public static class Program
{
	public static int Main (string[] _Args)
	{
		string scene = Scenes.StartScene;
		string tournament = null;
		for (int i = 0; i + 1 < _Args.Length; i += 2) {
			switch (_Args [i]) {
			case "--slot":
				Scenes.SlotName = _Args [i + 1];
				break;
			case "--scene":
				scene = _Args [i + 1];
				break;
			case "--server":
				Setting.ServerUrl = _Args [i + 1];
				break;
			case "--seed":
				UnityEngine.Random.InitState (int.Parse (_Args [i + 1]));
				break;
			case "--data":
				Application.persistentDataPath = _Args [i + 1];
				break;
			case "--tournament":
				tournament = _Args [i + 1];
				break;
			default:
				Console.Error.WriteLine ("unknown option " + _Args [i]);
				return 2;
			}
		}
		if (tournament != null)
			SlotScene.StartTournament (int.Parse (tournament.Split (':') [0]), int.Parse (tournament.Split (':') [1]));
		Scenes.Register ();
		Engine.SwitchScene (scene);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			try {
				if (!Commands.Execute (line))
					break;
			} catch (Exception e) {
				Engine.Print ("error: " + e.Message);
			}
		}
		return 0;
	}
}

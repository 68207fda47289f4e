using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the programs' scenes on the simulated clock and reads them back.</summary>
static class Play {
    public static void Menu(int seed = 1) {
        PlayerLoop.Reset();
        Random.seed = seed;
        GameStart.buildMenuScene();
        PlayerLoop.Run(0.1f, TextScreen.frameTime);
    }

    public static string Do(string command) {
        return TextScreen.Execute(command);
    }

    public static T Find<T>(string name) where T : Component {
        GameObject go = GameObject.Find(name);
        return go == null ? null : go.GetComponent<T>();
    }

    public static MatchScript Match() {
        return Find<MatchScript>("Multiplayer Match(Clone)");
    }

    /// <summary>Single player with the first board of the chooser.</summary>
    public static MatchScript Single(int seed = 1) {
        Menu(seed);
        Do("click Single");
        Do("click BoardChoice(Clone)");
        return Match();
    }

    public static string[] Errors() {
        return PlayerLoop.log.Where(l => l.StartsWith("Error")).ToArray();
    }

    /// <summary>The screen's row and column of a board cell: the board lays boardX downwards.</summary>
    public static string Cell(TileScript t) {
        return t.boardX + " " + t.boardY;
    }
}

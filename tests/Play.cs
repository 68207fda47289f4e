using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the programs' scenes on the simulated clock and reads them back.</summary>
static class Play {
    /// <summary>The master server's folder for the tests of this process.</summary>
    public static readonly string masterServer = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "minefield-tests-" + System.Guid.NewGuid().ToString("N"));

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void UseOwnMasterServer() {
        System.Environment.SetEnvironmentVariable("UNITY_MASTER_SERVER_DIR", masterServer);
    }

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

    public static readonly NetworkPlayer server = new NetworkPlayer(0);

    /// <summary>Delivers an RPC from the server to a script, as the network does.</summary>
    public static void FromServer(MonoBehaviour target, string rpc, params object[] args) {
        var info = new NetworkMessageInfo { sender = server };
        target.GetType().GetMethod(rpc, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args.Concat(new object[] { info }).ToArray());
    }

    /// <summary>A multiplayer match as the server starts it, the first board chosen, and the
    /// opponent's board chosen with seed opponentSeed.</summary>
    public static MatchScript Multi(int seed = 1, int opponentSeed = 1234) {
        Menu(seed);
        Do("click Multi");
        Do("click Connect");
        MatchScript match = Match();
        FromServer(match.GetComponent<FromServer>(), "initPeerRPC", 4242);
        FromServer(match.GetComponent<FromServer>(), "receiveBoardSeeds", 11, 22, 33, 44);
        Do("wait 0.2");
        Do("click BoardChoice(Clone)");
        FromServer(match.GetComponent<PeerToPeer>(), "boardChosen", opponentSeed);
        Do("wait 0.1");
        return match;
    }

    public static string[] Errors() {
        return PlayerLoop.log.Where(l => l.StartsWith("Error")).ToArray();
    }

    /// <summary>The screen's row and column of a board cell: the board lays boardX downwards.</summary>
    public static string Cell(TileScript t) {
        return t.boardX + " " + t.boardY;
    }
}

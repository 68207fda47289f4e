/*
 * Tests the match server by building the server scene and driving it through two TCP clients that
 * write and read tab-separated RPC lines. Each test's constructor resets the player loop, builds
 * the scene, connects the first client and waits until the server counts it before connecting the
 * second, then waits until both have received board seeds. Server frames advance only when the
 * test steps PlayerLoop, so waiting goes through Pump, which steps and sleeps until a condition
 * holds; Settle steps a fixed number of frames for checks that something did not happen. Dispose
 * closes both sockets and resets the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>A player connected to the server in this process, speaking the stand-in network's
/// lines (RPCs to view 1, the server's ToServer; it receives those of view 2).</summary>
sealed class WireClient : IDisposable {
    readonly TcpClient tcp = new TcpClient("127.0.0.1", 25037);
    readonly StreamWriter writer;
    readonly List<string> lines = new List<string>();

    public WireClient() {
        writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
        var reader = new StreamReader(tcp.GetStream());
        // The background thread reads lines so the test thread never blocks on the socket; it
        // shares lines with Received, hence the lock on both sides, and ends quietly on the
        // IOException raised when Dispose closes the socket.
        new Thread(() => {
            try {
                for (string line; (line = reader.ReadLine()) != null;)
                    lock (lines)
                        lines.Add(line);
            } catch (IOException) {
            }
        }) { IsBackground = true }.Start();
    }

    public void Call(string method, params int[] args) {
        // Writes fields rpc, 1, the method, -1 and server, then each argument as i:value;
        // Call("receiveLMB", 3, 4) sends rpc 1 receiveLMB -1 server i:3 i:4, tab-separated,
        // flushed at once.
        writer.WriteLine("rpc\t1\t" + method + "\t-1\tserver" + string.Concat(args.Select(a => "\ti:" + a)));
    }

    /// <summary>The arguments of each RPC of that name received so far.</summary>
    public string[] Received(string method) {
        // The trailing tab keeps one method name from matching a longer one; the first five fields
        // are dropped and the typed arguments joined with spaces, giving "i:3 i:4", and ToArray
        // returns a copy taken under the lock.
        lock (lines)
            return lines.Where(l => l.StartsWith("rpc\t2\t" + method + "\t")).Select(l => string.Join(" ", l.Split('\t').Skip(5))).ToArray();
    }

    public void Dispose() {
        tcp.Close();
    }
}

public class ServerTests : IDisposable {
    readonly ServerMatch match;
    readonly WireClient one;
    readonly WireClient two;

    public ServerTests() {
        PlayerLoop.Reset();
        GameStart.buildServerScene();
        PlayerLoop.Step(0.02f);
        one = new WireClient();
        // Waiting for the first connection before opening the second fixes the order, so one is
        // always the first connection the server sees.
        Pump(() => Network.connections.Length == 1);
        two = new WireClient();
        match = Play.Find<ServerMatch>("Server Match(Clone)");
        // Both players holding seeds is the sign that the pair is set up.
        Pump(() => two.Received("receiveBoardSeeds").Length == 1 && one.Received("receiveBoardSeeds").Length == 1);
    }

    public void Dispose() {
        one.Dispose();
        two.Dispose();
        PlayerLoop.Reset();
    }

    /// <summary>Runs server frames, letting the network deliver, until the condition holds.</summary>
    static void Pump(Func<bool> until) {
        // The deadline uses the wall clock because Step moves only the simulated clock; on timeout
        // the assertion reports the whole log, and the sleep lets the reader threads and the
        // network deliver.
        for (DateTime end = DateTime.Now.AddSeconds(10); !until(); Thread.Sleep(2)) {
            Assert.True(DateTime.Now < end, "timed out; log:\n" + string.Join("\n", PlayerLoop.log));
            PlayerLoop.Step(0.02f);
        }
    }

    /// <summary>
    /// Twenty frames of 0.02 give 0.4 simulated seconds for a refused message to have shown up.
    /// </summary>
    static void Settle() {
        for (int i = 0; i < 20; i++) {
            PlayerLoop.Step(0.02f);
            Thread.Sleep(2);
        }
    }

    static TileScript Safe(ServerBoard board) {
        // Picks a covered cell with no bomb and no item that has at least one bomb neighbour;
        // First throws if the board has none.
        return board.tileHandler.tiles.Cast<TileScript>().First(t => t.covered && !t.bomb && !t.item && board.tileHandler.getSurrounding(t.boardX, t.boardY).Any(n => n.bomb));
    }

    [Fact]
    public void PairsTwoPlayersAndRelaysAChosenBoardAndMoves() {
        Assert.Single(one.Received("initPeerRPC"));
        // Strips the i: prefix from each seed, so "i:11 i:22" becomes 11 and 22.
        int[] seeds = one.Received("receiveBoardSeeds")[0].Split(' ').Select(s => int.Parse(s.Substring(2))).ToArray();
        one.Call("boardChosen", 2);
        Pump(() => two.Received("boardChosen").Length == 1);
        // The opponent receives the seed at the chosen index, not the index itself.
        Assert.Equal("i:" + seeds[2], two.Received("boardChosen")[0]);
        // Choosing a board sends the chooser a second set of seeds.
        Assert.Equal(2, one.Received("receiveBoardSeeds").Length);

        TileScript cell = Safe(match.boardPeer1);
        one.Call("receiveLMB", cell.boardX, cell.boardY);
        Pump(() => two.Received("receiveLMB").Length == 1);
        Assert.False(cell.covered);
        Assert.Equal("i:" + cell.boardX + " i:" + cell.boardY, two.Received("receiveLMB")[0]);
        Assert.Equal(new[] { "i:" + match.boardPeer1.score.getScore() }, two.Received("updateOpponentScore"));
        Assert.Equal(2, match.boardPeer1.score.getScore());
        // Targets the neighbouring cell in the same row, stepping down from column 0 to 1 and
        // otherwise up by one.
        one.Call("receiveRMB", cell.boardX, cell.boardY + (cell.boardY == 0 ? 1 : -1));
        Pump(() => two.Received("receiveRMB").Length == 1);
        // Moves are relayed to the opponent only, never echoed to the sender.
        Assert.Empty(one.Received("receiveLMB"));
    }

    [Fact]
    public void EndsTheMatchWithEachPlayersResultAndOvertimeOnATie() {
        one.Call("boardChosen", 0);
        two.Call("boardChosen", 1);
        Pump(() => two.Received("boardChosen").Length == 1 && one.Received("boardChosen").Length == 1);
        // 361 seconds pass with both scores at 0, yet the match stays open.
        PlayerLoop.Run(361, 0.5f);
        Assert.False(match.gameOver);
        Assert.Empty(one.Received("matchEnd"));

        TileScript cell = Safe(match.boardPeer2);
        two.Call("receiveLMB", cell.boardX, cell.boardY);
        Pump(() => one.Received("matchEnd").Length == 1 && two.Received("matchEnd").Length == 1);
        // Player one gets b:0 with score 0 and player two b:1 with score 2, the single opened cell
        // having broken the tie.
        Assert.Equal("b:0 i:0", one.Received("matchEnd")[0]);
        Assert.Equal("b:1 i:2", two.Received("matchEnd")[0]);
        Assert.True(match.gameOver);
        PlayerLoop.Run(2, 0.5f);
        // The end is announced once even as frames keep running.
        Assert.Single(one.Received("matchEnd"));

        TileScript late = Safe(match.boardPeer1);
        one.Call("receiveLMB", late.boardX, late.boardY);
        Settle();
        // After the end the server ignores further moves.
        Assert.True(late.covered);
    }

    [Fact]
    public void RefusesMovesOutsideTheBoardFromStrangersAndChoicesOutOfTurn() {
        one.Call("boardChosen", 0);
        Pump(() => two.Received("boardChosen").Length == 1);
        // Snapshots the board as * for bombs, # for covered and . for opened cells, to prove the
        // refused calls changed nothing.
        string board = string.Join("", match.boardPeer1.tileHandler.tiles.Cast<TileScript>().Select(t => t.bomb ? "*" : t.covered ? "#" : "."));
        one.Call("boardChosen", 1);
        // Coordinates 10 and -1 lie outside the board and must be dropped without logging an
        // error.
        one.Call("receiveLMB", 10, 3);
        one.Call("receiveRMB", -1, 3);
        Settle();
        Assert.Single(two.Received("boardChosen"));
        Assert.Empty(two.Received("receiveLMB").Concat(two.Received("receiveRMB")));
        Assert.Equal(board, string.Join("", match.boardPeer1.tileHandler.tiles.Cast<TileScript>().Select(t => t.bomb ? "*" : t.covered ? "#" : ".")));
        Assert.DoesNotContain(PlayerLoop.log, l => l.StartsWith("Error"));

        TileScript cell = Safe(match.boardPeer1);
        ToServer toServer = match.toServer;
        // Invoked directly with sender 7, a player who is not connected, so the otherwise valid
        // move is refused.
        typeof(ToServer).GetMethod("receiveLMB", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(toServer, new object[] { cell.boardX, cell.boardY, new NetworkMessageInfo { sender = new NetworkPlayer(7) } });
        Assert.True(cell.covered);
    }

    [Fact]
    public void AClearedBoardCountsItsBonusAndOpensTheNextChoice() {
        one.Call("boardChosen", 0);
        Pump(() => two.Received("boardChosen").Length == 1);
        // ToArray fixes the list before sending, since opening cells changes covered.
        foreach (TileScript t in match.boardPeer1.tileHandler.tiles.Cast<TileScript>().Where(t => t.covered && !t.bomb).ToArray())
            one.Call("receiveLMB", t.boardX, t.boardY);
        Pump(() => match.boardPeer1.round == 2);
        Assert.True(match.boardPeer1.score.getScore() > 100);
        // Right after a clear the next choice is refused; after five more seconds it is accepted.
        one.Call("boardChosen", 1);
        Settle();
        Assert.Single(two.Received("boardChosen"));
        PlayerLoop.Run(5, 0.5f);
        one.Call("boardChosen", 1);
        Pump(() => two.Received("boardChosen").Length == 2);
        Assert.Equal(3, one.Received("receiveBoardSeeds").Length);
    }

    [Fact]
    public void AcceptsAnItemOnlyWhenThePlayerHasItAndItHasCooledDown() {
        one.Call("boardChosen", 0);
        two.Call("boardChosen", 1);
        Pump(() => two.Received("boardChosen").Length == 1 && one.Received("boardChosen").Length == 1);
        TileScript target = match.boardPeer2.tileHandler.tiles.Cast<TileScript>().First(t => t.covered && !t.bomb && !t.item);
        ItemHandlerScript items = match.boardPeer1.tileHandler.itemHandler;
        // Lets any cooldown pass first, so the refusal comes from the player holding none of item
        // 5.
        PlayerLoop.Run(5, 0.5f);
        one.Call("receiveItemAction", 5, target.boardX, target.boardY, 0, 0);
        Settle();
        Assert.Empty(two.Received("receiveItemAction"));
        Assert.False(target.bomb);

        items.hadItems[5] = 2;
        one.Call("receiveItemAction", 5, target.boardX, target.boardY, 0, 0);
        Pump(() => two.Received("receiveItemAction").Length == 1);
        Assert.Equal("i:5 i:" + target.boardX + " i:" + target.boardY + " i:0 i:0", two.Received("receiveItemAction")[0]);
        // Item 5 turns every neighbour of the target that has no item into a bomb.
        Assert.All(match.boardPeer2.tileHandler.getSurrounding(target.boardX, target.boardY).Where(t => !t.item), t => Assert.True(t.bomb));
        // Use takes one from the count and clears the chosen item to -1.
        Assert.Equal(1, items.hadItems[5]);
        Assert.Equal(-1, items.itemChosen);

        // An immediate second use is refused until five seconds have passed.
        one.Call("receiveItemAction", 5, target.boardX, target.boardY, 0, 0);
        Settle();
        Assert.Single(two.Received("receiveItemAction"));
        PlayerLoop.Run(5, 0.5f);
        one.Call("receiveItemAction", 5, target.boardX, target.boardY, 0, 0);
        Pump(() => two.Received("receiveItemAction").Length == 2);
    }
}

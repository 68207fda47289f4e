/*
 * Checks board rules in-process through the Play helpers: neighbours, flood uncovering, seeded
 * generation, scoring and the end of a round, the match timer, and the client's menu and
 * multiplayer flows. Board gives a cleared single-player board with mines only where a test puts
 * them, so expected counts can be worked out by hand. The later tests step frames or inject server
 * calls and read the printed screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameRuleTests {
    /// <summary>The chosen board of a single-player match, emptied, with mines on the cells
    /// given as (boardX, boardY).</summary>
    static TileHandler Board(params int[] mines) {
        MatchScript match = Play.Single();
        TileHandler th = match.localBoard.tileHandler;
        match.localBoard.generator.reset();
        th.bombs = mines.Length / 2;
        th.setTilesToUncover();
        // Pairs are (x, y) but tiles is indexed row first, so each mine lands at tiles[y, x];
        // bombs above is the number of pairs.
        for (int i = 0; i < mines.Length; i += 2)
            th.tiles[mines[i + 1], mines[i]].bomb = true;
        return th;
    }

    [Fact]
    public void NeighboursAreTheCellsAroundOnTheBoard() {
        TileHandler th = Board();
        // On the 10 by 10 board a corner cell has 3 neighbours and a side cell 5.
        Assert.Equal(3, th.getSurrounding(0, 0).Length);
        Assert.Equal(3, th.getSurrounding(9, 9).Length);
        Assert.Equal(5, th.getSurrounding(0, 4).Length);
        Assert.Equal(5, th.getSurrounding(9, 4).Length);
        TileScript[] around = th.getSurrounding(4, 5);
        Assert.Equal(8, around.Distinct().Count());
        Assert.All(around, t => Assert.True(System.Math.Abs(t.boardX - 4) <= 1 && System.Math.Abs(t.boardY - 5) <= 1 && t != th.tiles[5, 4]));
    }

    [Fact]
    public void UncoveringAnEmptyCellFloodsUpToTheDigits() {
        // The six mines form a wall from (2,0) down to (2,3) and across to (0,3). It shuts in the
        // six cells with x below 2 and y below 3, which the flood cannot reach.
        TileHandler th = Board(2, 0, 2, 1, 2, 2, 2, 3, 1, 3, 0, 3);
        th.tiles[9, 9].flagged = true;
        th.tiles[8, 9].smoked = true;
        int before = th.tilesToUncover;
        th.tiles[7, 7].uncover();
        Assert.True(th.tiles[9, 9].covered && th.tiles[8, 9].covered);
        // Row 4, column 3 touches only the mine at (2,3), so it shows 1. Row 1, column 3 touches
        // (2,0), (2,1) and (2,2), so it shows 3.
        Assert.Equal("1", th.tiles[4, 3].rend.sprite.name);
        Assert.Equal("3", th.tiles[1, 3].rend.sprite.name);
        Assert.Equal(".", th.tiles[7, 7].rend.sprite.name);
        Assert.True(th.tiles[0, 0].covered && th.tiles[2, 1].covered);
        int uncovered = th.tiles.Cast<TileScript>().Count(t => !t.covered);
        // 100 cells minus 6 mines, the 6 shut-in cells, and the flagged and smoked cells leaves 86
        // uncovered.
        Assert.Equal(100 - 6 - 6 - 2, uncovered);
        Assert.Equal(before - uncovered, th.tilesToUncover);
    }

    [Fact]
    public void ABoardIsTheSameForTheSameSeedAndSafeAroundItsStart() {
        TileHandler th = Board();
        th.bombs = 15;
        GeneratorScript generator = th.GetComponent<GeneratorScript>();
        Vector2 start = generator.generateWithOrigin(4711, false, false);
        string first = string.Join("", th.tiles.Cast<TileScript>().Select(t => t.bomb ? "*" : t.covered ? "#" : "."));
        generator.reset();
        // A different seed in between shows that the repeat comes from the seed, not from leftover
        // state.
        generator.generateWithOrigin(1, false, false);
        generator.reset();
        Assert.Equal(start, generator.generateWithOrigin(4711, false, false));
        Assert.Equal(first, string.Join("", th.tiles.Cast<TileScript>().Select(t => t.bomb ? "*" : t.covered ? "#" : ".")));
        Assert.Equal(15, th.tiles.Cast<TileScript>().Count(t => t.bomb));
        // The returned origin is (x, y), so it is read back as tiles[y, x].
        TileScript origin = th.tiles[(int)start.y, (int)start.x];
        Assert.False(origin.covered);
        Assert.All(th.getSurrounding(origin.boardX, origin.boardY), t => Assert.False(t.bomb));
    }

    [Fact]
    public void ScoreCountsClickedCellsMinesAndTheClearedBoard() {
        TileHandler th = Board(0, 0, 9, 9);
        ScoreScript score = Play.Match().localBoard.score;
        score.setFinishValue(10, 10, 2);
        score.newBoard();
        th.tiles[1, 0].uncover();
        // The digit cell beside the mine at (0,0) scores 2. Uncovering that mine then takes 20,
        // leaving -18.
        Assert.Equal(2, score.getScore());
        th.tiles[0, 0].uncover();
        Assert.Equal(-18, score.getScore());
        th.tiles[5, 5].uncover();
        Assert.Equal(0, th.tilesToUncover);
        // Flooding from (5,5) clears every remaining safe cell; the expected total works out to
        // -16 + 196 + 50 - 192 = 38.
        Assert.Equal(-16 + (100 - 2) * 2 + 50 - (100 - 2 - 2) * 2, score.getScore());
        Assert.Equal(2, Play.Match().localBoard.round);
        Assert.Contains("OwnCountdown", Play.Do("screen"));
        // After the countdown a new board choice is shown with a #4 entry but no #5.
        string screen = Play.Do("wait 5.5");
        Assert.Contains("BoardChoice(Clone)#4", screen);
        Assert.DoesNotContain("BoardChoice(Clone)#5", screen);
    }

    [Fact]
    public void TimerCountsDownInHundredthsAndEndsTheMatch() {
        MatchScript match = Play.Single();
        TimerScript timer = match.transform.Find("Timer(Clone)").GetComponent<TimerScript>();
        timer.setTime(10000);
        Assert.Equal(10000, timer.getTime());
        PlayerLoop.Run(0.01f, 0.01f);
        // The drop from 10000 to 5999 in one hundredth of a second matches minutes, seconds and
        // hundredths, 1:00.00 to 0:59.99.
        Assert.Equal(5999, timer.getTime());
        timer.setTime(3);
        PlayerLoop.Run(0.03f, 0.01f);
        Assert.Equal(0, timer.getTime());
        // Reaching zero does not end the match at once; the following frame does.
        Assert.False(match.localBoard.tileHandler.gameOver);
        PlayerLoop.Run(0.01f, 0.01f);
        Assert.True(match.localBoard.tileHandler.gameOver);
        Assert.NotNull(GameObject.Find("GameOver(Clone)"));
    }

    [Fact]
    public void ConnectingToAListedServerThatIsGoneFails() {
        string host = System.IO.Path.Combine(Play.masterServer, "MinefieldVS-1.host");
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(host));
        // The listing points at port 1 on the loopback address, where connecting is expected to
        // fail.
        System.IO.File.WriteAllLines(host, new[] { "MinefieldVS", "gone", "127.0.0.1", "1" });
        Play.Menu();
        Play.Do("click Multi");
        Assert.Contains("clickable: Single, Multi, Options, Tutorial", Play.Do("click Back"));
        Play.Do("click Multi");
        Play.Do("click Connect");
        // The failure arrives asynchronously, so frames are stepped with short sleeps, up to 100
        // times, until its log line appears.
        for (int i = 0; i < 100 && !PlayerLoop.log.Contains("Unable to connect"); i++) {
            System.Threading.Thread.Sleep(20);
            PlayerLoop.Step(TextScreen.frameTime);
        }
        // The listing is deleted before the assert, so a failure does not leave it behind for
        // other tests.
        System.IO.File.Delete(host);
        Assert.Contains("Unable to connect", PlayerLoop.log);
    }

    [Fact]
    public void MultiplayerClientWaitsForSeedsThenShowsTheOpponentAndTheResult() {
        Play.Menu();
        Play.Do("click Multi");
        Assert.Contains("text StatusText: Searching for a server", Play.Do("click Connect"));
        MatchScript match = Play.Match();
        Play.FromServer(match.GetComponent<FromServer>(), "initPeerRPC", 99);
        // The peer setup alone must not offer boards; they appear only once the seeds arrive.
        Assert.DoesNotContain("BoardChoice", Play.Do("wait 0.5"));
        Play.FromServer(match.GetComponent<FromServer>(), "receiveBoardSeeds", 5, 6, 7, 8);
        Assert.Contains("BoardChoice(Clone)#4", Play.Do("wait 0.2"));
        Play.Do("click BoardChoice(Clone)#3");
        Assert.Equal(new int[4], match.boardSeeds);

        Play.FromServer(match.GetComponent<FromServer>(), "updateOpponentScore", 42);
        Assert.Contains("sprites 4 2 in Multiplayer Match(Clone)/EnemyObjects/AwayScore/Digits", Play.Do("screen"));
        Play.FromServer(match.GetComponent<FromServer>(), "matchEnd", false, 0);
        Assert.True(match.localBoard.tileHandler.gameOver);
        Assert.Contains("sprite Defeat", Play.Do("wait 3"));
    }
}

/*
 * Plays a single-player game end to end through text screen commands: the menu, the board chooser,
 * opening and flagging cells, hitting a mine, clearing the board, waiting out the match and
 * disconnecting back to the menu. Grid turns a board into a string so the chooser's preview can be
 * compared with the board being played.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SinglePlayerTests {
    [Fact]
    public void SingleMatchFromMenuToGameOver() {
        Play.Menu();
        string screen = Play.Do("click Single");
        float started = Time.time;
        // The chooser shows four boards.
        Assert.Equal(4, screen.Split('\n').Count(l => l.StartsWith("grid ") && l.Contains("BoardChoice(Clone)")));
        BoardChoiceScript choice = GameObject.Find("BoardChoice(Clone)").GetComponent<BoardChoiceScript>();
        string chosen = Grid(choice.tileHandler);
        Play.Do("click BoardChoice(Clone)");
        MatchScript match = Play.Match();
        TileHandler th = match.localBoard.tileHandler;
        // The played board matches the preview that was clicked.
        Assert.Equal(chosen, Grid(th));

        TileScript safe = th.tiles.Cast<TileScript>().First(t => t.covered && !t.bomb && !t.item);
        screen = Play.Do("click A " + Play.Cell(safe));
        Assert.False(safe.covered);
        Assert.True(match.localBoard.score.getScore() >= 2);

        TileScript mine = th.tiles.Cast<TileScript>().First(t => t.bomb);
        Play.Do("rclick A " + Play.Cell(mine));
        Assert.True(mine.flagged);
        Assert.Contains("sprites 1 4 in Multiplayer Match(Clone)/PlayerObjects/Counter(Clone)/Digits", Play.Do("rclick A " + Play.Cell(mine)) + Play.Do("rclick A " + Play.Cell(mine)));
        Play.Do("rclick A " + Play.Cell(mine));
        int before = match.localBoard.score.getScore();
        Play.Do("click A " + Play.Cell(mine));
        // Opening a mine costs 20 points.
        Assert.Equal(before - 20, match.localBoard.score.getScore());
        Assert.Contains("sprite Boom", Play.Do("wait 0.3"));

        foreach (TileScript t in th.tiles)
            if (t.covered && !t.bomb)
                Play.Do("click A " + Play.Cell(t));
        Assert.Contains("OwnCountdown", Play.Do("screen"));
        Assert.Equal(2, match.localBoard.round);
        screen = Play.Do("wait 5.5");
        Assert.Contains("BoardChoice(Clone)", screen);
        Assert.Contains("sprites 2 1 in Multiplayer Match(Clone)/RoundCounter(Clone)", screen);

        // Waits until 180.2 seconds after the chooser opened, by which point the timer shows
        // zeros.
        screen = Play.Do("wait " + (started + 180.2f - Time.time));
        Assert.Contains("sprite 0 in Multiplayer Match(Clone)/Timer(Clone) x6", screen);
        Assert.Contains("boardsCleared: 1", PlayerLoop.log);
        Assert.Contains("sprite Victory", Play.Do("wait 2.5"));
        Play.Do("click BoardChoice(Clone)");
        Assert.Empty(Play.Errors());

        screen = Play.Do("click Disconnect(Clone)");
        Assert.Contains("clickable: Single, Multi, Options, Tutorial", screen);
        Assert.Null(GameObject.Find("Multiplayer Match(Clone)"));
    }

    static string Grid(TileHandler th) {
        // Opened cells are written as their sprite name, so number tiles are compared too.
        return string.Join("", th.tiles.Cast<TileScript>().Select(t => t.bomb ? "*" : t.covered ? "#" : t.rend.sprite.name));
    }
}

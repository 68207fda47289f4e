/*
 * Drives the options screen, the interactive tutorial and the slide tutorial through screen
 * commands, then follows the tutorial clips frame by frame. States steps the player loop one frame
 * time at a time and records each change of a state string. AssertLoops requires the first
 * recorded changes to be the given cycle twice, then its first state again, which shows the clip
 * returns to its start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OptionsAndTutorialTests {
    const string menu = "clickable: Single, Multi, Options, Tutorial";

    [Fact]
    public void OptionsSlidersColourTheBackground() {
        Play.Menu();
        Assert.Contains("slider Green: 0.75", Play.Do("click Options"));
        // The slider maps to a colour byte: 0.2 × 255 = 51 = 0x33, and the 1 for blue gives FF.
        Assert.Contains("sprite Background #FF3300 in Background x42", Play.Do("slider Green 0.2"));
        Assert.Contains("sprite Background #FF33FF in Background x42", Play.Do("slider Blue 1"));
        Color chosen = Play.Find<PlayerValues>("PlayerValues").interfaceColors[0];
        Assert.Equal(new[] { 1f, 0.2f, 1f }, new[] { chosen.r, chosen.g, chosen.b });
        Assert.Contains(menu, Play.Do("click Back"));
        // The chosen value survives leaving and reopening the options.
        Assert.Contains("slider Green: 0.20", Play.Do("click Options"));
    }

    [Fact]
    public void InteractiveTutorialAdvancesOnTheExpectedActions() {
        Play.Menu();
        Play.Do("click Tutorial");
        Assert.Contains("Press the button below to continue", Play.Do("click Basics"));
        Assert.Contains("Flag it by pressing the right mouse button", Play.Do("click Continue"));
        // Right-clicking another cell and left-clicking the target do not finish this step; only
        // flagging 7 0 does.
        Play.Do("rclick A 7 1");
        Play.Do("click A 7 0");
        Assert.Contains("Flag it by pressing the right mouse button", Play.Do("screen"));
        Assert.Contains("flag the rest of the mines", Play.Do("rclick A 7 0"));
        foreach (string cell in new[] { "5 1", "5 5", "9 4" })
            Play.Do("rclick A " + cell);
        // Flagging the last of the five mines moves on to uncovering.
        Assert.Contains("Uncover them by pressing the left mouse button", Play.Do("rclick A 9 5"));
        Play.Do("click A 6 0");
        Assert.Contains("Press the button to continue", Play.Do("click A 5 0"));
        Assert.Contains("sprite x1 in Tutorial(Clone)/InteractiveTutorial(Clone)/Multiplayer Match(Clone)/ItemBar(Clone)/Item1", Play.Do("click Continue"));
        Play.Do("click A 4 0");
        Play.Do("key 1");
        // After the boot is used on 4 0, the tutorial asks for a flag by hand, which the right
        // click on 4 1 then gives.
        Assert.Contains("Flag the highlighted tile to continue", Play.Do("click A 4 0"));
        Assert.Contains("Continue uncovering the tiles", Play.Do("rclick A 4 1"));
        Play.Do("click A 3 0");
        Assert.Contains("Uncovering an empty tile automatically uncovers", Play.Do("click A 3 1"));
        string screen = Play.Do("click A 2 0");
        Assert.Contains("The Grenade is an item", screen);
        Assert.Contains("sprite x1 in Tutorial(Clone)/InteractiveTutorial(Clone)/Multiplayer Match(Clone)/ItemBar(Clone)/Item2", screen);
        Play.Do("key 3");
        Play.Do("click A 3 7");
        TileHandler th = Play.Match().localBoard.tileHandler;
        Assert.False(th.tiles[7, 3].covered);
        Assert.Equal(0, GameObject.Find("Highlights").transform.childCount);
        // The whole walk-through must log no errors.
        Assert.Empty(Play.Errors());
        Assert.Contains(menu, Play.Do("click BackButton"));
    }

    [Fact]
    public void SlideTutorialShowsItsSlidesWithArrows() {
        Play.Menu();
        Play.Do("click Tutorial");
        string screen = Play.Do("click Items");
        // An arrow appears only where another slide exists: no left arrow on the first slide, no
        // right arrow on the last.
        Assert.Contains("clickable: BackButton, RightArrow", screen);
        Assert.Contains("Slide1/B1:", screen);
        screen = Play.Do("click RightArrow");
        Assert.Contains("clickable: BackButton, LeftArrow, RightArrow", screen);
        Assert.Contains("Slide2/B2", screen);
        Assert.DoesNotContain("Slide1", screen);
        screen = Play.Do("click RightArrow");
        Assert.Contains("clickable: BackButton, LeftArrow", screen);
        Assert.Contains("Slide3/B3a", screen);
        Assert.Contains("Slide2/B2", Play.Do("click LeftArrow"));
        Assert.Contains("clickable: Basics, Items, Tactics, ItemsAdv, BackButton", Play.Do("click BackButton"));
        Assert.Contains("sprite TacticsSlide1", Play.Do("click Tactics"));
        Play.Do("click BackButton");
        Assert.Contains(menu, Play.Do("click BackButton"));
    }

    static string Names(IEnumerable<SpriteRenderer> tiles) {
        return string.Join("", tiles.Select(t => t.sprite.name));
    }

    /// <summary>Runs a clip for two of its loops and returns the states it went through.</summary>
    static List<string> States(Func<string> state, float seconds) {
        var seen = new List<string> { state() };
        // States are recorded only when they differ from the last one, so a clip that stays still
        // yields a single entry.
        for (float t = 0; t < seconds; t += TextScreen.frameTime) {
            PlayerLoop.Step(TextScreen.frameTime);
            if (state() != seen[seen.Count - 1])
                seen.Add(state());
        }
        return seen;
    }

    static void AssertLoops(List<string> states, params string[] loop) {
        // For a cycle a, b the first five recorded states must be a, b, a, b, a; the final extra
        // entry shows the clip comes back to its start.
        Assert.Equal(loop.Concat(loop).Concat(new[] { loop[0] }).ToArray(), states.Take(loop.Length * 2 + 1).ToArray());
    }

    [Fact]
    public void ClipsChangeTheirTilesStageByStageAndLoop() {
        Play.Menu();
        Play.Do("click Tutorial");
        Play.Do("click Items");
        B1Anim b1 = Play.Find<B1Anim>("B1");
        B1aAnim b1a = Play.Find<B1aAnim>("B1a");
        var b1States = new List<string> { Names(b1.tiles) + b1.splash.text };
        var atReset = new List<Vector2>();
        // b1 is sampled inside b1a's state function, so both clips are tracked on the same frames
        // in one run.
        List<string> b1aStates = States(() => {
            string s = Names(b1.tiles) + b1.splash.text;
            if (s != b1States[b1States.Count - 1]) {
                b1States.Add(s);
                if (s == "######")
                    atReset.Add(b1.cursor.transform.position);
            }
            return Names(b1a.tiles) + b1a.splash.activeSelf;
        }, 19.5f);
        AssertLoops(b1States, "######", "F#####*right click*", "F.####*left click*", "F.1###*left click*", "F.1F##*right click*", "F.1FF#*right click*", "F.1FF2*left click*");
        AssertLoops(b1aStates, "####False", "....True");
        // The cursor is at the same place at both resets but elsewhere at the end, so it moves
        // during a loop and is put back.
        Assert.Equal(atReset[0], atReset[1]);
        Assert.NotEqual(atReset[0], (Vector2)b1.cursor.transform.position);

        Play.Do("click RightArrow");
        B2Anim b2 = Play.Find<B2Anim>("B2");
        AssertLoops(States(() => b2.tile.sprite.name + b2.tile2.sprite.name + b2.splash1.activeSelf + b2.splash2.activeSelf, 4.5f), "##FalseFalse", "F.TrueTrue");

        Play.Do("click RightArrow");
        B3Anim b3 = Play.Find<B3Anim>("B3");
        B3aAnim b3a = Play.Find<B3aAnim>("B3a");
        var b3States = new List<string> { Names(b3.tiles) + b3.digit.sprite.name + b3.splash.text };
        List<string> b3aStates = States(() => {
            string s = Names(b3.tiles) + b3.digit.sprite.name + b3.splash.text;
            if (s != b3States[b3States.Count - 1])
                b3States.Add(s);
            return Names(b3a.tiles) + b3a.digit.sprite.name + b3a.splash.text;
        }, 17f);
        AssertLoops(b3States, "#####3", "F####2*right click*", "F.###2*left click*", "F..##2*left click*", "F...#2*left click*", "F....2*left click*");
        AssertLoops(b3aStates, "###0", "F##1*right click*", "FF#2*right click*", "FF.2*left click*");
    }
}

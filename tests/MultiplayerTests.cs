/*
 * Starts one real server and two client processes that share a fresh master server directory. It
 * then checks that a move on one client shows on the other. The server counts as registered once
 * any file appears in that directory. Both clients then connect and each picks a board. The grid
 * and score each client prints for itself are compared with what the other prints for its
 * opponent.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class MultiplayerTests {
    /// <summary>The rows of a grid whose label holds the text, as printed on a screen.</summary>
    static string[] Grid(string screen, string label) {
        string[] lines = screen.Split('\n');
        int at = Array.FindIndex(lines, l => l.StartsWith("grid ") && l.Contains(label));
        // The grid's own line and the one after it are skipped, the next ten rows are taken, and
        // the four-character row label and the spaces are dropped, so a cell is read by column
        // index.
        return lines.Skip(at + 2).Take(10).Select(l => l.Substring(4).Replace(" ", "")).ToArray();
    }

    static string Line(string screen, string start) {
        return screen.Split('\n').FirstOrDefault(l => l.StartsWith(start) || l.Contains(start));
    }

    [Fact]
    public void ServerAndTwoClientsPlayAMove() {
        string master = Path.Combine(Path.GetTempPath(), "minefield-test-" + Guid.NewGuid().ToString("N"));
        using (var server = new GameProcess("server", master))
        using (var a = new GameProcess("client", master))
        using (var b = new GameProcess("client", master)) {
            for (DateTime end = DateTime.Now.AddSeconds(30); !Directory.Exists(master) || Directory.GetFiles(master).Length == 0; Thread.Sleep(100))
                Assert.True(DateTime.Now < end, "the server did not register: " + server.Output);
            foreach (GameProcess client in new[] { a, b }) {
                client.Type("click Multi");
                client.Type("click Connect");
            }
            a.WaitForScreen("BoardChoice(Clone)#4");
            b.WaitForScreen("BoardChoice(Clone)#4");
            a.Type("click BoardChoice(Clone)");
            b.Type("click BoardChoice(Clone)#2");
            string[] own = Grid(a.WaitForScreen("Item6, InfiniteWeapons"), "PlayerObjects");
            string seen = string.Join("|", Grid(b.WaitForScreen("Item6, InfiniteWeapons"), "EnemyObjects"));
            Assert.Equal(string.Join("|", own), seen);

            // The first row holding both a covered cell and a 1 is used, and its first covered
            // cell is clicked.
            int row = Enumerable.Range(0, 10).First(r => own[r].Contains("#") && own[r].Contains("1"));
            int col = own[row].IndexOf('#');
            a.Type("click A " + row + " " + col);
            string screen = b.WaitForScreen("Item6, InfiniteWeapons");
            // The move reaches b over the network, so the screen is requested again, up to 20 more
            // times, until that cell is no longer covered.
            for (int i = 0; i < 20 && Grid(screen, "EnemyObjects")[row][col] == '#'; i++)
                screen = b.WaitForScreen("Item6, InfiniteWeapons");
            Assert.NotEqual('#', Grid(screen, "EnemyObjects")[row][col]);
            string score = Line(a.WaitForScreen("clickable"), "PlayerObjects/LocalScore/Digits");
            // Both score lines are cut at the length of a's text before " in ", so the digits a
            // shows for itself must equal those b shows for its opponent.
            Assert.Equal(score.Substring(0, score.IndexOf(" in ")), Line(screen, "EnemyObjects/AwayScore/Digits").Substring(0, score.IndexOf(" in ")));

            a.Type("click Disconnect(Clone)");
            a.WaitForScreen("clickable: Single, Multi, Options, Tutorial");
            Assert.DoesNotContain("Error", server.Output + a.Output + b.Output);
        }
        // The directory is deleted after the using block, once all three processes have been
        // killed.
        Directory.Delete(master, true);
    }
}

/*
 * Plays networked games between this process and one to three other example processes on the local
 * machine. Peer starts a second game with its own data folder, writes commands to its standard
 * input and collects its output up to a marker reply. While it waits, it keeps running this
 * process's frames so both games move on together. MultiplayerTests hosts or joins through menu
 * commands and uses Until to step all games until a condition holds. The tests check the lobby,
 * countdown and result windows. Dispose stops every peer before the base World cleanup.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The other player: an example process with its own data folder, fed typed commands.
    /// While it works, this process keeps running its own frames, as both games run at once.</summary>
    sealed class Peer : IDisposable
    {
        readonly Process process;
        /// <summary>
        /// Output lines are added by the process's read callbacks and taken off by Run.
        /// </summary>
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>What the other game logged (Debug goes to its standard error).</summary>
        public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
        /// <summary>
        /// A fresh folder for each peer, so peers never share saved data. Dispose deletes it.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "racetests", Guid.NewGuid().ToString("N"));

        public Peer()
        {
            // Redirecting the standard streams requires UseShellExecute to be false.
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            // ArgumentList passes each argument separately, so the paths need no quoting.
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--data", data }) info.ArgumentList.Add(arg);
            process = Process.Start(info);
            // A null Data marks the end of the stream and is skipped.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) Log.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // The constructor blocks until the peer has run the World.PastSplash commands and
            // answered.
            Run(World.PastSplash);
        }

        /// <summary>Runs the commands in the other game and returns what it printed.</summary>
        public string Run(params string[] commands)
        {
            foreach (string command in commands) process.StandardInput.WriteLine(command);
            // The marker command: its reply, for a path with no object, ends this batch's output,
            // because the peer answers the commands in order.
            process.StandardInput.WriteLine("show /sync");
            StringBuilder output = new StringBuilder();
            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end)
            {
                // Waits at most 5 ms for a line. If none comes, one frame of this game runs so its
                // side of the network keeps going.
                if (!lines.TryTake(out string line, 5)) { Host.Frame(); continue; }
                if (line == "no active object at /sync") return output.ToString();
                output.AppendLine(line);
            }
            // After 60 seconds without the marker, the partial output goes into the exception
            // message.
            throw new TimeoutException("the other player did not answer: " + output);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already ended, and that
            // is ignored, as is an IOException from deleting the data folder.
            try { process.Kill(); process.WaitForExit(); } catch (InvalidOperationException) { }
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }

    public class MultiplayerTests : World
    {
        const string Multi = "/MainMenu/Canvas/MultiplayerMain";
        const string Lobby = Multi + "/LobbyServer";
        const string Window = "/Level/GameControl/Canvas/";
        Peer peer, peer2, peer3;

        /// <summary>
        /// Peers are stopped before the base cleanup runs.
        /// </summary>
        public override void Dispose()
        {
            peer?.Dispose();
            peer2?.Dispose();
            peer3?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Returns null when the path or its Text component is missing, so Until conditions can
        /// test for text that has not appeared yet.
        /// </summary>
        static string Text(string path) { return Shell.Resolve(path)?.GetComponent<Text>()?.text; }
        /// <summary>
        /// Trailing newlines are trimmed and the line breaks joined with " | ", so "Points\n1\n0\n"
        /// becomes "Points | 1 | 0". The path must resolve to a Text.
        /// </summary>
        static string Lines(string path) { return Text(path).TrimEnd('\n').Replace("\n", " | "); }

        static void Run(params string[] commands)
        {
            // Like MenuScreens.Do, every command must return empty output, but there is no
            // shorthand for clicks.
            foreach (string command in commands) Assert.Equal(string.Empty, Shell.Run(command));
        }

        /// <summary>Runs both games until done (the other players a few frames a step).</summary>
        void Until(Func<bool> done, int frames = 1500)
        {
            // Runs up to the given number of frames here. On every fifth step (0, 5, 10...) each
            // peer runs five frames, so all games advance at about the same pace.
            for (int i = 0; i < frames && !done(); i++)
            {
                Host.Frame();
                if (i % 5 == 0) { peer?.Run("frames 5"); peer2?.Run("frames 5"); peer3?.Run("frames 5"); }
            }
            // The condition is checked once more, so running out of frames fails the test.
            Assert.True(done());
        }

        /// <summary>
        /// The menu commands a peer uses to join this host. The final wait passes once the client
        /// lobby shows its waiting text, and tests look for "ok" in the output.
        /// </summary>
        static string[] Join(string name)
        {
            return new[]
            {
                "click /MainMenu/Canvas/MainMenu/ButtonMultiplayer", "frames 2", "type " + Multi + "/InputPlayerName " + name,
                "click " + Multi + "/ButtonJoin", "frames 2", "type " + Multi + "/Join/InputServerIP 127.0.0.1", "click " + Multi + "/Join/ButtonConnect",
                "wait " + Multi + "/LobbyClient/TextWaiting Waiting for 300"
            };
        }

        void HostGame(string name)
        {
            StartGame();
            // The first Server click has no name typed, so the name error must appear before
            // hosting is allowed.
            Run("click /MainMenu/Canvas/MainMenu/ButtonMultiplayer", "frames 2", "click " + Multi + "/ButtonServer");
            Assert.NotNull(Shell.Resolve(Multi + "/TextNameError"));
            Run("type " + Multi + "/InputPlayerName " + name, "click " + Multi + "/ButtonServer", "frames 2");
            // Hosting shows the local address and port 25000.
            Assert.Equal("IP Address: 127.0.0.1    Port: 25000", Text(Multi + "/Server/TextIPAddress"));
        }

        /// <summary>
        /// Three "a" presses, the same three straights the menu tests build.
        /// </summary>
        static string[] Build = { "key a", "key a", "key a" };

        [Fact]
        public void BuildNDriveGameFromLobbyToResultsAndBack()
        {
            // One unlocked level gives the host's level list an entry to pick, and it is saved
            // before hosting.
            ApplicationData.SetUnlockedLevels(1);
            PlayerPrefs.Save();
            HostGame("Alice");
            peer = new Peer();
            // The peer joins under the host's own name.
            Assert.Contains("ok", peer.Run(Join("Alice")));
            Assert.DoesNotContain(peer.Log, line => line.StartsWith("Exception"));
            Run("click " + Multi + "/Server/ButtonBuildNDrive", "click " + Multi + "/Server/BuildNDriveMenu/ButtonNewGame", "frames 2",
                "click " + Multi + "/Server/LevelList/LevelEntry(Clone)[0]");
            // The host's entry is starred, and the peer with the same name gets " (2)" appended.
            Assert.Equal("2 Players: | Alice* | Alice (2)", Lines(Lobby + "/TextPlayerList"));
            // The peer's own screen stars its entry.
            Assert.Contains("Alice (2)*", peer.Run("screen"));
            Assert.Equal("Game mode: Build'n'Drive", Text(Lobby + "/TextGameMode"));

            Run("click " + Lobby + "/ButtonStartGame");
            Until(() => Text(Window + "MultiplayerWindow/TextStatus")?.StartsWith("Game start in") == true);
            // With two players, first place is worth one point. With four it is worth three, so
            // first place gets one point fewer than the number of players.
            Assert.Contains("1st Place ...  1 Point", Text(Window + "MultiplayerWindow/TextGameStartInfo"));
            Until(() => Shell.Resolve(Window + "MultiplayerWindow") == null);
            peer.Run(Build);
            Run(Build);
            // Only the host drives. The peer builds but never finishes and waits for the closing
            // message.
            Run("frames 300", "hold w 150");
            Assert.Contains("ok", peer.Run("wait " + Window + "TextNetworkMessages The game ends in 200"));
            Until(() => Shell.Resolve(Window + "RaceResultWindow") != null);
            Assert.Equal("Page 1/2 | Alice | Alice (2)", Lines(Window + "RaceResultWindow/TextNames"));
            Assert.Equal("Race points | +1", Lines(Window + "RaceResultWindow/TextPoints"));
            // The peer did not finish, so its rank is shown as "-.".
            Assert.Equal(" | 1. | -.", Lines(Window + "RaceResultWindow/TextRank"));
            // The peer sees the result window with its disconnect button.
            Assert.Contains("ButtonsClient/ButtonDisconnect", peer.Run("wait " + Window + "RaceResultWindow/TextGameInfo Level 1 300", "screen"));

            Run("click " + Window + "RaceResultWindow/ButtonsServerBND/ButtonPlayAgain");
            Until(() => Shell.Resolve(Window + "MultiplayerWindow") != null);
            Run("click " + Window + "ButtonEndGame", "frames 10");
            Assert.Contains("ok", peer.Run("wait " + Multi + "/LobbyClient/TextPlayerPoints 1 300"));
            // The host kept the point from the race and the peer has none.
            Assert.Equal("Points | 1 | 0", Lines(Lobby + "/TextPlayerPoints"));
            peer.Run("click " + Multi + "/LobbyClient/ButtonBack", "frames 5");
            // After the peer leaves the lobby, the host's list drops to one player.
            Until(() => Text(Lobby + "/TextPlayerList").StartsWith("1 Player:"));
        }

        [Fact]
        public void RaceOnlyOverFavouritesWithFourPlayers()
        {
            ApplicationData.current_level = 1;
            // The same track is saved twice. Each save's track_name keys its favourite flag,
            // giving two favourites on level 1.
            for (int i = 0; i < 2; i++)
            {
                ApplicationData.SaveTrack(false, "3|0,0,0,0,0|0,0,10,0,0|0,0,20,0,0");
                PlayerPrefs.SetString(ApplicationData.track_name + "_favorit", "1");
            }
            PlayerPrefs.Save();
            HostGame("Alice");
            peer = new Peer();
            peer.Run(Join("Bob"));
            peer2 = new Peer();
            peer2.Run(Join("Carol"));
            peer3 = new Peer();
            peer3.Run(Join("Dave"));
            string select = Multi + "/Server/RaceSelectTracks/";
            // Race only, with both favourite tracks added to the selection.
            Run("click " + Multi + "/Server/ButtonRaceOnly", "click " + Multi + "/Server/RaceOnlyMenu/ButtonNewGame", "frames 3",
                "click " + select + "ListFavorites/TrackEntryAdd(Clone)[0]/ButtonAdd", "click " + select + "ListFavorites/TrackEntryAdd(Clone)[1]/ButtonAdd");
            Assert.Equal("Selected Tracks (2)", Text(select + "TextSelectedTracks"));
            Run("click " + select + "ButtonLobby", "frames 5");
            Assert.Equal("Game mode: Race only", Text(Lobby + "/TextGameMode"));

            Run("click " + Lobby + "/ButtonStartGame");
            Until(() => Text(Window + "MultiplayerWindow/TextGameStartInfo")?.Contains("Track 1/2") == true);
            Assert.Contains("1st Place ... 3 Points", Text(Window + "MultiplayerWindow/TextGameStartInfo"));
            Until(() => Shell.Resolve(Window + "MultiplayerWindow") == null);
            // Race only offers no building.
            Assert.Null(Shell.Resolve(Window + "Build/ButtonStraight"));
            // Driving starts only when the camera's ControlDrive allows it.
            Until(() => GameObject.Find("/Level/GameControl/Main Camera").GetComponent<ControlDrive>().allow_drive);
            foreach (Peer other in new[] { peer, peer2, peer3 }) other.Run("hold w 200");   // all finish, Alice last
            Run("hold w 150");
            Until(() => Shell.Resolve(Window + "RaceResultWindow") != null);
            Assert.Equal("Page 1/2 | Bob | Carol | Dave | Alice", Lines(Window + "RaceResultWindow/TextNames"));
            Assert.Equal("Race points | +3 | +2 | +1 | +0", Lines(Window + "RaceResultWindow/TextPoints"));
            Assert.Equal(" | 1. | 2. | 3. | 4.", Lines(Window + "RaceResultWindow/TextRank"));
            // The result window turns to page 2 by itself, within 300 frames.
            Until(() => Text(Window + "RaceResultWindow/TextNames").StartsWith("Page 2/2"), 300);
            Assert.Equal("Overall points | 3 | 2 | 1 | 0", Lines(Window + "RaceResultWindow/TextPoints"));

            Run("click " + Window + "RaceResultWindow/ButtonsServerRace/ButtonNextTrack");
            Until(() => Text(Window + "MultiplayerWindow/TextGameStartInfo")?.Contains("Track 2/2 Last Track!") == true);
            Until(() => Shell.Resolve(Window + "MultiplayerWindow") == null);
            // On the second track only the host drives.
            Run("frames 300", "hold w 150");
            Until(() => Shell.Resolve(Window + "RaceResultWindow/ButtonsServerRaceEnd/ButtonLobby") != null);
            Assert.Equal("Track 2/2 - Game Completed", Text(Window + "RaceResultWindow/TextGameInfo"));
            Until(() => Text(Window + "RaceResultWindow/TextNames").StartsWith("Page 2/2"), 300);
            // The host, last on track 1 with 0, finishes track 2 alone for +3 and ties the first
            // peer on 3. The tied second rank is left blank.
            Assert.Equal(" | 1. |  | 3. | 4.", Lines(Window + "RaceResultWindow/TextRank"));   // Alice and Bob tie on 3
            Run("click " + Window + "RaceResultWindow/ButtonsServerRaceEnd/ButtonLobby", "frames 5");
            // The lobby keeps the overall points: 3, 3, 2 and 1.
            Assert.Equal("Points | 3 | 3 | 2 | 1", Lines(Lobby + "/TextPlayerPoints"));
            Run("click " + Lobby + "/ButtonStartGame");
            // Starting a new game resets the host's points, index 0, to "0".
            Assert.Equal("0", GameObject.Find("/NetworkController").GetComponent<NetworkController>().player_points[0]);
        }

        [Fact]
        public void JoiningRefusesBadAddressesAndOtherVersionsAndSeesDisconnects()
        {
            StartGame();
            string join = Multi + "/Join/";
            Run("click /MainMenu/Canvas/MainMenu/ButtonMultiplayer", "frames 2", "type " + Multi + "/InputPlayerName Bob", "click " + Multi + "/ButtonJoin", "frames 2");
            Run("type " + join + "InputServerIP nowhere", "click " + join + "ButtonConnect");
            // Text that is not an address is refused before any connection is tried.
            Assert.Equal("IncorrectParameters", Text(join + "TextStatus"));
            Run("type " + join + "InputServerIP 127.0.0.1", "click " + join + "ButtonConnect");
            // No server is running yet, so the connection fails.
            Until(() => Text(join + "TextStatus") == "Error: ConnectionFailed");

            peer = new Peer();
            peer.Run("click /MainMenu/Canvas/MainMenu/ButtonMultiplayer", "frames 2", "type " + Multi + "/InputPlayerName Alice", "click " + Multi + "/ButtonServer", "frames 5");
            // This process's version text is changed before connecting, while the peer runs with
            // its own.
            ApplicationData.versiontxt = "T-0.9";
            Run("click " + join + "ButtonConnect");
            Until(() => Text(Multi + "/LobbyClient/TextPlayerList")?.Contains("The server version is different") == true);
            Run("click " + join + "ButtonDisconnect");
            Assert.Equal("Disconnected from server.", Text(join + "TextStatus"));

            // Set back to the value this test expects to match the peer's version, so the join
            // succeeds.
            ApplicationData.versiontxt = "T-1.0";
            Run("click " + join + "ButtonConnect");
            Until(() => Text(Multi + "/LobbyClient/TextWaiting") == "Waiting for Alice to start the game...");
            // Closing the server on the peer makes the client report the disconnect and leave the
            // client lobby.
            peer.Run("click " + Multi + "/Server/ButtonClose", "frames 5");
            Until(() => Text(join + "TextStatus") == "Disconnected from the server.");
            Assert.Null(Shell.Resolve(Multi + "/LobbyClient"));
        }
    }
}

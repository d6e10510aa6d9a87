/*
 * Drives the example game's menus through typed commands and checks what is on screen by resolving
 * object paths. MenuScreens supplies the path prefixes and helpers that every test uses. Do and
 * Mistake run commands, Shown, Get and Text read the scene, and Campaign and Track write saved
 * progress and tracks through the game's own storage. The usual order is to prepare storage, call
 * StartGame or StartIn, then click and advance frames. Some tests call Restart to check what
 * survives a new start. Three test classes cover the main menu with options and car choice, the
 * campaign menu with its statistics, and the level, track and favourite lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The player's side of the menus: typed commands through the example's scenes; saved
    /// tracks and campaign progress are prepared through the game's own storage before the start.</summary>
    public abstract class MenuScreens : World
    {
        /// <summary>
        /// Each prefix ends in a slash, so a child name can be appended directly, as in M +
        /// "MainMenu/ButtonExit".
        /// </summary>
        protected const string M = "/MainMenu/Canvas/", L = "/Level/GameControl/Canvas/", Loading = "/LevelLoader/Canvas/LoadingScreen/";
        /// <summary>
        /// Cp keeps the scene's own spelling of the object name. Stats is the container whose
        /// horizontal position shows which statistics page is on screen.
        /// </summary>
        protected const string Cp = M + "Campain/", Stats = Cp + "StatisticArea/Statistic/", PauseExit = L + "Pause/ImagePauseBG/Buttons/ButtonsMove/ButtonExit";
        protected const string A = M + "OptionsAudio/", C = M + "OptionsControl/", V = M + "OptionsView/";

        /// <summary>Commands the player types, a bare path being a click; each must work.</summary>
        protected static void Do(params string[] lines)
        {
            // A line starting with "/" is sent as "click <path>", and any other line, such as
            // "frames 5" or "key a", is sent unchanged. The first reply that is not empty fails
            // the test, and the remaining lines are not run.
            foreach (string line in lines) Assert.Equal(string.Empty, Shell.Run(line.StartsWith("/") ? "click " + line : line));
        }
        /// <summary>A harmless mistake: the example says what went wrong.</summary>
        protected static void Mistake(string line) { Assert.NotEqual(string.Empty, Shell.Run(line)); }
        /// <summary>
        /// A path counts as shown when Shell.Resolve finds an object for it, so every visibility
        /// check in these tests rests on Resolve returning null for objects that are not active.
        /// </summary>
        protected static bool Shown(string path) { return Shell.Resolve(path) != null; }
        /// <summary>
        /// Checks Shown first so that a missing object fails with its path in the message, instead
        /// of a null reference on GetComponent.
        /// </summary>
        protected static T Get<T>(string path) where T : Component { Assert.True(Shown(path), "not shown: " + path); return Shell.Resolve(path).GetComponent<T>(); }
        protected static string Text(string path) { return Get<Text>(path).text; }
        /// <summary>
        /// Returns (left arrow shown, right arrow shown) for the campaign statistics pages.
        /// </summary>
        protected static (bool, bool) PageArrows() { return (Shown(Cp + "ButtonLeft"), Shown(Cp + "ButtonRight")); }
        /// <summary>
        /// The bracketed index picks the i-th LevelEntry(Clone) under the list, counting from zero,
        /// so Entry(0) is level 1.
        /// </summary>
        protected static string Entry(int i) { return M + "Levels/List/LevelEntry(Clone)[" + i + "]/"; }
        protected static string TrackEntry(string menu, int i) { return M + menu + "/List/TrackEntry(Clone)[" + i + "]/"; }
        /// <summary>
        /// Waits five frames after the click so the opened menu is in place before the next check.
        /// </summary>
        protected static void OpenMenu(string button) { Do(M + "MainMenu/" + button, "frames 5"); }
        protected static void StartIn(string button) { StartGame(); OpenMenu(button); }
        /// <summary>The loading screen names the level, then it loads.</summary>
        protected static void Loads(string level) { Assert.StartsWith(level + " ", Text(Loading + "TextInfo")); Do("frames 10"); }

        /// <summary>Campaign progress as the score screen saves it after each passed level.</summary>
        protected static void Campaign(int passed)
        {
            // A fresh CampainData. With passed at 0 the loop body never runs and nothing is saved.
            CampainData data = new CampainData();
            // Each pass sets the fields, then saves, reloads and moves to the next level. For
            // passed = 2: level 1 gives (2, 100, "1001;11.5"), then level 2 gives (3, 200,
            // "1002;12.5"). The campaign tests expect this to appear as "Level: 3", "Score: 200",
            // costs 1001 and 1002, and times 00:11:50 and 00:12:50.
            for (int level = 1; level <= passed; data.Save(), data.Reload(), level++)
                (data.level, data.score, data.new_statistic) = (level + 1, data.score + 100, (1000 + level) + ";" + (10 + level) + ".5");
        }

        /// <summary>A saved track (three straights to the finish) as the game saves it after a race.</summary>
        protected static void Track(int level, int price, float time, bool favorit = false)
        {
            (ApplicationData.current_level, ApplicationData.level_build_price, ApplicationData.level_race_time) = (level, price, time);
            // The level, price and time are set on ApplicationData before SaveTrack, and the list
            // tests later expect exactly these values for the saved track. The string describes
            // three straights to the finish.
            ApplicationData.SaveTrack(false, "3|0,0,0,0,0|0,0,10,0,0|0,0,20,0,0");
            // track_name is read after SaveTrack, so the favourite flag is keyed as
            // "<track_name>_favorit" to the track just saved.
            if (favorit) PlayerPrefs.SetString(ApplicationData.track_name + "_favorit", "1");
        }

        /// <summary>The README's session: three straights to the finish, drive, then the second score page.</summary>
        protected static void PlayLevelToScore(string play)
        {
            // Three "a" presses build the straights, "hold w 200" drives to the finish, and the
            // last click turns from the first score page to the second. The frame counts give the
            // level time to load, start the race and show the scores.
            Do(play, "frames 10", "key a", "key a", "key a", "frames 300", "hold w 200", "frames 400", L + "Score/ScorePage1/ImageBuildResultBG/ImageNextPage", "frames 50");
        }

        /// <summary>
        /// Opens the pause menu, waits for it to appear, chooses exit, confirms, and gives the main
        /// menu six frames to come back.
        /// </summary>
        protected static void ExitLevelByPause() { Do(L + "ImagePause", "frames 30", PauseExit, L + "AskExit/ButtonYes", "frames 6"); }
    }

    /// <summary>Splash, main menu navigation, options, car choice.</summary>
    public class MainMenuTests : MenuScreens
    {
        /// <summary>
        /// Runs twice: once leaving the splash by a key press, once by waiting.
        /// </summary>
        [Theory]
        [InlineData(true)]    // a key after the first second
        [InlineData(false)]   // or five seconds
        public void SplashGoesOnToTheMainMenu(bool press_key)
        {
            // Shell.Start begins at the splash screen, unlike StartGame, which the other tests
            // use.
            Shell.Start();
            Assert.Equal("/Splash/Canvas/TextPressAnyKey: Press any key", Shell.Screen());
            // A space press followed by 40 frames leaves the scene unchanged, as the next
            // assertion confirms.
            Do("key space", "frames 40");   // a key in the first second is ignored
            Assert.Equal("Splash", Host.CurrentScene);
            // With a key, 10 more frames pass before the press. Without one, 220 frames pass with
            // no key at all.
            Do(press_key ? "frames 10" : "frames 220");
            if (press_key) Do("key space");
            Assert.Equal("MainMenu", Host.CurrentScene);
            // The splash root is gone and the main menu's campaign button can be resolved.
            Assert.True(!Shown("/Splash") && Shown(M + "MainMenu/ButtonCampain"));
        }

        [Fact]
        public void MainMenuOpensEachMenuAndTheBackKeyReturns()
        {
            StartGame();
            // Each pair is a main menu button and a path that only the menu it opens shows.
            foreach (var (button, shows) in new[] { ("ButtonCampain", "Campain/ButtonPlay"), ("ButtonTracks", "Levels/List"),
                ("ButtonFavorits", "Favorits/TextLevel"), ("ButtonOptions", "Options/ButtonAudio"), ("ButtonMultiplayer", "MultiplayerMain/ButtonServer") })
            {
                OpenMenu(button);
                Assert.True(Shown(M + shows), button);
                // While a submenu is open, neither the main menu nor the loading panel is shown.
                Assert.False(Shown(M + "MainMenu") || Shown(M + "Loading"), button);
                // Mistake confirms that clicking a hidden button makes Shell report an error
                // rather than run the click.
                Mistake("click " + M + "MainMenu/ButtonExit");   // the main screen's buttons are hidden
                Do("key escape");
                Assert.True(Shown(M + "MainMenu/ButtonExit") && !Shown(M + shows), button);
            }
            // Escape from an options subpage lands on the options page, not on the main menu.
            Do(M + "MainMenu/ButtonOptions", M + "Options/ButtonView", "key escape");   // an options page goes back to the options
            Assert.True(Shown(M + "Options/ButtonAudio"));
            Do(M + "Options/ButtonBack", M + "MainMenu/ButtonHowToPlay", M + "MainMenu/ButtonBuy");
            // How to Play and Buy each add one address to Host.OpenedURLs, in click order.
            Assert.Equal(new[] { "http://www.racegame.example/tutorial.html", "http://www.racegame.example/buy.html" }, Host.OpenedURLs);
            // Nothing has asked to quit before the exit button is pressed.
            Assert.False(Host.QuitRequested);
            Do(M + "MainMenu/ButtonExit");   // no ad is ever ready here: quits at once
            Assert.True(Host.QuitRequested);
        }

        /// <summary>Fails until two faults are mended: the control/view check boxes don't follow the
        /// buttons beside them (example/Scenes.cs), and the mute is undone at once by SetAudioSlider
        /// and never stored (src/SetAudioSlider.cs, src/CheckBox.cs).</summary>
        [Fact]
        public void OptionsChangeVolumesMuteControlAndView()
        {
            StartIn("ButtonOptions");
            Do(M + "Options/ButtonAudio");
            // Both sliders start at 0.8 when nothing has been saved.
            Assert.Equal((0.8f, 0.8f), (Get<Slider>(A + "SliderFX").value, Get<Slider>(A + "SliderMusic").value));
            Do("slide " + A + "SliderMusic 0.55");
            // A value that is not a number is refused with an error message.
            Mistake("slide " + A + "SliderFX loud");
            // The music slider sets the volume of the AudioSource on the main menu canvas.
            Assert.Equal(0.55f, Get<AudioSource>(M).volume);   // the menu music
            Do("key escape", M + "Options/ButtonControl");
            // Single control is selected and ticked by default.
            Assert.True(Shown(C + "SelectedSingle") && Shown(C + "CheckBoxSingle/Tick"));
            Do(C + "ButtonDualTouch");
            // Choosing dual touch moves both the Selected marker and the tick, so exactly one of
            // each pair is shown.
            Assert.Equal((true, false), (Shown(C + "SelectedDual"), Shown(C + "SelectedSingle")));
            Assert.Equal((true, false), (Shown(C + "CheckBoxDual/Tick"), Shown(C + "CheckBoxSingle/Tick")));
            Do("key escape", M + "Options/ButtonView");
            Assert.True(Shown(V + "SelectedStatic") && Shown(V + "CheckBoxStatic/Tick"));
            // Here the check box itself is clicked, not the button beside it, and both marker and
            // tick are expected to follow.
            Do(V + "CheckBoxFollow");
            Assert.Equal((true, false), (Shown(V + "CheckBoxFollow/Tick"), Shown(V + "CheckBoxStatic/Tick")));
            Assert.Equal((true, false), (Shown(V + "SelectedFollow"), Shown(V + "SelectedStatic")));
            // mute: ticked, still muted when the page is opened again and after a restart
            Do("key escape", M + "Options/ButtonAudio", A + "CheckBoxMute");
            Assert.True(Shown(A + "CheckBoxMute/Tick"));
            // Two frames pass before the audio page is closed and reopened.
            Do("frames 2", "key escape", M + "Options/ButtonAudio");
            Assert.True(Shown(A + "CheckBoxMute/Tick"), "mute undone");
            Do("key escape", "key escape", M + "MainMenu/ButtonExit");
            // Restart then StartIn checks what storage kept across a new start.
            Restart(); StartIn("ButtonOptions");
            Do(M + "Options/ButtonAudio");
            Assert.True(Shown(A + "CheckBoxMute/Tick"), "mute not kept");
        }

        [Fact]
        public void OptionsAreShownAgainAfterRestart()
        {
            StartIn("ButtonOptions");
            // Sets both volumes, dual touch and follow view, then exits so they must be read back
            // after Restart.
            Do(M + "Options/ButtonAudio", "slide " + A + "SliderFX 0.3", "slide " + A + "SliderMusic 0.55", "key escape");
            Do(M + "Options/ButtonControl", C + "ButtonDualTouch", "key escape", M + "Options/ButtonView", V + "ButtonFollow");
            Do("key escape", "key escape", M + "MainMenu/ButtonExit");
            Restart(); StartIn("ButtonOptions");
            Do(M + "Options/ButtonAudio");
            // The music slider and the music volume both come back at 0.55, and the effects slider
            // at 0.3.
            Assert.Equal((0.3f, 0.55f, 0.55f), (Get<Slider>(A + "SliderFX").value, Get<Slider>(A + "SliderMusic").value, Get<AudioSource>(M).volume));
            Assert.False(Shown(A + "CheckBoxMute/Tick"));
            Do("key escape", M + "Options/ButtonControl");
            // After the restart, the Selected marker and the tick agree on dual touch.
            Assert.Equal((true, false, true), (Shown(C + "SelectedDual"), Shown(C + "SelectedSingle"), Shown(C + "CheckBoxDual/Tick")));
            Do("key escape", M + "Options/ButtonView");
            Assert.Equal((true, false, true), (Shown(V + "SelectedFollow"), Shown(V + "SelectedStatic"), Shown(V + "CheckBoxFollow/Tick")));
        }

        /// <summary>
        /// Assert.Single returns the one car out of three that is shown, and fails if none or
        /// several are shown.
        /// </summary>
        static string CarShown(string parent) { return Assert.Single(new[] { "Car1", "Car2", "Car3" }, car => Shown(parent + car)); }

        [Fact]
        public void ChosenCarIsKeptAndDriven()
        {
            const string Cars = M + "MainMenu/Cars/";
            StartGame();
            // The first car is shown at start, so one step forward shows Car2.
            Do(Cars + "ButtonNextCar");
            Assert.Equal("Car2", CarShown(Cars));
            // Two steps back from Car2 pass Car1 and wrap round to Car3.
            Do(Cars + "ButtonPreviousCar", Cars + "ButtonPreviousCar");
            Assert.Equal("Car3", CarShown(Cars));   // wraps round both ways
            Do(Cars + "ButtonNextCar");
            Assert.Equal("Car1", CarShown(Cars));
            // Car3 is selected, then the player browses on to Car1 without selecting it.
            Do(Cars + "ButtonPreviousCar", Cars + "ButtonSelectCar", Cars + "ButtonNextCar");
            // browsed but not selected: the menu shows the chosen car again, the level drives it
            OpenMenu("ButtonCampain");
            Do("key escape");
            // Leaving and reopening the campaign menu shows the selected Car3 again, not the
            // browsed Car1.
            Assert.Equal("Car3", CarShown(Cars));
            Do(M + "MainMenu/ButtonCampain", Cp + "ButtonPlay", "frames 10");
            // The level's car object is the selected one.
            Assert.Equal("Car3", CarShown("/Level/GameControl/Car/"));
            Restart(); StartGame();
            // The selection is still there after Restart.
            Assert.Equal("Car3", CarShown(Cars));
        }
    }

    /// <summary>Campaign menu, level loading, campaign completed; statistics pages.</summary>
    public class CampainMenuTests : MenuScreens
    {
        [Fact]
        public void CampaignMenuShowsProgressPlaysAndRestartsAfterConfirmation()
        {
            // Two passed levels give level 3 and score 200, as traced in Campaign.
            Campaign(2);
            StartIn("ButtonCampain");
            Assert.Equal("Level: 3\nScore: 200", Text(Cp + "TextStatus"));
            // Each time is shown as minutes, seconds and hundredths, so 11.5 becomes 00:11:50.
            Assert.Equal(("1\n2\n", "1001\n1002\n", "00:11:50\n00:12:50\n"),
                (Text(Stats + "Page1/TextLevel"), Text(Stats + "Page1/TextCosts"), Text(Stats + "Page1/TextTime")));
            // Two entries fit on one page, so neither arrow is shown.
            Assert.Equal((false, false), PageArrows());
            Do(Cp + "ButtonPlay");
            Loads("Level 3");
            ExitLevelByPause();
            // Leaving a level through the pause menu does not change the saved progress.
            Assert.Equal("Level: 3\nScore: 200", Text(Cp + "TextStatus"));
            Do(Cp + "ButtonRestartCampain");
            Assert.Equal("Restart the campaign?", Text(Cp + "AskRestartCampain/Text"));
            Do(Cp + "AskRestartCampain/ButtonNo");
            Assert.False(Shown(Cp + "AskRestartCampain"));
            // Confirming a restart starts level 1 at once through the loading screen.
            Do(Cp + "ButtonRestartCampain", Cp + "AskRestartCampain/ButtonYes");
            Loads("Level 1");
            ExitLevelByPause();
            Assert.Equal("Level: 1\nScore: 0", Text(Cp + "TextStatus"));
            // A fresh campaign has no statistics and no restart button.
            Assert.False(Shown(Cp + "StatisticArea") || Shown(Cp + "ButtonRestartCampain"));
        }

        /// <summary>
        /// Checks the boundary: five passed levels fit on one page, and six need a second.
        /// </summary>
        [Theory]
        [InlineData(5, false)]
        [InlineData(6, true)]
        public void MoreThanFiveStatisticsMakeASecondPage(int passed, bool second_page)
        {
            Campaign(passed);
            StartIn("ButtonCampain");
            // The first page holds at most five levels, so it is the same in both cases.
            Assert.Equal("1\n2\n3\n4\n5\n", Text(Stats + "Page1/TextLevel"));
            Assert.Equal(second_page ? "6\n" : string.Empty, Text(Stats + "Page2/TextLevel"));
            // With a second page, the menu opens on the last page, so only the left arrow is
            // shown.
            Assert.Equal((second_page, false), PageArrows());
            if (!second_page) return;
            Do("frames 60");   // opens on the last page
            // The statistics container has moved 1280 to the left to show page 2, checked with
            // zero decimal places.
            Assert.Equal(-1280f, Shell.Resolve(Stats).transform.localPosition.x, 0);
            Assert.Contains(Stats + "Page1/TextLevel (off-screen): 1 | 2 | 3 | 4 | 5", Shell.Screen());
            // Two hundred frames let the scroll back to page 1 finish.
            Do(Cp + "ButtonLeft", "frames 200");
            Assert.Equal((false, true), PageArrows());
            // Page 1 is now listed without the off-screen marker.
            Assert.Contains(Stats + "Page1/TextLevel: 1 | 2 | 3 | 4 | 5", Shell.Screen());
            Do(Cp + "ButtonRight");
            Assert.Equal((true, false), PageArrows());
        }

        [Fact]
        public void LevelLoadsWithProgressAndLeavingItUnloadsIt()
        {
            StartGame();
            Do(M + "MainMenu/ButtonCampain", Cp + "ButtonPlay");
            Assert.Equal("Level 1   Tutorial Level, 0 Bonus Fields", Text(Loading + "TextInfo"));
            List<float> progress = new List<float>();
            // Samples the loading slider once per frame, for at most 20 frames and only while the
            // loading screen is shown. Host.Frame advances a frame after each sample.
            for (int i = 0; i < 20 && Shown(Loading); i++, Host.Frame()) progress.Add(Get<Slider>(Loading + "Slider").value);
            Assert.False(Shown(Loading));
            // At least one value lies strictly between 0 and 1. The list equals its own sorted
            // copy, so the progress never went down.
            Assert.Contains(progress, p => p > 0 && p < 1);
            Assert.Equal(progress.OrderBy(p => p), progress);
            // The build interface is up and the main menu root has been unloaded.
            Assert.True(Shown(L + "Build/TextPrice") && !Shown("/MainMenu"));
            // Answering No keeps the player in the level.
            Do(L + "ImagePause", "frames 30", PauseExit, L + "AskExit/ButtonNo", "frames 6");
            Assert.True(Shown(L + "Build/TextPrice"));   // cancelled: still in the level
            Do(PauseExit, L + "AskExit/ButtonYes", "frames 6");
            // No LevelController is left after leaving, so the level scene is gone.
            Assert.Empty(Object.FindObjectsOfType<LevelController>());
            // The menu is back with its EventSystem and its music playing.
            Assert.True(Shown(Cp + "ButtonPlay") && Shown("/EventSystem") && Get<AudioSource>(M).isPlaying);
        }

        [Fact]
        public void PassingTheLastLevelCompletesTheCampaign()
        {
            // Seven passed levels put the campaign on level 8, which this test treats as the last.
            Campaign(7);
            StartIn("ButtonCampain");
            PlayLevelToScore(Cp + "ButtonPlay");
            // Next level on the second score page leads to the completion scene rather than a new
            // level.
            Do(L + "Score/ScorePage2/ImageRaceResultBG/Buttons/ImageNextLevel", "frames 10");
            Assert.Equal("Congratulations! Campaign completed", Text("/CampainFinished/Canvas/TextCongratulations"));
            Assert.False(Shown("/Level") || Shown("/MainMenu"));
            Do("/CampainFinished/Canvas/ButtonMainMenu", "frames 6");
            Assert.False(Shown("/CampainFinished"));
            string[] status = Text(Cp + "TextStatus").Split('\n');
            Assert.Equal("Campain completed", status[0]);
            // The score before this level is 700 from Campaign(7), and passing level 8 must raise
            // it.
            Assert.True(int.Parse(status[1].Substring("Score: ".Length)) > 700, status[1]);
            // Eight entries: 1 to 5 on page 1, and 6 to 8 on page 2.
            Assert.Equal("6\n7\n8\n", Text(Stats + "Page2/TextLevel"));
            // A completed campaign has no Play button to click.
            Mistake("click " + Cp + "ButtonPlay");
            Restart(); StartIn("ButtonCampain");
            // Completion is kept across Restart.
            Assert.StartsWith("Campain completed\n", Text(Cp + "TextStatus"));
            Assert.False(Shown(Cp + "ButtonPlay"));
        }
    }

    /// <summary>Level list, tracks of a level, favourites; unlocking, best price and time.</summary>
    public class TrackMenuTests : MenuScreens
    {
        [Fact]
        public void LevelListHasFiftyLockedLevelsAtFirst()
        {
            StartIn("ButtonTracks");
            // One entry per level, all created even while locked.
            Assert.Equal(50, Shell.Resolve(M + "Levels/List").transform.childCount);
            // Entry i shows the level number i + 1.
            Assert.Equal(Enumerable.Range(1, 50).Select(i => i.ToString()), Enumerable.Range(0, 50).Select(i => Text(Entry(i) + "TextLevel")));
            Assert.All(Enumerable.Range(0, 50), i => Assert.Equal("locked", Text(Entry(i) + "ImageLocked/Text")));
            // A locked level cannot be clicked, and no tracks menu opens.
            Mistake("click " + Entry(0));
            Assert.False(Shown(M + "Tracks"));
            Do("key escape");
            Assert.True(Shown(M + "MainMenu/ButtonTracks"));
        }

        [Fact]
        public void LevelUnlocksAfterTheCampaignPassesIt()
        {
            // Starts from empty storage and passes level 1 through the campaign.
            StartIn("ButtonCampain");
            PlayLevelToScore(Cp + "ButtonPlay");
            // Leaves from the second score page instead of going on to the next level.
            Do(L + "Score/ScorePage2/ImageRaceResultBG/Buttons/ButtonExit", L + "AskExit/ButtonYes", "frames 6");
            Assert.StartsWith("Level: 2\n", Text(Cp + "TextStatus"));
            Do("key escape");
            OpenMenu("ButtonTracks");
            // Level 1 is now unlocked and level 2 is still locked.
            Assert.Equal((false, true), (Shown(Entry(0) + "ImageLocked"), Shown(Entry(1) + "ImageLocked")));
            Assert.Equal("1", Text(Entry(0) + "TextTracks"));   // the campaign's track
            // The best price is kept here to compare it with the campaign track's cost in the
            // tracks menu.
            string price = Text(Entry(0) + "TextBestPrice");
            Mistake("click " + Entry(1));
            Do(Entry(0), "frames 5");
            Assert.Equal(("Level 1, 1 Track", price), (Text(M + "Tracks/TextLevel"), Text(TrackEntry("Tracks", 0) + "TextCosts")));
        }

        [Fact]
        public void LevelListShowsTracksBestPriceAndBestTimePerLevel()
        {
            Campaign(3);
            // Level 1 gets two raced tracks. Level 2 gets one raced track and one with time 0,
            // which counts as never raced.
            Track(1, 3300, 14.25f); Track(1, 2800, 16.5f); Track(2, 5000, 65.5f); Track(2, 6000, 0f);   // built, never raced
            StartIn("ButtonTracks");
            string[] Row(int i) => new[] { "TextTracks", "TextBestPrice", "TextBestTime" }.Select(t => Text(Entry(i) + t)).ToArray();
            // The best price comes from one track (2800) and the best time from the other (14.25
            // s, shown as 00:14:25).
            Assert.Equal(new[] { "2", "2800", "00:14:25" }, Row(0));   // cheapest and fastest of two tracks
            // The unraced 6000 track adds to the count but sets neither best price nor best time,
            // so 5000 and 65.5 s (shown as 01:05:50) stay.
            Assert.Equal(new[] { "2", "5000", "01:05:50" }, Row(1));
            // A level with no tracks shows zeros and an empty time.
            Assert.Equal(new[] { "0", "0", "--:--:--" }, Row(2));
            // Campaign(3) unlocks the first three levels, so only the fourth is locked.
            Assert.Equal(new[] { false, false, false, true }, Enumerable.Range(0, 4).Select(i => Shown(Entry(i) + "ImageLocked")));
        }

        [Fact]
        public void TracksOfALevelListFavouriteDeleteBuildAndRace()
        {
            Campaign(1);
            Track(1, 3300, 14.25f); Track(1, 2800, 16.5f); Track(2, 5000, 20f);
            // The test expects this file to be the first listed track's thumbnail, and it must
            // disappear when that track is deleted.
            string image = Application.persistentDataPath + "/TrackImages/track1.jpg";
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            // A 4x2 texture encoded as JPEG, so the thumbnail can be recognised by its size.
            File.WriteAllBytes(image, new Texture2D(4, 2).EncodeToJPG());
            StartIn("ButtonTracks");
            Do(Entry(0), "frames 5");
            string e0 = TrackEntry("Tracks", 0), e1 = TrackEntry("Tracks", 1);
            Assert.Equal("Level 1, 2 Tracks", Text(M + "Tracks/TextLevel"));
            // Tracks are listed in the order they were saved, not by price.
            Assert.Equal(("3300", "00:14:25", "2800", "00:16:50"), (Text(e0 + "TextCosts"), Text(e0 + "TextTime"), Text(e1 + "TextCosts"), Text(e1 + "TextTime")));
            Assert.Contains("texture: 4x2", Shell.Run("show " + e0 + "TrackImage"));   // the thumbnail
            // The second track has no image file, so its thumbnail has no texture.
            Assert.Contains("texture: none", Shell.Run("show " + e1 + "TrackImage"));
            Do(e1 + "ButtonFavorit");
            Assert.Equal((false, true), (Shown(e0 + "ImageFavorit"), Shown(e1 + "ImageFavorit")));
            Do(e0 + "ButtonDelete");
            Assert.Equal("Delete this track?", Text(M + "Tracks/AskDelete/Text"));
            // No keeps the track. The second delete is confirmed, and two frames let the list
            // rebuild.
            Do(M + "Tracks/AskDelete/ButtonNo", e0 + "ButtonDelete", M + "Tracks/AskDelete/ButtonYes", "frames 2");
            // The former second track moves up to index 0 and keeps its favourite mark.
            Assert.Equal(("Level 1, 1 Track", "2800", true), (Text(M + "Tracks/TextLevel"), Text(e0 + "TextCosts"), Shown(e0 + "ImageFavorit")));
            // Only one entry is left, and the deleted track's thumbnail file is removed with it.
            Assert.False(Shown(e1) || File.Exists(image));
            Do("key escape", "frames 5");
            // The level list's track count follows the deletion.
            Assert.Equal("1", Text(Entry(0) + "TextTracks"));
            // New track opens the level in build mode with nothing built yet.
            Do(Entry(0), "frames 5", M + "Tracks/ButtonNewTrack", "frames 10");
            Assert.Equal("Price: 0 Coins", Text(L + "Build/TextPrice"));
            ExitLevelByPause();
            // Clicking an existing track loads its level to race it.
            Do(e0);
            Loads("Level 1");
            Assert.True(Shown(L + "Drive/TextTime") && !Shown(L + "Build/TextPrice"));   // race only: no building
        }

        /// <summary>Fails until MenuFavoriteTracks stops adding the list again on every frame of the
        /// main menu's reload after a race (src/MenuFavoriteTracks.cs).</summary>
        [Fact]
        public void FavouritesListAndRaceAFavourite()
        {
            Campaign(2);
            // The favourites come from two levels: the first track of level 1 and the track of
            // level 2.
            Track(1, 3300, 14.25f, favorit: true); Track(1, 2800, 16.5f); Track(2, 4100, 30f, favorit: true);
            StartIn("ButtonFavorits");
            string f0 = TrackEntry("Favorits", 0), f1 = TrackEntry("Favorits", 1);
            Assert.Equal(("2 Tracks", "3300", "4100"), (Text(M + "Favorits/TextLevel"), Text(f0 + "TextCosts"), Text(f1 + "TextCosts")));
            // The favourites list offers no delete button.
            Assert.False(Shown(f0 + "ButtonDelete"));
            Do(f1 + "ButtonFavorit");
            // Unmarking hides the mark at once. The entry itself leaves the list only when the
            // menu is opened again.
            Assert.False(Shown(f1 + "ImageFavorit"));
            Do("key escape");
            OpenMenu("ButtonFavorits");
            Assert.Equal("1 Track", Text(M + "Favorits/TextLevel"));
            Do(f0);
            Loads("Level 1");
            Assert.True(Shown(L + "Drive/TextTime"));
            ExitLevelByPause();
            // After racing a favourite and returning, the list still has exactly one entry and one
            // child object.
            Assert.Equal("1 Track", Text(M + "Favorits/TextLevel"));
            Assert.Equal(1, Shell.Resolve(M + "Favorits/List").transform.childCount);
        }
    }
}

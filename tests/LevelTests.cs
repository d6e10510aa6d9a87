using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnitySampleAssets.Vehicles.Car;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Building, driving, damage, score, pause and saved tracks in a level as the example
    /// lays it out (start at the origin, finish three straights ahead, bonus field at (0,0,10),
    /// InvalidQuad at (10,0,0), bridge at (-10,0,0), rock at (12,0,20), die zone at (0,0,-30)),
    /// played with the keys, sticks and clicks a player types.</summary>
    public class LevelTests : World
    {
        const string G = "/Level/GameControl/", C = G + "Canvas/", M = "/MainMenu/Canvas/", Pause = C + "Pause/ImagePauseBG/";
        const string Page1 = C + "Score/ScorePage1/ImageBuildResultBG/", Page2 = C + "Score/ScorePage2/ImageRaceResultBG/";
        const string Buttons = Page2 + "Buttons/", RestartRace = Pause + "Buttons/ButtonsMove/ButtonRestartRace";

        static void Do(params string[] lines) { foreach (string line in lines) Assert.Equal(string.Empty, Shell.Run(line)); }
        static void Keys(string keys) { foreach (char k in keys) Do("key " + k); }
        static bool Shown(string path) { return Shell.Resolve(path) != null; }
        static string Text(string path) { Assert.True(Shown(path), "not shown: " + path); return Shell.Resolve(path).GetComponent<Text>().text; }
        static GameObject Camera { get { return GameObject.Find(G + "Main Camera"); } }
        static ControlBuild Build { get { return Camera.GetComponent<ControlBuild>(); } }
        static ControlDrive Drive { get { return Camera.GetComponent<ControlDrive>(); } }
        static CarControl Car { get { return GameObject.Find(G + "Car").GetComponent<CarControl>(); } }
        static bool BonusOn { get { return GameObject.Find("/Level/BonusField").GetComponent<BonusfieldController>().on; } }
        static string BonusText { get { return GameObject.Find("/Level/BonusField/BonusText").GetComponent<TextMesh>().text; } }
        static bool QuadValid { get { return GameObject.Find(G + "QuadInfo").GetComponent<QuadInfo>().valid; } }
        static int Price { get { return int.Parse(Text(C + "Build/TextPrice").Split(' ')[1]); } }
        static int Count(string name) { return Object.FindObjectsOfType<GameObject>().Count(g => g.name == name); }
        static string Clock(float t) { return string.Format("{0:00}:{1:00}:{2:00}", (int)(t / 60), (int)(t % 60), (int)(t * 100) % 100); }

        /// <summary>Campaign level 1 (or a saved track to race) started with the statics the menu sets.</summary>
        static void StartLevel(ApplicationData.GameMode mode = ApplicationData.GameMode.CAMPAIN, int track = -1)
        {
            Scenes.Register();
            ApplicationData.Init();
            ApplicationData.game_mode = mode;
            ApplicationData.is_campain = mode == ApplicationData.GameMode.CAMPAIN;
            ApplicationData.load_track_id = track;
            ApplicationData.current_level = ApplicationData.load_level = 1;
            Host.Start("Level001-tutorial");
            Host.Frames(10);
        }

        /// <summary>Frames until the countdown says GO (the camera must settle first).</summary>
        static void WaitForGo() { for (int i = 0; i < 500 && !Drive.allow_drive; i++) Host.Frame(); Assert.True(Drive.allow_drive, "no GO"); }

        /// <summary>After GO (and a late start), W to the finish; the score opens 3 s later.</summary>
        static void Race(int late = 0) { WaitForGo(); Do("frames " + late, "hold w 150", "frames 160"); }
        static void ToPage2() { Do("click " + Page1 + "ImageNextPage", "frames 30"); }

        // ---- building ----

        [Fact]
        public void BuildingChargesEachPieceLightsTheBonusAndStartsTheDriveAtTheFinish()
        {
            StartLevel();
            Keys("r");                                   // nothing to remove: refused, free
            Assert.Equal((0, 0), (Build.streets.Count, Price));
            Keys("a");
            Assert.False(BonusOn);
            Keys("a");                                   // the second straight lies on the bonus field
            Assert.Equal((true, "BONUS"), (BonusOn, BonusText));
            Keys("r");                                   // removing it puts the light out, at a price
            Assert.Equal((false, "NO BONUS", 1, 1100 + 1100 + 723), (BonusOn, BonusText, Build.streets.Count, Price));

            Keys("aa");                                  // the third straight reaches the finish
            Do("frames 60");
            Assert.Equal((ApplicationData.PlayState.DRIVE, 5123), (ApplicationData.play_state, ApplicationData.level_build_price));
            Assert.Equal((false, false, true), (Shown(C + "Build"), Shown(G + "QuadInfo"), Shown(C + "Drive/TextTime")));
            Keys("a");                                   // the build keys are off while driving
            Assert.Equal(3, Build.streets.Count);
        }

        /// <summary>A place that turns the quad red refuses the next piece, at the wrong-piece price and
        /// without the "rotate the road" piece.</summary>
        [Theory]
        [InlineData("s", 1)]                             // a first curve leads onto the InvalidQuad
        [InlineData("awsqssws", 5)]                      // over the bridge, round back onto the second straight
        [InlineData("aswasqawwsqa", 7)]                  // round the InvalidQuad onto the static street
        public void InvalidPlacesRefuseTheNextPiece(string keys, int pieces)
        {
            StartLevel();
            Keys(keys);
            Do("frames 2");
            Assert.Equal((pieces, false, true), (Build.streets.Count, QuadValid, Shown(G + "QuadInfo/InfoRed")));
            int price = Price;
            Keys("a");
            Assert.Equal((pieces, price + 1350, 0), (Build.streets.Count, Price, Count("WrongStreetStraight(Clone)")));
            Keys("s");
            Assert.Equal((pieces, price + 1350 + 1650), (Build.streets.Count, Price));
        }

        [Theory]
        [InlineData("a", 1, 1100, null)]
        [InlineData("s", 1, 1400, null)]
        [InlineData("qa", 0, 1350, "WrongStreetStraight(Clone)")]   // turned across the road: wrong piece
        [InlineData("qs", 0, 1650, "WrongStreetCurve(Clone)")]
        public void EachPieceHasItsPrice(string keys, int pieces, int price, string wrong)
        {
            StartLevel();
            Keys(keys);
            Assert.Equal((pieces, price, true), (Build.streets.Count, Price, QuadValid));
            Assert.Equal(wrong != null, GameObject.Find(C + "TextRotateTheRoad").GetComponent<Text>().crossFadeAlpha > 0);
            if (wrong != null) Assert.Equal(1, Count(wrong));
        }

        // ---- driving ----

        /// <summary>Keys or the touch sticks: the camera settles, 3-2-1-GO, the car holds still until
        /// GO, drives into the finish, the clock stops, two fireworks, the score after 3 s.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CountdownThenTheCarDrivesIntoTheFinish(bool sticks)
        {
            StartLevel();
            Keys("aaa");
            string[] images = { "Image3", "Image2", "Image1", "ImageGo" };
            List<string> seen = new List<string>();
            for (int i = 0; i < 500 && !Drive.allow_drive; i++)
            {
                Host.Frame();
                string shown = images.FirstOrDefault(n => Shown(C + "Drive/Countdown/" + n));
                if (shown != null && shown != seen.LastOrDefault()) seen.Add(shown);
            }
            Assert.Equal(("Image3 Image2 Image1 ImageGo", Vector3.zero), (string.Join(" ", seen), Car.transform.position));
            Assert.True(Vector3.Distance(Camera.transform.position, Camera.GetComponent<CameraController>().move_to) < 4);

            if (sticks) Do("stick Walk Vertical 1"); else Host.SetKey(KeyCode.W, true);
            for (int i = 0; i < 300 && Drive.allow_drive; i++) Host.Frame();
            Do("stick Walk Vertical 0");
            Host.SetKey(KeyCode.W, false);
            Assert.InRange(Car.transform.position.z, 24, 36);
            float time = ApplicationData.level_race_time;
            Assert.InRange(time, 1.5f, 3f);
            Assert.Equal(2, Count("Firework(Clone)"));
            Do("frames 20");
            Assert.Equal("Time " + Clock(time), Text(C + "Drive/TextTime"));
            Assert.False(Shown(C + "Score"));
            Do("frames 140");
            Assert.Equal((true, ApplicationData.PlayState.SCORE), (Shown(C + "Score"), ApplicationData.play_state));
        }

        /// <summary>Steering right (arrow key or the Fire stick): the follow camera turns with the car,
        /// the static one keeps the build view (looking down at 59.4 degrees, yaw 5.8).</summary>
        [Theory]
        [InlineData(ApplicationData.CameraMode.STATIC, false)]
        [InlineData(ApplicationData.CameraMode.FOLLOW, true)]
        public void StaticCameraKeepsItsViewFollowCameraTurnsWithTheCar(ApplicationData.CameraMode camera, bool sticks)
        {
            StartLevel();
            ApplicationData.camera_mode = camera;
            Keys("aaa");
            WaitForGo();
            Do("hold w 25");
            if (sticks) Do("stick Walk Vertical 1", "stick Fire Horizontal 1", "frames 12", "stick Fire Horizontal 0", "stick Walk Vertical 0");
            else { Host.SetKey(KeyCode.W, true); Do("hold right 12"); Host.SetKey(KeyCode.W, false); }
            float yaw = Car.transform.eulerAngles.y;
            Assert.InRange(yaw, 15, 45);
            Do("frames 100");
            Vector3 view = Camera.transform.eulerAngles;
            Assert.InRange(Quaternion.Angle(Quaternion.Euler(0, view.y, 0), Quaternion.Euler(0, camera == ApplicationData.CameraMode.FOLLOW ? yaw : 5.8f, 0)), 0, 2);
            Assert.InRange(view.x, 45, 65);
        }

        // ---- damage, death, respawn ----

        [Fact]
        public void TheRockDamagesTheCarThatHitsIt()
        {
            StartLevel();
            Keys("aaa");
            WaitForGo();
            Do("hold w 60", "hold right 37");            // a bend to the right, towards the rock
            Assert.Equal(0f, Car.damage);
            Do("hold w 20");
            Assert.True(Car.damage >= 0.3f, "damage " + Car.damage);
            Assert.True(Count("Explosion(Clone)") > 0 && !ApplicationData.died);
            Assert.Contains(Enumerable.Range(1, 5), i => Shown(G + "Car/DamageSmoke" + i));
        }

        [Fact]
        public void TheDieZoneKillsTheCarWhichRespawnsAfterTenSecondsWithThePenalty()
        {
            StartLevel();
            Keys("aaa");
            WaitForGo();
            Host.SetKey(KeyCode.S, true);                // reverse into the die zone behind the start
            for (int i = 0; i < 400 && !ApplicationData.died; i++) Host.Frame();
            Host.SetKey(KeyCode.S, false);
            Vector3 dead = Car.transform.position;
            Assert.True(ApplicationData.died && dead.z < -20);
            Do("frames 100");
            Assert.False(Shown(C + "TextWaitingForRespawn"));
            Do("frames 100");
            Assert.True(Shown(C + "TextWaitingForRespawn"));
            Do("frames 280");                            // 9.6 s: still waiting where it died
            Assert.Equal(dead, Car.transform.position);
            Do("frames 30");
            Assert.Equal((Vector3.zero, false), (Car.transform.position, Shown(C + "TextWaitingForRespawn")));
            Do("frames 60", "hold w 200", "frames 160"); // the engine starts again: on to the finish
            Assert.True(ApplicationData.died);
            Do("click " + Page1 + "ImageNextPage");
            Assert.Equal(("Race time " + Clock(ApplicationData.level_race_time) + " + 2 min penalty", "You died! Score: 0"),
                (Text(Page2 + "TextRaceResult"), Text(Page2 + "TextScore")));
            Assert.InRange(ApplicationData.level_race_time, 11f, 20f);   // the 10 s wait counts
        }

        [Fact]
        public void ACarDeadFarAlongTheRoadRespawnsOnAStraightElevenPiecesBack()
        {
            StartLevel();
            Keys("aws" + new string('a', 13) + "qqswasq" + new string('a', 13));   // west 13 pieces, back east to the finish
            BoxCollider river = ComponentStage.Box("River", new Vector3(-125, 0, 10), new Vector3(4, 4, 30));
            (river.isTrigger, river.gameObject.tag) = (true, "Die");
            WaitForGo();
            Do("hold w 40", "hold left 37");
            Host.SetKey(KeyCode.W, true);
            for (int i = 0; i < 400 && !ApplicationData.died; i++) Host.Frame();
            Host.SetKey(KeyCode.W, false);
            Assert.True(ApplicationData.died && Car.transform.position.x < -120);
            Do("frames 510");
            Assert.Equal(("(-20.0, 0.0, 10.0)", 270), (Car.transform.position.ToString(), Mathf.RoundToInt(Car.transform.eulerAngles.y)));   // facing west
        }

        // ---- score screens ----

        [Fact]
        public void ScorePagesRateTheBuildBonusTimeAndDamage()
        {
            StartLevel();
            Keys("aaa");
            Race();
            Assert.Equal(("Price: 3300", ""), (Text(Page1 + "TextPrice"), Text(Page1 + "TextBuildScore")));
            Assert.False(Shown(Page1 + "TextBonusScore"));
            Do("frames 170");                            // the slider climbs to the price
            Assert.Equal(("Excellent", "+1000 Points"), (Text(Page1 + "TextInfoSuccess"), Text(Page1 + "TextBuildScore")));
            Assert.Equal(("Bonus 1/1\n+100 Points", ""), (Text(Page1 + "TextBonusScore"), Text(Page2 + "TextScore")));
            Do("frames 260");                            // page 2 follows by itself
            Assert.Equal(("Road building points: +1000", "Bonus Points: 100", "Race time " + Clock(ApplicationData.level_race_time)),
                (Text(Page2 + "TextRoadBuildingPoints"), Text(Page2 + "TextBonusPoints"), Text(Page2 + "TextRaceResult")));
            Assert.Equal(("Car damage 0%    +500 Points", "Score: 1600"), (Text(Page2 + "TextCarDamage"), Text(Page2 + "TextScore")));
            Assert.False(Shown(Page2 + "TextBestTime") || Shown(C + "ImagePause"));
        }

        /// <summary>Opens the score as the finish does, with the race's results; page 2 a click away.</summary>
        static void OpenScore(int price, float damage, float time, bool page2)
        {
            ApplicationData.level_build_price = price;
            ApplicationData.level_car_damage = damage;
            ApplicationData.level_race_time = time;
            Camera.GetComponent<Score>().EnableControl();
            if (page2) Do("frames 1", "click " + Page1 + "ImageNextPage");
        }

        [Theory]
        [InlineData(5000, 1000, null)]
        [InlineData(6000, 500, "Good")]
        [InlineData(7000, 500, null)]
        [InlineData(7001, 0, "Ohh nooo")]
        public void BuildPointsFollowThePrice(int price, int points, string rating)
        {
            StartLevel();
            OpenScore(price, 0, 10, false);
            Assert.Equal(points, ApplicationData.level_build_points);
            Do("frames 440");
            Assert.Equal("+" + points + " Points", Text(Page1 + "TextBuildScore"));
            if (rating != null) Assert.Equal(rating, Text(Page1 + "TextInfoSuccess"));
        }

        [Fact]
        public void RacePointsAreTheHealthLeft()
        {
            StartLevel();
            OpenScore(3300, 0.25f, 10, true);
            Assert.Equal((375, "Car damage 25%    +375 Points"), (ApplicationData.level_race_points, Text(Page2 + "TextCarDamage")));
            Assert.Equal("Score: 1375", Text(Page2 + "TextScore"));
        }

        /// <summary>The campaign saved after a death: no build points, the time with the 2 min penalty,
        /// and nothing added to the campaign score (the page said "Score: 0").</summary>
        [Theory]
        [InlineData(false, "1000", 12.5f, 1500)]
        [InlineData(true, "0", 132.5f, 0)]
        public void CampaignStatisticAfterDeathHasThePenaltyAndNoScore(bool died, string costs, float time, int score)
        {
            StartLevel();
            ApplicationData.died = died;
            OpenScore(3300, 0, 12.5f, true);
            Camera.GetComponent<Score>().SaveCampainLevel();
            CampainData data = new CampainData();
            Assert.Equal((2, 2, costs, time), (data.level, data.GetNumStatistics(), data.GetCosts(1), data.GetTimeFloat(1)));
            Assert.Equal((score, 1), (data.score, ApplicationData.unlocked_levels));
        }

        // ---- score actions ----

        /// <summary>Campaign level 1 from the menu: restart the level (a new build, the bonus out
        /// again), drive again (the same road, straight to page 2), then next level or exit: either
        /// saves the campaign and unlocks level 1; exit asks first.</summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RestartDriveAgainThenNextLevelOrExit(bool next)
        {
            StartGame();
            Do("click " + M + "MainMenu/ButtonCampain", "click " + M + "Campain/ButtonPlay", "frames 10");
            Keys("aaa");
            Race();
            ToPage2();
            Do("click " + Buttons + "ButtonRestartLevel", "frames 5");
            Assert.Equal((ApplicationData.PlayState.BUILD, 0, 0), (ApplicationData.play_state, Build.streets.Count, Price));
            Assert.Equal((Vector3.zero, false, false), (Car.transform.position, Shown(C + "Score"), BonusOn));

            Keys("aaa");
            Race();
            ToPage2();
            Do("click " + Buttons + "ButtonDriveAgain", "frames 5");
            Assert.Equal((ApplicationData.PlayState.DRIVE, 3, Vector3.zero), (ApplicationData.play_state, Build.streets.Count, Car.transform.position));
            Race();
            Assert.Equal("Score: 1600", Text(Page2 + "TextScore"));   // page 2 at once

            string exit = Buttons + "ButtonExit";
            if (next)
            {
                Do("click " + Buttons + "ImageNextLevel", "frames 10");
                Assert.Equal(("Level002-tutorial", 2, true), (Host.CurrentScene, ApplicationData.current_level, Shown(C + "Build")));
                Do("click " + C + "ImagePause", "frames 30");         // leaving level 2 while building saves nothing more
                exit = Pause + "Buttons/ButtonsMove/ButtonExit";
            }
            Assert.Equal(next ? 1 : 0, ApplicationData.unlocked_levels);
            Do("click " + exit);
            Assert.False(Shown(C + "AskExitSaveTrack"));
            Do("click " + C + "AskExit/ButtonNo");
            Assert.False(Shown(C + "AskExit"));
            Do("click " + exit, "click " + C + "AskExit/ButtonYes", "frames 10");
            Assert.Equal((1, false), (ApplicationData.unlocked_levels, Shown("/Level")));
            string page = M + "Campain/StatisticArea/Statistic/Page1/";
            Assert.Equal(("Level: 2\nScore: 1600", "1\n", "1100\n"), (Text(M + "Campain/TextStatus"), Text(page + "TextLevel"), Text(page + "TextCosts")));
        }

        // ---- pause ----

        /// <summary>Pause stops the car and the clock; restart race only while driving.</summary>
        [Fact]
        public void PauseFreezesTheRaceAndRestartRaceOnlyWhileDriving()
        {
            StartLevel();
            Do("click " + C + "ImagePause", "frames 30");
            Assert.Equal((true, false), (ApplicationData.pause, Shown(C + "ImagePause")));
            Assert.Equal("not clickable: " + RestartRace, Shell.Run("click " + RestartRace));
            Keys("a");                                   // no building while paused
            Assert.Equal(0, Build.streets.Count);
            Do("click " + Pause + "ButtonResume");
            Assert.Equal((false, true), (ApplicationData.pause, Shown(C + "ImagePause")));

            Keys("aaa");
            WaitForGo();
            Host.SetKey(KeyCode.W, true);
            Do("frames 20");
            float speed = Car.currentSpeed;
            Do("click " + C + "ImagePause", "frames 30");
            Vector3 stopped = Car.transform.position;
            string clock = Text(C + "Drive/TextTime");
            Do("frames 250");                            // 5 s of pause
            Assert.Equal((stopped, clock), (Car.transform.position, Text(C + "Drive/TextTime")));
            Do("click " + Pause + "ButtonResume");
            Assert.InRange(Car.currentSpeed, speed, speed + 1);      // it goes on at the speed it had
            for (int i = 0; i < 300 && Drive.allow_drive; i++) Host.Frame();
            Host.SetKey(KeyCode.W, false);
            Assert.InRange(ApplicationData.level_race_time, 1.5f, 3.5f);   // the pause is no race time

            Do("frames 160");
            ToPage2();
            Do("click " + Buttons + "ButtonDriveAgain", "frames 5");
            Vector3 start = Car.transform.position;
            WaitForGo();
            Do("hold w 60", "click " + C + "ImagePause", "frames 30");
            Assert.True(Car.transform.position.z > start.z + 3, "the car did not move");
            Do("click " + RestartRace, "frames 5");
            Assert.Equal((false, ApplicationData.PlayState.DRIVE, false), (ApplicationData.pause, ApplicationData.play_state, Drive.allow_drive));
            Assert.Equal(start, Car.transform.position);
            Do("frames 60");                             // back at the start, standing
            Assert.Equal(start, Car.transform.position);
        }

        // ---- saved tracks ----

        /// <summary>With level 1 passed: a new track is built, driven and saved with its thumbnail on
        /// exit, is listed with its price and time, and races again from the list (race only).</summary>
        [Fact]
        public void NewTrackIsSavedWithItsThumbnailAndRacesFromTheList()
        {
            new CampainData { level = 2 }.Save();        // campaign level 1 passed
            StartGame();
            Do("click " + M + "MainMenu/ButtonTracks", "frames 3", "click " + M + "Levels/List/LevelEntry(Clone)[0]", "frames 3");
            Assert.Equal("Level 1, 0 Tracks", Text(M + "Tracks/TextLevel"));
            Do("click " + M + "Tracks/ButtonNewTrack", "frames 10");
            Keys("aaa");
            Race(30);
            ToPage2();
            float time = ApplicationData.level_race_time;
            Do("click " + Buttons + "ButtonExit");
            Assert.False(Shown(C + "AskExit"));
            Do("click " + C + "AskExitSaveTrack/ButtonCancel");
            Assert.False(Shown(C + "AskExitSaveTrack"));
            Do("click " + Buttons + "ButtonExit", "click " + C + "AskExitSaveTrack/ButtonSave", "frames 10");

            Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(Path.Combine(DataDir, "TrackImages", "track1.jpg")).Take(2));
            string entry = M + "Tracks/List/TrackEntry(Clone)";
            Assert.Equal(("Level 1, 1 Track", "3300", Clock(time)), (Text(M + "Tracks/TextLevel"), Text(entry + "/TextCosts"), Text(entry + "/TextTime")));
            Assert.NotNull(Shell.Resolve(entry + "/TrackImage").GetComponent<RawImage>().texture);

            Do("click " + entry, "frames 10");
            Assert.Equal((ApplicationData.GameMode.TRACK_RACE, 3), (ApplicationData.game_mode, Build.streets.Count));
            Assert.Equal((ApplicationData.PlayState.DRIVE, false), (ApplicationData.play_state, Shown(C + "Build")));
        }

        /// <summary>Racing a saved track: only a faster run replaces its best time, also against the
        /// best just set when the track is driven again slower.</summary>
        [Theory]
        [InlineData(60f, true)]
        [InlineData(1f, false)]
        public void RaceOnlyKeepsTheFasterTimeAsBest(float best, bool faster)
        {
            ApplicationData.Init();
            ApplicationData.current_level = 1;
            ApplicationData.level_race_time = best;
            ApplicationData.SaveTrack(false, "3|0,0,0,0,0|0,0,10,0,0|0,0,20,0,0");
            void FullSpeedToScore() { Host.SetKey(KeyCode.W, true); for (int i = 0; i < 800 && ApplicationData.play_state != ApplicationData.PlayState.SCORE; i++) Host.Frame(); Host.SetKey(KeyCode.W, false); }
            StartLevel(ApplicationData.GameMode.TRACK_RACE, 1);
            FullSpeedToScore();                          // full speed from GO
            float run = ApplicationData.level_race_time;
            Assert.InRange(run, 1.5f, 3f);
            Assert.Equal((faster, ""), (Shown(Page2 + "TextBestTime"), Text(Page2 + "TextScore")));

            Do("click " + Buttons + "ButtonDriveAgain");
            WaitForGo();
            Do("frames 30");
            FullSpeedToScore();
            Assert.True(ApplicationData.level_race_time > run, "not slower");
            Assert.False(Shown(Page2 + "TextBestTime"));
            ApplicationData.LoadTrack(1, false);
            Assert.Equal(faster ? run : best, ApplicationData.level_race_time);
        }
    }
}

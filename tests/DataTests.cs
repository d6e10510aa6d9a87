/*
 * Tests round trips through the game's saved state. Each test sets static fields of
 * ApplicationData or a CampainData and saves them. Many then call Restart from the World base and
 * Init again before checking the values read back. Most tests call Init before writing, because
 * the fields are static and shared between calls. Helpers write and check one fixed set of level
 * statistics, so a load can be compared field by field. Tracks are checked through PlayerPrefs
 * keys named track_N plus a suffix, and thumbnails through a file under
 * persistentDataPath/TrackImages.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Saved tracks: the encrypted info/data records, track ids, deletion and best times.</summary>
    public class TrackDataTests : World
    {
        /// <summary>
        /// The track payload is compared as a whole against what LoadTrack returns; the tests never
        /// parse it.
        /// </summary>
        const string TrackData = "3|0,0,0,0,0|...";

        /// <summary>
        /// race_time is a parameter so the best-time test can save a 20 s best and then race
        /// against it.
        /// </summary>
        static void SetLevelStats(float race_time = 23.5f)
        {
            // Saved from current_level but read back as level_number, which AssertStats checks
            // against the same 3.
            ApplicationData.current_level = 3;
            ApplicationData.level_build_price = 1500;
            ApplicationData.level_build_points = 820;
            ApplicationData.level_build_result = "GOOD";
            ApplicationData.level_race_time = race_time;
            ApplicationData.level_car_damage = 12.25f;
            ApplicationData.level_race_points = 180;
            ApplicationData.level_score = 4100;
        }

        /// <summary>
        /// Race time and score are passed in because a death stores score 0 and a best-time update
        /// changes the stored time.
        /// </summary>
        static void AssertStats(float race_time, int score)
        {
            Assert.Equal((3, 1500, 820, "GOOD"), (ApplicationData.level_number, ApplicationData.level_build_price,
                ApplicationData.level_build_points, ApplicationData.level_build_result));
            Assert.Equal((race_time, 12.25f, 180, score), (ApplicationData.level_race_time, ApplicationData.level_car_damage,
                ApplicationData.level_race_points, ApplicationData.level_score));
        }

        [Theory]
        [InlineData(false, 4100)]
        [InlineData(true, 0)]   // after a death the stored score is 0
        public void SavedTrackLoadsBackDataAndEveryStat(bool died, int stored_score)
        {
            ApplicationData.Init();
            SetLevelStats();
            ApplicationData.died = died;
            // With an empty store this non-campaign track gets id 1, which LoadTrack(1, ...) below
            // relies on.
            ApplicationData.SaveTrack(false, TrackData);
            ApplicationData.ResetTrackData();

            Assert.Equal(TrackData, ApplicationData.LoadTrack(1, true));
            AssertStats(23.5f, stored_score);
            // The saved race time becomes the best time even in the died case, where the score was
            // stored as 0.
            Assert.Equal(23.5f, ApplicationData.track_best_time);
        }

        [Fact]
        public void TrackIdsGoOnAfterRestart()
        {
            ApplicationData.Init();
            SetLevelStats();
            ApplicationData.SaveTrack(false, TrackData);
            // The second save is a campaign track with id 2, which IsCampainTrack confirms after
            // the restart.
            ApplicationData.SaveTrack(true, TrackData);

            Restart();
            ApplicationData.Init();
            // The last id must be read back from storage after Restart and Init, so the next save
            // continues at 3 instead of reusing 1.
            Assert.Equal(2, ApplicationData.GetLastTrackID());
            Assert.True(ApplicationData.IsCampainTrack(2));

            ApplicationData.SaveTrack(false, TrackData);
            // track_name is "track_" plus the id, the same prefix the PlayerPrefs keys use.
            Assert.Equal(("track_3", 3), (ApplicationData.track_name, ApplicationData.track_id));
            Assert.True(PlayerPrefs.HasKey("track_3_info"));
            Assert.Equal(TrackData, ApplicationData.LoadTrack(1, true));
        }

        [Fact]
        public void DeleteTrackRemovesEveryKeyAndTheThumbnail()
        {
            ApplicationData.Init();
            SetLevelStats();
            // Track 1 is the campaign track, so a _campain key exists to be deleted; _favorit is
            // set by hand because no save here writes it.
            ApplicationData.SaveTrack(true, TrackData);
            ApplicationData.SaveTrack(false, TrackData);
            PlayerPrefs.SetString("track_1_favorit", "1");
            // The thumbnail name is track1, without the underscore used in the PlayerPrefs keys.
            string image = Application.persistentDataPath + "/TrackImages/track1.jpg";
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            File.WriteAllText(image, "jpg");

            ApplicationData.DeleteTrack(1);

            foreach (string suffix in new[] { "_info", "_data", "_campain", "_favorit" })
                Assert.False(PlayerPrefs.HasKey("track_1" + suffix), "track_1" + suffix);
            Assert.False(File.Exists(image));
            // the other track is untouched
            Assert.Equal(TrackData, ApplicationData.LoadTrack(2, true));
        }

        /// <summary>The game's finish flow (ControlDrive): CheckBestTime, and on a best UpdateTrackBestTime.</summary>
        [Theory]
        [InlineData(15f, false, true, 15f)]
        [InlineData(20f, false, false, 20f)]   // an equal time is no best
        [InlineData(25f, false, false, 20f)]
        [InlineData(15f, true, true, 20f)]     // a death never records its time
        public void BestTimeIsCheckedAndStored(float race_time, bool died, bool best, float stored)
        {
            ApplicationData.Init();
            SetLevelStats(20f);
            ApplicationData.SaveTrack(false, TrackData);
            ApplicationData.LoadTrack(1, false);
            // Even with false as its second argument, LoadTrack fills track_best_time from the
            // saved 20 s, the best each case races against.
            Assert.Equal(20f, ApplicationData.track_best_time);

            ApplicationData.died = died;
            ApplicationData.level_race_time = race_time;
            // Only a time strictly below 20 with died false sets is_besttime.
            ApplicationData.CheckBestTime();
            Assert.Equal(best, ApplicationData.is_besttime);
            if (ApplicationData.is_besttime)
                ApplicationData.UpdateTrackBestTime();

            Restart();
            ApplicationData.LoadTrack(1, false);
            // Score stays 4100 because died is set only after the save, while the stored race time
            // follows the best and not just track_best_time.
            AssertStats(stored, 4100);
            Assert.Equal(stored, ApplicationData.track_best_time);
        }
    }

    /// <summary>Campaign progress (CampainData) and the unlocked levels it raises.</summary>
    public class CampainDataTests : World
    {
        [Fact]
        public void SavedCampaignReloadsWithItsStatistics()
        {
            CampainData data = new CampainData();
            // With nothing saved there is already one statistic, so saved statistics are read from
            // index 1.
            Assert.Equal((0, 0, 1, ""), (data.level, data.score, data.GetNumStatistics(), data.GetCosts(0)));

            data.level = 2;
            data.score = 1200;
            // new_statistic is "costs;seconds". Here it holds 1100 and 12.5 s, which read back as
            // "1100" and 00:12:50 in minutes, seconds and hundredths.
            data.new_statistic = "1100;12.5";
            data.Save();

            // A new instance loads what was saved, so these values come from storage and not from
            // the object above.
            data = new CampainData();
            Assert.Equal((2, 1200, 2), (data.level, data.score, data.GetNumStatistics()));
            Assert.Equal(("1100", "00:12:50", 12.5f), (data.GetCosts(1), data.GetTime(1), data.GetTimeFloat(1)));

            data.level = 3;
            data.new_statistic = "900;65.5";
            data.Save();
            // The second save appends its statistic: index 1 keeps 1100, and 65.5 s at index 2
            // shows as 01:05:50.
            data.Reload();
            Assert.Equal((3, "1100", "900", "01:05:50"), (data.GetNumStatistics(), data.GetCosts(1), data.GetCosts(2), data.GetTime(2)));
        }

        [Fact]
        public void UnlockedLevelsOnlyRiseAndSurviveRestartAndReset()
        {
            ApplicationData.Init();
            CampainData data = new CampainData { level = 2 };
            data.Save();
            // unlocked_levels follows the campaign level minus one: 2 gives 1, and 4 gives 3
            // below.
            Assert.Equal(1, ApplicationData.unlocked_levels);
            data.level = 4;
            data.Save();
            // Saving a lower level (2 after 4) leaves 3, so the unlock count never falls.
            data.level = 2;
            data.Save();
            Assert.Equal(3, ApplicationData.unlocked_levels);

            Restart();
            ApplicationData.Init();
            Assert.Equal(3, ApplicationData.unlocked_levels);

            // Reset puts the campaign back to level 0, yet Init still reads 3 unlocked levels
            // afterwards.
            new CampainData().Reset();
            Assert.Equal(0, new CampainData().level);
            ApplicationData.Init();
            Assert.Equal(3, ApplicationData.unlocked_levels);
        }
    }

    /// <summary>Options written by the game (or the option menus through PlayerPrefs) and read by Init.</summary>
    public class OptionDataTests : World
    {
        static void AssertOptions(ApplicationData.ControlMode control, ApplicationData.CameraMode camera, int car, float fx, float music)
        {
            Assert.Equal((control, camera, car, fx, music), (ApplicationData.control_mode, ApplicationData.camera_mode,
                ApplicationData.car_number, ApplicationData.volume_fx, ApplicationData.volume_music));
        }

        [Fact]
        public void OptionsAreReadBackAfterRestart()
        {
            // Modes are written by their Save methods, while car number and volumes go straight
            // into PlayerPrefs as the option menus do. PlayerPrefs.Save writes them out before
            // Restart.
            ApplicationData.control_mode = ApplicationData.ControlMode.DUAL_TOUCH;
            ApplicationData.SaveControlMode();
            ApplicationData.camera_mode = ApplicationData.CameraMode.FOLLOW;
            ApplicationData.SaveCameraMode();
            PlayerPrefs.SetInt("CarNumber", 2);
            PlayerPrefs.SetFloat("VolumeFX", 0.3f);
            PlayerPrefs.SetFloat("VolumeMusic", 0.4f);
            PlayerPrefs.Save();

            Restart();
            // The mode is changed in memory after the restart, so the assert proves Init read
            // DUAL_TOUCH from storage.
            ApplicationData.control_mode = ApplicationData.ControlMode.KEYBOARD;
            ApplicationData.Init();
            AssertOptions(ApplicationData.ControlMode.DUAL_TOUCH, ApplicationData.CameraMode.FOLLOW, 2, 0.3f, 0.4f);
        }

        [Fact]
        public void EmptyFolderGivesDefaults()
        {
            // FOLLOW is set first, so STATIC afterwards shows Init replaced it with the default.
            ApplicationData.camera_mode = ApplicationData.CameraMode.FOLLOW;
            ApplicationData.Init();
            AssertOptions(ApplicationData.ControlMode.SINGLE_TOUCH, ApplicationData.CameraMode.STATIC, 1, 0.8f, 0.8f);
            Assert.Equal((0, 0), (ApplicationData.GetLastTrackID(), ApplicationData.unlocked_levels));
        }
    }
}

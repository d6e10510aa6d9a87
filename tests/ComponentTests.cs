/*
 * Tests run the example's components one at a time on a host that steps frames of 0.02 s.
 * ComponentStage builds each test's tiny scene inside a build action, registers it as the scene
 * Test, starts it and steps a set number of frames. The test then steps more frames with
 * Host.Frame and asserts on texts, transforms, active flags, host flags and the static
 * ApplicationData fields. Values the components read on their first frame, such as ApplicationData
 * fields, scenes and resources, are set before Run is called. That is because the build action and
 * the first frames run inside Run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Loadtest;
using UnitySampleAssets.Vehicles.Car;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.ComponentStage;

namespace Tests
{
    /// <summary>Builds the one small scene a test needs and starts it, as the player starts a scene.</summary>
    static class ComponentStage
    {
        /// <summary>
        /// With frames set to 0, the scene is started but no frame is stepped. This lets a test
        /// record what the very first frame shows, as the loading and sprite tests do.
        /// </summary>
        public static void Run(System.Action build, int frames = 1) { Host.RegisterScene("Test", build); Host.Start("Test"); Host.Frames(frames); }
        /// <summary>
        /// The key is held down for exactly one frame and released after it. A component that polls
        /// the key sees exactly one press.
        /// </summary>
        public static void Press(KeyCode key) { Host.SetKey(key, true); Host.Frame(); Host.SetKey(key, false); }
        /// <summary>The example's scenes: MainMenu, and the level under every LevelNNN name.</summary>
        public static void GameScenes() { Example.Scenes.Register(); }
        /// <summary>
        /// Each call creates a new GameObject. To put several components on one object, tests call
        /// AddComponent on the returned component's gameObject.
        /// </summary>
        public static T Add<T>(string name, GameObject parent = null) where T : Component { return Node(name, parent).AddComponent<T>(); }

        /// <summary>
        /// SetParent with false keeps local values, so x, y and z are offsets from the parent when
        /// there is one, and world coordinates when there is none.
        /// </summary>
        public static GameObject Node(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// The box is centred on c and size is its full extent, so its top face is at c.y + size.y
        /// / 2. For example, centre y 0 and height 2 put the top at 1.
        /// </summary>
        public static BoxCollider Box(string name, Vector3 c, Vector3 size) { BoxCollider b = Node(name, null, c.x, c.y, c.z).AddComponent<BoxCollider>(); b.size = size; return b; }
    }

    /// <summary>Loaders: LoadLevel, AdditiveLoader, Loadtest.AdditiveLoadTest, SetLevel1, Quit.</summary>
    public class LoaderComponentTests : World
    {
        /// <summary>
        /// The level number is stored before the scene starts, so the loading screen that appears
        /// on the first frame belongs to that level.
        /// </summary>
        static Text LoadLevelScene(int level)
        {
            ApplicationData.load_level = level;
            GameScenes();
            Text loading = null;
            // loading is assigned inside the build action, so it stays null until Run executes it.
            // The same object carries the LoadLevel, whose loading field points back at that Text.
            Run(() => (loading = Add<Text>("Loading")).gameObject.AddComponent<LoadLevel>().loading = loading, 0);
            return loading;
        }

        [Fact]
        public void LoadLevelShowsProgressThenReplacesItselfWithLevelNNN()
        {
            Text loading = LoadLevelScene(3);
            List<string> shown = new List<string>();
            // The text is recorded after each of four frames.
            for (int i = 0; i < 4; i++) { Host.Frame(); shown.Add(loading.text); }
            Assert.Equal("Loading Level 3\n0%", shown[0]);
            // Strips the fixed prefix and the % sign, so "Loading Level 3\n45%" gives 45.
            // Comparing with the sorted, distinct list means the percentages must rise strictly: a
            // drop or a repeat fails.
            List<int> percent = shown.Select(s => int.Parse(s.Substring("Loading Level 3\n".Length).TrimEnd('%'))).ToList();
            Assert.Equal(percent.OrderBy(p => p).Distinct(), percent);
            // After four frames the LevelNNN scene for 3 is current, and current_level follows
            // load_level.
            Assert.Equal(("Level003", 3), (Host.CurrentScene, ApplicationData.current_level));
            Assert.NotNull(GameObject.Find("/Level/GameControl/Car"));
            // The loading object has gone, so the level replaced the scene rather than being added
            // beside it.
            Assert.Null(GameObject.Find("/Loading"));
        }

        /// <summary>LoadLevel("MainMenu") completes the level load queued before it, then replaces it
        /// (Unity: a synchronous load forces earlier async loads to complete). Fails until the
        /// stand-in's Host.RunLoads does so: it now lets the pending level load replace the menu.</summary>
        [Fact]
        public void EscapeWhileLoadingReturnsToMainMenu()
        {
            LoadLevelScene(2);
            // One frame lets the level load get under way before Escape is pressed during it. The
            // five frames that follow let the pending loads settle.
            Host.Frame();
            Press(KeyCode.Escape);
            Host.Frames(5);
            Assert.Equal("MainMenu", Host.CurrentScene);
            Assert.NotNull(GameObject.Find("/MainMenu"));
            Assert.Null(GameObject.Find("/Level"));
        }

        [Fact]
        public void AdditiveLoaderAddsTheNextLevelOnceBesideItselfAndEscapeQuits()
        {
            ApplicationData.current_level = 2;   // level 2 played: the next is Level003
            Host.RegisterScene("Level003", () => Node("Level003"));
            // Three frames run before the checks, and Assert.Single proves the next level was
            // added exactly once across them.
            Run(() => { Text t = Add<Text>("Loading"); t.gameObject.AddComponent<AdditiveLoader>().loading = t; }, 3);
            // The load was additive: the current scene stays Test, while current_level moves from
            // 2 to 3.
            Assert.Equal((true, 3, "Test"), (ApplicationData.use_additive_loader, ApplicationData.current_level, Host.CurrentScene));
            Assert.Single(Object.FindObjectsOfType<GameObject>(), g => g.name == "Level003");
            Assert.NotNull(GameObject.Find("/Loading"));
            Assert.False(Host.QuitRequested);
            Press(KeyCode.Escape);
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void AdditiveLoadTestLoadsLevel001AndHidesMainWhenDone()
        {
            GameScenes();
            GameObject main = null;
            Button load = null;
            Run(() =>
            {
                AdditiveLoadTest test = Add<AdditiveLoadTest>("Loader");
                (load = Add<Button>("ButtonLoad", test.main = main = Node("Main"))).onClick.AddPersistentListener(test, "Load");
            });
            // The button is clicked through its persistent listener, the way a scene-wired button
            // calls AdditiveLoadTest.Load.
            Assert.True(Host.Click(load));
            // main must still be shown after four frames and hidden after the fifth. The scene
            // stays Test because the level is loaded beside it.
            Host.Frames(4);
            Assert.True(main.activeSelf);
            Host.Frame();
            Assert.Equal((false, "Test"), (main.activeSelf, Host.CurrentScene));
            Assert.NotNull(GameObject.Find("/Level/GameControl/Car"));
        }

        [Fact]
        public void SetLevel1StartsTheCampaignAtLevel1()
        {
            // Any starting level other than 1 makes the reset visible.
            ApplicationData.current_level = 5;
            Run(() => Add<SetLevel1>("SetLevel"));
            Assert.Equal(1, ApplicationData.current_level);
        }

        [Fact]
        public void QuitEndsTheGameOnEscape()
        {
            // Three frames without Escape must not quit. Quitting also hands the screen sleep
            // timeout back to the system setting.
            Run(() => Add<Quit>("Quit"), 3);
            Assert.False(Host.QuitRequested);
            Press(KeyCode.Escape);
            Assert.Equal((true, SleepTimeout.SystemSetting), (Host.QuitRequested, Screen.sleepTimeout));
        }
    }

    /// <summary>Editor tools: CreateColliderPlanes, HeightInfo, the gizmos, the level image.</summary>
    public class EditorToolComponentTests : World
    {
        /// <summary>The grid is 110 x 200 quads of 5 rays each: one frame of some 110,000 raycasts.</summary>
        [Fact]
        public void CreateColliderPlanesCoversGroundAwayFromYAndCleansUp()
        {
            CreateColliderPlanes tool = null;
            Run(() =>
            {
                Box("Ground", new Vector3(5, 0, 0), new Vector3(16, 2, 6));    // top at 1: x -3..13, z -3..3
                Box("Flush", new Vector3(-50, 4, 0), new Vector3(16, 2, 6));   // top at y itself: no planes
                (tool = Add<CreateColliderPlanes>("Planes")).y = 5;
                tool.create = true;
            });
            // The create flag is cleared after one pass, so the tool builds once for each request.
            Assert.False(tool.create);
            PunyPlane[] planes = tool.GetComponentsInChildren<PunyPlane>();
            // Positions are sorted by x so the comparison does not depend on child order. Only the
            // two planes over Ground are expected, both at height y = 5.
            Assert.Equal(new[] { new Vector3(0, 5, 0), new Vector3(10, 5, 0) }, planes.Select(p => p.transform.position).OrderBy(p => p.x));
            foreach (PunyPlane plane in planes)
            {
                Mesh mesh = plane.GetComponent<MeshFilter>().sharedMesh;
                // Each plane is a single flat quad, 10 by 10: 4 vertices and 2 triangles, which is
                // 6 indices.
                Assert.Equal((4, 6, new Vector3(10, 0, 10)), (mesh.vertices.Length, mesh.triangles.Length, mesh.bounds.size));
                Assert.All(mesh.normals, n => Assert.Equal(Vector3.up, n));
                Assert.Same(PunyPlane.sharedMaterial, plane.GetComponent<MeshRenderer>().sharedMaterial);
            }
            // Setting cleanup must remove every plane, both as a child of the tool and anywhere in
            // the scene.
            tool.cleanup = true;
            Host.Frame();
            Assert.Equal(0, tool.transform.childCount);
            Assert.Empty(Object.FindObjectsOfType<PunyPlane>());
        }

        [Fact]
        public void HeightInfoReportsWhatLiesBelowAndNamesItAFrameAfterAMove()
        {
            HeightInfo info = null;
            Run(() =>
            {
                // The box top is at 2 + 2 / 2 = 3. The probe at height 10 should therefore report
                // height 3 and distance 10 − 3 = 7.
                Box("Ground", new Vector3(0, 2, 0), new Vector3(10, 2, 10)).tag = "Street";
                (info = Add<HeightInfo>("Probe")).transform.position = new Vector3(0, 10, 0);
            });
            Assert.Equal((3f, 7f, 1f, "Ground", "Street"), (info.height, info.distance, info.localHeight, info.objectName, info.objectTag));
            // x = 50 is outside the box's x range of −5 to 5, so nothing lies below. The name
            // still shows Ground after the first frame and changes only after the second.
            info.transform.position = new Vector3(50, 10, 0);
            Host.Frame();
            Assert.Equal("Ground", info.objectName);
            Host.Frame();
            Assert.Equal(("No object (collider)", "", 0f), (info.objectName, info.objectTag, info.localHeight));
        }

        /// <summary>
        /// The Gizmos counters are reset first, so each call returns only the lines and spheres of
        /// that one drawing pass.
        /// </summary>
        static (int, int) Draw() { Gizmos.lines = Gizmos.spheres = 0; Host.DrawGizmos(); return (Gizmos.lines, Gizmos.spheres); }

        [Fact]
        public void GridDrawAndStaticStreetDrawGizmosAndGridDrawLeavesThePlayingScene()
        {
            Run(() =>
            {
                Add<GridDraw>("Grid").multiple = true;
                RegisterStaticStreet street = Add<RegisterStaticStreet>("StaticStreet");
                street.transform.position = new Vector3(0, 0, -10);
                street.setOldPosition = street.doNotRegister = true;
                Node("NewStreetPosition", street.gameObject, 0, 0, 10);
            }, 0);
            // The one line and one sphere that remain once the grid is gone come from the static
            // street. The rest, 20 × (200 + 110) lines, are drawn by the grid with multiple set.
            Assert.Equal((20 * (200 + 110) + 1, 1), Draw());
            Host.Frame();   // GridDraw's Awake destroyed it
            Assert.Null(GameObject.Find("Grid"));
            Assert.Equal((1, 1), Draw());
        }

        [Theory, InlineData(true), InlineData(false)]
        public void TakeScreenshotWritesTheLevelImageOnKeyOWhenAllowed(bool allowed)
        {
            ApplicationData.allow_screenshot = allowed;
            ApplicationData.current_level = 4;
            Camera camera = null;
            Run(() =>
            {
                GameObject level = Node("Level"), control = Node("GameControl", level);
                Node("QuadInfo", control);
                Node("Car", control);
                (camera = Add<Camera>("ScreenshotCamera", level)).gameObject.AddComponent<TakeScreenshot>().levelImage = true;
            });
            // The screenshot camera starts disabled in both cases. Its object stays active only
            // when screenshots are allowed.
            Assert.Equal((false, allowed), (camera.enabled, camera.gameObject.activeSelf));
            Press(KeyCode.O);
            // The file name follows current_level, so level 4 gives level4.jpg.
            string file = Path.Combine(DataDir, "LevelImages", "level4.jpg");
            Assert.Equal(allowed, File.Exists(file));
            // When the image is written, the Car is gone from the level; when it is not, the Car
            // stays.
            Assert.Equal(!allowed, GameObject.Find("/Level/GameControl/Car") != null);
            if (!allowed) return;
            // The 1 × 1 size is only a placeholder. LoadImage resizes the texture to the decoded
            // JPEG, which must be 256 by 256.
            Texture2D image = new Texture2D(1, 1);
            Assert.True(image.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal((256, 256, true), (image.width, image.height, camera.enabled));
        }
    }

    /// <summary>Effects, each over the frames its code counts (a frame is 0.02 s).</summary>
    public class EffectComponentTests : World
    {
        [Fact]
        public void AnimateSpriteStepsThroughTheRegisteredSheetAndWraps()
        {
            // Three sprites, fire_0 to fire_2, are registered under the path that the component's
            // sheetname names.
            Sprite[] sheet = Enumerable.Range(0, 3).Select(i => new Sprite { name = "fire_" + i }).ToArray();
            Host.RegisterResource("Sprites/Fire", sheet);
            Image image = null;
            Run(() =>
            {
                AnimateSprite anim = (image = Add<Image>("Fire")).gameObject.AddComponent<AnimateSprite>();
                anim.sheetname = "Sprites/Fire";
                anim.speed = 0.039f;   // a little under two frames: a sprite every second frame
                anim.index_max = 2;
            }, 0);
            List<Sprite> shown = new List<Sprite>();
            for (int i = 0; i < 8; i++) { Host.Frame(); shown.Add(image.sprite); }
            // The first frame still shows no sprite. After that each sprite is shown for two
            // frames, and after index_max 2 the sequence wraps back to sheet[0].
            Assert.Equal(new[] { null, sheet[0], sheet[0], sheet[1], sheet[1], sheet[2], sheet[2], sheet[0] }, shown);
        }

        [Fact]
        public void ArrowRotateTurns8DegreesASecond()
        {
            ArrowRotate arrow = null;
            Run(() => arrow = Add<ArrowRotate>("Arrow"), 50);
            // 50 frames of 0.02 s make one second, so the arrow turns 8 degrees, checked to three
            // decimal places.
            Assert.Equal(8f, arrow.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void AutoFadeOutOnEnableBlinksThreeTimesMoreThenHidesAndBlinksAgainWhenShown()
        {
            Image image = null;
            // 1.5 fade units a second from 1: shown while above 0.5 (16 frames), a blink is 34 frames
            Run(() => image = Add<AutoFadeOutOnEnable>("Warning").gameObject.AddComponent<Image>(), 16);
            List<float> alpha = new List<float> { image.color.a };
            for (int i = 0; i < 34; i++) { Host.Frame(); alpha.Add(image.color.a); }
            // Right after the 16 shown frames the alpha drops to 0, and one 34-frame blink later
            // it is back at 1.
            Assert.Equal(new[] { 1f, 0f, 1f }, new[] { alpha[0], alpha[1], alpha[34] });
            // So far 16 + 34 = 50 frames have run. 85 more bring the count to 135, one frame short
            // of four blinks of 34 frames (136).
            Host.Frames(4 * 34 - 51);
            Assert.True(image.gameObject.activeSelf);
            Host.Frame();   // the fourth blink is the last
            Assert.False(image.gameObject.activeSelf);
            // Showing the object again restarts the count: it stays shown for 4 × 34 − 1 frames
            // and hides on the next one.
            image.gameObject.SetActive(true);
            Host.Frames(4 * 34 - 1);
            Assert.True(image.gameObject.activeSelf);
            Host.Frame();
            Assert.False(image.gameObject.activeSelf);
        }

        [Fact]
        public void FadeInOnActiveHidesAtStartThenFadesInAndOutWhenShown()
        {
            Text text = null;
            Run(() => text = Add<FadeInOnActive>("TextReadyToSave").gameObject.AddComponent<Text>());
            // The text is hidden at the start with alpha 0, so showing it fades in from nothing.
            // After 25 frames at 0.02 a frame, the alpha is 0.5.
            Assert.Equal((false, 0f), (text.gameObject.activeSelf, text.color.a));
            text.gameObject.SetActive(true);
            Host.Frames(25);
            Assert.Equal(0.5f, text.color.a, 3);
            Host.Frames(51);                   // fades in (0.02 a frame) until its 1.5 s have run out
            Assert.InRange(text.color.a, 1.49f, 1.53f);
            Host.Frames(50);                   // then out at the same rate
            Assert.InRange(text.color.a, 0.49f, 0.53f);
            Assert.True(text.gameObject.activeSelf);
            // After the fade-out the alpha is about 0.5, so roughly 25 more frames bring it to 0.
            // The object is deactivated within 30 frames.
            Host.Frames(30);
            Assert.False(text.gameObject.activeSelf);
        }

        [Fact]
        public void PulseEasesToOneAndPulsesBetweenOneAnd1Point2WhenStarted()
        {
            Pulse pulse = null;
            // With startScale 2, the factor on the (1, 2, 1) base starts at 2. After 50 frames it
            // is 1 + 0.96^50, about 1.13.
            Run(() => { (pulse = Add<Pulse>("Price")).transform.localScale = new Vector3(1, 2, 1); pulse.startScale = 2f; }, 50);
            // eased 4% of the way to 1 each frame
            Assert.True(Vector3.Distance(new Vector3(1, 2, 1) * (1 + (float)System.Math.Pow(0.96f, 50)), pulse.transform.localScale) < 1e-3f);
            pulse.StartPulse();
            List<float> scale = new List<float>();
            for (int i = 0; i < 300; i++) { Host.Frame(); scale.Add(pulse.transform.localScale.x); }
            // The first 100 frames are skipped so the ease toward 1 is done. After that the scale
            // must stay between 1 and 1.2 and still swing by more than 0.05.
            Assert.All(scale.Skip(100), s => Assert.InRange(s, 1f, 1.2f));
            Assert.True(scale.Skip(100).Max() - scale.Skip(100).Min() > 0.05f);
            pulse.StopPulse();
            Host.Frames(300);
            // After StopPulse, 300 frames ease the scale back to 1.
            Assert.Equal(1f, pulse.transform.localScale.x, 3);
        }

        [Fact]
        public void MenuButtonColorFadePingPongsTheNormalColor()
        {
            Button button = null;
            Run(() => (button = Add<Button>("ButtonPlay")).gameObject.AddComponent<MenuButtonColorFade>().color2 = Color.white, 51);
            Assert.Equal(0.6f, button.colors.normalColor.g, 3);   // time 1 s: 0.6 of the way
            Host.Frames(50);
            Assert.Equal(0.8f, button.colors.normalColor.g, 3);   // time 2 s: 1.2, back to 0.8
        }

        [Fact]
        public void SwarmCenterTurnsItsSpeedInDegreesASecond()
        {
            SwarmCenter swarm = null;
            Run(() => (swarm = Add<SwarmCenter>("Swarm")).speed = 90f);
            float start = swarm.transform.eulerAngles.y;
            Host.Frames(50);
            // The angle is measured between the start and current rotations, so eulerAngles
            // wrapping past 360 cannot matter. 50 frames make one second, which gives 90 degrees.
            Assert.Equal(90f, Quaternion.Angle(Quaternion.Euler(0, start, 0), swarm.transform.rotation), 2);
        }

        [Fact]
        public void WaterFlowModScrollsTheTextureOffsetWrappedToOne()
        {
            MeshRenderer water = null;
            Run(() =>
            {
                (water = Add<MeshRenderer>("Water")).sharedMaterial = new Material(Shader.Find("Water"));
                water.gameObject.AddComponent<WaterFlowMod>().m_SpeedU = 0.3f;
            }, 201);   // time 4 s
            Assert.Equal(0.2f, water.material.mainTextureOffset.x, 3);   // 1.2 wrapped
            Assert.Equal(0.6f, water.material.mainTextureOffset.y, 3);   // -0.4 wrapped
        }

        [Fact]
        public void CenterOnAwakeCentresOnItsParentAndMayHide()
        {
            GameObject centred = null, hidden = null;
            Run(() =>
            {
                GameObject parent = Node("Parent", null, 1, 2, 3);
                (centred = Node("Centred", parent, 5, 5, 5)).AddComponent<CenterOnAwake>();
                (hidden = Node("Hidden", parent, 5, 5, 5)).AddComponent<CenterOnAwake>().disableOnAwake = true;
            });
            // Both children are offset by 5 but end up at their parent: Centred at the parent's
            // world position (1, 2, 3), and Hidden at local zero and deactivated.
            Assert.Equal((new Vector3(1, 2, 3), true), (centred.transform.position, centred.activeSelf));
            Assert.Equal((Vector3.zero, false), (hidden.transform.localPosition, hidden.activeSelf));
        }

        [Fact]
        public void DisableRendererHidesItsRenderer()
        {
            MeshRenderer mr = null;
            Run(() => (mr = Add<MeshRenderer>("Helper")).gameObject.AddComponent<DisableRenderer>());
            Assert.False(mr.enabled);
        }

        [Fact]
        public void HUDControllerShowsModePriceAndTimeAndFadesItsTexts()
        {
            HUDController hud = null;
            Run(() =>
            {
                GameObject root = (hud = Add<HUDController>("HUD")).gameObject;
                hud.BuildInfos = Node("BuildInfos", root);
                hud.BuildArrow = Node("BuildArrow", root);
                hud.DriveInfos = Node("DriveInfos", root);
                (hud.infoBuild = Add<Text>("TextBuild", root)).text = "placeholder";
                hud.infoDrive = Add<Text>("TextDrive", root);
            });
            (bool, bool, bool) Shown() => (hud.BuildInfos.activeSelf, hud.BuildArrow.activeSelf, hud.DriveInfos.activeSelf);
            // The placeholder text is cleared when the scene starts, so both texts begin empty.
            Assert.Equal(("", ""), (hud.infoBuild.text, hud.infoDrive.text));
            hud.SetMode(HUDController.Mode.BUILD);
            hud.UpdatePrice(1500);
            // 50 frames, one second, let the mode switch and the text fades finish.
            Host.Frames(50);
            Assert.Equal(((true, true, false), "Price: 1500 Coins"), (Shown(), hud.infoBuild.text));
            Assert.Equal(1f, hud.infoBuild.crossFadeAlpha, 3);
            Assert.Equal(0f, hud.infoDrive.crossFadeAlpha, 3);
            hud.SetMode(HUDController.Mode.DRIVE);
            Host.Frames(25);
            Assert.Equal((false, false, true), Shown());
            // The stub fades linearly, so an alpha of 0.5 after 25 frames of 0.02 s is halfway
            // through a one-second fade from 1 to 0.
            Assert.Equal(0.5f, hud.infoBuild.crossFadeAlpha, 3);
            hud.TimeFadeIn();
            // 65.5 s is 1 minute, 5 seconds and 50 hundredths, which is shown as Time 01:05:50.
            hud.UpdateTime(65.5f);
            Host.Frames(50);
            Assert.Equal((false, "Time 01:05:50"), (hud.infoBuild.gameObject.activeSelf, hud.infoDrive.text));
            Assert.Equal(1f, hud.infoDrive.crossFadeAlpha, 3);
            // Switching to SCORE fades the drive text out to 0 within one second.
            hud.SetMode(HUDController.Mode.SCORE);
            Host.Frames(50);
            Assert.Equal(0f, hud.infoDrive.crossFadeAlpha, 3);
        }
    }

    /// <summary>Effects on the level's camera and car, in the example's level scene.</summary>
    public class LevelEffectComponentTests : World
    {
        /// <summary>
        /// Registers the game scenes, starts Level001 and steps one frame so the level is built
        /// before the camera's ControlDrive is looked up.
        /// </summary>
        static ControlDrive StartLevel()
        {
            GameScenes();
            Host.Start("Level001");
            Host.Frame();
            return GameObject.Find("/Level/GameControl/Main Camera").GetComponent<ControlDrive>();
        }

        [Fact]
        public void CameraFlyToWaypointsSpeedsUpAlongItsWaypointsThenHandsOverToTheDrive()
        {
            ControlDrive drive = StartLevel();
            // The fly camera and its waypoints are added after the level has started, outside any
            // build action.
            CameraFlyToWaypoints fly = Add<CameraFlyToWaypoints>("FlyCamera");
            fly.transform.position = new Vector3(0, 50, -100);
            fly.Waypoints = new[] { Node("Waypoint1", null, 0, 50, -80).transform, Node("Waypoint2", null, 0, 50, -60).transform };
            fly.controlDrive = drive;
            Host.Frame();
            // Before EnableControl the level is still in the BUILD state.
            Assert.Equal(ApplicationData.PlayState.BUILD, ApplicationData.play_state);
            fly.EnableControl();
            Host.Frames(10);
            // speed grows 20 a second (0.4 a frame): 0.02 * 0.4 * (1 + ... + 10) = 0.44
            Assert.True(Vector3.Distance(new Vector3(0, 50, -99.56f), fly.transform.position) < 1e-3f);
            Host.Frames(200);
            // 200 more frames bring the camera to within 1 of the last waypoint, and the play
            // state has then passed to DRIVE.
            Assert.True(Vector3.Distance(fly.Waypoints[1].position, fly.transform.position) < 1f);
            Assert.Equal(ApplicationData.PlayState.DRIVE, ApplicationData.play_state);
        }

        [Theory]
        [InlineData(90f, false, 0f, 10f)]    // left, slow: close ahead
        [InlineData(90f, true, 30f, 30f)]    // left, fast
        [InlineData(270f, true, -30f, 30f)]  // right, fast
        [InlineData(180f, true, 0f, 50f)]    // forward, fast
        [InlineData(0f, true, 0f, 0f)]       // none of the three
        public void CarCameraTargetControllerPlacesTheTargetByHeadingAndSpeed(float heading, bool fast, float x, float z)
        {
            ControlDrive drive = StartLevel();
            CarControl car = GameObject.Find("/Level/GameControl/Car").GetComponent<CarControl>();
            // Driving is allowed with full forward input for 60 frames, which must reach a speed
            // of at least 6. Without this the car stays below 6, which is the slow case.
            if (fast) { drive.allow_drive = true; drive.input = new Vector2(0, 1); Host.Frames(60); }
            Assert.Equal(fast, car.currentSpeed >= 6);
            car.transform.rotation = Quaternion.Euler(0, heading, 0);
            // The velocity is turned by the same rotation so the car keeps moving with its new
            // heading. The car stub reads its speed from the Rigidbody.
            car.GetComponent<Rigidbody>().velocity = car.transform.rotation * car.GetComponent<Rigidbody>().velocity;
            // One frame lets the controller move CameraTarget for the new heading and speed.
            Host.Frame();
            Assert.Equal(new Vector3(x, 0, z), car.transform.Find("CameraTarget").localPosition);
        }
    }
}

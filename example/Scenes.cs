/*
 * Registers a scene-building callback with Host for each scene name. Each callback creates that
 * scene's roots, UI panels and game components, fills the fields the scripts read, and wires the
 * buttons' click listeners. MainMenu builds a single canvas holding one panel per menu screen and
 * pulls in Multiplayer, Lobby and the entry-prefab helpers for its sub-trees. Every level name, in
 * both its long and its short numbered form, maps to the same Level builder, so all levels share
 * one layout. The Build helpers are imported statically, which is why Panel, Label and Button
 * appear without a class name.
 */
using MenuMultiplayer;
using UnitySampleAssets.Vehicles.Car;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>The game's scenes, built in code with the objects that the scripts find or that
    /// their fields name, each button wired as the scene wires it.</summary>
    public static class Scenes
    {
        /// <summary>
        /// The position in this array gives each level its number: index 3 is level 4, so
        /// "Level004-xsmall-desert" is also reachable as "Level004".
        /// </summary>
        public static readonly string[] LevelScenes =
        {
            "Level001-tutorial", "Level002-tutorial", "Level003-tutorial", "Level004-xsmall-desert",
            "Level005-small-desert-action", "Level006-medium-desert", "Level007-medium-desert", "Level008-small-desert-action"
        };

        public static void Register()
        {
            Host.RegisterScene("Splash", Splash);
            Host.RegisterScene("MainMenu", MainMenu);
            Host.RegisterScene("CampainFinished", CampainFinished);
            for (int i = 0; i < LevelScenes.Length; i++)
            {
                Host.RegisterScene(LevelScenes[i], Level);
                // The "000" format pads to three digits, so i = 0 registers "Level001" and i = 7
                // registers "Level008"; both names run the same builder as the long name.
                Host.RegisterScene("Level" + (i + 1).ToString("000"), Level);
            }
        }

        static void Splash()
        {
            GameObject splash = Root("Splash");
            // The splash root carries the screen's script, and the only visible content is the
            // "Press any key" label under a panel named Canvas.
            splash.AddComponent<SplashScreen>();
            Label(Panel(splash, "Canvas"), "TextPressAnyKey", "Press any key");
        }

        static void CampainFinished()
        {
            GameObject root = Root("CampainFinished");
            CampainCompleted done = root.AddComponent<CampainCompleted>();
            GameObject canvas = Panel(root, "Canvas");
            Label(canvas, "TextCongratulations", "Congratulations! Campaign completed");
            // The button's listener targets the CampainCompleted component added above, so it
            // calls GoToMainMenu on that instance.
            Button(canvas, "ButtonMainMenu", done, "GoToMainMenu");
        }

        static void MainMenu()
        {
            // The "Keep" tag is shared with the loader, network and event-system roots created at
            // the end of this method.
            GameObject menu = Root("MainMenu", "Keep");
            GameObject canvas = Panel(menu, "Canvas");
            MainMenuController mmc = canvas.AddComponent<MainMenuController>();
            // The AudioSource sits on the same object as MainMenuController.
            canvas.AddComponent<AudioSource>();
            // This one Loading panel is shared: it is assigned to the main controller here and to
            // the levels, tracks and favourites menus below, so all of them show and hide the same
            // object.
            GameObject loading = Panel(canvas, "Loading");
            Label(loading, "Text", "Loading...");
            mmc.Loading = loading;
            mmc.Version = Label(canvas, "Version");

            // main screen
            GameObject main = mmc.MainMenu = Panel(canvas, "MainMenu");
            Button(main, "ButtonCampain", mmc, "ChangeToCampain");
            Button(main, "ButtonTracks", mmc, "ChangeToLevels");
            Button(main, "ButtonFavorits", mmc, "ChangeToFavorits");
            Button(main, "ButtonOptions", mmc, "ChangeToOptions");
            Button(main, "ButtonMultiplayer", mmc, "ChangeToMultiplayerMain");
            Button(main, "ButtonHowToPlay", mmc, "OpenHowToPlay");
            Button(main, "ButtonBuy", mmc, "BuyUrl");
            Button(main, "ButtonExit", mmc, "Exit");
            GameObject cars = Panel(main, "Cars");
            CarSelector selector = cars.AddComponent<CarSelector>();
            // The array length of 3 matches the loop below, which fills every slot with a model
            // carrying a "Car 1" to "Car 3" text label.
            selector.Cars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                selector.Cars[i] = Model(cars, "Car" + (i + 1));
                selector.Cars[i].AddComponent<TextMesh>().text = "Car " + (i + 1);
            }
            Button(cars, "ButtonPreviousCar", selector, "PreviousCar");
            Button(cars, "ButtonNextCar", selector, "NextCar");
            Button(cars, "ButtonSelectCar", selector, "SelectCar");

            // campaign
            GameObject campain = mmc.Campain = Panel(canvas, "Campain", false);
            // The campaign panel was created inactive, so it stays hidden until the controller
            // switches to it.
            MenuCampain mc = campain.AddComponent<MenuCampain>();
            mc.CampainStatus = Label(campain, "TextStatus");
            mc.StatisticArea = Panel(campain, "StatisticArea");
            GameObject stats = Panel(mc.StatisticArea, "Statistic");
            // The statistic pages are children of this transform, one level below StatisticArea.
            mc.StatisticParent = stats.transform;
            mc.Pages = new GameObject[3];
            // The three labels on each page are not stored in any field; only their names under
            // each page tell them apart.
            for (int i = 0; i < 3; i++)
            {
                mc.Pages[i] = Panel(stats, "Page" + (i + 1));
                Label(mc.Pages[i], "TextLevel");
                Label(mc.Pages[i], "TextCosts");
                Label(mc.Pages[i], "TextTime");
            }
            // The campaign script's button fields hold GameObjects, so each new Button is
            // converted with .gameObject.
            mc.ButtonLeft = Button(campain, "ButtonLeft", mc, "PageLeft").gameObject;
            mc.ButtonRight = Button(campain, "ButtonRight", mc, "PageRight").gameObject;
            mc.ButtonPlay = Button(campain, "ButtonPlay", mc, "PlayCampain").gameObject;
            mc.ButtonRestartCampain = Button(campain, "ButtonRestartCampain", mc, "ShowAskRestartCampain").gameObject;
            GameObject ask = mc.AskRestartCampainWindow = Panel(campain, "AskRestartCampain");
            Label(ask, "Text", "Restart the campaign?");
            Button(ask, "ButtonYes", mc, "RestartCampain");
            Button(ask, "ButtonNo", mc, "HideAskRestartCampain");
            // Back adds a ButtonBack that calls mmc.ChangeToMainMenu, plus a BackKeyMenu whose
            // type names the same target.
            Back(campain, mmc, "ChangeToMainMenu", BackKeyMenu.MENU_BACK_TYPE.ChangeToMainMenu);

            // levels
            GameObject levels = mmc.Levels = Panel(canvas, "Levels", false);
            // Levels is hidden at start; its entries are instances of a prefab built here, once
            // for each MainMenu build.
            MenuLevels ml = levels.AddComponent<MenuLevels>();
            ml.List = List(levels, "List");
            ml.MainMenu = mmc;
            ml.Loading = loading;
            ml.EntryPrefab = LevelEntryPrefab();
            Back(levels, mmc, "ChangeToMainMenu", BackKeyMenu.MENU_BACK_TYPE.ChangeToMainMenu);

            // tracks of a level
            GameObject tracks = mmc.Tracks = Panel(canvas, "Tracks", false);
            // The tracks menu shows deletable entries, whereas the favourites menu below passes
            // false to TrackEntryPrefab and gets entries without a delete button.
            MenuLevelTracks mlt = tracks.AddComponent<MenuLevelTracks>();
            mlt.List = List(tracks, "List");
            mlt.TextLevel = Label(tracks, "TextLevel");
            mlt.Loading = loading;
            mlt.EntryPrefab = TrackEntryPrefab(true);
            Button(tracks, "ButtonNewTrack", mlt, "NewTrack");
            GameObject askDelete = mlt.AskDeleteWindow = Panel(tracks, "AskDelete");
            Label(askDelete, "Text", "Delete this track?");
            // The Yes button is created without a listener, so the delete action is never wired
            // here.
            mlt.AskDeleteYes = Button(askDelete, "ButtonYes");
            // The listener targets the window's own GameObject with the argument false, so
            // clicking No just hides the window.
            Button(askDelete, "ButtonNo", askDelete, "SetActive", false);
            Back(tracks, mmc, "ChangeToLevels", BackKeyMenu.MENU_BACK_TYPE.ChangeToLevels);

            // favourites
            GameObject favorits = mmc.Favorits = Panel(canvas, "Favorits", false);
            // Favourites reuses the shared Loading panel and the same entry builder, minus the
            // delete button.
            MenuFavoriteTracks mf = favorits.AddComponent<MenuFavoriteTracks>();
            mf.List = List(favorits, "List");
            mf.TextLevel = Label(favorits, "TextLevel");
            mf.Loading = loading;
            mf.EntryPrefab = TrackEntryPrefab(false);
            Back(favorits, mmc, "ChangeToMainMenu", BackKeyMenu.MENU_BACK_TYPE.ChangeToMainMenu);

            // options
            GameObject options = mmc.Options = Panel(canvas, "Options", false);
            // Its three sub-screens are sibling panels on the canvas, not children of Options, and
            // each has its own back button that returns to Options.
            Button(options, "ButtonAudio", mmc, "ChangeToOptionsAudio");
            Button(options, "ButtonControl", mmc, "ChangeToOptionsControl");
            Button(options, "ButtonView", mmc, "ChangeToOptionsView");
            Back(options, mmc, "ChangeToMainMenu", BackKeyMenu.MENU_BACK_TYPE.ChangeToMainMenu);

            GameObject audio = mmc.OptionsAudio = Panel(canvas, "OptionsAudio", false);
            // Graphic returns the Slider, and its object also gets a SetAudioSlider component; one
            // flag on that component picks which volume the slider drives.
            Graphic<Slider>(audio, "SliderFX").gameObject.AddComponent<SetAudioSlider>().soundFX = true;
            Graphic<Slider>(audio, "SliderMusic").gameObject.AddComponent<SetAudioSlider>().music = true;
            // The global:: prefix is needed because inside this class the bare name CheckBox in an
            // expression resolves to the static CheckBox method rather than the type.
            CheckBox(audio, "CheckBoxMute", global::CheckBox.BoxType.MUTE_FX);
            Back(audio, mmc, "ChangeToOptions", BackKeyMenu.MENU_BACK_TYPE.ChangeToOptions);

            GameObject control = mmc.OptionsControl = Panel(canvas, "OptionsControl", false);
            OptionsSetupControl osc = control.AddComponent<OptionsSetupControl>();
            osc.SelectedSingle = Label(control, "SelectedSingle", "Single touch selected").gameObject;
            osc.SelectedDual = Label(control, "SelectedDual", "Dual touch selected").gameObject;
            // The pair is deconstructed in creation order, so the first element is the dual box
            // and the second is the single box.
            var (dual, single) = CheckBoxPair(control, "CheckBoxDual", global::CheckBox.BoxType.CONTROL_DUAL, "CheckBoxSingle", global::CheckBox.BoxType.CONTROL_SINGLE);
            // Each mode can be chosen two ways: the large button sets the mode and toggles the
            // matching box, while the box's own button, which already toggles itself, also gets a
            // listener that sets the mode (the two lines below).
            Button(control, "ButtonSingleTouch", osc, "SetSingleTouch").Also(single, "Toggle");
            Button(control, "ButtonDualTouch", osc, "SetDualTouch").Also(dual, "Toggle");
            dual.GetComponent<Button>().Also(osc, "SetDualTouch");
            single.GetComponent<Button>().Also(osc, "SetSingleTouch");
            Back(control, mmc, "ChangeToOptions", BackKeyMenu.MENU_BACK_TYPE.ChangeToOptions);

            GameObject view = mmc.OptionsView = Panel(canvas, "OptionsView", false);
            OptionsSetupView osv = view.AddComponent<OptionsSetupView>();
            osv.SelectedStatic = Label(view, "SelectedStatic", "Static camera selected").gameObject;
            osv.SelectedFollow = Label(view, "SelectedFollow", "Follow camera selected").gameObject;
            // The fixed-camera box uses the name fixedCam because static is a C# keyword.
            var (fixedCam, follow) = CheckBoxPair(view, "CheckBoxStatic", global::CheckBox.BoxType.CAMERA_STATIC, "CheckBoxFollow", global::CheckBox.BoxType.CAMERA_FOLLOW);
            Button(view, "ButtonStatic", osv, "SetStatic").Also(fixedCam, "Toggle");
            Button(view, "ButtonFollow", osv, "SetFollow").Also(follow, "Toggle");
            fixedCam.GetComponent<Button>().Also(osv, "SetStatic");
            follow.GetComponent<Button>().Also(osv, "SetFollow");
            Back(view, mmc, "ChangeToOptions", BackKeyMenu.MENU_BACK_TYPE.ChangeToOptions);

            // Multiplayer returns its top panel, created inactive, so the main controller can
            // switch to it like the other screens.
            mmc.MultiplayerMain = Multiplayer(canvas, mmc);

            GameObject trackController = Node(menu, "TrackController");
            // The track controller hangs under the menu root rather than the canvas.
            trackController.AddComponent<MenuTrackController>();

            // level loader, network controller, event system: roots kept across level loads
            GameObject loader = Root("LevelLoader", "Keep");
            LevelLoadController llc = loader.AddComponent<LevelLoadController>();
            loader.AddComponent<AudioListener>();
            // The loading screen is nested in its own Canvas panel under the loader and starts
            // hidden.
            GameObject loadingScreen = llc.LoadingScreen = Panel(Panel(loader, "Canvas"), "LoadingScreen", false);
            llc.LoadingSlider = Graphic<Slider>(loadingScreen, "Slider");
            llc.LevelInfoText = Label(loadingScreen, "TextInfo");
            llc.MainMenu = menu;
            // The loader holds both the menu root and the menu canvas.
            llc.MainMenuCanvas = canvas;

            GameObject net = Root("NetworkController", "Keep");
            net.AddComponent<NetworkController>().player_list = new string[0];   // a serialized array is never null
            net.AddComponent<NetworkView>();

            GameObject events = Root("EventSystem", "Keep");
            events.AddComponent<EventSystem>();
            // The event system is handed to the loader through this field.
            llc.EventSystemObject = events;
        }

        static void Back(GameObject panel, MainMenuController mmc, string method, BackKeyMenu.MENU_BACK_TYPE type)
        {
            // Every panel built through Back gets a child named ButtonBack; callers keep the
            // method and the back type in agreement, for example ChangeToOptions for the three
            // options sub-screens.
            Button(panel, "ButtonBack", mmc, method);
            panel.AddComponent<BackKeyMenu>().type = type;
        }

        static CheckBox CheckBox(GameObject parent, string name, CheckBox.BoxType type)
        {
            // The button starts with no listener, because the Toggle listener can only be added
            // once the CheckBox component exists.
            Button b = Button(parent, name);
            // The tick label is the first child created under the button, so it is child 0, which
            // CheckBoxPair relies on.
            Label(b.gameObject, "Tick", "[x]");
            CheckBox box = b.gameObject.AddComponent<CheckBox>();
            box.type = type;
            b.onClick.AddPersistentListener(box, "Toggle");
            return box;
        }

        static (CheckBox, CheckBox) CheckBoxPair(GameObject parent, string name1, CheckBox.BoxType type1, string name2, CheckBox.BoxType type2)
        {
            // Both boxes are built before they are linked, because each needs the other's tick
            // object.
            CheckBox a = CheckBox(parent, name1, type1), b = CheckBox(parent, name2, type2);
            // Cross-linking means each box's alternative image is the tick of its partner.
            a.alternativeImage = b.transform.GetChild(0).gameObject;
            b.alternativeImage = a.transform.GetChild(0).gameObject;
            return (a, b);
        }

        static GameObject LevelEntryPrefab()
        {
            // The panel is made with no parent and passed through Host.Prefab; the component and
            // children that follow are added to whatever Host.Prefab returns.
            GameObject entry = Host.Prefab(Panel(null, "LevelEntry"));
            MenuLevelEntry e = entry.AddComponent<MenuLevelEntry>();
            e.TextLevel = Label(entry, "TextLevel");
            e.TextTracks = Label(entry, "TextTracks");
            e.TextBestPrice = Label(entry, "TextBestPrice");
            e.TextBestTime = Label(entry, "TextBestTime");
            e.LockedImage = Graphic<Image>(entry, "ImageLocked");
            // The "locked" text is a child of the lock image, so it shows and hides with that
            // image.
            Label(e.LockedImage.gameObject, "Text", "locked");
            e.LevelImage = Graphic<RawImage>(entry, "LevelImage");
            return entry;
        }

        static GameObject TrackEntryPrefab(bool deletable)
        {
            GameObject entry = Host.Prefab(Panel(null, "TrackEntry"));
            MenuTrackEntry e = entry.AddComponent<MenuTrackEntry>();
            e.TrackImage = Graphic<RawImage>(entry, "TrackImage");
            e.Costs = Label(entry, "TextCosts");
            e.RacingTime = Label(entry, "TextTime");
            // The favourite button is wired to the entry's own FavoritTrack, while the favourite
            // marker is a separate label object.
            e.SetFavorit = Button(entry, "ButtonFavorit", e, "FavoritTrack");
            e.FavoritImage = Label(entry, "ImageFavorit", "favourite").gameObject;
            // The delete button, and its listener calling the entry's DeleteTrack, exists only
            // when deletable is true.
            if (deletable) Button(entry, "ButtonDelete", e, "DeleteTrack");
            return entry;
        }

        static GameObject Multiplayer(GameObject canvas, MainMenuController mmc)
        {
            // The whole multiplayer tree hangs under this panel, which starts inactive, so
            // everything inside stays hidden until it is shown.
            GameObject multi = Panel(canvas, "MultiplayerMain", false);
            MenuMultiplayer.MainMenu mm = multi.AddComponent<MenuMultiplayer.MainMenu>();
            mm.BaseMainMenu = mmc;
            mm.PlayerName = Graphic<InputField>(multi, "InputPlayerName");
            mm.NameError = Label(multi, "TextNameError", "Please enter your name.").gameObject;
            Button(multi, "ButtonServer", mm, "StartServerMenu");
            Button(multi, "ButtonJoin", mm, "StartJoinMenu");
            Button(multi, "ButtonBack", mm, "Back");
            // Back is not used here because this back button calls mm.Back rather than a method on
            // the main controller; the back-key type is still set by hand.
            multi.AddComponent<BackKeyMenu>().type = BackKeyMenu.MENU_BACK_TYPE.ChangeToMainMenu;

            // host a game
            GameObject server = mm.Server = Panel(multi, "Server");
            // The host panel is created active, so it shows whenever MultiplayerMain does.
            SelectServerGameMode sgm = server.AddComponent<SelectServerGameMode>();
            sgm.ServerStatus = Label(server, "TextStatus");
            sgm.IPAddress = Label(server, "TextIPAddress");
            Button(server, "ButtonClose", sgm, "CloseServer");

            GameObject lobby = Panel(multi, "LobbyServer");
            // Lobby adds the shared labels, an empty HideObjects array and a back button; the host
            // lobby then adds its own buttons below.
            LobbyController lc = Lobby(lobby);
            Button(lobby, "ButtonStartGame", lc, "StartGame");
            // The reset button is created without a listener; the next lines add one that opens
            // the confirm window, whose Yes calls ResetPoints and whose No hides it again.
            lc.AskResetPointsButton = Button(lobby, "ButtonResetPoints");
            GameObject askReset = lc.AskResetPoints = Panel(lobby, "AskResetPoints", false);
            lc.AskResetPointsButton.Also(askReset, "SetActive", true);
            Label(askReset, "Text", "Reset all points?");
            Button(askReset, "ButtonYes", lc, "ResetPoints");
            Button(askReset, "ButtonNo", askReset, "SetActive", false);

            GameObject bnd = Panel(server, "BuildNDriveMenu", false);
            // The build-and-drive and race-only sub-menus both use NewGameOrPlayPrevious, told
            // apart by the raceOnly flag and the label each gets.
            NewGameOrPlayPrevious bndPrev = bnd.AddComponent<NewGameOrPlayPrevious>();
            bndPrev.Lobby = lc;
            bndPrev.LevelNumber = Label(bnd, "TextLevel");
            GameObject levelList = Panel(server, "LevelList", false);
            LevelList list = levelList.AddComponent<LevelList>();
            list.Lobby = lc;
            list.EntryPrefab = MultiplayerLevelEntryPrefab();
            // Two chained listeners: hide this sub-menu, then show the level list.
            Button(bnd, "ButtonNewGame", bnd, "SetActive", false).Also(levelList, "SetActive", true);
            bndPrev.PlayAgainButton = Button(bnd, "ButtonPlayPrevious", bndPrev, "PlayAgain");

            GameObject race = Panel(server, "RaceOnlyMenu", false);
            NewGameOrPlayPrevious racePrev = race.AddComponent<NewGameOrPlayPrevious>();
            racePrev.raceOnly = true;
            racePrev.Lobby = lc;
            racePrev.LevelNumber = Label(race, "TextTracks");
            GameObject select = Panel(server, "RaceSelectTracks", false);
            ServerRaceSelectTracks srst = select.AddComponent<ServerRaceSelectTracks>();
            srst.Lobby = lc;
            srst.ListFavorites = List(select, "ListFavorites");
            srst.ListSelected = List(select, "ListSelected");
            srst.SelectedTracks = Label(select, "TextSelectedTracks");
            srst.EntryPrefabAdd = ServerTrackEntryPrefab("TrackEntryAdd", true);
            srst.EntryPrefabSelected = ServerTrackEntryPrefab("TrackEntrySelected", false);
            srst.LobbyButton = Button(select, "ButtonLobby", srst, "GoToLobby");
            // Starting a new race hides the race sub-menu and calls Enable(true) on the track
            // selector; the selector's panel itself was created inactive.
            Button(race, "ButtonNewGame", race, "SetActive", false).Also(srst, "Enable", true);
            racePrev.PlayAgainButton = Button(race, "ButtonPlayPrevious", racePrev, "PlayAgain");

            // Also returns the button, so sgm.BuildNDrive receives the button that both calls
            // SelectBuildNDrive and shows the build-and-drive menu.
            sgm.BuildNDrive = Button(server, "ButtonBuildNDrive", sgm, "SelectBuildNDrive").Also(bnd, "SetActive", true);
            sgm.RaceOnly = Button(server, "ButtonRaceOnly", race, "SetActive", true);
            // This line reads sgm.BuildNDrive, so it must run after the assignment two lines up;
            // clicking Race Only shows the race menu and hides both mode buttons.
            sgm.RaceOnly.Also(sgm.RaceOnly.gameObject, "SetActive", false).Also(sgm.BuildNDrive.gameObject, "SetActive", false);
            // This replaces the empty array set in Lobby, so only the host lobby has these four
            // sub-panels to hide, while the client lobby keeps an empty array.
            lc.HideObjects = new[] { bnd, levelList, race, select };

            // join a game
            GameObject join = mm.Join = Panel(multi, "Join", false);
            // The join panel starts hidden and holds the connect form.
            ConnectToServer cts = join.AddComponent<ConnectToServer>();
            cts.ServerIPInput = Graphic<InputField>(join, "InputServerIP");
            cts.ConnectStatus = Label(join, "TextStatus");
            cts.ConnectButton = Button(join, "ButtonConnect", cts, "ConnectServer").gameObject;
            // Disconnect gets false from this button and true from the back button below.
            cts.DisconnectButton = Button(join, "ButtonDisconnect", cts, "Disconnect", false).gameObject;
            Button(join, "ButtonBack", cts, "Disconnect", true);
            GameObject clientLobby = Panel(multi, "LobbyClient");
            LobbyController clc = Lobby(clientLobby);
            clc.JoinGame = cts;
            // The two objects reference each other: the client lobby's controller gets the
            // ConnectToServer component, and that component gets the lobby's GameObject.
            cts.Lobby = clientLobby;
            return multi;
        }

        static LobbyController Lobby(GameObject lobby)
        {
            LobbyController lc = lobby.AddComponent<LobbyController>();
            lc.PlayerList = Label(lobby, "TextPlayerList");
            lc.PlayerPoints = Label(lobby, "TextPlayerPoints");
            lc.Waiting = Label(lobby, "TextWaiting");
            lc.GameMode = Label(lobby, "TextGameMode");
            // An empty array keeps the field non-null for the client lobby, which never overrides
            // it.
            lc.HideObjects = new GameObject[0];
            Button(lobby, "ButtonBack", lc, "Back");
            return lc;
        }

        static GameObject MultiplayerLevelEntryPrefab()
        {
            GameObject entry = Host.Prefab(Panel(null, "LevelEntry"));
            // This entry has only the level label, lock image and picture; there are no track,
            // price or time labels as in the menu's level entry.
            LevelEntry e = entry.AddComponent<LevelEntry>();
            e.TextLevel = Label(entry, "TextLevel");
            e.LockedImage = Graphic<Image>(entry, "ImageLocked");
            Label(e.LockedImage.gameObject, "Text", "locked");
            e.LevelImage = Graphic<RawImage>(entry, "LevelImage");
            return entry;
        }

        static GameObject ServerTrackEntryPrefab(string name, bool add)
        {
            GameObject entry = Host.Prefab(Panel(null, name));
            ServerTrackEntry e = entry.AddComponent<ServerTrackEntry>();
            e.TrackImage = Graphic<RawImage>(entry, "TrackImage");
            e.Track = Label(entry, "TextTrack");
            // Only the "add" variant gets a button, and it has no listener; the selected-track
            // variant leaves AddButton unset.
            if (add) e.AddButton = Button(entry, "ButtonAdd");
            return entry;
        }

        /// <summary>Every level in plain numbers (a piece is 10 units): start at the origin, a static
        /// street behind it, the finish three straights ahead, a bonus field on the way, an invalid
        /// place where a first curve leads, a bridge (NEWPOSITION) where a curve the other way leads,
        /// a death zone behind and a rock beside the road.</summary>
        static void Level()
        {
            // The level root is left "Untagged", unlike the menu's roots.
            GameObject level = Root("Level");
            Node(level, "Start");
            LevelController lc = Node(level, "LevelController").AddComponent<LevelController>();
            lc.priceExcelent = 5000;
            lc.priceGood = 7000;
            lc.bonusPoints = 100;
            lc.carHealthPoints = 500;
            // An empty array gives the controller nothing to enable at start while keeping the
            // field non-null.
            lc.EnableOnStart = new GameObject[0];

            GameObject shot = Node(level, "ScreenshotCameraTrack", 0, 60, 15);
            // A 90-degree pitch turns the camera's forward axis straight down; at (0, 60, 15) it
            // sits above the midpoint between the start at z 0 and the finish at z 30.
            shot.transform.eulerAngles = new Vector3(90, 0, 0);
            shot.AddComponent<Camera>();
            shot.AddComponent<TakeScreenshot>();

            GameObject street = Model(level, "StaticStreet", 0, 0, -10);
            street.AddComponent<RegisterStaticStreet>().setOldPosition = true;
            // The street sits one piece behind the start at z -10, so this child at local z +10 is
            // at world (0, 0, 0), the start.
            Node(street, "NewStreetPosition", 0, 0, 10);

            // The finish sits at z 30, three 10-unit pieces ahead, with an 8 x 2 x 8 trigger box
            // that fits inside one piece.
            GameObject finish = Box(Node(level, "Finish", 0, 0, 30), 8, 2, 8, true);
            finish.AddComponent<Action>().type = Action.Type.ZIEL;
            NotifyFinish notify = Node(finish, "Notify").AddComponent<NotifyFinish>();
            // The fireworks sit 5 units to either side and 3 up from the finish, that is at world
            // (-5, 3, 30) and (5, 3, 30).
            notify.position1 = Node(notify.gameObject, "Firework1", -5, 3, 0).transform;
            notify.position2 = Node(notify.gameObject, "Firework2", 5, 3, 0).transform;
            // Each Level call makes a new Firework prefab through Host.Prefab.
            notify.explosion = Prefab("Firework");
            lc.ArrowTarget1 = finish.transform;

            // The bonus field is one piece ahead of the start at z 10, between the start and the
            // finish.
            GameObject bonus = Box(Model(level, "BonusField", 0, 0, 10), 8, 2, 8, true);
            bonus.tag = "BonusField";
            BonusfieldController bf = bonus.AddComponent<BonusfieldController>();
            bf.carTrigger = true;
            bf.BonusText = Node(bonus, "BonusText").AddComponent<TextMesh>();

            // The invalid quad is one piece to the right of the start at x 10.
            GameObject invalid = Box(Node(level, "InvalidQuad", 10, 0, 0), 8, 2, 8, true);
            invalid.tag = "InvalidQuad";
            lc.InvalidQuadCollision = new[] { invalid };

            GameObject bridge = Box(Node(level, "Bridge", -10, 0, 0), 8, 2, 8, true);
            Action jump = bridge.AddComponent<Action>();
            jump.type = Action.Type.NEWPOSITION;
            // These markers are children of the level root rather than the bridge, so their
            // coordinates are world positions: (-10, 0, 10) and (-10, 0, 20).
            jump.oldPosition = Node(level, "BridgeStart", -10, 0, 10).transform;
            jump.newPosition = Node(level, "BridgeEnd", -10, 0, 20).transform;
            jump.newTarget = finish.transform;

            // The die zone at z -30 lies 20 units behind the static street, with a box larger than
            // the others (10 x 4 x 6).
            Box(Node(level, "DieZone", 0, 0, -30), 10, 4, 6, true).tag = "Die";
            // The rock is the only level object here with a solid, non-trigger box; it sits at
            // (12, 0, 20), to the right of the road.
            GameObject rock = Box(Model(level, "Rock", 12, 0, 20), 4, 2, 4, false);
            rock.tag = "Explode";
            rock.AddComponent<ExplodeObject>().power = 0.3f;

            GameObject control = Node(level, "GameControl");
            GameObject canvas = Panel(control, "Canvas");

            GameObject cam = Node(control, "Main Camera", 0, 35, -15);
            cam.transform.eulerAngles = new Vector3(59.4f, 5.8f, 0);
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<AudioListener>();
            cam.AddComponent<CameraController>();
            // The camera object carries five control scripts; build, drive, score, pause and
            // status are kept in locals because later HUD wiring refers to them.
            ControlBuild build = cam.AddComponent<ControlBuild>();
            ControlDrive drive = cam.AddComponent<ControlDrive>();
            Score score = cam.AddComponent<Score>();
            PauseController pause = cam.AddComponent<PauseController>();
            NetworkGameStatus status = cam.AddComponent<NetworkGameStatus>();
            GameObject arrow = Node(cam, "Arrow");
            Model(arrow, "ArrowModel");
            arrow.AddComponent<ArrowController>();

            // The quad-info model sits at the GameControl origin with the same 8 x 2 x 8 trigger
            // size as one road piece.
            GameObject quad = Box(Model(control, "QuadInfo"), 8, 2, 8, true);
            QuadInfo qi = quad.AddComponent<QuadInfo>();
            qi.InfoGreen = Node(quad, "InfoGreen");
            qi.InfoRed = Node(quad, "InfoRed");

            GameObject car = Node(control, "Car");
            car.AddComponent<Rigidbody>();
            car.AddComponent<CarController>();
            car.AddComponent<CarAudio>();
            CarSelector selector = car.AddComponent<CarSelector>();
            selector.Cars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Each of the three car variants is a node holding its own model child and three
                // separately named materials.
                selector.Cars[i] = Node(car, "Car" + (i + 1));
                CarSetMaterial material = selector.Cars[i].AddComponent<CarSetMaterial>();
                material.model = Model(selector.Cars[i], "Model").transform;
                material.MaterialNormal = new Material(Shader.Find("Mobile/Diffuse")) { name = "normal" };
                material.MaterialBreak = new Material(Shader.Find("Mobile/Diffuse")) { name = "break" };
                material.MaterialDestroyed = new Material(Shader.Find("Mobile/Diffuse")) { name = "destroyed" };
            }
            // The body is a solid 2 x 1 x 4 box carrying the PlayerZiel tag.
            Box(Node(car, "Body"), 2, 1, 4, false).tag = "PlayerZiel";
            foreach (string hub in new[] { "WheelHubRearLeft", "WheelHubRearRight", "WheelHubFrontLeft", "WheelHubFrontRight" })
                Node(car, hub).AddComponent<WheelCollider>();
            CarControl carControl = car.AddComponent<CarControl>();
            // The car control is linked to the ControlDrive component on the main camera.
            carControl.control = drive;
            carControl.Wheels = Node(car, "Wheels");
            carControl.Smoke1 = Node(car, "Smoke");
            carControl.DamageSmokes = new GameObject[5];
            // The five smokes start inactive, spaced along x at i - 2, that is -2, -1, 0, 1 and 2,
            // all 1 unit up.
            for (int i = 0; i < 5; i++) carControl.DamageSmokes[i] = Node(car, "DamageSmoke" + (i + 1), i - 2, 1, 0, false);
            carControl.explosionPrefab = Prefab("Explosion").transform;
            carControl.CarExplodePrefab = Prefab("CarExplosion").transform;
            // This label sits on the HUD canvas rather than under the car, and starts active.
            carControl.WaitingForRespawn = Label(canvas, "TextWaitingForRespawn", "Waiting for respawn...").gameObject;
            GameObject target = Node(car, "CameraTarget");
            target.AddComponent<CarCameraTargetController>().car = carControl;
            // One target object serves both the camera-target controller and the drive's static
            // camera.
            drive.TargetStaticCamera = target.transform;

            CarControllerControl controller = Node(control, "Controller").AddComponent<CarControllerControl>();
            // Each stick layout is a separate prefab holding a TouchController and two TouchStick
            // children.
            controller.SingleStick = StickPrefab("SingleStick");
            controller.DualStick = StickPrefab("DualStick");

            // build HUD
            GameObject hud = build.hud = Panel(canvas, "Build");
            // The price label is not stored in any field of the build script.
            Label(hud, "TextPrice");
            GameObject images = Panel(hud, "ControlImages");
            build.UIgerade = Graphic<Image>(images, "ImageStraight").gameObject;
            build.UIkurve = Graphic<Image>(images, "ImageCurve").gameObject;
            // Each building action is a button wired to a method on the build component that sits
            // on the camera.
            Button(hud, "ButtonStraight", build, "SetStreetGerade");
            Button(hud, "ButtonCurve", build, "SetStreetKurve");
            Button(hud, "ButtonTurnLeft", build, "TurnLeft");
            Button(hud, "ButtonTurnRight", build, "TurnRight");
            Button(hud, "ButtonRemove", build, "RemoveLastStreet");
            build.RoateTheRoad = Label(canvas, "TextRotateTheRoad", "Rotate the road!");
            build.streetGerade = Prefab("StreetStraight");
            build.streetKurve = Prefab("StreetCurve");
            build.StreetRemovePrefab = Prefab("StreetRemove");
            build.StreetInvalidPrefab = Prefab("StreetInvalid");
            build.WrongStreetGeradePrefab = Prefab("WrongStreetStraight");
            build.WrongStreetKurvePrefab = Prefab("WrongStreetCurve");
            // The "Ready to save" label gets a FadeInOnActive component.
            Label(canvas, "TextReadyToSave", "Ready to save").gameObject.AddComponent<FadeInOnActive>();

            // drive HUD
            GameObject driveHud = drive.hud = Panel(canvas, "Drive");
            driveHud.AddComponent<Countdown>();
            Label(driveHud, "TextTime");
            GameObject countdown = Panel(driveHud, "Countdown");
            // Each entry gets an image panel with a text child; the order here is Go, 1, 2, 3.
            foreach (string image in new[] { "ImageGo", "Image1", "Image2", "Image3" })
            {
                GameObject shown = Panel(countdown, image);
                shown.AddComponent<Image>();
                // Substring(5) drops the "Image" prefix, so "Image3" shows "3", while "ImageGo" is
                // handled first and shows "GO!".
                Label(shown, "Text", image == "ImageGo" ? "GO!" : image.Substring(5));
            }

            // score pages
            GameObject scorePanel = Panel(canvas, "Score");
            // The page controller gets both page transforms.
            UIPageController pages = scorePanel.AddComponent<UIPageController>();
            GameObject page1 = Panel(scorePanel, "ScorePage1");
            pages.page1 = page1.transform;
            ScorePage1Controller p1 = page1.AddComponent<ScorePage1Controller>();
            GameObject bg1 = Panel(page1, "ImageBuildResultBG");
            p1.slider = Graphic<Slider>(bg1, "Slider");
            p1.textInfoSuccess = Label(bg1, "TextInfoSuccess");
            p1.textPrice = Label(bg1, "TextPrice");
            // The pulse effect sits on the price label's own object, and that component is what
            // BuildCosts holds.
            p1.BuildCosts = p1.textPrice.gameObject.AddComponent<Pulse>();
            p1.BuildScore = Label(bg1, "TextBuildScore");
            p1.BonusScore = Label(bg1, "TextBonusScore");
            p1.borderBase = Panel(bg1, "BorderBase").transform;
            p1.borderMax = Panel(bg1, "BorderMax").transform;
            p1.borderGood = Panel(bg1, "BorderGood").transform;
            p1.borderPerfect = Panel(bg1, "BorderPerfect").transform;
            p1.borderExcellent = Panel(bg1, "BorderExcellent").transform;
            // Only three borders get explicit heights: max at 300, good at 200 and perfect at 170;
            // base and excellent stay at their panel origin.
            p1.borderMax.localPosition = new Vector3(0, 300, 0);
            p1.borderGood.localPosition = new Vector3(0, 200, 0);
            p1.borderPerfect.localPosition = new Vector3(0, 170, 0);
            // This button, and the four result buttons below, are created without listeners.
            Button(bg1, "ImageNextPage");
            GameObject page2 = Panel(scorePanel, "ScorePage2");
            pages.page2 = page2.transform;
            ScorePage2Controller p2 = page2.AddComponent<ScorePage2Controller>();
            GameObject bg2 = Panel(page2, "ImageRaceResultBG");
            p2.RoadBuildingPoints = Label(bg2, "TextRoadBuildingPoints");
            p2.BonusPoints = Label(bg2, "TextBonusPoints");
            p2.RaceResult = Label(bg2, "TextRaceResult");
            p2.CarDamage = Label(bg2, "TextCarDamage");
            p2.Score = Label(bg2, "TextScore");
            p2.bestTime = Label(bg2, "TextBestTime", "New best time!").gameObject;
            GameObject buttons = Panel(bg2, "Buttons");
            foreach (string name in new[] { "ButtonRestartLevel", "ButtonDriveAgain", "ImageNextLevel", "ButtonExit" }) Button(buttons, name);

            // pause
            Button(canvas, "ImagePause");
            // The pause screen is a background panel inside a Pause panel, and the pause button
            // above it has no listener; only Resume is wired, to DisablePause.
            GameObject pauseBg = Panel(Panel(canvas, "Pause"), "ImagePauseBG");
            Label(pauseBg, "Text", "Pause");
            Button(pauseBg, "ButtonResume", pause, "DisablePause");
            GameObject pauseButtons = Panel(pauseBg, "Buttons");
            Button(pauseButtons, "ButtonRestartLevel");
            GameObject move = Panel(pauseButtons, "ButtonsMove");
            Button(move, "ButtonRestartRace");
            Button(move, "ButtonExit");

            // exit questions
            GameObject askExit = score.AskExitWindow = Panel(canvas, "AskExit", false);
            // Both exit questions start hidden and are opened through fields on the score
            // component; each has its own GameAskExit pointing back at that score.
            GameAskExit exit = askExit.AddComponent<GameAskExit>();
            exit.ScoreController = score;
            Label(askExit, "Text", "Exit to the main menu?");
            Button(askExit, "ButtonYes", exit, "ExitGame");
            Button(askExit, "ButtonNo", askExit, "SetActive", false);
            GameObject askSave = score.AskExitSaveTrackWindow = Panel(canvas, "AskExitSaveTrack", false);
            GameAskExit exitSave = askSave.AddComponent<GameAskExit>();
            exitSave.ScoreController = score;
            Label(askSave, "Text", "Save the new track?");
            // Save leads to ExitGame and Don't save to LoadMainMenu, while Cancel hides the window
            // through its own SetActive(false).
            Button(askSave, "ButtonSave", exitSave, "ExitGame");
            Button(askSave, "ButtonDontSave", exitSave, "LoadMainMenu");
            Button(askSave, "ButtonCancel", askSave, "SetActive", false);

            // multiplayer windows
            GameObject mpWindow = status.MultiplayerWindow = Panel(canvas, "MultiplayerWindow", false);
            // The waiting window starts hidden, but the race-result window below is created
            // active.
            status.Status = Label(mpWindow, "TextStatus", "Waiting for other players...");
            status.GameStartInfo = Label(mpWindow, "TextGameStartInfo");
            status.NetworkMessages = Label(canvas, "TextNetworkMessages");
            GameObject result = status.RaceResultWindow = Panel(canvas, "RaceResultWindow");
            status.PlayerRank = Label(result, "TextRank");
            status.PlayerNames = Label(result, "TextNames");
            status.PlayerPoints = Label(result, "TextPoints");
            status.GameInfo = Label(result, "TextGameInfo");
            // Four button groups are stored separately so each can be shown on its own: host after
            // build-and-drive, host during a race, host at race end, and client.
            status.ButtonsServerBND = Panel(result, "ButtonsServerBND");
            Button(status.ButtonsServerBND, "ButtonPlayAgain", status, "PlayAgain");
            Button(status.ButtonsServerBND, "ButtonLobby", status, "ChangeToLobby");
            status.ButtonsServerRace = Panel(result, "ButtonsServerRace");
            Button(status.ButtonsServerRace, "ButtonNextTrack", status, "NextTrack");
            Button(status.ButtonsServerRace, "ButtonLobby", status, "ChangeToLobby");
            status.ButtonsServerRaceEnd = Panel(result, "ButtonsServerRaceEnd");
            Button(status.ButtonsServerRaceEnd, "ButtonLobby", status, "ChangeToLobby");
            status.ButtonsClient = Panel(result, "ButtonsClient");
            Button(status.ButtonsClient, "ButtonDisconnect", status, "Disconnect");
            status.ServerEndGameButton = Button(canvas, "ButtonEndGame", status, "ChangeToLobby").gameObject;
            // The end-game button is created active and hidden at once, so it starts hidden even
            // though Button made it visible.
            status.ServerEndGameButton.SetActive(false);
        }

        static Transform StickPrefab(string name)
        {
            // The stick root goes through Host.Prefab before its TouchController and its Walk and
            // Fire children are added to the returned object.
            GameObject stick = Host.Prefab(Panel(null, name));
            stick.AddComponent<TouchController>();
            Panel(stick, "Walk").AddComponent<TouchStick>();
            Panel(stick, "Fire").AddComponent<TouchStick>();
            return stick.transform;
        }
    }
}

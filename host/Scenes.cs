// The scene builders: the root objects of each scene, with the components that the game's code finds
// there (statics set in Awake, FindObjectOfType, Camera.main, the canvases) and that nothing else makes.
// The game's own types are added by name, so a scene holds those that are in the build;
// a type that is not in the build is said once a scene load.
using System;
using System.Collections.Generic;
using System.Reflection;
using EngineHost;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    internal static partial class SceneSetup
    {
        static partial void Register()
        {
            Scenes.Register("LauncherScene", BuildLauncherScene);
            Scenes.Register("LoadingScene", BuildLoadingScene);
            Scenes.Register("MapScene", BuildMapScene);
            Scenes.Register("LevelScene", BuildLevelScene);
            Scenes.Register("LevelEditorScene", BuildLevelEditorScene);
        }

        // The launcher's camera (GameManager.GotoMapScene turns Camera.main off when it leaves), the launch
        // screen (Launcher with its progress bar and tips), the popups' manager, the loading screen and
        // the services that live for the whole run (they keep themselves with DontDestroyOnLoad).
        private static void BuildLauncherScene()
        {
            MainCamera("Main Camera");
            EventSystemObject();
            GameObject ui = UICanvas("UI");
            Child(ui, "Launcher", "Launcher");
            Child(ui, "PopupPanelManager", "PopupPanelManager");
            Child(ui, "ConnectingServerCanvas", typeof(CanvasGroup).FullName, "CanvasGroupFade", "ConnectingServerCanvas");
            // the toast (PromptInfo.Current, e.g. the visit panel's "friend request sent"), made once here and kept for the
            // whole run as the UIManager's global cache; no other scene makes one
            Child(ui, "PromptInfo", "PromptInfo");
            Child(ui, "TutorialManager", "TutorialManager");
            Root("LoadingTips", typeof(Canvas).FullName, "LoadingTips");
            // HopVideoAds and HopHelpshift keep their object for the whole run, and with it the pools,
            // which LoadingScene fills for each scene (not found there otherwise).
            ConsentObject(ui);
            GameObject global = Root("Global", "HopVideoAds", "HopHelpshift");
            GameObject pools = Child(global, "Pools");
            Add(pools, "HopPoolsManager");
        }

        // The consent screens (GDPRManager hides them as it wakes; the launch opens the consent panel while
        // consent applies and is not given): the consent panel with its agree, privacy and service buttons,
        // and the privacy and service panels, each a scrolled group of texts.
        private static void ConsentObject(GameObject ui)
        {
            GameObject gdpr = Child(ui, "GDPRManager", "GDPRManager");
            Component manager = Find(gdpr, "GDPRManager");
            GameObject consent = ConsentPanel(gdpr, "consentUI", "GDPRConsentUI", "GDPR.consent.title", "GDPR.consent.text");
            Component consentUI = Find(consent, "GDPRConsentUI");
            string[][] buttons = { new[] { "GDPR.agree", "OnButtonAgreeClcik" }, new[] { "GDPR.privacy", "OnButtonPrivacyClcik" }, new[] { "GDPR.service", "OnButtonServiceClick" } };
            foreach (string[] button in buttons)
            {
                GameObject go = Child(consent.transform.Find("mainContent").gameObject, button[0], typeof(Button).FullName);
                Label(go, button[0]);
                Wire(go.GetComponent<Button>(), "onClick", consentUI, button[1]);
            }
            Set(manager, "consentUI", consentUI);
            Set(manager, "privacyUI", Find(ConsentPanel(gdpr, "privacyUI", "GDPRPrivacyUI", "GDPR.privacy", "GDPR.privacy.text"), "GDPRPrivacyUI"));
            Set(manager, "serviceUI", Find(ConsentPanel(gdpr, "serviceUI", "GDPRServiceUI", "GDPR.service", "GDPR.service.text"), "GDPRServiceUI"));
        }

        private static GameObject ConsentPanel(GameObject gdpr, string name, string type, string titleKey, string textKey)
        {
            GameObject panel = Child(gdpr, name, type);
            Component ui = Find(panel, type);
            GameObject content = Child(panel, "mainContent");
            Set(ui, "mainContent", content.transform);
            Label(Child(content, "title"), titleKey);
            GameObject scroll = Child(content, "scrollRect", typeof(ScrollRect).FullName);
            GameObject group = Child(scroll, "gdprTextGroup", "GDPRLabelGroup");
            Label(Child(group, "text"), textKey);
            if (type != "GDPRConsentUI")
                Wire(Child(content, "closeButton", typeof(Button).FullName).GetComponent<Button>(), "onClick", ui, "CloseView");
            if (ui.GetType().GetField("scrollRect") != null)
            {
                Set(ui, "scrollRect", scroll.GetComponent<ScrollRect>());
                Set(ui, "gdprTextGroup", Find(group, "GDPRLabelGroup"));
            }
            return panel;
        }

        // A text of the language tables (UITextLanguage shows it as its object first starts).
        private static void Label(GameObject go, string key)
        {
            GameObject text = go.GetComponent<Button>() != null ? Child(go, "label") : go;
            text.AddComponent<Text>();
            Set(Add(text, "UITextLanguage"), "langKey", key);
        }

        // The script that loads the scene GameManager goes to behind the loading screen.
        private static void BuildLoadingScene()
        {
            MainCamera("Main Camera");
            Root("LoadingScene", "LoadingScene");
        }

        // HopEnvController with its map camera (the main camera of the map) and its two canvases; the
        // map UI under the UI canvas.
        private static void BuildMapScene()
        {
            // the rig (MapCamera) and its camera, the main camera, which pans and zooms in it
            GameObject rig = new GameObject("MapCamera");
            GameObject camera = MainCamera("Main Camera");
            camera.transform.SetParent(rig.transform, false);
            camera.GetComponent<Camera>().orthographic = true;
            Component mapCamera = Add(rig, "MapCamera");
            Set(mapCamera, "camera", camera.GetComponent<Camera>());
            EventSystemObject();
            GameObject ui = UICanvas("UI");
            GameObject overlay = UICanvas("UIOverlay");
            // the UI canvas's camera, by which the found ducks and their lives box place themselves on it
            ui.GetComponent<Canvas>().worldCamera = new GameObject("UICamera").AddComponent<Camera>();
            UserInfoObject(ui);
            Child(ui, "TutorialManager", "TutorialManager");
            SettingsBarObject(ui, false);
            Child(ui, "FullScreenMaskForCutscene", "FullScreenMaskForCutscene");
            Pin(Child(ui, "MapUIPlayBtn", "MapUIPlayBtn"), 0.5f, 0f, 0f, 110f);
            // MapUIInfo, the tabbed info panel (it turns itself off in the Normal status); the normal map
            // panel beside it, shown in the Normal status (MapUIBase.hopEnvStatus)
            // (its tabs and panels: data/Resources/Scenes/MapUIInfo.prefab)
            GameObject info = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/MapUIInfo"), ui.transform, false);
            info.name = "MapUIInfo";
            info.transform.Find("SkinCustomizePanel/_content").gameObject.SetActive(false);
            // the star bar's highlights of its bar and its gift (materials: blank art)
            Component gift = info.transform.Find("MapUITask/mapUIGift").GetComponent(TypeNamed("MapUIGift"));
            Set(gift, "highlightMat", Resources.Load<Material>("Materials/MapUIGiftHighlight"));
            Set(gift, "highlightMatGift", Resources.Load<Material>("Materials/MapUIGiftHighlightGift"));
            // its show lasts half a second: the gift is looked at when the bar has come in
            Component show = Find(info.transform.Find("MapUITask/mapUIGift/showAction").gameObject, "UIElementEffectCurveTemplateAction");
            object curveInfo = show.GetType().GetField("info").GetValue(show);
            curveInfo.GetType().GetField("duration").SetValue(curveInfo, 0.5f);
            // (over the whole canvas, its buttons along the bottom: the home and world map buttons at the left, play in
            // the middle with the level's number, the mail button and the editor at the right)
            GameObject normal = Fill(Child(ui, "MapUINormal", "MapUINormal"));
            Component normalComponent = Find(normal, "MapUINormal");
            if (normalComponent != null)
            {
                FieldInfo status = normalComponent.GetType().GetField("hopEnvStatus");
                status.SetValue(normalComponent, Enum.Parse(status.FieldType, "Normal"));
            }
            // The normal panel's level number, kept by a LevelPropertyView (the layout's only writer of it).
            GameObject levelNum = Pin(Child(normal, "levelNum", "Text", "LevelPropertyView"), 0.5f, 0f, 0f, 110f);
            Set(Find(levelNum, "LevelPropertyView"), "_propertyText", Find(levelNum, "Text"));
            Set(normalComponent, "levelNum", Find(levelNum, "Text"));
            // the play button, which UpdateView shows while no bonus level is on
            GameObject play = Pin(Child(normal, "ButtonPlay", typeof(Image).FullName, typeof(Button).FullName), 0.5f, 0f, 0f, 110f);
            Set(normalComponent, "ButtonPlay", play);
            Wire(play.GetComponent<Button>(), "onClick", normalComponent, "OnPlayClick");
            // the home button (the task list) and the decorating button (the edit mode)
            // (with its ButtonHome, whose caution mark shows while new tasks wait and whose click hides it and the notice)
            GameObject home = Pin(Child(normal, "ButtonHome", typeof(Image).FullName, typeof(Button).FullName, "ButtonHome"), 0f, 0f, 80f, 110f);
            Set(Find(home, "ButtonHome"), "caution", Find(Child(home, "caution", "SkeletonGraphic"), "SkeletonGraphic"));
            Wire(home.GetComponent<Button>(), "onClick", normalComponent, "OnHomeClick");
            Wire(home.GetComponent<Button>(), "onClick", Find(home, "ButtonHome"), "OnClick");
            // the notice of new tasks (TaskInfo.NewTaskEvent): its first item, copied up to maxCount, each with the task's
            // icon and its animator; a tap on one opens the task list
            Component newTask = Find(Child(ui, "NewTaskPopup", "NewTaskPopup"), "NewTaskPopup");
            GameObject newTaskItem = Child(newTask.gameObject, "item1", "NewTaskPopupItem", typeof(Animator).FullName, typeof(Image).FullName, typeof(Button).FullName);
            Component item = Find(newTaskItem, "NewTaskPopupItem");
            Set(item, "iconImage", Child(newTaskItem, "iconImage", typeof(Image).FullName).GetComponent<Image>());
            Set(item, "_animator", newTaskItem.GetComponent<Animator>());
            // its animator's states: waiting, sliding out and hidden at zero scale, slid in at full scale; it starts hidden
            newTaskItem.GetComponent<Animator>().runtimeAnimatorController = NewTaskItemStates();
            newTaskItem.transform.localScale = Vector3.zero;
            Wire(newTaskItem.GetComponent<Button>(), "onClick", item, "OnClick");
            Set(item, "container", newTask);
            Set(newTask, "_itemPrefab", item);
            Set(newTask, "maxCount", 3);
            Wire(Pin(Child(normal, "ButtonEditor", typeof(Image).FullName, typeof(Button).FullName), 1f, 0f, -80f, 110f).GetComponent<Button>(), "onClick", normalComponent, "OnEditorClick");
            // the top bar's settings button (UserInfo.settingButton, shown with the bar), which opens the settings box
            GameObject userInfo = ui.transform.Find("UserInfo").gameObject;
            GameObject setting = Pin(Child(userInfo, "settingButton", typeof(Image).FullName, typeof(Button).FullName), 1f, 1f, -60f, -60f);
            Set(Find(userInfo, "UserInfo"), "settingButton", setting);
            Wire(setting.GetComponent<Button>(), "onClick", normalComponent, "OnSettingClick");
            // the world map button (the house, the island, downtown)
            Wire(Pin(Child(normal, "ButtonWorldMap", typeof(Image).FullName, typeof(Button).FullName), 0f, 0f, 200f, 110f).GetComponent<Button>(), "onClick", normalComponent, "OnWorldMapClick");
            // The mail button (on the normal panel, which it hides when clicked): its Awake reads its content (first child) and the content's new-mail
            // marker (second child).
            GameObject mail = Pin(Child(normal, "MapUIMailButton"), 1f, 0f, -200f, 110f);
            GameObject mailContent = Child(mail, "Content", typeof(Image).FullName, typeof(Button).FullName);
            Child(mailContent, "Icon");
            Child(mailContent, "Tips");
            Wire(mailContent.GetComponent<Button>(), "onClick", Add(mail, "MapUIMailButton"), "OnMailClick");
            VisitPanelObject(ui);
            GameObject env = Root("HopEnvController", "HopEnvController");
            Component hop = Find(env, "HopEnvController");
            Set(hop, "mapCamera", mapCamera);
            Set(hop, "uiRoot", ui.GetComponent<Canvas>());
            Set(hop, "uiOverlayRoot", overlay.GetComponent<Canvas>());
            // the bar of the map's side buttons (activity entries); its containers read HopEnvController.Current
            // (each side's column from the top of the screen down, showing as many entries as the screen holds, 17)
            GameObject entries = Child(ui, "MapButtonEntryController", "MapButtonEntryController");
            foreach (string side in new[] { "_leftContainer", "_rightContainer" })
            {
                Component column = Find(Child(entries, side, "MapButtonEntryContainer"), "MapButtonEntryContainer");
                ((RectTransform)column.transform).anchoredPosition = new Vector2(0f, 700f);
                Set(column, "itemHeight", 90f);
                Set(column, "maxShowCount", 17);
                Set(Find(entries, "MapButtonEntryController"), side, column);
            }
            // the cutscenes' player (it sets the map camera's size) and the black bars of a blocking cutscene
            Set(Find(Root("CutsceneManager", "CutsceneManager"), "CutsceneManager"), "_camera", mapCamera);
            // (with the skip button that a popup over the cutscene turns off)
            Child(Child(ui, "BlackBar", "BlackBar"), "SkipButton", "SkipButton");
        }

        // The new-task notice item's animator controller: a clip a state, each scaling the item to its end pose.
        private static RuntimeAnimatorController NewTaskItemStates()
        {
            RuntimeAnimatorController states = new RuntimeAnimatorController { name = "NewTaskPopupItem" };
            foreach (string state in new[] { "Waiting", "SlideIn", "SlideOut", "Hided" })
            {
                AnimationClip clip = new AnimationClip { name = state };
                float shown = state == "SlideIn" ? 1f : 0f;
                foreach (string axis in new[] { "x", "y", "z" })
                    clip.SetCurve("", typeof(Transform), "localScale." + axis, AnimationCurve.Linear(0f, 1f - shown, 0.25f, shown));
                states.m_Clips.Add(clip);
            }
            return states;
        }

        // The panel of a visit to another user's map (shown in the Visit status): the user's name, the friend buttons and
        // the back button that ends the visit.
        private static void VisitPanelObject(GameObject ui)
        {
            GameObject visitObject = Child(ui, "MapUIVisit", "MapUIVisit");
            Component visit = Find(visitObject, "MapUIVisit");
            if (visit == null) return;
            FieldInfo status = visit.GetType().GetField("hopEnvStatus");
            status.SetValue(visit, Enum.Parse(status.FieldType, "Visit"));
            Set(visit, "userName", Child(visitObject, "userName", typeof(Text).FullName).GetComponent<Text>());
            foreach (string[] button in new[] { new[] { "backButton", "OnBackClick" }, new[] { "addFriendButton", "OnAddClick" },
                new[] { "becomeBestFriendButton", "OnBecomeBestFriendClick" }, new[] { "removeBestFriednButton", "OnRemoveBestFriendClick" } })
            {
                GameObject b = Child(visitObject, button[0], typeof(Image).FullName, typeof(Button).FullName);
                if (button[0] != "backButton") Set(visit, button[0], b);
                Wire(b.GetComponent<Button>(), "onClick", visit, button[1]);
            }
        }

        // The settings bar: its button opens the menu (the sound and music switches, in a level the quit button) over an
        // overlay whose touch closes it.
        private static Component SettingsBarObject(GameObject ui, bool withQuit)
        {
            // (over the whole canvas, its button at the top left under the lives)
            GameObject barObject = Fill(Child(ui, "SettingsBar", "SettingsBar"));
            Component bar = Find(barObject, "SettingsBar");
            Wire(Pin(Child(barObject, "settingsBarButton", typeof(Image).FullName, typeof(Button).FullName), 0f, 1f, 60f, -170f).GetComponent<Button>(), "onClick", bar, "OnSettingClick");
            GameObject overlay = Child(barObject, "_overlay", typeof(Image).FullName, typeof(Button).FullName);
            Set(bar, "_overlay", overlay);
            Wire(overlay.GetComponent<Button>(), "onClick", bar, "OnTouchOverlay");
            GameObject menu = Child(barObject, "_menu");
            Set(bar, "_menu", menu);
            foreach (string toggle in new[] { "_sound", "_music" })
            {
                Toggle t = Child(menu, toggle, typeof(Image).FullName, typeof(Toggle).FullName).GetComponent<Toggle>();
                Set(bar, toggle, t);
                Wire(t, "onValueChanged", bar, toggle == "_sound" ? "OnSound" : "OnMusic");
            }
            if (withQuit) Wire(Child(menu, "quitButton", typeof(Image).FullName, typeof(Button).FullName).GetComponent<Button>(), "onClick", bar, "OnQuitClick");
            return bar;
        }

        // LevelController (the board) with the level's camera (its CameraAdapter gives the design size) and UI.
        private static void BuildLevelScene()
        {
            GameObject camera = MainCamera("Main Camera");
            camera.GetComponent<Camera>().orthographic = true;
            Add(camera, "CameraAdapter");
            // the shake that the broom's blast starts (UseBroomCmd: CameraShake.Current)
            Add(camera, "CameraShake");
            EventSystemObject();
            GameObject ui = UICanvas("UI");
            UserInfoObject(ui);
            Child(ui, "TutorialManager", "TutorialManager");
            Component topBar = LevelTopBarObject(ui);
            Component bottomBar = LevelBottomBarObject(ui);
            // the bar of the level's end (jamming time) that a tap skips; the win's end reads it
            Child(ui, "LevelSkipBar", "LevelSkipBar");
            // the level's settings button, whose menu's quit hands the player's choice to the level (SettingsBar.OnQuitClick)
            Component settingsBar = SettingsBarObject(ui, true);
            Root("EffectController", "EffectController");
            GameObject levelObject = Root("LevelController", "LevelController");
            Component level = Find(levelObject, "LevelController");
            Set(level, "topBar", topBar);
            Set(level, "bottomBar", bottomBar);
            Set(level, "settingBar", settingsBar);
            // one board camera (the last GridCamera to wake is the current one), which the mask and
            // the border follow; they copy their materials when they wake
            Component gridCamera = Find(Child(levelObject, "gridCamera", "GridCamera"), "GridCamera");
            Set(level, "gridCamera", gridCamera);
            // the main camera rides on the board camera's holder, which GridCamera moves over the cells
            // (LevelUIAdapter.InitCameraPos nudges the camera within it and keeps its z)
            camera.transform.SetParent(gridCamera.transform.Find("cameraHolder"), false);
            camera.transform.localPosition = new Vector3(0f, 0f, -10f);
            Component gridMask = WithMaterials(Find(Child(levelObject, "gridMask", "GridMask"), "GridMask"));
            Set(level, "gridMask", gridMask);
            Set(gridMask, "gridCamera", gridCamera);
            Component gridBorder = WithMaterials(Find(Child(levelObject, "gridBorder", "GridBorder"), "GridBorder"));
            Set(level, "gridBorder", gridBorder);
            Set(gridBorder, "gridCamera", gridCamera);
            GameObject propMask = Child(levelObject, "gridMaskForUseProp", "GridMaskForUseProp");
            Set(level, "gridMaskForUseProp", WithMaterials(Find(propMask, "GridMaskForUseProp")));
            // the grey tile it copies over each cell
            Set(Find(propMask, "GridMaskForUseProp"), "_tileGameObj", Child(propMask, "_tileGameObj", "SpriteRenderer"));
        }

        // The level's bottom bar with the three props it shows (LevelBottomBar.Init), each a button wired to its
        // own OnCliked, with the collider that the bar turns off while another prop is armed; it wakes before
        // LevelController, which inits it.
        private static Component LevelBottomBarObject(GameObject ui)
        {
            GameObject bar = Child(ui, "LevelBottomBar", "LevelBottomBar");
            Type propsType = typeof(QuabeRex.EventManager).Assembly.GetType("PropsType");
            foreach (string prop in new[] { "Spoon", "Broom", "Glove" })
            {
                GameObject item = Child(bar, prop, "LevelBottomBarItem", typeof(Button).FullName);
                Child(item, "collider", typeof(BoxCollider2D).FullName);
                Set(Find(item, "LevelBottomBarItem"), "type", Enum.Parse(propsType, prop));
                Wire(item.GetComponent<Button>(), "onClick", Find(item, "LevelBottomBarItem"), "OnCliked");
                // its count, shown on its numText by the prop's count view
                GameObject numText = Child(item, "numText", typeof(Text).FullName);
                Set(Find(item, "LevelBottomBarItem"), "numText", numText.GetComponent<Text>());
                Component count = Add(numText, "PropPropertyView");
                Set(count, "_propertyText", numText.GetComponent<Text>());
                Set(count, "_selfPropType", Enum.Parse(propsType, prop));
                // the tip a tap on the locked item shows: the level that unlocks it; held hidden until then
                GameObject tips = Child(item, "_lockTips");
                Label(tips, "gameProp.lockTips");
                Set(Find(tips, "UITextLanguage"), "_arg", UnlockLevel(Enum.Parse(propsType, prop)).ToString());
                tips.SetActive(false);
                Set(Find(item, "LevelBottomBarItem"), "_lockTips", tips);
            }
            return Find(bar, "LevelBottomBar");
        }

        // The level that unlocks the prop (PropConfig.Current, the config loaded by then).
        private static int UnlockLevel(object prop)
        {
            Type config = GameType("PropConfig");
            object current = config.GetProperty("Current").GetValue(null, null);
            return (int)config.GetMethod("GetPropUnlockLevel").Invoke(current, new[] { prop });
        }

        // A blank material or texture in each serialized field of c that wants one (the art the scene file would give).
        private static Component WithMaterials(Component c)
        {
            if (c == null) return null;
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                {
                    if (f.FieldType == typeof(Material)) f.SetValue(c, new Material((Shader)null) { name = f.Name });
                    else if (f.FieldType == typeof(Texture2D)) f.SetValue(c, new Texture2D(4, 4) { name = f.Name });
                }
            return c;
        }

        // The level's top bar with its three target slots (LevelController shows one a target); each
        // slot's Require sits two levels under the targets' group (LevelTopBar.GetTargetObj). It wakes
        // before LevelController, whose Awake fills it.
        private static Component LevelTopBarObject(GameObject ui)
        {
            GameObject topBar = Child(ui, "LevelTopBar", "LevelTopBar");
            GameObject targets = Child(topBar, "targets");
            GameObject slots = Child(targets, "slots");
            GameObject[] requires = new GameObject[3];
            for (int i = 0; i < requires.Length; i++) requires[i] = Child(slots, "require" + i, "Require");
            Component bar = Find(topBar, "LevelTopBar");
            Set(bar, "requires", requires);
            // the moves left: the panel counts up on its Text, which is the bar's step label too
            GameObject moves = Child(topBar, "moves", "TopBarMovesPanel");
            Component movesText = Find(Child(moves, "movesText", "Text"), "Text");
            Set(Find(moves, "TopBarMovesPanel"), "_movesText", movesText);
            Set(bar, "movesPanel", Find(moves, "TopBarMovesPanel"));
            Set(bar, "stepLeftLabel", movesText);
            return bar;
        }

        // LevelEditorController with its camera, board background and grid; the editor's UI canvas with the
        // main UI, the operation bar and the panels; the cell prefab that holds one of each property.
        private static void BuildLevelEditorScene()
        {
            // the board's orthographic camera (CameraAdapter fits its size to the screen)
            GameObject camera = MainCamera("Main Camera");
            camera.GetComponent<Camera>().orthographic = true;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Component adapter = Add(camera, "CameraAdapter");
            EventSystemObject();
            GameObject ui = UICanvas("UI");
            // UserInfo, which every scene change resets as it leaves (GameManager.LoadLevelBefore)
            UserInfoObject(ui);
            Child(ui, "TutorialManager", "TutorialManager");
            foreach (string panel in new[] { "PropertyViewManager", "LECellViewManager", "LELevelSeedPanel",
                "LELevelListPanel", "LELevelSaveForPanel", "LECommonInputPanel", "LEWaitingPanel",
                "LETakePhotoForGrid", "LELoginAndVersionSelect" })
                Child(ui, panel, panel);
            // the config panel, laid out in its prefab
            GameObject configPanel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("LevelEditor/LELevelConfigPanel"), ui.transform, false);
            configPanel.name = "LELevelConfigPanel";
            // its lists to pick a target or an element weight from open on their buttons
            foreach (string view in new[] { "allTargetsView", "allElementWeightsView" }) configPanel.transform.Find(view).gameObject.SetActive(false);
            // the panels' buttons, each button<Name> to its OnButton<Name>Click (the config panel's come with its layout)
            PanelButtons(ui, "LELevelListPanel", "LevelGo", "LevelAll", "Close", "LevelNew", "PullAll", "PushAll", "Help", "Reset", "Push", "Edit", "SaveAs", "SaveFor");
            PanelButtons(ui, "LELevelSeedPanel", "OK");
            PanelButtons(ui, "LELevelSaveForPanel", "Refresh", "Close", "OK");
            PanelButtons(ui, "LECommonInputPanel", "Close", "OK");
            // the designer's login (its close leaves the editor) and the version choice, each a panel of its own
            GameObject login = ui.transform.Find("LELoginAndVersionSelect").gameObject;
            Component loginSelect = Find(login, "LELoginAndVersionSelect");
            GameObject loginPanel = Child(login, "loginPanel"), versionPanel = Child(login, "versionSelectPanel");
            Set(loginSelect, "loginPanel", loginPanel);
            Set(loginSelect, "versionSelectPanel", versionPanel);
            EditorButton(loginPanel, "buttonLogin", loginSelect, "OnButtonLoginClick");
            EditorButton(loginPanel, "buttonClose", loginSelect, "OnButtonCloseClick");
            EditorButton(versionPanel, "buttonRefresh", loginSelect, "OnButtonRefreshClick");
            EditorButton(versionPanel, "buttonSelect", loginSelect, "OnButtonSelectClick");
            // the alert: its coloured content panel, the message in a scroller, three buttons with their labels
            GameObject alert = Child(ui, "LEAlertPanel", "LEAlertPanel");
            Component alertPanel = Find(alert, "LEAlertPanel");
            GameObject alertContent = Child(alert, "contentPanel", typeof(Image).FullName);
            Set(alertPanel, "contentPanel", alertContent);
            GameObject scrollText = Child(alertContent, "scrollText", typeof(ScrollRect).FullName);
            Set(alertPanel, "scrollText", scrollText.GetComponent<ScrollRect>());
            Set(alertPanel, "messageText", Child(scrollText, "messageText", typeof(Text).FullName).GetComponent<Text>());
            foreach (string button in new[] { "button0", "button1", "button2" })
            {
                GameObject alertButton = Child(alertContent, button, typeof(Image).FullName, typeof(Button).FullName);
                Child(alertButton, "Text", typeof(Text).FullName);
                Set(alertPanel, button, alertButton);
                Wire(alertButton.GetComponent<Button>(), "onClick", alertPanel, "OnButtonClick", alertButton);
            }
            GameObject cellPrefab = Resources.Load<GameObject>("LevelEditor/FullPropertyCellView");
            if (cellPrefab != null) Set(Find(ui.transform.Find("LECellViewManager").gameObject, "LECellViewManager"), "fullPropertyCellViewPrefab", Find(cellPrefab, "LECellView"));
            // the level list scrolls its rows with an InfiniteScroll
            GameObject levelList = ui.transform.Find("LELevelListPanel").gameObject;
            GameObject levelScroller = Child(levelList, "levelScroller", typeof(ScrollRect).FullName, "InfiniteScroll");
            Set(Find(levelList, "LELevelListPanel"), "levelScroller", levelScroller.GetComponent<ScrollRect>());
            LevelListLayout(levelList, levelScroller);
            Component mainUI = LevelEditorMainUI(ui);
            LevelEditorOperations(ui, mainUI);

            GameObject editorObject = Root("LevelEditorController", "LevelEditorController");
            Component editor = Find(editorObject, "LevelEditorController");
            Set(editor, "cameraAdapter", adapter);
            Set(editor, "ui", ui);
            Set(editor, "mainUI", mainUI);
            // the board's background fills the camera's view (its sprite's size sets the scale)
            GameObject boardBg = Child(editorObject, "boardBg", typeof(SpriteRenderer).FullName);
            boardBg.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(1920, 1080) { name = "boardBg" }, new Rect(0, 0, 1920, 1080), new Vector2(0.5f, 0.5f), 100f);
            Set(editor, "boardBg", boardBg);
            // the grid, whose cells cut their checkered tiles from a 4x4 sheet of 104 px squares
            Component grid = Find(Child(editorObject, "grid", "LEGrid"), "LEGrid");
            Set(grid, "tilesTexture", new Texture2D(416, 416) { name = "tilesTexture" });
            Set(editor, "grid", grid);
            Set(Find(ui.transform.Find("LETakePhotoForGrid").gameObject, "LETakePhotoForGrid"), "grid", grid);
        }

        // LEMainUI: the bottom bar with its three tabs (each tab's label a Text under it), its two panels and
        // the common draw items (each a Button on a cell holding the properties it draws); the details panel.
        private static Component LevelEditorMainUI(GameObject ui)
        {
            GameObject main = Child(ui, "LEMainUI", "LEMainUI");
            Component mainUI = Find(main, "LEMainUI");
            GameObject bottom = Child(main, "panelBottom");
            Set(mainUI, "panelBottom", bottom.transform);
            foreach (string tab in new[] { "tabLevel", "tabConfig", "tabEditor" })
            {
                GameObject button = Child(bottom, tab, typeof(Image).FullName, typeof(Button).FullName);
                Child(button, "Text", typeof(Text).FullName).GetComponent<Text>().text = tab.Substring(3).ToUpperInvariant();
                Set(mainUI, tab, button.GetComponent<Button>());
                Wire(button.GetComponent<Button>(), "onClick", mainUI, "OnTabButtonClick", button.GetComponent<Button>());
            }
            GameObject panelLevel = Child(bottom, "panelLevel"), panelEditor = Child(bottom, "panelEditor");
            Set(mainUI, "panelLevel", panelLevel);
            Set(mainUI, "panelEditor", panelEditor);
            // the buttons of the level tab's panel and the editor tab's, each to its OnButton…Click; the bar's
            // close button and the editor's own
            foreach (string name in new[] { "New", "Level", "NextLevel", "Reset", "Save", "Push", "Seed", "CopyToSeed", "SaveAs", "SaveFor" })
                EditorButton(panelLevel, "button" + name, mainUI, "OnButton" + name + "Click");
            EditorButton(panelEditor, "buttonTest", mainUI, "OnButtonTestClick");
            EditorButton(panelEditor, "buttonAllDrawItems", mainUI, "OnButtonAllDrawItemsClick");
            Set(mainUI, "buttonBottomClose", EditorButton(bottom, "buttonBottomClose", mainUI, "OnBottomButtonCloseClick"));
            EditorButton(main, "buttonClose", mainUI, "OnButtonCloseClick");
            // every draw item, in a view of its own with its close button
            GameObject allView = Child(main, "allDrawItemsView");
            allView.SetActive(false);
            Set(mainUI, "allDrawItemsView", allView);
            GameObject allItems = Child(allView, "allDrawItems");
            Set(mainUI, "allDrawItems", allItems.transform);
            EditorButton(allView, "allDrawItemsButtonClose", mainUI, "OnAllDrawItemsButtonCloseClick");
            GameObject drawItems = Child(bottom, "commonDrawItems");
            Set(mainUI, "commonDrawItems", drawItems.transform);
            foreach (string color in new[] { "Red", "Blue" }) DrawItem(drawItems, "Jelly" + color, "LEElement", "_type", "Jelly", "_color", color);
            DrawItem(drawItems, "Pretzel", "LEObstacle", "_type", "Pretzel");
            AllDrawItems(allItems);
            // the details panel: its content slides in from the right, its rows under a scroller
            GameObject content = Child(main, "detailsContent");
            Set(mainUI, "detailsContent", content.transform);
            GameObject scroller = Child(content, "detailsScroller", typeof(ScrollRect).FullName);
            Set(mainUI, "detailsScroller", scroller.GetComponent<ScrollRect>());
            Set(mainUI, "detailsItems", Child(scroller, "detailsItems").transform);
            EditorButton(content, "detailsButtonHandle", mainUI, "OnDetailsButtonHandleClick");
            return mainUI;
        }

        // The level list's rows (LELevelListItem: level, author, time and tags texts, a selector; a click picks
        // it), which its InfiniteScroll fills; the tags of the level shown: child 0 the new tag's input, then
        // a tag item (its delete button, 30 wide, and its text).
        private static void LevelListLayout(GameObject levelList, GameObject levelScroller)
        {
            Component panel = Find(levelList, "LELevelListPanel");
            GameObject levelItems = Child(levelScroller, "levelItems");
            Set(Find(levelScroller, "InfiniteScroll"), "content", levelItems.transform);
            Set(panel, "levelItems", levelItems.transform);
            for (int i = 0; i < 6; i++)
            {
                GameObject row = Child(levelItems, "LevelItem" + i, typeof(Image).FullName, typeof(Button).FullName);
                foreach (string text in new[] { "textLevel", "textAuthor", "textTime", "textTags" }) Child(row, text, typeof(Text).FullName);
                Child(row, "Selector", typeof(Image).FullName);
                Wire(row.GetComponent<Button>(), "onClick", Add(row, "LELevelListItem"), "OnClick");
            }
            GameObject tagScroller = Child(levelList, "tagScroller", typeof(ScrollRect).FullName);
            Set(panel, "tagScroller", tagScroller.GetComponent<ScrollRect>());
            GameObject tagItems = Child(tagScroller, "tagItems");
            ((RectTransform)tagItems.transform).sizeDelta = new Vector2(600f, 200f);
            Set(panel, "tagItems", tagItems.transform);
            GameObject input = Child(tagItems, "InputNewTag", typeof(Image).FullName, typeof(InputField).FullName);
            ((RectTransform)input.transform).sizeDelta = new Vector2(160f, 30f);
            Wire(input.GetComponent<InputField>(), "onEndEdit", panel, "OnInputNewTagEndEdit", input);
            GameObject tag = Child(tagItems, "TagItem", typeof(Image).FullName);
            ((RectTransform)tag.transform).sizeDelta = new Vector2(100f, 30f);
            GameObject delete = Child(tag, "buttonDelTag", typeof(Image).FullName, typeof(Button).FullName);
            ((RectTransform)delete.transform).sizeDelta = new Vector2(30f, 30f);
            Wire(delete.GetComponent<Button>(), "onClick", panel, "OnButtonDelTagClick", tag);
            Child(tag, "textTag", typeof(Text).FullName);
            tag.SetActive(false);
        }

        // Every draw item that the editor's properties draw: the jelly in each colour it offers, the bombs, each
        // other element kind, each obstacle and collection, the dye rug in each colour, one of each other property.
        private static void AllDrawItems(GameObject items)
        {
            foreach (string color in new[] { "Red", "Blue", "Green", "Yellow", "Purple", "Brown", "Pink", "MagicMirror" })
                DrawItem(items, "Jelly" + color, "LEElement", "_type", "Jelly", "_color", color);
            foreach (string bomb in new[] { "Horizontal", "Vertical", "Square", "Cross" })
                DrawItem(items, "Bomb" + bomb, "LEElement", "_type", "Bomb", "_subType", (int)Enum.Parse(GameType("BombType"), bomb));
            DrawItem(items, "BombColor", "LEElement", "_type", "Bomb", "_subType", (int)Enum.Parse(GameType("BombType"), "Color"));
            foreach (string kind in Kinds("ElementType", "None", "Jelly", "Bomb", "Empty"))
                DrawItem(items, kind, "LEElement", "_type", kind);
            foreach (string kind in Kinds("ObstacleType", "None")) DrawItem(items, kind, "LEObstacle", "_type", kind);
            foreach (string kind in Kinds("CollectionType", "None")) DrawItem(items, "Collection" + kind, "LECollection", "_type", kind);
            foreach (string color in new[] { "Red", "Blue", "Green", "Yellow", "Purple", "Brown" })
                DrawItem(items, "DyeRug" + color, "LEDyeRug", "_color", color);
            foreach (string property in new[] { "LEDisable", "LEShaft", "LEConveyor", "LERoad", "LEJam", "LEPlank", "LECurtain",
                "LEGenerator", "LEExit", "LETeleporter", "LENozzle", "LEDirection", "LEMoveToCamera" })
                DrawItem(items, property.Substring(2), property);
        }

        // The names of an enum of the game's, each value once, but the ones left out.
        private static List<string> Kinds(string enumName, params string[] leftOut)
        {
            Type type = GameType(enumName);
            List<string> kinds = new List<string>();
            List<object> values = new List<object>();
            foreach (string name in Enum.GetNames(type))
            {
                object value = Enum.Parse(type, name);
                if (Array.IndexOf(leftOut, name) >= 0 || Array.IndexOf(leftOut, value.ToString()) >= 0 || values.Contains(value)) continue;
                values.Add(value);
                kinds.Add(name);
            }
            return kinds;
        }

        // A draw item: a button on a cell that holds the property it draws, its fields (name, value: an enum's
        // value by name) set.
        private static void DrawItem(GameObject parent, string name, string property, params object[] fields)
        {
            GameObject item = Child(parent, "DrawItem" + name, typeof(Image).FullName, typeof(Button).FullName, "LECellView");
            Component c = Find(Child(item, property.Substring(2), property), property);
            for (int i = 0; c != null && i + 1 < fields.Length; i += 2)
            {
                FieldInfo f = c.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, (string)fields[i + 1]) : fields[i + 1]);
            }
        }

        // The panel's buttons (under it), each button<Name> wired to the panel's OnButton<Name>Click.
        private static void PanelButtons(GameObject ui, string panel, params string[] names)
        {
            GameObject panelObject = ui.transform.Find(panel).gameObject;
            foreach (string name in names) EditorButton(panelObject, "button" + name, Find(panelObject, panel), "OnButton" + name + "Click");
        }

        // A button under parent wired to the handler's method.
        private static Button EditorButton(GameObject parent, string name, Component handler, string method)
        {
            Button button = Child(parent, name, typeof(Image).FullName, typeof(Button).FullName).GetComponent<Button>();
            Wire(button, "onClick", handler, method);
            return button;
        }

        // OperationManager with its operation buttons (the mode in use is lit in its Image; each goes through
        // LEMainUI.OnOperationButtonClick with itself) and the brush cell it draws with.
        private static void LevelEditorOperations(GameObject ui, Component mainUI)
        {
            GameObject bar = Child(ui, "OperationManager", "OperationManager");
            Component operations = Find(bar, "OperationManager");
            foreach (string name in new[] { "buttonUndo", "buttonRedo", "buttonCopy", "buttonDelete", "buttonSetGrid", "buttonLayers", "buttonDraw" })
            {
                Button button = Child(bar, name, typeof(Image).FullName, typeof(Button).FullName).GetComponent<Button>();
                Set(operations, name, button);
                Wire(button, "onClick", mainUI, "OnOperationButtonClick", button);
            }
            Set(operations, "_currCellView", Find(Child(bar, "currCellView", "LECellView"), "LECellView"));
        }

        private static Type GameType(string name)
        {
            return typeof(QuabeRex.EventManager).Assembly.GetType(name);
        }

        // ---- helpers ----

        private static GameObject MainCamera(string name)
        {
            GameObject go = new GameObject(name);
            go.tag = "MainCamera";
            go.AddComponent<Camera>();
            return go;
        }

        private static void EventSystemObject()
        {
            GameObject go = new GameObject("EventSystem");
            go.AddComponent<EventSystem>();
            go.AddComponent<StandaloneInputModule>();
        }

        private static GameObject UICanvas(string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.AddComponent<Canvas>();
            go.AddComponent<CanvasScaler>();
            go.AddComponent<GraphicRaycaster>();
            return go;
        }

        // UserInfo, whose gold view's icon carries the coin's Spine animation (GoldPropertyView.Awake
        // reads it), with the star count's view; its other views are the placeholders of its fields.
        private static void UserInfoObject(GameObject ui)
        {
            // (over the whole canvas, its views along the top: the lives at the left, the stars in the middle, the coins
            // at the right beside the settings button)
            GameObject userInfo = Fill(Child(ui, "UserInfo", "UserInfo"));
            GameObject gold = Pin(Child(userInfo, "goldPropertyView", "GoldPropertyView"), 1f, 1f, -220f, -60f);
            GameObject icon = Child(gold, "icon", "SkeletonGraphic");
            Component goldView = Find(gold, "GoldPropertyView");
            Set(Find(userInfo, "UserInfo"), "goldPropertyView", goldView);
            Set(goldView, "icon", icon.transform);
            // the plus beside the coins, which opens the coin shop
            GameObject plus = Child(gold, "goldPlusView", typeof(Image).FullName, typeof(Button).FullName);
            Set(goldView, "goldPlusView", plus);
            Wire(plus.GetComponent<Button>(), "onClick", goldView, "OnGoldPlusClick");
            GameObject star = Pin(Child(userInfo, "starPropertyView", "StarPropertyView"), 0.5f, 1f, 0f, -60f);
            Set(Find(userInfo, "UserInfo"), "starPropertyView", Find(star, "StarPropertyView"));
            // the lives: the heart (its icon under the heart group that the unlimited icon takes the
            // place of) with the count and the refill time, the plus that opens the energy box
            GameObject energy = Pin(Child(userInfo, "energyPropertyView", "EnergyPropertyView"), 0f, 1f, 120f, -60f);
            Component energyView = Find(energy, "EnergyPropertyView");
            GameObject heart = Child(energy, "heart");
            Set(energyView, "icon", Child(heart, "icon", "Image").transform);
            Set(energyView, "heartNum", Child(heart, "heartNum", "Text").GetComponent<Text>());
            Set(energyView, "heartCoolDown", Child(energy, "heartCoolDown", "Text", "UITextAutoUpdateArabic").GetComponent<Text>());
            Set(energyView, "unlimitedEnergyIcon", Child(energy, "unlimitedEnergyIcon", "Image").transform);
            GameObject energyPlus = Child(energy, "plusView", typeof(Image).FullName, typeof(Button).FullName);
            Set(energyView, "plusView", energyPlus);
            Wire(energyPlus.GetComponent<Button>(), "onClick", energyView, "OnClick");
            Set(energyView, "effectView", Add(energy, "UIElementEffect"));
            Set(Find(userInfo, "UserInfo"), "_energyPropertyView", energyView);
        }

        private static GameObject Root(string name, params string[] types)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            foreach (string t in types) Add(go, t);
            return go;
        }

        private static GameObject Child(GameObject parent, string name, params string[] types)
        {
            GameObject go = Root(name, types);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // Laid out as a scene file would: anchored at the point (x and y from 0 to 1) of its parent's rect, its centre
        // (x, y) from there in canvas units (the map's canvas is 800 wide, 1422 high: 1.35 pixels a unit on the screen).
        private static GameObject Pin(GameObject go, float anchorX, float anchorY, float x, float y)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(anchorX, anchorY);
            rect.anchoredPosition = new Vector2(x, y);
            return go;
        }

        // Stretched over its parent's rect, as a panel that lays its children along the screen's edges.
        private static GameObject Fill(GameObject go)
        {
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return go;
        }

        private static Component Add(GameObject go, string typeName)
        {
            Type t = TypeNamed(typeName);
            if (t == null)
            {
                Console.WriteLine("scene " + go.name + ": no type " + typeName + " in the build");
                return null;
            }
            return go.AddComponent(t);
        }

        private static Component Find(GameObject go, string typeName)
        {
            Type t = TypeNamed(typeName);
            return t == null ? null : go.GetComponent(t);
        }

        // Wires source's UnityEvent member (onClick, onValueChanged ...) to target's method, as the scene file's
        // persistent call: with arg when given (an object of the scene, or a string/number/bool), else with the
        // event's own values or none. Says so when it cannot.
        private static void Wire(Component source, string member, Component target, string method, params object[] arg)
        {
            if (source == null || target == null) return;
            string error = Wiring.Wire(source, member, target, method, arg.Length > 0, arg.Length > 0 ? arg[0] : null);
            if (error != null) Console.WriteLine("scene: " + error);
        }

        // Sets a field as the scene file would (before Awake: the scene's scripts wake after the build).
        private static void Set(Component c, string field, object value)
        {
            if (c == null || value == null) return;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType.IsInstanceOfType(value))
                {
                    f.SetValue(c, value);
                    return;
                }
            }
            Console.WriteLine("scene: " + c.GetType().Name + " has no field " + field + " of " + value.GetType().Name);
        }

        private static Dictionary<string, Type> s_Types;

        // A component type of the game (any namespace) or of the engine stand-in, by its name.
        private static Type TypeNamed(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, Type>();
                foreach (Assembly a in new[] { typeof(QuabeRex.EventManager).Assembly, typeof(Component).Assembly })
                    foreach (Type t in a.GetTypes())
                        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                        {
                            if (!s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
                            s_Types[t.FullName] = t;
                        }
            }
            Type found;
            return s_Types.TryGetValue(name, out found) ? found : null;
        }
    }
}

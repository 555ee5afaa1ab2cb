using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
	/// <summary>
	/// The map scenes (startup map, normal map, IP map), the card and gacha scenes and the custom area's prefab: the objects
	/// their code looks up or has serialized, blank, with each button's click wired to the handler its class names.
	/// </summary>
	public static partial class GameScenes
	{
		/// <summary>The normal map's areas (world units): the map and, left of it, the custom area (the garden).</summary>
		public static readonly Rect NORMAL_MAP_RECT = new Rect(5f, 0f, 30f, 24f), CUSTOM_AREA_RECT = new Rect(-16f, 0f, 12f, 14f);

		private static void RegisterMapScenes()
		{
			UnityEngine.SceneManagement.SceneManager.RegisterScene("IPMap", (int)AppSystemManager.SceneId.IPMap, BuildIPMap);
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Card", (int)AppSystemManager.SceneId.Card, BuildCard);
			// the custom area (CustomMap.Create: bundle mapimage/_customarea, else Resources MapImage/_CustomArea)
			Engine.RegisterPrefab("MapImage/_CustomArea/Map_Object_CustomArea", CustomArea);
		}

		// ---------------------------------------------------------------- parts

		/// <summary>A UI button of class T (a node with its event trigger and image) whose scene listener calls handler, if any.</summary>
		private static T Button<T>(string name, Transform parent, Func<T, UnityAction> handler = null) where T : ExclusionButton
		{
			GameObject go = Node(name, parent, typeof(RectTransform), typeof(EventTrigger), typeof(Image));
			T button = go.AddComponent<T>();
			Set(button, "m_ButtonImage", go.GetComponent<Image>());
			Button.ButtonClickedEvent onClick = new Button.ButtonClickedEvent();
			if (handler != null) onClick.AddListener(handler(button));
			Set(button, "m_OnClickEvent", onClick);
			return button;
		}

		/// <summary>A prefab a scene refers to, built once as an asset (so its copies keep their clicks, pointed at the copy).</summary>
		private static GameObject ScenePrefab(string name, Func<GameObject> build)
		{
			string path = "Prefabs/Scene/" + name;
			Engine.RegisterPrefab(path, build);
			return Resources.Load<GameObject>(path);
		}

		/// <summary>A TransitionButton of class T that acts as its type says (window or scene), wired to OnTransition.</summary>
		private static T Transition<T>(string name, Transform parent, TransitionButton.TransitionType type) where T : TransitionButton
		{
			T button = Button<T>(name, parent, b => b.OnTransition);
			Set(button, "m_TransitionType", type);
			return button;
		}

		/// <summary>
		/// A map's view camera (orthographic, looking at the map plane from z = -10) and its controller with the map rectangles
		/// and the touch marks; the controller pans on a one-finger drag and zooms on a pinch (MapCameraController.MCCUpdate).
		/// </summary>
		private static MapControl.MapCameraController MapCamera(Transform root, out Camera camera, Rect custom, params Rect[] rects)
		{
			camera = Node("Main Camera", root).AddComponent<Camera>();
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			camera.transform.position = new Vector3(0f, 0f, -10f);
			MapControl.MapCameraController controller = Node("MapCameraController", root).AddComponent<MapControl.MapCameraController>();
			controller.MapRects = new List<MapControl.MapRect>();
			foreach (Rect r in rects) controller.MapRects.Add(new MapControl.MapRect { RectRange = r });
			controller.CustomAreaRect = new MapControl.MapRect { RectRange = custom };
			controller.touchMark1 = Node("TouchMark1", controller.transform);
			controller.touchMark2 = Node("TouchMark2", controller.transform);
			controller.symmetryTouchMark = Node("SymmetryTouchMark", controller.transform);
			controller.centerLine = Node("CenterLine", controller.transform);
			return controller;
		}

		// ---------------------------------------------------------------- startup map

		/// <summary>The tutorial's first map: StartupMapSceneManager and the objects it reads, with the gacha and puzzle buttons.</summary>
		private static void BuildStartupMap()
		{
			GameObject root = Inactive("StartupMapSceneManager", null);
			StartupMapSceneManager manager = root.AddComponent<StartupMapSceneManager>();
			Set(manager, "mapTester", root.AddComponent<MapTester>());
			Camera camera;
			Set(manager, "m_CameraController", MapCamera(root.transform, out camera, new Rect(), new Rect(0f, 0f, 30f, 30f)));
			Set(manager, "m_ViewSizeCamera", camera);
			AssetBundleGameObject map = Node("FullMap", root.transform).AddComponent<AssetBundleGameObject>();
			Set(map, "BundleName", STARTUP_MAP_BUNDLE);
			Set(map, "AssetName", STARTUP_MAP_ASSET);
			Set(map, "OriginalResourcePath", STARTUP_MAP_PATH);
			Set(manager, "abgoFullMap", map);
			Node("Characters", root.transform).AddComponent<CharacterManager>();
			Set(manager, "mickey", new StartupCharaData { chara = MapCharaController.Chara.Mickey, order = 1, pos = new Vector3(-1f, 0f, 0f) });
			Set(manager, "minnie", new StartupCharaData { chara = MapCharaController.Chara.Minnie, order = 2, pos = new Vector3(1f, 0f, 0f) });

			GameObject ui = Node("UI", root.transform, typeof(RectTransform), typeof(Canvas));
			Set(manager, "m_BlackSheet", Node("BlackSheet", ui.transform, typeof(RectTransform), typeof(Image)));
			GameObject focus = Node("FocusArea", ui.transform, typeof(RectTransform));
			focus.SetActive(false);
			Set(manager, "m_FocusArea", focus);
			Set(manager, "m_FocusArrow", Node("FocusArrow", focus.transform, typeof(RectTransform)));
			// the gacha button changes to the gacha scene; the puzzle button's click is the tutorial window's (PuzzleStartTutorialWindow)
			GameObject footer = Node("Footer", ui.transform, typeof(RectTransform));
			Set(manager, "m_GashaButton", Transition<GashaButton>("GashaButton", footer.transform, TransitionButton.TransitionType.ChangeScene).gameObject);
			Set(manager, "m_PuzzleButton", Button<ExclusionButton>("PuzzleButton", footer.transform).gameObject);
			Node("Flag_PopObj_0", root.transform).AddComponent<Animator>().enabled = false;
			root.SetActive(true);
		}

		// ---------------------------------------------------------------- normal map

		/// <summary>
		/// The normal map: MapManager with its camera (the map and the custom area), the map objects' area parents, the clouds,
		/// the characters, the custom area's parent and UI, and the map's buttons: header, stage, event, notice and footer buttons.
		/// </summary>
		private static void BuildNormalMap()
		{
			GameObject root = Inactive("NormalMap", null);
			MapManager manager = Node("MapManager", root.transform).AddComponent<MapManager>();
			Camera camera;
			MapControl.MapCameraController controller = MapCamera(root.transform, out camera, CUSTOM_AREA_RECT, NORMAL_MAP_RECT);
			Set(manager, "m_CameraController", controller);
			Set(manager, "m_ViewSizeCamera", camera);
			// the map objects (NewMapObjectManager indexes the children of each area's parent, "AreaN")
			NewMapObjectManager objects = Node("MapObjects", root.transform).AddComponent<NewMapObjectManager>();
			List<MapAreaParent> areas = new List<MapAreaParent>();
			foreach (MapAreaMasterData area in MapAreaMasterData.DataList ?? new List<MapAreaMasterData>())
			{
				MapAreaParent parent = Node("AreaParent" + area.SerialAreaId, objects.transform).AddComponent<MapAreaParent>();
				parent.parent = Node("Area" + area.SerialAreaId, parent.transform).transform;
				parent.parent.position = area.CenterWorldPos;
				parent.worldId = area.WorldId;
				areas.Add(parent);
			}
			Set(manager, "m_MapObjectManager", objects);
			Set(manager, "m_AreaParents", areas.ToArray());
			CloudGenerator clouds = Node("Clouds", root.transform).AddComponent<CloudGenerator>();
			// one blank cloud for each of the cloud sizes, over the map's columns and rows of tiles
			Type cloud = Field(clouds, "cloud_perfabs").FieldType.GetElementType();
			Array sizes = Array.CreateInstance(cloud, 4);
			GameObject blank = ScenePrefab("Cloud", () => { GameObject go = Prefab("Cloud", typeof(SpriteRenderer)); go.GetComponent<SpriteRenderer>().sprite = BlankSprite(); return go; });
			for (int i = 0; i < sizes.Length; i++)
			{
				sizes.SetValue(Activator.CreateInstance(cloud, Vector3.zero, (CloudGenerator.CloudSize)i), i);
				Set(sizes.GetValue(i), "Obj", blank);
			}
			Set(clouds, "cloud_perfabs", sizes);
			Set(manager, "m_CloudColumnNum", 3);
			Set(manager, "m_CloudRowNum", 3);
			Set(manager, "m_CloudGenerator", clouds);
			Node("Characters", root.transform).AddComponent<CharacterManager>();
			Transform custom = Node("CustomMapParent", root.transform).transform;
			custom.position = new Vector3(CUSTOM_AREA_RECT.x, CUSTOM_AREA_RECT.y, 0f);
			Set(manager, "m_CustomMapParent", custom);
			Camera fitting = Node("FittingCamera", root.transform).AddComponent<Camera>();
			fitting.orthographic = true;
			fitting.transform.position = new Vector3(0f, 0f, -10f);
			Set(manager, "m_FittingCamera", fitting);

			Transform ui = Node("UI", root.transform, typeof(RectTransform), typeof(Canvas)).transform;
			NormalMapHeader(ui, manager);
			NormalMapButtons(ui, manager);
			NormalMapCustomUI(ui, manager);
			NormalMapFooter(ui);
			root.SetActive(true);
		}

		/// <summary>The header (the map's player info, faded in and out by its animation): main menu, back to the title, life, option, sound
		/// and data transfer buttons, the lives, their refill time, the pecos and the gems with their purchase button.</summary>
		private static void NormalMapHeader(Transform ui, MapManager manager)
		{
			Transform header = Node("Header", ui, typeof(RectTransform), typeof(Animator)).transform;
			Set(manager, "m_PlayerInfoUIAnimation", header.gameObject.AddComponent<MecanimAnimation>());
			foreach (Type viewer in new[] { typeof(LifeTextViewer), typeof(LifeRecoverTimeViewer), typeof(PecosViewer), typeof(GemViewer) })
				Parts(Node(viewer.Name, header, typeof(RectTransform)).AddComponent(viewer), 1);
			Button<GemPlusButton>("GemPlusButton", header, b => b.OnGemPlus);
			Button<MainMenuButton>("MainMenuButton", header, b => b.OnMainMenu);
			Button<HomeButton>("HomeButton", header, b => b.OnReturnHome);
			Button<LifePlusButton>("LifePlusButton", header, b => b.OnTransition);
			Transition<OptionButton>("OptionButton", header, TransitionButton.TransitionType.OpenWindow);
			Transition<SoundButton>("SoundButton", header, TransitionButton.TransitionType.OpenWindow);
			Button<DataInheritButton>("DataInheritButton", header, b => b.OnDataInherit);
		}

		/// <summary>The stage buttons, the banner, the notices and the event buttons (each event button opens what its code or the map's view modes name).</summary>
		private static void NormalMapButtons(Transform ui, MapManager manager)
		{
			NewStagePlayButton play = Button<NewStagePlayButton>("NewStagePlayButton", ui, b => b.OnNewStagePlay);
			Set(play, "m_StageText", Node("StageText", play.transform, typeof(RectTransform)).AddComponent<NumberViewer>());
			Set(play, "_animatorEffect", Node("Effect", play.transform, typeof(RectTransform)).AddComponent<Animator>());
			Button<StageSelectListButton>("StageSelectListButton", ui, b => b.OnOpenStageSelectList);

			// the banner carousel: its scroll view, the banner node it copies (a tap jumps where the banner says) and the two cursors
			GameObject banner = Node("MapBannerViewer", ui, typeof(RectTransform));
			MapBannerViewer viewer = banner.AddComponent<MapBannerViewer>();
			AppScrollRect scroll = Node("ScrollView", banner.transform, typeof(RectTransform)).AddComponent<AppScrollRect>();
			scroll.content = Node("Content", scroll.transform, typeof(RectTransform)).GetComponent<RectTransform>();
			Set(viewer, "m_ScrollRect", scroll);
			Set(viewer, "m_NodeSrcPrefab", ScenePrefab("MapBannerNode", () => Button<MapBannerNode>("MapBannerNode", null, b => b.OnJump).gameObject));
			Set(viewer, "m_Cursors", new ExclusionButton[] { Button<ExclusionButton>("PrevBanner", banner.transform, b => () => viewer.OnShiftBannerNews(-1)),
				Button<ExclusionButton>("NextBanner", banner.transform, b => () => viewer.OnShiftBannerNews(1)) });

			// the present box, mail and news
			Button<PresentButton>("PresentButton", ui, b => b.OnTransition);
			MailPlayButton mail = Button<MailPlayButton>("MailPlayButton", ui, b => () => SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.MailInfo, null));
			Set(mail, "_numBadge", Node("Badge", mail.transform, typeof(RectTransform)).AddComponent<NoticeNumBadge>());
			Set(mail, "_animator", mail.gameObject.AddComponent<Animator>());
			Transition<InformationButton>("InformationButton", ui, TransitionButton.TransitionType.OpenWindow);

			// the events' buttons (shown by their CheckShow once the map has its events)
			Transform events = Node("EventButtons", ui, typeof(RectTransform)).transform;
			Button<DropPlayButton>("DropPlayButton", events, b => () => DropEventPrepareWindow.ConnectAndOpen());
			Transition<DropRewardButton>("DropRewardButton", events, TransitionButton.TransitionType.OpenWindow);
			Transition<DropHelpButton>("DropHelpButton", events, TransitionButton.TransitionType.OpenWindow);
			Button<PointPlayButton>("PointPlayButton", events, b => b.OnOpenPointEvent);
			Button<VillainsPlayButton>("VillainsPlayButton", events, b => manager.OnOpenVillainsPrepare);
			Transition<VillainsHelpButton>("VillainsHelpButton", events, TransitionButton.TransitionType.OpenWindow);
			Button<InfinityPlayButton>("InfinityPlayButton", events, b => b.OnClickToInfinityMode);
			// the IP event's button goes to its map, as the IP banner's jump does
			Button<IPPlayButton>("IPPlayButton", events, b => () =>
			{
				SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewIPStage();
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.IPMap);
			});
		}

		/// <summary>The footer: mission, shop, gacha, card and the drop event's ranking.</summary>
		private static void NormalMapFooter(Transform ui)
		{
			Transform footer = Node("Footer", ui, typeof(RectTransform)).transform;
			MissionButton mission = Button<MissionButton>("MissionButton", footer, b => b.OnTransition);
			Set(mission, "m_NewIconImage", Node("NewIcon", mission.transform));
			Transition<ShopButton>("ShopButton", footer, TransitionButton.TransitionType.PushWindow);
			Transition<GashaButton>("GashaButton", footer, TransitionButton.TransitionType.ChangeScene);
			Transition<CardButton>("CardButton", footer, TransitionButton.TransitionType.ChangeScene);
			Transition<DropRankingButton>("DropRankingButton", footer, TransitionButton.TransitionType.OpenWindow);
		}

		/// <summary>
		/// The custom area's UI: the button to the garden, the custom (edit) button shown in the garden, the location list shown while
		/// editing with its end and parts buttons, and the tutorial's black sheet; the custom map tutorial (CMT_n) finds them by tag and name.
		/// </summary>
		private static void NormalMapCustomUI(Transform ui, MapManager manager)
		{
			Tutorial(Button<ExclusionButton>("CustomMap", ui, b => manager.GoToCustomMap).gameObject);
			GameObject area = Node("CustomAreaUI", ui, typeof(RectTransform));
			Tutorial(Button<CustomButton>("CustomButton", area.transform, b => manager.OnClickCustomButton).gameObject);
			Set(manager, "m_CustomAreaUI", area);

			GameObject list = Tutorial(Node("LocationList", ui, typeof(RectTransform)));
			CustomLocationList locations = list.AddComponent<CustomLocationList>();
			SnapScrollRectLoop scroll = Node("ScrollView", list.transform, typeof(RectTransform)).AddComponent<SnapScrollRectLoop>();
			scroll.content = Node("Content", scroll.transform, typeof(RectTransform)).GetComponent<RectTransform>();
			Set(scroll, "m_LoopNodePrefab", ScenePrefab("CustomLocationListNode", () =>
			{
				CustomLocationListNode node = Parts(Prefab("CustomLocationListNode", typeof(RectTransform)).AddComponent<CustomLocationListNode>(), 1);
				Button<ExclusionButton>("Button", node.transform, b => node.OnClickNode);
				return node.gameObject;
			}));
			Set(locations, "_snapScrollRectLoop", scroll);
			Set(locations, "_iconDic", Activator.CreateInstance(Field(locations, "_iconDic").FieldType));
			Node("DragDispatcher", list.transform, typeof(RectTransform), typeof(Image)).AddComponent<CMT.DragDispatcher>().GetComponent<Image>().raycastTarget = false;
			Tutorial(Button<ExclusionButton>("CustomEndButton", list.transform, b => locations.OnClickCustomEndButton).gameObject);
			Button<ExclusionButton>("PartsListButton", list.transform, b => locations.OnClickPartsListButton);
			Set(manager, "m_CustomLocationList", locations);
			Tutorial(Node("BlackSheet", ui, typeof(RectTransform), typeof(Image))).GetComponent<Image>().enabled = false;
		}

		/// <summary>Tags an object the custom map tutorial looks up (CMT.UIInteract.TAG).</summary>
		private static GameObject Tutorial(GameObject go)
		{
			go.tag = CMT.UIInteract.TAG;
			return go;
		}

		// ---------------------------------------------------------------- gacha

		/// <summary>
		/// The gacha scene: its manager with the mode views (the gacha list, the result), the effect manager, the head area with the
		/// type tabs and the bottom area with the return, card change, trade law and "draw again" buttons.
		/// </summary>
		private static void BuildGacha()
		{
			GameObject root = Inactive("Gacha", null);
			Node("Main Camera", root.transform).AddComponent<Camera>().gameObject.tag = "MainCamera";
			GachaEffectManager effect = Node("GachaEffectManager", root.transform).AddComponent<GachaEffectManager>();
			ExclusionButton skip = Node("SkipButton", effect.transform, typeof(RectTransform), typeof(EventTrigger)).AddComponent<ExclusionButton>();
			Clicks(skip, effect.OnEffectSkip);
			Set(effect, "m_SkipButton", skip.gameObject);
			GachaSceneManager manager = Node("GachaSceneManager", root.transform).AddComponent<GachaSceneManager>();
			Set(manager, "m_ModeViewParent", Node("ModeView", root.transform, typeof(RectTransform)).transform);
			Set(manager, "m_ModeViewSrcPrefab", new[] { Resources.Load<GameObject>(GACHA_MAIN_VIEW), null, Resources.Load<GameObject>(GACHA_RESULT_VIEW) });

			// the type tabs (GachaExchangeWindow.GachaType): a tab's listener passes its type to the list on view
			GameObject head = Node("HeadArea", root.transform, typeof(RectTransform));
			Set(manager, "m_HeadArea", head);
			for (int type = 0; type < (int)GachaExchangeWindow.GachaType.MAX; type++)
			{
				int t = type;
				Button<ExclusionButton>(((GachaExchangeWindow.GachaType)t) + "Tab", head.transform, b => () => { if (GachaExchangeWindow.IsExist) GachaExchangeWindow.GetInstance().OnClickGachaType(t); });
			}
			GameObject bottom = Node("BottomArea", root.transform, typeof(RectTransform));
			Set(manager, "m_BottomArea", bottom);
			ExclusionButton back = Button<ExclusionButton>("ReturnButton", bottom.transform, b => manager.OnReturn);
			Set(manager, "m_ReturnButtonText", Node("Text", back.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(manager, "m_CardChangeButton", Button<ExclusionButton>("CardChangeButton", bottom.transform, b => manager.OnClickCardChange).gameObject);
			Set(manager, "m_SCTButton", Button<ExclusionButton>("SCTButton", bottom.transform, b => manager.OnClickSCT).gameObject);
			ExclusionButton retry = Button<ExclusionButton>("RetryGachaButton", bottom.transform, b => manager.OnRetryGasha);
			Set(manager, "m_RetryGachaButton", retry.gameObject);
			Set(manager, "m_RetryGachaText", Node("Text", retry.transform, typeof(RectTransform)).AddComponent<Text>());
			root.SetActive(true);
		}

		/// <summary>The gacha scene's result view: GachaResultList with one card (a single draw) and ten (a multi draw), each with its icons and its tap.</summary>
		private const string GACHA_RESULT_VIEW = "Prefabs/Gacha/GachaResultView";

		private static GameObject GachaResultView()
		{
			GameObject go = Prefab("GachaResultView", typeof(RectTransform));
			GachaResultList list = go.AddComponent<GachaResultList>();
			// each card's tap opens its detail (OnSelected with the card's place in the draw)
			Set(list, "m_CardRendererOneData", Clicks(Node("Card", go.transform, typeof(RectTransform)), list, "OnSelected", 0).gameObject.AddComponent<CardRenderer>());
			Set(list, "m_NewIconOneData", Node("New", go.transform, typeof(RectTransform)).AddComponent<Image>());
			Set(list, "m_StatusIconOneData", Node("Status", go.transform, typeof(RectTransform)).AddComponent<Image>());
			System.Collections.Generic.List<CardRenderer> cards = new System.Collections.Generic.List<CardRenderer>();
			System.Collections.Generic.List<Image> news = new System.Collections.Generic.List<Image>(), states = new System.Collections.Generic.List<Image>();
			for (int i = 0; i < 10; i++)
			{
				cards.Add(Clicks(Node("Card" + i, go.transform, typeof(RectTransform)), list, "OnSelected", i).gameObject.AddComponent<CardRenderer>());
				news.Add(Node("New" + i, go.transform, typeof(RectTransform)).AddComponent<Image>());
				states.Add(Node("Status" + i, go.transform, typeof(RectTransform)).AddComponent<Image>());
			}
			Set(list, "m_CardRendererTenDatas", cards);
			Set(list, "m_NewIconTenDatas", news);
			Set(list, "m_StatusIconTenDatas", states);
			return go;
		}

		/// <summary>The gacha scene's main view, a prefab the scene holds: the gacha list with its single and multi draw buttons.</summary>
		private const string GACHA_MAIN_VIEW = "Prefabs/Gacha/GachaMainView";

		private static GameObject GachaMainView()
		{
			GameObject go = Prefab("GachaMainView", typeof(RectTransform));
			GachaExchangeWindow window = go.AddComponent<GachaExchangeWindow>();
			foreach (string field in new[] { "m_SingleButton", "m_MulchButton" })
			{
				GameObject button = Node(field.Substring(2), go.transform, typeof(RectTransform), typeof(Image));
				GachaExchangeButtonViewer viewer = button.AddComponent<GachaExchangeButtonViewer>();
				Set(viewer, "m_Price", Node("Price", button.transform, typeof(RectTransform)).AddComponent<Text>());
				Set(viewer, "m_Sale", Node("Sale", button.transform));
				Set(viewer, "m_PremiumObject", new[] { Node("Premium", button.transform) });
				Set(viewer, "m_flowerObject", new[] { Node("Flower", button.transform) });
				button.AddComponent<Button>().onClick.AddListener(viewer.OnClickButton);
				Set(window, field, viewer);
			}
			GameObject[] selected = new GameObject[(int)GachaExchangeWindow.GachaType.MAX];
			for (int i = 0; i < selected.Length; i++) selected[i] = Node(((GachaExchangeWindow.GachaType)i) + "Selected", go.transform, typeof(RectTransform));
			Set(window, "m_TypeSelected", selected);
			GameObject pages = Node("PageButtons", go.transform, typeof(RectTransform));
			Button<ExclusionButton>("PrevPage", pages.transform, b => window.OnClickPrevPage);
			Button<ExclusionButton>("NextPage", pages.transform, b => window.OnClickNextPage);
			Set(window, "m_PageButtons", pages);
			Set(window, "m_EmptyObject", Node("Empty", go.transform, typeof(RectTransform)));
			Set(window, "m_NameText", Node("Name", go.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(window, "m_DescriptionText", Node("Description", go.transform, typeof(RectTransform)).AddComponent<Text>());
			return go;
		}

		// ---------------------------------------------------------------- IP map

		/// <summary>
		/// The IP map: IPMapManager with the parents of the board, the sub-map change area and the sub-map (IPResourceLoadUtils loads
		/// them from IP/IPnnnn), the sale marks, the new-stage button and the back button.
		/// </summary>
		private static void BuildIPMap()
		{
			// the event's art (IPResourceLoadUtils: IP/IPnnnn), blank: the board, the sub-map change area and the three sub-maps
			int ip = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
			string dir = string.Format("IP/IP{0:D4}/", ip);
			Engine.RegisterPrefab(dir + string.Format("IPCompBoard{0:D4}", ip), IPCompBoard);
			Engine.RegisterPrefab(dir + "SubMapChangeArea", IPSubMapChangeArea);
			for (int subMap = 1; subMap <= 3; subMap++)
			{
				int n = subMap;
				Engine.RegisterPrefab(dir + string.Format("IPSubMap{0:D2}", n), () => IPSubMap(ip, n));
			}
			GameObject root = Inactive("IPMap", null);
			// the view of the sub-map's plane from z = -10, through which a tap finds a stage icon
			Camera camera = Node("Main Camera", root.transform).AddComponent<Camera>();
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			camera.transform.position = new Vector3(0f, 0f, -10f);
			IPMapManager manager = Node("IPMapManager", root.transform).AddComponent<IPMapManager>();
			Set(manager, "m_MapTouchEvent", Node("MapTouch", root.transform).AddComponent<IPMapTouchInput>());
			Set(manager, "m_SubMapParent", Node("SubMap", root.transform).transform);
			Transform ui = Node("UI", root.transform, typeof(RectTransform), typeof(Canvas)).transform;
			Set(manager, "m_SubMapInfoParent", Node("SubMapInfo", ui, typeof(RectTransform)).transform);
			Set(manager, "m_IPCompInfoParent", Node("IPCompInfo", ui, typeof(RectTransform)).transform);
			foreach (string sale in new[] { "m_HeartSaleBase", "m_GemSaleBase", "m_GemSaleText", "m_GemExtraText" })
				Set(manager, sale, Node(sale.Substring(2), ui, typeof(RectTransform)));
			NewStagePlayButton play = Button<NewStagePlayButton>("NewStagePlayButton", ui, b => b.OnNewStagePlay);
			Set(play, "m_StageText", Node("StageText", play.transform, typeof(RectTransform)).AddComponent<NumberViewer>());
			Set(play, "_animatorEffect", Node("Effect", play.transform, typeof(RectTransform)).AddComponent<Animator>());
			Set(manager, "m_BackKeyButton", Button<ExclusionButton>("BackButton", ui, b => () => SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap)));
			root.SetActive(true);
		}

		/// <summary>The event's star board: the board sliding in over its curve's last key, the star gauge's slots (each goal's stars and
		/// reward), the star counts, the star get effect (three stars and their background), the help button, the reward list button and the
		/// event's end date.</summary>
		private static GameObject IPCompBoard()
		{
			GameObject go = Prefab("IPCompBoard", typeof(RectTransform));
			IPCompBoard board = go.AddComponent<IPCompBoard>();
			Set(board, "m_Transform", go.GetComponent<RectTransform>());
			Set(board, "m_MoveCurve", AnimationCurve.EaseInOut(0f, 0f, 0.3f, 1f));
			IPCompBoardGaugeArea gauge = Node("StarGauge", go.transform, typeof(RectTransform)).AddComponent<IPCompBoardGaugeArea>();
			IPCompBoardItem[] items = new IPCompBoardItem[5];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = Node("Item" + i, gauge.transform, typeof(RectTransform)).AddComponent<IPCompBoardItem>();
				Set(items[i], "m_NumberViewer", Node("StarNum", items[i].transform, typeof(RectTransform)).AddComponent<NumberViewer>());
				items[i] = Parts(items[i], 2);
			}
			Set(gauge, "m_BoardItems", items);
			Set(board, "m_StarGaugeArea", gauge);
			Set(board, "m_StarTotalNum", Node("StarTotal", go.transform, typeof(RectTransform)).AddComponent<NumberViewer>());
			Set(board, "m_StarCurrentNum", Node("StarCurrent", go.transform, typeof(RectTransform)).AddComponent<NumberViewer>());
			ClearIPAnimation clear = Prefab("ClearIP", typeof(RectTransform)).AddComponent<ClearIPAnimation>();
			Set(clear, "m_Stars", new[] { Node("Star1", clear.transform).AddComponent<Animator>(), Node("Star2", clear.transform).AddComponent<Animator>(), Node("Star3", clear.transform).AddComponent<Animator>() });
			Set(clear, "m_Background", Node("Background", clear.transform).AddComponent<Animator>());
			Set(board, "m_ClearIPPrefab", clear.gameObject);
			Set(board, "m_HelpButton", Button<IPHelpButton>("HelpButton", go.transform, b => b.OnTransition));
			Transition<IPCompListButton>("CompListButton", go.transform, TransitionButton.TransitionType.OpenWindow);
			Set(board, "m_EventEndDate", Node("EventEndDate", go.transform, typeof(RectTransform)).AddComponent<Text>());
			return go;
		}

		/// <summary>The sub-map change area: the map number and name, and the cursors to the previous and next sub-map.</summary>
		private static GameObject IPSubMapChangeArea()
		{
			GameObject go = Prefab("SubMapChangeArea", typeof(RectTransform));
			IPSubMapChangeArea area = go.AddComponent<IPSubMapChangeArea>();
			Set(area, "m_MapNoText", Node("MapNo", go.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(area, "m_MapNameText", Node("MapName", go.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(area, "m_MapNames", new[] { "MAP1", "MAP2", "MAP3" });
			ExclusionButton prev = Button<ExclusionButton>("PrevButton", go.transform), next = Button<ExclusionButton>("NextButton", go.transform);
			Clicks(prev.gameObject, area, "Prev", true);
			Clicks(next.gameObject, area, "Next", true);
			Set(area, "m_Cursors", new[] { prev, next });
			return go;
		}

		/// <summary>A sub-map: IPSubMap with one placeholder under "stages" for each of its stages and the stage icon it puts there.</summary>
		private static GameObject IPSubMap(int ip, int subMap)
		{
			GameObject go = Prefab(string.Format("IPSubMap{0:D2}", subMap));
			IPSubMap map = go.AddComponent<IPSubMap>();
			Transform stages = Node("stages", go.transform).transform;
			int first = StageMasterData.GetFirstStageIdInSerialArea(AppDefine.EventType.IP, ip, subMap);
			int count = first > 0 ? StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.IP, ip, subMap) - first + 1 : 0;
			for (int i = 0; i < count; i++) Node("Stage" + (i + 1), stages).transform.localPosition = new Vector3(i * 2f, 0f, 0f);
			Set(map, "stageIconPrefab", IPMapStageIcon());
			return go;
		}

		/// <summary>A stage icon: its number, three stars, the clear mark, the icon sprite, the reward marks, the collider a tap finds it by
		/// (a unit square) and its clear effects.</summary>
		private static GameObject IPMapStageIcon()
		{
			GameObject go = Prefab("IPMapStageIcon", typeof(Animator), typeof(SpriteRenderer), typeof(PolygonCollider2D));
			go.GetComponent<PolygonCollider2D>().SetPath(0, new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) });
			IPMapStageIcon icon = go.AddComponent<IPMapStageIcon>();
			Set(icon, "spriteNumber", StageNumber("Number", go.transform));
			Set(icon, "stars", new List<GameObject> { Node("Star1", go.transform), Node("Star2", go.transform), Node("Star3", go.transform) });
			Set(icon, "IconSets", Activator.CreateInstance(Field(icon, "IconSets").FieldType));
			Set(icon, "spriteRenderer", go.GetComponent<SpriteRenderer>());
			Set(icon, "clearIcon", Node("Clear", go.transform));
			Set(icon, "rewardParent", Node("Reward", go.transform));
			Set(icon, "rewardIcons", new AppRenderer[0]);
			// a first clear's effects: the icon's (with the stage's number, "num") and each new star's
			GameObject effect = Prefab("IconEffect");
			StageNumber("num", effect.transform);
			Set(icon, "iconEffectPrefab", effect);
			Set(icon, "starEffectPrefab", Prefab("StarEffect"));
			return go;
		}

		/// <summary>A stage number: two digits under "content", where SpriteNumber looks them up, with blank digit art.</summary>
		private static SpriteNumber StageNumber(string name, Transform parent)
		{
			SpriteNumber number = Node(name, parent).AddComponent<SpriteNumber>();
			Transform digits = Node("content", number.transform).transform;
			Sprite blank = BlankSprite();
			for (int i = 0; i < 2; i++) Node("Digit" + i, digits, typeof(SpriteRenderer), typeof(NumObject)).GetComponent<SpriteRenderer>().sprite = blank;
			number.NumSprite = new[] { blank, blank, blank, blank, blank, blank, blank, blank, blank, blank };
			return number;
		}

		// ---------------------------------------------------------------- card

		/// <summary>
		/// The card scene: its manager, the layouter with the header (the main card's and the party's layouts) and the bottom (the medal count
		/// and the buttons each view shows), the card area with its scroll view and the card node it copies for each card (a tap selects the card), and the return button.
		/// </summary>
		private static void BuildCard()
		{
			GameObject root = Inactive("Card", null);
			Node("Main Camera", root.transform).AddComponent<Camera>().gameObject.tag = "MainCamera";
			CardSceneManager manager = Node("CardSceneManager", root.transform).AddComponent<CardSceneManager>();
			Transform ui = Node("UI", root.transform, typeof(RectTransform), typeof(Canvas)).transform;
			CardSceneLayouter layouter = Node("Layouter", ui, typeof(RectTransform)).AddComponent<CardSceneLayouter>();
			CardHeadAreaViewer header = Node("Header", layouter.transform, typeof(RectTransform)).AddComponent<CardHeadAreaViewer>();
			Set(header, "m_LayoutPrefabs", new[] { ScenePrefab("CardMainLayout", CardMainLayout), ScenePrefab("CardPartyLayout", CardPartyLayout) });
			CardBottomAreaViewer bottom = Node("Bottom", layouter.transform, typeof(RectTransform)).AddComponent<CardBottomAreaViewer>();
			Set(bottom, "m_MedalPossessionNum", Node("MedalNum", bottom.transform, typeof(RectTransform)).AddComponent<Text>());
			// the bottom's buttons: the party (in the normal view), the series filter, the sort and the order
			ExclusionButton party = Button<ExclusionButton>("PartyButton", bottom.transform, b => manager.OnChangeToVillains);
			ExclusionButton filter = Button<ExclusionButton>("FilteringButton", bottom.transform, b => manager.OnClickFilteringButton);
			Set(bottom, "m_FilteringButton", Parts(filter.gameObject.AddComponent<CardFilteringButton>(), 2));
			ExclusionButton sort = Button<ExclusionButton>("SortButton", bottom.transform, b => manager.OnClickSortButton);
			ExclusionButton order = Button<ExclusionButton>("OrderButton", bottom.transform, b => manager.OnClickOrderButton);
			Set(bottom, "m_OrderButtonText", Node("Text", order.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(bottom, "m_ButtonLayouts", new[]
			{
				new CardBottomAreaViewer.ButtonLayout { m_ViewMode = CardSceneLayouter.ViewMode.Normal, m_ShowButtons = new[] { party, filter, sort, order }, m_HideButtons = new ExclusionButton[0] },
				new CardBottomAreaViewer.ButtonLayout { m_ViewMode = CardSceneLayouter.ViewMode.Vilalins, m_ShowButtons = new[] { filter, sort, order }, m_HideButtons = new[] { party } },
			});
			Set(layouter, "m_Header", header);
			Set(layouter, "m_Bottom", bottom);
			Set(manager, "m_Layout", layouter);

			CardAreaController area = Node("CardArea", ui, typeof(RectTransform)).AddComponent<CardAreaController>();
			TouchScrollRect scroll = Node("ScrollView", area.transform, typeof(RectTransform)).AddComponent<TouchScrollRect>();
			scroll.content = Node("Content", scroll.transform, typeof(RectTransform)).GetComponent<RectTransform>();
			Set(area, "m_CardScrollRect", scroll);
			Set(area, "m_FilterAndSortButtonText", Node("Text", sort.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(area, "m_CardNodeSrcMainPrefab", ScenePrefab("CardNodeMain", CardNode<CardIconMainListViewer>));
			Set(area, "m_CardNodeSrcVilalinsPrefab", ScenePrefab("CardNodeVillains", CardNode<CardIconVilalinsListViewer>));
			Button<ExclusionButton>("ReturnButton", ui, b => manager.OnReturn);
			root.SetActive(true);
		}

		/// <summary>The header's layout in the normal view: the main card (its picture, name, skill level and text, the stock) and its detail, skill page and sell buttons.</summary>
		private static GameObject CardMainLayout()
		{
			GameObject go = Prefab("CardMainLayout", typeof(RectTransform));
			CardMainViewer viewer = go.AddComponent<CardMainViewer>();
			// the sell button: the card trade (MedalButton), pushed (its close pops)
			Set(viewer, "m_CardSellButton", Transition<MedalButton>("CardSellButton", go.transform, TransitionButton.TransitionType.PushWindow));
			Parts(viewer, 1);
			Set(viewer, "m_CardImage", Node("Card", go.transform, typeof(RectTransform)).AddComponent<CardRenderer>());
			Set(viewer, "m_SkillLevelViewer", Parts(Node("SkillLevel", go.transform, typeof(RectTransform)).AddComponent<CardSkillLevelViewer>(), 1));
			Buttons(viewer);
			return go;
		}

		/// <summary>The header's layout in the party views: the party's four slots (each a card icon with the buttons its class names: a tap
		/// selects the slot for the card tapped next, or selects it and goes to the party change).</summary>
		private static GameObject CardPartyLayout()
		{
			GameObject go = Prefab("CardPartyLayout", typeof(RectTransform));
			PartyCardSelectViewer[] slots = new PartyCardSelectViewer[4];
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i] = Node("Party" + i, go.transform, typeof(RectTransform)).AddComponent<PartyCardSelectViewer>();
				Set(slots[i], "m_ViewPartyNo", i);
				Buttons(Parts(slots[i], 2));
			}
			Set(go.AddComponent<CardPartyViewer>(), "m_CardList", slots);
			return go;
		}

		/// <summary>A card node: CardSelectNode with its icon viewer (card image, back, marks) and the tap that selects it.</summary>
		private static GameObject CardNode<TViewer>() where TViewer : CardIconSelectableViewer
		{
			CardSelectNode node = Prefab("CardSelectNode", typeof(RectTransform)).AddComponent<CardSelectNode>();
			GameObject icon = Node("Icon", node.transform, typeof(RectTransform));
			TViewer viewer = Parts(icon.AddComponent<TViewer>(), 2);
			Set(viewer, "m_CardImage", Node("CardImage", icon.transform, typeof(RectTransform)).AddComponent<AppImage>());
			Set(viewer, "m_CardBackImage", Node("CardBack", icon.transform, typeof(RectTransform)).AddComponent<AppImage>());
			Set(node, "m_CardViewer", viewer);
			Set(node, "m_TouchGraphics", Button<ExclusionButton>("Touch", node.transform, b => node.OnSelected).GetComponent<Image>());
			return node.gameObject;
		}

		// ---------------------------------------------------------------- custom area

		/// <summary>The custom area (the garden): CustomMap with a location for each of its places in the master data (each with its parts' root and
		/// its parts' art) and the routes' parent.</summary>
		private static GameObject CustomArea()
		{
			GameObject go = Prefab("Map_Object_CustomArea");
			CustomMap map = go.AddComponent<CustomMap>();
			Transform objects = Node("Objects", go.transform).transform;
			List<MapLocationMasterData> locations = MapLocationMasterData.GetMasterDataByMapId(CustomMap.DEFAULT_ID) ?? new List<MapLocationMasterData>();
			for (int i = 0; i < locations.Count; i++)
			{
				CustomMapObjectLocation location = Node("Location" + locations[i].LocationId, objects).AddComponent<CustomMapObjectLocation>();
				location.transform.localPosition = new Vector3(i % 3 * 3f - 3f, i / 3 * 3f - 3f, 0f);
				Set(location, "_locationId", locations[i].LocationId);
				Set(location, "_partsRootObject", Node("Parts", location.transform));
				// the art of its parts and their blink marks, which the location loads by series and place, blank
				foreach (MapLocationObjectMasterData part in MapLocationObjectMasterData.GetMasterDataByType(locations[i].Type))
				{
					string parts = string.Format("parts_{0:D2}_{1:D2}_{2:D2}", locations[i].LocationId, part.TypeId, part.ColorId), blink = string.Format("Blink_{0:D2}_{1:D2}", locations[i].LocationId, part.TypeId);
					Engine.RegisterPrefab(string.Format("MapImage/_CustomArea/Custom_Map_Prefabs/{0:D2}/{1}", part.SeriesId, parts), () => Prefab(parts));
					Engine.RegisterPrefab(string.Format("MapImage/_CustomArea/Blink_Obj/{0:D2}/{1}", part.SeriesId, blink), () => Prefab(blink));
				}
			}
			Set(map, "_objectParent", objects);
			Set(map, "_routeParent", Node("Routes", go.transform).transform);
			return go;
		}
	}
}

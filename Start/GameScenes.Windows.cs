using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
	/// <summary>The popup windows (Prefabs/PopupWindow/&lt;name&gt;): each window class with the parts its code reads, list rows
	/// with their templates and each button wired to the handler the class names. Art blank, no layout.</summary>
	public static partial class GameScenes
	{
		private const string WINDOW_DIR = "Prefabs/PopupWindow/";

		/// <summary>Popup prefabs whose name is not their class, and windows with the parts their code reads.</summary>
		private static void RegisterWindowPrefabs()
		{
			// Prefabs/PopupWindow/<window class>: the window with its parts (the puzzle's windows stay blank here, the puzzle builds its own; its board check, a count and a close, is built here)
			foreach (Type t in typeof(PopupWindowBase).Assembly.GetTypes())
			{
				if (t.IsAbstract || !typeof(PopupWindowBase).IsAssignableFrom(t)) continue;
				Type window = t;
				bool puzzle = window.Name.StartsWith("Puzzle") && window != typeof(PuzzleTutorialWindow) && window != typeof(PuzzleBoardCheckWindow) || window == typeof(RecommendWindow) || window == typeof(InfinityPuzzleContinueWindow);
				Engine.RegisterPrefab(WINDOW_DIR + window.Name, () => puzzle ? PopupWindow(window) : Window(window));
			}
			// the SNS popup (SnsButton, ProfileWindow's help): the account link settings
			Engine.RegisterPrefab(WINDOW_DIR + "SNSBtnDescriptionWindow", () => Window(typeof(SNSLinkSettingWindow), "SNSBtnDescriptionWindow", window =>
			{
				// each link button with its label
				foreach (string name in new[] { "m_BNIDButton", "m_FacebookButton", "m_TwitterButton" })
				{
					GameObject button = Node(name.Substring(2), window.transform, typeof(Image));
					Node("Text", button.transform).AddComponent<Text>();
					Set(window, name, Button(button));
				}
			}));
			// the friend request's body text is set by its keyword (FriendRequestWindow.SetData)
			Engine.RegisterPrefab(WINDOW_DIR + "FriendRequestWindow", () => Window(typeof(FriendRequestWindow), null, window => ((Text)Get(window, "m_BodyText")).gameObject.AddComponent<SystemTextSetter>()));
			Engine.RegisterPrefab(WINDOW_DIR + "GachaConfirmWindow", () => Window(typeof(GachaConfirmWindow), null, window => Set(window, "m_ValueNode", ValueNode(window.transform, "Value", ValueChangeTypeByPurchase.DOWN))));
			Engine.RegisterPrefab(WINDOW_DIR + "PurchaseConfirmWindow", () => PurchaseWindow(typeof(PurchaseConfirmWindow)));
			Engine.RegisterPrefab(WINDOW_DIR + "PurchaseResultWindow", () => PurchaseWindow(typeof(PurchaseResultWindow)));
			Engine.RegisterPrefab(WINDOW_DIR + "ShopMainWindow", ShopMainWindow);
			Engine.RegisterPrefab(WINDOW_DIR + "MissionListWindow", MissionListWindow);
			// the card sorting: a skill type row's toggle on the row itself, where the window reads it; an order toggle for each order the
			// card list sorts by, one on at a time
			Engine.RegisterPrefab(WINDOW_DIR + "CardSortingWindow", () => Window(typeof(CardSortingWindow), null, window =>
			{
				CardSkillTypeToggleObject row = Prefab("CardSkillTypeToggleObject", typeof(RectTransform), typeof(Toggle)).AddComponent<CardSkillTypeToggleObject>();
				Set(row, "m_Toggle", row.GetComponent<Toggle>());
				Set(window, "m_SkillTypeObjectPrefab", Parts(row, 1).gameObject);
				ToggleGroupController orders = Parts(Node("ViewOrderGroup", window.transform, typeof(RectTransform)).AddComponent<ToggleGroupController>(), 1);
				foreach (CardSceneLayouter.ViewOrderSortType order in Enum.GetValues(typeof(CardSceneLayouter.ViewOrderSortType)))
				{
					if (order == CardSceneLayouter.ViewOrderSortType.None) continue;
					CardViewOrderToggleObject toggle = Node(order.ToString(), orders.transform, typeof(RectTransform), typeof(Toggle)).AddComponent<CardViewOrderToggleObject>();
					Toggle on = toggle.GetComponent<Toggle>();
					Set(toggle, "m_Toggle", on);
					toggle.ViewOrderSortType = order;
					on.group = (ToggleGroup)Get(orders, "m_ToggleGroup");
					orders.ToggleList.Add(on);
				}
				Set(window, "m_ViewOrderGroup", orders);
			}));
			// the card trade (MedalButton): a tab per mode (TradeType order: cards for medals, medals for cards) with its mark, and each mode's view
			// under the window, its parent: the shop's card view, and the sell view with its card row (a tap on the row checks it) and its trade button
			Engine.RegisterPrefab(WINDOW_DIR + "CardTradeNumSelectWindow", () => Window(typeof(CardTradeNumSelectWindow), null, window =>
			{
				CardToMedalNode row = Prefab("CardToMedalNode", typeof(RectTransform)).AddComponent<CardToMedalNode>();
				Set(row, "m_SpritePlates", new[] { BlankSprite(), BlankSprite() });
				Clicks(row.gameObject, row, "OnClickCheckmark", null);
				Buttons(Parts(row, 2));
				string[] modes = { "MedalChangeMode", "CardChangeMode" };
				Type[] kinds = { typeof(CardShopView), typeof(MedalShopView) };
				GameObject[] tabs = new GameObject[2], marks = new GameObject[2], areas = new GameObject[2];
				for (int i = 0; i < 2; i++)
				{
					tabs[i] = Clicks(Node(modes[i], window.transform, typeof(RectTransform)), window, "OnClick" + modes[i], null).gameObject;
					marks[i] = Node(modes[i] + "Active", window.transform);
					Component view = Node(kinds[i].Name, window.transform, typeof(RectTransform)).AddComponent(kinds[i]);
					Set(view, "m_Parent", window);
					if (i == 1) Set(view, "_nodePrefab", row.gameObject);
					Parts(view, 2);
					if (i == 1) Clicks(((Component)Get(view, "m_TradeButton")).gameObject, view, "OnCardSellTrade", null);
					Buttons(view);
					areas[i] = view.gameObject;
				}
				Set(window, "m_ModeTabObj", tabs);
				Set(window, "m_ModeActiveObj", marks);
				Set(window, "m_ModeDispArea", areas);
				Set(window, "m_CardShopView", areas[0]);
				Set(window, "m_MedalShopView", areas[1]);
			}));
			// its confirmation of a card's last copy traded: the buttons that send "stop" (0) and "OK" (1)
			Engine.RegisterPrefab(WINDOW_DIR + "CardTradeConfirmWindow", () => Window(typeof(CardTradeConfirmWindow), null, window =>
			{
				for (int i = 0; i < 2; i++) Clicks(Node(i == 0 ? "Cancel" : "OK", window.transform, typeof(RectTransform)), window, "OnClickButton", i);
			}));
			// the garden's parts list: its apply button and its node's button (the node's first child, a scroll button that selects it), as the custom map tutorial finds them
			Engine.RegisterPrefab(WINDOW_DIR + "CustomPartsListWindow", () => Window(typeof(CustomPartsListWindow), null, window =>
			{
				Set(window, "_applyButton", Tutorial(Node("ApplyButton", window.transform, typeof(RectTransform))));
				CustomPartsListNode node = Prefab("CustomPartsListNode", typeof(RectTransform)).AddComponent<CustomPartsListNode>();
				Set(node, "_button", Node("Button", node.transform, typeof(RectTransform), typeof(EventTrigger)).AddComponent<ScrollButton>());
				Clicks(((Component)Get(node, "_button")).gameObject, node, "OnClickNode", null);
				Buttons(Parts(node, 2));
				Set(window, "_originalNodePrefab", node.gameObject);
			}));
			// the main menu's buttons that are classes of their own: the friend list, the purchase history, the support and the opening
			Engine.RegisterPrefab(WINDOW_DIR + "MainMenuWindow", () => Window(typeof(MainMenuWindow), null, window =>
			{
				foreach (Type button in new[] { typeof(FriendButton), typeof(PurchaseHistoryButton), typeof(SupportButton) })
					Buttons(Node(button.Name, window.transform, typeof(RectTransform), typeof(EventTrigger)).AddComponent(button));
				// the opening played again: a copy of the title's opening, placed beside the window
				OpeningPlayButton opening = Button<OpeningPlayButton>("OpeningPlayButton", window.transform, b => b.OnClickOpeningPlay);
				Set(opening, "m_OpeningObject", Opening(Prefab("TitleOpeningObject")).gameObject);
				Set(opening, "m_RootObject", window.gameObject);
			}));
			// kinds with no class of their name: the class that reads what their opener sends
			// the full cache clear's result and the friend search's refusal (ExclusionButtonCacheClear, FriendListWindow): a message and its OK
			Engine.RegisterPrefab(WINDOW_DIR + "PopupNonTitleWindow", () => Window(typeof(OkWindow), "PopupNonTitleWindow"));
			// the card's skill page (CardMainViewer, CardDetailWindow): a title and its URL
			Engine.RegisterPrefab(WINDOW_DIR + "skillDetailWindow", () => Window(typeof(WebViewWindow), "skillDetailWindow"));
			// the support button's window (SupportButton) sends nothing: a window with its close button, the full cache clear and the help,
			// inquiry and terms pages (each pushed over it, so that closing the page comes back to it)
			Engine.RegisterPrefab(WINDOW_DIR + "SupportWindow", () => Window(typeof(PopupWindowBase), "SupportWindow", window =>
			{
				ExclusionButtonCacheClear clear = Node("CacheClearButton", window.transform, typeof(RectTransform), typeof(EventTrigger)).AddComponent<ExclusionButtonCacheClear>();
				Wire(clear, clear.OnCacheClear);
				Transition<SupportHelpButton>("SupportHelpButton", window.transform, TransitionButton.TransitionType.PushWindow);
				Transition<InquiryButton>("InquiryButton", window.transform, TransitionButton.TransitionType.PushWindow);
				Transition<TermsButton>("TermsButton", window.transform, TransitionButton.TransitionType.PushWindow);
			}));
		}

		/// <summary>A window of the class with the parts built by hand (before), then every other part its fields name (Parts), and its
		/// buttons wired (Buttons).</summary>
		private static GameObject Window(Type type, string name = null, Action<Component> before = null)
		{
			GameObject go = PopupWindow(type, name);
			Component window = go.GetComponent(type);
			if (before != null) before(window);
			Parts(window, 3);
			Buttons(window);
			return go;
		}

		/// <summary>A blank window of the class (named as its prefab) with the title and body texts every window has
		/// (MaintenanceWindow sizes its text through a LayoutElement).</summary>
		private static GameObject PopupWindow(Type window, string name = null)
		{
			GameObject go = Prefab(name ?? window.Name, typeof(RectTransform), window);
			Set(go.GetComponent(window), "m_TitleText", Node("Title", go.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(go.GetComponent(window), "m_BodyText", Node("Body", go.transform, typeof(RectTransform), typeof(LayoutElement)).AddComponent<Text>());
			return go;
		}

		/// <summary>Gives a component's empty serialized parts what their field's type says, as the prefab links them: a child object,
		/// transform or component (the game's own components get their parts too, depth levels down), a blank template asset for a
		/// field named as a prefab, the missing elements of a sized array, an empty list, a plain serializable object with its own
		/// parts; a scroll view gets its content, and a list its row templates (Rows).</summary>
		private static T Parts<T>(T c, int depth) where T : Component
		{
			Fill(c, c, depth);
			if (c is ScrollRect scroll && scroll.content == null) scroll.content = Node("Content", c.transform, typeof(RectTransform)).GetComponent<RectTransform>();
			if (c is EndlessList || c is HorizonEndlessList) Rows(c);
			Hand(c);
			return c;
		}

		private static void Fill(object target, Component c, int depth)
		{
			for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsInitOnly || f.IsNotSerialized) continue;
					Type ft = f.FieldType;
					object value = f.GetValue(target);
					string key = t.Name + "." + f.Name;
					bool template = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
					int sized = Array.IndexOf(SIZES, key);
					if (sized >= 0 && ft.IsArray && (value == null || ((Array)value).Length == 0)) f.SetValue(target, value = Array.CreateInstance(ft.GetElementType(), (int)SIZES[sized + 1]));
					if (sized >= 0 && ft.IsGenericType && (value ?? (value = Activator.CreateInstance(ft))) is System.Collections.IList list && list.Count == 0)
					{
						for (int i = 0; i < (int)SIZES[sized + 1]; i++) list.Add(Part(c, f.Name + i, ft.GetGenericArguments()[0], false, depth, key));
						f.SetValue(target, list);
					}
					if (value is Array items)
					{
						for (int i = 0; i < items.Length; i++)
							if (items.GetValue(i) as UnityEngine.Object == null && Part(c, f.Name + i, ft.GetElementType(), template, depth, key) is object part) items.SetValue(part, i);
						continue;
					}
					if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (value == null) f.SetValue(target, Activator.CreateInstance(ft)); }
					else if (typeof(UnityEngine.Object).IsAssignableFrom(ft)) { if (!(value as UnityEngine.Object) && Part(c, f.Name, ft, template, depth, key) is object part) f.SetValue(target, part); }
					else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(ft)
						&& !typeof(System.Collections.IEnumerable).IsAssignableFrom(ft))
					{
						// a plain serializable class: its parts hang under the component
						if (value == null) f.SetValue(target, value = Activator.CreateInstance(ft));
						if (depth > 0) Fill(value, c, depth - 1);
					}
				}
		}

		/// <summary>Arrays and lists of parts or blank art whose size the code takes for granted (Class.field, size).</summary>
		private static readonly object[] SIZES =
		{
			"OptionWindow._notifyButtonText", 2, "OptionWindow._notifyButtonImage", 2, "ProfileWindow.m_DecoObj", 2, "IpIconViewer.m_IpIcons", 1,
			"InfinityPuzzleTopCardItem._levelPrate", (int)CardDataDefine.Rarity.Max, "CardTradeWindow.m_TransCardPanels", 2, "CardTradeResultWindow.m_TransCardPanels", 2,
			"SNSLinkSettingWindow.m_ButtonSprite", 2, "FriendRankingEndlessListItem.rankingIconList", 4, "PointInsentiveWindow._TotalPointTxt", 2,
			"InfinityPuzzleResult._rankSprites", 4, "InfinityPuzzleTopRankingItem.bgSprites", 2, "InfinityPuzzleTopRankingItem.rankSprites", 4, "RewardItemArea.m_ResultGetItem", 4,
			"ExclusionImageSwitchButton._subImages", 1,
		};

		/// <summary>Objects whose kind the field does not say, row templates mostly (Class.field:class): the class's component on the object.</summary>
		private static readonly string[] TEMPLATES =
		{
			"InformationWindow._nodePrefab:InformationNode", "CardSeriesChoiceWindow.m_IconPrefab:SeriesIconNode",
			"CustomPartsListFilterWindow._checkBoxPrefab:CustomPartsFilterCheckBox", "CustomPartsSeriesFilterWindow._checkBoxPrefab:CustomPartsFilterCheckBox",
			"CustomPartsTypeFilterWindow._checkBoxPrefab:CustomPartsFilterCheckBox", "CustomPartsListWindow._originalNodePrefab:CustomPartsListNode",
			"PossessionCustomPartsListWindow._originalNodePrefab:CustomPartsListNode", "ItemsShopWindow.m_NodePrefab:ItemPurchaseNode", "LifePurchaseWindow.m_NodePrefab:LifePurchaseNode",
			"PinbatchDetailWindow.m_PinbatchIconPrefab:PinbatchNode", "PinbatchListWindow.m_PinbatchIconPrefab:PinbatchNode", "PurchaseHistoryWindow.m_NodePrefab:Text",
			"SoundSettingWindow.m_SoundSetting:SoundSetting", "StageDetailWindow.m_DropHeaderSrcPrefab:DropCompBoard", "StageDetailWindow.m_FriendHighScoreViewSrcPrefab:FriendHighScoreView",
			"StageDetailWindow._PointEventBoardPrefab:PointEventBoard",
			"WorldSelectWindow.m_WorldSelectListNodePrefab:WorldSelectListNode", "CardTradeWindow.m_CardIconNode:Image", "CardTradeResultWindow.m_CardIconNode:Image",
			"WorldListNode.m_StageNodeSrcPrefab:StageListNode", "CardShopView.m_CardShopNodePrefab:CardShopNode", "VillainsShopView.m_NodeSrcPrefab:VillainsItemShopNode",
			"PuzzleTutorialWindow.m_ContentPrefab:Text", "NextInsentiveView._Original:NextInsentiveObject",
			"DropEventPrepareWindow.m_DropCompBoard:DropEventBoard", "DropEventBoard.m_BoardInfoSrcPrefab:DropInfoBoard", "VillainsSupportMemberList.m_NodePrefab:SupportMemberNode",
			"InsentiveList._ClonePrefab:NextInsentiveObjectGain",
		};

		/// <summary>One part of the type: under the component, or a separate template asset for a prefab field; null for a kind
		/// the type does not say (an abstract component, an asset).</summary>
		private static object Part(Component owner, string name, Type type, bool template, int depth, string field)
		{
			if (type == typeof(Sprite)) return BlankSprite();
			// a number field gets the game's own number viewer, as the clear window's rows do
			if (type == typeof(NumberViewerBase)) type = typeof(NumberViewer);
			// another window is no part of this one
			if (typeof(PopupWindowBase).IsAssignableFrom(type)) return null;
			foreach (string row in TEMPLATES)
				if (row.StartsWith(field + ":"))
				{
					GameObject node = template ? Prefab(name, typeof(RectTransform)) : Node(name, owner.transform, typeof(RectTransform));
					Type kind = typeof(PopupWindowBase).Assembly.GetType(row.Substring(field.Length + 1)) ?? typeof(Text).Assembly.GetType("UnityEngine.UI." + row.Substring(field.Length + 1));
					Component part = node.AddComponent(kind);
					if (kind.Assembly == typeof(PopupWindowBase).Assembly) Buttons(Parts(part, 2));
					return type.IsInstanceOfType(part) ? (object)part : node;
				}
			if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform) && (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || depth <= 0)) return null;
			GameObject go = template ? Prefab(name, typeof(RectTransform)) : Node(name, owner.transform, typeof(RectTransform));
			if (type == typeof(GameObject)) return go;
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
			if (typeof(ExclusionButton).IsAssignableFrom(type)) go.AddComponent<EventTrigger>();
			Component added = go.GetComponent(type) ?? go.AddComponent(type);
			if (type.Assembly == typeof(PopupWindowBase).Assembly) { Parts(added, depth - 1); Buttons(added); }
			else if (added is ScrollRect) Parts(added, 0);
			return added;
		}

		/// <summary>An endless list's row template, a child of its content that the list hides and copies for each row: the row class that
		/// the list's name gives (XEndlessList: XEndlessListItem or XEndlessItem), or the rows a list names by hand.</summary>
		private static void Rows(Component list)
		{
			if (Get(list, "content") == null) Set(list, "content", list.GetComponent<RectTransform>());
			Transform content = (Transform)Get(list, "content");
			string prefix = list.GetType().Name.Replace("EndlessList", "");
			Type[] rows = list is MailEndlessList ? new[] { typeof(PresentEndlessItem), typeof(PresentReceivedEndlessItem) }
				: list is RankingFriendEndlessList ? new[] { typeof(FriendRankingEndlessListItem) }
				: new[] { typeof(EndlessList).Assembly.GetType(prefix + "EndlessListItem") ?? typeof(EndlessList).Assembly.GetType(prefix + "EndlessItem") };
			if (rows[0] == null) return;
			List<GameObject> templates = new List<GameObject>();
			foreach (Type row in rows)
			{
				GameObject go = Node(row.Name, content, typeof(RectTransform));
				Component item = go.AddComponent(row);
				Parts(item, 2);
				// the row's "get" button (a friend row's request, accept or heart button) sends the row's click to the list
				foreach (string field in new[] { "btnGet", "positiveBtn" })
					if (Has(item, field)?.GetValue(item) is UnityEngine.Object o && o) Wire(Button(o as GameObject ?? ((Component)o).gameObject), ((EndlessListItem)item).OnClickItem);
				// a stage row has no such button: the row itself takes the tap
				if (item is StageSelectEndlessListItem stage) Wire(Button(go), stage.OnClickItem);
				Buttons(item);
				templates.Add(go);
			}
			if (list is EndlessMultiItemsList) Set(list, "itemPrefabList", templates);
			Set(list, "itemPrefab", templates[0]);
		}

		/// <summary>Wires each handler of the component's class (a public method named On... with no argument) to its button: the button field of the same name (m_YesButton: OnYes, _buttonClose: OnClose, btnHistoryList:
		/// OnClick_HistoryList) or the one named by hand (BUTTONS), else a button of its own named after it; handlers wired by hand
		/// (Hand) are left as they are. A button class's own handler is its click.</summary>
		private static void Buttons(Component c)
		{
			if (c is ExclusionButton self)
			{
				// a button class's own handler (TransitionButton.OnTransition, FriendButton.OnTransition...)
				MethodInfo own = self.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name.StartsWith("On") && m.GetParameters().Length == 0
					&& m.ReturnType == typeof(void) && typeof(ExclusionButton).IsAssignableFrom(m.DeclaringType) && m.DeclaringType != typeof(ExclusionButton) && m.DeclaringType != typeof(PopupButton));
				if (own != null && !s_WiredButtons.Contains(self)) Wire(self, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), self, own));
				return;
			}
			Type stop = c is PopupWindowBase ? typeof(PopupWindowBase) : c is EndlessListItem ? typeof(EndlessListItem) : typeof(MonoBehaviour);
			List<MethodInfo> handlers = new List<MethodInfo>();
			bool any = false;
			for (Type t = c.GetType(); t != stop && t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (!m.Name.StartsWith("On") || m.Name == "OnDestroy" || m.ReturnType != typeof(void) || m.GetParameters().Length != 0 || m.GetBaseDefinition().DeclaringType != t) continue;
					any = true;
					if (!s_Wired.Contains(new KeyValuePair<Component, string>(c, m.Name))) handlers.Add(m);
				}
			// a window whose class names no handler, or whose handlers do not close it, has the close button every window has
			if (c is PopupWindowBase && (!any || Array.IndexOf(UNCLOSED, c.GetType()) >= 0)) handlers.Add(typeof(PopupWindowBase).GetMethod("OnClieckdCloseAndDestroy"));
			foreach (MethodInfo m in handlers)
			{
				// a lone handler's button is the one field named just "button"
				string key = Key(m.Name, "On", "Click", "ed", "_");
				ExclusionButton button = null;
				for (Type ft = c.GetType(); button == null && ft != null && ft != typeof(MonoBehaviour); ft = ft.BaseType)
					foreach (FieldInfo f in ft.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
						if ((f.FieldType == typeof(GameObject) || typeof(ExclusionButton).IsAssignableFrom(f.FieldType)) && f.GetValue(c) is UnityEngine.Object o && o
							&& (Key(f.Name, "m_", "_") == key || Key(f.Name, "m_", "_") == "" && handlers.Count == 1 || Array.IndexOf(BUTTONS, ft.Name + "." + f.Name + ":" + m.Name) >= 0))
						{ button = Button(o as GameObject ?? ((Component)o).gameObject); break; }
				if (button != null && s_WiredButtons.Contains(button)) continue;
				Wire(button ?? Button(Node(m.Name, c.transform, typeof(RectTransform))), (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), c, m));
			}
		}

		/// <summary>Buttons whose handler is not named after them (Class.field:Handler).</summary>
		private static readonly string[] BUTTONS =
		{
			"SNSLinkSettingWindow.m_BNIDButton:OnBNIDLink", "SNSLinkSettingWindow.m_FacebookButton:OnFacebookLink", "SNSLinkSettingWindow.m_TwitterButton:OnTwitterLink",
			"OptionWindow.m_BNIDButton:OnBNIDLink", "OptionWindow.m_FacebookButton:OnFacebookLink", "OptionWindow.m_TwitterButton:OnTwitterLink", "OptionWindow._notifyButton:OnChange",
			"StageListNode.m_Button:OnSelectPlayStage", "WorldListNode.worldSelectUpButton:OnClick_UpWorldStage", "WorldListNode.worldSelectDownButton:OnClick_DownWorldStage",
			"ProfileWindow.m_NameEditButton:OnChangeName", "ProfileWindow.m_FriendButton:OnClickFriendRequest", "NameChangeWindow.m_CancelButton:OnClose",
			"CardShopNode.m_ExchangeButton:OnClickButton",
		};

		/// <summary>Windows with handlers of their own, none of which closes the window.</summary>
		private static readonly Type[] UNCLOSED = { typeof(PointEventTop), typeof(EventRankingWindow), typeof(PointItemExchangeConfirmWindow) };

		/// <summary>Parts whose handler takes an argument or whose event is not a button's, wired by hand.</summary>
		private static void Hand(Component c)
		{
			switch (c)
			{
				case CustomMapTutorialWindow guide:
					// the guide's close button beside its skip
					Wire(Button(Node("CloseButton", guide.transform, typeof(RectTransform))), guide.OnClieckdCloseAndDestroy);
					break;
				case InformationWindow info:
					// the tabs in InfoType order
					ExclusionButton[] tabs = (ExclusionButton[])Get(info, "_TabScript");
					string[] tabHandlers = { "OnClickAllButton", "OnClickEventButton", "OnClickMaintenanceButton" };
					for (int i = 0; i < tabs.Length; i++) Clicks(tabs[i].gameObject, info, tabHandlers[i], null);
					break;
				case FriendListWindow friends:
					// the tabs in FriendStatus order, each passing its highlight
					List<GameObject> lit = (List<GameObject>)Get(friends, "popupBtnsActiveImgObj");
					foreach (string tab in new[] { "AllFriendsList", "SNSList", "WaitList", "InApplyList" })
					{
						GameObject active = Node(tab + "Active", friends.transform, typeof(RectTransform));
						active.SetActive(false);
						lit.Add(active);
						Clicks(Node(tab, friends.transform, typeof(RectTransform)), friends, "OnClick_" + tab, active);
					}
					break;
				case EventRewardWindow reward:
					// a tab per reward list (GetEventRewardList's index)
					for (int i = 0; i < 2; i++) Clicks(Node("Tab" + i, reward.transform, typeof(RectTransform)), reward, "OnClickTab", i);
					break;
				case SoundSettingWindow soundWindow:
					// the settings are a template that Open copies under m_Sound, not a part of the window
					((GameObject)Get(soundWindow, "m_SoundSetting")).transform.SetParent(null, false);
					break;
				case PinbatchDetailWindow pinDetail:
					// the set button and the close, whose handlers are named without On
					Wire((ExclusionButton)Get(pinDetail, "m_PinbatchSetBtn"), pinDetail.SetPinbatch);
					Wire(Button(Node("CloseButton", pinDetail.transform, typeof(RectTransform))), pinDetail.Close);
					break;
				case PinbatchListWindow pinList:
					Wire(Button(Node("CloseButton", pinList.transform, typeof(RectTransform))), pinList.Close);
					break;
				case EventRankingSortingWindow sorting:
					// the view toggles in ViewType order, one on at a time, each reporting its change
					ToggleGroup group = sorting.gameObject.AddComponent<ToggleGroup>();
					foreach (Toggle toggle in (Toggle[])Get(sorting, "m_Toggles"))
					{
						toggle.group = group;
						toggle.onValueChanged.AddListener(sorting.OnChangeValue);
					}
					break;
				case InfinityPuzzleResult infinityResult:
					// its next button, of the data transfer button's class by its field, calls the result's OnNext, not the data transfer
					Wire((ExclusionButton)Get(infinityResult, "_buttonNext"), infinityResult.OnNext);
					break;
				case SupportMemberNode member:
					// a support member's row is its own button, which chooses the member; its request button asks for friendship, its card's
					// detail has a button of its own
					Wire(member, member.OnSelectedMember);
					Wire((ExclusionButton)Get(member, "m_RequestButton"), member.OnFriendRequest);
					Wire(Button(Node("OnShowCardDetail", member.transform, typeof(RectTransform))), member.OnShowCardDetail);
					break;
				case VillainsPrepareWindow villains:
					// the bottom area of each mode (Mode order): the support member list with its rows, the party with the chosen member
					Set(villains, "m_BottomAreaPrefabs", Array.ConvertAll(new[] { typeof(VillainsSupportMemberList), typeof(PartyConfirmView) }, area =>
					{
						GameObject go = Prefab(area.Name, typeof(RectTransform));
						Buttons(Parts(go.AddComponent(area), 2));
						return go;
					}));
					break;
				case HttpRetryWindow retry:
					// with no retry only its OK shows: the no-callback's button (PromptRetryOnly puts the retry there)
					Wire((ExclusionButton)Get(retry, "m_OkButton"), retry.OnNo);
					break;
				case RewardItemArea rewardArea:
					// the prefab holds its areas and reward slots off: Init switches on its reward type's area and the slots its rewards fill
					foreach (string field in new[] { "m_DropArea", "m_IpStarArea", "m_IpPuzzleArea", "m_PointArea", "m_InfinityArea", "m_InfinityRankingArea", "m_GetRewardItem", "m_CardArea", "m_Pinbatch", "m_Parts" })
						if (Get(rewardArea, field) is UnityEngine.Object area && area) (area as GameObject ?? ((Component)area).gameObject).SetActive(false);
					foreach (ResultGetItem slot in (ResultGetItem[])Get(rewardArea, "m_ResultGetItem")) slot.gameObject.SetActive(false);
					// its numbers (the areas' counts, the card's count, the pin badge's level), each with its text, shown up to seven digits
					foreach (TextNumberViewer number in rewardArea.GetComponentsInChildren<TextNumberViewer>(true)) Set(Parts(number, 1), "m_MaxDigit", 7);
					// each slot holds its labels: the card's renderer, name and count, the pin badge's name and level, the part's count
					foreach (string[] slot in new[] { new[] { "m_CardArea", "m_CardRenderer", "m_CardName", "m_CardNum" }, new[] { "m_Pinbatch", "m_PinbatchName", "m_PinbatchLevel" }, new[] { "m_Parts", "m_PartsCount" } })
					{
						object place = Get(rewardArea, slot[0]);
						foreach (string label in slot.Skip(1)) ((Component)Get(rewardArea, label)).transform.SetParent((place as GameObject ?? ((Component)place).gameObject).transform, false);
					}
					break;
				case RewardTextArea textArea:
					// and each area's friend and self titles, of which Init switches on its list's
					foreach (string field in new[] { "m_TitleFriend", "m_TitleSelf" }) ((GameObject)Get(textArea, field)).SetActive(false);
					break;
				case NextInsentiveView next:
					// the point event's next rewards, laid out in a row
					next.gameObject.AddComponent<HorizontalLayoutGroup>();
					break;
				case ExchangeList exchange:
					// its row template: an exchange offer, whose button exchanges it
					PointExchangeItem offer = Parts(((GameObject)Get(exchange, "_ClonePrefab")).AddComponent<PointExchangeItem>(), 2);
					Clicks((GameObject)Get(offer, "_BtnExchange"), offer, "DoExchange", null);
					break;
				case NameChangeWindow name:
					((InputField)Get(name, "m_NameInputField")).onValueChanged.AddListener(name.OnCheckTextFormat);
					break;
				case StageDetailWindow detail:
					// the target score's text sits in its area, which a stage with no score target hides
					((Text)Get(detail, "m_TargetScoreText")).transform.SetParent(((GameObject)Get(detail, "m_TargetScoreAreaParent")).transform, false);
					break;
				case LifePurchaseConfirmWindow life:
					// the gems after the purchase sit on a row of their own, hidden when the gems are short
					((Text)Get(life, "m_GemAfter")).transform.SetParent(Node("GemAfterRow", life.transform, typeof(RectTransform)).transform, false);
					break;
				case ShopMainWindow shop:
					// a tab per view (ViewMode order: item, gem, card), each view under its own place
					Transform[] places = (Transform[])Get(shop, "m_ViewParents");
					ExclusionButton[] shopTabs = (ExclusionButton[])Get(shop, "m_TabButtons");
					Component[] views = { (Component)Get(shop, "m_ItemShopView"), (Component)Get(shop, "m_GemShopView"), (Component)Get(shop, "m_CardShopView") };
					for (int i = 0; i < places.Length; i++)
					{
						views[i].transform.SetParent(places[i], false);
						Clicks(shopTabs[i].gameObject, shop, "OnChangeViewMode", i);
					}
					break;
				case DropCompBoard drop:
					// the board's slide in and out over its curve's last key
					Set(drop, "m_MoveCurve", AnimationCurve.EaseInOut(0f, 0f, 0.3f, 1f));
					break;
				case SoundSetting sound:
					// ten volume steps (its code and comments count ten); the volume sliders, and the buttons a step up and down
					Set(sound, "m_StageNum", 10);
					((Slider)Get(sound, "m_BgmSlider")).onValueChanged.AddListener(sound.OnBGMVolumeChange);
					((Slider)Get(sound, "m_SeSlider")).onValueChanged.AddListener(sound.OnSEVolumeChange);
					foreach (string kind in new[] { "BGM", "SE" })
						foreach (int step in new[] { 1, -1 })
							Clicks(Node(kind + (step > 0 ? "Up" : "Down"), sound.transform, typeof(RectTransform)), sound, "OnChange" + kind, step);
					break;
			}
		}

		/// <summary>A name as buttons and handlers share it: without its leading parts and "button"/"btn", in lower case.</summary>
		private static string Key(string name, params string[] heads)
		{
			foreach (string head in heads) if (name.StartsWith(head)) name = name.Substring(head.Length);
			return name.ToLowerInvariant().Replace("button", "").Replace("btn", "").Replace("_", "");
		}

		/// <summary>The object's button (a popup button, with its event trigger, where it has none).</summary>
		private static ExclusionButton Button(GameObject go)
		{
			if (go.GetComponent<ExclusionButton>() is ExclusionButton button) return button;
			if (go.GetComponent<EventTrigger>() == null) go.AddComponent<EventTrigger>();
			return go.AddComponent<PopupButton>();
		}

		/// <summary>A button whose click calls a handler with an argument, as the prefab's click event passes it.</summary>
		private static ExclusionButton Clicks(GameObject go, Component target, string handler, object arg)
		{
			s_Wired.Add(new KeyValuePair<Component, string>(target, handler));
			Call call = go.AddComponent<Call>();
			call.Target = target;
			call.Method = handler;
			if (arg is UnityEngine.Object o) call.Arg = o; else if (arg != null) call.Number = Convert.ToInt32(arg);
			ExclusionButton button = Button(go);
			Wire(button, call.Invoke);
			return button;
		}

		/// <summary>A button's click event wired to its handler (Clicks), the button kept as wired.</summary>
		private static void Wire(ExclusionButton button, UnityEngine.Events.UnityAction handler)
		{
			Clicks(button, handler);
			s_WiredButtons.Add(button);
		}

		private static readonly HashSet<ExclusionButton> s_WiredButtons = new HashSet<ExclusionButton>();

		/// <summary>The handlers wired by hand (a component and its method's name).</summary>
		private static readonly HashSet<KeyValuePair<Component, string>> s_Wired = new HashSet<KeyValuePair<Component, string>>();

		/// <summary>A click event's call with its argument (an object or a number), as the editor keeps it.</summary>
		public sealed class Call : MonoBehaviour
		{
			public Component Target;
			public string Method;
			public UnityEngine.Object Arg;
			public int Number;

			public void Invoke()
			{
				MethodInfo m = Target.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.Public);
				Type p = m.GetParameters().Length > 0 ? m.GetParameters()[0].ParameterType : null;
				m.Invoke(Target, p == null ? null : new object[] { p == typeof(int) ? Number : p == typeof(bool) ? (object)(Number != 0) : Arg });
			}
		}

		private static FieldInfo Has(object target, string field)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
				if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
			return null;
		}

		/// <summary>The shop: its item view with the shovel, pickel and heart offers (each a button with its grey cover, its price and count); its other parts
		/// and tabs as Parts and Hand give them.</summary>
		private static GameObject ShopMainWindow()
		{
			return Window(typeof(ShopMainWindow), null, window =>
			{
				GameObject view = Node("ItemShopView", window.transform, typeof(RectTransform));
				ItemShopView itemView = view.AddComponent<ItemShopView>();
				foreach (string offer in new[] { "shovel", "pickel", "heart" })
				{
					ExclusionButton button = Node(offer + "Button", view.transform, typeof(RectTransform), typeof(EventTrigger)).AddComponent<ExclusionButton>();
					Set(itemView, "_" + offer + "Button", button);
					Set(itemView, "_" + offer + "Gray", Node(offer + "Gray", view.transform));
					// its price, and the count an offer holds (the heart's on a label of its own)
					Set(itemView, "_" + offer + "Value", Node(offer + "Value", view.transform, typeof(RectTransform)).AddComponent<NumberViewer>());
					Set(itemView, offer == "heart" ? "m_LifePurchaseValue" : "_" + offer + "Number", Node(offer + "Number", view.transform, typeof(RectTransform)).AddComponent<Text>());
					MethodInfo click = typeof(ItemShopView).GetMethod("OnClick" + char.ToUpper(offer[0]) + offer.Substring(1));
					Wire(button, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), itemView, click));
				}
				Set(window, "m_ItemShopView", itemView);
			});
		}

		/// <summary>A purchase's confirmation or result: its labels and the balances that go down and up.</summary>
		private static GameObject PurchaseWindow(Type type)
		{
			return Window(type, null, window =>
			{
				Set(window, "m_Title", Node("PurchaseTitle", window.transform, typeof(RectTransform)).AddComponent<Text>());
				Set(window, "m_PurchaseLabel", Node("PurchaseLabel", window.transform, typeof(RectTransform)).AddComponent<Text>());
				Set(window, "m_UpNode", ValueNode(window.transform, "Up", type == typeof(PurchaseResultWindow) ? ValueChangeTypeByPurchase.RESULT : ValueChangeTypeByPurchase.UP));
				if (type == typeof(PurchaseConfirmWindow)) Set(window, "m_DownNode", ValueNode(window.transform, "Down", ValueChangeTypeByPurchase.DOWN));
			});
		}

		/// <summary>One side of a purchase: its icon and the balance before and after.</summary>
		private static ValueChangeNodeByPurchase ValueNode(Transform parent, string name, ValueChangeTypeByPurchase type)
		{
			GameObject go = Node(name, parent, typeof(RectTransform));
			ValueChangeNodeByPurchase node = go.AddComponent<ValueChangeNodeByPurchase>();
			Set(node, "m_Icon", Node("Icon", go.transform, typeof(RectTransform)).AddComponent<Image>());
			foreach (string field in new[] { "m_Before", "m_After", "m_AfterLack" }) Set(node, field, Node(field.Substring(2), go.transform, typeof(RectTransform)).AddComponent<Text>());
			Set(node, "m_type", type);
			return node;
		}

		/// <summary>The mission list: its three tabs (each passing its highlight), the "receive all" button, the solved/unsolved switch (passing its label), the list with its row.</summary>
		private static GameObject MissionListWindow()
		{
			return Window(typeof(MissionListWindow), null, window =>
			{
				List<GameObject> tabs = new List<GameObject>();
				foreach (string tab in new[] { "Daily", "Weekly", "Achievement" })
				{
					GameObject active = Node(tab + "Active", window.transform);
					tabs.Add(active);
					Clicks(Node(tab, window.transform, typeof(RectTransform)), window, "OnClick_" + tab, active);
				}
				Set(window, "ActiveBtns", tabs);
				Set(window, "m_btnGetAll", Node("GetAll", window.transform, typeof(RectTransform)));
				Clicks((GameObject)Get(window, "m_btnGetAll"), window, "OnClick_AllRewardItemGet", null);
				GameObject solved = Node("UnsolvedAndResolved", window.transform, typeof(RectTransform));
				Clicks(solved, window, "OnClick_UnsolvedAndResolved", Node("Text", solved.transform).AddComponent<Text>());
			});
		}
	}
}

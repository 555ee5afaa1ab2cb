using System;
using UnityEngine;

namespace Start
{
	/// <summary>The Puzzle scene (Puzzle, VillainsPuzzle, InfinityPuzzle): the managers, the views they look up, the factories and their blank prefabs.</summary>
	public static partial class GameScenes
	{
		/// <summary>The prefabs the puzzle scene loads by path.</summary>
		private static void RegisterPuzzlePrefabs()
		{
			// the mission boards (MissionBoardLoader: Prefabs/Mission/<class>)
			foreach (Type t in typeof(MissionBoard).Assembly.GetTypes())
			{
				if (t.IsAbstract || !typeof(MissionBoard).IsAssignableFrom(t)) continue;
				Type board = t;
				Engine.RegisterPrefab("Prefabs/Mission/" + board.Name, () => { GameObject go = Prefab(board.Name, typeof(RectTransform)); Fill(go.AddComponent(board), 2); return go; });
			}
			// the characters' resource sets (CharaResourceSet: Charactor/CharaNNNN; 1 is the main character's fallback) with blank art
			foreach (int chara in new[] { 1, 1001, 1002, 1003, 1004, 1005, 1006, 1007, 1008, 1009, 1010 })
			{
				string name = string.Format(CharaResourceSet.PREFAB_NAME, chara);
				Engine.RegisterPrefab("Charactor/" + name, () =>
				{
					GameObject go = Prefab(name);
					CharaResourceSet set = go.AddComponent<CharaResourceSet>();
					// the skill's effect on each target: it runs the skill on the targets part way through
					GameObject exec = Node("SkillExec", go.transform);
					Fill(exec.AddComponent<SkillEffectAnimator>(), 1);
					Set(set, "m_SkillExecSrcPrefab", exec);
					return go;
				});
			}
			// the button press settings every ExclusionButton reads (no press effects)
			// the non-event clear window: a prefab of the clear window class under its own name
			Engine.RegisterPrefab("Prefabs/PopupWindow/PuzzleClearNonEventWindow", () => { GameObject go = Prefab("PuzzleClearNonEventWindow", typeof(PuzzleClearWindow));
				// the stars' effect (blank) of a window without and with the event header
				Set(go.GetComponent<PuzzleClearWindow>(), "m_ClearStarOnPrefab", new[] { Prefab("ClearStarOn", typeof(ClearStarOnAnimation)), Prefab("ClearStarOnEvent", typeof(ClearStarOnAnimation)) });
				return go; });
			// the continue window with its mission board place, messages and texts
			Engine.RegisterPrefab("Prefabs/PopupWindow/PuzzleContinueWindow", () => { GameObject go = Prefab("PuzzleContinueWindow");
				PuzzleContinueWindow window = go.AddComponent<PuzzleContinueWindow>();
				// the failure effects: [0] moves extended, [1] unused, [2] bomb extended
				Set(window, "m_FaileContinueObjects", new[] { Node("TurnFx", go.transform), Node("Fx1", go.transform), Node("BombFx", go.transform) });
				Fill(window, 1);
				return go;
			});
		}

		private static void BuildPuzzle()
		{
			GameObject root = Inactive("Puzzle", null);
			Node("Main Camera", root.transform).AddComponent<Camera>().gameObject.tag = "MainCamera";
			// prefabs the scene's tables point at, kept inactive under the scene
			Transform prefabs = Inactive("Prefabs", root.transform).transform;

			// the board: factories with one prefab (or class) per board bit
			BoardFactory boards = Node("BoardFactory", root.transform).AddComponent<BoardFactory>();
			System.Collections.Generic.List<FactoryActivateData> boardTable = new System.Collections.Generic.List<FactoryActivateData>();
			System.Collections.Generic.List<FactoryObjectData> pieceTable = new System.Collections.Generic.List<FactoryObjectData>();
			foreach (PuzzleSetting.BoardBitType bit in Enum.GetValues(typeof(PuzzleSetting.BoardBitType)))
			{
				Type board = typeof(BaseBoard).Assembly.GetType(bit + "Board");
				if (board != null && typeof(BaseBoard).IsAssignableFrom(board))
				{
					FactoryActivateData data = new FactoryActivateData();
					Set(data, "m_ClassTypeName", board.Name);
					Set(data, "m_BoardBit", bit);
					Set(data, "m_SrcPrefab", Node(board.Name, prefabs));
					boardTable.Add(data);
				}
				Type piece = typeof(BasePiece).Assembly.GetType(bit + "Piece");
				if (piece != null && typeof(BasePiece).IsAssignableFrom(piece) && !piece.IsAbstract)
				{
					pieceTable.Add(BoardObjectPrefab(bit, piece, prefabs));
				}
			}
			Set(boards, "m_prefabTable", boardTable.ToArray());
			// gimmicks: bit name without its number + "Gimic" (Grass1 -> GrassGimic)
			System.Collections.Generic.List<FactoryObjectData> gimicTable = new System.Collections.Generic.List<FactoryObjectData>();
			foreach (PuzzleSetting.BoardBitType bit in Enum.GetValues(typeof(PuzzleSetting.BoardBitType)))
			{
				if ((int)bit < PuzzleSetting.BOARD_CATEGORY_GIMIC || (int)bit >= PuzzleSetting.BOARD_CATEGORY_BOARD) continue;
				Type gimic = typeof(BaseGimic).Assembly.GetType(bit.ToString().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '_') + "Gimic");
				if (gimic == null || !typeof(BaseGimic).IsAssignableFrom(gimic) || gimic.IsAbstract) continue;
				gimicTable.Add(BoardObjectPrefab(bit, gimic, prefabs));
			}
			Set(Inactive("GimicFactory", root.transform).AddComponent<GimicFactory>(), "m_prefabTable", gimicTable.ToArray());
			Set(Inactive("PieceFactory", root.transform).AddComponent<PieceFactory>(), "m_prefabTable", pieceTable.ToArray());

			// the item buttons in PuzzleItemView.ItemType order: rod, shovel, skill max
			GameObject itemView = Node("PuzzleItemView", root.transform);
			PuzzleItemButton[] itemButtons = { Node("WandButton", itemView.transform, typeof(UnityEngine.UI.Image)).AddComponent<WandUsedButton>(),
				Node("RemoveButton", itemView.transform, typeof(UnityEngine.UI.Image)).AddComponent<RemoveUsedButton>(), Node("SkillMaxButton", itemView.transform, typeof(UnityEngine.UI.Image)).AddComponent<SkillMaxUsedButton>() };
			foreach (PuzzleItemButton button in itemButtons) Fill(button, 1);
			Set(itemView.AddComponent<PuzzleItemView>(), "m_ItemButtons", itemButtons);
			foreach (Type t in new[] { typeof(PuzzleAnimeDataList), typeof(BoardFrameCreator), typeof(HintView), typeof(ScoreView), typeof(MoveView), typeof(ComboView),
				typeof(MissionView), typeof(ScoreUpView), typeof(SkillFadeImage) })
				Fill(Node(t.Name, root.transform).AddComponent(t), 2);

			// the effects the turn waits on: the skill piece's flight from the gauge
			PuzzleAnimeDataList animeData = root.transform.Find("PuzzleAnimeDataList").GetComponent<PuzzleAnimeDataList>();
			GameObject skillPieceGenerate = Node("SkillPieceGenerate", prefabs);
			Fill(skillPieceGenerate.AddComponent<SkillPieceCreateAnimator>(), 1);
			Set(Get(animeData, "m_EffectPrefabList"), "m_PrefabList", new[] { new PieceEffectPrefabList.EffectPrefabData { m_Id = PieceEffectPrefabList.Ids.SkillPieceGenerate, m_Prefab = skillPieceGenerate } });

			// the skill-ready glows the UI manager instantiates
			SkillAnimeData skill = (SkillAnimeData)Get(animeData, "m_SkillAnimeData");
			foreach (string name in new[] { "m_SkillReadySideSrcPrefab", "m_SkillReadyOnCardSrcPrefab" })
				Set(skill, name, Node(name, prefabs, typeof(Animator), typeof(SkillReadyAnimator)));

			ScoreView scoreView = root.transform.Find("ScoreView").GetComponent<ScoreView>();
			NumberViewer scoreNumber = Node("Number", scoreView.transform).AddComponent<NumberViewer>();
			Fill(scoreNumber, 1);
			Set(scoreView, "m_Number", scoreNumber);
			ScoreGauge gauge = scoreView.GetComponentInChildren<ScoreGauge>(true);
			Set(gauge, "m_Targets", new[] { Node("Target0", gauge.transform).AddComponent<UnityEngine.UI.Image>(), Node("Target1", gauge.transform).AddComponent<UnityEngine.UI.Image>(), Node("Target2", gauge.transform).AddComponent<UnityEngine.UI.Image>() });

			GameObject uiNode = Node("PuzzleUIManager", root.transform);
			PuzzleUIManager ui = uiNode.AddComponent<PuzzleUIManager>();
			// the board's background, drawn once into a texture through its own camera
			Set(ui, "m_HideObject", new GameObject[0]);
			Set(ui, "m_Back2DSynthObject", Node("Back2DSynth", uiNode.transform, typeof(RectTransform), typeof(UnityEngine.UI.RawImage)));
			Set(ui, "m_BackImageCamera", Node("BackImageCamera", uiNode.transform).AddComponent<Camera>());
			Fill(ui, 1, "m_PartyView", "m_CharaViewArea", "m_CardTouchButton", "m_OptionButton", "obstacleGauge");

			PuzzleBoardManager boardManager = Node("PuzzleBoardManager", root.transform).AddComponent<PuzzleBoardManager>();
			// the glow on a tapped skill piece: one half-second state the skill waits through
			Animator skillReadyStart = Node("SkillReadyStart", prefabs).AddComponent<Animator>();
			skillReadyStart.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip { name = "SkillReadyStart", length = 0.5f });
			Set(boardManager, "_skillReadyStartAnimatorPrefab", skillReadyStart);
			Node("PuzzleCharaManager", root.transform).AddComponent<PuzzleCharaManager>();
			PuzzleManager manager = Node("PuzzleManager", root.transform).AddComponent<PuzzleManager>();
			// the clear and finish logos (blank, no animation: the result follows at once)
			Set(manager, "m_ClearLogo", Node("ClearLogo", prefabs));
			Set(manager, "m_FinishLogo", Node("FinishLogo", prefabs));
			root.transform.Find("PieceFactory").gameObject.SetActive(true);
			root.transform.Find("GimicFactory").gameObject.SetActive(true);
			root.SetActive(true);
		}

		/// <summary>A factory entry: a blank sprite prefab of the piece or gimmick class for the bit.</summary>
		private static FactoryObjectData BoardObjectPrefab(PuzzleSetting.BoardBitType bit, Type type, Transform prefabs)
		{
			GameObject prefab = Node(bit.ToString(), prefabs, typeof(SpriteRenderer), typeof(AppSpriteRenderer));
			Fill(prefab.AddComponent(type), 2);
			FactoryObjectData data = new FactoryObjectData();
			Set(data, "m_SrcPrefab", prefab);
			Set(data, "m_BoardBit", bit);
			return data;
		}

		/// <summary>A scene object's empty serialized references (objects, transforms, concrete components, plain classes) get blank children, as the scene file would link them; prefab fields stay empty.</summary>
		private static void Fill(object target, int depth, params string[] skip)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (Array.IndexOf(skip, f.Name) >= 0 || (f.Name.Contains("Prefab") && f.FieldType == typeof(GameObject)) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					object value = f.GetValue(target);
					Type ft = f.FieldType;
					Transform parent = target is Component c ? c.transform : null;
					if (value is Array items && typeof(Component).IsAssignableFrom(ft.GetElementType()) && !ft.GetElementType().IsAbstract && depth > 0 && parent != null)
					{
						for (int i = 0; i < items.Length; i++)
							if ((UnityEngine.Object)items.GetValue(i) == null) items.SetValue(Node(f.Name + i, parent).AddComponent(ft.GetElementType()), i);
						continue;
					}
					if (typeof(UnityEngine.Object).IsAssignableFrom(ft) ? (UnityEngine.Object)value != null : value != null) continue;
					if (ft == typeof(GameObject)) f.SetValue(target, Node(f.Name, parent));
					else if (ft == typeof(Transform) || ft == typeof(RectTransform)) f.SetValue(target, Node(f.Name, parent, typeof(RectTransform)).transform);
					else if (ft.IsArray) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(target, Activator.CreateInstance(ft));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth > 0 && parent != null)
					{
						Component added = Node(f.Name, parent).AddComponent(ft);
						f.SetValue(target, added);
						Fill(added, depth - 1);
					}
				}
			}
		}
	}
}

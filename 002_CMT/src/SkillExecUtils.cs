/*
 * Shared helpers for running skills. They build the execute-target object named by a skill's
 * master data, pick target cells through PuzzleBoardManager, produce area and line shapes as
 * offsets from a center cell, and apply damage, score and highlight layers to cells. Shapes are
 * pure offset lists. Mapping them onto the board and dropping cells outside it is left to the
 * callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキル実行の共通処理: 実行クラスの生成、対象マスの探索、範囲と線の形、対象へのダメージと点滅。
/// </summary>
public static class SkillExecUtils
{
	// 線を伸ばす最大の長さ(盤の端を越えたマスは使う側で捨てる)
	private const int LINE_REACH = 10;

	/// <summary>
	/// スキルの実行パラメータ番号から SkillExecuteTargetNNN を作って初期化する(なければ null)
	/// </summary>
	public static SkillExecuteTargetBase CreateExecuteTargetClass(int skillPieceIndex, SkillMasterData masterData)
	{
		int id = masterData.SkillExecId;
		if (id <= 0)
		{
			return null;
		}
		// The class is found by name, so SkillExecId 7 gives "SkillExecuteTarget007" through the
		// three-digit format. A bare name passed to Type.GetType is searched only in the calling
		// assembly and mscorlib.
		Type type = Type.GetType("SkillExecuteTarget" + id.ToString("D3"));
		// Names that resolve to an unrelated or abstract type are rejected, because those could
		// not be cast or created.
		if (type == null || !typeof(SkillExecuteTargetBase).IsAssignableFrom(type) || type.IsAbstract)
		{
			Debug.LogWarning("SkillExecUtils: no execute target class for " + id);
			return null;
		}
		// Activator needs a public parameterless constructor. InitTarget then supplies the skill
		// piece and the data.
		SkillExecuteTargetBase target = (SkillExecuteTargetBase)Activator.CreateInstance(type);
		target.InitTarget(skillPieceIndex, masterData);
		return target;
	}

	#region 対象探索
	/// <summary>
	/// 普通の色駒からランダムに targetNum 個(行が偏らないように)。なければ null。
	/// </summary>
	public static List<int> GetRandomPieceTargetCenterIndexes(int targetNum)
	{
		if (targetNum <= 0)
		{
			return null;
		}
		int[] indexes = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetNormalColorPieceIndexes(BasePiece.PieceColor.OUT, targetNum);
		// An empty result and a null result both map to null, so callers test only one case.
		if (indexes == null || indexes.Length <= 0)
		{
			return null;
		}
		return new List<int>(indexes);
	}

	/// <summary>
	/// 指定ギミックのあるマスからランダムに targetNum 個。なければ null。
	/// </summary>
	public static List<int> GetRandomGimicTargetCenterIndexes(PuzzleSetting.BoardBitType gimicBit, int targetNum)
	{
		if (targetNum <= 0)
		{
			return null;
		}
		int[] indexes = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetExistGimicIndexes(gimicBit, targetNum);
		// Same mapping as the random piece search: an empty result becomes null.
		if (indexes == null || indexes.Length <= 0)
		{
			return null;
		}
		return new List<int>(indexes);
	}

	/// <summary>
	/// 色 color の駒を targetNum 個(負なら全部)。その色がなく isFixedColor でなければ、
	/// 次の色から順に駒のある色を探す。使った色を resultColor に返す。
	/// </summary>
	public static int[] GetTargetColorIndexes(BasePiece.PieceColor color, int targetNum, bool isFixedColor, out BasePiece.PieceColor resultColor)
	{
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		resultColor = color;
		int[] indexes = boardManager.GetColorPieceIndexes(color, targetNum);
		// A non-empty result, or any result for a fixed color, returns at once. A fixed color with
		// no pieces returns the board's empty or null result unchanged.
		if ((indexes != null && indexes.Length > 0) || isFixedColor)
		{
			return indexes;
		}
		int colorNum = BasePiece.GetMaxColorNum();
		int start = BasePiece.GetPieceColorIndex(color);
		for (int i = 1; i <= colorNum; i++)
		{
			// Tries the following colors in order, wrapping with modulo. With 5 colors and start 3
			// it tries indexes 4, 0, 1, 2 and finally 3 again. A negative start is treated as 0.
			BasePiece.PieceColor next = BasePiece.GetPieceColorByIndex((Mathf.Max(start, 0) + i) % colorNum);
			indexes = boardManager.GetColorPieceIndexes(next, targetNum);
			if (indexes != null && indexes.Length > 0)
			{
				resultColor = next;
				return indexes;
			}
		}
		// If no color has pieces, the result for the last color tried is returned.
		return indexes;
	}
	#endregion

	#region 形
	/// <summary>
	/// 範囲の形。code は 幅*10+高さ (57 なら 5x7)、10 未満なら一辺の長さ(3 なら 3x3)。
	/// 返すのは中心からのずれで、x, y は左下のずれ(偶数幅は中心の右・下寄り)。
	/// </summary>
	public static List<Vector2> GetAreaDeleteTargetBasePoints(int code, out int width, out int height, out int x, out int y)
	{
		// Codes up to 9 give a square, and a code of 0 or below clamps to 1x1.
		if (code < 10)
		{
			width = Mathf.Max(1, code);
			height = width;
		}
		else
		{
			// For a two-digit code the tens digit is the width and the ones digit the height, so
			// 57 gives 5x7 and 50 gives 5x1 because the height clamps to 1. A code of 123 gives
			// 12x3.
			width = Mathf.Max(1, code / 10);
			height = Mathf.Max(1, code % 10);
		}
		// x and y are the offsets of the first point. For 4x4, x = -2 and y = -1, so columns run
		// -2..1 and rows -1..2. For 5x7, columns run -2..2 and rows -3..3.
		x = -(width / 2);
		y = -((height - 1) / 2);

		List<Vector2> points = new List<Vector2>(width * height);
		for (int dy = 0; dy < height; dy++)
		{
			for (int dx = 0; dx < width; dx++)
			{
				// Points are added row by row with x varying fastest, giving width * height
				// entries.
				points.Add(new Vector2(x + dx, y + dy));
			}
		}
		return points;
	}

	/// <summary>
	/// スキルパラメータの先頭を範囲の形として使う
	/// </summary>
	public static List<Vector2> GetAreaDeleteTargetBasePoints(int[] param, out int width, out int height, out int x, out int y)
	{
		// A missing or empty param falls back to code 1, which is a single cell.
		int code = (param != null && param.Length > 0) ? param[0] : 1;
		return GetAreaDeleteTargetBasePoints(code, out width, out height, out x, out y);
	}

	/// <summary>
	/// 線の形(中心からのずれの列、線ごとに端から端へ)。N 本の種類は param[0] が本数。
	/// </summary>
	public static List<Vector2[]> GetLineDeleteTargetBasePoints(CardSkillDefine.SlillLineKind lineKind, int[] param)
	{
		List<Vector2[]> lines = new List<Vector2[]>();
		// A param[0] below 1 still gives one line. Only the N kinds use num.
		int num = (param != null && param.Length > 0) ? Mathf.Max(1, param[0]) : 1;
		switch (lineKind)
		{
		case CardSkillDefine.SlillLineKind.Stripe:
			lines.Add(CreateLine(0, 1, 0));
			break;
		case CardSkillDefine.SlillLineKind.Border:
			lines.Add(CreateLine(1, 0, 0));
			break;
		case CardSkillDefine.SlillLineKind.Cross:
			lines.Add(CreateLine(0, 1, 0));
			lines.Add(CreateLine(1, 0, 0));
			break;
		case CardSkillDefine.SlillLineKind.X:
			lines.Add(CreateSlant(1));
			lines.Add(CreateSlant(-1));
			break;
		case CardSkillDefine.SlillLineKind.StripeN:
			for (int i = 0; i < num; i++)
			{
				// Offsets are centered with integer division: num 3 gives -1, 0, 1, and num 4
				// gives -1, 0, 1, 2, which puts the extra line on the positive side.
				lines.Add(CreateLine(0, 1, i - (num - 1) / 2));
			}
			break;
		case CardSkillDefine.SlillLineKind.BoarderN:
			for (int i = 0; i < num; i++)
			{
				lines.Add(CreateLine(1, 0, i - (num - 1) / 2));
			}
			break;
		case CardSkillDefine.SlillLineKind.SlantingUp:
			lines.Add(CreateSlant(1));
			break;
		case CardSkillDefine.SlillLineKind.SlantingDown:
			lines.Add(CreateSlant(-1));
			break;
		}
		return lines;
	}

	/// <summary>
	/// vertical 1 なら縦の線(x = offset)、0 なら横の線(y = offset)
	/// </summary>
	private static Vector2[] CreateLine(int vertical, int horizontal, int offset)
	{
		// Each line holds 21 points from -10 to 10 along its axis, centered on the skill cell, so
		// entry k is offset k - 10.
		Vector2[] line = new Vector2[LINE_REACH * 2 + 1];
		for (int i = -LINE_REACH; i <= LINE_REACH; i++)
		{
			line[i + LINE_REACH] = (vertical != 0) ? new Vector2(offset, i) : new Vector2(i, offset);
		}
		return line;
	}

	/// <summary>
	/// 斜めの線。slope 1 で右上がり、-1 で右下がり。
	/// </summary>
	private static Vector2[] CreateSlant(int slope)
	{
		Vector2[] line = new Vector2[LINE_REACH * 2 + 1];
		for (int i = -LINE_REACH; i <= LINE_REACH; i++)
		{
			// Slope 1 gives (i, i) and slope -1 gives (i, -i). Both lines pass through the center.
			line[i + LINE_REACH] = new Vector2(i, i * slope);
		}
		return line;
	}
	#endregion

	#region 実行
	/// <summary>
	/// スキルのダメージ。ダメージを与えたマスにスキルのスコア。
	/// </summary>
	public static void DamagedPieces(int[] indexes)
	{
		// Damage goes to every cell in array order, and score is added only where
		// PieceDamagedBySkill returns true. SkillDeleteLineAnimator applies the same step one cell
		// at a time.
		if (indexes == null)
		{
			return;
		}
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		for (int i = 0; i < indexes.Length; i++)
		{
			if (boardManager.PieceDamagedBySkill(indexes[i]))
			{
				boardManager.AddScore(indexes[i], ScoreUtils.ScorePointKind.ScoreSkill, 1, false);
			}
		}
	}

	/// <summary>
	/// 対象マスをスキル表示の層に上げて背景演出を出す
	/// </summary>
	public static void BlinkTargetBoard(int index)
	{
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayer(index, CanvasOrderList.CanvasKind.SkillUsedArea, true);
	}

	public static void BlinkTargetBoards(int[] indexes)
	{
		if (indexes == null)
		{
			return;
		}
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayer(indexes, CanvasOrderList.CanvasKind.SkillUsedArea, true);
	}

	/// <summary>
	/// 対象マスを元の表示に戻す
	/// </summary>
	public static void ResetTargetBoards(int[] indexes)
	{
		if (indexes == null)
		{
			return;
		}
		// Returns the cells to their default view layer, undoing BlinkTargetBoard and
		// BlinkTargetBoards.
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceLayerOnDefaultView(indexes);
	}
	#endregion
}

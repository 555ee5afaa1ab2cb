/*
 * Holds a stock of randomly drawn clear targets for the question box. Each GenerateStock call
 * draws targets from the rule list and appends one content entry per lottery count, each tagged
 * with the deleted index, then fires the stock callback. Clear empties the stock, resets the count
 * and fires the clear callback. The count field moves in step with the list, so IsZero can answer
 * from it alone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ハテナBoxの中身データ
/// </summary>
public class QuestionBoxContentData
{
	// 消去したインデックス
	public int deleteIndex;
	// 抽選されたクリアターゲット
	public ClearTargetData clearTargetData;

	public QuestionBoxContentData()
	{

	}
}

/// <summary>
/// ハテナBoxの中身を生成するクラス
/// </summary>
public class QuestionBoxGenerater
{
	// 抽選対象のルールターゲット
	private ClearTargetData[] ruleTargets;
	// 抽選回数データ
	private QuestionBoxLotteryCountData boxLotteryCounts;
	// ストック数
	private int count;
	// ストック生成時のコールバック
	private NoParameterDel GenerateStockCallBack;
	// クリア時のコールバック
	private NoParameterDel ClearCallBack;
	// ハテナBoxの中身
	private List<QuestionBoxContentData> questionBoxContent = new List<QuestionBoxContentData>();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public QuestionBoxGenerater(ClearTargetData[] _data, QuestionBoxLotteryCountData _boxLotteryCounts)
	{
		ruleTargets = _data;
		boxLotteryCounts = _boxLotteryCounts;
	}

	~QuestionBoxGenerater()
	{
		GenerateStockCallBack = null;
		ClearCallBack = null;
	}

	public void SetGenerateStockCallBack(NoParameterDel del)
	{
		GenerateStockCallBack = del;
	}

	public void SetClearCallBack(NoParameterDel del)
	{
		ClearCallBack = del;
	}

	/// <summary>
	/// 抽選の重み
	/// </summary>
	private int QuestionBoxWeightDel(ClearTargetData val)
	{
		// The draw weight of each rule target is its own targetNum.
		return val.targetNum;
	}

	/// <summary>
	/// ハテナBoxの中身をストックする
	/// </summary>
	/// <param name="deleteIndex">消去したインデックス</param>
	public void GenerateStock(int deleteIndex)
	{
		ClearTargetData selectedTarget = new ClearTargetData();
		if (!Altavia.WeightingProbabilityUtil.Weight<ClearTargetData>(ruleTargets, QuestionBoxWeightDel, ref selectedTarget))
		{
			Debug.LogError("WeightingProbabilityUtil -> ruleTargets is null ハテナBoxのルールデータが存在しないのはおかしい");
			return;
		}

		// The lottery count is checked only after the first draw. On a count below 1 nothing is
		// added, count is unchanged and the stock callback does not fire.
		if (boxLotteryCounts.lotteryCount < 1)
		{
			Debug.LogError("boxLotteryCounts < 1 ハテナBoxの抽選回数が1未満なのはおかしい");
			return;
		}

		var content = new QuestionBoxContentData() { deleteIndex = deleteIndex, clearTargetData = selectedTarget };
		// A separate draw and content object is added for each lottery; with a count of 3 the list
		// grows by three independently drawn entries.
		questionBoxContent.Add(content);
		for (int i = 1; i < boxLotteryCounts.lotteryCount; i++)
		{
			ClearTargetData nextTarget = new ClearTargetData();
			Altavia.WeightingProbabilityUtil.Weight<ClearTargetData>(ruleTargets, QuestionBoxWeightDel, ref nextTarget);
			questionBoxContent.Add(new QuestionBoxContentData() { deleteIndex = deleteIndex, clearTargetData = nextTarget });
		}
		// Count rises by the number of entries just added; for example, a lottery count of 3 adds
		// 3 entries and adds 3 here.
		count += boxLotteryCounts.lotteryCount;

		if (GenerateStockCallBack != null)
		{
			GenerateStockCallBack();
		}
	}

	public List<QuestionBoxContentData> GetContentDatas()
	{
		return questionBoxContent;
	}

	public void Clear()
	{
		questionBoxContent.Clear();
		count = 0;

		if (ClearCallBack != null)
		{
			ClearCallBack();
		}
	}

	/// <summary>
	/// True before any successful GenerateStock call and again after Clear.
	/// </summary>
	public bool IsZero()
	{
		return count < 1;
	}
}

/*
 * Popup that lists every playable world and area pair in order, chooses a starting pair and hands
 * both to the WorldListNode. Category and map id come from PuzzleStageSelectInfo unless the init
 * parameters override them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// ステージ選択一覧窓.
/// </summary>
public class StageSelectWindow : PopupWindowBase
{
	/// <summary>
	/// ワールド選択の引数クラス.
	/// </summary>
	public class Parameter : BaseParameter
	{
        public const int Category = 3;
        public const int MapId = 4;
		public const int WorldId = 5;
        public const int AreaId = 6;
	}

    [SerializeField]
    private Transform m_StageNodeHideParent;
    [SerializeField]
    private WorldListNode _worldListNode;

    private int m_EnablePlayAreaNum = 0;
    private int m_MapId = 0;

    /// <summary>
    /// カテゴリー
    /// </summary>
    private AppDefine.EventType m_Category = AppDefine.EventType.Normal;

    /// <summary>
    /// Ordered by world and then area, with index counting up from 0.
    /// </summary>
    private List<AreaInfo> _areaInfos = new List<AreaInfo>();

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// 初期化.表示も.
    /// </summary>
    /// <param name="initData">ParameterKeyでStageSelectWindow.Parameterクラスに入っている. PushWindowメソッドのパラメーターに同じ.</param>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);
        
        // カテゴリー取得
        this.m_Category = PuzzleStageSelectInfo.GetInstance().SelectEventType;

        if (initData.ContainsKey((int)Parameter.Category))
        {
            this.m_Category = (AppDefine.EventType)initData[(int)Parameter.Category];
        }
        this.m_MapId = PuzzleStageSelectInfo.GetInstance().ViewWorldMapId;

        if (initData.ContainsKey((int)Parameter.MapId))
        {
            this.m_MapId = (int)initData[(int)Parameter.MapId];
        }
        // Only logged in this method.
        m_EnablePlayAreaNum = StageList.GetInstance().GetEnablePlayTotalAreaNum(this.m_Category,m_MapId);


        Log.i("m_EnablePlayAreaNum:" + m_EnablePlayAreaNum);

        _areaInfos.Clear();
        var worldCount = StageList.GetInstance().GetEnablePlayWorldNum(m_Category, m_MapId);
        var areaCount = 1;
        int index = 0;
        // Example: world 1 with 3 areas and world 2 with 1 area give index 0 (1,1), 1 (1,2), 2
        // (1,3) and 3 (2,1).
        for (int i = 1; i <= worldCount; i++)
        {
            areaCount = StageList.GetInstance().GetEnablePlayAreaNum(m_Category, m_MapId, i);
            for (int j = 1; j <= areaCount; j++)
            {
                _areaInfos.Add(new AreaInfo() { index  = index,worldId = i, areaId = j });
                index++;
            }
        }

        // After the loop areaCount holds the last world's count, so the default is the newest
        // area, (2,1) in the example. With no playable world this is world 0, area 1.
        var selectWorldId = worldCount;
        var selectAreaId = areaCount;
        // Both keys must be present; a WorldId alone is ignored.
        if (initData.ContainsKey((int)Parameter.WorldId) && initData.ContainsKey((int)Parameter.AreaId))
        {
            selectWorldId = (int)initData[(int)Parameter.WorldId];
            selectAreaId = (int)initData[(int)Parameter.AreaId];
        }
        var info = _areaInfos.FirstOrDefault(x => x.worldId == selectWorldId && x.areaId == selectAreaId);

        // The list and the chosen starting index go to the node, together with the parent used to
        // hold hidden stage nodes.
        _worldListNode.Init(m_Category, m_MapId, _areaInfos, info.index,m_StageNodeHideParent);
    }

    public class AreaInfo
    {
        public int index;
        public int worldId;
        public int areaId;
    }
}

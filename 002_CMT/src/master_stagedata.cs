/*
 * Holds stage master data: character placement rows filtered per stage or per area, a weighted
 * random pick of piece colours, a skill-gauge scaling rate, and StageMasterList, which indexes
 * stages by world and area. StageMasterList.Init sorts the stage records and fills gaps in stage
 * ids with placeholders carrying the previous world and area, so a stage id maps straight to a
 * list position. It also records where each area starts. The world and area queries then read
 * three derived values: area_num, stage_list_index and the opened-stage limit, which
 * SetReleaseStageLimit can later change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//
// 各崖ステージにおける「キャラクター」配置情報
//
public class StageCharacterLocationMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.StageCharacterLocationMasterData);

	static public List<StageCharacterLocationMasterData> DataList
	{
		get{ return m_Table.DataList as List<StageCharacterLocationMasterData>; }
	}

	static public int DataMax
	{
		get{ return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<StageCharacterLocationMasterData>().ToList());
	}

	// 指定ステージのマスタデータ取得
	static public StageCharacterLocationMasterData GetMasterData(int stageId)
	{
		// Returns the first row for the stage, or null; further rows for the same stage are only
		// reached through GetCharaPosInfo.
		List<StageCharacterLocationMasterData> dataList = DataList;

		if (dataList != null && stageId > 0) 
		{
			int num = dataList.Count;
			for( int i=0; i<num; i++)
			{
				if( dataList[i].stage_id == stageId )
				{
					return dataList[i];
				}
			}
		}

		return null;
	}

	// 指定ステージで使用するキャラ位置情報のリストを返す
	static public List<StageCharacterLocationMasterData> GetCharaPosInfo( int stageId )
	{
		if (DataList == null) 
		{
			return new List<StageCharacterLocationMasterData>();
		}
		
		// Only rows of kind Normal; Perfect rows are keyed by world and area instead and come from
		// GetPerfectCharaPos.
		return DataList.FindAll( t => (t.Kind == ProductionKind.Normal) && (t.StageId == stageId) );
	}

	// 指定エリアのパーフェクト演出のキャラがいる位置情報を返す
	static public List<StageCharacterLocationMasterData> GetPerfectCharaPos( int worldId, int areaId )
	{
		if (DataList == null) 
		{
			return new List<StageCharacterLocationMasterData>();
		}
		
		return DataList.FindAll( t => (t.Kind == ProductionKind.Perfect) && (t.WorldId == worldId) && (t.AreaId == areaId) );
	}

	public StageCharacterLocationMasterData() {}
	public StageCharacterLocationMasterData( int category, int eventId, int worldId, int areaId, int stageId, int kind, int charaId, float locationX, float locationY )
	{
		this.category = category;
		this.event_id = eventId;
		this.world_id = worldId;
		this.area_id = areaId;
		this.stage_id = stageId;
		this.kind = kind;
		this.chara_id = charaId;
		this.location_x = locationX;
		this.location_y = locationY;
	}

    public int category{ get; set; }   ///< カテゴリー
	public int Category{ get{ return category; } }
    
    public int event_id{ get; set; }   ///< イベントID (0:マスタ)
	public int EventId{ get{ return event_id; } }

    public int world_id{ get; set; }   ///< ワールドID
	public int WorldId{ get{ return world_id; } }

    public int area_id{ get; set; }    ///< エリアID
	public int AreaId{ get{ return area_id; } }

    public int stage_id{ get; set; }   ///< ステージID
 	public int StageId{ get{ return stage_id; } }

    public int kind{ get; set; }
	public ProductionKind Kind{ get{ return (ProductionKind)kind; } }

    public int chara_id{ get; set; }   ///< キャラID
	public int CharaId{ get{ return chara_id; } }
	public CharaId CharaName{ get{ return (CharaId)chara_id; } }

    public float location_x{ get; set; }
    public float location_y{ get; set; }
	/// <summary>
	/// Built from the two stored floats on each read.
	/// </summary>
	public Vector2 Location{ get{ return new Vector2( location_x, location_y ); } }
};

// ステージに色を落とす確率データ
[System.Serializable]
public class StageColorDropData
{
    public int stage_color_num { get; set; }
    public int stage_color_drop { get; set; }
    public int not_stage_color_drop { get; set; }

	/// <summary>
	/// Weighted pick over stage_color_num colours: the stage's own colour weighs stage_color_drop
	/// and every other colour not_stage_color_drop, against a draw from AppUtils.GetRandom(0,
	/// 1000). A negative stage colour or no colours returns -1.
	/// </summary>
	public int GetRandomPieceColor(int stageColor)
	{
		if(stageColor < 0 || stage_color_num<=0)
		{
			return -1;
		}

		int dropNumAll = 1000;
		int rand = AppUtils.GetRandom(0, dropNumAll);
        int targetColor = 0;
		
		// ゼロクリアしているから100%になるはず
		for(int i=0; i<stage_color_num; i++)
		{
			int targetNum = not_stage_color_drop;
			if(i == stageColor)
			{
				targetNum = stage_color_drop;
			}
			
			// Subtracting each weight walks the cumulative ranges. With 4 colours, stage colour 2,
			// weights 200/200/400/200 and a draw of 350: 350 is not below 200, 150 remains, and
			// 150 < 200 selects colour 1.
			if(rand < targetNum)
			{
				targetColor = i;
				break;
			}
			rand -= targetNum;
		}
		
		// If the weights sum to no more than the draw, the loop ends without a match and colour 0
		// is returned.
		return targetColor;
	}
};

//
// 色の数
//
[System.Serializable]
public struct StageColorMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.StageColorMasterData);

	static public List<StageColorMasterData> DataList
	{
		get{ return m_Table.DataList as List<StageColorMasterData>; }
	}

	static public int DataMax
	{
		get{ return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<StageColorMasterData>().ToList());
	}

	// 指定色のドロップデータを取得
	static public StageColorDropData GetDropData( int color_num )
	{
		List<StageColorDropData> dropList;
		// Only the first record is read; its drop_list is searched for the entry whose
		// stage_color_num equals color_num, with null when none matches.
		if( DataMax <= 0 ){ return null; }

		// テーブルデータ(今回は一種類)
		dropList = DataList[0].drop_list;
		
		if( dropList != null )
		{
			for( int i=0, max=dropList.Count ; i<max ; ++i )
			{
				if( dropList[i].stage_color_num == color_num ){ return dropList[i]; }
			}
		}
		return null;
	}

	//スキルゲージアップの計算(大分保険かけてるよ)
	static public float CalculateSkillGaugeUp(float up_num)
	{
		if( DataMax <= 0 ){ return up_num; }
		// skill_gauge_up_rate is per mille: a rate of 1500 turns 10 into 15.
		float result = up_num * DataList[0].skill_gauge_up_rate * 0.001f;
		
		float result2 = result - up_num;
		// The result is at least 1 above the input: rate 1050 gives 10.5, a gain of only 0.5, so
		// 11 is returned; any rate of 1000 or less also yields up_num + 1. With no record loaded
		// the input comes back unchanged.
		if(result2 < 1.0f){ result = up_num + 1.0f; }

		return result;
	}

	public int skill_gauge_up_rate { get; set; }
    public List<StageColorDropData> drop_list { get; set; }
};



//
// ステージ配列管理
//
public class StageMasterList
{
	// 「エリア」をまたいでステージリストを取得するのに必要
	public void ConvertToWorldIdAreaId( int serialAreaId, out int worldId, out int areaId )
	{
		worldId = 0;
		areaId = 0;
		int totalAreaNum = GetTotalAreaNum();

		// 範囲外なら0/0を返します
		if( (serialAreaId <= 0) || (serialAreaId > totalAreaNum) ){ return; }
		
		int sum = 0;
		int prev_sum = 0;
		
		// Walks cumulative area counts per world. With area_num [2,1] and serial area 3, the sum
		// after world 1 is 2, too small, and after world 2 it is 3, so the result is world 2, area
		// 3 - 2 = 1. Ids outside 1..GetTotalAreaNum leave 0/0.
		for( int i=0; i<area_num.Length; ++i )
		{
			sum += area_num[i];
			if( serialAreaId <= sum )
			{
				worldId = (i+1);
				areaId = serialAreaId - prev_sum;
				break;
			}
			prev_sum = sum;
		}
	}

    /// <summary>
    /// Gap-free after Init, so the stage with id n sits at position n-1, which GetData relies on.
    /// </summary>
    private List<StageMasterData> stage_list { get; set; }          // ステージリスト
    public int total_stage_num { get; private set; }
    public int opened_stage_num { get; private set; }
    public int opened_area_num { get; private set; }

    public int world_num { get; private set; }                      // ワールド数(クライアント専用)
    /// <summary>
    /// Each entry is the last area id seen in that world, and the sums in this class use it as that
    /// world's area count, so area ids within a world are expected to run from 1 without gaps.
    /// </summary>
    public int[]  area_num { get; private set; }                    // エリア数(クライアント専用) 

	/// <summary>
	/// Zero-based position in stage_list of the first stage of each area, in serial area order;
	/// entry 0 is always 0.
	/// </summary>
	public int[] stage_list_index { get; private set; }             // ステージ開始インデックス
	
	public StageMasterList()
	{
	}

	//配列作成
	public void Init(List<StageMasterData> list)
	{
		// Resets the derived state first, so a null list leaves the object empty. Sort reorders
		// the caller's list in place.
		Clear();
		if(list == null)
		{
			return;
		}
		
		// ステージをステージIdでソートする
		list.Sort(SortByStageId);

		// ステージリストが簡略化しているから足りない部分を作る
		total_stage_num = list[list.Count-1].stage_id;
		opened_stage_num = total_stage_num;

		// The world count is the highest-id stage's world, giving area_num one slot per world up
		// to it.
		world_num = (int)list[list.Count-1].world_id;
		if(world_num > 0)
		{
			area_num = new int[world_num];
		}

		stage_list = new List<StageMasterData>();
		
		List<int> availList = new List<int>();
		// The first record's world and area seed change detection, so the first area keeps the
		// pre-added index 0 and is not added twice.
		int prewId = list[0].world_id;
		int preaId = list[0].area_id;

		int k = 0;
		availList.Add(0);
		for(int i=0; i<total_stage_num; i++)
		{
			//ステージの分解
			if(list[k].stage_id > i + 1)
			{
				// Gap fill: with records for stages 1 (world 1, area 1), 3 (1, 2) and 5 (2, 1),
				// stages 2 and 4 are created with the world and area of the record before them,
				// giving five entries.
				StageMasterData masterData = new StageMasterData();
				masterData.world_id = prewId;
				masterData.area_id = preaId;
				masterData.stage_id = i + 1;
				stage_list.Add(masterData);
			}
			else
			{
				//上書き
				if(list[k].world_id != prewId)
				{
					// On entering a new world, the previous world's last area id is stored as its
					// count, and preaId is reset to 0 so the new world's first area always counts
					// as a new area start.
					if(area_num != null)
					{
						area_num[prewId - 1] = preaId;
					}
					preaId = 0;
				}
				if(list[k].area_id != preaId)
				{
					// In that example this adds positions 2 and 4, so stage_list_index becomes
					// [0,2,4] and area_num becomes [2,1].
					availList.Add(i);
				}

				stage_list.Add(list[k]);
				prewId = list[k].world_id;
				preaId = list[k].area_id;
				k++;
			}
		}
		if(area_num != null)
		{
			// The last world never sees a world change inside the loop, so its count is written
			// here.
			area_num[world_num - 1] = list[list.Count-1].area_id;
		}

		stage_list_index = availList.ToArray();
		availList.Clear();

		//プレイされできるステージの取得
		for(int i=0; i<stage_list_index.Length; i++)
		{
			// Counts the areas whose start position is at most the opened stage number, giving
			// opened_area_num.
			if(opened_stage_num >= stage_list_index[i])
			{
				opened_area_num = i + 1;
			}
		}
	}

	//プレイされできるステージの上書き
	public void SetReleaseStageLimit(int limit_stage_id)
	{
		// A limit equal to the current opened count returns without rebuilding anything.
		if(total_stage_num <= 0 || limit_stage_id <= 0){ return; }
		if(opened_stage_num == limit_stage_id){ return; }

		List<StageMasterData> list = stage_list;
		
		total_stage_num = list[list.Count-1].stage_id;
		opened_stage_num = limit_stage_id;

		List<int> availList = new List<int>();
		stage_list_index = null;

		StageMasterData stageInfo = GetData(limit_stage_id);
		// area_num is resized to the limit stage's world, so later worlds drop out of
		// GetTotalAreaNum and ConvertToWorldIdAreaId while stage_list_index still lists every
		// area.
		world_num = stageInfo.world_id;
		area_num = null;
		if(world_num > 0)
		{
			area_num = new int[world_num];
		}
		int prewId = list[0].world_id;
		int preaId = list[0].area_id;

		int k = 0;
		availList.Add(0);
		// Same area-start detection as Init, but over the already gap-filled stage_list, so no
		// placeholders are made.
		for(int i=0; i<total_stage_num; i++)
		{
			//上書き
			if(list[k].world_id != prewId)
			{
				// Worlds past world_num have no slot and are skipped.
				if(area_num != null && prewId <= world_num)
				{
					area_num[prewId - 1] = preaId;
				}
				preaId = 0;
			}
			if(list[k].area_id != preaId)
			{
				availList.Add(i);
			}

			prewId = list[k].world_id;
			preaId = list[k].area_id;
			k++;
		}
		// Only when the last stage lies in the limit's world does that world's count still need
		// writing; otherwise it was written when the loop left that world.
		if(area_num != null && prewId == world_num)
		{
			area_num[world_num - 1] = list[list.Count-1].area_id;
		}

		stage_list_index = availList.ToArray();
		availList.Clear();

		//プレイされできるステージの取得
		for(int i=0; i<stage_list_index.Length; i++)
		{
			if(opened_stage_num >= stage_list_index[i])
			{
				opened_area_num = i + 1;
			}
		}
	}

	//消去
	private void Clear()
	{
		stage_list = null;
		total_stage_num = 0;
		opened_stage_num = 0;
		world_num = 0;
		area_num = null;
		stage_list_index = null;
	}

	//指定ステージ情報を返す
	public StageMasterData GetData(int stageId)
	{
		if(stage_list == null)
		{
			return new StageMasterData();
		}

		if(stageId <= 0 || stageId > stage_list.Count)
		{
			return new StageMasterData();
		}

		// Direct index, valid because Init filled every id from 1 to total_stage_num.
		return stage_list[stageId - 1];
	}



	//全エリア数を取得する
	public int GetTotalAreaNum()
	{
		if(area_num == null)
		{
			return 0;
		}
		
		int result = 0;
		for( int i=0 ; i<world_num ; ++i )
		{
			result += area_num[i];
		}
		
		return result;
	}

	//一章の中のエリア数
	public int GetAreaNumInWorld(int worldId)
	{
		if(worldId <= 0 || worldId > world_num)
		{
			return 0;
		}
		return area_num[worldId - 1];
	}

	//通算すべてのエリア数を返す
	public int GetAreaNumToStageInCategory(int stageId)
	{
		// An out-of-range id returns a fresh record whose stage_id does not match, which this
		// check turns into 0.
		StageMasterData masterStage = GetData(stageId);
		if(masterStage.stage_id != stageId)
		{
			//正しいステージじゃないよ
			return 0;
		}

		// Serial area number: the stage's area id plus the area counts of all earlier worlds; with
		// area_num [2,1], world 2 area 1 gives 3.
		int result = masterStage.area_id;
		for(int i=1; i<masterStage.world_id; i++)
		{
			result += area_num[i - 1];
		}
		
		return result;
	}
	
	// 指定エリアの最初のステージを返す
	private int GetStageStartIndexInArea( int worldId, int areaId )
	{
		if( area_num.Length < ( worldId - 1 )){ return 0; }

		int finAreaId = areaId;

		for( int i=1 ; i<worldId ; ++i )
		{
			finAreaId += area_num[ i - 1 ];
		}

		// finAreaId is the 1-based serial area; out of range falls back to position 0, the first
		// stage.
		if(finAreaId <= 0 || finAreaId > stage_list_index.Length)
		{
			return 0;
		}

		return stage_list_index[finAreaId - 1];
	}

	//指定エリアの最初のステージを取得(serialAreaId)
	public int GetFirstStageInArea( int serialAreaId )
	{
		int worldId = 0;
		int areaId = 0;
		// An invalid serial id converts to 0/0, which resolves to the first stage overall.
		ConvertToWorldIdAreaId( serialAreaId, out worldId, out areaId );
        
        return GetFirstStageInArea( worldId, areaId );
	}

	//指定エリアの最初のステージを取得
	public int GetFirstStageInArea( int worldId, int areaId )
	{
		int startIdx = GetStageStartIndexInArea( worldId, areaId );
		return stage_list[startIdx].stage_id;
	}

	//指定エリアの最後のステージを取得
	public int GetLastStageInArea( int serialAreaId )
	{
		int worldId = 0;
		int areaId = 0;
		ConvertToWorldIdAreaId( serialAreaId, out worldId, out areaId );
		
		return GetLastStageInArea( worldId, areaId );
	}
	
    //指定エリアの最後のステージを取得
	public int GetLastStageInArea( int worldId , int areaId )
	{
		int startIdx = GetStageStartIndexInArea( worldId, areaId );
		int stageNum = GetStageNumInArea( worldId, areaId );
		// Start plus stage count minus one: in the Init example, area (1,2) starts at position 2
		// with 2 stages, giving stage 4.
		return stage_list[startIdx + (stageNum - 1)].stage_id;
	}

    //指定エリアの最後のオープンされてるステージを取得
	public int GetLastOpenedStageInArea( int worldId , int areaId )
	{
		int startIdx = GetStageStartIndexInArea( worldId, areaId );
		int stageNum = GetOpenedStageNumInArea( worldId, areaId );
		// As GetLastStageInArea, but counting only up to the opened limit.
		return stage_list[startIdx + (stageNum - 1)].stage_id;
	}

	//指定ワールド内の最初のステージを取得
	public int GetFirstStageInWorld(int worldId)
	{
		if(worldId <= 0 || worldId > area_num.Length)
		{
			return 0;
		}
		return GetFirstStageInArea(worldId, 1);
	}

	//指定ワールド内の最後のステージを取得
	public int GetLastStageInWorld(int worldId)
	{
		if(worldId <= 0 || worldId > area_num.Length)
		{
			return 0;
		}
		// The stored count doubles as the id of the world's last area.
		int areaId = area_num[worldId - 1];
		return GetLastStageInArea(worldId, areaId);
	}


	// 指定エリア内のステージ数を返す
	public int GetStageNumInArea( int worldId, int areaId )
	{
		// GetStageListIndex gives the zero-based serial area; the area ends one before the next
		// area's start, or at the last stage for the final area. With [0,2,4] and 5 stages, area
		// (1,2) spans positions 2 to 3, so 2 stages.
		int areaIdx = GetStageListIndex(worldId, areaId);
		int startIdx = stage_list_index[areaIdx];
		int endIdx = 0;
		if( areaIdx < (stage_list_index.Length - 1) )
		{
			endIdx = stage_list_index[areaIdx+1] - 1;
		}
		else
		{
			endIdx = total_stage_num - 1;
		}
		
		return endIdx - startIdx + 1;
	}

    // 指定エリアでプレイ可能なステージ数を返す
	public int GetOpenedStageNumInArea( int worldId, int areaId )
	{
		int areaIdx = GetStageListIndex(worldId, areaId);
		int startIdx = stage_list_index[areaIdx];
		int endIdx = 0;
		if( areaIdx < (stage_list_index.Length - 1) )
		{
			endIdx = stage_list_index[areaIdx+1] - 1;
		}
		else
		{
			endIdx = total_stage_num - 1;
		}
		
		// The end is cut at the last opened position; with opened_stage_num 3, area (1,2) keeps
		// only position 2, so 1 stage.
		if( endIdx > (opened_stage_num - 1) )
		{
			endIdx = opened_stage_num - 1;
		}
		
		return (endIdx - startIdx + 1);
	}

	//指定エリアの現在ステージリスト開始なるインデックスの取得
	public int GetStageListIndex(int worldId, int areaId)
	{
		if( area_num.Length < ( worldId - 1 )){ return 0; }
		// Zero-based counterpart of the serial area number: area (2,1) with area_num [2,1] gives 0
		// + 2 = 2.
		int finAreaId = areaId - 1;

		for( int i=1 ; i<worldId ; ++i )
		{
			finAreaId += area_num[ i - 1 ];
		}

		if(finAreaId < 0 || finAreaId > stage_list_index.Length)
		{
			return 0;
		}
		
		return finAreaId;
	}
	

    #region ステージ情報ソート

	//ステージをIDでソートする部分
	private static int SortByStageId(StageMasterData a, StageMasterData b)
	{
		// Ascending order by subtracting the stage ids.
		return (int)a.stage_id - (int)b.stage_id;
	}

    #endregion ステージ情報ソート
}

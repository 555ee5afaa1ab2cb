/*
 * Holds one sound master record per instance, and keeps all records in a static table keyed by the
 * integer value of their SoundFileIds. SetMasterRecords fills that table by matching each record's
 * soundIdKey against the enum names. The static getters then return file names, volumes, loop
 * times and per-scene ID lists from the table. The Convert methods turn the 1-based IDs of the
 * BGM, jingle and SE masters into positions in contiguous enum blocks, and until the table is set
 * the getters return null, 1.0 or false.
 */
using System.Collections.Generic;

/// <summary>
///	サウンドファイル設定データ
///	マスタのレコード分存在するため、ここでは情報を持たず
///	SoundFileIds から対応したリソース名文字列を取得する形で対応する。
/// </summary>
public class SoundFileSettingMasterData
{
	/// <summary>
	/// サウンドファイルの ID
	/// NOTE: 順序を変更しないこと。
	/// </summary>
	public enum SoundFileIds
	{
		/// <summary>
		/// BGM occupies 0 to 13, jingles 14 to 24 and SE 25 to 101. The Convert methods and the
		/// stored integer keys depend on these blocks staying contiguous and in this order.
		/// </summary>
		BGM_Title = 0,
		BGM_Map,
		BGM_IPMap,
		BGM_Puzzle,
		BGM_WarningPuzzle,
		BGM_IPPuzzle,
		BGM_WarningIPPuzzle,
		BGM_Skill,
		BGM_Menu,
		BGM_Gasha,
		BGM_Card,
		BGM_12,
		BGM_Villains,
		BGM_WarningVillains,

		JGL_GameStart,
		JGL_MapObjectGet,
		JGL_03,	
		JGL_Success,		
		JGL_Fail,		
		JGL_LevelUp,	
		JGL_GetCardSP,		
		JGL_GetCardNormal,
		JGL_VillainsAppear,	
		JGL_GetItem,
		JGL_GachaStart,
		
		SE_BtnSelect,
		SE_BtnBack,
		SE_PopupOpen,
		SE_PopupClose,		
		SE_TabChange,		
		SE_GetPecos,
		SE_GetGem,
		SE_RecoverHeart,	
		SE_09,	
		SE_GetPresent,		
		SE_OpenTresureBox,
		SE_12,			
		SE_13,				
		SE_Water,			
		SE_15,			
		SE_PieceSwipeV,	
		SE_PieceSwipeH,	
		SE_Fall,			
		SE_Landing,
		SE_ReplaceFailed,	
		SE_PieceDeleteSp,
		SE_Shuffle,	
		SE_ReadyGo,	
		SE_24,
		SE_EndVillains,	
		SE_Combo1,
		SE_Combo2,	
		SE_Combo3,	
		SE_Combo4,	
		SE_Combo5,
		SE_31,
		SE_SkillGaugeMax,
		SE_33,			
		SE_PieceDelete,	
		SE_35,
		SE_UseHummer,	
		SE_UseWand,	
		SE_ParticleMove,	
		SE_ChangePiece,
		SE_ParticleReached,
		SE_VillainsAttack,		
		SE_VillainsCountDown, 	
		SE_MemberChange,		
		SE_SkillUsed_SP,		
		SE_SkillUsed_N,			
		SE_SkillPieceTap,		
		SE_GetStar,				
		SE_FlyStar,				
		SE_ResultStar,			
		SE_ScoreCountUp,		
		SE_CardIn_N,			
		SE_CardIn_Villains,		
		SE_QuestGaugeMove,		
		SE_QuestComplete,		
		SE_MapObjectComplete,	
		SE_SwipeChgList,		
		SE_ResultFlyIcon,		
		SE_ResultReachedIcon,	
		SE_ResultAppearDrop,	
		SE_ResultFlyDrop,		
		SE_ResultReachedDrop,	
		SE_ChangePieceBySkill, 
		SE_PieceDeleteBySkill, 
		SE_62,					
		SE_63,					
		SE_64,					
		SE_65,
		SE_66,
		SE_67,
		SE_68,
		SE_69,
		SE_70,
		SE_71,
		SE_72,
		SE_73,
		SE_74,
		SE_75,
		
		/// <summary>
		/// Pinned to 102, one past SE_75, so ConvertSe's upper bound lines up; None follows at 103.
		/// </summary>
		Max = 102,
		None
	}
	
	public const string COMMON_KEY = "Common";
	
	/// <summary>
	/// バックグラウンドミュージック ID をファイル ID に変換する
	/// NOTE: それぞれに重複する ID があってややこしいので注意
	/// </summary>
	/// <param name="bgmId">BackgrounfMusicMasterData に設定された BGM ID</param>
	public static SoundFileIds ConvertBgm(int bgmId)
	{
		// Example: master ID 1 gives BGM_Title and 14 gives BGM_WarningVillains; 15 would reach
		// JGL_GameStart and returns None.
		if (bgmId <= 0) return SoundFileIds.None;
		
		// BGM_Title = 0 からオフセットされている
		SoundFileIds ret = (SoundFileIds)(bgmId - 1);
		
		if (ret >= SoundFileIds.JGL_GameStart) return SoundFileIds.None;
		
		return ret;
	}
	
	/// <summary>
	/// ファンファーレ ID をファイル ID に変換する
	/// </summary>
	/// <param name="jglId">FanfareMasterData に設定された ファンファーレ ID</param>
	public static SoundFileIds ConvertJingle(int jglId)
	{
		// Example: 1 gives JGL_GameStart and 11 gives JGL_GachaStart; 12 would reach SE_BtnSelect
		// and returns None.
		if (jglId <= 0) return SoundFileIds.None;
		
		// JGL_GameStart からオフセットされている
		SoundFileIds ret = SoundFileIds.JGL_GameStart + (jglId - 1);
		
		if (ret >= SoundFileIds.SE_BtnSelect) return SoundFileIds.None;
		
		return ret;
	}
	
	/// <summary>
	/// SE(効果音) ID をファイル ID に変換する
	/// </summary>
	/// <param name="seId">SeMasterData に設定された SE ID</param>
	public static SoundFileIds ConvertSe(int seId)
	{
		// Example: 1 gives SE_BtnSelect and 77 gives SE_75; 78 would reach Max and returns None.
		if (seId <= 0) return SoundFileIds.None;
		
		// SE_BtnSelect からオフセットされている
		SoundFileIds ret = SoundFileIds.SE_BtnSelect + (seId - 1);
		
		if (ret >= SoundFileIds.Max) return SoundFileIds.None;
		
		return ret;
	}
	
	
	/// <summary> サウンドファイル設定マスタデータレコード部設定 </summary>
	public static void SetMasterRecords(System.Collections.IList data)
	{
		// Each call replaces the whole table. Records with an empty key or a key that is not an
		// exact enum name are skipped, and a later record with the same key overwrites an earlier
		// one.
		m_MasterTable = new Dictionary<int, SoundFileSettingMasterData>();
		foreach(var rec in data)
		{
			var elem = rec as SoundFileSettingMasterData;
			if (string.IsNullOrEmpty(elem.soundIdKey)) continue;
			var type = typeof(SoundFileIds);
			if (System.Enum.IsDefined(type, elem.soundIdKey))
			{
				int key = (int)System.Enum.Parse(type, elem.soundIdKey);
				m_MasterTable[key] = elem;
			}
		}
	}
	
	
		
	/// <summary>
	/// サウンドファイルIDからファイル名を取得する
	/// </summary>
	/// <param name="fileId">ファイルID</param>
	/// <returns></returns>
	public static string GetSoundFileName(SoundFileIds fileId)
	{
		if (m_MasterTable == null) return null;
		
		int key = (int)fileId;
		if (m_MasterTable.ContainsKey(key))
		{
			return m_MasterTable[key].fileName;
		}
		
		return null;
	}
	
	/// <summary>サウンド調整マスタ</summary>
	private static Dictionary<int, SoundFileSettingMasterData> m_MasterTable = null;
	
	// 再生シーン名
	public List<string> loadSceneKeys {get; set;}	
	
	/// <summary>
	/// 読み込むサウンドファイルのIDを返す
	/// </summary>
	/// <param name="sceneKey">シーンのキー</param>
	public static SoundFileIds[] GetSoundFileIds(string sceneKey)
	{
		if (m_MasterTable == null) return null;
		
		List<SoundFileIds> list = new List<SoundFileIds>();
		foreach (var kv in m_MasterTable) 
		{
			var data = kv.Value;
			
			// Records without a scene list are never loaded by scene.
			if (data.loadSceneKeys == null) continue;
			
			if (data.loadSceneKeys.Contains(sceneKey))
			{
				list.Add((SoundFileIds)kv.Key);
			}
		}
		
		return list.ToArray();
	}
	
	//サウンド名 デバック用だが、汎用せいあり
	public string soundIdKey {get; set;}
	
	/// <summary>
	/// ファイル名取得
	/// </summary>
	public string fileName			{get; set;}
	
	/// <summary>
	///  ループ　タイマー
	/// </summary>
	public float  introTime			{get; set;}
	public float  mainEndTime		{get; set;}
	
	/// <summary>
	/// デフォルトのボリューム
	/// </summary>
	public float  volume			{get; set;}
	
	
	/// <summary>
	///	表示しないシーンのファイルIDを返す
	/// </summary>
	/// <param name="sceneKey">ロードしたシーンのキー</param>
	public static SoundFileIds[] GetUnNeedSoundFileIds(string sceneKey)
	{
		if (m_MasterTable == null) return null;
		
		List<SoundFileIds> list = new List<SoundFileIds>();
		foreach (var kv in m_MasterTable) 
		{	
			var data = kv.Value;

			if (data.loadSceneKeys == null) continue;

			// Records listed for this scene or for the common key stay loaded, and records without
			// a scene list are never reported as unneeded either.
			if (data.loadSceneKeys.Contains(sceneKey) || data.loadSceneKeys.Contains(COMMON_KEY)) continue;

			list.Add((SoundFileIds)kv.Key);
		}
		
		return list.ToArray();
	}

	
	/// <summary>
	/// サウンドファイルIDの音量を取得する
	/// </summary>
	/// <param name="fileId">ファイルID</param>
	/// <returns></returns>
	public static float GetSoundVolume(SoundFileIds fileId)
	{
		// A missing table or record falls back to full volume 1.0.
		if (m_MasterTable == null) return 1.0f;
		
		int key = (int)fileId;
		if (m_MasterTable.ContainsKey(key))
		{
			return m_MasterTable[key].volume;
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// ループ時間を取得する
	/// </summary>
	/// <param name="fileId"></param>
	/// <param name="introTime"></param>
	/// <param name="mainEndTime"></param>
	/// <returns></returns>
	public static bool GetLoopTimeInfo(SoundFileIds fileId, out float introTime, out float mainEndTime)
	{
		// The outs are zeroed first, so callers get 0 for both when no record exists; an intro
		// time of 0 keeps AppSoundTrack.Play out of intro-loop mode.
		introTime = 0.0f;
		mainEndTime = 0.0f;
		if (m_MasterTable == null) return false;
		
		int key = (int)fileId;
		if (m_MasterTable.ContainsKey(key))
		{
			introTime	= m_MasterTable[key].introTime;
			mainEndTime = m_MasterTable[key].mainEndTime;
			return true;
		}
		
		return false;
	}
}

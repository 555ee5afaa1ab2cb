/*
 * Per-character data needed when life reaches zero and on the result screen, stored under the
 * "puzzleTempPlayInfo" key. The int slots hold a character count at slot 0, then one block of
 * three slots per character (character ID, creatable skill count, created skill count), with a
 * stride equal to SkillCreateCount's value 3; each character's first-use date is at string slot i.
 * m_CharaNum caches the count, and every per-character getter and setter ignores indexes outside
 * 0..m_CharaNum-1. The created count and date reads also return defaults unless the
 * IsExistSendSkillRecover flag is set.
 */
using UnityEngine;

/// <summary>
/// ライフ０になった時に必要な情報、およびリザルト画面で使用する情報。・
/// !!! ローカルには保存できない仕様 !!!
/// なぜならバイトスにuser_info情報要求してなく
/// 上記条件のリクエストだとcocos2DXと同じの結果が要求できないため
/// </summary>
public class PuzzleTempPlayInfo : GameInfoBase
{

	//Bool値識別子
	public enum BoolDataIndex
	{
		/// <summary>
		/// While false, GetCreateSkillPieceCount returns 0 and GetFirsetCreateSkillPieceUnixTime
		/// returns the Unix epoch.
		/// </summary>
		IsExistSendSkillRecover, //バイトスに送った以前のキャラクターに作成可能数、作成時刻のデータが存在するか
	};

	//Int値
	public enum IntDataIndex
	{
		//クリア時画面に表示するキャラクター数
		CharaNum,
		//キャラクターID
		CharaId,

		//キャラクターに作成可能数		
		SkillEnableCreateCount,
		//前回時刻から何個スキル作成が作成されたか
		SkillCreateCount,
	};

	//String値
	public enum StrDataIndex
	{
		//スキル報酬例
		FirstSkillUseDate,
	};
	//ローカル保存用キー
	private const string SAVE_KEY_PLAYER_DATA = "puzzleTempPlayInfo";

	//--------------------------------------------
	//初期化メソッド
	
	protected override void CheckInitializeData()
	{
		//存在確認、デフォルト値挿入
		CheckInitializeData((int)IntDataIndex.CharaNum, 0);

		// The cached count sets how many character blocks get defaults here and bounds every
		// per-character accessor below.
		m_CharaNum = GetIntData((int)IntDataIndex.CharaNum);

		//クリア時画面キャラ数ぶんループ
		for(int i = 0; i < m_CharaNum; i++)
		{
			//スキル作成可能数、作成数は作成時刻のデータが存在する場合にのみ使われるので、作成時刻データはその内容合わせて存在判定
			CheckInitializeData((int)IntDataIndex.CharaId + ((int)IntDataIndex.SkillCreateCount * i), 0);
			// Character i uses int slots 1+3i, 2+3i and 3+3i; for i = 1 that is 4, 5 and 6, and
			// string slot 1 for its date, so blocks never overlap each other or the count at slot
			// 0.
			CheckInitializeData((int)IntDataIndex.SkillEnableCreateCount + ((int)IntDataIndex.SkillCreateCount * i), 0);
			CheckInitializeData((int)IntDataIndex.SkillCreateCount + ((int)IntDataIndex.SkillCreateCount * i), 0);
			CheckInitializeData((int)StrDataIndex.FirstSkillUseDate + i, string.Empty);
		}
		// The flag defaults to false, hiding created counts and dates until it is set.
		CheckInitializeData((int)BoolDataIndex.IsExistSendSkillRecover, false);
	}

	//--------------------------------------------
	//セットメソッド

	/// <summary>
	/// IsExistSendSkillRecover（送信するスキルベース等リカバリータイム存在判定）
	/// を取得。
	/// </summary>
	public bool IsExistSendSkillRecoverData()
	{
		return GetBoolData((int)BoolDataIndex.IsExistSendSkillRecover);
	}

	//キャラ数
	private int m_CharaNum = 0;

	/// <summary>
	/// キャラナンバー取得。
	/// </summary>
	public int GetCharactorNum()
	{
		return m_CharaNum;
	}

	/// <summary>
	/// キャラナンバーセット、キャラ永続分の配列を配置する
	/// </summary>
	public void SetCharactorNum(int num)
	{
		// Both the stored value and the cache change, so later index checks use the new count; the
		// new blocks have no defaults until CheckInitializeData runs again.
		SetIntData((int)IntDataIndex.CharaNum, num);

		m_CharaNum = num;
	}

	/// <summary>
	/// 作成可能数をセット
	/// </summary>
	/// <param name="charaIndex">Chara index.</param>
	/// <param name="count">Count.</param>
	public void SetEnableCreateSkillPieceCount(int charaIndex, int count)
	{
		// Out-of-range indexes are ignored silently.
		if(charaIndex < 0 || charaIndex >= m_CharaNum) return;	
		SetIntData((int)IntDataIndex.SkillEnableCreateCount + (charaIndex * (int)IntDataIndex.SkillCreateCount), count);
	}

	//キャラ作成可能数受け取り
	public int GetEnableCreateSkillPieceCount(int charaIndex)
	{
		// Out-of-range indexes read as 0.
		if(charaIndex < 0 || charaIndex >= m_CharaNum) return 0;
		return GetIntData((int)IntDataIndex.SkillEnableCreateCount + (charaIndex * (int)IntDataIndex.SkillCreateCount));
	}

	/// <summary>
	/// キャラ作成回数受け取り
	/// </summary>
	public int GetCreateSkillPieceCount(int charaIndex)
	{
		if(charaIndex < 0 || charaIndex >= m_CharaNum) return 0;
		// Returns 0 without the flag even for a valid index.
		if(!IsExistSendSkillRecoverData()) return 0;
		return GetIntData((int)IntDataIndex.SkillCreateCount + (charaIndex * (int)IntDataIndex.SkillCreateCount));
	}

	/// <summary>
	/// 最初のスキル作成時間を返す
	/// 受け取る時点で、どんな状態だったかがわかれば良いので、ミリ秒までは文字列で保存、受け取る時キャストする
	/// </summary>
	public System.DateTime GetFirsetCreateSkillPieceUnixTime(int charaIndex)
	{
		if(charaIndex < 0 || charaIndex >= m_CharaNum) return DateUtils.UNIX_EPOCH;
		if(!IsExistSendSkillRecoverData()) return DateUtils.UNIX_EPOCH;
		// The index is used directly as the string slot, which matches FirstSkillUseDate +
		// charaIndex because FirstSkillUseDate is 0.
		return DateUtils.GetDateTimeFromString(GetStringData(charaIndex));
	}

	/// <summary>
	/// スキル使用日時を更新
	/// </summary>
	public void UpdateCreateSkillPiece(int charaIndex, int cardId, System.DateTime usedDate)
	{
		//仕様変更によりない
	}

	/// <summary>
	/// インデックスにキャラクターIDを入れて保持しておく
	/// クリア画面キャラクター位置検査に使用
	/// </summary>
	public int GetCharaId(int charaIndex)
	{
		// Out-of-range indexes read as 0.
		if(charaIndex < 0 || charaIndex >= m_CharaNum) return 0;
		return GetIntData((int)IntDataIndex.CharaId + (charaIndex * (int)IntDataIndex.SkillCreateCount));
	}

	/// <summary>
	/// インデックスにキャラクターIDを入れて保持しておく
	/// クリア画面キャラクター位置検査に使用
	/// </summary>
	public void SetCharaId(int charaIndex, int charaId)
	{
		if(charaIndex < 0 || charaIndex >= m_CharaNum) return;
		SetIntData((int)IntDataIndex.CharaId + (charaIndex * (int)IntDataIndex.SkillCreateCount), charaId);
	}

	/// <summary>
	/// スキルベースの情報を削除する
	/// </summary>
	public void DeleteBySendedInfo()
	{
		//データクリアしデフォルト値設定しなおし
		Delete();
		// After Delete, re-running CheckInitializeData puts defaults back and re-reads CharaNum
		// into m_CharaNum before the save.
		CheckInitializeData();
		LocalSave(true);
	}

	/// <summary>
	/// ローカル保存データのキー取得
	/// </summary>
	protected override string GetSaveDataKey()
	{
		return SAVE_KEY_PLAYER_DATA;
	}
}

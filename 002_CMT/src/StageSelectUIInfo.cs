/*
 * Holds the stage ID, star count and quest text for a stage picked on stage select; the
 * constructor copies its three arguments into public fields.
 */
using UnityEngine;

//--------------------------------
// ステージセレクト画面のステージ選択時に出力される情報
//--------------------------------
public class StageSelectUIInfo : MonoBehaviour {

//メンバー変数-----------
    public int m_StageId;
    public int m_StarNum;
	public string m_QuestContents;


//メソッド-----------
    //コンストラクタ　これで作成
    public StageSelectUIInfo( int stage_id, int star_num, string questContents)
    {
        m_StageId = stage_id;
        m_StarNum = star_num;
		m_QuestContents = questContents;
    }
}

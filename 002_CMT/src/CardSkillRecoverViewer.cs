/*
 * Shows a card's skill-use recovery gauge, countdown and MAX marker, refreshing them every frame
 * while enabled. Show turns display on and then loads the user card's rarity, level limit and
 * current use count into the gauge; Awake and Hide turn display off. Update re-reads the card by
 * its stored ID each frame, reformats the remaining time and gauge value, and recomputes whether
 * the count is at max. SetEnable applies all visibility: the gauge follows m_IsEnable, the MAX
 * image shows only at max, and the time texts only below max.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class CardSkillRecoverViewer : MonoBehaviour {
	/// <summary>
	/// User card ID being shown; 0 means none. Update does nothing while this is 0 or below.
	/// </summary>
	private int m_UserCardId = 0;
	private bool m_IsEnable = false;
	/// <summary>
	/// Starts true, but Awake hides everything before any card is set.
	/// </summary>
	private bool m_IsMax = true;

	[SerializeField]
	private CardSkillRecoverGaugeBase m_SkillRecoverGauge;
	[SerializeField]
	private Image m_MaxImage;
	[SerializeField]
	private Text m_TimeCaptionText;
	[SerializeField]
	private Text m_TimeText;

	#region プロパティ


	#endregion プロパティ

	#region MonoBehaviourメソッド
	/*
	 * @brief       生成と同時にUIを非表示にしておく
	 * @param       none
	 * @return      none
	 * @date        2016/09/28
	 * @detail      Awake処理
	 */
	void Awake(){
		// 初期は非表示状態にしておく
		Hide();
	}
	/*
	 * @brief       更新処理
	 * @param       none
	 * @return      none
	 * @date        2016/09/28
	 * @detail      Update処理
	 */
	void Update() {
		// 何も表示しない状態なら処理をしない
		if( m_IsEnable == false ) {
			return;
		}

		// IDがおかしければ処理をしない
		if( m_UserCardId <= 0 ) {
			return;
		}

		UserCardData cardData = UserCardData.GetUserCardData( m_UserCardId );

		//実際にゲームが管理している回復時間を取得する
		//回復した日時からの差分で回復するかどうか判断してるため、管理時間数をそのまま表示させると問題がある。
		if( m_TimeText != null ) {
			// Remaining seconds are shown with days folded into hours. For example, 93784 s is 1 d
			// 2 h 3 m 4 s and displays as 26:03:04.
			TimeSpan t = new TimeSpan( 0, 0, cardData.GetTotalSkillRecoverRemainingTime() );
			m_TimeText.text = string.Format( "{0:D2}:{1:D2}:{2:D2}", t.Days * 24 + t.Hours, t.Minutes, t.Seconds );
		}

		if( m_SkillRecoverGauge != null ) {
			int count = cardData.SkillUseCount;
			float rate = cardData.GetNextSkillRecoverRate();
			m_SkillRecoverGauge.SetValue( count, rate );
		}

		//最大表示かどうか
		m_IsMax = cardData.IsSkillUseCountMax();
		// Reapplies visibility with the current enable flag, so reaching or leaving max switches
		// between the MAX image and the time texts without another Show.
		SetEnable( m_IsEnable );
	}

	#endregion //MonoBehaviourメソッド

	#region publicメソッド

	/*
	 * @brief       スキル回復情報を設定して表示する
	 * @param       userCardId	ユーザーカードデータID
	 * @return      none
	 * @date        2016/09/28
	 * @detail      スキル回復情報を設定して表示する
	 */
	public void SetSkillRecoverInfo( int userCardId ) {
		m_UserCardId = userCardId;
		UserCardData cardData = UserCardData.GetUserCardData( userCardId );

		// カードじゃなければ表示しない
		if( cardData.card_id <= 0 ) {
			// A card_id of 0 or less clears the stored ID and hides everything, which also stops
			// Update from refreshing.
			m_UserCardId = 0;
			SetEnable( false );
			return;
		}

		//最大表示かどうか
		m_IsMax = cardData.IsSkillUseCountMax();
		// MAX以外なら回復時間を表示
		if( !m_IsMax ) {
			//実際にゲームが管理している回復時間を取得する
			//回復した日時からの差分で回復するかどうか判断してるため、管理時間数をそのまま表示させると問題がある。
			if( m_TimeText != null ) {
				TimeSpan t = new TimeSpan( 0, 0, cardData.GetTotalSkillRecoverRemainingTime() );
				m_TimeText.text = string.Format( "{0:D2}:{1:D2}:{2:D2}", t.Days * 24 + t.Hours, t.Minutes, t.Seconds );
			}
		}

		if( m_SkillRecoverGauge != null ) {
			int count = cardData.SkillUseCount;
			float rate = cardData.GetNextSkillRecoverRate();
			// Rarity and the gauge maximum (from the skill level) are set only here, not in
			// Update, so they stay as of the last call.
			m_SkillRecoverGauge.SetRarity( cardData.Rarity );
			m_SkillRecoverGauge.SetMax( cardData.GetSkillLevel() );
			m_SkillRecoverGauge.SetValue( count, rate );
		}

		//有効無効チェック
		SetEnable( m_IsEnable );
	}

	/*
	 * @brief       スキル回復情報を表示する
	 * @param       userCardId	ユーザーカードデータID
	 * @return      none
	 * @date        2016/09/12
	 * @detail      表示を有効にして情報を設定する
	 */
	public void Show( int userCardId ) {
		// Enabling first lets the closing SetEnable(m_IsEnable) in SetSkillRecoverInfo keep
		// display on. A non-card ID still forces it off.
		SetEnable( true );
		SetSkillRecoverInfo( userCardId );
	}

	/*
	 * @brief       スキル回復情報を非表示にする
	 * @param       none
	 * @return      none
	 * @date        2016/09/12
	 * @detail      表示を無効にする
	 */
	public void Hide() {
		SetEnable( false );
	}

	#endregion //publicメソッド

	#region privateメソッド

	/// <summary>
	/// The single place visibility is applied. MAX and time displays are mutually exclusive, and
	/// all are off when disabled.
	/// </summary>
	private void SetEnable( bool flag ) {
		m_IsEnable = flag;

		// ゲージ
		if( m_SkillRecoverGauge != null ) {
			m_SkillRecoverGauge.SetVisible( m_IsEnable );
		}

		// MaxのUI
		if( m_MaxImage != null ) {
			m_MaxImage.enabled = m_IsEnable && m_IsMax;
		}

		// 回復時間プレート
		if( m_TimeCaptionText != null ) {
			m_TimeCaptionText.enabled = m_IsEnable && !m_IsMax;
		}

		// 回復時間
		if( m_TimeText != null ) {
			m_TimeText.enabled = m_IsEnable && !m_IsMax;
		}
	}

	#endregion //privateメソッド

}

/*
 * A card node that also shows a gacha status icon. SetStatusIcon picks the icon type from a
 * result, with New taking precedence over LevelUp and then SkillMax, and sets the sprite.
 * GachaResultScrollList may then overwrite the type through SetIconType. OnSelected opens the card
 * result detail window for the shown card and passes it the stored type.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// カードノード。
/// </summary>
public class GachaResultNode : CardNode
{
    /// <summary>ステータスアイコン。</summary>
    public enum IconType : byte
    {
        Non,        //なし
        New,        //New
        LevelUp,    //レベルアップした時のアイコン
        SkillMax,   //スキルMaxのアイコン
        Synth,      //合成カード
        Max
    }

    [SerializeField]
    /// <summary>ステータスアイコン表示用。</summary>
    private Image m_StatusIcon;

    [SerializeField]
    /// <summary>アイコンスプライト格納用配列。</summary>
    private Sprite[] m_IconSprites = new Sprite[(int)IconType.Max];

    /// <summary>ガチャのアイコンの種別</summary>
    private IconType m_CardIconType = IconType.Max;

    /// <summary>
    /// Stays Max until SetStatusIcon or SetIconType assigns a type. SetStatusIcon returns early,
    /// leaving Max, when no icon image is wired.
    /// </summary>
    public IconType CardIconType { get { return this.m_CardIconType; } }

    /// <summary>
    /// ユニット詳細のパラメータを格納
    /// </summary>
    protected override void PrepareDetailWindowParameter()
    {
        PopupWindowManager.TempInitParam.Clear();
        // Uses the same keys as GachaResultList.OnSelected: key 2 holds the card id and key 4
        // holds false.
        PopupWindowManager.TempInitParam.Add(2, m_CardViewer.m_CardId);
        PopupWindowManager.TempInitParam.Add(4, false);
    }

    /// <summary>
    /// 次のシーンにパラメーターを持たせる関数。
    /// </summary>
    public override void OnSelected()
    {
        if (m_CardViewer == null)
        {
            return;
        }
        // Ids of zero or below mean no card is shown, so no window opens.
        if (m_CardViewer.m_CardId <= 0)
        {
            return;
        }

        PrepareDetailWindowParameter();
        CardResultDetailWindow cardResultDetailWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardResultDetail, PopupWindowManager.TempInitParam) as CardResultDetailWindow;

        // カードのタイプセット追加.
        cardResultDetailWindow.SetCardIconType(m_CardIconType);
    }

    /// <summary>
    /// ステータスアイコンの設定。
    /// </summary>
    /// <param name="result">結果データ</param>
    /// <param name="isNew">新規フラグ</param>
    public void SetStatusIcon(GashaDo result, bool isNew)
    {
        if (m_StatusIcon == null)
        {
            return;
        }

        // NEW.
        if (isNew)
        {
            m_CardIconType = IconType.New;
        }
        // LevelUp.
        else if (result.skill_lvup > 0)
        {
            m_CardIconType = IconType.LevelUp;
        }
        // SkillMax.
        else if (result.skill_lvmax > 0)
        {
            m_CardIconType = IconType.SkillMax;
        }
        else
        {
            m_CardIconType = IconType.Non;
        }

        // The sprite is replaced only for a type with an entry in the array. Non also hides the
        // image, and nothing here shows it again.
        if (m_IconSprites.Length > (byte)m_CardIconType &&
            null != m_IconSprites[(int)m_CardIconType])
        {
            m_StatusIcon.sprite = m_IconSprites[(int)m_CardIconType];
        }

        if (m_CardIconType == IconType.Non)
        {
            m_StatusIcon.enabled = false;
        }
    }

    public void SetIconType(IconType iconType)
    {
        // Only stores the type; the sprite already on the image is not changed.
        m_CardIconType = iconType;
        Debug.LogError("d");
    }
}

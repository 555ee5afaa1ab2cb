/*
 * Shows the cards from the latest gacha result, read from GamePlayData's gasha_do API data. Awake
 * first writes each result's stock, skill and growth values into UserCardData, then starts one of
 * two coroutines: a single-card layout for one result, or a list layout otherwise. Each coroutine
 * loads a CharaDataPack per result, derives a status icon with GetStatusIcon, sets the cards and
 * icons, and finally sets isEndCardLoad. iconList and m_CharaDataPack share indices with the
 * result array, which OnSelected and GetCardGrowUp rely on, and OnDestroy releases the packs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;


/// <summary>
/// ガチャ結果表示。
/// </summary>
public class GachaResultList : MonoBehaviour
{
    /// <summary>ステータスアイコン。</summary>
    public enum IconType : byte
    {
        /// <summary>
        /// Order matters: the list merge keeps the highest value among copies of one character, so
        /// Synth outranks SkillMax, SkillMax outranks LevelUp, and so on. Max doubles as the sprite
        /// array length.
        /// </summary>
        Non,        //なし
        New,        //New
        LevelUp,    //レベルアップした時のアイコン
        SkillMax,   //スキルMaxのアイコン
        Synth,      //合成カード
        Max
    }

    [SerializeField]
    /// <summary>キャラカード表示用プレハブ、単発時のみの使用</summary>
    private CardRenderer m_CardRendererOneData;
    [SerializeField]
    /// <summary>NEWアイコン表示用プレハブ、単発時のみの使用</summary>
    private Image m_NewIconOneData;
    [SerializeField]
    /// <summary>レベル/スキルMaxアップアイコン表示用プレハブ、単発時のみの使用</summary>
    private Image m_StatusIconOneData;
    [SerializeField]
    /// <summary>キャラカード表示用プレハブリスト</summary>
    private List<CardRenderer> m_CardRendererTenDatas;
    [SerializeField]
    /// <summary>NEWアイコン表示用プレハブリスト</summary>
    private List<Image> m_NewIconTenDatas;
    [SerializeField]
    /// <summary>レベル/スキルMaxアップアイコン表示用プレハブリスト</summary>
    private List<Image> m_StatusIconTenDatas;

    /// <summary>
    /// Indexed by IconType. SetDisplayIconState skips missing or out-of-range entries.
    /// </summary>
    [SerializeField]
    /// <summary>アイコンスプライト格納用配列</summary>
    private Sprite[] m_IconSprites = new Sprite[(int)IconType.Max];

    /// <summary>キャラデータパック。</summary>
    private List<CharaDataPack> m_CharaDataPack = new List<CharaDataPack>();

    /// <summary>描画用スプライトリスト</summary>
    private List<IconType> iconList = new List<IconType>();

    /// <summary>結果取得完了フラグ</summary>
    public bool isEndCardLoad = false;

    /// <summary>
    /// 初期化処理。
    /// </summary>
    private void Awake()
    {
        // With no gasha_do data, nothing is shown and isEndCardLoad stays false.
        if(!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.gasha_do))
        {
            return;
        }
        //APIで取得したガチャ結果を入手
        GashaDo[] resultData = (GashaDo[])SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gasha_do];
        //カードの表示種類を取得
        foreach (GashaDo gashaDo in resultData)
        {
            // Creates a record for a character not yet held, then copies the result's stock, skill
            // and growth values onto it before display.
            if(!UserCardData.IsHaveUserCard(gashaDo.chara_id))
            {
                UserCardData.UpdateUserCardData(new UserCardData(gashaDo.chara_id, 0, true, 0));
            }
            UserCardData cardData = UserCardData.GetUserCardData(gashaDo.chara_id);
            cardData.stock           = gashaDo.stock;
            cardData.skill_stock     = gashaDo.skill_stock;
            cardData.skill_max_stock = gashaDo.skill_max_stock;
            cardData.card_grow_exp   = gashaDo.skill_exp;
            UserCardData.UpdateUserCardData(cardData);
        }
        
        // For example, ten results take the list layout and one result takes the single-card
        // layout.
        if (resultData.Length > 1)
        {
            //リストを10枚表示
            m_CardRendererOneData.gameObject.SetActive(false);
            StartCoroutine(OnSetGachaTenResultCard(resultData));
        }
        else
        {
            //単発表示
            m_CardRendererTenDatas.ForEach(m => m.gameObject.SetActive(false));
            StartCoroutine(OnSetGachaOneResultCard(resultData[0]));
        }
    }

    /// <summary>
    /// 破棄処理
    /// </summary>
    public void OnDestroy()
    {
        ClearCharaDataPacks();
    }

    /// <summary>
    /// キャラクターデータパックのクリア処理。
    /// </summary>
    private void ClearCharaDataPacks()
    {
        // The list is null after a first clear, so a second call does nothing.
        if (m_CharaDataPack == null)
        {
            return;
        }

        for (int i = 0, max = m_CharaDataPack.Count; i < max; ++i)
        {
            if (m_CharaDataPack[i] != null)
            {
                // Each pack is released and its slot nulled before the list itself is dropped.
                m_CharaDataPack[i].Release();
                m_CharaDataPack[i] = null;
            }
        }

        m_CharaDataPack = null;
    }

    /// <summary>
    /// ガチャで取得したカード結果取得単発用
    /// </summary>
    private IEnumerator OnSetGachaOneResultCard(GashaDo gashaDo)
    {
        CharaDataPack pack = new CharaDataPack();
        // Waits one frame at a time until the pack finishes loading.
        pack.Load(UserCardData.GetUserCardData(gashaDo.obj_id), false);
        while (pack.IsLoading)
        {
            yield return new WaitForEndOfFrame();
        }
        m_CharaDataPack.Add(pack);
        // exist == 0 is treated as a new card.
        iconList.Add(GetStatusIcon(gashaDo, gashaDo.exist == 0));
        
        // 1枚目なら0番目に格納.
        SetDisplayCardData(m_CardRendererOneData, m_CharaDataPack[0]);
        // A New card shows only the New icon and hides the status icon; any other type goes to the
        // status icon and hides New.
        if (iconList[0] == IconType.New)
        {
            SetDisplayIconState(m_NewIconOneData, iconList[0]);
            SetDisplayIconState(m_StatusIconOneData, IconType.Non);
        }
        else
        {
            SetDisplayIconState(m_StatusIconOneData, iconList[0]);
            SetDisplayIconState(m_NewIconOneData, IconType.Non);
        }

        isEndCardLoad = true;
        yield break;
    }

    /// <summary>
    /// ガチャで取得したカード結果取得更新用
    /// </summary>
    private IEnumerator OnSetGachaTenResultCard(GashaDo[] result)
    {
        // GashaDo毎にCharaDataPackを設定.
        foreach (GashaDo gashaDo in result)
        {
            // Packs load one after another, each awaited before the next starts, so
            // m_CharaDataPack ends up in result order.
            CharaDataPack pack = new CharaDataPack();
            pack.Load(UserCardData.GetUserCardData(gashaDo.obj_id), false);
            while (pack.IsLoading)
            {
                yield return new WaitForEndOfFrame();
            }
            m_CharaDataPack.Add(pack);
        }

        // GashaDo毎にIconTypeを設定.
        foreach (GashaDo gashaDo in result)
        {
            iconList.Add(GetStatusIcon(gashaDo, gashaDo.exist == 0));
        }

        // カード表示に対しての場所を決める.
        for (int i = 0, max = result.Length; i < max; i++)
        {
            // Needs at least result.Length renderers and icon images in the ten-card lists.
            SetDisplayCardData(m_CardRendererTenDatas[i], m_CharaDataPack[i]);
            if (iconList[i] == IconType.New)
            {
                SetDisplayIconState(m_NewIconTenDatas[i], iconList[i]);
                SetDisplayIconState(m_StatusIconTenDatas[i], IconType.Non);
            }
            else
            {
                SetDisplayIconState(m_StatusIconTenDatas[i], iconList[i]);
                SetDisplayIconState(m_NewIconTenDatas[i], IconType.Non);
            }
        }

        // 同じキャラでリストを当てる.
        foreach (CharaDataPack charaData in m_CharaDataPack)
        {
            // For each pack, this collects the indices of every result with the same CharaId and
            // raises all of them to the highest IconType among them. For example, one character at
            // indices 1, 4 and 7 with New, Non and LevelUp becomes LevelUp at all three. It runs
            // after the icons are drawn, so it changes iconList, which GetCardGrowUp reads, and
            // not the images already set.
            List<int> ii = new List<int>();
            IconType updateIconType = IconType.Non;
            for (int c = 0; c < m_CharaDataPack.Count; c++)
            {
                if (charaData.CharaId == m_CharaDataPack[c].CharaId)
                {
                    ii.Add(c);
                }
            }

            ii.ForEach(i =>
                {
                    if (updateIconType < iconList[i])
                    {
                        updateIconType = iconList[i];
                    }
                });

            ii.ForEach(i =>
                {
                    iconList[i] = updateIconType;
                });
        }

        isEndCardLoad = true;

        yield break;
    }

    /// <summary>
    /// ガチャ結果のカードをセット
    /// </summary>
    private void SetDisplayCardData(CardRenderer cardData, CharaDataPack charaData)
    {
        cardData.Set(charaData, false);
    }
    /// <summary>
    /// ガチャ結果のステータスアイコンをセット
    /// </summary>
    private void SetDisplayIconState(Image iconImage, IconType iconType)
    {
        // A missing image is ignored.
        if(iconImage == null)
        {
            return;
        }

        // The sprite is swapped only when the array has an entry for this type; otherwise the
        // image keeps its current sprite.
        if (m_IconSprites.Length > (byte)iconType &&
            null != m_IconSprites[(int)iconType])
        {
            iconImage.sprite = m_IconSprites[(int)iconType];
        }

        // Non hides the image, and nothing in this method shows it again.
        if (iconType == IconType.Non)
        {
            iconImage.enabled = false;
        }
    }

    /// <summary>
    /// ステータスアイコンの判定。
    /// </summary>
    /// <param name="result">結果データ</param>
    /// <param name="isNew">新規フラグ</param>
    /// <returns>表示するアイコンタイプを返す。</returns>
    public IconType GetStatusIcon(GashaDo result, bool isNew)
    {
        // A null result gives Non. Precedence is New, then LevelUp, then SkillMax, so a card that
        // both levelled up and hit skill max reports LevelUp.
        if (result == null)
        {
            return IconType.Non;
        }
        // NEW.
        if (isNew)
        {
            return IconType.New;
        }
        // LevelUp.
        if (result.skill_lvup > 0)
        {
            return IconType.LevelUp;
        }
        // SkillMax.
        if (result.skill_lvmax > 0)
        {
            return IconType.SkillMax;
        }

        return IconType.Non;
    }

    /// <summary>
    /// 次のシーンにパラメーターを持たせる関数。
    /// </summary>
    /// <param name="clickListNumber">クリックされたカードの番号</param>
    public void OnSelected(int clickListNumber)
    {
        // The list is null after OnDestroy has cleared the packs, and numbers past its end are
        // ignored.
        if (m_CharaDataPack == null)
        {
            return;
        }
        if (m_CharaDataPack.Count <= clickListNumber)
        {
            return;
        }

        // ユニット情報詳細のパラメータを格納
        PopupWindowManager.TempInitParam.Clear();
        // Key 2 carries the character id and key 4 carries false. The shared TempInitParam is
        // cleared first so earlier entries don't leak in.
        PopupWindowManager.TempInitParam.Add(2, m_CharaDataPack[clickListNumber].CharaId);
        PopupWindowManager.TempInitParam.Add(4, false);
        
        CardResultDetailWindow popup = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardDetail, PopupWindowManager.TempInitParam) as CardResultDetailWindow;
    }

    /// <summary>
    /// 出すアニメーション・エフェクトがどれがあるか判定
    /// </summary>
    /// <returns>trueの場合、カードは増えているってこと</returns>
    public bool GetCardGrowUp()
    {
        bool isGrow = false;

        for (int i = 0, max = iconList.Count; i < max; i++)
        {
            // Any icon other than Non or Max counts, so one LevelUp among nine Non returns true.
            if (iconList[i] == IconType.New
                || iconList[i] == IconType.Synth
                || iconList[i] == IconType.LevelUp
                || iconList[i] == IconType.SkillMax)
            {
                isGrow = true;
                break;
            }
        }

        return isGrow;
    }
}

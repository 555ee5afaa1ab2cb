/*
 * Collects card growth results, merges them per character, writes the merged totals into the
 * user's card records, and then replays each character's skill-gauge growth one popup at a time.
 * AddGrowDataAndUpdateCardData merges a CardGrowData into m_GrowList, or adds a new entry, and
 * updates the card and collection data at once. PlayGrowing takes the first entry with an exp gain
 * and pushes the CardGrow popup using the shared PopupWindowManager.TempInitParam. OnNextData,
 * given the window, schedules the next entry after a timer. OnEndData runs when entries run out or
 * the window is gone; it may open the first-growth tutorial, and it resets all state.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plain carrier for one growth result, copied field by field from a GashaDo. The default
/// constructor zeroes every field except skill_stock and skill_max_stock, which start at 1, the
/// same floor GrowMergeData uses.
/// </summary>
public class CardGrowData
{
    public CardGrowData()
    {
        chara_id           = 0;
        exist              = 0;
        obj_id             = 0;
        obj_kind           = 0;
        obj_value          = 0;
        skill_exp          = 0;
        skill_lv           = 0;
        skill_lvup         = 0;
        skill_lvmax        = 0;
        stock              = 0;
        skill_stock        = 1;
        skill_max_stock    = 1;
    }
    public CardGrowData(GashaDo gashaDo)
    {
        chara_id        = gashaDo.chara_id;
        exist           = gashaDo.exist;
        obj_id          = gashaDo.obj_id;
        obj_kind        = gashaDo.obj_kind;
        obj_value       = gashaDo.obj_value;
        skill_exp       = gashaDo.skill_exp;
        skill_lv        = gashaDo.skill_lv;
        skill_lvup      = gashaDo.skill_lvup;
        skill_lvmax     = gashaDo.skill_lvmax;
        stock           = gashaDo.stock;
        skill_stock     = gashaDo.skill_stock;
        skill_max_stock = gashaDo.skill_max_stock;
    }

    public int chara_id { get; set; }
    public int exist { get; set; }
    public int obj_id { get; set; }
    public int obj_kind { get; set; }
    public int obj_value { get; set; }
    public int skill_exp { get; set; }
    public int skill_lv { get; set; }
    public int skill_lvup { get; set; }
    public int skill_lvmax { get; set; }
    public int stock { get; set; }
    public int skill_stock { get; set; }
    public int skill_max_stock { get; set; }
};

public class CardGrowManager : SingletonBase<CardGrowManager> 
{
    /// <summary>
    /// Accumulates every growth result for one character into a single before/after pair for
    /// display.
    /// </summary>
    public class GrowMergeData
    {
        /// <summary>
        /// Starts at level 1 with exp 0. If the user already owns the card, both start and end take
        /// its current grow exp and skill level, so only later merges can raise the end.
        /// </summary>
        public GrowMergeData(int _id)
        {
            chara_id          = _id;
            start_level       = 1;
            start_exp         = 0;
            end_level         = 1;
            end_exp           = 0;
            skill_lvmax       = false;
            total_stock       = 0;
            change_stock_num  = 0;
            skill_stock       = 1;
            skill_max_stock   = 1;
            is_new            = false;
            current_gauge     = new SkillGaugeData();
            end_gauge         = new SkillGaugeData();

            if(UserCardData.IsHaveUserCard(_id))
            {
                UserCardData data = UserCardData.GetUserCardData(_id);
                start_exp = data.card_grow_exp; 
                start_level = data.GetSkillLevel();
                end_exp = start_exp;
                end_level = start_level;
            }
        }

        public int  chara_id{ get; private set; }
        public int  start_level{ get; private set; }
        public int  start_exp{ get; private set; }
        public int  end_level{ get; private set; }
        public int  end_exp{ get; private set; }
        public bool skill_lvmax{ get; private set; }
        public int  total_stock{ get; private set; }
        public int  change_stock_num{ get; private set; }
        public int  skill_stock { get; private set; }
        public int  skill_max_stock { get; private set; }
        public bool is_new{ get; private set; }


        public SkillGaugeData current_gauge;
        public SkillGaugeData end_gauge;

        /// <summary>
        /// Rejects null input and other characters. The end exp and level come from the record with
        /// the highest skill_exp: with start 50 and records of 80 then 70, the end stays 80. Flags
        /// are sticky: one record with skill_lvmax above 0, or with exist at or below 0, sets them
        /// for good. Stock counts keep maxima, and change_stock_num counts records with positive
        /// stock.
        /// </summary>
        public bool Merge(CardGrowData data)
        {
            if(data == null){ return false; }

            if(data.chara_id != chara_id){ return false; }

            // 成長後の経験値
            if(data.skill_exp > end_exp)
            {
                end_exp   = data.skill_exp;
                end_level = data.skill_lv;
            }

            // スキル合成フラグ
            if(data.skill_lvmax > 0)
            {
                skill_lvmax = true;
            }

            // 新規カード
            if(data.exist <= 0)
            {
                is_new = true;
            }

            // 獲得ストック数
            if(data.stock > 0)
            {
                if(total_stock < data.stock)
                {
                    total_stock = data.stock;
                }
                change_stock_num++;
            }

            // スキルストック数
            if(data.skill_stock > skill_stock)
            {
                skill_stock = data.skill_stock;
            }
            if(data.skill_max_stock > skill_max_stock)
            {
                skill_max_stock = data.skill_max_stock;
            }
            return true;
        }

        // スキルゲージの計算
        public bool Calculate()
        {
            if(chara_id <= 0)            { return false; }
            // With no exp gain there is no gauge to animate, so the entry is reported as not
            // calculable.
            if(end_exp <= start_exp)     { return false; }

            SkillGrowData master_data = CardMasterData.GetMasterData(chara_id).GetSkillMasterData().GetGrowData();
            // The out parameters replace the placeholder gauges made in the constructor.
            master_data.GrowSkillGaugesByAddExp(start_exp, end_exp - start_exp, out current_gauge, out end_gauge);
            return true;
        }
    }

    /// <summary>
    /// Pending growth entries, one per character, removed from the front as they are shown.
    /// m_IsPlayingGrow stops PlayGrowing from starting a second run, and m_GrowWindow is the popup
    /// reused for later entries.
    /// </summary>
    private List<GrowMergeData> m_GrowList = new List<GrowMergeData>();
    private bool m_IsPlayingGrow = false;
    private CardGrowWindow m_GrowWindow = null;

    public bool IsExistGrowCard {
        get {
            return m_GrowList.Count > 0; }
    }

    public bool IsPlayingGrow {
        get { return m_IsPlayingGrow; }
    }

    protected override void Initialize()
    {
        m_GrowWindow = null;
        m_GrowList.Clear();
        m_IsPlayingGrow = false;
    }

    public override void Release()
    {
        base.Release();
        m_GrowWindow = null;
        m_GrowList.Clear();
        m_IsPlayingGrow = false;
    }

    public void AddGrowDataAndUpdateCardData(CardGrowData grow)
    {
        int        charaID = grow.chara_id;
        if(charaID <= 0) { return; }

        GrowMergeData current_data = null;

        // まずカードを未取得扱いで登録
        if(!UserCardData.IsHaveUserCard(charaID))
        {
            UserCardData.UpdateUserCardData(new UserCardData(charaID, 0, true, 0));
        }

        // リストに登録 
        for(int i = 0, max = m_GrowList.Count; i < max; ++i)
        {
            if(m_GrowList[i].chara_id == charaID)
            {
                m_GrowList[i].Merge(grow);
                current_data = m_GrowList[i];
                break;
            }
        }
        // Order matters here. The new entry reads its start exp and level from the card record
        // before card_grow_exp is overwritten below. If it were created after that write,
        // start_exp would equal end_exp and Calculate would reject it. Later records for the same
        // character merge into the existing entry and keep the original start.
        if(current_data == null)
        {
            current_data = new GrowMergeData(charaID);
            current_data.Merge(grow);
            m_GrowList.Add(current_data);
        }

        // カード情報をアップデート
        UserCardData card_data = UserCardData.GetUserCardData(charaID);
        // Stock is the largest single stock value merged so far, not a sum: records with stock 2
        // and 5 leave 5.
        card_data.stock = current_data.total_stock;
        card_data.skill_stock = current_data.skill_stock;
        card_data.skill_max_stock = current_data.skill_max_stock;

        card_data.card_grow_exp = current_data.end_exp;
        UserCardData.UpdateUserCardData(card_data);

        // Adds the card to the collection list only if it is missing, and pushes the collection
        // back only in that case.
        CharacterCollection characterCollection = (CharacterCollection)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.card_collection];
        if(!characterCollection.character_collection.Contains(card_data.CardId))
        {
            characterCollection.character_collection.Add(card_data.CardId);
            SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.card_collection, characterCollection);
        }
    }

    /// <summary>
    /// Returns true without restarting if a run is already playing. Returns false when nothing is
    /// queued or no entry has an exp gain.
    /// </summary>
    public bool PlayGrowing()
    {
        if(m_IsPlayingGrow)
        {
            return true;
        }

        if(!IsExistGrowCard)
        {
            return false;
        }

        if(!InitGrowWindowParam())
        {
            return false;
        }

        m_IsPlayingGrow = true;
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardGrow, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
        return true;
    }

    /// <summary>
    /// Precondition: the list is not empty, because index 0 is read unchecked. Removes entries
    /// until one passes Calculate, dropping entries without exp gain unseen. If none remain,
    /// OnEndData(false) clears everything, including m_GrowWindow, and the method returns false.
    /// </summary>
    bool InitGrowWindowParam()
    {
        GrowMergeData data = m_GrowList[0];
        m_GrowList.RemoveAt(0);
        while(!data.Calculate())
        {
            if(!IsExistGrowCard)
            {
                OnEndData(false);
                return false;
            }
            data = m_GrowList[0];
            m_GrowList.RemoveAt(0);
        }
        SkillGrowData skill_data = CardMasterData.GetMasterData(data.chara_id).GetSkillMasterData().GetGrowData();
        int skillMaxLevel = skill_data.GetSkillMaxLevel();

        PopupWindowManager.TempInitParam.Clear();
        // Key 2 gets the chara id, 3 the start level, 4 the start gauge rate, 5 the end level, 6
        // the end gauge rate, 7 the skill max level, and 8 whether the list is empty after this
        // removal.
        PopupWindowManager.TempInitParam.Add(2, data.chara_id);
        PopupWindowManager.TempInitParam.Add(3, data.start_level);
        PopupWindowManager.TempInitParam.Add(4, data.current_gauge.GetGaugeRate());
        PopupWindowManager.TempInitParam.Add(5, data.end_level);
        PopupWindowManager.TempInitParam.Add(6, data.end_gauge.GetGaugeRate());
        PopupWindowManager.TempInitParam.Add(7, skillMaxLevel);
        PopupWindowManager.TempInitParam.Add(8, !IsExistGrowCard);

        return true;
    }

    public void OnNextData(CardGrowWindow window)
    {
        if(window == null)
        {
            OnEndData(true);
            return;
        }

        // Keeps the window for reuse, then registers OnNextWindowOpen on a SimpleTimer played with
        // 0.5.
        m_GrowWindow = window;
        //次のサイクルに以降
        SimpleTimer sleepTimer = new SimpleTimer();
        sleepTimer.OnStopEvent += OnNextWindowOpen;
        sleepTimer.Play(0.5f);
    }

    void OnNextWindowOpen()
    {
        if(m_GrowWindow == null)
        {
            OnEndData(true);
            return;
        }

        InitGrowWindowParam();
        // When InitGrowWindowParam runs out of entries it has already called OnEndData, which
        // nulls m_GrowWindow. This check detects that case and ends with the tutorial allowed.
        if(m_GrowWindow == null)
        {
            OnEndData(true);
            return;
        }

        m_GrowWindow.Init(PopupWindowManager.TempInitParam);
        m_GrowWindow.Open(false);
    }

    /// <summary>
    /// Runs the party special-skill check, then does one of two things. It hands off to the
    /// first-growth tutorial only when isOpenGrowWindow is true and the tutorial is not marked
    /// seen; otherwise it closes the growth window. In both cases the window reference, the list
    /// and the playing flag are reset, so a later PlayGrowing starts fresh.
    /// </summary>
    public void OnEndData(bool isOpenGrowWindow)
    {
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSkillGrowingPartyAndSpecialSkill();

        if(IsNotLookTutorialGrowWindow() && isOpenGrowWindow)
        {
            SingletonBase<CardGrowManager>.GetInstance().OnOpenTutorialGrowWindow();
        }
        else if(m_GrowWindow != null)
        {
            m_GrowWindow.CloseAndDestroy();
        }
        m_GrowWindow = null;

        m_GrowList.Clear();
        m_IsPlayingGrow = false;
    }

    public void OnOpenTutorialGrowWindow()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
        TutorialGuideWindow.Play(AppDefine.TutorialGuide.SkillFirstGrow);
    }

    /// <summary>
    /// Returns false only when the tutorial_guide data holds a SkillFirstGrow entry whose
    /// tutorial_check_flag is set. Missing data, a null list or no matching entry all count as not
    /// seen.
    /// </summary>
    public bool IsNotLookTutorialGrowWindow()
    {
        if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.tutorial_guide)) { return true; }

        List<TutorialGuide> tutorialGuideList = (List<TutorialGuide>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.tutorial_guide];

        if (tutorialGuideList == null) { return true; }

        TutorialGuide tutorialData_Menu = tutorialGuideList.Find((TutorialGuide l) =>
        {
            return (l.tutorial_id == (int)AppDefine.TutorialGuide.SkillFirstGrow);
        });

        if (tutorialData_Menu == null) { return true; }

        if (!tutorialData_Menu.tutorial_check_flag)
        {
            return true; 
        }
        return false;
    }
}

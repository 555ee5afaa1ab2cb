/*
 * Drives the party rotation of the endless puzzle mode: one character is playable at a time, and
 * each exchange advances m_PartyNo, preloads upcoming characters, plays a slide-out/slide-in card
 * effect and refreshes the strip of next-character icons. Prepare resets the counter and caches
 * the exchange card's resting position, and SetFirstCharactor stores the manager and makes party 0
 * playable. PlayExchangePlayableCharactor starts the OnExchangeEffect coroutine, whose end clears
 * IsExchangePlaying and fires the stored callback. Once the counter passes the party size,
 * IsAllSkillUsed becomes true, the skill gauge is marked ended and every icon slot is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// パズルの進行に合わせて現在の攻撃対象キャラクターリスト一覧を更新する
public class InfinityPartyView : PuzzlePartyViewBase
{
    // プレイヤーの次の攻撃対象キャラクター一覧を表示するパネルの親オブジェクト
    [SerializeField]
    private List<GameObject> m_NextCharaIconParentObjects;

    // プレイヤーの次の攻撃対象キャラクター一覧を表示するパネル
    [SerializeField]
    private List<Image> m_NextCharaIcons;


    // プレイヤーのキャラ交代エフェクトを表示するオブジェクト
    [SerializeField]
    private GameObject m_ExchangeCardObject;

    // プレイヤーのキャラ交代エフェクトを表示するキャラレンダラー
    [SerializeField]
    private CardRenderer m_ExchangeCardRenderer;

    // プレイヤーのキャラ交代エフェクトのスライドアウト（切り替わったときのスライド）
    [SerializeField]
    protected CharaSlideInAnimation m_ExchangeSlideOutAnimation;

    // プレイヤーのキャラ交代エフェクトのスライドイン（切り替わったときのスライド）
    [SerializeField]
    protected CharaSlideInAnimation m_ExchangeSlideInAnimation;


    /// <summary>
    /// Index of the current playable party member. It starts at 0 and advances by one per exchange.
    /// </summary>
    private int m_PartyNo = 0;

    /// <summary>
    /// Sets both how many upcoming icons are shown and how far ahead loading reaches. With 3, after
    /// moving to member 2 the icons show members 3 to 5 and member 5 is requested for loading.
    /// </summary>
    public int MaxDisplayValue = 3;

    [SerializeField]
    protected GameObject m_TxtUseUp;
    [SerializeField]
    protected GameObject m_TxtNext;


    /// <summary>
    /// Set once the counter runs past the last member; only Prepare clears it again.
    /// </summary>
    private bool m_IsAllSkillUsed = false;
    public override bool IsAllSkillUsed { get { return m_IsAllSkillUsed; } }


    /// <summary>
    /// True from the start of an exchange until OnExchangeEffect reaches its end.
    /// </summary>
    private bool m_IsExchangePlaying = false;
    public override bool IsExchangePlaying { get { return m_IsExchangePlaying; } }
    

    /// <summary>
    /// Captured in Prepare and restored before and after each effect; it stays zero when there is
    /// no card object.
    /// </summary>
    private Vector3 m_ExchangeDefaultPosition = Vector3.zero;
    


    public override void Prepare()
    {
        // Prepare has to run before SetFirstCharactor, which reads m_PartyNo for the first
        // playable character.
        m_PartyNo = 0;
        m_IsAllSkillUsed = false;
        m_ExchangeDefaultPosition = Vector3.zero;

        if (m_ExchangeCardObject != null)
        {
            m_ExchangeDefaultPosition = m_ExchangeCardObject.transform.localPosition;
            m_ExchangeCardObject.SetActive(false);
        }
    }


    public override void SetFirstCharactor(PuzzleCharaManager charaMgr)
    {
        base.SetFirstCharactor(charaMgr);


        if (charaMgr != null)
        {
            charaMgr.SetPlayableCharactor(m_PartyNo);
        }

        // The strip starts with the used-up text; SetNextCharaIcon switches to the next text as
        // soon as one upcoming character exists.
        if (m_TxtUseUp != null)
        {
            m_TxtUseUp.SetActive(true);
        }

        if (m_TxtNext != null)
        {
            m_TxtNext.SetActive(false);
        }

        SetNextCharaIcon(m_PartyNo + 1);
    }



    public override PuzzlePartyViewBase PlayExchangePlayableCharactor(System.Action callback)
    {
        // The base call stores the callback so that EndExchangePlayableCharactor can fire it
        // later.
        base.PlayExchangePlayableCharactor(callback);

        // When no characters remain, the callback fires at once and null tells the caller that no
        // effect is running.
        if (IsAllSkillUsed)
        {
            EndExchangePlayableCharactor();
            return null;
        }

        m_IsExchangePlaying = true;
        // The coroutine runs on this component, so the flag is cleared only when OnExchangeEffect
        // reaches its last lines.
        StartCoroutine(OnExchangeEffect());

        return this;
    }


    /// <summary>
    /// Called through OnChangeNextCharaCall after m_PartyNo has already been advanced.
    /// </summary>
    public override void SetNextPlayableCharactor()
    {
        if(m_CharaManager != null)
        {
            m_CharaManager.SetPlayableCharactor(m_PartyNo);
        }

        SetNextCharaIcon(m_PartyNo + 1);
    }


    /// <summary>
    /// 次の攻撃対象一覧を設定する
    /// </summary>
    /// <param name="partyIndex">表示を開始するパーティ番号</param>
    private void SetNextCharaIcon(int partyIndex)
    {
        // With -1 the partyIndex check below fails for every slot, so all icons are hidden and the
        // used-up text is shown.
        if (m_NextCharaIcons == null) return;

        if (m_CharaManager == null) return;

        // Stays true only while no slot has found a character. For example, with a party of 4 at
        // member 3, slots for members 4 to 6 are empty, so the used-up text stays.
        bool isAllSkillUsed = true;

        for (int indexIncrement = 0; indexIncrement < MaxDisplayValue; indexIncrement++)
        {
            int index = partyIndex + indexIncrement;

            // This returns instead of breaking, so slots and labels past the shorter list keep
            // their previous state.
            if (indexIncrement >= m_NextCharaIconParentObjects.Count || indexIncrement >= m_NextCharaIcons.Count)
            {
                return;
            }


            GameObject iconParentObject = m_NextCharaIconParentObjects[indexIncrement];
            Image iconImage = m_NextCharaIcons[indexIncrement];


            // A slot is hidden when this lookup yields null or a pack without a CharaSet.
            CharaDataPack nextCharaData = m_CharaManager.GetPartyCharactorData(index);

            // キャラデータが作成出来ている場合
            if (partyIndex >= 0 && nextCharaData != null && nextCharaData.CharaSet != null)
            {
                if (iconParentObject != null && iconParentObject.activeSelf == false)
                {
                    iconParentObject.SetActive(true);
                }

                if (iconImage != null)
                {
                    // A new loader is created for each filled slot on every call, each one bound
                    // to its own Image.
                    ThumbnailLoader loader = new ThumbnailLoader();
                    loader.SetTarget(iconImage);
                    loader.LoadThumbnail(ObjKind.Card, nextCharaData.CharaId);
                }

                if (m_TxtUseUp != null)
                {
                    m_TxtUseUp.SetActive(false);
                }

                if (m_TxtNext != null)
                {
                    m_TxtNext.SetActive(true);
                }

                isAllSkillUsed = false;
            }
            // 次キャラクターの表示無し
            else
            {
                if (iconParentObject != null)
                {
                    iconParentObject.SetActive(false);
                }
            }

            iconParentObject = null;
            iconImage = null;

            // Checked on each pass. Once any slot has found a character the flag stays false, and
            // the next text remains.
            if (isAllSkillUsed && m_TxtUseUp != null)
            {
                m_TxtUseUp.SetActive(true);

                if (m_TxtNext != null)
                {
                    m_TxtNext.SetActive(false);
                }
            }
        }
    }

    private IEnumerator OnExchangeEffect()
    {
        if (m_CharaManager != null)
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();

            // 全キャラクターの攻撃が終了していない場合
            if (m_IsAllSkillUsed == false)
            {
                // The outgoing index is kept so that its model can be released after the switch.
                int OldCharaNo = m_PartyNo;

                m_PartyNo++;

                // For example, with a party of 3 the exchanges move 0→1 and 1→2. The third reaches
                // 3 >= 3, ends the rotation and plays no card effect.
                if (m_PartyNo >= m_CharaManager.PartyCharaNum)
                {
                    m_IsAllSkillUsed = true;
                    OnChangeNextCharaCall();
                }
                else
                {
                    // Requests the look-ahead member, then waits frame by frame until the manager
                    // stops reporting loading.
                    m_CharaManager.LoadNextSubCharactor(m_PartyNo + MaxDisplayValue);

                    while (m_CharaManager.IsLoading() ==true)
                    {
                        yield return wait;
                    }

                    if (m_ExchangeCardObject != null)
                    {
                        m_ExchangeCardObject.SetActive(true);
                        m_ExchangeCardObject.transform.localPosition = m_ExchangeDefaultPosition;
                    }

                    if (m_ExchangeCardRenderer != null)
                    {
                        // The copy is taken from MainCareRenderer before ChangeMainCardChara
                        // replaces the main character, so it reflects the renderer as it was
                        // before the switch.
                        m_ExchangeCardRenderer.Copy(m_CharaManager.MainCareRenderer);
                    }


                    m_CharaManager.ChangeMainCardChara(m_CharaManager.GetPartyCharactorData(m_PartyNo));


                    // The playable character and the icons are updated before the slide animation
                    // starts.
                    OnChangeNextCharaCall();



                    // Without both animations, the waiting and the card cleanup below are skipped.
                    if (m_ExchangeSlideOutAnimation != null && m_ExchangeSlideInAnimation != null)
                    {

                        m_ExchangeSlideInAnimation.ResetPosition();

                        // Both animations get the same arguments so they run in step; the loop
                        // below waits for whichever finishes last.
                        m_ExchangeSlideOutAnimation.Play(0.5f, 1f, 1, 0f);
                        m_ExchangeSlideInAnimation.Play(0.5f, 1f, 1, 0f);


                        while (m_ExchangeSlideOutAnimation.IsPlaying == true || m_ExchangeSlideInAnimation.IsPlaying == true)
                        {
                            yield return wait;
                        }

                        if (m_ExchangeCardRenderer != null)
                        {
                            m_ExchangeCardRenderer.Reset();
                        }

                        if (m_ExchangeCardObject != null)
                        {
                            m_ExchangeCardObject.SetActive(false);
                            m_ExchangeCardObject.transform.localPosition = m_ExchangeDefaultPosition;
                        }

                        yield return wait;
                    }


                    // 役割が終わったキャラクターモデルを削除する
                    m_CharaManager.ReleaseOldMainCharactor(OldCharaNo);

                }

            }
        }

        // Every path through the coroutine, including a missing manager, ends here, so a started
        // exchange always clears its flag and fires the callback.
        m_IsExchangePlaying = false;
        EndExchangePlayableCharactor();
    }

    private void OnChangeNextCharaCall()
    {
        if (IsAllSkillUsed == false)
        {
            SetNextPlayableCharactor();
        }
        else
        {
            // This runs only on the exchange that ran past the last member.
            SkillGauge.IsEnd = true;


            if (m_TxtUseUp != null)
            {
                m_TxtUseUp.SetActive(true);
            }

            if (m_TxtNext != null)
            {
                m_TxtNext.SetActive(false);
            }


            // -1 makes every slot fail the partyIndex check, so all icons are hidden.
            SetNextCharaIcon(-1);
        }
    }
}

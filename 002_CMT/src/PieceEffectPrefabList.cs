/*
 * Creates puzzle effect objects by id from a serialized prefab table, and keeps a per-id pool of
 * hidden instances for reuse. CreateObject takes a pooled object when one exists. Otherwise it
 * instantiates the prefab found through an attached override list or through this list's own
 * table. PrepareCasheObject fills a pool up to a count, and CasheObject returns an object to its
 * pool. Push and Pop hide and show pooled objects, handing the work to an IPuzzleObjectCasheGroup
 * component when one is present instead of toggling the GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceEffectPrefabList : MonoBehaviour, PuzzleAnimeOverrideDataInterface
{
    /// <summary>
    /// The values also serve as indices into the pool array, which is sized by Max. Every public
    /// entry point rejects None and Max themselves.
    /// </summary>
    public enum Ids
    {
        None = 0,
        NormalDelete,
        LineDelete,
        WrapDelete,
        ColorBombDelete,
        CrossDelete,
        LineColorDelete,
        ColorSynthDelete,
        CrossLargeDelete,
        WrapLargeDelete,
        ColorBombGenerate,
        GetScore,
        WrapAreaBoard,
        GrassDelete,
        BigDelete,
        BigCharge,
        ButterFlyDelete,
        CrystalLDelete,
        WarmDelete,
        HoneyBall,
        StonePlateDelete,
        ColorBombLine,
        SkillPieceGenerate,
        SkillGaugeUp,
        WrapColorDelete,
        WaitWindFx,
        StoneDelete,
        RockDelete,
        MissionBoardFxFly,
        DeadBombGameOver,
        NormalDeleteBySkill,        // スキル用ノーマル消しエフェクト
        SkillTargetBack,            // スキルターゲット背景エフェクト
        WaterDelete,                // 水ギミック消し
        TurnPlusDelete,             // 追加ターンコマの消しエフェクト
        GetTurnPlus,                // 追加ターン獲得エフェクト
        GetBonusScore,              // ボーナスコマのスコア獲得演出
        BomScoreTableUp,            // コマ爆弾のスコアテーブルUP演出
        InfinitePuzzleAttack,       // 無限パズル攻撃演出
        StatueFloorDelete,          // 銅像の足場消しエフェクト
        QuestionBoxDelete,          // ハテナ箱のの消しエフェクト
        WoodenBoxDelete,            // 木箱のの消しエフェクト
        CrystalMDelete,
        CrystalSDelete,

        Max                         // 最後
    }

    [System.Serializable]
    public class EffectPrefabData
    {
        public Ids m_Id;
        public GameObject m_Prefab;
    }

    [SerializeField]
    private EffectPrefabData[] m_PrefabList = null;

    private PieceEffectPrefabList m_OverrideData = null;

    public void SetOverrideData(object ovrData)
    {
        m_OverrideData = (PieceEffectPrefabList)ovrData;
    }


    /// <summary>
    /// Holds one list per id, indexed by the enum value and created on first use.
    /// </summary>
    private List<GameObject>[] m_CasheList = new List<GameObject>[(int)Ids.Max];

    void OnDestroy()
    {
        // Drops the pool references when the component is destroyed; the pooled objects themselves
        // are not destroyed here.
        m_CasheList = null;
    }

    private GameObject SearchSrcPrefab(Ids prefabId)
    {
        if (m_OverrideData != null)
        {
            // The override prefab wins when the override has one for the id. Otherwise the first
            // table entry with the same id is used.
            GameObject ovrObj = m_OverrideData.SearchSrcPrefab(prefabId);
            if (ovrObj != null)
            {
                return ovrObj;
            }
        }

        for (int i = 0, max = m_PrefabList.Length; i < max; ++i)
        {
            if (m_PrefabList[i].m_Id == prefabId)
            {
                return m_PrefabList[i].m_Prefab;
            }
        }

        return null;
    }

    public GameObject CreateObject(Ids prefabId)
    {
        if (m_PrefabList == null)
        {
            return null;
        }
        if (prefabId <= Ids.None)
        {
            return null;
        }
        if (prefabId >= Ids.Max)
        {
            return null;
        }

        int index = (int)prefabId;

        // Pooled objects are reused first, so a change of override prefab affects only objects
        // instantiated afterwards.
        GameObject ret = Pop(index);
        if (ret != null)
        {
            return ret;
        }


        GameObject srcPrefab = SearchSrcPrefab(prefabId);
        if (srcPrefab == null)
        {
            return null;
        }

        // New objects are created without a parent. They join the pool only when passed to
        // CasheObject.
        return Instantiate(srcPrefab);
    }

    public void PrepareCasheObject(Ids prefabId, int num, Transform parent = null)
    {
        if (m_PrefabList == null)
        {
            return;
        }
        if (prefabId <= Ids.None)
        {
            return;
        }
        if (prefabId >= Ids.Max)
        {
            return;
        }

        GameObject srcPrefab = SearchSrcPrefab(prefabId);
        if (srcPrefab == null)
        {
            return;
        }
        int index = (int)prefabId;

        // Fills the pool up to num rather than adding num. For example, with 3 already pooled and
        // num 5, two more are created; with num at or below the count, nothing is made.
        int cashedNum = 0;
        if (m_CasheList[index] != null)
        {
            cashedNum = m_CasheList[index].Count;
        }
        else
        {
            m_CasheList[index] = new List<GameObject>();
        }
        for (int i = cashedNum; i < num; ++i)
        {
            GameObject obj = Instantiate(srcPrefab);

            if (obj == null)
            {
                continue;
            }

            // Passing false to SetParent keeps the prefab's local transform under the new parent.
            if (parent != null)
            {
                obj.transform.SetParent(parent, false);
            }

            Push(index, obj);
        }
    }

    public void PrepareCasheObject(Ids prefabId, int num, CanvasOrderList.CanvasKind canvasKind)
    {
        // Finds the parent transform for the canvas kind, then uses the transform overload.
        Transform parent = CanvasOrderList.GetObjectParent(canvasKind);

        PrepareCasheObject(prefabId, num, parent);
    }

    public void CasheObject(Ids prefabId, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        int index = (int)prefabId;

        // An object returned with an invalid id is destroyed rather than pooled.
        if (index <= (int)Ids.None || index >= (int)Ids.Max)
        {
            Destroy(obj);
            return;
        }

        if (m_CasheList[index] == null)
        {
            m_CasheList[index] = new List<GameObject>();
        }

        Push(index, obj);
    }

    private void Push(int index, GameObject obj)
    {
        if(obj == null)
        {
            return;
        }
        // Objects with an IPuzzleObjectCasheGroup handle their own hiding; all other objects are
        // simply deactivated.
        IPuzzleObjectCasheGroup cacheGroup = obj.GetComponent(typeof(IPuzzleObjectCasheGroup)) as IPuzzleObjectCasheGroup;
        if (cacheGroup == null)
        {
            obj.SetActive(false);
        }
        else
        {
            cacheGroup.Push();
        }

        m_CasheList[index].Add(obj);
    }

    private GameObject Pop(int index)
    {
        if(m_CasheList[index] != null && m_CasheList[index].Count > 0)
        {
            // Takes objects from the front of the list, so they are reused in the order they were
            // pooled.
            GameObject popObj = m_CasheList[index][0];
            m_CasheList[index].RemoveAt(0);

            IPuzzleObjectCasheGroup cacheGroup = popObj.GetComponent(typeof(IPuzzleObjectCasheGroup)) as IPuzzleObjectCasheGroup;
            // Mirrors Push: either the GameObject is reactivated or its group restores itself.
            if (cacheGroup == null)
            {
                popObj.SetActive(true);
            }
            else
            {
                cacheGroup.Pop();
            }

            return popObj;
        }

        return null;
    }
}

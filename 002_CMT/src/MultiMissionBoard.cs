/*
 * Mission board that builds its targets at runtime. For each clear entry with a nonzero count, it
 * instantiates a target from the prefab list chosen by rule category, parents it under the board
 * and initializes it. The instantiated targets replace m_Targets, so lookups and checks see only
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiMissionBoard : MissionBoard
{
    public int maxTargetValue = 4;

    [SerializeField]
    List<MissionTarget> m_ObjTargetPrefab;

    //--------------------------------------------------
    // Initialize
    //--------------------------------------------------
    public override void Initialize(ClearTargetData[] clearDatas)
    {
        if (clearDatas == null)
        {
            return;
        }

        if (m_Targets == null)
        {
            return;
        }

        int targetCount = 0;
        int countMax = maxTargetValue;

        for (int i = 0; i < m_ObjTargetPrefab.Count; i++)
        {
            if (m_ObjTargetPrefab[i] != null)
            {
                // The template targets are hidden so that only the instantiated copies are
                // visible.
                m_ObjTargetPrefab[i].gameObject.SetActive(false);
            }
        }

        List<MissionTarget> list = new List<MissionTarget>();
        for (int i = 0; i < clearDatas.Length; i++)
        {
            if (targetCount >= countMax)
            {
                break;
            }

            ClearTargetData d = clearDatas[i];
            if (d.targetNum == 0)
            {
                // 0個なら描画しない
                continue;
            }

            MissionTarget obj = GetTargetObjectByClearCondition(d);
            list.Add(obj);
            // Entries that IsCountTarget rejects are still added, but they do not use up the
            // maxTargetValue limit.
            if (IsCountTarget(d))
            {
                targetCount++;
            }
        }

        m_Targets = null;
        m_Targets = list.ToArray();
        list.Clear();
        list = null;
    }

    private MissionTarget GetTargetObjectByClearCondition(ClearTargetData data)
    {
        GameObject prefab = null;
        // The prefab index is ruleCategory divided by 100, minus one, so a ruleCategory of 300
        // gives index 2.
        PuzzleSetting.ClearCondition condition = (PuzzleSetting.ClearCondition)(byte)(data.ruleCategory / 100 - 1);
        if ((byte)condition < m_ObjTargetPrefab.Count)
        {
            prefab = m_ObjTargetPrefab[(byte)condition].gameObject;
        }

        MissionTarget obj = Instantiate(prefab).GetComponent<MissionTarget>();
        obj.transform.parent = this.transform;
        Vector3 localPosition = obj.transform.localPosition;
        // After parenting, z is set to zero and the scale is reset to one so the copy sits flat on
        // the board.
        localPosition.z = 0.0f;
        obj.transform.localPosition = localPosition;
        obj.transform.localScale = Vector3.one;
        obj.gameObject.SetActive(true);

        obj.Init(data);

        return obj;
    }

    private bool IsCountTarget(ClearTargetData data)
    {
        // Only the combination of ruleCategory 300 and target category 997 is left out of the
        // count.
        if(data.ruleCategory == 300)
        {
            if (data.targetData.category == 997)
            {
                return false;
            }
        }

        return true;
    }
}

/*
 * A popup that lists the flower pots. ConnectAndOpen opens it either by pushing it or by opening
 * it without clearing the window log. Init numbers each pot node by its slot. Picking a pot stores
 * its index in FlowerPotGlobalData and pushes a yes/no confirmation. One answer replaces it with
 * the DropUsed window, whose OnDecide reads that index. The other answer clears the selection and
 * pops the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlowerPotWindow : PopupWindowBase {

    //──────────────────────────────────
    // Serialize Field
    //──────────────────────────────────

    [SerializeField]
    private FlowerPotNode[] m_FlowerPots = new FlowerPotNode[FlowerPotInfo.FLOWER_POT_MAX];

    //──────────────────────────────────
    // Function
    //──────────────────────────────────

    /// <summary>
    /// 植木鉢ウィンドウを開く
    /// </summary>
    public static void ConnectAndOpen(bool isPush)
    {
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOff();

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOn();

        List<FlowerPotInfo> flowerPotList = null;
        if (flowerPotList != null)
        {
            FlowerPotGlobalData.SetFlowerPotInfos(flowerPotList.ToArray());
        }

        // ウィンドウの開きます
        if (isPush)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.FlowerPot, null, PopupWindowManager.WindowBackType.Default);
        }
        else
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.FlowerPot, null, PopupWindowManager.WindowBackType.Default);
        }
    }

    //   ※基本的に、ポップアップ生成時、生成関数の引数で渡される初期化データチェックと初期化を行う。
    //   【引数】
    //	 ・Dictionary<int, object> initData 初期化データ
    public override void Init(Dictionary<int, object> initData)
    {
        // Nodes are numbered after base.Init has run.
        base.Init(initData);

        // ボタン初期化
        InitFlowerPots();
    }

    private void InitFlowerPots()
    {
        if (m_FlowerPots == null)
            return;

        // Node i gets slot i. Entries left null in the inspector are skipped.
        for (int i = 0; i < FlowerPotInfo.FLOWER_POT_MAX; i++)
        {
            if (m_FlowerPots[i] == null)
                continue;

            m_FlowerPots[i].Init(i);
        }
    }

    /// <summary>
    /// 選択した花鉢のボタンが押されたとき
    /// </summary>
    /// <param name="index">押された花鉢のインデックス(0~)</param>
    public void OnSelectedFlowerPot(int index)
    {
        Log.i("OnSelectedFlowerPot : " + index);
        // The index is stored globally so the DropUsed window opened later can read it.
        FlowerPotGlobalData.SelectedFlowerPot( index );

        // ウィンドウ生成
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(1, "植木鉢に\nしずくを使用しますか？");
        PopupWindowManager.TempInitParam.Add(2, new Action(OnOpenDropUsedWindow));
        PopupWindowManager.TempInitParam.Add(3, new Action(OnCanceleUsedDrop));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.YesNo, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    private void OnOpenDropUsedWindow()
    {
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.DropUsed, null, PopupWindowManager.WindowBackType.Default);
    }

    private void OnCanceleUsedDrop()
    {
        // The selection goes back to -1 before the popup is removed.
        FlowerPotGlobalData.CancelFlowerPot();
        // 消す
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }

    /// <summary>
    /// 植木鉢画面を閉じるとき
    /// </summary>
    public void OnClose()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
    }
}

/*
 * A life purchase button of type Normal or Infinity that hides itself in puzzle scenes and enables
 * touch from the live life state. When pressed, it opens the life purchase confirmation, or the
 * lack-of-gem window if gems are short. It passes the purchase info through the shared
 * PopupWindowManager.TempInitParam, so that table is cleared and refilled on every press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class LifePlusButton : ExclusionButton
{
	public enum PlusType
	{
		Normal = 0,
		Infinity = 1,
	}

	[SerializeField]
	private PlusType m_Type;
	[SerializeField, HeaderAttribute("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
	private bool m_IsCashWindow;

	private int m_CurrentLife = -1;
	private bool m_IsInfinity = false;

    protected override void Awake()
    {
        base.Awake();

        var scene = SceneManager.GetActiveScene();
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPuzzleSceneBuildIndex(scene.buildIndex))
        {
            Hide();
        }
    }

    private void Update()
    {
        // Normal buttons accept touch only when total life is 0 or less, and Infinity buttons only
        // while infinite life is off. The cached values make SetTouchActive run only on a change,
        // and m_CurrentLife starts at -1 so the first real count triggers it.
        if (m_Type == PlusType.Normal)
        {
            if (SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife != m_CurrentLife)
            {
                m_CurrentLife = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife;
                SetTouchActive(m_CurrentLife <= 0);
            }
        }
        else
        {
			if (SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife != m_IsInfinity)
			{
                m_IsInfinity = SingletonMonoBehaviour<LifeManager>.GetInstance().IsInfinityLife;
				SetTouchActive(!m_IsInfinity);
			}
		}
	}

    public void OnTransition()
    {
        PopupWindowManager.TempInitParam.Clear();

        if (m_Type == PlusType.Normal)
        {
            PopupWindowManager.TempInitParam.Add(LifePurchaseConfirmWindow.InitParameter.PurchaseInfo, LifePurchaseInfo.NormalInfo);
        }
        else
        {
            PopupWindowManager.TempInitParam.Add(LifePurchaseConfirmWindow.InitParameter.PurchaseInfo, LifePurchaseInfo.InfinityInfo);
        }

        if (IsGemPayable() == false)
        {
            // The purchase info is dropped, so the lack-of-gem window opens with an empty
            // parameter table.
            PopupWindowManager.TempInitParam.Clear();
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LackGem, PopupWindowManager.TempInitParam);
            return;
        }

        // On a cash window the confirm window is pushed; otherwise it is opened without clearing
        // the window log.
        if (m_IsCashWindow)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LifePurchaseConfirm, PopupWindowManager.TempInitParam);
        } else
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.LifePurchaseConfirm, PopupWindowManager.TempInitParam);
        }
    }

    private bool IsGemPayable()
    {
        var shopData = SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data] as ShopData;
        var userInfo = SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info] as UserInfo;
        var list = shopData.FetchShopItems(ShopID.NormalShop);
        if (list == null)
        {
            return false;
        }
        if (list.Count == 0)
        {
            return false;
        }

        var itemData = list.Find(x => x.obj_kind == (int)AppDefine.ObjKind.LIFE && x.obj_id == 2);
        if (itemData == null)
        {
            return false;
        }
        // Payable when total gems cover the price, so 50 gems and a price of 50 pass; a missing
        // list or entry counts as not payable.
        return (userInfo.totalGem - itemData.purchase_value >= 0);
    }
}

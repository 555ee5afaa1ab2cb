/*
 * A popup of four toggles that filters presents by object kind. IsCheck passes a present when its
 * kind's toggle is on. OnClick_Close pops the window and fires a one-shot close callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PresentSortWindow : PopupWindowBase
{
    [SerializeField]
    private Toggle togCard;

    [SerializeField]
    private Toggle togItem;

    [SerializeField]
    private Toggle togPecos;

    [SerializeField]
    private Toggle togOther;

    public NoParameterDel OnClose;

    private bool isCheckcCard
    {
        get
        {
            return this.togCard.isOn;
        }
    }

    private bool isCheckcItem
    {
        get
        {
            return this.togItem.isOn;
        }
    }

    private bool isCheckcPecos
    {
        get
        {
            return this.togPecos.isOn;
        }
    }

    private bool isCheckcOther
    {
        get
        {
            return this.togOther.isOn;
        }
    }

    public void OnClick_Close()
    {
        // The window is popped before OnClose runs.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(POP_CONTROL_ID.POPUP_WINDOW);
        if (this.OnClose != null)
        {
            this.OnClose.Invoke();
            // Cleared after the call, so a second close does not run the callback again.
            this.OnClose = null;
        }
    }

    public bool IsCheck(PresentInfo data)
    {
        ObjKind objKind = (ObjKind)data.obj.obj_kind;
        if (this.isCheckcCard && objKind == ObjKind.Card)
        {
            return true;
        }
        if (this.isCheckcItem && objKind == ObjKind.Item)
        {
            return true;
        }
        if (this.isCheckcPecos && objKind == ObjKind.Pecos)
        {
            return true;
        }
        // The Other toggle covers every kind except Card, Item and Pecos. For example, a Gem
        // present with only Other on passes. With all toggles off, nothing passes.
        if (this.isCheckcOther && objKind != ObjKind.Card && objKind != ObjKind.Item && objKind != ObjKind.Pecos)
        {
            return true;
        }
        return false;
    }
}

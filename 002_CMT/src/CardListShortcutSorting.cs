/*
 * Turns off the sort override of this object's Canvas and then disables itself; without a Canvas
 * it checks again every frame.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------
// @brief シーケンスを見るものとUIの表示順が違うので
//----------------------------------------------------------------------
public class CardListShortcutSorting : MonoBehaviour
{
	void Update()
	{
        //スロットの上とかに出したかったが、ドロップリストのリストが出ない不具合の為にCanvasの機能でソートするようにしました
        var canvas = this.gameObject.GetComponent<Canvas>();
        if (canvas == null)
        {
            return;
        }
        canvas.overrideSorting = false;
        enabled = false;
	}
}

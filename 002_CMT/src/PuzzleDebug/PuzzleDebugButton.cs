/*
 * Sets a button's label and, on each click, invokes the optional delegate with this button itself;
 * with a null delegate, clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PuzzleDebug
{
    public class PuzzleDebugButton : MonoBehaviour
    {
        [SerializeField]
        private Button button;

        public Text title;

        public void Init(string _title, PuzzleDebugDel action = null)
        {
            title.text = _title;
            button.onClick.AddListener(() => { if (action != null) { action(this); } });
        }
    }
}

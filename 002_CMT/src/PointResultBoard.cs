/*
 * Shows three point counts on a result board. Reset zeroes every viewer, and Animate sets the
 * viewer whose array index equals the TYPE value: PUZZLE_CLEAR 0, SPECIAL 1, TOTAL 2. Both do
 * nothing while the array is unset.
 */
using UnityEngine;

public class PointResultBoard : MonoBehaviour {

	 public enum TYPE {
		PUZZLE_CLEAR,
		SPECIAL,
		TOTAL,
	};

	[SerializeField]
	[Header("TextNumberViewer 0:Total 1:Star 2:Special")]
	TextNumberViewer[]	textViewers;

	public void Reset() {
		if(textViewers == null) {
			return;
		}
		
		foreach(TextNumberViewer value in textViewers) {
			value.SetValue(0, false, true);
		}
	}

	public void Animate(PointResultBoard.TYPE typ,int value) {
		if(textViewers == null) {
			return;
		}

		TextNumberViewer	resb;

		resb = textViewers[(int)typ];

		resb.SetValue(value,false,true);
	}

}

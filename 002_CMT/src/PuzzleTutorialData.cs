/*
 * Holds one tutorial item, a body text and an image, as serialized fields set in the editor.
 */
using UnityEngine;

/// <summary>
/// チュートリアル画面の1項目(画像と本文、どちらかだけでもよい)
/// </summary>
[System.Serializable]
public class PuzzleTutorialData
{
	public string m_BodyText;
	public Sprite m_ImageSprite;
}

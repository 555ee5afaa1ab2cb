namespace PuzzleDebug
{
	/// <summary>
	/// デバッグボタンを押した時の処理
	/// </summary>
	public delegate void PuzzleDebugDel(PuzzleDebugButton button);
}

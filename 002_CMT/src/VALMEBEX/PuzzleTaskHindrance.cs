/*
 * Places score-driven gimmicks on random eligible cells in a single step. Init opens a board event
 * and applies the whole list at once. The first Execute then marks the task done and closes the
 * event.
 */
namespace VALMEBEX
{
	using UnityEngine;
	using System.Collections.Generic;
	using AltaviaExtensionMethod;

	public class PuzzleTaskHindrance : PuzzleTaskBase
	{
		public PuzzleTaskHindrance()
		{
		}
		public override void Execute()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance ();
			isTaskEnd = true;
			boardManager.EndEvent();
		}
		public override void Init()
		{
			int score = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();

			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			boardManager.BeginEvent();

			List<BoardObjectData> gimicList = SingletonMonoBehaviour<InfinitySettingController>.GetInstance().CreateGimicDataByScore();

			int boardLen = boardManager.BoardsLength();
			int i = 0;
			while(0 < gimicList.Count)
			{
				// Each gimmick starts from a random cell and walks forward circularly. With
				// boardLen 5 and start 3, it checks 3, 4, 0, 1 and 2.
				int p = AppUtils.GetRandom(0, boardLen);
				i = 0;
				while(i < boardLen)
				{
					BasePiece piece = boardManager.GetPieceByIndex(p);
					BaseBoard board = boardManager.GetBoardByIndex(p);
					if(piece != null && piece.IsNormalPiece && board.PlaceablePiece && ! board.ExistGimic())
					{
						BoardObjectData bData = gimicList[0];
						// A null entry is still consumed and takes up an eligible cell without
						// changing it.
						if(bData != null)
						{
							boardManager.ChangeGimicFromPiece(p, bData, false);
						}
						gimicList.RemoveAt(0);
						break;
					}
					p = (p + 1) % boardLen;
					i++;
				}
				// A full lap with no eligible cell stops placement, and any remaining gimmicks are
				// discarded.
				if(boardLen <= i)
				{
					break;
				}
			}
		}
	}
}

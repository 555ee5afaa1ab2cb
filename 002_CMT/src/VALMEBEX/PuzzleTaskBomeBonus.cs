/*
 * Turns randomly chosen normal pieces into the given bit types, each through a flying effect. Init
 * opens a board event and launches one effect per pair of a bit and a piece. Each effect raises
 * the inherited pending counter before it starts. Each landing callback converts its piece and
 * lowers the counter. Execute closes the task and the board event once the counter reaches zero.
 */
namespace VALMEBEX
{
	using UnityEngine;
	using System.Collections.Generic;
	using AltaviaExtensionMethod;

	public class PuzzleTaskBomeBonus : PuzzleTaskMultiEffect
	{
		private List<PuzzleSetting.BoardBitType> bitList;

		public PuzzleTaskBomeBonus(List<PuzzleSetting.BoardBitType> _data)
		{
			bitList = _data;
		}

		public override void Init()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			boardManager.BeginEvent();

			InfinityRandomBomeBonus();
		}

		public override void Execute()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			if( IsEffectZero() )
			{
				isTaskEnd = true;
				boardManager.EndEvent();
			}
		}

		public void InfinityRandomBomeBonus()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			int dropGimicNum = bitList.Count;

			// The search is asked for as many pieces as there are bits, but it may return fewer.
			List<BasePiece> normalPieceList = boardManager.AlmostCountSearchNormalPiece( dropGimicNum );
			int pieceNum = normalPieceList.Count;

			normalPieceList.Shuffle( pieceNum );
			// Only min(bits, pieces) effects start. With 3 bits and 2 pieces, the third bit is
			// dropped. With zero effects, the first Execute ends the task.
			for(int i=0,end=Mathf.Min(dropGimicNum, pieceNum); i<end; i++)
			{
				PuzzleSetting.BoardBitType bootType = bitList[i];

				BoardObjectData pieceData = new BoardObjectData(
					color:				BasePiece.GetBoardColorFlag(normalPieceList[i].ThisPieceColor),
					bitType:				bootType);

				GameObject cloneObj = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.BomScoreTableUp);
				DeferredConvertPieceAnimator animator = cloneObj.GetComponent<DeferredConvertPieceAnimator>();

				// The counter rises before MoveByTime, so Execute cannot see zero while this
				// effect is still in flight.
				AddSubTask();
				animator.MoveByTime(
					normalPieceList[i].GetIndex,
					SingletonMonoBehaviour<ScoreView>.GetInstance().GetScoreTrans(),
					pieceData,
					delegate(int index, BoardObjectData data, bool isSkill){
						boardManager.ChangeOrCreateNormapPieceTo( index, data, isSkill );
						SubtractionSubTask();
					});
			}
		}
	}
}

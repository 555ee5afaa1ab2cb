/*
 * Turns random normal pieces into question-box pieces described by a generator's content list,
 * each through a flying effect. Init opens a board event and launches the effects. Each effect
 * raises the inherited counter, and its landing callback converts the piece and lowers the
 * counter. When the counter reaches zero, Execute marks the task done, clears the generator's
 * contents and closes the board event. Only min(contents, pieces) effects start.
 */
namespace VALMEBEX
{
	using UnityEngine;
	using System.Collections.Generic;
	using AltaviaExtensionMethod;

	public class PuzzleTaskQuestionBox : PuzzleTaskMultiEffect
	{
		private const int CONTENT_BIT_BASE = 910;

		private QuestionBoxGenerater gene;

		public PuzzleTaskQuestionBox(QuestionBoxGenerater _gene)
		{
			gene = _gene;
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
				gene.Clear();
				boardManager.EndEvent();
			}
		}

		public void InfinityRandomBomeBonus()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

			List<QuestionBoxContentData> contentList = gene.GetContentDatas();

			int dropGimicNum = contentList.Count;
			List<BasePiece> normalPieceList = boardManager.AlmostCountSearchNormalPiece( dropGimicNum );
			int pieceNum = normalPieceList.Count;

			normalPieceList.Shuffle( pieceNum );
			for(int i=0,end=Mathf.Min(dropGimicNum, pieceNum); i<end; i++)
			{
				QuestionBoxContentData content = contentList[i];

				// The piece keeps its own color, takes the content's board bit, faces RotateDown
				// and carries its life as CONTENT_BIT_BASE plus addLife cast to a bit type. For
				// example, addLife 2 becomes 912.
				BoardObjectData pieceData = new BoardObjectData(
					color:				BasePiece.GetBoardColorFlag(normalPieceList[i].ThisPieceColor),
					bitType:				content.clearTargetData.targetData.boardBit,
					rotate:				PuzzleSetting.BoardBitType.RotateDown,
					life:				(PuzzleSetting.BoardBitType)(CONTENT_BIT_BASE + content.clearTargetData.targetData.addLife));

				GameObject cloneObj = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.BomScoreTableUp);
				DeferredConvertPieceAnimator animator = cloneObj.GetComponent<DeferredConvertPieceAnimator>();

				AddSubTask();
				Vector3 pos = SingletonMonoBehaviour<ScoreView>.GetInstance().GetScoreTrans();
				// The destination keeps the score position's z, but x and y are replaced by
				// ExUtility.RandomHit results over ±3 and ±1.5, so icons scatter instead of
				// meeting at one point.
				pos.x = ExUtility.RandomHit<float>( 3f, -3f );
				pos.y = ExUtility.RandomHit<float>( 1.5f, -1.5f );
				animator.MoveByTime(
					normalPieceList[i].GetIndex,
					pos,
					pieceData,
					delegate(int index, BoardObjectData data, bool isSkill){
						boardManager.ChangeOrCreateNormapPieceTo( index, data, isSkill );
						SubtractionSubTask();
					});
			}
		}
	}
}

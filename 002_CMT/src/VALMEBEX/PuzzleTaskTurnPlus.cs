/*
 * Adds one turn-plus piece chosen by score, then resets the obstacle gauge for the next threshold.
 * Init opens a board event and calls GaugeMaxCB directly, which clears IsGaugeWait and runs
 * Create. Create spawns at most one effect, which raises the counter, and the effect's landing
 * callback changes the piece and lowers it again. When the counter is zero, Execute clears the
 * gauge's max callback, resets the gauge and closes the event. If Create finds no cell or gets
 * null data, no effect starts, and the first Execute finishes the task.
 */
namespace VALMEBEX
{
	using UnityEngine;
	using AltaviaExtensionMethod;

	public class PuzzleTaskTurnPlus : PuzzleTaskMultiEffect
	{
		private bool IsGaugeWait = true;
		public PuzzleTaskTurnPlus()
		{
		}
		public override void Execute()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance ();
			if( IsEffectZero() )
			{
				ObstacleSpownGauge obstacle = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().GetObstacleSpownGauge();
				obstacle.MaxViewValCallBack(null);
				ResetTableScore();
				isTaskEnd = true;
				boardManager.EndEvent();
			}
		}

		private void Create()
		{
			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

			int score = SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore();
			PuzzleBoardManager puzzleMng = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

			ObstacleSpownGauge obstacle = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().GetObstacleSpownGauge();
			BoardObjectData pieceData = SingletonMonoBehaviour<InfinitySettingController>.GetInstance().CreateTurnPlusPieceDataByScore();


			int boardLen = puzzleMng.BoardsLength();
			int targetIndex = AppUtils.GetRandom(0, boardLen);
			// A circular scan from a random index stops at the first normal piece on a placeable
			// cell without a gimmick. Because the loop breaks there, the targetIndex captured by
			// the callback is never changed afterwards.
			for(int i=0;i<boardLen;i++)
			{
				BasePiece piece = puzzleMng.GetPieceByIndex(targetIndex);
				BaseBoard board = puzzleMng.GetBoardByIndex(targetIndex);
				if(piece != null && piece.IsNormalPiece && board.PlaceablePiece && ! board.ExistGimic())
				{
					if(pieceData != null)
					{
						AddSubTask();

						GameObject cloneObj = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.BomScoreTableUp);
						DeferredConvertPieceAnimator animator = cloneObj.GetComponent<DeferredConvertPieceAnimator>();

						// The icon flies to the gauge, or to the world origin when no gauge
						// exists.
						Vector3 targetPos = ((obstacle != null) ? (obstacle.GetScoreTrans()) : Vector3.zero);
						animator.MoveByTime(
							targetIndex,
							targetPos,
							pieceData,
							delegate(int index, BoardObjectData data, bool isSkill){
								// The callback ignores its own arguments and applies the captured
								// index and data.
								puzzleMng.ChangePiece( targetIndex, pieceData, false );
								SubtractionSubTask();
							});
					}
					break;
				}
				targetIndex = (targetIndex + 1) % boardLen;
			}
		}

		private void GaugeMaxCB()
		{
			IsGaugeWait = false;
			Create();
		}

		private void ResetTableScore()
		{
			ObstacleSpownGauge obstacle = SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().GetObstacleSpownGauge();
			if(obstacle != null)
			{
				int nextValue = SingletonMonoBehaviour<InfinitySettingController>.GetInstance().GetNextCreateTurnPlusScoreValue();
				int oldValue = SingletonMonoBehaviour<InfinitySettingController>.GetInstance().GetOldCreateTurnPlusScoreValue();
				// The gauge range becomes the gap between thresholds and is pre-filled with
				// progress since the old one. With old 1000, next 3000 and score 1200, the call is
				// Init(2000) followed by AddScore_NoBonus(200).
				obstacle.Init(nextValue - oldValue);
				obstacle.AddScore_NoBonus(SingletonMonoBehaviour<ScoreView>.GetInstance().GetCurrentScore() - oldValue);
			}

		}
		#region initialize
		public override void Init()
		{
			// On the first Init this logs true, because only GaugeMaxCB, which runs after the log,
			// clears the flag.
			Debug.Log("ゲージwait:" + IsGaugeWait.ToString());

			PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
			boardManager.BeginEvent();

			GaugeMaxCB();
		}
		#endregion
	}
}

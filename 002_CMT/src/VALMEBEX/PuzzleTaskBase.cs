namespace VALMEBEX
{
	/// <summary>
	/// PuzzleTaskExecuter が1つずつ進めるパズル中の作業。先頭に来た時に Init が1回、
	/// 終わるまで毎フレーム Execute が呼ばれ、isTaskEnd を立てると次へ進む。
	/// </summary>
	public abstract class PuzzleTaskBase
	{
		protected bool isTaskEnd = false;

		public abstract void Init();

		public abstract void Execute();

		public bool IsTaskEnd()
		{
			return isTaskEnd;
		}
	}
}

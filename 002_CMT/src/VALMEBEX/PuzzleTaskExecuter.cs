/*
 * Runs queued puzzle tasks one at a time in FIFO order. Init is called once, when a task first
 * reaches the head. Execute runs on every Update, including the same one as Init. A task is
 * dequeued as soon as IsTaskEnd reports true. taskCount mirrors the queued count for IsZero.
 */
namespace VALMEBEX
{
	using System.Collections.Generic;
	public class PuzzleTaskExecuter
	{
		public PuzzleTaskBase top;
		public Queue<PuzzleTaskBase> queue = new Queue<PuzzleTaskBase>();
		private bool isZero = true;
		private int taskCount = 0;
		public PuzzleTaskExecuter()
		{
		}
		public bool IsZero()
		{
			return taskCount < 1;
		}
		public void Update()
		{
			if(0 < queue.Count)
			{
				PuzzleTaskBase topTask = queue.Peek();
				// The head is compared by reference to detect a new head task.
				if(top != topTask)
				{
					topTask.Init();
					top = topTask;
				}
				topTask.Execute();
				if(topTask.IsTaskEnd())
				{
					queue.Dequeue();
					taskCount--;
					// top is reset so the next head is initialized, even if it is the same
					// instance queued again.
					top = null;
				}
			}
		}
		public void Add(PuzzleTaskBase task)
		{
			queue.Enqueue( task );
			taskCount++;
		}
	}
}

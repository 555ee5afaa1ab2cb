/*
 * Counts in-flight sub-effects, so a task can finish once every effect has landed, or at once if
 * none started.
 */
namespace VALMEBEX
{
	using UnityEngine;
	public abstract class PuzzleTaskMultiEffect : PuzzleTaskBase
	{
		protected int effectNum = 0;
		protected PuzzleTaskMultiEffect()
		{
		}
		protected bool IsEffectZero()
		{
			return effectNum <= 0;
		}
		protected void AddSubTask()
		{
			effectNum ++;
		}
		protected void SubtractionSubTask()
		{
			effectNum --;
		}
	}
}

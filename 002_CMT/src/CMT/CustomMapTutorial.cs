/*
 * Holds the tutorial's current step in static state and runs it by reflection: Execute maps Step
 * to the class CMT.CMT_<number> and calls that class's Execute. Next, Back and Skip move the step.
 * Reaching MAX starts a coroutine that reports completion to the server and retries until the
 * packet succeeds. Only then does it invoke the skip and end callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

namespace CMT
{
	public class CustomMapTutorial
	{
		private static readonly string CLASS_NAME_FORMAT = "CMT.CMT_{0}";
		public static CustomMapTutorial.STEP Step { get; private set; }
		public static System.Action OnTutorialEnd{ private get; set; }
		public static System.Action OnTutorialSkip{ private get; set; }
		public static bool IsDone
		{
			get
			{
				return Step == STEP.MAX;
			}
		}
		
		public enum STEP
		{
			NONE = 0,
			INTRO_LOUGE_ADV,
			MYHOUSE_EXP_POP,
			MYHOUSE_UI_WAIT,
			MYHOUSE_DELAY,
			CUSTOM_EXP_POP,
			CUSTOM_UI_WAIT,
			TRANSITION_WAIT,
			LOCATION_EXP_POP,
			LOCATION_UI_WAIT,
			TREE_UI_WAIT,
			TREE_DELAY,
			PARTS_EXP_POP,
			BLANCO_UI_WAIT,
			BLANCO_UI_SELECT,
			BLANCO_DELAY,
			CUSTOM_FIN_EXP_POP,
			CUSTOM_FIN_UI_WAIT,
			TRANSITION_OUT_WAIT,
			MICKEY_BLANCO_DELAY,
			PARTS_EXP_POP_1,
			PARTS_EXP_POP_2,
			PARTS_EXP_POP_3,
			FINISH_INFO_WEBVIEW,
			MAX
		}

		public static void SetStep(STEP step)
		{
			Step = step;
		}
		static void SetStep(int step)
		{
			Step = (STEP)step;
		}

		public static void Execute()
		{
			if (Step == STEP.NONE || Step == STEP.MAX)
			{
			return;
			}
			// Example: Step PARTS_EXP_POP is 12, which gives CMT.CMT_12, the popup step with
			// prefab id 3.
			string className = string.Format(CLASS_NAME_FORMAT, (int)Step);
			if (string.IsNullOrEmpty(className))
			{
				return;
			}
			TutorialBase tb = System.Activator.CreateInstance(Type.GetType(className)) as TutorialBase;
			
			if (tb != null)
			{
				tb.Execute();
			}
		}
		public static void Next()
		{
			int tmpStep = (int)Step + 1;
			// Capped at MAX (24). A call while already at MAX leaves Step there but still starts
			// FinishTutorial.
			if (tmpStep <= (int)STEP.MAX)
			{
				SetStep(tmpStep);
			}
			if(IsDone)
			{
				CustomMapTutorial tm = new CustomMapTutorial();
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(tm.FinishTutorial());
			}
		}
		public IEnumerator FinishTutorial()
		{
			Connections c = new Connections();
			int packetNumber = c.UpdateTutorialGuide(3,true,(int)CustomMapTutorial.STEP.MAX);
			// A negative packet number skips the waiting and fires the callbacks directly.
			if(packetNumber >= 0)
			{
				while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
				{
					yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
				}
				yield return new WaitForEndOfFrame();
	
				if (!HTTP.PacketSuccession(packetNumber))
				{
					// On failure a fresh coroutine resends the update, and the callbacks wait for
					// a successful attempt.
					CustomMapTutorial tm = new CustomMapTutorial();
					SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(tm.FinishTutorial());
					yield break;
				}
			}
			if(OnTutorialSkip != null)
			{	
				OnTutorialSkip();
			}
			// Each callback is cleared after use, so it fires at most once per registration.
			OnTutorialSkip = null;
			if(OnTutorialEnd != null)
			{
				OnTutorialEnd();
			}
			OnTutorialEnd = null;
			yield break;
		}
		public static void Back()
		{
			int tmpStep = (int)Step - 1;
			// Never goes below step 1 (INTRO_LOUGE_ADV); Back from step 1 stays there.
			if (tmpStep > (int)STEP.NONE)
			{
				SetStep(tmpStep);
			}
		}
		
		public static void Skip()
		{
			if (Step == STEP.NONE || Step == STEP.MAX)
			{
				return;
			}
			string className = string.Format(CLASS_NAME_FORMAT, (int)Step);
			if (string.IsNullOrEmpty(className))
			{
				return;
			}
			// Created before Step changes, so OnSkip goes to the current step's class.
			// SetStep(MAX) followed by Next then starts FinishTutorial.
			TutorialBase tb = System.Activator.CreateInstance(Type.GetType(className)) as TutorialBase;
			
			SetStep(STEP.MAX);
			Next();
			
			if (tb != null)
			{
				tb.OnSkip();
			}
		}
	}
}

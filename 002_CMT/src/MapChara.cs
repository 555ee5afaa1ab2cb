/*
 * Moves a map character around its home point inside a rectangle taken from its position info.
 * PlayAction cancels any running coroutine and starts a new one. Wait idles 4 to 12 seconds and
 * then starts Walk, and Walk steps toward a nearby random target each frame and then starts Wait,
 * so the two alternate until StopAction or Disable. SetCharaPosInfo and SetOriginalPos must run
 * before Walk, since the bounds read m_Info and the home position.
 */
using UnityEngine;
using System.Collections;

public class MapChara : MonoBehaviour
{
	private const float WAIT_MIN = 4f;
	private const float WAIT_MAX = 12f;
	private readonly Vector2 WALK_MIN = new Vector2(0.5f, 0.5f);
	private readonly Vector2 WALK_MAX = new Vector2(1f, 1f);
	private const float WALK_SPEED = 0.02f;

	public enum ActionType {
		Disable,
		Wait,
		Walk,
	}

	public MapCharaController.Chara CharaName;

	private SpineAniController aniController;

	private MapStageData.CharaPosInfo m_Info;
	private ActionType m_CurrentAction;
	private Coroutine m_CurrentActionCoroutine;
	private Vector3 m_OriginalWorldPos;

	/// <summary>
	/// MovementRange holds distances from home: [0] up, [1] down, [2] left, [3] right. With home
	/// (5, 2) and range {1, 1, 2, 3}, x stays in [3, 8] and y stays in [1, 3].
	/// </summary>
	private float MaxPositionX { get { return m_OriginalWorldPos.x + m_Info.MovementRange[3]; } }
	private float MinPositionX { get { return m_OriginalWorldPos.x - m_Info.MovementRange[2]; } }
	private float MaxPositionY { get { return m_OriginalWorldPos.y + m_Info.MovementRange[0]; } }
	private float MinPositionY { get { return m_OriginalWorldPos.y - m_Info.MovementRange[1]; } }


	public void Init()
	{
		aniController = GetComponent<SpineAniController>();
		aniController.Init();
	}

	public void SetCharaPosInfo(MapStageData.CharaPosInfo info)
	{
		// Info for a different character is ignored, and the previous m_Info is kept.
		if (info == null || info.CharaName != CharaName)
		{
			return;
		}
		m_Info = info;
	}

	public void SetOriginalPos(Vector2 pos)
	{
		SetPos(pos);
		// Home is read back from the transform, so it keeps the current z.
		m_OriginalWorldPos = transform.position;
	}

	private void SetPos(Vector2 pos)
	{
		// Only x and y change; z keeps the draw depth.
		Vector3 newPos = pos;
		newPos.z = transform.position.z;
		transform.position = newPos;
	}

	public void PlayAni(string _name, bool loop = false)
	{
		aniController.PlayAni(_name, loop);
	}

	private void OnMouseDown()
	{
	}

	public void PlayAction(ActionType action)
	{
		m_CurrentAction = action;
		// Stopping the previous coroutine first keeps one action at a time. The Wait and Walk
		// coroutines call this method themselves to chain into each other.
		if (m_CurrentActionCoroutine != null)
		{
			StopCoroutine(m_CurrentActionCoroutine);
			m_CurrentActionCoroutine = null;
		}
		switch (m_CurrentAction)
		{
		case ActionType.Disable:
			StopAction();
			break;
		case ActionType.Wait:
			m_CurrentActionCoroutine = StartCoroutine(RandomWaitAction(WAIT_MIN, WAIT_MAX));
			break;
		case ActionType.Walk:
			m_CurrentActionCoroutine = StartCoroutine(RandomWalkAction(WALK_MIN, WALK_MAX));
			break;
		}
	}

	public void StopAction()
	{
		m_CurrentAction = ActionType.Disable;
		if (m_CurrentActionCoroutine != null)
		{
			StopCoroutine(m_CurrentActionCoroutine);
		}
		m_CurrentActionCoroutine = null;
	}

	private void OnEndAction()
	{
	}

	// Action
	private IEnumerator RandomWaitAction(float minTime, float maxTime)
	{
		float t = Random.Range(minTime, maxTime);
		// Keeps the wait non-negative even if a negative minimum is passed.
		t = Mathf.Max(0, t);
		yield return WaitAction(t);
	}

	private IEnumerator WaitAction(float time)
	{
		yield return new WaitForSeconds(time);
		PlayAction(ActionType.Walk);
	}

	private IEnumerator RandomWalkAction(Vector2 absMin, Vector2 absMax)
	{
		absMin = new Vector2(Mathf.Abs(absMin.x), Mathf.Abs(absMin.y));
		absMax = new Vector2(Mathf.Abs(absMax.x), Mathf.Abs(absMax.y));
		// The int overload returns 0 or 1, so dirX is 0 or 1 and dirY takes the other value, and
		// each walk moves along one axis. With no horizontal range the walk becomes vertical. With
		// neither range both values are 0, and WalkAction ends at once.
		float dirX = Random.Range(0, 2);
		if (m_Info.MovementRange[2] <= 0 && m_Info.MovementRange[3] <= 0)
		{
			dirX = 0;
		}
		float dirY = dirX > 0.1f ? 0f : 1;
		if (m_Info.MovementRange[0] <= 0 && m_Info.MovementRange[1] <= 0)
		{
			dirY = 0;
		}
		dirX *= Random.Range(0, 2) == 1 ? 1f : -1f;
		dirY *= Random.Range(0, 2) == 1 ? 1f : -1f;

		// At or past an edge, the chosen direction is turned back toward home.
		if ((dirX >= 0 && transform.position.x >= MaxPositionX) || (dirX < 0 && transform.position.x <= MinPositionX))
		{
			dirX = -dirX;
		}
		if ((dirY >= 0 && transform.position.y >= MaxPositionY) || (dirY < 0 && transform.position.y <= MinPositionY))
		{
			dirY = -dirY;
		}

		Vector2 movement = new Vector2
		{
			x = Random.Range(absMin.x, absMax.x) * dirX,
			y = Random.Range(absMin.y, absMax.y) * dirY
		};
		yield return WalkAction(movement);
	}

	private IEnumerator WalkAction(Vector2 movement)
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame();
		Vector2 totalMovement = Vector2.zero;
		Vector2 targetPos = new Vector2
		{
			x = transform.position.x + movement.x,
			y = transform.position.y + movement.y
		};

		// Clamp movement
		if (targetPos.x > MaxPositionX)
		{
			targetPos.x = MaxPositionX;
		}
		if (targetPos.x < MinPositionX)
		{
			targetPos.x = MinPositionX;
		}
		if (targetPos.y > MaxPositionY)
		{
			targetPos.y = MaxPositionY;
		}
		if (targetPos.y < MinPositionY)
		{
			targetPos.y = MinPositionY;
		}

		Vector2 absMovement = new Vector2
		{
			x = Mathf.Abs(movement.x),
			y = Mathf.Abs(movement.y)
		};

		Vector2 speed = new Vector2
		{
			x = WALK_SPEED * (movement.x >= 0 ? 1 : -1),
			y = WALK_SPEED * (movement.y >= 0 ? 1 : -1)
		};
		if (movement.x == 0)
		{
			speed.x = 0;
		}
		if (movement.y == 0)
		{
			speed.y = 0;
		}

		// Progress counts the requested distance, not the clamped one. A target cut short by the
		// bounds therefore leaves the character standing at the edge for the remaining frames. At
		// 0.02 per frame, a 0.75 step takes about 38 frames.
		while (totalMovement.x < absMovement.x || totalMovement.y < absMovement.y)
		{
			Vector3 wPos = transform.position;
			wPos.x += speed.x;
			wPos.y += speed.y;

			totalMovement.x += Mathf.Abs(speed.x);
			totalMovement.y += Mathf.Abs(speed.y);

			// Clamping between the current position and the target stops the last step from
			// overshooting.
			if (movement.x >= 0.0f)
			{
				wPos.x = Mathf.Clamp(wPos.x, transform.position.x, targetPos.x);
			}
			else
			{
				wPos.x = Mathf.Clamp(wPos.x, targetPos.x, transform.position.x);
			}
			if (movement.y >= 0.0f)
			{
				wPos.y = Mathf.Clamp(wPos.y, transform.position.y, targetPos.y);
			}
			else
			{
				wPos.y = Mathf.Clamp(wPos.y, targetPos.y, transform.position.y);
			}

			SetPos(wPos);
			yield return wait;
		}
		// A finished walk schedules the next wait.
		PlayAction(ActionType.Wait);
	}
}

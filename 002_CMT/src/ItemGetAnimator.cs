/*
 * Flies an item icon from a board position to a target and destroys the icon when it lands. Init
 * must run first: it zeroes the local target, makes this object the moved target and records it
 * for destruction. MoveByTime sets the start point, stores a one-shot callback and raises
 * m_MoveFlag. Until that flag is set, UpdateAnimation does nothing. OnFinish clears the flag, runs
 * the callback once and destroys the recorded object.
 */
using UnityEngine;
using System;

public class ItemGetAnimator : PuzzleMoveAnimator
{
    Vector3 m_LocalTargetPosition = Vector3.zero;
    [SerializeField]
    float m_MoveTime = 1f;
	
    [SerializeField]
    public float m_interval;
    [SerializeField]
    private AnimationCurve m_Curve;
    [SerializeField]
    private AnimationCurve _curveScale;

    //２回目使われた移動が終わったら消すObject
    GameObject m_GameObject;
    //２回目使われた移動が終わったら実行してもらう関数
    Action m_EndCallBack;

    //移動中のフラグ
    bool m_MoveFlag = false;

    public void Init()
    {
        m_LocalTargetPosition = Vector3.zero;
        SetTarget(gameObject.transform);
        m_GameObject = gameObject;
    }
    public void MoveByTime(Vector3 startBoardPosition, Action EndCallBack = null)
    {

			gameObject.transform.position = startBoardPosition;

			// The start is read back as a local position after the world position is set, then
			// scaled by POSITION_COEFFICIENT into the animator's space.
			Vector2 startPosition = gameObject.transform.localPosition * POSITION_COEFFICIENT;
			Vector2 endPosition = m_LocalTargetPosition;
			m_EndCallBack = EndCallBack;
			MoveByTime(startPosition , endPosition, m_MoveTime, null);
			// The flag is raised only after the base move starts, so UpdateAnimation skips every
			// frame before that.
			m_MoveFlag = true;
			
		SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE( SoundFileSettingMasterData.SoundFileIds.SE_ResultFlyIcon , 0 );
    }

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (!m_MoveFlag)
        {
            return;
        }

        // With a curve, x eases by m_Curve(playRate) while y stays linear. At playRate 0.5 with a
        // curve value of 0.8, x has covered 80% of m_distance.x and y 50% of m_distance.y.
        if (null != m_Curve)
        {
            Vector3 pos = Vector3.zero;
            pos.x		+= m_distance.x * m_Curve.Evaluate(playRate);
            pos.y		+= (m_distance * playRate).y;

            pos.x		+= m_startPosition.x;
            pos.y		+= m_startPosition.y;

            UpdateTargetPosition(pos);
        }
        else {
            base.UpdateAnimation(deltaTime, playRate);
        }
				// Scale follows its own curve whether or not the position curve exists, and z
				// scale stays 1.
				if(null != _curveScale){
					float scale = _curveScale.Evaluate(playRate);
					Log.i(string.Format("scale{0}:{1}",playRate,scale));
					transform.localScale = new Vector3(scale,scale,1f); 
				}
    }

    protected override void OnFinish()
    {
        m_MoveFlag = false;
        SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ResultReachedIcon, 0);
        base.OnFinish();

        // The callback runs before the object is destroyed and is then cleared, so it fires at
        // most once per move.
        if (null != m_EndCallBack)
        {
            m_EndCallBack();
        }
        m_EndCallBack = null;

        if (m_GameObject != null) {
            Destroy(m_GameObject);
        }
        m_GameObject = null;
    }
}

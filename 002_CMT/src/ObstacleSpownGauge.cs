/*
 * Fills an obstacle-spawn gauge from puzzle score and hands a registered callback to a helper once
 * the gauge view shows full.
 */
using UnityEngine;


/// <summary>
/// パズル内の障害物ゲージの管理クラス 
/// </summary>
public class ObstacleSpownGauge : MonoBehaviour {
	[SerializeField]
    private SliceImageGauge gauge;
	[SerializeField]
	private Transform trans;

    private NoParameterDel	del;

	public int max;

    public void Init( int max )
    {
		gauge.SetInit(0,max);
    }
    public void Init(int current, int max)
    {
		gauge.SetInit(current, max);
    }


    public void MaxViewValCallBack( NoParameterDel _del )
    {
		del = _del;
    }

    public bool IsViewMax()
    {
		return gauge.IsViewFull;
	}

	public void AddScore( int addScore )
    {
		// Score is scaled by the ScoreUpView multiplier and rounded up: 10 points at 1.25 add 13.
		gauge.AddValue( Mathf.CeilToInt( addScore * SingletonMonoBehaviour<ScoreUpView>.GetInstance().Get() ) );
	}
	public void AddScore_NoBonus(int addScore)
	{
		gauge.AddValue( addScore );
	}

	public void Update()
	{
		// This is tested every frame against the displayed fill. The delegate field is passed by
		// reference to Helper.DelegateExeAndDel.
		if( gauge.IsViewFull )
		{
			Helper.DelegateExeAndDel( ref del );
		}
    }

	/// <summary>
	/// スコアのギミックトランスフォーム取得
	/// </summary>
	/// <returns></returns>
	public Vector3 GetScoreTrans()
	{
		if (trans == null)
		{
			return Vector3.zero;
		}
		return trans.position;
	}
}

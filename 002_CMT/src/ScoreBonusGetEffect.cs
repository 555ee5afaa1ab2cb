/*
 * Score popup variant that stretches the viewer's horizontal scale along a curve over the course
 * of the play.
 */
using UnityEngine;

public class ScoreBonusGetEffect : ScoreGetEffect {
	[SerializeField]
	private AnimationCurve	m_Curve;

	public override void Play( PieceEffectPrefabList.Ids effectId, int score, Vector3 position, float delayTime ) {
		if( this.m_Viewer != null ) {
			// With a curve set, it starts at zero scale so nothing shows before the first update;
			// without one it shows at full size.
			this.m_Viewer.SetViewScale( m_Curve == null ? Vector3.one : Vector3.zero );
		}
		base.Play( effectId, score, position, delayTime );
	}

	protected override void UpdateAnimation( float deltaTime, float playRate ) {
		if( this.m_Viewer != null && m_Curve != null ) {
			Vector3	lScale = Vector3.one;
			// Only x follows the curve, while y and z stay at 1.
			lScale.x = m_Curve.Evaluate( playRate );
			this.m_Viewer.SetViewScale( lScale );
		}

		base.UpdateAnimation( deltaTime, playRate );
	}

		/// <summary>
	/// Raises the finish event.
	/// </summary>
	override protected void OnFinish() {
		base.OnFinish();
	}
}

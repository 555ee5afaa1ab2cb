/*
 * Fades between scenes by playing a set of Mecanim animations, using one state to fade out and
 * another to fade in. m_IsFadeOut records the direction last started. Play ignores a request for
 * that same direction; a request for the other direction while playing only sets m_IsReverse.
 * UpdateAnimation waits until every assigned animation has finished, then either starts the
 * opposite direction or calls OnFinish.
 */
using UnityEngine;


/// <summary>
/// シーン画面フェードアニメーション
/// </summary>
public class SceneFadeAnimation : FadeAnimation {

    //********************************************************
    // public

    [SerializeField]
    private MecanimAnimation[] m_Animations;

    //********************************************************
    // private

    private bool m_IsReverse;
    private bool m_IsFadeOut = true;

    //********************************************************
    // unity

	public bool IsSceneHide
	{
		get
		{
			// The scene counts as hidden while any fade plays, or after a fade with isFadeOut
			// false has started. m_IsFadeOut starts true, so at first the scene counts as shown.
			return m_IsFadeOut == false || IsPlaying;
    	}
    }

    //********************************************************
    // public

    /// <summary>
    /// 即時フェード処理
    /// </summary>
    /// <param name="isFadeOut"></param>
    public override void FastFade(bool isFadeOut)
    {
        // Runs the same animations with speed 1000 instead of 1. This path does not activate the
        // GameObject.
        PlayMecanimAnimation(isFadeOut, 1000f);
    }

	/// <summary>
	/// シーン間フェード発動判定
	/// </summary>
	/// <param name="current"></param>
	/// <param name="next"></param>
	/// <returns></returns>
	public bool CheckSceneChange(AppSystemManager.SceneId current, AppSystemManager.SceneId next)
    {
		// パズル->マップ
        if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPuzzleScene(current))
        {
			// From a puzzle scene only the three map scenes trigger a fade, so puzzle to puzzle
			// returns false.
			return (next == AppSystemManager.SceneId.NormalMap ||
					next == AppSystemManager.SceneId.StartupMap ||
					next == AppSystemManager.SceneId.IPMap);
        }

		// マップ->パズル
		if (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsPuzzleScene(next))
		{
			return true;
		}

		// IP -> 通常
		if (current == AppSystemManager.SceneId.IPMap && next == AppSystemManager.SceneId.NormalMap) return true;

		// 通常 -> IP
		if (next == AppSystemManager.SceneId.IPMap && current == AppSystemManager.SceneId.NormalMap) return true;

		return false;
    }

    /// <summary>
    /// 再生
    /// </summary>
    /// <param name="isFadeOut"></param>
    /// <param name="animationTime"></param>
    public override void Play(bool isFadeOut, float animationTime = -1, float playSpeed = 1f, int loopCount = 1, float delayTime = 0f)
    {
        // 指定状態と同じ場合は再生しない
        if (m_IsFadeOut == isFadeOut)
        {
            // Asking again for the current direction also cancels a pending reverse, so the
            // running fade simply finishes.
            m_IsReverse = false;
            return;
        }

        if (IsPlaying)
        {
            // 再生中の場合は反転再生する
            ReversePlay();
            return;
        }

        gameObject.SetActive(true);

        // MECANIMフェード
        PlayMecanimAnimation(isFadeOut, 1f);

        Play(1f, 1f, -1, 0f);
    }

    /// <summary>
    /// 停止
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        // This runs when the scene counts as shown. Play reactivates the object for the next fade.
        if (!IsSceneHide)
        {
            // シーンが表示状態の場合はオブジェクトを非表示にする
            gameObject.SetActive(false);
        }
    }

    //********************************************************
    // event

    /// <summary>
    /// アニメーション再生
    /// </summary>
    /// <param name="isFadeOut"></param>
    /// <param name="speed"></param>
    private void PlayMecanimAnimation(bool isFadeOut, float speed)
    {
		int tmp = 0;
		// Animation state 1 is used for fading out and 0 for fading in.
		if (isFadeOut) tmp = 1;

        if (m_Animations != null)
		{
			for (int i = 0, total = m_Animations.Length; i < total; i++)
			{
				if (m_Animations[i] == null) continue;
                m_Animations[i].Play(tmp, speed, 1, 0f, 0f);
			}
		}
        
        m_IsFadeOut = isFadeOut;
        m_IsReverse = false;
    }

    /// <summary>
    /// 反転再生
    /// </summary>
    /// <returns></returns>
    public override bool ReversePlay()
    {
        if (!IsPlaying) return false;
        m_IsReverse = true;

        return true;
    }

    /// <summary>
    /// アニメーション更新
    /// </summary>
    /// <param name="deltaTime"></param>
    /// <param name="playRate"></param>
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        if (m_Animations != null)
        {
	        for (int i = 0, total = m_Animations.Length; i < total; i++)
	        {
	        	if (m_Animations[i] == null) continue;

		        if (m_Animations[i].IsPlaying)
		        {
                    // アニメーション途中
                    return;
			    }
		    }
		}

        // A reverse requested mid-fade takes effect only here, after the current fade completes,
        // by starting the opposite direction. PlayMecanimAnimation also clears the flag.
        if (m_IsReverse)
        {
            PlayMecanimAnimation(!m_IsFadeOut, 1f);
        }
        else
        {
            OnFinish();
        }
    }
}

/*
 * Runs full-screen fades through a FadeAnimation while tracking progress in m_Status, which starts
 * at None. FadeOut moves the status to Idle and FadeIn moves it back to None. When a fade is
 * called while the opposite fade is playing, the animation is reversed instead of restarted. The
 * component's own GameObject serves as the fade canvas. It is activated and moved last among its
 * siblings whenever a fade plays, and Update deactivates it once the status is None and
 * IsSceneFadeOn is false. Because Update runs only while that object is active, the check stops
 * once the canvas closes. The callback for FadeOut runs in OnFadeOutEnd, while the callback for
 * FadeIn runs when Update closes the canvas.
 */
using UnityEngine;

public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	public enum FadeStatus : byte
	{
		// 何もない
		None
		// フェード中
	,	In
		// フェード終了
	,	Idle
		// フェードアウト中
	,	Out
	}
	
	[SerializeField] FadeAnimation m_FadeAnimation = null;
	[SerializeField] AppRenderer m_FadeImage = null;
	[SerializeField] Transform m_PopupParent = null;

	// フェード
	private FadeStatus m_Status = FadeStatus.None;
	// フェードが切り替わったときの処理
	private System.Action m_EndCallBack = null;
	// ポップアップ表示先
	public Transform PopupParent { get { return m_PopupParent; } }
	
	// シーンのフェードイン/アウト
	private bool m_IsSceneFadeOn = false;
	public bool IsSceneFadeOn
	{
		set{
			// Setting this to true opens the canvas and also keeps Update from closing it until it
			// is set back to false.
			m_IsSceneFadeOn = value;
			// シーン中のフェードイン
			if( m_IsSceneFadeOn == true )
			{
				FadeCanvasOn();
			}
		}
	}
	
	// アップデート
	private void Update()
	{
		// フェードインが終わったのに
		if( m_Status == FadeStatus.None && m_IsSceneFadeOn == false )
		{
			// フェードアウトしていない場合は、フェードアウト
			FadeCanvasOff();
		}
	}

	// 初期化
	protected override void Initialize()
	{
		// フェードイメージの初期化
		if( m_FadeImage != null )
		{
			// The fade image starts fully transparent but enabled, so the animation only has to
			// change its alpha.
			m_FadeImage.SetAlpha( 0f );
			m_FadeImage.IsRendererEnable = true;
		}

		// アニメーションイメージに追加
		if( m_FadeAnimation != null )
		{
			m_FadeAnimation.AddTargetImage( m_FadeImage );
		}
	}

	protected override void Release(){}


	// フェードのキャンバスを表示
	private void FadeCanvasOn()
	{
		// 表示されていたらスルー
		if( gameObject.activeSelf == true ) return;

		// キャンバスを取得して表示
		gameObject.transform.SetAsLastSibling();
		// Moving the object to the last sibling first makes it draw above the other objects under
		// the same parent.
		gameObject.SetActive(true);
	}

	// フェードのキャンバスを閉じる
	private void FadeCanvasOff()
	{
		// フェードアウトが終わった処理を呼ぶ
		if( m_EndCallBack != null ) m_EndCallBack();
		// Clearing the callback after the call stops it from firing a second time.
		m_EndCallBack = null;
		
		// キャンバスを閉じる
		gameObject.SetActive(false);
	}
	
	// フェードイン開始
	public void FadeIn( float speed = 1f, System.Action callback = null )
	{
		// フェードアウト終了時のスクリプトがのこっている可能性があるので初期化
		m_EndCallBack = null;
		// フェードなしの設定だったりどうしようもない時は、すぐにフェードインを終わって終了
		if( m_Status == FadeStatus.None || m_FadeAnimation == null )
		{
			// A status of None means nothing is covered, so the callback runs at once; this
			// includes any FadeIn that comes before the first FadeOut.
			m_Status = FadeStatus.None;
			if( callback != null ) callback();
			return;
		}
		// フェードイン終了したら実行
		m_EndCallBack = callback;
		// フェードイン中は再度フェードインはしない
		if( m_Status == FadeStatus.In ) return;

		// フェードアウト中は逆再生でフェードイン
		if( m_Status == FadeStatus.Out )
		{
			// Reversing continues from the animation's current point instead of jumping back to
			// its start.
			m_Status = FadeStatus.In;
			m_FadeAnimation.OnStopEvent = OnFadeInEnd;
			m_FadeAnimation.ReversePlay();
		}
		// それ以外は普通にフェードイン
		else
		{
			m_Status = FadeStatus.In;
			m_FadeAnimation.OnStopEvent = OnFadeInEnd;
			// The extra settings are passed through to FadeAnimation.Play unchanged.
			m_FadeAnimation.Play(true,-1f,speed);
			// フェード用のキャンバスを表示
			FadeCanvasOn();
		}
	}

	// フェードアウト開始
	public void FadeOut( float speed = 1f, System.Action callback = null )
	{
		// フェードアウト終了時のスクリプトがのこっている可能性があるので初期化
		m_EndCallBack = null;
		//  フェードアウトしていればフェードアウトさせない
		if( m_Status == FadeStatus.Idle || m_FadeAnimation == null )
		{
			// If the fade-out has already finished, or there is no animation, the status is forced
			// to Idle and the callback runs at once.
			m_Status = FadeStatus.Idle;
			if( callback != null ) callback();
			return;
		}
		// フェードアウト終了したら実行
		m_EndCallBack = callback;
		// フェードアウト中は再度フェードアウトはしない
		if( m_Status == FadeStatus.Out ) return;

		// フェードイン中は逆再生でフェードアウト
		if( m_Status == FadeStatus.In )
		{
			m_Status = FadeStatus.Out;
			m_FadeAnimation.OnStopEvent = OnFadeOutEnd;
			// A fade-in that is still playing is turned around in place.
			m_FadeAnimation.ReversePlay();
		}
		// それ以外は普通にフェードアウト
		else
		{
			m_Status = FadeStatus.Out;
			m_FadeAnimation.OnStopEvent = OnFadeOutEnd;
			m_FadeAnimation.Play(false,-1f,speed);
			// フェード用のキャンバスを表示
			FadeCanvasOn();
		}
	}

	// フェードイン終了
	private void OnFadeInEnd()
	{
		m_Status = FadeStatus.None;
	}

	// フェードアウト終了
	private void OnFadeOutEnd()
	{
		m_Status = FadeStatus.Idle;
		// The callback is invoked and then cleared, so it runs only once per fade-out.
		if( m_EndCallBack != null ) m_EndCallBack();
		m_EndCallBack = null;
	}

	public FadeStatus GetStatus()
	{
		return m_Status;
	}
}

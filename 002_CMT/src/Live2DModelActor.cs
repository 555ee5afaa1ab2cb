/*
 * Defines inspector data for motion sequences and a component that loads a Live2D model from a moc
 * asset, textures and motion files from Resources, then animates and draws it. Loading is lazy:
 * Start, Update and OnRenderObject call Load, which returns at once when a model already exists.
 * Update polls the motion queue and calls OnFinishMotion when the current motion ends, which
 * replays it while plays remain or stops. Play records the motion and loop count, and UpdateMotion
 * queues a fresh motion instance. In play mode drawing happens in OnRenderObject for render mode 0
 * or in Update for mode 1.
 */
using System;
using UnityEngine;
using live2d;
using live2d.framework;

[System.Serializable]
public class Live2DPlayData
{
	[Header("再生モーションID")]
	public int m_MotionId;
	/// <summary>
	/// Negative loops forever; Play turns 0 into 1.
	/// </summary>
	[Header("再生回数(-1=ループ)")]
	public int m_LoopCount;
}

[System.Serializable]
public class CharactorMotionPlayData
{
	[SerializeField]
	[Header("モーション種類")]
	public Live2DCharactor.MotionKind m_Kind;

	[SerializeField]
	[Header("再生情報(0番目から順に最後まで再生する")]
	public Live2DPlayData[] m_PlayDatas = null;

	/// <summary>
	/// Returns null when the array is null or index reaches its length, which callers treat as the
	/// end of the sequence.
	/// </summary>
	public Live2DPlayData GetPlayData( int index )
	{
		if( m_PlayDatas == null || 
			m_PlayDatas.Length <= index ){
			return null;
		}

		return m_PlayDatas[index];
	}
}

[ExecuteInEditMode]
public class Live2DModelBase : MonoBehaviour
{
	[SerializeField]
	[Header("自身を描画するカメラ")]
	protected Camera m_Live2DCamera = null;

	[SerializeField]
	[Header("開始時に再生するモーション番号")]
	protected int m_AwakeMotionId = -1;
	
	[SerializeField]
	[Header("開始時に再生するモーション再生回数/-1=ループ")]
	protected int m_AwakeLoopCount = -1;

	public TextAsset m_MocFile;			// いらないかも。。
	public Texture2D[] m_TextureFiles;

	public string	m_MtnFilePath;
	public string[] m_MtnFileNames;

	protected TextAsset[] m_MtnFiles;


	protected Live2DModelUnity  m_Live2DModel;
	protected Live2DMotion		m_Live2DMotion;
	protected MotionQueueManager m_MotionManager;
	protected Matrix4x4 m_Live2DCanvasPos;

	public Action OnLoopEvent = null;
	public Action OnStopEvent = null;

	// モーション番号
	protected int m_MotionId = -1;

	// 再生中のモーション
	protected int m_MotionPlayId = -1;
	// ループして「はい、この回数分こなしたよ～」　　な回数
	protected int m_LoopCount = 0;

	protected virtual void Start ()
	{
		Live2D.init ();
		Load ();

	}
	
	protected virtual void OnDestroy ()
	{  
		Release (); 				
	}

	// パラメータをセットし、モデルを初期化する
	protected virtual bool Load ()
	{
		if (m_MocFile == null) {
			return false;
		}

		if (m_Live2DModel != null) {
			return true;
		}

		// moc
		m_Live2DModel = Live2DModelUnity.loadModel(m_MocFile.bytes);		
		
		// texture
		m_Live2DModel.setRenderMode(0);
		for (int i = 0; i < m_TextureFiles.Length; i++) {
			m_Live2DModel.setTexture(i, m_TextureFiles[i]);
		}
		
		float canvasWidth = m_Live2DModel.getCanvasWidth ();
		float canvasHeight = m_Live2DModel.getCanvasHeight ();
		// Maps canvas units so the canvas spans its width and height with y increasing downward;
		// Update multiplies it by the object's transform.
		m_Live2DCanvasPos = Matrix4x4.Ortho (0, canvasWidth, canvasHeight, 0, -50, 50);

		// モーションファイル
		if (m_MtnFileNames != null && m_MtnFileNames.Length > 0) {
			int num = m_MtnFileNames.Length;
			m_MtnFiles = new TextAsset[num];
			for (int i = 0; i < num; i++) {
				// Plain concatenation, so "Motions/" plus "idle" loads "Motions/idle"; a missing
				// asset leaves a null slot that Play skips.
				m_MtnFiles [i] = Resources.Load (m_MtnFilePath + m_MtnFileNames [i]) as TextAsset;
			}
			m_MotionManager = new MotionQueueManager ();

			// Runs last so Play's checks on the model, manager and motion files pass.
			PlayAwakeMotion ();
		}
		return true;		
	}
		
	protected virtual void Release()
	{
		if( m_MotionManager != null ){
			m_MotionManager.stopAllMotions ();
		}
		m_MotionManager = null;
		m_Live2DMotion = null;	
		if( m_Live2DModel != null ){
			m_Live2DModel.releaseModel ();
		}
		m_Live2DModel=null;																
	}

	void Update ()
	{
		if (m_Live2DModel == null) {
			if( !Load () ){
				return;
			}
		}

		// モーション再生終了判定
		if( m_MotionPlayId >= 0 ){
			if( m_MotionManager.isFinished( m_MotionPlayId ) ){
				OnFinishMotion();
			}
		}

		// Live2D.
		m_Live2DModel.setMatrix (transform.localToWorldMatrix * m_Live2DCanvasPos);

		// Outside play mode motions are not applied; the model is updated and drawn directly each
		// Update.
		if( !Application.isPlaying ){
			// 再生してない時は1回だけ呼ぶ
			m_Live2DModel.update();		// 1モデルにつき1回
			m_Live2DModel.draw();		// 1
			return;
		}
		// 再生中はUpdateの最後にdrawを呼びたいのでここで
		if( m_MotionManager != null) m_MotionManager.updateParam (m_Live2DModel);	// 加算するモーションはこの中でupdateParamを呼ぶ

		if (m_Live2DModel.getRenderMode() == 1) {
			m_Live2DModel.update();		// 1モデルにつき1回
			m_Live2DModel.draw();		// 1			
		}
	}	

	// カメラのOnRenderObjectから呼び出し
	void OnRenderObject ()
	{
		if (Camera.current == null) {
			return;
		}
		// With no camera assigned nothing is drawn here, since Camera.current is already known to
		// be non-null.
		if (Camera.current != m_Live2DCamera) {
			return;			// 本来のカメラじゃない時は描画しない
		}
		if( m_Live2DModel == null ){
			if( !Load () ){
				return;
			}
		}
		if( m_Live2DModel.getRenderMode () != 0 ){
			return;
		}                
                
		m_Live2DModel.update();		// 1モデルにつき1回
		m_Live2DModel.draw();		// 1
	}

	// 再生中
	public virtual bool IsPlaying()
	{
        return m_MotionId >= 0;
	}

	// ループ再生中
	public bool IsLoopPlaying()
	{
		return m_LoopCount < 0; 
	}

	// 開始時に再生するモーション。表情だけ変えるとかする場合は、virtualで継承して
	// Playを変えてください。。
	protected virtual void PlayAwakeMotion()
	{
		m_MotionId = -1;
		Play (m_AwakeMotionId, m_AwakeLoopCount);
	}

	// モーションを再生する
	public virtual void Play(int motionId, int loopCount)
	{
		// A repeated request for the same motion is ignored only while it loops endlessly; a
		// finite one restarts with the new count.
		if (m_MotionId == motionId) {	// 2重再生・再開防止
			// ループ中はここない。
			if (IsLoopPlaying()){
				return;
			}
				
		}

		if (m_Live2DModel == null) {
			return;			// 未初期化
		}
		if (m_MotionManager == null) {
			return;			// 動かせない
		}
		if (m_MtnFiles == null || motionId < 0 || m_MtnFiles.Length <= motionId) {
			return;			// モーションなし
		}

		if( m_MtnFiles[motionId] == null ){
			return;			// モーション設定なし
		}

		// 0 would read as stopped in OnFinishMotion, so it becomes a single play.
		if( loopCount == 0 ){
			loopCount = 1;
		}
		
		m_LoopCount = loopCount;
		m_MotionId = motionId;
		
		// A new start fades over 100; loop replays pass 0.
		UpdateMotion (100);
	}
	
    // 再生を停止する
	protected virtual void Stop()
	{
		m_MotionId = -1;
		m_MotionPlayId = -1;
		m_LoopCount = 0;
		if( OnStopEvent != null ){
			OnStopEvent();
		}
	}

	protected virtual void UpdateMotion(int fadeTime)
	{
		// Each call builds a fresh, non-looping motion from the asset bytes, so its end is visible
		// to isFinished and Update can trigger OnFinishMotion.
		m_Live2DMotion = Live2DMotion.loadMotion(m_MtnFiles[m_MotionId].bytes);
		m_Live2DMotion.setFadeIn (fadeTime);							// モーションを付け替える時は、勝手に前モーションの停止が始まるので、ループしないように
		m_Live2DMotion.setFadeOut (fadeTime);							// フェードタイムを0に設定すると良い。
		m_Live2DMotion.setLoop (false);									// ループOFF
		m_MotionPlayId = m_MotionManager.startMotion (m_Live2DMotion, true);	// 一回終わると、startMotionで他のモーションに切り替わるので、自分で破棄する必要は無い
	}
	
	// このモーションが、ループする予定なら次回のモーションを
	// ループしなくなるなら何かする
	protected virtual void OnFinishMotion()
	{
		if( m_LoopCount > 0 ){
			m_LoopCount--;
		}
		
		// ループ中
		if( m_LoopCount != 0 ){
			if( OnLoopEvent != null ){
				OnLoopEvent();
			}
			UpdateMotion(0);
		}else{
			Stop();
		}
	}
}

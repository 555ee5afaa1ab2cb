/*
 * Plays a wind particle effect and returns it to its effect list once the particles stop.
 * CreateAndPlay obtains the object, puts it on the EffectBackArea canvas and reports its
 * configured delay. Returning 0 means no object or component was available. Push and Pop are the
 * hooks for storing and reusing the object.
 */
using UnityEngine;

public class WaitWindFx : MonoBehaviour, IPuzzleObjectCasheGroup {

    #region シリアライズ
    [SerializeField][Header("再生までの待ち時間")]
    private float m_DelayTime = 0.5f;
    #endregion

    private ParticleSystem m_ParticleSystem = null;
    // \brief 生成と再生
    public static float CreateAndPlay(){
        GameObject effect = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.WaitWindFx);
        if(effect == null){
            return 0;
        }
        CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectBackArea, effect.transform, false);
        WaitWindFx wind = effect.GetComponent<WaitWindFx>();
        if(wind == null){
            return 0f;
        }
        return wind.m_DelayTime;
    }

    private void Awake() {
        m_ParticleSystem = gameObject.GetComponent<ParticleSystem>();
        // Playback starts on Awake, so a newly created object plays without waiting for Pop.
        Play();
    }

    private void Update() {
        // The object is handed back as soon as its particles stop, and at once, every frame, when
        // there is no ParticleSystem. This continues until Push disables the component.
        if(m_ParticleSystem != null){
            if(m_ParticleSystem.isPlaying){
                return;
            }
        }
        SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject
            (PieceEffectPrefabList.Ids.WaitWindFx, gameObject);
    }

    private void Play(){
        if(null != m_ParticleSystem){
            m_ParticleSystem.Play(true);
        }
    }
    private void Stop(){
        if(null != m_ParticleSystem){
            m_ParticleSystem.Stop(true);
        }
    }

    private void SetView(bool flag){
        Renderer renderer = gameObject.GetComponent<Renderer>();
        if(null != renderer){
            renderer.enabled = flag;
        }
    }

    // キャッシュ用インターフェース
    public void Push()
    {
        // The component is disabled first, so Update stops handing the object back while it is
        // stored.
        this.enabled = false;
        SetView (false);
        Stop();
    }

    public void Pop()
    {
        SetView (true);
        Play ( );
        // The component is enabled last, after playback restarts, so the first Update sees the
        // particles playing.
        this.enabled = true;
    }
}

/*
 * Plays a one-shot sprite animation of a pond gimmick growing, either in a given direction or in
 * place through PlaySub. Awake builds both sprite sequences and hides the renderer. Each play
 * makes it visible again and Stop hides it. Half way through a play, the pond's own growth
 * graphics are brought to full alpha.
 */
using UnityEngine;

/// <summary>池の成長アニメーション</summary>
public class PondGrowthAnimation : SpriteAnimation
{
    private PondGimic m_Pond = null;
    private AppUtils.Direction m_GrowthDir = AppUtils.Direction.None;

    [SerializeField] private Sprite[] m_AnimationSprites;
    [SerializeField] private Sprite[] m_SubAnimationSprites;
    [SerializeField] private float m_AnimationTime = 0.5f;
    [SerializeField] private float m_SubAnimationTime = 0.5f;
    
    SpriteAnimeData m_MainSprite;
    SpriteAnimeData m_SubSprite;

    bool m_IsSub =false;

    private void Awake()
    {
        m_MainSprite = new SpriteAnimeData(string.Empty, 1, m_AnimationSprites, m_AnimationTime);
        m_SubSprite = new SpriteAnimeData(string.Empty,1, m_SubAnimationSprites, m_SubAnimationTime);

        Init(gameObject.GetComponentInChildren<AppRenderer>());
        SetAlpha(0.0f);
    }

    public void Play(PondGimic gimic, AppUtils.Direction growthDir)
    {
        m_Pond = gimic;
        m_GrowthDir = growthDir;
        SetAlpha(1.0f);

        // The sprites face their default way at 0. Left, Down and Right turn them 90, 180 and 270
        // degrees about z, and any other value, such as None, leaves 0.
        float rotate = 0.0f;
        switch (growthDir)
        {
            case AppUtils.Direction.Left:
                rotate = 90.0f;
                break;
            case AppUtils.Direction.Down:
                rotate = 180.0f;
                break;
            case AppUtils.Direction.Right:
                rotate = 270.0f;
                break;
        }
        gameObject.transform.localEulerAngles = new Vector3(0.0f, 0.0f, rotate);
        
        m_IsSub = false;

        Play(m_MainSprite, 1.0f, 1, 0.0f);
        
    }

    /// <summary>池が増えるアニメーション</summary>
    public void PlaySub(PondGimic gimic)
    {
        m_Pond = gimic;
        m_GrowthDir = AppUtils.Direction.None;
        SetAlpha(1.0f);
        
        gameObject.transform.localEulerAngles = Vector3.zero;
        
        m_IsSub = true;
        Play(m_SubSprite, 1.0f, 1, 0.0f);
    }
    
    public override void Stop()
    {
        base.Stop();

        SetAlpha(0.0f);
    }
    
    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
        base.UpdateAnimation(deltaTime, playRate);

        // 大体半分くらいで、中身のステージデータが更新されていくように変更
        if (m_Pond != null)
        {
            // From playRate 0.5 onward this call repeats on every update until the end, each time
            // setting alpha to 1.
            if (0.5f <= playRate)
            {
                m_Pond.GrowthChangeAlpha(1.0f);
            }
        }
    }
}

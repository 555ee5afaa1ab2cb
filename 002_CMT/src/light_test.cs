/*
 * Fades a set of sprites by the camera's orthographic size in each LateUpdate, scaling each
 * sprite's starting alpha from full at min_camera_size down to zero at max_camera_size.
 */
using UnityEngine;

/// <summary>
/// カメラのサイズに応じてスプライトのアルファを調整するコンポーネント
/// </summary>
public class light_test : MonoBehaviour
{
    [SerializeField]
    Camera _camera;

    public float min_camera_size;

    public float max_camera_size;

    [SerializeField]
    private SpriteRenderer[] spriteRenderers;

    private bool isShow;

    private float[] baseAlphas;
    void Start()
    {
        this.isShow = this._camera.orthographicSize < this.max_camera_size;

        // Base alphas are captured once, in array order, so alpha changes made to the sprites
        // after Start are overwritten.
        this.baseAlphas = new float[this.spriteRenderers.Length];
        for (int i = 0; i < this.spriteRenderers.Length; i++)
        {
            this.baseAlphas[i] = this.spriteRenderers[i].color.a;
        }
    }

    void Update()
    {
        
    }

    void LateUpdate()
    {
        this.isShow = this._camera.orthographicSize < this.max_camera_size;

        // E.g. min 5, max 10 and size 7.5 give 0.5, so a base alpha of 0.8 becomes 0.4; sizes
        // outside the range clamp to 0 or 1.
        float alphaValue = (this.max_camera_size - this._camera.orthographicSize) / (this.max_camera_size - this.min_camera_size);

        int index = 0;
        foreach (var spriteRenderer in this.spriteRenderers)
        {
            // The factor multiplies the sprite's base alpha stored at start, not its current
            // alpha.
            float oldA = this.baseAlphas[index++];

            var tempColor = spriteRenderer.color;
            tempColor.a = oldA * Mathf.Clamp01(alphaValue);

            spriteRenderer.color = tempColor;
        }
    }
}

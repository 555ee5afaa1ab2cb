/*
 * Fits an orthographic HUD camera to a fixed base resolution: Awake sets its height from the base
 * height and pixels per unit, then shrinks the viewport rect on one axis so the base aspect is
 * kept on any screen.
 */
using UnityEngine;

public class CameraAspect : MonoBehaviour
{
    private Camera cam;

    [SerializeField]
    protected Vector2 m_BaseSize = new Vector2(640, 1136);

    [SerializeField]
    private float m_PixelPerUnit = 100.0f;

    void Awake()
    {
        float rateScreen = (float)Screen.height / (float)Screen.width;
        float rateBase = m_BaseSize.y / m_BaseSize.x;
        cam = GetComponent<Camera>();

        // With the defaults, 1136 / 2 / 100 gives 5.68 units.
        cam.orthographicSize = m_BaseSize.y / 2.0f / m_PixelPerUnit;

        //HUD用のcameraなのでBaseSize1136で固定.

        //(base=1136) / 横で考えた時の基準縦 , 自身の縦 をrectで反映する。
        //baseの比率よりscreenの比率が小さい場合、黒帯上下なので縦にcameraを合わせる.
        if (rateBase > rateScreen)
        {
            //画面幅が1136にしたときの比率計算.
            float rateImg = m_BaseSize.y / Screen.height;
            //(1136/(幅の比率計算値)) / 640.
            float length = m_BaseSize.x / (Screen.width * rateImg);

            //cameraの横の見える比率を調整.
            cam.rect = new Rect((1.0f - length) / 2, 0, length, 1);
        }
        //baseの比率よりscreenの比率が大きい場合、黒帯左右なので横にcameraを合わせる.
        else
        {
            // Example: a 1080x2400 screen gives 640/1080 ≈ 0.593, so length ≈ 1136/1422 ≈ 0.80 and
            // the rect starts at y ≈ 0.10.
            float rateImg = m_BaseSize.x / Screen.width;
            float length = m_BaseSize.y / (Screen.height * rateImg);
            //cameraの縦の見える比率を調整.
            cam.rect = new Rect(0, (1.0f - length) / 2, 1, length);
        }
    }
}

/*
 * Declares the stages of an eye-blink cycle and an interface that hides platform-specific loading
 * of bytes, strings, models and textures, and logging.
 */
namespace live2d.framework
{
    internal enum EYE_STATE
    {
        STATE_FIRST,
        STATE_INTERVAL,
        STATE_CLOSING,
        STATE_CLOSED,
        STATE_OPENING
    }


    /// <summary>
    /// プラットフォームのマネージャのインタフェイス
    /// </summary>
    public interface IPlatformManager
    {
        /// <summary>
        /// プラットフォーム依存のバイナリファイルの読み込み処理。
        /// </summary>
        byte[] loadBytes(string path);
        string loadString(string path);
        ALive2DModel loadLive2DModel(string path);

        /// <summary>
        /// The no argument is passed through as given; the interface puts no range on it.
        /// </summary>
        void loadTexture(ALive2DModel model, int no, string path);

        void log(string txt);
    }
}

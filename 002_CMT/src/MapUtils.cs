/*
 * Static helpers for leaving a map: going back to the right map scene and starting a puzzle.
 * CheckGoToPuzzle checks life and then sends RequestEmpty. On success it registers
 * OnCheckGoToPuzzle, which starts the puzzle on the server, reports the result, waits on the
 * optional onCheckWaitTransition gate and then picks the puzzle scene. Both static fields are
 * shared across these calls, and the gate is reset to null before each transition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using UnityEngine.SceneManagement;

/// <summary>
/// マップ共通
/// </summary>
public class MapUtils
{
    /// <summary>
    /// 接続成功ねかどうかの判定を持たせることにより、
    /// パズル接続が終わった後に、マップに戻って欲しくないシーンからの遷移はこちらから遷移させることにより、
    /// 吸収させる
    /// </summary>
    public static System.Func<bool> onCheckWaitTransition = null;

    /// <summary>
    /// パズルシーンへの遷移時にUtilの独自判定むフラグを持たせることにより、
    /// パズルへ行く前に、Connectionパッケージを２回出してしまうエラーを防止する
    /// </summary>
    public static bool isCheckGoToPuzzle = false;

    /// <summary>マップシーンに戻る</summary>
    public static void BackMapScene()
    {
        // A tutorial step below 4 sends the player to the startup map, whatever stage is selected.
        UserTutorial tutorialData = (UserTutorial)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.tutorial_step];
        if (tutorialData.step < 4)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.StartupMap);
            return;
        }

        // 選択しているイベントタイプから遷移先を変更
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsEventStage)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.IPMap);
        }
        else
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
        }
    }

    public static bool IsNormalMap()
    {
        // Tests the active scene's build index against 2, so the result depends on the scene order
        // in the build settings.
        return SceneManager.GetActiveScene().buildIndex == 2;
    }
    
    /// <summary>「そのステージに入って良いかどうか」の判定</summary>
    /// <param name="isLackLife">ハートが足りないときにダイアログを表示するかどうか</param>
    public static bool CheckGoToPuzzle(bool isLackLife, System.Action<bool> callback = null, System.Action<bool> emptycallback = null, System.Action noLifeWinCloseCallback = null)
    { 
        // ライフが足りなかったら、接続を出さない
        if (SingletonMonoBehaviour<LifeManager>.GetInstance().IsEnableUseLife(1) == false)
        {
            // ライフが足りなかったら パズルへ行くのをキャンセルする
            // ダイアログを表示する
            if (isLackLife)
            {
                // The shared popup parameters are cleared and refilled with the close callback
                // under key 2 before the heart-shortage window opens; false is returned whether or
                // not it is shown.
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.TempInitParam.Add(2, noLifeWinCloseCallback);
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.PuzzleHeartsShortage, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
            }
            return false;
        }

        // ここで、とにかくブロックを空にする連携とって、同期とるコールバックがbool->接続を安全に出せるようになったら
        Connections connection = new Connections();
        // True is returned once the request is sent, not when the puzzle is reached; the outcome
        // comes later through the callbacks.
        connection.RequestEmpty(new CallbackReceiveOneData<bool>((bool obj, bool isError)=>
        { 
            if (isError)
            {
                // On error the flag is reset only when an empty-callback was supplied.
                if (emptycallback != null)
                {
                    isCheckGoToPuzzle = false;
                    emptycallback(false);
                }
                return;
            }

            // MapUtils is not a MonoBehaviour and cannot start coroutines, so AppSystemManager
            // runs this one.
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnCheckGoToPuzzle(callback));
            return;
        }));

        return true;
    }

    public static System.Collections.IEnumerator OnCheckGoToPuzzle(System.Action<bool> callback)
    {
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckNextStage();

        // 選択中の情報を通信送信
        Connections connection = new Connections();
        int packetNumber = connection.StartPuzzle();
        // With a negative packet number the wait and the callback are skipped and control goes
        // straight to the transition below.
        if (packetNumber >= 0)
        {
            while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                // Polls at ApiDataManager.CONNECTION_WAIT intervals until the API manager is idle,
                // then waits for one more frame end before reading the packet result.
                yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
            }
            yield return new WaitForEndOfFrame();

            // マップ画面で通信中はコールバックを返さないとタイトル画面に戻されない
            bool isSuccess = HTTP.PacketSuccession(packetNumber);
            if (callback != null)
            {
                callback(isSuccess);
            }
            // A failed packet resets the flag and stops here, so no scene change happens.
            if (isSuccess == false)
            {
                isCheckGoToPuzzle = false;
                yield break;
            }
        }

        // パズルへ遷移
        // 通信が終わっていたら、遷移していいかどうかの判定
        if(onCheckWaitTransition != null)
        {
            // Polls the gate once per frame until it returns true; a gate that never returns true
            // keeps the coroutine waiting.
            while (true)
            {
                bool isSuccess = onCheckWaitTransition();
                if (isSuccess)
                {
                    break;
                }
                yield return null;
            }
        }
        // パズルに遷移可能であり、ハートの消費も行なった上ではtrueにし、元に戻す
        onCheckWaitTransition = null;
        if (packetNumber >= 0)
        {
            isCheckGoToPuzzle = false;
        }

        // Villains and infinity stages get their own scenes; any other stage goes to the standard
        // puzzle scene, with drop stages reloaded first and the map's board-connection flag
        // cleared afterwards.
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
        {
            SingletonBase<PuzzleStageSelectInfo>.GetInstance().ReLoadVillainsStage();
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.VillainsPuzzle);
        }
        else if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsInfinityStage)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.InfinityPuzzle);
        }
        else
        { 
            // ドロップスキルのみはパズルに行く際に再生成するように
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsDropStage)
            { 
                SingletonBase<PuzzleStageSelectInfo>.GetInstance().ReLoadDropStage();
            }       
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.Puzzle);

            // マップのボード設置接続完了フラグを落とす
            if (MapManager.instance != null)
            {
                MapManager.instance.BoardConnectionDone = false;
            }
        }
    }
}

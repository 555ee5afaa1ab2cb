/*
 * Debug panel that clears stages through the real server flow: it selects the newest stage, starts
 * a puzzle, sends a finish request and, for normal and drop events, reloads the drop stage. One
 * handler clears a single stage with a star count taken from an input field, and another walks the
 * remaining stages of the current area. SetTouchActive(false) is called before each coroutine and
 * undone before the scene changes to the IP or normal map. Awake destroys the object as soon as it
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AppDefine;

public class DebugStageClearButton : ExclusionButton
{
    [SerializeField] private InputField m_StarNumField;

    protected override void Awake()
    {
        Destroy(this.gameObject);
    }

    public void OnCleraNewStage()
    {
        this.SetTouchActive(false);
        StartCoroutine(this.OnDebugClearNewStage());
    }

    private IEnumerator OnDebugClearNewStage()
    {
        // The default is three stars, but int.TryParse writes 0 on unparsable text, so a bad field
        // value ends up clamped to 1.
        int starNum = 3;
        if (this.m_StarNumField != null)
        {
            string text = this.m_StarNumField.text;
            int.TryParse(text, out starNum);
        }
        // The count is later used as starNum-1 to index ClearTargetScores, so it is kept within 1
        // to 3.
        if (starNum <= 0)
        {
            starNum = 1;    // 1〜3を保証
        }
        else if (starNum > 3)
        {
            starNum = 3;    // 1〜3を保証
        }
        // Touch is restored and the scene changes even if the connection coroutine stopped early
        // on a failed packet.
        yield return StartCoroutine(this.OnConnectForClearNewStage(starNum));
        this.SetTouchActive(true);

        // シーン遷移
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType == AppDefine.EventType.IP)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.IPMap);
        }
        else
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
        }
    }

    private IEnumerator OnConnectForClearNewStage(int starNum)
    {
        // The newest stage is selected first, so the ids read below describe the stage about to be
        // cleared.
        this.SelectedNewStage();

        var category = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
        int eventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
        int stageId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;

        int score = 0;
        StageData stData = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData;
        score = stData.ClearTargetScores[starNum-1];

        Connections connection = new Connections();
        // A negative packet number skips the whole exchange and nothing is cleared; otherwise the
        // method waits until the API manager is idle before checking the result.
        int packetNumber = connection.StartPuzzle();
        if (packetNumber >= 0)
        {
            while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                yield return null;
            }
            if (HTTP.PacketSuccession(packetNumber))
            {
                var finishConnection = new PuzzleFinishConnection();
                // The finish request is awaited by polling IsConnecting each frame, before any
                // drop reload.
                finishConnection.ConnectFinish(null, false);
                while (finishConnection.IsConnecting)
                {
                    yield return null;
                }
                if (category == AppDefine.EventType.Normal || category == AppDefine.EventType.Drop)
                {
                    // ドロップスキル再生成
                    SingletonBase<PuzzleStageSelectInfo>.GetInstance().ReLoadDropStage();
                }
            }
            else
            {
                yield break;
            }
        }
    }

    /// <summary>エリアクリアクリック</summary>
    public void OnClearNewArea(bool isPerfect)
    {
        this.SetTouchActive(false);
        StartCoroutine(this.OnDebugClearNewArea(isPerfect));
    }

    private IEnumerator OnDebugClearNewArea(bool isPerfect)
    {
        this.SelectedNewStage();

        var category = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
        int eventId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
        int stageId = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;

        // エリア内のステージを消化してエリアクリアへ
        int lastStageId = StageMasterData.GetLastStageIdInArea(category, eventId, stageId);
        // Walks from the selected stage to the area's last stage, e.g. 10 to 14; without
        // isPerfect, stages 13 and 14 get two stars and the rest get three.
        for (int id = stageId; id <= lastStageId; ++id)
        {
            int starNum = 3;
            if (isPerfect == false)
            {
                if (id >= lastStageId-1)
                {
                    starNum = 2;    // エリアの最後の方で2スターにする
                }
            }
            yield return StartCoroutine(this.OnConnectForClearNewStage(starNum));
            // Stops when every stage of the event is cleared, or when reselecting gives the same
            // id, meaning the selection did not advance.
            if (StageList.GetInstance().IsClearedAllStage(category, eventId))
            {
                break;
            }
            this.SelectedNewStage();
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId == id)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        this.SetTouchActive(true);

        // シーン遷移
        if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType == AppDefine.EventType.IP)
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.IPMap);
        }
        else
        {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
        }
    }

    private void SelectedNewStage()
    {
        // Whether an IP map manager exists decides if the IP or the normal stage list supplies the
        // newest stage.
        if (SingletonMonoBehaviour<IPMapManager>.IsExist)
        {
            SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewIPStage();
        }
        else
        {
            SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
        }
    }

    public void OnStarValueEditEnd(string text)
    {
        int starNum = 3;
        // Only out-of-range values are rewritten: unparsable text becomes 0 and is replaced with
        // 1, while 1 to 3 stays as typed.
        int.TryParse(text, out starNum);
        if (this.m_StarNumField != null)
        {
            if (starNum <= 0)
            {
                this.m_StarNumField.text = "1"; // 1〜3を保証
            }
            else if (starNum > 3)
            {
                this.m_StarNumField.text = "3"; // 1〜3を保証
            }
        }
    }

    public void OnDeletePlayerData()
    {
        SingletonMonoBehaviour<GamePlayData>.GetInstance().LocalDataClear();
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.Title);
    }
}

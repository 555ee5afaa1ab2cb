/*
 * Runs the startup map tutorial scene. Start, a Unity coroutine, waits for the map asset bundle,
 * releases it, caches tutorial stage data and then reports the scene as initialized. OnStartScene
 * sets up the map and BGM and calls CheckTutorialAdv, which picks a path from the server's
 * tutorial step and chains AdvManager scripts, header and footer fade-in, popups and server step
 * updates through callbacks and coroutines. The final paths prepare asset bundles and change to
 * the NormalMap scene. The camera controller's update runs through an AutoTimer registration whose
 * id MoveCamera later removes.
 */
using System;
using System.Collections;
using UnityEngine;
using MapControl;
using UnityEngine.Networking;
using com.adjust.sdk;

public class StartupMapSceneManager : SingletonMonoBehaviour<StartupMapSceneManager>, IAppSceneSystemEventListener
{

    /// <summary>
    /// Set only at the end of Start; IsSceneInitialized reports it.
    /// </summary>
    bool m_IsInitialized;

    [SerializeField]
    MapTester mapTester;
    [SerializeField]
    StartupCharaData mickey;
    [SerializeField]
    StartupCharaData minnie;
    [SerializeField]
    AssetBundleGameObject abgoFullMap;
    [SerializeField]
    EffectCameraManager effectCameraManager;

    [SerializeField]
    MapControl.MapCameraController m_CameraController;

    [SerializeField]
    Camera m_ViewSizeCamera;

    [SerializeField]
    GameObject m_FocusArea;

    [SerializeField]
    GameObject m_GashaButton;

    [SerializeField]
    GameObject m_PuzzleButton;

    [SerializeField]
    GameObject m_FocusArrow;

    /// <summary>
    /// Seconds waited after the scene fade before the step-3 flag object appears, and after it
    /// before Tutorial0003 plays.
    /// </summary>
    [SerializeField]
    float delayTimeBeforeObjectAppear = 0f;

    [SerializeField]
    float delayTimeAfterObjectAppear = 0f;

    /// <summary>
    /// Turned off when characters are shown in steps up to 3, and turned on again before each scene
    /// change.
    /// </summary>
    [SerializeField]
    GameObject m_BlackSheet;

    /// <summary>
    /// Played together by PlayHeaderUIFadeInAnimation and PlayHeaderUIFadeOutAnimation; either may
    /// be unassigned.
    /// </summary>
    [SerializeField]
    MecanimAnimation m_PlayerInfoUIAnimation;

    [SerializeField]
    MecanimAnimation m_FooterUIAnimation;

    protected override void Initialize()
    {
    }

    protected override void Release()
    {
    }
    /// <summary>
    /// Set to true only in the step-3 branch of CheckTutorialAdv.
    /// </summary>
    bool m_IsFinal = false;
    /// <summary>
    /// Id returned by AutoTimer.AddUpdate in CheckTutorialAdv; it stays 0 until that runs, and
    /// MoveCamera passes it to DeleteMethod either way.
    /// </summary>
    int MccUpdateId;
    /// <summary>
    /// Coordinates arrive as strings parsed by AppUtils.StringToFloat with 0 as the fallback
    /// argument, and size stays 5 unless a non-empty size is given: ("-5.79", "3.1", "") targets
    /// (-5.79, 3.1) at size 5. With or without a controller, the AutoTimer entry is deleted before
    /// onComplete runs.
    /// </summary>
    public void MoveCamera(string x, string y, string size, Action onComplete)
    {
        if (m_CameraController != null)
        {
            CameraTarget t = new CameraTarget(new Vector2(AppUtils.StringToFloat(x, 0f), AppUtils.StringToFloat(y, 0f)), 5f);
            if (!string.IsNullOrEmpty(size))
            {
                t.Size = AppUtils.StringToFloat(size, 0f);
            }
            m_CameraController.ForceMoveTo(t, 0.2f, 0.1f, () => {
                // This way, we are preventing iOS CPU usage bug by turning off the method called from the update loop
                // MCCUpdateId refers to Update of MapCameraController class (firstpass)
                StaticMonoBehaviour<AutoTimer>.Instance.DeleteMethod(MccUpdateId);
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            });
        }
        else
        {
            // This way, we are preventing iOS CPU usage bug by turning off the method called from the update loop
            // MCCUpdateId refers to Update of MapCameraController class (firstpass)
            StaticMonoBehaviour<AutoTimer>.Instance.DeleteMethod(MccUpdateId);
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }
    }

    /// <summary>
    /// Caching starts only after the map bundle is done and released. The loader's success flag is
    /// not checked, so the scene reports initialized even when caching fails.
    /// </summary>
    IEnumerator Start()
    {
        while (!abgoFullMap.IsDone)
        {
            yield return null;
        }
        abgoFullMap.Release();

        bool isCacheStageEnd = false;
        SingletonBase<StageDataLoader>.GetInstance().LoadAndCacheStageData(AppDefine.EventType.Tutorial, 0, (bool success) =>
        {
            isCacheStageEnd = true;
        });

        while (!isCacheStageEnd)
        {
            yield return null;
        }

        m_IsInitialized = true;
    }

    public void OnQuitScene()
    {
    }

    /// <summary>
    /// Scene-system entry point: marks the new normal stage selection and initializes mapTester
    /// before CheckTutorialAdv, and plays BGM only if a SoundManager exists.
    /// </summary>
    public void OnStartScene()
    {
        SingletonBase<PuzzleStageSelectInfo>.GetInstance().SetSelectNewNormalStage();
        mapTester.Init();
        CheckTutorialAdv(null);

        if (SoundManager.IsExist)
        {
            SoundManager.GetInstance().PlayBgm(SoundFileSettingMasterData.SoundFileIds.BGM_IPMap);
        }
    }

    public void OnSuspend()
    {
    }

    public void OnResume()
    {
    }

    public bool OnClickBackButton()
    {
        return true;
    }

    public bool IsSceneInitialized()
    {
        return m_IsInitialized;
    }

    /// <summary>
    /// Creates the two configured characters; each callback does nothing when creation failed. They
    /// are parented under CharacterManager and then placed by world position, so the configured pos
    /// is where they end up.
    /// </summary>
    private void LoadCharas()
    {
        // 캐릭터 레이어 생성 콜백
        CharacterManager.GetInstance().CreateCharacter((int)mickey.chara, (bool result, MapCharacter obj) =>
            {
                if (!result || obj == null)
                    return;

                obj.transform.SetParent(CharacterManager.GetInstance().transform, false);
                obj.transform.position = mickey.pos;
                obj.transform.localScale = mickey.scale;
                obj.PlayWaitAnimationOnly();
                // Forces a negative x scale so the first character is mirrored whatever sign its
                // configured scale has: 1.2 and -1.2 both become -1.2.
                Vector3 v = obj.transform.localScale;
                v.x = -Mathf.Abs(v.x);
                obj.transform.localScale = v;
                obj.SetSortingLayer("UI");
                obj.SetSortingOrder(mickey.order);
            }, false);
        CharacterManager.GetInstance().CreateCharacter((int)minnie.chara, (bool result, MapCharacter obj) =>
            {
                if (!result || obj == null)
                    return;

                obj.transform.SetParent(CharacterManager.GetInstance().transform, false);
                obj.transform.position = minnie.pos;
                obj.transform.localScale = minnie.scale;
                obj.PlayWaitAnimationOnly();
                obj.SetSortingLayer("UI");
                obj.SetSortingOrder(minnie.order);
            }, false);
    }

    /// <summary>
    /// Sets up the camera controller before branching, so every branch works with an initialized
    /// controller.
    /// </summary>
    private void CheckTutorialAdv(BoolParameterDel onOver)
    {
        CameraViewSize viewSize = new CameraViewSize(m_ViewSizeCamera);
        viewSize.Update();
        m_CameraController.Init(viewSize);
        m_CameraController.IsActive = false;
        // The controller is marked inactive and updated through this AutoTimer registration
        // instead; its id is kept in MccUpdateId.
        MccUpdateId = StaticMonoBehaviour<AutoTimer>.Instance.AddUpdate(1000f, () => {
            m_CameraController.MCCUpdate();
        });

        // The cached tutorial step selects the branch: 1 or less, 2, 3, or 4 and above. The cast
        // throws if the entry is not a UserTutorial.
        int step = ((UserTutorial)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.tutorial_step]).step;
        
        if (step <= 1)
        {
            // The start callback waits one second before showing the characters and lifting the
            // black sheet; the end callback records step 1 on the server, fades the header in,
            // flags the next gacha scene as a tutorial and highlights the gacha button.
            AdvManager.PlayAdvAsync("Tutorial0001", (bool start) => {
                
                StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(1f, () => {
                    LoadCharas();
                    m_BlackSheet.SetActive(false);
                });
            }, () => {
                StartCoroutine(TutorialStepUpdate(1, (bool result) => {
                    StartCoroutine(PlayHeaderUIFadeInAnimation(() => {
                        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().SetSceneChangeParam(GachaSceneManager.IS_TUTORIAL, 1);
                        m_FocusArea.SetActive(true);
                        // SetParent keeps world position by default, so the button stays where it
                        // was on screen while moving under m_FocusArea, and the arrow is then
                        // placed on it.
                        m_GashaButton.transform.SetParent(m_FocusArea.transform);
                        m_FocusArrow.transform.position = m_GashaButton.transform.position;
                    }));
                }));
            }, null, false);
        }

        else if (step < 3)
        {
            // Step 2: the camera jumps straight to the fixed target, Tutorial0002 plays, and then
            // the puzzle-start tutorial popup opens with m_PuzzleButton under key 2.
            m_BlackSheet.SetActive(false);
            LoadCharas();
            CameraTarget t = new CameraTarget(new Vector2(-5.79f, 3.1f), 4f);
            m_CameraController.ForceMoveToImmediate(t.Pos, t.Size);
            AdvManager.PlayAdvAsync("Tutorial0002", null, () => {
                StartCoroutine(PlayHeaderUIFadeInAnimation(() => {
                    // TempInitParam is a shared static collection, cleared first so entries from
                    // an earlier popup do not carry over.
                    PopupWindowManager.TempInitParam.Clear();
                    PopupWindowManager.TempInitParam.Add(2, m_PuzzleButton);
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(
                        PopupWindowManager.PopupKind.PuzzleStartTutorial, PopupWindowManager.TempInitParam);
                }));
            }, null, false);
        }

        else if (step < 4)
        {
            // Step 3: waits for the scene fade and delayTimeBeforeObjectAppear, starts the flag
            // animation, waits delayTimeAfterObjectAppear, plays Tutorial0003, fades the header in
            // and runs OnEndFirstQuestBoard.
            m_BlackSheet.SetActive(false);
            LoadCharas();
            m_IsFinal = true;
            CameraTarget t = new CameraTarget(new Vector2(-5.79f, 3.1f), 4f);
            m_CameraController.ForceMoveToImmediate(t.Pos, t.Size);
            StartCoroutine(PlayQuestClearAnimation(() => {
                StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(0f, () =>
                {
                    // GameObject.Find only finds active objects, so Flag_PopObj_0 must be active
                    // and carry an Animator at this point.
                    GameObject.Find("Flag_PopObj_0").GetComponent<Animator>().enabled = true;
                    StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(delayTimeAfterObjectAppear, () => {
                        AdvManager.PlayAdvAsync("Tutorial0003", null, () => {
                            StartCoroutine(PlayHeaderUIFadeInAnimation(() => {
                                StartCoroutine(OnEndFirstQuestBoard(null));
                            }));
                        }, null, false);
                    });
                });
            }));
        }

        else
        {
            // Step 4 or above goes straight to the normal map.
            StartCoroutine(WaitSceneChangingAndGoToMap());
        }
    }

    /// <summary>
    /// Covers the screen and waits for any scene change in progress to end before starting another;
    /// the clear window's close handler applies the same PlayerPrefs value and asset version
    /// override.
    /// </summary>
    IEnumerator WaitSceneChangingAndGoToMap()
    {
        m_BlackSheet.SetActive(true);
        while (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsSceneChanging)
        {
            yield return null;
        }
        PlayerPrefs.SetInt("ASSET_PACK", 1);
        AssetBundleProcessor.OverrideAssetVersion("0.0.0");
        SingletonDontDestroyMonoBehaviour<ApiConnectManager>.GetInstance().PrepareAssetBundles(() => {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
        });
    }

    /// <summary>
    /// callBack must not be null: converting the method group callBack.Invoke dereferences it while
    /// AddDelay's argument is built.
    /// </summary>
    IEnumerator PlayQuestClearAnimation(NoParameterDel callBack)
    {
        while (SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().IsSceneFade())
        {
            yield return null;
        }
        StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(delayTimeBeforeObjectAppear, callBack.Invoke);
    }

    /// <summary>
    /// A null action ends the coroutine at once without waiting.
    /// </summary>
    public IEnumerator DelayAction(float waitTime, Action action)
    {
        if (action == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(waitTime);
        action();
    }

    /// <summary>
    /// Sends the step and polls until ApiDataManager is no longer busy, then checks the packet. A
    /// cancelled packet ends without calling onOver; a failed one is retried by a nested call with
    /// the same step, so onOver(true) is called once, by whichever attempt succeeds, and each
    /// further failure nests another call.
    /// </summary>
    IEnumerator TutorialStepUpdate(int step, BoolParameterDel onOver)
    {
        Connections connection = new Connections();
        int packetNumber = connection.UpdateUserTutorial(step);

        // wait while call api
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();
        connection = null;
        if (HTTP.PacketCanceled(packetNumber))
        {
            yield break;
        }
        if (!HTTP.PacketSuccession(packetNumber))
        {

            yield return StartCoroutine(TutorialStepUpdate(step, onOver));
            yield break;
        }
        if (onOver != null)
            onOver(true);
    }

    /// <summary>
    /// Re-reads the step, so a step already at 4 skips event tracking and the server update and
    /// goes straight to the clear window. With no network it shows the not-reachable prompt, ends
    /// this run, and starts over from the top when the prompt's callback fires.
    /// </summary>
    IEnumerator OnEndFirstQuestBoard(BoolParameterDel onOver)
    {
        int step = ((UserTutorial)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.tutorial_step]).step;

        if (step < 4)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                Debug.Log("Adjust trackEvent Start, Event ID: ADJUST_EVENT_TOKEN");
                AdjustEvent adEvent = new AdjustEvent("ADJUST_EVENT_TOKEN");
                Adjust.trackEvent(adEvent);
                Debug.Log("Adjust trackEvent End, Event ID: ADJUST_EVENT_TOKEN");
            }
            else // 네트워크에 연결되어 있지 않은 경우
            {
                // 네트워크에 연결할 수 없습니다 팝업 표시
                HTTP.GetInstance().PromptNotReachable(delegate
                {
                    StartCoroutine(OnEndFirstQuestBoard(onOver));
                });
                yield break;
            }

            // Waits for the step-4 update with its retries; a cancelled update still falls through
            // to the checks below.
            yield return StartCoroutine(TutorialStepUpdate(4, onOver));
        }
        // Maintenance, a required version update or app shutdown stops the flow before the clear
        // window and the scene change.
        if (HTTP.GetInstance().MaintenanceMode || HTTP.GetInstance().VersionUp || SingletonMonoBehaviour<GamePlayData>.GetInstance().IsAppEnd)
        {
            yield break;
        }

        yield return StartCoroutine(OpenTutorialClearWindow());

        CharacterManager.GetInstance().HideCharacter((int)mickey.chara);
        CharacterManager.GetInstance().HideCharacter((int)minnie.chara);
        
        m_BlackSheet.SetActive(true);
        SingletonDontDestroyMonoBehaviour<ApiConnectManager>.GetInstance().PrepareAssetBundles(() => {
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.NormalMap);
        });
    }

    /// <summary>
    /// OpenWindow must return a TutorialClearWindow here; otherwise the as-cast gives null and
    /// SetOnClose throws. The loop resumes once per frame until the close handler has run.
    /// </summary>
    private IEnumerator OpenTutorialClearWindow()
    {
        var tcw = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(
            PopupWindowManager.PopupKind.TutorialClear) as TutorialClearWindow;

        bool isCloseWindow = false;
        tcw.SetOnClose(() =>
        {
            PlayerPrefs.SetInt("ASSET_PACK", 1);
            AssetBundleProcessor.OverrideAssetVersion("0.0.0");
            isCloseWindow = true;
        });

        while (!isCloseWindow)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Shows a clear-plate effect: loads the advclearplate bundle, puts the AdvClearPlate prefab
    /// under the effect camera at local z 30, waits for its MecanimAnimation to finish, then
    /// destroys it, unloads the bundle and hides the effect camera again.
    /// </summary>
    IEnumerator OnEndFirstClearEffect()
    {
        if (effectCameraManager == null)
        {
            yield break;
        }

        effectCameraManager.gameObject.SetActive(true);

        AssetBundleLoader loader = new AssetBundleLoader();
        loader.Init(string.Empty, "advclearplate");
        while (loader.IsLoading)
        {
            yield return null;
        }

        GameObject obj = loader.LoadPrefab("AdvClearPlate");
        yield return new WaitForEndOfFrame();
        if (obj == null)
        {
            DestroyObject(obj);
            yield break;
        }

        obj.transform.SetParent(effectCameraManager.gameObject.transform, false);
        obj.transform.localPosition = new Vector3(0f, 0f, 30f);

        MecanimAnimation animaion = obj.GetComponent<MecanimAnimation>();
        if (animaion == null)
        {
            DestroyObject(obj);
            yield break;
        }

        animaion.Play();
        while (animaion.IsPlaying)
        {
            yield return null;
        }

        DestroyObject(obj);
        loader.UnLoad();

        effectCameraManager.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores under key 2 an action that calls MapUtils.CheckGoToPuzzle, then pushes the
    /// stage-detail tutorial window with those parameters; the cast gives the lambda a delegate
    /// type so it can be stored as a value.
    /// </summary>
    public void OnOpenStageDetail()
    {
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(2, (Action)(() => {
            MapUtils.CheckGoToPuzzle(false, null, null, null);
        }));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
            PopupWindowManager.PopupKind.StageDetailTutorial, PopupWindowManager.TempInitParam);
    }

    /// <summary>
    /// Both animations start before any waiting, so they run side by side and the total wait is the
    /// longer of the two. The Animators are disabled only after both end, endCallback runs last,
    /// and unassigned animations are skipped.
    /// </summary>
    public IEnumerator PlayHeaderUIFadeInAnimation(Action endCallback)
    {
        if (m_PlayerInfoUIAnimation != null)
        {
            m_PlayerInfoUIAnimation.Play();
        }
        if (m_FooterUIAnimation != null)
        {
            m_FooterUIAnimation.Play();
        }

        if (m_PlayerInfoUIAnimation != null)
        {
            while(m_PlayerInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_FooterUIAnimation != null)
        {
            while(m_FooterUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_PlayerInfoUIAnimation != null)
        {
            // because header and footer should remain in the field after game clear.
            Animator anim = m_PlayerInfoUIAnimation.GetComponent<Animator>();
            if (anim != null)
            {
                anim.enabled = false;
            }
        }

        if (m_FooterUIAnimation != null)
        {
            // because header and footer should remain in the field after game clear.
            Animator anim = m_FooterUIAnimation.GetComponent<Animator>();
            if (anim != null)
            {
                anim.enabled = false;
            }
        }

        if (endCallback != null)
        {
            endCallback();
        }
    }

    /// <summary>
    /// Re-enables each Animator that the fade-in disabled and calls Play(1); a component without an
    /// Animator is not played but is still waited on.
    /// </summary>
    public IEnumerator PlayHeaderUIFadeOutAnimation()
    {
        if (m_PlayerInfoUIAnimation != null)
        {
            Animator anim = m_PlayerInfoUIAnimation.GetComponent<Animator>();
            if (anim != null)
            {
                anim.enabled = true;
                m_PlayerInfoUIAnimation.Play(1);
            }
        }

        if (m_FooterUIAnimation != null)
        {
            Animator anim = m_FooterUIAnimation.GetComponent<Animator>();
            if (anim != null)
            {
                anim.enabled = true;
                m_FooterUIAnimation.Play(1);
            }
        }

        if (m_PlayerInfoUIAnimation != null)
        {
            while (m_PlayerInfoUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }

        if (m_FooterUIAnimation != null)
        {
            while (m_FooterUIAnimation.IsPlaying)
            {
                yield return null;
            }
        }
    }

}

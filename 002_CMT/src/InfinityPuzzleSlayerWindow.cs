/*
 * Shows the score-up multiplier for the selected puzzle event and the characters that supplied it.
 * Init makes the popup backdrop transparent, clears the icon container and reads the ScoreUp skill
 * parameter. When that parameter is positive, the multiplier is printed and one card thumbnail is
 * spawned per character id; otherwise the content root is hidden and 0 is passed to
 * SetAutoCloseSec. OnDestroy sets the backdrop alpha back to 1.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class InfinityPuzzleSlayerWindow : AutoCloseWindowBase
{
    public class InitParameterClose : AnimationEndCallBackWindowBase.InitParameter
    {
        public const int DefaultViewKind = 2;
    }

    [SerializeField]
    private Text rate;

    [SerializeField]
    private Image iconPrefab;

    [SerializeField]
    private RectTransform context;

    [SerializeField]
    private GameObject hideRoot;

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().SetBackAlpha(0f);
        }

        // Icons from an earlier Init are removed first so they don't stack up.
        InfinityPuzzleUtility.DestroyChildren(this.context);
        float multi = 0;
        var selectEventType = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;

        multi = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSpecialSkillUsedParam(selectEventType, AppDefine.SpecialSkillKind.ScoreUp);

        if (multi > 0)
        {
            // The cast truncates the parameter before 100 is added, so a value of 25.7 passes 125.
            float value = SingletonMonoBehaviour<ScoreUpView>.GetInstance().Percentage((int)multi + 100);
            rate.text = string.Format("x {0:F2}", value);
        }
        else
        {
            hideRoot.SetActive(false);
            SetAutoCloseSec(0);
            return;
        }

        List<int> charaIds = SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetSpecialSkillCharaIds(selectEventType, AppDefine.SpecialSkillKind.ScoreUp);

        if (charaIds == null)
            return;

        // Clones copy the template's inactive state, which is why each one is activated below.
        this.iconPrefab.gameObject.SetActive(false);

        foreach (var id in charaIds)
        {
            var thumbnailLoader = new ThumbnailLoader();
            Image image = Instantiate(this.iconPrefab, this.context) as Image;
            image.gameObject.SetActive(true);
            thumbnailLoader.SetTarget(image);
            thumbnailLoader.LoadThumbnail(ObjKind.Card, id);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().SetBackAlpha(1f);
        }
    }
}

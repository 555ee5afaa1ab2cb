/*
 * Fills the rank-up effect from the first two ranking entries after scaling it to the screen's
 * aspect ratio. Setup copies each entry into one reused EventRankingList and passes it to
 * SetupRank: entry 0 goes to row 1 and entry 1 to row 0. The list therefore needs at least two
 * entries and _ranks at least two rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class InfinityPuzzleEffectRankup : MonoBehaviour
{
    [Serializable]
    public class RankParam
    {
        public Image rank;
        public NumberViewer numRank;
        public Image card;
        public Text name;
        public NumberViewer score;
    }

    [SerializeField]
    private RankParam[] _ranks = null;

    [SerializeField]
    private Sprite[] _rankSprites = null;

    public static void SetupEffectLocalScale(Transform trans)
    {
        // ポップアップの拡大処理がないので、レターボックスが Off な比率ではスケール調整します (16:9以外の比率で資格あり)

        float sw = Screen.width;
        float sh = Screen.height;

        Debug.Log(string.Format("SetupEffectLocalScale sw:{0} sh:{1}", sw, sh));

        float currRatio = sw / (float)sh;
        float refRatio = 0.5633803f; // レターボックスの存在しない比率

        Vector3 localScale = trans.localScale;

        // Multiplies the existing scale, so calling this twice on one transform compounds. For
        // example, 1080x1920 gives 0.5625 / 0.5633803, about 0.998, while 1440x1920 gives about
        // 1.33.
        localScale *= (currRatio / refRatio);

        trans.localScale = localScale;
    }

    public void Setup(List<PuzzleFinishInfo.RankingInfo> rankings)
    {
        SetupEffectLocalScale(transform);

        // 暫定 (サーバー側のソートバグあり)

        EventRankingList info = new EventRankingList();

        info.rank = rankings[0].rank;
        info.name = rankings[0].name;
        info.high_score = rankings[0].high_score;
        info.chara_id = rankings[0].chara_id;

        SetupRank(_ranks[1], info);

        info.rank = rankings[1].rank;
        info.name = rankings[1].name;
        info.high_score = rankings[1].high_score;
        info.chara_id = rankings[1].chara_id;

        SetupRank(_ranks[0], info);
    }

    private void SetupRank(RankParam param, EventRankingList info)
    {
        // Ranks 1 to 3 pick sprites 0 to 2 with the number hidden, while rank 4 and above share
        // sprite 3 and show the number. The rank must be at least 1.
        param.rank.sprite = _rankSprites[Mathf.Min(info.rank - 1, 3)];

        if (info.rank > 3)
        {
            param.numRank.gameObject.SetActive(true);
            param.numRank.SetValue(info.rank, false, false);
        }
        else
        {
            param.numRank.gameObject.SetActive(false);
        }

        ThumbnailLoader loader = new ThumbnailLoader();

        loader.SetTarget(param.card);
        loader.LoadThumbnail(ObjKind.Card, info.chara_id);

        param.name.text = info.name;
        param.score.SetValue(info.high_score, false, false);
    }
}

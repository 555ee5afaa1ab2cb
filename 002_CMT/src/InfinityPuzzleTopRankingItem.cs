/*
 * Fills one ranking row with a background, a rank image and number, a card thumbnail, a name and a
 * high score. The player's own row uses background sprite 1. Ranks 1 to 3 use their own rank
 * sprites with the number hidden, and higher ranks share sprite 3 and show the number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class InfinityPuzzleTopRankingItem : MonoBehaviour
{
    [SerializeField]
    private Image _imageRank;
    [SerializeField]
    private NumberViewer _numRank;

    [SerializeField]
    private Image _imageCard;
    [SerializeField]
    private Text _textName;
    [SerializeField]
    private NumberViewer _numScore;
    
    [SerializeField]
    private Image _imageBg;

    [SerializeField]
    private Sprite[] rankSprites;
    [SerializeField]
    private Sprite[] bgSprites;

    public Coroutine Setup(EventRankingList info)
    {
        return StartCoroutine(OpSetup(info));
    }

    private IEnumerator OpSetup(EventRankingList info)
    {
        _imageBg.sprite = info.is_own ? bgSprites[1] : bgSprites[0];

        // For example, rank 1 uses index 0 and rank 7 uses min(6, 3) = 3. Rank must be at least 1
        // for the index to be valid.
        _imageRank.sprite = rankSprites[Mathf.Min(info.rank - 1, 3)];
        if (info.rank > 3)
        {
            _numRank.gameObject.SetActive(true);
            _numRank.SetValue(info.rank, false, false);
        }
        else
        {
            _numRank.gameObject.SetActive(false);
        }

        var thumbLoader = new ThumbnailLoader();
        thumbLoader.SetTarget(_imageCard);
        thumbLoader.LoadThumbnail(ObjKind.Card, info.chara_id);

        _textName.text = info.name;
        _numScore.SetValue(info.high_score, false, false);

        yield break;
    }
}

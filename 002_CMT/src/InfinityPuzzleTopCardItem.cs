/*
 * Fills one card row with a thumbnail loaded by card id, a plate sprite chosen by rarity, a
 * 1-based position and the skill level. Setup starts a coroutine that finishes in the same frame,
 * and a null card leaves the row unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InfinityPuzzleTopCardItem : MonoBehaviour
{
    [SerializeField]
    private Image _imageCard;
    [SerializeField]
    private Text _textIndex;
    [SerializeField]
    private Text _textLevel;
    [SerializeField]
    private Image _imgLevel;

    [SerializeField]
    private Sprite[] _levelPrate;
    

    public void Setup(int index, System.Nullable<UserCardData> nullableCard)
    {
        StartCoroutine(OpSetup(index, nullableCard));
    }

    private IEnumerator OpSetup(int index, System.Nullable<UserCardData> nullableCard)
    {
        if (nullableCard.HasValue)
        {
            var member = nullableCard.Value;

            var thumbLoader = new ThumbnailLoader();
            thumbLoader.SetTarget(_imageCard);
            thumbLoader.LoadThumbnail(ObjKind.Card, member.card_id);

            // Indexed by the rarity enum value, so _levelPrate needs one sprite per rarity value.
            _imgLevel.sprite = _levelPrate[(int)member.Rarity];

            // Position is shown 1-based: index 0 displays 1.
            _textIndex.text = (index + 1).ToString();
            _textLevel.text = member.GetSkillLevel().ToString();
        }

        yield break;
    }
}

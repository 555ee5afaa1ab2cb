/*
 * An icon viewer whose icon load only clears the card image sprite.
 */
using UnityEngine;
 
public class CardDetailViewer : CardIconViewer
{
	protected override void LoadIcon()
	{
		if (CardImage != null)
		{
			CardImage.SetSprite(null, false);
		}
	}
}

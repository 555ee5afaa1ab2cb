/*
 * Order target that requests mission icons and initializes itself inside the request callback, so
 * its id, icon and count are set only when that callback runs. Without a board bit, the id is 1000
 * plus the piece kind, so kind 3 gives 1003. Otherwise the board bit value is the id.
 */
using UnityEngine;

public class OrderMissionTarget : MissionTarget
{
	public override void Init( ClearTargetData clearData )
    {
		MissionIconRequest input = new MissionIconRequest();
		input.Request((result, iconList) =>
        {
			int targetId = 0;
			Sprite spr = null;
			if ( clearData.targetData.boardBit == PuzzleSetting.BoardBitType.None ) {
				int kind = clearData.targetData.kind;
                // Kinds up to 1005 are turned into a piece color, but only for the icon lookup.
                // targetId still uses the original kind.
                if ( kind <= 1005 )
                {
					kind = (int)BasePiece.GetPieceColorByIndex( kind );
                }
				targetId = 1000 + clearData.targetData.kind;
				if ( iconList != null ) {
					spr = iconList.GetOrderIcon( kind );
				}
			} else {
				targetId = (int)clearData.targetData.boardBit;
				if ( iconList != null ) {
					spr = iconList.GetOrderIconByBoardBit( targetId, clearData.targetData.addLife );
				}
			}

			Init( targetId, clearData.targetData.addLife, spr, clearData.targetNum );
		});
	}
}

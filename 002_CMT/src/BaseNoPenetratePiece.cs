/*
 * Obstacle piece that line bombs cannot pass through and that has no delete animation or sprite
 * animation data; its short DeletePiece forwards to the three-argument overload with true as the
 * last argument.
 */
using UnityEngine;

public class BaseNoPenetratePiece : BasePiece {

	// Lineボムが貫通するかどうか
	public override bool IsPossibleThroughLineBomb {
		get {
			return false;
		}
	}

	protected override void InitializeStatus() {
		base.InitializeStatus();
		m_category = PieceCategory.Obstacle;
	}

	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece) {
		return null;
	}

	protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName) {
		return null;
	}

	protected override void DeletePiece(int convergeTargetIndex = -1,PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None) {
		DeletePiece(convergeTargetIndex,kindOfDeletedPiece,true);
	}

}

/// <summary>
/// Marks a gimmick as transparent, deletable and binding; it supplies no sprite animation data and
/// no delete animation, returning null for both.
/// </summary>
public class BaseBindGimic : BaseGimic
{
	public override bool TransparentGimic { get { return true; } }
	public override bool DeletableGimic { get { return true; } }
	public override bool BindGimic { get { return true; } }

	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		return null;
	}
	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return null;
	}
}

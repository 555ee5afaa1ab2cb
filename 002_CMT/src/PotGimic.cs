public abstract class PotGimic : BaseGimic
{
	public enum Position { BottomLeft, BottomRight, TopLeft, TopRight }
}

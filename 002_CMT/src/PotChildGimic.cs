public class PotChildGimic : BaseGimic
{
}

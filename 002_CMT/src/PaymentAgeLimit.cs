/// <summary>
/// Holds a single payment age limit as a settable integer.
/// </summary>
public class PaymentAgeLimit
{
    public int payment_age_limit { set; get; }
}

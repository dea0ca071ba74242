/*
 * Carries one payment intent id for a finance operation.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class FinanceRequest
{
    public string PaymentIntentId { get; set; }
}

/*
 * Three generically named reasons for a report, numbered 1 to 3.
 */
namespace Com.Brimedor.Domains.Enums
{
    public enum ReportingReason
    {
        REASON1 = 1,
        REASON2 = 2,
        REASON3 = 3

    }
}

/*
 * Pending, approved or rejected state of a report, numbered from 1.
 */
namespace Com.Brimedor.Domains.Enums
{
    public enum ReportingStatus
    {
        PENDING = 1,
        APPROVED = 2,
        REJECTED = 3
    }
}

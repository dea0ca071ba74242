/*
 * Groups notifications by kind, numbered from 1, with no zero member.
 */
namespace Com.Brimedor.Domains.Enums
{
    public enum NotificationCategory
    {
        PROJECT_SUBMISSION = 1,
        INFORMATION = 2,
        INTERATION = 3,
        CONTRIBUTION_REQUEST = 4,
        PROJECT = 5
    }
}

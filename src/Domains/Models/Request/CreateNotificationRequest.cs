/*
 * Notification input; Category and ArticleId are nullable so they can stay unset, and sender and
 * receiver are given as user ids.
 */
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Domains.Models.Request;

public class CreateNotificationRequest
{
    public string Subject { get; set; }

    public string Content { get; set; }

    public NotificationCategory? Category { get; set; }

    public long? ArticleId { get; set; }

    public string SenderId { get; set; }

    public string ReceiverId { get; set; }
}

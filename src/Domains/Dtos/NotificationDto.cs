/*
 * Notification view with the DateActionDto timestamps, an optional article id, the category as
 * text, sender and receiver summaries, and a nullable ReadAt.
 */
namespace Com.Brimedor.Domains.Dtos;

public record NotificationDto : DateActionDto
{
    public long Id { get; init; }

    public long? ArticleId { get; init; }

    public string Subject { get; init; }

    public string Content { get; init; }

    public string Category { get; init; }

    public UserLightDto Sender { get; init; }

    public UserLightDto Receiver { get; init; }

    public DateTime? ReadAt { get; init; }
}

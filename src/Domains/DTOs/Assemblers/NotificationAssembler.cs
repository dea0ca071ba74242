/*
 * Maps Notification entities, one at a time, as a sequence or as a page, to NotificationDto.
 * Sender and receiver go through UserAssembler.ToUserLightDto, so a deleted account is masked here
 * the same way it is everywhere else.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Domains.DTOs.Assemblers;

public static class NotificationAssembler
{
    public static NotificationDto ToNotificationDto(this Notification u)
    {
        if (u is null) return null;
        return new NotificationDto {
            Id = u.Id,
            ArticleId = u.ArticleId,
            Subject = u.Subject,
            Content = u.Content,
            Category = u.Category.ToString(),
            Sender = u.Sender.ToUserLightDto(),
            Receiver = u.Receiver.ToUserLightDto(),
            ReadAt = u.ReadAt,
            CreatedAt = u.CreatedAt
        };
    }

    public static IEnumerable<NotificationDto> ToNotificationDto(this IEnumerable<Notification> j)
        => j.Select(a => a.ToNotificationDto());

    /// <summary>
    /// Copies the paging counters unchanged and maps only Rows. Rows stays a lazy Select, so each
    /// row is converted when the result is enumerated. A null page, or null Rows, throws instead of
    /// returning null.
    /// </summary>
    public static PaginationResult<NotificationDto> ToNotificationDto(this PaginationResult<Notification> j)
        => new PaginationResult<NotificationDto>
        {
            CurrentPage = j.CurrentPage,
            Rows = j.Rows.ToNotificationDto(),
            PageCount = j.PageCount,
            PageSize = j.PageSize,
            RowCount = j.RowCount,
            TotalRowCount = j.TotalRowCount
        };
}

/*
 * Paging input for notifications, defaulting to page 1 and Constants.DEFAULT_PAGE_SIZE rows.
 */
using Com.Brimedor.Infrastructure;

namespace Com.Brimedor.Domains.Models.Request;

public class ListNotificationRequest
{
    public bool? Pagination { get; set; }

    public int Page { get; set; } = 1;

    public int PageSize { get; set; } = Constants.DEFAULT_PAGE_SIZE;
}

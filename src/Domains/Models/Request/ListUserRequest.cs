/*
 * User list filter: search text, Role list, a PorteurProjetOnly flag and paging with page 1 and
 * Constants.DEFAULT_PAGE_SIZE by default; Role stays null when omitted.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure;

namespace Com.Brimedor.Domains.Models.Request;

public class ListUserRequest
{
    public string Search { get; set; }

    public List<Role> Role { get; set; }

    public bool? PorteurProjetOnly { get; set; }

    public bool? Pagination { get; set; }

    public int Page { get; set; } = 1;

    public int PageSize { get; set; } = Constants.DEFAULT_PAGE_SIZE;
}

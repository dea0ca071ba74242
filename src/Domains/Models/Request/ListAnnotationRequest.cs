/*
 * Annotation list filter with AnnotationIds (empty means no id filter), a history flag and paging,
 * defaulting to page 1 and Constants.DEFAULT_PAGE_SIZE.
 */
using Com.Brimedor.Infrastructure;

namespace Com.Brimedor.Domains.Models.Request;

public class ListAnnotationRequest
{
    public List<string> AnnotationIds { get; set; } = [];

    public bool ForHistory { get; set; }

    public bool? Pagination { get; set; }

    public int Page { get; set; } = 1;

    public int PageSize { get; set; } = Constants.DEFAULT_PAGE_SIZE;
}

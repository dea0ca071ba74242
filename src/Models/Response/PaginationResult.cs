/*
 * One page of rows with counts; the full constructor derives RowCount from rows and PageCount from
 * the totals.
 */
namespace Com.Brimedor.Models.Response;

public class PaginationResult<T>
{
    public int CurrentPage { get; set; }

    public int PageCount { get; set; }

    public int PageSize { get; set; }

    public int RowCount { get; set; }

    public int TotalRowCount { get; set; }

    public IEnumerable<T> Rows { get; set; } = new List<T>();

    public PaginationResult()
    {
    }

    public PaginationResult(int minPageCount, int currentPage, int pageSize, int totalRowCount, IEnumerable<T> rows)
    {
        CurrentPage = currentPage;
        PageSize = pageSize;
        TotalRowCount = totalRowCount;
        Rows = rows;
        RowCount = rows.Count();
        // PageCount is the ceiling of totalRowCount/pageSize, never below minPageCount: 45 rows at
        // 20 per page give 3, 0 rows with minimum 1 give 1, and pageSize 0 gives minPageCount.
        PageCount = Math.Max(minPageCount, pageSize > 0 ? (int)Math.Ceiling(totalRowCount / (double)pageSize) : 0);
    }
}

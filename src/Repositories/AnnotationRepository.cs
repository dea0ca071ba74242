/*
 * Reads annotations of an article together with their undeleted items and each item's user, likes,
 * documents and Signalements. Query is the shared base for the lookups: untracked, split into
 * several SQL queries and limited to annotations without DeletedAt, with deleted items filtered
 * inside the Include itself. GetAllAsync pages this base, the three single lookups take its first
 * match, and GetHighlightedId queries AnnotationItems directly without loading annotations.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class AnnotationRepository : RepositoryBase<Annotation>
    {
        public AnnotationRepository(BrimedorContext context) : base(context)
        {
        }

        /// <summary>
        /// Each ThenInclude needs its own Include path, and EF Core requires the same filter on
        /// every filtered Include of one navigation, so the DeletedAt filter is repeated word for
        /// word.
        /// </summary>
        private IQueryable<Annotation> Query()
        {
            return _context.Annotations
                .AsNoTracking()
                .Include(a => a.Creator)
                .Include(a => a.AnnotationItems.Where(i => !i.DeletedAt.HasValue)).ThenInclude(i => i.User)
                .Include(a => a.AnnotationItems.Where(i => !i.DeletedAt.HasValue)).ThenInclude(i => i.LikeAnnotationItems)
                .Include(a => a.AnnotationItems.Where(i => !i.DeletedAt.HasValue)).ThenInclude(i => i.AnnotationItemDocuments)
                .Include(a => a.AnnotationItems.Where(i => !i.DeletedAt.HasValue)).ThenInclude(i => i.Signalements)
                .AsSplitQuery()
                .Where(a => !a.DeletedAt.HasValue);
        }

        public async Task<PaginationResult<Annotation>> GetAllAsync(long articleId, ListAnnotationRequest request)
        {
            var query = Query().Where(a => a.ArticleId == articleId);

            // An empty id list means no id filter, not an empty result.
            if (request.AnnotationIds.Any())
            {
                query = query.Where(a => request.AnnotationIds.Contains(a.AnnotationId));
            }

            // Pages below 1 act as page 1: page 0 or 1 skips 0 rows, page 3 with size 20 skips 40.
            List<Annotation> annotations = await query
                .OrderByDescending(a => a.CreatedAt)
                .Skip(Math.Max(request.Page - 1, 0) * request.PageSize).Take(request.PageSize)
                .ToListAsync();
            // query.Count() runs a separate count over the unpaged filter; a minPageCount of 1
            // keeps PageCount at least 1 when nothing matches.
            return new PaginationResult<Annotation>(1, request.Page, request.PageSize, query.Count(), annotations);
        }

        // ids of the annotations that hold at least one approved item
        public async Task<IEnumerable<string>> GetHighlightedId(IEnumerable<string> ids)
        {
            // Distinct collapses several approved items on one annotation to one id; ids without
            // an approved, undeleted item are absent from the result.
            return await _context.AnnotationItems
                .Where(i => ids.Contains(i.Annotation.AnnotationId) && i.Status == Status.APPROVED && !i.DeletedAt.HasValue)
                .Select(i => i.Annotation.AnnotationId)
                .Distinct()
                .ToListAsync();
        }

        /// <summary>
        /// Returns null when the article has no undeleted annotation with this AnnotationId.
        /// </summary>
        public async Task<Annotation> GetBySlug(long articleId, string slug)
        {
            return await Query().FirstOrDefaultAsync(a => a.ArticleId == articleId && a.AnnotationId == slug);
        }

        /// <summary>
        /// Exact match on AnnotationText within the article; null when none matches.
        /// </summary>
        public async Task<Annotation> GetByText(long articleId, string text)
        {
            return await Query().FirstOrDefaultAsync(a => a.ArticleId == articleId && a.AnnotationText == text);
        }

        /// <summary>
        /// Looks up by database Id rather than AnnotationId, with the same includes and deletion
        /// filter.
        /// </summary>
        public async Task<Annotation> GetById(long id)
        {
            return await Query().FirstOrDefaultAsync(a => a.Id == id);
        }
    }
}

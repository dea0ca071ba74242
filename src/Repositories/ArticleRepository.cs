/*
 * Loads articles that have no DeletedAt: GetById with owner, theme, undeleted comments,
 * contributors, supporters, followers, documents and votes; a paged list; votes alone; and two
 * selections of PENDING articles by CreatedAt age. GetById, GetArticleVote and the two selections
 * are tracked, so changes to their results can be saved through the context, while GetAllAsync is
 * untracked. Both age selections compute their bounds from DateTime.UtcNow at call time.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class ArticleRepository : RepositoryBase<Article>
    {
        public ArticleRepository(BrimedorContext context) : base(context)
        {
        }

        /// <summary>
        /// AsSplitQuery keeps one join from multiplying rows across the several collections;
        /// returns null for a missing or deleted article.
        /// </summary>
        public async Task<Article> GetById(long id)
        {
            return await _context.Articles
                .Include(a => a.Owner).ThenInclude(u => u.BibliographySources)
                .Include(a => a.Theme)
                .Include(a => a.Comments.Where(c => !c.DeletedAt.HasValue))
                .Include(a => a.Contributors).ThenInclude(c => c.User)
                .Include(a => a.Supporters).ThenInclude(s => s.User)
                .Include(a => a.Followers).ThenInclude(f => f.User)
                .Include(a => a.ArticleDocuments)
                .Include(a => a.Votes)
                .AsSplitQuery()
                .Where(a => a.Id == id && !a.DeletedAt.HasValue)
                .FirstOrDefaultAsync();
        }

        public async Task<PaginationResult<Article>> GetAllAsync(UserIdentity user, ListArticleRequest request)
        {
            IQueryable<Article> query = _context.Articles
                .AsNoTracking()
                .Where(a => !a.DeletedAt.HasValue);

            // Includes are applied to a new query built from query, so the count at the end runs
            // on the lighter query without them.
            List<Article> articles = await query
                .Include(a => a.Owner)
                .Include(a => a.Theme)
                .Include(a => a.ArticleDocuments)
                .Include(a => a.Votes)
                .AsSplitQuery()
                .OrderByDescending(a => a.CreatedAt)
                .Skip(Math.Max(request.Page - 1, 0) * request.PageSize).Take(request.PageSize)
                .ToListAsync();
            // A minPageCount of 1 keeps PageCount at least 1 when there are no articles.
            return new PaginationResult<Article>(1, request.Page, request.PageSize, query.Count(), articles);
        }

        /// <summary>
        /// Loads only the votes, tracked, so the vote set can be read or changed and saved.
        /// </summary>
        public async Task<Article> GetArticleVote(long id)
        {
            return await _context.Articles
                .Include(a => a.Votes)
                .Where(a => a.Id == id && !a.DeletedAt.HasValue)
                .FirstOrDefaultAsync();
        }

        public async Task<IEnumerable<Article>> GetAllArticleWhichVotingDelayToRemind()
        {
            // An article qualifies when between 5 and 7 days old: run now, one created 6 days ago
            // matches, one created 4 days ago does not; RemindVotingSent false excludes already
            // reminded ones, and Owner and each vote's User are loaded with it.
            var from = DateTime.UtcNow.AddDays(-7);
            var to = DateTime.UtcNow.AddDays(-5);
            return await _context.Articles
                .Include(a => a.Owner)
                .Include(a => a.Votes).ThenInclude(v => v.User)
                .Where(a => a.Status == Status.PENDING && !a.RemindVotingSent && !a.DeletedAt.HasValue
                    && a.CreatedAt > from && a.CreatedAt <= to)
                .ToListAsync();
        }

        /// <summary>
        /// PENDING articles at least 7 days old with their votes; with no upper age bound an
        /// article stays selected until its Status changes or it is deleted.
        /// </summary>
        public async Task<IEnumerable<Article>> ArticlesCreesIlYa7JoursOuPlus()
        {
            var limit = DateTime.UtcNow.AddDays(-7);
            return await _context.Articles
                .Include(a => a.Votes)
                .Where(a => a.Status == Status.PENDING && !a.DeletedAt.HasValue && a.CreatedAt <= limit)
                .ToListAsync();
        }
    }
}

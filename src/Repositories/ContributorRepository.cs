/*
 * Contributor reads: a paged list of undeleted contributions whose article is also undeleted, with
 * the article's owner and theme and the contributor documents; and one contributor by id with its
 * user. The list is untracked and split into several SQL queries, while the single lookup is
 * tracked and runs as one query.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class ContributorRepository : RepositoryBase<Contributor>
    {
        public ContributorRepository(BrimedorContext context) : base(context)
        {
        }

        public async Task<PaginationResult<Contributor>> GetAllAsync(UserIdentity user, ListContributionRequest request)
        {
            // The article DeletedAt check sits in the base query, so the total count also excludes
            // contributions to deleted articles.
            IQueryable<Contributor> query = _context.Contributors
                .AsNoTracking()
                .Where(c => !c.DeletedAt.HasValue && !c.Article.DeletedAt.HasValue);

            // Pages below 1 act as page 1; page 2 with size 20 skips 20 rows.
            List<Contributor> contributors = await query
                .Include(c => c.Article).ThenInclude(a => a.Owner)
                .Include(c => c.Article).ThenInclude(a => a.Theme)
                .Include(c => c.ContributorDocuments)
                .AsSplitQuery()
                .OrderByDescending(c => c.CreatedAt)
                .Skip(Math.Max(request.Page - 1, 0) * request.PageSize).Take(request.PageSize)
                .ToListAsync();
            return new PaginationResult<Contributor>(1, request.Page, request.PageSize, query.Count(), contributors);
        }

        /// <summary>
        /// Unlike GetAllAsync, this checks only the contributor's DeletedAt, so a contribution to a
        /// deleted article is still returned; null when missing or deleted.
        /// </summary>
        public async Task<Contributor> GetByIdAsync(long id)
        {
            return await _context.Contributors
                .Include(c => c.User)
                .Include(c => c.Article).ThenInclude(a => a.Owner)
                .Include(c => c.Article).ThenInclude(a => a.Theme)
                .Include(c => c.ContributorDocuments)
                .Where(c => c.Id == id && !c.DeletedAt.HasValue)
                .FirstOrDefaultAsync();
        }
    }
}

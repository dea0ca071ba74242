/*
 * Comment reads: all undeleted comments of an article with user, likes, documents and
 * Signalements, newest first and untracked; and one tracked comment with its article.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class CommentRepository : RepositoryBase<Comment>
    {
        public CommentRepository(BrimedorContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns an empty list, not null, when the article has no comments.
        /// </summary>
        public async Task<IEnumerable<Comment>> GetAllOfArticle(long articleId)
        {
            return await _context.Comments
                .AsNoTracking()
                .Include(c => c.User)
                .Include(c => c.LikeCommentaires)
                .Include(c => c.CommentDocuments)
                .Include(c => c.Signalements)
                .AsSplitQuery()
                .Where(c => c.ArticleId == articleId && !c.DeletedAt.HasValue)
                .OrderByDescending(c => c.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Null when the comment is missing or has DeletedAt set.
        /// </summary>
        public async Task<Comment> GetById(long id)
        {
            return await _context.Comments
                .Include(c => c.Article)
                .Where(c => c.Id == id && !c.DeletedAt.HasValue)
                .FirstOrDefaultAsync();
        }
    }
}

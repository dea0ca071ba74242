using System.Linq;
using System.Threading.Tasks;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq.Expressions;

namespace Com.Brimedor.Repositories
{
    public class AnnotationItemRepository : RepositoryBase<AnnotationItem>
    {
        public AnnotationItemRepository(BrimedorContext context) : base(context)
        {
        }
        public async Task<AnnotationItem> GetById(long id)
        {
            // The result is untracked, and null for a soft-deleted or unknown item.
            // Annotation.Article is included because UpdateItemStatus needs it for the owner
            // check.
            var model = await _context.AnnotationItems
                .AsNoTracking()
                .Include(a => a.User)

                .Include(a => a.Annotation)

                .ThenInclude(a => a.Article)

                .Include(a => a.LikeAnnotationItems)

                .Where(a => a.Id.Equals(id) && !a.DeletedAt.HasValue).FirstOrDefaultAsync();
                return model;
        }
    }
}

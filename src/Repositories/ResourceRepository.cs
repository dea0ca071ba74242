/*
 * Resource repository adding a read of all resources sorted by Label, returned untracked so edits
 * to them are not saved.
 */
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{

  public class ResourceRepository : RepositoryBase<Resource>
  {
    public ResourceRepository(BrimedorContext context) : base(context)
    {

    }

    public async Task<IEnumerable<Resource>> GetAllResource()
    {
			return await _context.Resources
				.AsNoTracking()
				.OrderBy(r => r.Label)

				.ToListAsync();
    }
  }
}

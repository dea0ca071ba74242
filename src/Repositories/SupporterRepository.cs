/*
 * Repository for Supporter entities, with only the generic base operations inherited.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{

  public class SupporterRepository : RepositoryBase<Supporter>
  {
    public SupporterRepository(BrimedorContext context) : base(context)
    {

    }
  }
}

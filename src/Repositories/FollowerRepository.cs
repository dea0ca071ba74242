/*
 * Follower repository adding nothing to the RepositoryBase operations for this entity.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{
    public class FollowerRepository : RepositoryBase<Follower>
    {
        public FollowerRepository(BrimedorContext context) : base(context)
        {
        }
    }
}

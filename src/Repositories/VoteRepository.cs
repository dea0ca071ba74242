/*
 * Binds the base repository to Vote entities and the context, adding no members.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{
    public class VoteRepository : RepositoryBase<Vote>
    {
        public VoteRepository(BrimedorContext context) : base(context)
        {
        }
    }
}

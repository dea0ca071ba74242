/*
 * Repository for Theme entities, with only the generic base operations inherited.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{

    public class ThemeRepository : RepositoryBase<Theme>
    {
        public ThemeRepository(BrimedorContext context) : base(context)
        {

        }
    }
}

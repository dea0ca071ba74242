/*
 * Repository for PasswordResetToken entities, adding nothing to the generic base operations.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{

	public class PasswordResetTokenRepository:RepositoryBase<PasswordResetToken>
	{
		public PasswordResetTokenRepository(BrimedorContext context):base(context)
		{
			
		}
	}
}

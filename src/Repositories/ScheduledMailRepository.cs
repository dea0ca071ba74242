/*
 * Repository for ScheduledMail entities using only the generic base operations.
 */
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{

	public class ScheduledMailRepository:RepositoryBase<ScheduledMail>
	{
		public ScheduledMailRepository(BrimedorContext context):base(context)
		{
			
		}
	}
}

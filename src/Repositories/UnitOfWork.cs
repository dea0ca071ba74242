/*
 * Groups one repository per entity type around a single BrimedorContext, so every repository
 * tracks its changes in the same context. Callers read and stage changes through the repository
 * properties. They then call Complete to write all pending inserts, updates and deletes in one
 * SaveChanges call. Dispose releases the context, and the repositories built on it cannot be used
 * after that.
 */
using Com.Brimedor.Entities;

using System.Linq.Expressions;

namespace Com.Brimedor.Repositories
{
	public class UnitOfWork
	{
		private readonly BrimedorContext _context;


		//Repositories

		public ScheduledMailRepository ScheduledMailRepository { get; private set; }
		public UserRepository UserRepository { get; private set; }
		public ArticleRepository ArticleRepository { get; private set; }
		public DocumentRepository DocumentRepository { get; private set; }
		public ContributorRepository ContributorRepository { get; private set; }
		public CommentRepository CommentRepository { get; private set; }
		public FollowerRepository FollowerRepository { get; private set; }
		public SupporterRepository SupporterRepository { get; private set; }
		public ThemeRepository ThemeRepository { get; private set; }
		public NotificationRepository NotificationRepository { get; private set; }
		public AnnotationRepository AnnotationRepository { get; private set; }
		public AnnotationItemRepository AnnotationItemRepository { get; private set; }
		public SignalementRepository SignalementRepository { get; private set; }
		public LikeCommentaireRepository LikeCommentaireRepository { get; private set; }
		public LikeAnnotationItemRepository LikeAnnotationItemRepository { get; private set; }
		public VoteRepository VoteRepository { get; private set; }
		public ResourceRepository ResourceRepository { get; private set; }
		public PasswordResetTokenRepository PasswordResetTokenRepository { get; private set; }

		/// <summary>
		/// Every repository receives this same context instance; a repository built elsewhere with
		/// a different context would not be saved by Complete.
		/// </summary>
		public UnitOfWork(BrimedorContext context)
		{
			_context = context;

			ScheduledMailRepository = new ScheduledMailRepository(context);
			UserRepository = new UserRepository(context);
			ArticleRepository = new ArticleRepository(context);
			DocumentRepository = new DocumentRepository(context);
			ContributorRepository = new ContributorRepository(context);
			CommentRepository = new CommentRepository(context);
			FollowerRepository = new FollowerRepository(context);
			SupporterRepository = new SupporterRepository(context);
			ThemeRepository = new ThemeRepository(context);
			NotificationRepository = new NotificationRepository(context);
			AnnotationRepository = new AnnotationRepository(context);
			AnnotationItemRepository = new AnnotationItemRepository(context);
			SignalementRepository = new SignalementRepository(context);
			LikeCommentaireRepository = new LikeCommentaireRepository(context);
			LikeAnnotationItemRepository = new LikeAnnotationItemRepository(context);
			VoteRepository = new VoteRepository(context);
			ResourceRepository = new ResourceRepository(context);
			PasswordResetTokenRepository = new PasswordResetTokenRepository(context);
		}

		/// <summary>
		/// Runs a synchronous query that fills one reference navigation of entity, the same
		/// explicit loading SignalementRepository.LoadData performs.
		/// </summary>
		public void Load<T, TProperty>(T entity, Expression<Func<T, TProperty>> property) where T : class where TProperty : class
		{
			_context.Entry(entity).Reference(property).Load();
		}

		public void Complete()
		{
			// Writes every change staged through any repository in a single synchronous
			// SaveChanges call; the returned count of affected rows is discarded.
			_context.SaveChanges();
		}

		public void Dispose()
		{
			// Disposes the shared context; all repositories hold this same instance, so none of
			// them may be used afterwards.
			_context.Dispose();
		}

		
		public Task Rollback()
		{
			return Task.CompletedTask;
		}

	}
}

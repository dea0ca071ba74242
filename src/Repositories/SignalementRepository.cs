/*
 * Repository for Signalement entities, with two ways to reach the comment or annotation item a
 * report targets. One is an untracked query that eager-loads them. The other is explicit loading
 * onto an entity the context already tracks.
 */
using Microsoft.EntityFrameworkCore;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{

  public class SignalementRepository : RepositoryBase<Signalement>
  {
    public SignalementRepository(BrimedorContext context) : base(context)
    {

    }

    public async Task<IEnumerable<Signalement>> GetAllOfComment(long id) {
			return await _context.Signalements
				.AsNoTracking()
				.Include(c => c.User)
				.Where(c => c.CommentId == id)
				.ToListAsync();
    }

		/// <summary>
		/// Loads both references first, then follows only the non-null branch: a comment's article,
		/// or an annotation item's annotation and that annotation's article; each Load issues its
		/// own query.
		/// </summary>
		public void LoadData(Signalement signalement) {
			_context.Entry(signalement).Reference(s => s.Comment).Load();
			_context.Entry(signalement).Reference(s => s.AnnotationItem).Load();
			if (signalement.Comment != null)  {
				_context.Entry(signalement.Comment).Reference(c => c.Article).Load();
			}
			if (signalement.AnnotationItem != null) {
				_context.Entry(signalement.AnnotationItem).Reference(c => c.Annotation).Load();
				_context.Entry(signalement.AnnotationItem.Annotation).Reference(a => a.Article).Load();
			}
		}

    /// <summary>
    /// Returns null when no report has this id.
    /// </summary>
    public async Task<Signalement?> GetById(long id) {
			return await _context.Signalements
				.AsNoTracking()
				.Include(s => s.Comment)
					.ThenInclude(c => c.Article)
				.Include(s => s.AnnotationItem)
					.ThenInclude(a => a.Annotation)
					.ThenInclude(a => a.Article)
				.Where(s => s.Id == id)
				.FirstOrDefaultAsync();
    }
  }
}

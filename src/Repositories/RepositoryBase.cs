/*
 * Generic Entity Framework Core data access over one entity set of a shared BrimedorContext. The
 * constructor caches that set and a queryable over it. Reads run their queries at once. Insert,
 * update and delete only change the context's tracked state and return true, except DeleteAsync,
 * which returns false for a missing key. Nothing reaches the database until SaveChanges runs on
 * the same context.
 */
using System.Linq.Expressions;

using Microsoft.EntityFrameworkCore;

using Com.Brimedor.Entities;

namespace Com.Brimedor.Repositories
{
	
	public class RepositoryBase<TEntity> where TEntity 
	:class
	{
		protected readonly BrimedorContext _context;

		protected readonly DbSet<TEntity> _entities;

		/// <summary>
		/// Built once from the set, but each enumeration or count on it sends a new query, so
		/// results are never cached.
		/// </summary>
		private readonly IQueryable<TEntity> _query;

		
		public RepositoryBase(
			BrimedorContext context
			)
		{
			_context = context;
			_entities = GetDbSet<TEntity>();
			_query = _entities.AsQueryable();
		}

		protected DbSet<T> GetDbSet<T>() where T 
			:class
		{
			return _context.Set<T>();
		}

		public async Task<IEnumerable<TEntity>> GetAll()
		{
			return await _query.ToListAsync();
		}

		public async Task<TEntity> GetAsync(long Id)
		{
			// FindAsync looks for an already tracked entity with this key first and queries the
			// database only if none is found; it yields null when no row matches.
			return await _entities.FindAsync(Id);
		}

		public async Task<TEntity> GetAsync(string Id)
		{
			return await _entities.FindAsync(Id);
		}

		public async Task<TEntity> InsertAsync(TEntity entity)
		{
			return (await _entities.AddAsync(entity)).Entity;
		}

		public async Task<bool> InsertRangeAsync(IEnumerable<TEntity> entities)
		{
			await _entities.AddRangeAsync(entities);
			return true;
		}

		public bool Update(TEntity entity)
		{
			_context.Entry(entity).State = EntityState.Modified;
			_entities.Update(entity);
			return true;
		}

		public bool UpdateRange(IEnumerable<TEntity> entities)
		{
			foreach (var k in entities)
			{
				_context.Entry(k).State = EntityState.Modified;
			}
			_entities.UpdateRange(entities);
			return true;
		}

		public bool DeleteRange(IEnumerable<TEntity> entities)
		{
			_entities.RemoveRange(entities);
			return true;
		}

		/// <summary>
		/// Returns false only when no entity has this key; the removal itself is staged and waits
		/// for SaveChanges.
		/// </summary>
		public async Task<bool> DeleteAsync(long Id)
		{
			var entity = await GetAsync(Id);
			if (entity == null)
				return false;
			_entities.Remove(entity);
			return true;
		}

		public bool Delete(TEntity entity)
		{
			_entities.Remove(entity);
			return true;
		}

		public async Task<TEntity> FindByConditionAsync(Expression<Func<TEntity, bool>> predicate)
        {
            // Yields null when no row satisfies the predicate.
            return await _entities.FirstOrDefaultAsync(predicate);
        }

		public async Task<TEntity> FindByConditionAsync(Expression<Func<TEntity, bool>> predicate,string include)
        {
			// A null, empty or whitespace include skips eager loading; any other value is taken as
			// a navigation path name.
			if (string.IsNullOrWhiteSpace(include))
			{
				return await _entities.FirstOrDefaultAsync(predicate);
			}
			else
			{
				return await _entities.Include(include).FirstOrDefaultAsync(predicate);
			}
        }

		public async Task<int> CountAsync()
		{
			return await _query.CountAsync();
		}

		public async Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate)
		{
			return await _query.Where(predicate).CountAsync();
		}

		public async Task<IEnumerable<TEntity>> FindByWhereAsync(Expression<Func<TEntity, bool>> predicate)
		{
			return await _query.Where(predicate).ToListAsync();
		}

	}
}

/*
 * Reads users from the context without change tracking: a filtered, sorted page of users not
 * soft-deleted, and a single user with bibliography sources looked up by id.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class UserRepository : RepositoryBase<User>
    {
        public UserRepository(BrimedorContext context) : base(context)
        {
        }

        public async Task<PaginationResult<User>> GetAllAsync(ListUserRequest request)
        {
            IQueryable<User> query = _context.Users
                .AsNoTracking()
                .Where(x => !x.DeletedAt.HasValue);

            if (!string.IsNullOrEmpty(request.Search))
            {
                // Case-insensitive substring match on first or last name, so a search of "an"
                // matches "Jean".
                query = query.Where(e => EF.Functions.ILike(e.Firstname, String.Format("%{0}%", request.Search)) ||
                                    EF.Functions.ILike(e.Lastname, String.Format("%{0}%", request.Search)));
            }

            if (request.Role != null && request.Role.Count > 0)
            {
                // A null or empty role list leaves every role in the result.
                query = query.Where(e => request.Role.Contains(e.Role));
            }

            if (request.PorteurProjetOnly == true)
            {
                // The join keeps users owning at least one article; Distinct collapses users who
                // own several.
                query = query.Join(_context.Articles, user => user.UserId, article => article.OwnerId, (user, article) => user)
                            .Distinct();
            }

            // Page values below 1 act as the first page; Page 3 with PageSize 20 skips 40 users.
            List<User> users = await query.OrderBy(m => m.Firstname).ThenByDescending(m => m.Lastname).Skip(Math.Max(request.Page - 1, 0) * request.PageSize).Take(request.PageSize).ToListAsync();
            // The total is counted on the filtered query before paging, in a separate query.
            return new PaginationResult<User>(1, request.Page, request.PageSize, query.Count(), users);
        }

        public async Task<User> GetUserByAddress(string address)
        {
            var user = await _context.Users.AsNoTracking()
                .Include(u => u.BibliographySources)
                .Where(c => c.UserId.Equals(address))
                .FirstOrDefaultAsync();
            return user;
        }
    }
}

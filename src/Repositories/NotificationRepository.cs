/*
 * Notification reads: the caller's received notifications in pages, newest first with sender and
 * receiver loaded, and one tracked notification by id. Rows with DeletedAt are left out of both.
 */
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Entities;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.Repositories
{
    public class NotificationRepository : RepositoryBase<Notification>
    {
        public NotificationRepository(BrimedorContext context) : base(context)
        {
        }

        /// <summary>
        /// Only notifications whose ReceiverId equals user.UserId are listed, so a user pages
        /// through their own notifications alone.
        /// </summary>
        public async Task<PaginationResult<Notification>> GetAllAsync(UserIdentity user, ListNotificationRequest request)
        {
            IQueryable<Notification> query = _context.Notifications
                .AsNoTracking()
                .Where(n => n.ReceiverId == user.UserId && !n.DeletedAt.HasValue);

            // Includes are applied to a new query built from query, so the count runs without
            // joins; pages below 1 act as page 1.
            List<Notification> notifications = await query
                .Include(n => n.Sender)
                .Include(n => n.Receiver)
                .OrderByDescending(n => n.CreatedAt)
                .Skip(Math.Max(request.Page - 1, 0) * request.PageSize).Take(request.PageSize)
                .ToListAsync();
            // A minPageCount of 1 keeps PageCount at least 1 when the user has no notifications.
            return new PaginationResult<Notification>(1, request.Page, request.PageSize, query.Count(), notifications);
        }

        /// <summary>
        /// Does not filter on receiver; null when missing or deleted.
        /// </summary>
        public async Task<Notification> GetByIdAsync(long id)
        {
            return await _context.Notifications
                .Include(n => n.Sender)
                .Include(n => n.Receiver)
                .Where(n => n.Id == id && !n.DeletedAt.HasValue)
                .FirstOrDefaultAsync();
        }
    }
}

/*
 * Declares notification storage, either one at a time or as a list, paged reading for a user, and
 * toggling of the read state.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    public interface INotificationService
    {
        Task Save(CreateNotificationRequest request);
        Task SaveRange(List<CreateNotificationRequest> request);
        Task<PaginationResult<NotificationDto>> GetAllAsync(UserIdentity userIdentity, ListNotificationRequest request);
        /// <summary>
        /// Returns a NotificationDto instead of a bool flag, so the caller gets the notification
        /// back.
        /// </summary>
        Task<NotificationDto> ToggleRead(UserIdentity user, long id);
    }


}

/*
 * Stores, lists and updates in-app notifications through the unit of work. Save and SaveRange
 * create Notification rows, default a missing category to INFORMATION, and commit. GetAllAsync
 * hands the user and the request to the repository for filtering and paging, then maps the result
 * to DTOs. ToggleRead flips a notification's read state, and only for the user it was sent to.
 */
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Com.Brimedor.Services.Impls
{
    public class NotificationService : INotificationService
    {
        private readonly UnitOfWork _uow;
        public NotificationService(UnitOfWork uow)
        {
            _uow = uow;
        }
        public async Task Save(CreateNotificationRequest request)
        {
            var notification = await _uow.NotificationRepository.InsertAsync(new Notification
            {
                ArticleId = request.ArticleId,
                Content =  request.Content,
                Subject = request.Subject,
                Category =  request.Category ?? NotificationCategory.INFORMATION,
                SenderId = request.SenderId,
                ReceiverId = request.ReceiverId,
            });
            _uow.Complete();
        }
        public async Task SaveRange(List<CreateNotificationRequest> request)
        {
            // Every request is mapped first and all rows are inserted together. A single Complete
            // then commits the whole list.
            await _uow.NotificationRepository.InsertRangeAsync(request.Select(r => new Notification
            {
                ArticleId = r.ArticleId,
                Content = r.Content,
                Subject = r.Subject,
                Category = r.Category ?? NotificationCategory.INFORMATION,
                SenderId = r.SenderId,
                ReceiverId = r.ReceiverId,
            }).ToList());
            _uow.Complete();
        }
        public async Task<PaginationResult<NotificationDto>> GetAllAsync(UserIdentity user, ListNotificationRequest request)
        {
            // Which notifications are returned and how they are paged is decided inside the
            // repository from the user and the request.
            var notifications =  await _uow.NotificationRepository.GetAllAsync(user, request);
            return notifications.ToNotificationDto();
        }

        public async Task<NotificationDto> ToggleRead(UserIdentity user, long id)
        {
            var notification = await _uow.NotificationRepository.GetByIdAsync(id);
            // A missing notification and one addressed to another user raise the same error, so a
            // caller cannot tell the two apart.
            if(notification is null || notification.ReceiverId != user.UserId)
            {
                throw new Exception("NOTIFICATION_NOT_FOUND");
            }
            // ReadAt works as a toggle: null becomes the current UTC time, and a set value becomes
            // null. Calling twice therefore returns the notification to unread.
            notification.ReadAt = notification.ReadAt is null ? DateTime.UtcNow : null;
            _uow.NotificationRepository.Update(notification);
            _uow.Complete();
            return notification.ToNotificationDto();
        }
    }
}

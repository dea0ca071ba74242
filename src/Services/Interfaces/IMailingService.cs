/*
 * Declares mail queuing and content building. InsertNewMail is asynchronous and returns the stored
 * ScheduledMail, while the content builders run synchronously and return DTOs.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Entities;

namespace Com.Brimedor.Services.Interfaces
{
    public interface IMailingService
    {

        Task<ScheduledMail> InsertNewMail(ScheduledMailCreateRequest request);
        /// <summary>
        /// Generic over the source object, so any type can be passed together with the notification
        /// type.
        /// </summary>
        public MailContentDto CreateMailContent<T>(T obj, NotificationType notificationType, bool withCta);

        public NotifContentDto CreateNotifContent<T>(T obj, NotificationType notificationType);

        public MailContentDto CreateOtpContent(string otp);

        MailContentDto CreateNewUserMailContent(User user);


    }
}

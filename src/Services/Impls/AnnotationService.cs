/*
 * Manages annotations on articles: creating an annotation or adding an item to one, with uploaded
 * source documents, plus reading, soft-deleting, moderating item status and toggling like or
 * dislike reactions on items. Each write changes entities through the unit-of-work repositories
 * and then calls Complete to persist them. After creating an item or changing its status, the
 * service saves an in-app notification built by the mailing service. Creation, status changes and
 * reactions also broadcast a SignalR event to the USER role group so connected clients can
 * refresh.
 */
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Options;

namespace Com.Brimedor.Services.Impls;

public class AnnotationService : IAnnotationService
{
    private readonly UnitOfWork _uow;
    private readonly AppSettings _appSettings;
    private readonly IMailingService _mailingService;
    private readonly INotificationService _notificationService;
    private readonly IHubContext<SocketHub> _hubContext;
    private readonly SocketService _socketService;

    public AnnotationService(UnitOfWork uow,
    IOptions<AppSettings> appSettings,
    IMailingService mailingService,
    IHubContext<SocketHub> hubContext,
    SocketService socketService,
    INotificationService notificationService)
    {
        _uow = uow;
        _appSettings = appSettings.Value;
        _mailingService = mailingService;
        _hubContext = hubContext;
        _socketService = socketService;
        _notificationService = notificationService;
    }

    /// <summary>
    /// Looks up the annotation by article and the client-supplied AnnotationId. If none exists, it
    /// inserts a new annotation that holds the item; otherwise it inserts the item under the
    /// existing one. The result is true when the saved row received a positive Id after Complete.
    /// New items always start as PENDING.
    /// </summary>
    public async Task<bool> CreateOrAddItem(UserIdentity user, long articleId, CreateAnnotationRequest request)
    {
        var ok = false;
        var annot = await _uow.AnnotationRepository.FindByConditionAsync(a => a.ArticleId.Equals(articleId) && a.AnnotationId.Equals(request.AnnotationId));

        var annotItem = new AnnotationItem
        {
            Content = request.Content,
            Status = Status.PENDING,
            UserId = user.UserId
        };
        // Each source becomes a Document. When the content parses as a base64 file, it is uploaded
        // under a GUID name so equal file names cannot collide. For example, extension "pdf" is
        // stored as DOCUMENT_FOLDER/<guid>.pdf. Otherwise Path stays null and only the name and
        // URL are kept.
        foreach (var s in request.Sources)
        {
            string filepath = null;
            var fileBase64 = FileManager.Serialize(s.ContentBase64);
            if (fileBase64 != null)
            {
                var fileName = $"{Guid.NewGuid()}.{fileBase64.Extension}";
                await FileManager.Upload(fileBase64.Base64, Constants.DOCUMENT_FOLDER, fileName);
                filepath = Constants.DOCUMENT_FOLDER + "/" + fileName;
            }
            annotItem.AnnotationItemDocuments.Add(new Document
            { Name = s.Name, SourceUrl = s.SourceUrl, Path = filepath, Type = DocumentType.ANNOTATIONSOURCE });
        }

        if (annot == null)
        {
            annot = await _uow.AnnotationRepository.InsertAsync(new Annotation
            {
                AnnotationId = request.AnnotationId,
                AnnotationText = request.AnnotationText,
                ArticleId = articleId,
                CreatedBy = user.UserId,
                AnnotationItems = new List<AnnotationItem> { annotItem }
            });
            _uow.Complete();
            ok = annot.Id > 0;
        }
        else
        {
            // The item must carry the existing annotation's key before insert, because it is
            // inserted on its own rather than through the annotation's collection.
            annotItem.AnnotationId = annot.Id;
            annotItem = await _uow.AnnotationItemRepository.InsertAsync(annotItem);
            _uow.Complete();
            ok = annotItem.Id > 0;
        }
        // Notify
        var addedItem = annot.AnnotationItems.LastOrDefault();
        _uow.Load(addedItem, item => item.Annotation);
        _uow.Load(addedItem, item => item.User);
        _uow.Load(annot, item => item.Article);

        var notifContent = _mailingService.CreateNotifContent(addedItem, NotificationType.ARTICLE_ANNOTATION);
        await _notificationService.Save(new CreateNotificationRequest
        {
            Subject = notifContent.Subject,
            Content = notifContent.Content,
            Category = NotificationCategory.INFORMATION,
            ArticleId = articleId,
            ReceiverId = annot.Article.OwnerId
        });
        // Sends only the article id, leaving clients to refetch.
        await _hubContext.Clients.Group(Role.USER.ToString()).SendAsync(Constants.OnNewAnnotation, new { id = articleId });
        return ok;
    }

    public async Task<bool> Delete(UserIdentity user, long id)
    {
        // The lookup runs before the role check, so a missing id throws ANNOTATION_NOT_FOUND even
        // for a caller who lacks the role. The role check compares enum order, rejecting any role
        // below MODERATOR. Deletion is soft: only DeletedAt is set.
        var annot = await _uow.AnnotationRepository.GetAsync(id) ?? throw new Exception("ANNOTATION_NOT_FOUND");
        if (user.Role < Role.MODERATOR) //Check authorized roles
            throw new UnauthorizedAccessException("UNAUTHORIZED");

        annot.DeletedAt = DateTime.UtcNow;
        var updated = _uow.AnnotationRepository.Update(annot);
        _uow.Complete();

        return updated;
    }

    public async Task<PaginationResult<AnnotationDto>> GetAll(UserIdentity user, long articleId, ListAnnotationRequest request)
    {
        var rowset = await _uow.AnnotationRepository.GetAllAsync(articleId, request);
        // When specific ids are requested or history is asked for, the highlight lookup is
        // skipped. Otherwise the AnnotationIds of the returned rows are collected and the
        // highlighted subset is passed to the assembler.
        if (request.AnnotationIds.Any() || request.ForHistory)
            return AnnotationAssembler.ToAnnotationDto(rowset, user.UserId);

        var ids = rowset.Rows.Select(x => x.AnnotationId);
        var highlightedIds = await _uow.AnnotationRepository.GetHighlightedId(ids);
        return AnnotationAssembler.ToAnnotationDto(rowset, user.UserId, highlightedIds);
    }

    public async Task<AnnotationDto> GetBySlug(UserIdentity user, long articleId, string slug)
    {
        var data = await _uow.AnnotationRepository.GetBySlug(articleId, slug);
        return AnnotationAssembler.ToAnnotationDto(data, user.UserId);
    }

    public async Task<AnnotationDto> GetByText(UserIdentity user, long articleId, string text)
    {
        var data = await _uow.AnnotationRepository.GetByText(articleId, text);
        return AnnotationAssembler.ToAnnotationDto(data, user.UserId);
    }

    public async Task<AnnotationDto> GetById(UserIdentity user, long id)
    {
        var data = await _uow.AnnotationRepository.GetById(id) ?? throw new Exception("ANNOTATION_NOT_FOUND");
        return AnnotationAssembler.ToAnnotationDto(data, user.UserId);
    }

    public async Task<bool> UpdateItem(UserIdentity user, long annotationItemId, UpdateAnnotationItemRequest request)
    {
        var annot = await _uow.AnnotationItemRepository.GetAsync(annotationItemId) ?? throw new Exception("ANNOTATION_NOT_FOUND");
        // Only the item's author may edit it, and only while its status is not ordered after
        // PENDING in the Status enum.
        if (!annot.UserId.Equals(user.UserId) || annot.Status > Status.PENDING)
            throw new UnauthorizedAccessException("UNAUTHORIZED");
        annot.Content = request.Content;
        annot.UpdatedAt = DateTime.UtcNow;
        var updated = _uow.AnnotationItemRepository.Update(annot);
        _uow.Complete();
        return updated;
    }

    public async Task<bool> UpdateItemStatus(UserIdentity user, long id, UpdateAnnotationItemStatusRequest request)
    {
        // The owner check reads annot.Annotation.Article, so this lookup has to return the item
        // with those navigations populated. Either the article owner or any role at or above
        // MODERATOR passes.
        var annot = await _uow.AnnotationItemRepository.GetById(id) ?? throw new Exception("ANNOTATION_NOT_FOUND");
        if (!annot.Annotation.Article.OwnerId.Equals(user.UserId) && user.Role < Role.MODERATOR) //Check if it is article owner or authorized roles
            throw new UnauthorizedAccessException("UNAUTHORIZED");

        // Enum.Parse throws ArgumentException for a name not defined in Status. Matching is
        // case-sensitive, and parsing happens only after authorization.
        annot.Status = (Status)Enum.Parse(typeof(Status), request.Status);
        annot.UpdatedAt = DateTime.UtcNow;
        var updated = _uow.AnnotationItemRepository.Update(annot);
        _uow.Complete();
        // Only APPROVED and REJECTED notify the item's author; any other status skips notification
        // but still reaches the broadcast below.
        if (annot.Status == Status.APPROVED)
        {
            var notifContent = _mailingService.CreateNotifContent(annot, NotificationType.ANNOTATION_APPROVED);
            await _notificationService.Save(new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = annot.Annotation.ArticleId,
                ReceiverId = annot.UserId
            });
        }
        else if (annot.Status == Status.REJECTED)
        {
            var notifContent = _mailingService.CreateNotifContent(annot, NotificationType.ANNOTATION_REJECTED);
            await _notificationService.Save(new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = annot.Annotation.ArticleId,
                ReceiverId = annot.UserId
            });
        }
        // Broadcasts for every status change, including ones that sent no notification.
        await _hubContext.Clients.Group(Role.USER.ToString()).SendAsync(Constants.OnAnnotationStatusChange, new { articleId = annot.Annotation.ArticleId });
        return updated;
    }

    public async Task<bool> DeleteItem(UserIdentity user, long id)
    {
        var annot = await _uow.AnnotationItemRepository.GetAsync(id) ?? throw new Exception("ANNOTATION_NOT_FOUND");
        if (user.Role < Role.MODERATOR) //Check authorized roles
            throw new UnauthorizedAccessException("UNAUTHORIZED");

        annot.DeletedAt = DateTime.UtcNow;
        var updated = _uow.AnnotationItemRepository.Update(annot);
        _uow.Complete();

        return updated;
    }

    /// <summary>
    /// Works as a toggle per user and item. With no record, a reaction is inserted. A soft-deleted
    /// record is revived with the new value. Repeating the active value soft-deletes it, and the
    /// opposite value switches it. Example: like inserts Like=true, a second like sets DeletedAt,
    /// then dislike revives the record with Like=false.
    /// </summary>
    public async Task<bool> LikeOrDislikeAnnotationItem(UserIdentity user, long itemId, bool like = true)
    {
        // Like or dislike an annotation item by its id
        var annotReact = await _uow.LikeAnnotationItemRepository.FindByConditionAsync(a => a.UserId == user.UserId && a.AnnotationItemId == itemId);
        var isCreatedOrUpdated = false;
        if (annotReact == null)
        {
            annotReact = await _uow.LikeAnnotationItemRepository.InsertAsync(
                new LikeAnnotationItem
                {
                    UserId = user.UserId,
                    AnnotationItemId = itemId,
                    Like = like,
                    CreatedAt = DateTime.UtcNow
                });
        }
        else
        {
            if (annotReact.DeletedAt != null)
            {
                annotReact.Like = like;
                annotReact.DeletedAt = null;
            }
            else if (annotReact.Like == like) annotReact.DeletedAt = DateTime.UtcNow;
            else annotReact.Like = like;
            annotReact.UpdatedAt = DateTime.UtcNow;
            isCreatedOrUpdated = _uow.LikeAnnotationItemRepository.Update(annotReact);
        }
        _uow.Complete();
        // A persisted record with a positive Id marks success. This covers the insert branch,
        // where the flag is never set from Update.
        if (annotReact is { Id: > 0 }) isCreatedOrUpdated = true;
        // The event carries no payload, so clients cannot tell which item changed.
        await _hubContext.Clients.Group(Role.USER.ToString()).SendAsync(Constants.OnUserReactOnAnnotation);
        return isCreatedOrUpdated;
    }
}

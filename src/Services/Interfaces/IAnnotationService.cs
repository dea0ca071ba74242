/*
 * Declares the asynchronous annotation operations on an article: creating and editing items,
 * changing their status, deleting, looking up by id, slug or text, paged listing and likes. Every
 * method takes the caller's UserIdentity first, and six of the ten report their outcome only as a
 * bool.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    public interface IAnnotationService
    {
        Task<bool> CreateOrAddItem(UserIdentity user, long articleId, CreateAnnotationRequest request);
        Task<bool> UpdateItem(UserIdentity user, long id, UpdateAnnotationItemRequest request);
        Task<bool> UpdateItemStatus(UserIdentity user, long id, UpdateAnnotationItemStatusRequest request);
        Task<bool> Delete(UserIdentity user, long id);
        Task<bool> DeleteItem(UserIdentity user, long id);
        Task<AnnotationDto> GetById(UserIdentity user, long id);
        Task<AnnotationDto> GetBySlug(UserIdentity user, long articleId, string slug);
        Task<AnnotationDto> GetByText(UserIdentity user, long articleId, string text);
        Task<PaginationResult<AnnotationDto>> GetAll(UserIdentity user, long articleId, ListAnnotationRequest request);
        /// <summary>
        /// Leaving out like gives true, so the call counts as a like unless false is passed.
        /// </summary>
        Task<bool> LikeOrDislikeAnnotationItem(UserIdentity user, long itemId, bool like = true);
    }
}

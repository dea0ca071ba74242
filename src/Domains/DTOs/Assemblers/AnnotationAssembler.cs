/*
 * Extension methods that turn annotations, their items, and paginated pages of either into DTOs.
 * The collection and page overloads map each element through the single-entity mappers. An
 * annotation's mapper maps its items through the item collection overload and passes the caller's
 * user id down, so each item can report that user's own reaction. The optional ids collection
 * marks highlighted annotations.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Domains.DTOs.Assemblers;
public static class AnnotationAssembler
{
    #region Annotation

    public static AnnotationDto ToAnnotationDto(this Annotation u, string? userId = null,
        IEnumerable<string>? ids = null)
    {
        if (u == null) return null;
        // IsHighlighted is true only when ids is given and holds this AnnotationId: ids
        // ["a1","a2"] with "a2" gives true, and null ids gives false. An annotation with no items
        // gets null rather than an empty list.
        return new AnnotationDto()
        {
            Id = u.Id,
            Text = u.AnnotationText,
            AnnotationId = u.AnnotationId,
            Creator = u.Creator.ToUserLightDto(),
            IsHighlighted = ids != null && ids.Contains(u.AnnotationId),
            AnnotationItems = u.AnnotationItems.Any()
                ? u.AnnotationItems.ToAnnotationItemDto(userId).ToList()
                : null,
            CreatedAt = u.CreatedAt
        };
    }

    public static AnnotationItemDto ToAnnotationItemDto(this AnnotationItem u, string? userId = null)
    {
        if (u == null) return null;

        // Reactions with DeletedAt set are left out of every count, so like, deleted like and
        // dislike give NbLike 1 and NbDislike 1. IsLikedOrDisliked is the first active reaction by
        // userId, and it is null when userId is empty or that user has none. Sources keeps only
        // ANNOTATIONSOURCE documents.
        var annotationItemDto = new AnnotationItemDto()
        {
            Id = u.Id,
            Content = u.Content,
            UpdatedAt = u.UpdatedAt,
            Status = u.Status.ToString(),
            User = u.User.ToUserLightDto(),
            NbLike = u.LikeAnnotationItems.Where(l => (l.Like &&!l.DeletedAt.HasValue)).Count(),
            NbDislike = u.LikeAnnotationItems.Where(l => (!l.Like&& !l.DeletedAt.HasValue)).Count(),
            IsLikedOrDisliked = !string.IsNullOrEmpty(userId) ? u.LikeAnnotationItems.Where(l => l.UserId == userId&& !l.DeletedAt.HasValue).FirstOrDefault()?.Like : null,
            Sources = u.AnnotationItemDocuments
                .Where(d => d.Type.Equals(Enums.DocumentType.ANNOTATIONSOURCE))
                .ToDocumentDto().ToList(),
            Signalements = u.Signalements?.ToSignalementDto().ToList(),
            
            CreatedAt = u.CreatedAt,
        };

        return annotationItemDto;
    }

    public static IEnumerable<AnnotationDto> ToAnnotationDto(this IEnumerable<Annotation> j, string? userId = null,
        IEnumerable<string>? ids = null)
    {
        // Select is deferred, so each annotation is mapped only when the result is enumerated, and
        // again on every new enumeration.
        return j.Select(a => a.ToAnnotationDto(userId, ids));
    }

    public static PaginationResult<AnnotationDto> ToAnnotationDto(this PaginationResult<Annotation> j,
        string? userId = null, IEnumerable<string>? ids = null)
    {
        return new PaginationResult<AnnotationDto>
        {
            CurrentPage = j.CurrentPage,
            Rows = j.Rows.ToAnnotationDto(userId, ids),
            PageCount = j.PageCount,
            PageSize = j.PageSize,
            RowCount = j.RowCount,
            TotalRowCount = j.TotalRowCount
        };
    }

    public static IEnumerable<AnnotationItemDto> ToAnnotationItemDto(this IEnumerable<AnnotationItem> j,
        string? userId = null)
    {
        return j.Select(a => a.ToAnnotationItemDto(userId));
    }

    public static PaginationResult<AnnotationItemDto> ToAnnotationItemDto(this PaginationResult<AnnotationItem> j)
    {
        // No user id is passed here, so every row's IsLikedOrDisliked comes out null.
        return new PaginationResult<AnnotationItemDto>
        {
            CurrentPage = j.CurrentPage,
            Rows = j.Rows.ToAnnotationItemDto(),
            PageCount = j.PageCount,
            PageSize = j.PageSize,
            RowCount = j.RowCount,
            TotalRowCount = j.TotalRowCount
        };
    }

    #endregion
}

using System.Collections.Generic;
using System.Linq;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Domains.DTOs.Assemblers;

public static class ArticleAssembler
{
    /// <summary>
    /// Builds the full article view. With onlyActive true (the default), Contributors holds only
    /// users whose contribution Status is APPROVED; with false it holds every contributor.
    /// Supporters and Followers are never filtered. ArticleDocuments is split by Type into
    /// Documents, Sources and SourcesDraft, so a document of any other type appears in none of
    /// them. Owner uses the full user mapping, while the light article view uses the light one.
    /// </summary>
    public static ArticleDto ToArticleDto(this Article u, bool onlyActive = true)
    {
        if (u == null) return null;
        return new ArticleDto
        {
            Id = u.Id,
            CoverImage = u.CoverImage,
            Description = u.Description,
            Status = u.Status.ToString(),
            Owner = u.Owner.ToUserDto(),
            CommentCount = u.Comments.Count(),
            Contributors = !onlyActive
                ? u.Contributors.Select(s => s.User.ToUserLightDto()).ToList()
                : u.Contributors.Where(c => c.Status.Equals(Status.APPROVED)).Select(u => u.User.ToUserLightDto())
                    .ToList(),
            Supporters = u.Supporters.Select(u => u.User.ToUserLightDto()).ToList(),
            Followers = u.Followers.Select(u => u.User.ToUserLightDto()).ToList(),
            CreatedAt = u.CreatedAt,
            Title = u.Title,
            Theme = u.Theme.ToThemeDto(),
            Regime = u.Regime?.ToString(),
            FundingCollected = u.FundingCollected,
            FundingAmount = u.FundingAmount,
            IsFundingRequest = u.IsFundingRequest,
            Formats = u.Formats.Select(x => x.ToString()).ToList(),
            OtherFormat = u.OtherFormat,
            Resources = u.Resources.Select(x => x.ToString()).ToList(),
            OtherResource = u.OtherResource,
            Documents = u.ArticleDocuments.Where(d => d.Type.Equals(DocumentType.ARTICLE)).ToDocumentDto().ToList(),
            Sources = u.ArticleDocuments.Where(d => d.Type.Equals(DocumentType.ARTICLESOURCE)).ToDocumentDto().ToList(),
            VideoUrl = u.VideoUrl,
            AudioUrl = u.AudioUrl,
            TitleDraft = u.TitleDraft,
            DescriptionDraft = u.DescriptionDraft,
            CoverImageDraft = u.CoverImageDraft,
            SourcesDraft = u.ArticleDocuments.Where(d => d.Type.Equals(DocumentType.ARTICLESOURCEDRAFT)).ToDocumentDto().ToList(),
            ProposalId = u.ProposalId,
            DescriptionProposition = u.DescriptionProposition,
            TokenUri = u.TokenUri,
            TokenId = u.TokenId,
            StartDate = u.StartDate
        };
    }

    /// <summary>
    /// The light view has no contributor, supporter, follower or comment data and no SourcesDraft,
    /// but it adds vote figures. VoteCount counts every vote and VoteApprovedCount counts only
    /// those with IsAproved, so 5 votes with 3 approved give 5 and 3. HasVoted is false whenever
    /// user is null, because the predicate checks user before it compares UserId.
    /// </summary>
    public static ArticleLightDto ToArticleLightDto(this Article u, UserIdentity user = null)
    {
        if (u == null) return null;
        return new ArticleLightDto
        {
            Id = u.Id,
            BackgroundImageUrl = u.CoverImage,
            Description = u.Description,
            Status = u.Status.ToString(),
            CreatedAt = u.CreatedAt,
            Title = u.Title,
            Theme = u.Theme.ToThemeDto(),
            Owner = u.Owner.ToUserLightDto(),
            Regime = u.Regime?.ToString(),
            FundingCollected = u.FundingCollected,
            FundingAmount = u.FundingAmount,
            IsFundingRequest = u.IsFundingRequest,
            Formats = u.Formats.Select(x => x.ToString()).ToList(),
            OtherFormat = u.OtherFormat,
            Resources = u.Resources.Select(x => x.ToString()).ToList(),
            OtherResource = u.OtherResource,
            VideoUrl = u.VideoUrl,
            AudioUrl = u.AudioUrl,
            Documents = u.ArticleDocuments.Where(d => d.Type.Equals(DocumentType.ARTICLE)).ToDocumentDto().ToList(),
            Sources = u.ArticleDocuments.Where(d => d.Type.Equals(DocumentType.ARTICLESOURCE)).ToDocumentDto().ToList(),
            TitleDraft = u.TitleDraft,
            DescriptionDraft = u.DescriptionDraft,
            CoverImageDraft = u.CoverImageDraft,
            ProposalId = u.ProposalId,
            DescriptionProposition = u.DescriptionProposition,
            TokenUri = u.TokenUri,
            TokenId = u.TokenId,
            StartDate = u.StartDate,
            VoteCount = u.Votes.Count(),
            VoteApprovedCount = u.Votes.Count(v => v.IsAproved),
            HasVoted = u.Votes.Any(v => user != null && v.UserId.Equals(user.UserId))
        };
    }

    /// <summary>
    /// The same optional user goes to every article, so HasVoted is computed for that one viewer
    /// across the whole sequence.
    /// </summary>
    public static IEnumerable<ArticleLightDto> ToArticleLightDto(this IEnumerable<Article> u, UserIdentity user = null)
    {
        return u.Select(a => a.ToArticleLightDto(user));
    }
        
    public static PaginationResult<ArticleLightDto> ToArticleLightDto(this PaginationResult<Article> u, UserIdentity user = null)
    {
        // Rows is a lazy projection of the source rows, so the counters describe the source page
        // and mapping happens when Rows is enumerated.
        return new PaginationResult<ArticleLightDto>
        {
            CurrentPage = u.CurrentPage,
            Rows = u.Rows.ToArticleLightDto(user),
            PageCount = u.PageCount,
            PageSize = u.PageSize,
            RowCount = u.RowCount,
            TotalRowCount = u.TotalRowCount
        };
    }
        
    /// <summary>
    /// Like and dislike counts ignore reactions that have a DeletedAt value, which treats them as
    /// withdrawn. IsLikedOrDisliked is null when userId is null or empty or the user has no live
    /// reaction. Otherwise it takes the Like flag of the first live reaction, giving true for a
    /// like and false for a dislike. Signalements becomes null rather than an empty list when the
    /// comment has none.
    /// </summary>
    public static CommentDto ToCommentDto(this Comment u, string userId = null)
    {
        if (u == null) return null;
        return new CommentDto
        {
            Id = u.Id,
            Content = u.Content,
            User = u.User.ToUserLightDto(),
            NbLike = u.LikeCommentaires.Where(l => l.Like && !l.DeletedAt.HasValue).Count(),
            NbDislike = u.LikeCommentaires.Where(l => !l.Like && !l.DeletedAt.HasValue).Count(),
            IsLikedOrDisliked = !string.IsNullOrEmpty(userId)
                ? u.LikeCommentaires.Where(l => l.UserId == userId && !l.DeletedAt.HasValue).FirstOrDefault()?.Like
                : null,
            Sources = u.CommentDocuments.ToDocumentDto().ToList(),
            Signalements =  u.Signalements.Any() ? u.Signalements.ToSignalementDto().ToList() : null
        };
    }

    public static IEnumerable<CommentDto> ToCommentDto(this IEnumerable<Comment> u, string userId = null)
    {
        return u.Select(a => a.ToCommentDto(userId));
    }
    
    public static ThemeDto ToThemeDto(this Theme u)
    {
        // Only Id and Name are carried over.
        if (u == null) return null;
        return new ThemeDto
        {
            Id = u.Id,
            Name = u.Name,
        };
    }

    public static IEnumerable<ThemeDto> ToThemeDto(this IEnumerable<Theme> u)
    {
        return u.Select(a => a.ToThemeDto());
    }
    
    /// <summary>
    /// The nested article is mapped without a user, so its HasVoted is always false. Only
    /// CONTRIBUTION documents are kept. Links is copied into a new list, so the Links collection
    /// must be non-null.
    /// </summary>
    public static ContributorDto ToContributorDto(this Contributor u)
    {
        if (u == null) return null;
        return new ContributorDto
        {
            Id = u.Id,
            Fullname = u.Fullname,
            Email = u.Email,
            Links = u.Links.ToList(),
            Resource = u.Resource.ToString(),
            Status = u.Status.ToString(),
            User = u.User.ToUserLightDto(),
            Article = u.Article.ToArticleLightDto(),
            ContributorDocuments = u.ContributorDocuments.Where(d => d.Type.Equals(DocumentType.CONTRIBUTION)).ToDocumentDto().ToList(),
        };
    }

    /// <summary>
    /// Unlike the full contributor view, this leaves out Links and the linked user and keeps the
    /// contact fields, status, resource, article and contribution documents.
    /// </summary>
    public static ContributorLightDto ToContributorLightDto(this Contributor u)
    {
        if (u == null) return null;
        return new ContributorLightDto
        {
            Id = u.Id,
            Fullname = u.Fullname,
            Email = u.Email,
            Status = u.Status.ToString(),
            Resource = u.Resource.ToString(),
            Article = u.Article.ToArticleLightDto(),
            ContributorDocuments = u.ContributorDocuments.Where(d => d.Type.Equals(DocumentType.CONTRIBUTION)).ToDocumentDto().ToList(),
        };
    }

    public static IEnumerable<ContributorLightDto> ToContributorLightDto(this IEnumerable<Contributor> u)
    {
        return u.Select(a => a.ToContributorLightDto());
    }
    
    /// <summary>
    /// Follows the same pattern as the article pagination overload, copying counters and lazily
    /// mapping rows.
    /// </summary>
    public static PaginationResult<ContributorLightDto> ToContributorLightDto(this PaginationResult<Contributor> u)
    {
        return new PaginationResult<ContributorLightDto>
        {
            CurrentPage = u.CurrentPage,
            Rows = u.Rows.ToContributorLightDto(),
            PageCount = u.PageCount,
            PageSize = u.PageSize,
            RowCount = u.RowCount,
            TotalRowCount = u.TotalRowCount
        };
    }
    
    /// <summary>
    /// Formats is copied as given, including values this method does not recognise. Files gets one
    /// group per matching format entry, in the order of Formats. For example, Formats ["AUDIO",
    /// "VIDEO", "TEXT"] with one audio file and two video files gives an audio group of 1 and then
    /// a video group of 2, and TEXT adds nothing.
    /// </summary>
    public static UploadFilesRequest ToUploadFilesRequest(this UploadArticleFilesRequest u)
    {
        var filterRequest = new UploadFilesRequest { Formats = u.Formats, Files = new List<FormFileRequest>() };
        foreach (var format in u.Formats)
        {
            // The case labels match exactly and are case-sensitive, so "video" in lower case falls
            // to the default branch and is ignored. A format listed twice adds its group twice.
            switch (format)
            {
                case "VIDEO":
                    // string.Contains is ordinal and case-sensitive, so a file is taken when its
                    // ContentType contains "video" anywhere, for example "video/mp4".
                    var videos = u.Files.Where(x => x.ContentType.Contains("video"));
                    // No group is added when no file matches, so a requested format can end up
                    // with no entry in Files.
                    if (videos != null && videos.Count() > 0)
                    {
                        filterRequest.Files.Add(new FormFileRequest { MorceauxFiles = videos.ToList()});
                    }
                    break;
                case "AUDIO":
                    // Audio files are picked in the same way, by a case-sensitive search for
                    // "audio" in ContentType.
                    var audios = u.Files.Where(x => x.ContentType.Contains("audio"));
                    if (audios != null && audios.Count() > 0)
                    {
                        filterRequest.Files.Add(new FormFileRequest { MorceauxFiles = audios.ToList()});
                    }
                    break;
                default:
                    break;
            }
        }

        return filterRequest;
    }
}

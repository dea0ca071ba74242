/*
 * Declares the article operations: creation, reading, paged listing, updates, comments, follows,
 * financing, contributions, reports, votes and file uploads. Most methods take the acting
 * UserIdentity first and return a bool result. Delete, GetAllThemes and the two parameterless
 * tasks take no user.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    public interface IArticleService
    {
        Task<ArticleDto> Create(UserIdentity user, CreateArticleRequest request);
        Task<ArticleDto> Get(UserIdentity user, long id);
        Task<PaginationResult<ArticleLightDto>> GetAll(UserIdentity user, ListArticleRequest request);
        Task<bool> Update(UserIdentity user, long id, UpdateArticleRequest request);
        Task<bool> Delete(long id);
        Task<bool> Comment(UserIdentity user, long id, CommentRequest request);
        Task<IEnumerable<CommentDto>> GetAllComment(UserIdentity userIdentity, long id);
        Task<bool> ToggleFollow(UserIdentity user, long id);
        Task<bool> FinanceArticle(UserIdentity user, long id, FinanceRequest request);
        Task<bool> UpdateContributionStatus(UserIdentity user, long contributionId, UpdateStatusRequest request);
        Task<IEnumerable<ThemeDto>> GetAllThemes();
        Task<bool> UpdateStatus(UserIdentity user, long id, UpdateStatusRequest request);
        /// <summary>
        /// isComment defaults to true, so a caller must pass false explicitly for the annotation
        /// case that the method name also covers.
        /// </summary>
        Task<bool> SignalCommentOrAnnotation(UserIdentity user, long id, CreateSignalementRequest request, bool isComment = true);
        Task<bool> SendRequestContribution(UserIdentity userIdentity, long articleId, ContributionRequest request);
        Task<PaginationResult<ContributorLightDto>> GetAllContribution(UserIdentity user, ListContributionRequest request);
        /// <summary>
        /// approve defaults to true, so a rejection has to pass false.
        /// </summary>
        Task<bool> ApproveOrRejectSignalement(UserIdentity user, long idSignalement, bool approve = true);
        Task<ContributorDto> GetContribution(UserIdentity userIdentity, long id);
        Task<bool> LikeOrDislikeCommentaire(UserIdentity user, long comId, bool like = true);
        /// <summary>
        /// The approved flag and the comment text are passed together as one vote.
        /// </summary>
        Task<bool> VoteProject(UserIdentity user, long articleId, bool approved, string comment);
        /// <summary>
        /// Takes no user and returns no value, so it can run outside any request, like
        /// CreateVotingReminderNotification below.
        /// </summary>
        Task UpdateProjectStatusAfter7Days();
        Task<bool> DeleteComment(UserIdentity user, long id);
        Task<bool> DeleteSignal(UserIdentity userIdentity, long idSignal);
        /// <summary>
        /// Upload, UploadByPart and ConcatFile each address the article by id, take their own
        /// request type and report success as a bool.
        /// </summary>
        Task<bool> Upload(UserIdentity user, long id, UploadFilesRequest request);
        Task CreateVotingReminderNotification();
        Task<bool> UploadByPart(UserIdentity user, long id, UploadArticleFilesByPartRequest request);
        Task<bool> ConcatFile(UserIdentity user, long id, ConcatFileRequest request);
    }

}

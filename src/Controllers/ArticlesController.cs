/*
 * Exposes the HTTP endpoints for articles and what hangs off them: file uploads, contributions,
 * funding, follows, votes, status changes, comments, annotations, reports and themes. Each action
 * passes the route values, the bound request and usually the caller's UserIdentity from
 * BaseController to IArticleService or IAnnotationService, then returns the result. Every action
 * wraps its call in try/catch, logs any exception's message and answers 400 with that same
 * message. A few actions first catch UnauthorizedAccessException and answer 401 instead. Some
 * actions return the service result as is, while others wrap a boolean in ApiResult<bool>.
 */
using AutoWrapper;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Services.Interfaces;
using AllowAnonymousAttribute = Microsoft.AspNetCore.Authorization.AllowAnonymousAttribute;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;

namespace Com.Brimedor.Controllers;

/// <summary>
/// The [controller] token becomes "Articles", so relative routes below sit under /Articles.
/// Templates that start with "/" are absolute and ignore this prefix.
/// </summary>
[Route("[controller]")]
[ApiController]
public class ArticlesController : BaseController
{
    /// <summary>
    /// Only exception messages are passed to the logger, never the exception object, so logged
    /// errors carry no stack trace.
    /// </summary>
    private readonly ILogger<ArticlesController> _logger;
    /// <summary>
    /// Handles every article, contribution, comment, report and theme operation in this controller.
    /// </summary>
    private readonly IArticleService _articleService;
    /// <summary>
    /// Handles only the annotation routes, which live under /Articles/{articleId}/annotation.
    /// </summary>
    private readonly IAnnotationService _annotationService;
    private readonly IWebHostEnvironment _env;

    /// <summary>
    /// All four dependencies arrive through constructor injection and are stored unchanged.
    /// </summary>
    public ArticlesController(ILogger<ArticlesController> logger, IArticleService articleService, IAnnotationService annotationService, IWebHostEnvironment env)
    {
        _logger = logger;
        _articleService = articleService;
        _annotationService = annotationService;
        _env = env;
    }

    /// <summary>
    /// Anonymous callers may read an article, but UserIdentity is still passed, and the service
    /// decides how to handle a caller who is not signed in.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("{id}")]
    [ProducesResponseType(typeof(ArticleDto), StatusCodes.Status200OK)]
    public async Task<IActionResult> Get(long id)
    {
        try
        {
            var article = await _articleService.Get(UserIdentity, id);
            return Ok(article);
        }
        catch (Exception e)
        {
            // The same message is both logged and sent to the client, so text raised by the
            // service reaches the response body word for word.
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost]
    [ProducesResponseType(typeof(ArticleDto), StatusCodes.Status200OK)]
    public async Task<IActionResult> Create([FromBody] CreateArticleRequest request)
    {
        try
        {
            // The created article is returned directly rather than wrapped in ApiResult.
            var article = await _articleService.Create(UserIdentity, request);
            return Ok(article);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The route is PUT /Articles/upload/{id}, and the files are bound from multipart form data
    /// rather than JSON.
    /// </summary>
    [HttpPut("upload/{id}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> Upload(long id, [FromForm] UploadArticleFilesRequest request)
    {
        try
        {
            // The form request is converted by ArticleAssembler into the shape the service expects
            // before the upload runs.
            var par = ArticleAssembler.ToUploadFilesRequest(request);
            var outcome = await _articleService.Upload(UserIdentity, id, par);
            return Ok(outcome);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Unlike Upload, the form request goes to the service as bound, without an assembler step.
    /// </summary>
    [HttpPut("upload_by_part/{id}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> UploadByPart(long id, [FromForm] UploadArticleFilesByPartRequest request)
    {
        try
        {
            var outcome = await _articleService.UploadByPart(UserIdentity, id, request);
            return Ok(outcome);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The form request is forwarded as bound, and the boolean outcome is returned unwrapped.
    /// </summary>
    [HttpPost("concat_file/{id}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> ConcatFile(long id, [FromForm] ConcatFileRequest request)
    {
        try
        {
            var outcome = await _articleService.ConcatFile(UserIdentity, id, request);
            return Ok(outcome);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The UnauthorizedAccessException catch must come before the general Exception catch, because
    /// C# rejects a specific catch that follows a more general one. The more specific catch turns a
    /// permission refusal into 401 instead of 400.
    /// </summary>
    [Authorize]
    [HttpPut("{id}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> Update(long id, [FromBody] UpdateArticleRequest request)
    {
        try
        {
            var outcome = await _articleService.Update(UserIdentity, id, request);
            // A successful update is wrapped in ApiResult<bool>, unlike Upload, which returns a
            // bare boolean.
            return Ok(new ApiResult<bool>(outcome));
        }
        catch (UnauthorizedAccessException)
        {
            return Unauthorized("UNAUTHORIZED");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Returns either a paginated envelope or a bare list, depending on the request's Pagination
    /// flag.
    /// </summary>
    [AllowAnonymous]
    [HttpGet]
    [ProducesResponseType(typeof(PaginationResult<ArticleLightDto>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAll([FromQuery] ListArticleRequest request)
    {
        try
        {
            var paginationResult = await _articleService.GetAll(UserIdentity, request);
            // Only an explicit false strips the envelope. For example, ?Pagination=false returns
            // just the Rows array, while leaving the flag out or sending true returns the whole
            // PaginationResult.
            if (request.Pagination.HasValue && !request.Pagination.Value)
            {
                return Ok(paginationResult.Rows);
            }

            return Ok(paginationResult);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Unlike the other write actions, no UserIdentity is passed, so only the article id reaches
    /// the service.
    /// </summary>
    [Authorize]
    [HttpDelete("{id}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> Delete(long id)
    {
        try
        {
            var result = await _articleService.Delete(id);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Because the template is absolute, this answers GET /contribution/5 rather than
    /// /Articles/contribution/5.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("/contribution/{id}")]
    [ProducesResponseType(typeof(ContributorDto), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetContribution(long id)
    {
        try
        {
            var result = await _articleService.GetContribution(UserIdentity, id);
            return Ok(new ApiResult<ContributorDto>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// GET /contribution with query filters. The result is returned whole, with no Pagination check
    /// as in GetAll.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("/contribution")]
    [ProducesResponseType(typeof(PaginationResult<ContributorLightDto>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllContribution([FromQuery] ListContributionRequest request)
    {
        try
        {
            var result = await _articleService.GetAllContribution(UserIdentity, request);
            return Ok(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The contribution request goes to the service under the article id from the route.
    /// </summary>
    [Authorize]
    [HttpPost("{id}/contribute")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> Contribute(long id, [FromBody] ContributionRequest request)
    {
        try
        {
            var result = await _articleService.SendRequestContribution(UserIdentity, id, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The absolute route is PUT /contribution/{id}/update-status, so id names a contribution here
    /// rather than an article.
    /// </summary>
    [Authorize]
    [HttpPut("/contribution/{id}/update-status")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> UpdateContributionStatus(long id, [FromBody] UpdateStatusRequest request)
    {
        try
        {
            var result = await _articleService.UpdateContributionStatus(UserIdentity, id, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (UnauthorizedAccessException e)
        {
            // Unlike Update, the 401 body carries the exception's own message rather than a fixed
            // code.
            return Unauthorized(e.Message);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost("{id}/support")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> Support(long id, [FromBody] FinanceRequest request)
    {
        try
        {
            // The support route is served by the service's FinanceArticle call.
            var result = await _articleService.FinanceArticle(UserIdentity, id, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Takes no body. The service receives only the caller and the article id, and it decides what
    /// the toggle does.
    /// </summary>
    [Authorize]
    [HttpPost("{id}/toggle-follow")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> ToggleFollow(long id)
    {
        try
        {
            var result = await _articleService.ToggleFollow(UserIdentity, id);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost("{id}/voter")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> VoterProjet(long id, [FromBody] VoteRequest request)
    {
        try
        {
            // Only the Aproved and Comment fields of the vote are passed on, as separate
            // arguments.
            var result = await _articleService.VoteProject(UserIdentity, id, request.Aproved, request.Comment);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Changes the status of the article given by the route id, with the new status read from the
    /// body.
    /// </summary>
    [Authorize]
    [HttpPut("{id}/update-status")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> UpdateStatus(long id, [FromBody] UpdateStatusRequest request)
    {
        try
        {
            var result = await _articleService.UpdateStatus(UserIdentity, id, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (UnauthorizedAccessException)
        {
            // The 401 message is built from the requested status. A Status of S gives
            // "STATUS_S_UNAUTHORIZED", so the client can tell which transition was refused.
            return Unauthorized($"STATUS_{request.Status}_UNAUTHORIZED");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost("{id}/comment")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> Comment(long id, [FromBody] CommentRequest request)
    {
        try
        {
            // Adds a comment to the article in the route, and the outcome is wrapped in
            // ApiResult<bool>.
            var result = await _articleService.Comment(UserIdentity, id, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The comment list is returned unwrapped and without a pagination envelope.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("{id}/comment")]
    [ProducesResponseType(typeof(List<CommentDto>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllComment(long id)
    {
        try
        {
            var result = await _articleService.GetAllComment(UserIdentity, id);
            return Ok(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost("{id}/like-dislike-comment")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> LikeOrDislikeComment(long id, [FromBody] LikerRequest request)
    {
        try
        {
            // The route id is passed straight through along with the body's IsLike flag.
            var result = await _articleService.LikeOrDislikeCommentaire(UserIdentity, id, request.IsLike);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The route has an {id} segment, but only idComment is bound, so the article id in the URL is
    /// not used.
    /// </summary>
    [Authorize]
    [HttpDelete("{id}/comment/{idComment}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> DeleteComment(long idComment)
    {
        try
        {
            var result = await _articleService.DeleteComment(UserIdentity, idComment);
            return Ok(new ApiResult<bool>(result));
        }
        catch (UnauthorizedAccessException)
        {
            // A permission refusal yields an empty 401 with no message.
            return Unauthorized();
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// articleId is bound from the route but not passed on, so the lookup depends only on
    /// annotationId.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("{articleId}/annotation/{annotationId}")]
    [ProducesResponseType(typeof(AnnotationDto), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAnnotation(long articleId, long annotationId)
    {
        try
        {
            var result = await _annotationService.GetById(UserIdentity, annotationId);
            return Ok(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [AllowAnonymous]
    [HttpGet("{articleId}/annotation")]
    [ProducesResponseType(typeof(AnnotationDto), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAnnotationBy(long articleId, [FromQuery] string? slug, [FromQuery] string? text)
    {
        try
        {
            // Slug takes precedence. When both slug and text are given, only the slug lookup runs
            // and text is ignored.
            if (slug != null)
            {
                var result = await _annotationService.GetBySlug(UserIdentity, articleId, slug);
                return Ok(result);
            }

            if (text != null)
            {
                var result = await _annotationService.GetByText(UserIdentity, articleId, text);
                return Ok(result);
            }

            // Reached only when both query values are null, so at least one of them is required.
            return BadRequest("SLUG_OR_TEXT_REQUIRED");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The literal "all" segment takes routing precedence over the {annotationId} parameter in
    /// GetAnnotation, so GET .../annotation/all reaches this action.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("{articleId}/annotation/all")]
    [ProducesResponseType(typeof(PaginationResult<AnnotationDto>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllAnnotations(long articleId, [FromQuery] ListAnnotationRequest request)
    {
        try
        {
            var paginationResult = await _annotationService.GetAll(UserIdentity, articleId, request);
            // This uses the same envelope rule as GetAll: only Pagination=false returns the bare
            // Rows.
            if (request.Pagination.HasValue && !request.Pagination.Value)
            {
                return Ok(paginationResult.Rows);
            }

            return Ok(paginationResult);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The request either creates an annotation or adds an item to one, as the service decides. The
    /// result is returned unwrapped.
    /// </summary>
    [AllowAnonymous]
    [HttpPost("{articleId}/annotation")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> CreateAnnotation(long articleId, [FromBody] CreateAnnotationRequest request)
    {
        try
        {
            var result = await _annotationService.CreateOrAddItem(UserIdentity, articleId, request);
            return Ok(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Only annotationItemId is bound, so articleId in the URL plays no part in the update.
    /// </summary>
    [Authorize]
    [HttpPut("{articleId}/annotation/{annotationItemId}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> UpdateAnnotation(long annotationItemId, [FromBody] UpdateAnnotationItemRequest request)
    {
        try
        {
            var result = await _annotationService.UpdateItem(UserIdentity, annotationItemId, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// A refusal from the service becomes a fixed "UNAUTHORIZED" 401, and any other failure becomes
    /// 400.
    /// </summary>
    [Authorize]
    [HttpPut("{articleId}/annotation/{annotationItemId}/update-status")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> UpdateStatusAnnotation(long annotationItemId, [FromBody] UpdateAnnotationItemStatusRequest request)
    {
        try
        {
            var result = await _annotationService.UpdateItemStatus(UserIdentity, annotationItemId, request);
            return Ok(new ApiResult<bool>(result));
        }
        catch (UnauthorizedAccessException)
        {
            return Unauthorized($"UNAUTHORIZED");
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// This deletes a whole annotation by annotationId. The separate "item/" route below deletes a
    /// single item.
    /// </summary>
    [Authorize]
    [HttpDelete("{articleId}/annotation/{annotationId}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> DeleteAnnotation(long annotationId)
    {
        try
        {
            var result = await _annotationService.Delete(UserIdentity, annotationId);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The "item/" segment keeps this route apart from DeleteAnnotation, which otherwise has the
    /// same shape.
    /// </summary>
    [Authorize]
    [HttpDelete("{articleId}/annotation/item/{annotationItemId}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> DeleteAnnotationItem(long annotationItemId)
    {
        try
        {
            var result = await _annotationService.DeleteItem(UserIdentity, annotationItemId);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost("{id}/like-dislike-annotationitem")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> LikeOrDislikeAnnotationItem(long id, [FromBody] LikerRequest request)
    {
        try
        {
            // The route id is passed as the annotation item to rate, along with IsLike.
            var result = await _annotationService.LikeOrDislikeAnnotationItem(UserIdentity, id, request.IsLike);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The request has no [FromBody], but [ApiController] infers the body for complex types. Only
    /// idAnnotationItem is bound from the route.
    /// </summary>
    [Authorize]
    [HttpPost("{id}/annotation/{idAnnotationItem}/signal")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> SignalAnnotation(long idAnnotationItem, CreateSignalementRequest request)
    {
        try
        {
            // The false flag tells the shared service method that the reported target is an
            // annotation item.
            var result = await _articleService.SignalCommentOrAnnotation(UserIdentity, idAnnotationItem, request, false);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPost("{id}/comment/{idComment}/signal")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> SignalComment(long idComment, CreateSignalementRequest request)
    {
        try
        {
            // The true flag tells SignalCommentOrAnnotation that the reported target is a comment.
            var result = await _articleService.SignalCommentOrAnnotation(UserIdentity, idComment, request, true);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpPut("signal/{idSignal}/approve")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> ApproveSignalement(long idSignal)
    {
        try
        {
            // Approval and RejectSignalement share one service method, with true selecting
            // approve.
            var result = await _articleService.ApproveOrRejectSignalement(UserIdentity, idSignal, true);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [Authorize]
    [HttpDelete("signal/{idSignal}")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> DeleteSignal(long idSignal)
    {
        try
        {
            // Removes a report by id, and a permission refusal yields an empty 401.
            var result = await _articleService.DeleteSignal(UserIdentity, idSignal);
            return Ok(new ApiResult<bool>(result));
        }
        catch (UnauthorizedAccessException)
        {
            return Unauthorized();
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    [HttpPut("signal/{idSignal}/reject")]
    [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
    public async Task<IActionResult> RejectSignalement(long idSignal)
    {
        try
        {
            // false selects rejection in the shared ApproveOrRejectSignalement call.
            var result = await _articleService.ApproveOrRejectSignalement(UserIdentity, idSignal, false);
            return Ok(new ApiResult<bool>(result));
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// The absolute route serves GET /Themes, and no caller identity is needed for the list.
    /// </summary>
    [AllowAnonymous]
    [HttpGet("/Themes")]
    [ProducesResponseType(typeof(List<ThemeDto>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllThemes()
    {
        try
        {
            var result = await _articleService.GetAllThemes();
            return Ok(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return BadRequest(e.Message);
        }
    }
}

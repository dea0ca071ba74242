/*
 * Runs the article (project) workflow: creating articles with a cover and documents, comments and
 * reactions, uploading media and converting audio or video to HLS, follows, draft promotion and
 * status changes, Stripe-backed funding, contribution requests, reports, and scientific-committee
 * voting with scheduled follow-up jobs. Every write is staged through the shared UnitOfWork and
 * committed with Complete before notifications are built, because notification content reads ids
 * and navigation properties that exist only after the save. Side effects go out three ways:
 * scheduled mails through IMailingService, stored notifications through INotificationService, and
 * SignalR pushes to hub groups named after Role.ToString(). Chunked uploads need UploadByPart for
 * every chunk before ConcatFile, which reads those chunks from the same temp folder, named by
 * article id and format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Com.Brimedor.Domains.DTOs.Assemblers;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Domains.Models;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Options;
using Stripe;
using File = System.IO.File;

namespace Com.Brimedor.Services.Impls;

/// <summary>
/// Methods that change data stage their changes through the repositories of _uow and commit them
/// with their own _uow.Complete() call, then send mails, notifications or hub messages; the
/// read-only methods (Get, GetAll, GetAllComment, GetAllThemes, GetAllContribution,
/// GetContribution) never commit.
/// </summary>
public class ArticleService : IArticleService
{
    /// <summary>
    /// Shared unit of work: repository calls only stage inserts, updates and deletes, and nothing
    /// reaches the database until Complete is called.
    /// </summary>
    private readonly UnitOfWork _uow;
    private readonly IWebHostEnvironment _env;
    private readonly INotificationService _notificationService;
    private readonly IMailingService _mailingService;
    private readonly AppSettings _appSettings;
    /// <summary>
    /// Hub context used to broadcast to groups whose names are Role values turned into strings,
    /// such as "USER" or "SCIENTIFICCOMMITTEE", and, in VoteProject, to a single connection.
    /// </summary>
    private readonly IHubContext<SocketHub> _hubContext;
    /// <summary>
    /// Its Sockets collection is searched by Value for a user id and the matching Key is passed to
    /// Clients.Client, so it pairs connection ids with user ids.
    /// </summary>
    private readonly SocketService _socketService;


    public ArticleService(UnitOfWork uow, IWebHostEnvironment env, INotificationService notificationService, IOptions<AppSettings> appSettings, IHubContext<SocketHub> hubContext, SocketService socketService, IMailingService mailingService)
    {
        _uow = uow;
        _env = env;
        _notificationService = notificationService;
        // Settings are read once here, so values such as StreamFolder, NbMaximumVotant and the
        // mail sender stay fixed for the lifetime of this instance.
        _appSettings = appSettings.Value;
        _hubContext = hubContext;
        _socketService = socketService;
        _mailingService = mailingService;
    }

    /// <summary>
    /// Saves a comment together with its source documents, then notifies the article owner and the
    /// other commenters and pushes OnNewComment to the USER group.
    /// </summary>
    public async Task<bool> Comment(UserIdentity user, long id, CommentRequest request)
    {
        try
        {
            Comment comment = new Comment
            {
                ArticleId = id,
                UserId = user.UserId,
                Content = request.Comment
            };

            // request.Sources must not be null, because foreach over a null sequence throws before
            // anything is saved.
            foreach (var source in request.Sources)
            {
                string path = null;
                // When Serialize yields null, the document is still added with a null Path, so a
                // source given only by Name and SourceUrl is kept as a link.
                var imageSource = FileManager.Serialize(source.ContentBase64);
                if (imageSource != null)
                {
                    // The stored name is a fresh GUID plus "." and the extension, so two uploads
                    // with the same original name do not overwrite each other; only the relative
                    // DOCUMENT_FOLDER/filename path goes into the database.
                    var filename = Guid.NewGuid() + "." + imageSource.Extension;
                    await FileManager.Upload(imageSource.Base64, Constants.DOCUMENT_FOLDER, filename);
                    path = Constants.DOCUMENT_FOLDER + "/" + filename;
                }

                comment.CommentDocuments.Add(new Document
                {
                    Name = source.Name,
                    SourceUrl = source.SourceUrl,
                    Path = path,
                    Type = DocumentType.COMMENTSOURCE,
                });
            }

            // Insert and Complete must both happen before the Load calls and before the
            // notification code, since cm.Id and cm.ArticleId are assigned by the save.
            var cm = await _uow.CommentRepository.InsertAsync(comment);
            _uow.Complete();

            // Article and User are loaded explicitly because CreateNotifContent and
            // cm.Article.OwnerId below read them.
            _uow.Load<Comment, Article>(cm, it => it.Article);
            _uow.Load<Comment, User>(cm, it => it.User);

            //send notification to owner
            var notifContent = _mailingService.CreateNotifContent(cm, NotificationType.NEW_ARTICLE_COMMENT);
            await _notificationService.Save(new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = cm.ArticleId,
                ReceiverId = cm.Article.OwnerId,
                SenderId = user.UserId,
            });

            //send notification to commenters
            var commenters = (await _uow.CommentRepository.FindByWhereAsync(x => x.ArticleId.Equals(cm.ArticleId) && !x.UserId.Equals(user.UserId)))?.Select(x => x.UserId).Distinct();
            // The query above excludes the current user and Distinct keeps one entry per user, so
            // a user with three comments gets one notification; the owner is not filtered out, so
            // an owner who has commented before appears here as well as in the Save above.
            var notificationRequests = commenters?.Select(x => new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = cm.ArticleId,
                ReceiverId = x,
                SenderId = user.UserId,
            }).ToList();
            await _notificationService.SaveRange(notificationRequests);

            // Only the article id is pushed; clients are expected to reload the comments
            // themselves.
            await _hubContext.Clients.Group(Role.USER.ToString())
                    .SendAsync(Constants.OnNewComment, new { id = cm.ArticleId });

            // A positive id means the insert was assigned a key by the commit.
            return cm.Id > 0;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Creates an article in PENDING with an optional cover and attached documents, then alerts
    /// every non-deleted scientific-committee member by mail, stored notification and hub push.
    /// Regime and each Formats entry are converted with a case-sensitive Enum.Parse, so an unknown
    /// name throws ArgumentException after the cover has been uploaded but before the article is
    /// inserted.
    /// </summary>
    public async Task<ArticleDto> Create(UserIdentity user, CreateArticleRequest request)
    {
        string coverImage = null;
        // The cover is optional: it is skipped when the string is null or empty, or when Serialize
        // produces no Base64 payload.
        if (!string.IsNullOrEmpty(request.CoverBase64))
        {
            var imageProfile = FileManager.Serialize(request.CoverBase64);
            if (imageProfile?.Base64 != null)
            {
                coverImage = Guid.NewGuid() + "." + imageProfile.Extension;
                // Covers are written to the web root and only the bare file name is stored in
                // CoverImage, unlike documents, which store DOCUMENT_FOLDER/filename.
                await FileManager.Upload(imageProfile.Base64, _env.WebRootPath, coverImage);
            }
        }

        // write record into database
        var article = await _uow.ArticleRepository.InsertAsync(new Article
        {
            Description = request.Description,
            FundingCollected = request.FundingCollected,
            FundingAmount = request.FundingAmount,
            Status = Status.PENDING,
            OwnerId = user.UserId,
            CoverImage = coverImage,
            Title = request.Title,
            Regime = request.Regime == null ? null : (Regime?)Enum.Parse(typeof(Regime), request.Regime),
            Formats = request.Formats?.Select(x => (Format)Enum.Parse(typeof(Format), x)).ToList(),
            OtherFormat = request.OtherFormat,
            IsFundingRequest = request.IsFundingRequest,
            ThemeId = request.ThemeId,
            Resources = request.Resources,
            OtherResource = request.OtherResource,
            ProposalId = request.ProposalId,
            DescriptionProposition = request.DescriptionProposition,
            TokenUri = request.TokenUri,
            TokenId = request.TokenId,
            StartDate = request.StartDate,
        });

        // request.Documents must not be null; each entry is added to the tracked article's
        // ArticleDocuments and saved by the single Complete below, together with the article.
        foreach (var req in request.Documents)
        {
            string path = null;
            var docImage = FileManager.Serialize(req.ContentBase64);
            if (docImage != null)
            {
                var filename = Guid.NewGuid() + "." + docImage.Extension;
                await FileManager.Upload(docImage.Base64, Constants.DOCUMENT_FOLDER, filename);
                path = Constants.DOCUMENT_FOLDER + "/" + filename;
            }

            article.ArticleDocuments.Add(new Document
            {
                Name = req.Name,
                SourceUrl = req.SourceUrl,
                Path = path,
                Type = DocumentType.ARTICLE,
            });
        }

        // This Complete commits both the article and its documents; article.Id is positive only
        // after it.
        _uow.Complete();
        
        // When the save did not produce an id, no mail, notification or push is sent, yet the DTO
        // is still returned.
        if (article.Id > 0)
        {
            //Notifier le comité scientifique
            var mailContent = _mailingService.CreateMailContent(article, NotificationType.PROJECT_SUBMISSION, true);
            // Receivers are every scientific-committee user whose DeletedAt is empty; their emails
            // are joined with commas into one scheduled mail below.
            var receivers = await _uow.UserRepository.FindByWhereAsync(u => u.Role == Role.SCIENTIFICCOMMITTEE && !u.DeletedAt.HasValue);
            var sender = await _uow.UserRepository.FindByConditionAsync(u => u.UserId.Equals(user.UserId));
            //notifier le comité scientifique par mail
            await _mailingService.InsertNewMail(new ScheduledMailCreateRequest
            {
                Subject = mailContent.Subject,
                Content = mailContent.Content,
                NameSender = _appSettings.MailSettings.DisplayName,
                EmailSender = _appSettings.MailSettings.EmailNoReply,
                EmailReceivers = string.Join(",", receivers.Select(u => u.Email).ToList())
            });
            //notifier le comité scientifique par notification
            var notifContent = _mailingService.CreateNotifContent(article, NotificationType.PROJECT_SUBMISSION);
            // One stored notification per committee member, in the PROJECT_SUBMISSION category,
            // carrying the new article id.
            await _notificationService.SaveRange(receivers.Select(r => new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.PROJECT_SUBMISSION,
                ArticleId = article.Id,
                SenderId = user.UserId,
                ReceiverId = r.UserId
            }).ToList());
            
            // Pushed to the committee group only; ordinary users get no hub message for a new
            // submission.
            await _hubContext.Clients.Group(Role.SCIENTIFICCOMMITTEE.ToString())
                .SendAsync(Constants.OnProjectSubmission, new {id = article.Id});
        }


        // Passes true, the same value Get passes for callers below SCIENTIFICCOMMITTEE.
        return article.ToArticleDto(true);
    }

    /// <summary>
    /// Stores uploaded media for an article: each file's parts are written into StreamFolder, audio
    /// or video is converted to HLS and its source removed, and one ARTICLE document is staged per
    /// file, all committed by the single Complete at the end.
    /// </summary>
    public async Task<bool> Upload(UserIdentity user, long id, UploadFilesRequest request)
    {
        try
        {
            // Formats and files are checked together first, so one unsupported file rejects the
            // whole request before anything is written.
            var isValidFormat = Utils.IsValidFormatsAndFiles(request.Formats, request.Files);
            if (!isValidFormat) throw new Exception("FORMAT_NOT_SUPPORDTED");
            foreach (var file in request.Files)
            {
                // Files that have no parts are skipped silently.
                if (file.MorceauxFiles != null && file.MorceauxFiles.Count() > 0)
                {
                    string foldername = _appSettings.StreamFolder;
                    var firstPart = file.MorceauxFiles.FirstOrDefault();
                    // Path.GetExtension keeps its leading dot, so "clip.mp4" gives ".mp4" and no
                    // extra "." is added here, unlike the Base64 uploads elsewhere in this class.
                    var filename = Guid.NewGuid() + Path.GetExtension(firstPart.FileName);
                    //Single
                    if (file.MorceauxFiles.Count() == 1)
                    {
                        await FileManager.Upload(firstPart, foldername, filename);
                    }
                    //Multiple
                    else if (file.MorceauxFiles.Count() > 1)
                    {
                        await FileManager.Upload(file.MorceauxFiles, foldername, filename);
                    }

                    // The path is relative to StreamFolder and is what IsVideo and IsAudio
                    // inspect.
                    string path = foldername + "/" + filename;
                    if (FileManager.IsVideo(path) || FileManager.IsAudio(path))
                    {
                        // IsVideo is tested first, so a path that matches both checks is handled
                        // as video.
                        string fileType = FileManager.IsVideo(path) ? "video": "audio";

                        //Conversion des videos en hls
                        string streamFilName = $"index_{id}_{fileType}";
                        // For article 42 and a video the folder is
                        // StreamFolder/stream/index_42_video; CreateDirectory does nothing when
                        // the folder already exists, so a second video for the same article is
                        // converted into the same folder.
                        string streamPath = Path.Combine(foldername, $"stream/{streamFilName}");
                        Directory.CreateDirectory(streamPath);
                        string  sreampath =  await FileManager.ConvertToHls(path, streamPath, streamFilName);

                        // After conversion only the HLS output is kept; the uploaded source file
                        // is removed.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        // The document then points to what ConvertToHls returned and is named
                        // index_{id}_{fileType}, not the GUID name.
                        path = sreampath;
                        filename =$"index_{id}_{fileType}";
                    }
                    var document  = await _uow.DocumentRepository.InsertAsync(new Document
                    {
                        Name = filename,
                        Path = path,
                        Type = DocumentType.ARTICLE,
                        ArticleId = id,
                    });

                }
            }
            
            _uow.Complete();

            return true;
        }
        catch
        {
            throw;
        }
    }
    /// <summary>
    /// Stores one chunk of a large file for later assembly by ConcatFile; it writes no database
    /// rows.
    /// </summary>
    public async Task<bool> UploadByPart(UserIdentity user, long id, UploadArticleFilesByPartRequest request)
    {
        try
        {
            // The format is parsed ignoring case and then lowercased, so different casings of the
            // same format end up in the same folder name; an unknown format throws
            // ArgumentException.
            var type = ((Format)Enum.Parse(typeof(Format), request.Formats, true)).ToString().ToLower();
            var isValidFile = Utils.IsValidFileType(request.File, type);
            if (!isValidFile) throw new Exception("FORMAT_NOT_SUPPORDTED");
            
            var webRootPath = _env.WebRootPath;
            // For article 42 the chunk folder is {WebRootPath}/TempPartFile_article_42_{type}, the
            // same name ConcatFile builds.
            var tempArticleFolder = $"{webRootPath}/TempPartFile_article_{id}_{type}";

            // Chunks keep their client file name with any directory part stripped; ConcatFile
            // opens them as part1, part2 and so on, so clients must name chunks that way.
            await FileManager.Upload(request.File, tempArticleFolder, Path.GetFileName(request.File.FileName));
  
            return true;
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Joins the chunks stored by UploadByPart into one file and deletes the chunk folder. When the
    /// result is audio or video, it converts the file to HLS and records the playlist URL on the
    /// article. Any other file type stays in the Temp_article folder and produces no database
    /// record.
    /// </summary>
    public async Task<bool> ConcatFile(UserIdentity user, long id, ConcatFileRequest request)
    {
        try
        {

            var type = ((Format)Enum.Parse(typeof(Format), request.Formats, true)).ToString().ToLower();
            var webRootPath = _env.WebRootPath;

            // request.Extension is expected without a dot: "mp4" gives "{guid}.mp4". GetFileName
            // strips any directory part from it.
            var output = Guid.NewGuid().ToString() + "." + Path.GetFileName(request.Extension);
            string tempArticleFolder = $"{webRootPath}/TempPartFile_article_{id}_{type}";
            string tempOutputFolder = $"{webRootPath}/Temp_article_{id}_{type}";

            if (!Directory.Exists(tempOutputFolder))
            {
                Directory.CreateDirectory(tempOutputFolder);
            }
            var tempOutputFile = Path.Combine(tempOutputFolder, output);
            // Only the number of files is taken from the listing; chunks are then opened by name.
            // Three files are read as part1, part2 and part3, in that order. A missing partK
            // throws FileNotFoundException. A missing folder makes GetFiles throw
            // DirectoryNotFoundException.
            var partFiles = Directory.GetFiles(tempArticleFolder);

            // FileMode.Create truncates an existing file of the same name, so a retry starts from
            // an empty output file.
            using ( var destinationFile = new FileStream(tempOutputFile, FileMode.Create))
            {
                for (int i = 1; i <= partFiles.Length; i++)
                {
                    var currentPartFile = Path.Combine(tempArticleFolder, $"part{i}");
                    using (var sourceFile = new FileStream(currentPartFile, FileMode.Open))
                    {
                        sourceFile.CopyTo(destinationFile);
                    }
                }
            }

            // The chunk folder is removed only after every chunk has been copied, so a failure
            // part-way leaves the chunks in place for another attempt.
            if (Directory.Exists(tempArticleFolder))
            {
               Directory.Delete(tempArticleFolder , true);
            }

            // Chemin du fichier local final
            var outputFilePath = tempOutputFile;

            // Verifie si c' est un fichier video
            if (FileManager.IsVideo(outputFilePath) || FileManager.IsAudio(outputFilePath))
            {
                string fileType = FileManager.IsVideo(outputFilePath) ? "video" : "audio";
                string streamFilName = $"index_{id}_{fileType}";
                string foldername = _appSettings.StreamFolder;
                var streamPath = Path.Combine(foldername, $"stream/{streamFilName}");
                // Supprime le dossier stream s' il existe
                if (Directory.Exists(streamPath))
                {
                    Directory.Delete(streamPath, true);
                }
                // Cree le dossier stream pour le fichier video
                Directory.CreateDirectory(streamPath);

                // Conversion del la video en streamming video 
                var sreampath = await FileManager.ConvertToHls(outputFilePath, streamPath, streamFilName);

                // Supprime le dossier qui contient le fichier avant la conversion
                if (Directory.Exists(tempOutputFolder))
                {
                    // The assembled source file is no longer needed once the HLS output exists.
                    Directory.Delete(tempOutputFolder, true);
                }

                // Met à jour le chemin du fichier local en local pour le point d' acces de la video en streamming
                outputFilePath = sreampath;
                output = $"index_{id}_{fileType}";

                //Met à jour l channel streaming dans la table article
                var article  = await _uow.ArticleRepository.GetAsync(id);
                if (fileType == "video")
                {
                     // The stored URL is built from the folder and base name, for example
                     // "stream/index_42_video/index_42_video.m3u8" for article 42, and not from
                     // the path ConvertToHls returns.
                     article.VideoUrl = $"stream/{streamFilName}/{streamFilName}.m3u8";
                }
                if (fileType == "audio")
                {
                     article.AudioUrl = $"stream/{streamFilName}/{streamFilName}.m3u8";
                }
                // Only the staged article update is committed by the Complete below; for non-media
                // files Complete has nothing to commit from this method.
                var  isUpdated = _uow.ArticleRepository.Update(article);
            }

            _uow.Complete();
            return true;
        }
        catch
        {
            throw;
        }
    }

    /// <summary>
    /// Soft-deletes an article by setting DeletedAt instead of removing the row.
    /// </summary>
    public async Task<bool> Delete(long id)
    {
        var article = await _uow.ArticleRepository.GetAsync(id);
        if (article == null)
        {
            throw new Exception("ARTICLE_NOT_FOUND");
        }

        // This compares the underlying enum values, so any status declared with a larger value
        // than APPROVED blocks deletion.
        if (article.Status > Status.APPROVED)
        {
            throw new UnauthorizedAccessException("DELETE_NOT_AUTHORIZED");
        }

        article.DeletedAt = DateTime.UtcNow;
        var response = _uow.ArticleRepository.Update(article);
        _uow.Complete();

        return response;
    }

    /// <summary>
    /// Switches the caller between following and not following an article: it inserts a Follower
    /// row when none exists and deletes the existing one otherwise, so two calls in a row return to
    /// the starting state.
    /// </summary>
    public async Task<bool> ToggleFollow(UserIdentity user, long id)
    {
        try
        {
            var userFollower = await _uow.FollowerRepository.FindByConditionAsync(f => f.ArticleId == id && f.UserId == user.UserId);

            if (userFollower == null)
            {
                await _uow.FollowerRepository.InsertAsync(new Follower
                {
                    ArticleId = id,
                    UserId = user.UserId,
                });
            }
            else
            {
                _uow.FollowerRepository.Delete(userFollower);
            }
            _uow.Complete();
            return true;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// The DTO flag is true for callers whose role ranks below SCIENTIFICCOMMITTEE and false for
    /// the committee and above.
    /// </summary>
    public async Task<ArticleDto> Get(UserIdentity user, long id)
    {
        var article = await _uow.ArticleRepository.GetById(id);

        return article.ToArticleDto(!(user.Role >= Role.SCIENTIFICCOMMITTEE));
    }

    /// <summary>
    /// Filtering and paging are done by the repository with the caller's identity, and the light
    /// DTOs are built for that same user.
    /// </summary>
    public async Task<PaginationResult<ArticleLightDto>> GetAll(UserIdentity user, ListArticleRequest request)
    {
        var response = await _uow.ArticleRepository.GetAllAsync(user, request);
        return response.ToArticleLightDto(user);
    }

    /// <summary>
    /// The caller's id is passed to the mapping so each comment DTO can be shaped for the user who
    /// asked.
    /// </summary>
    public async Task<IEnumerable<CommentDto>> GetAllComment(UserIdentity userIdentity, long id)
    {
        var comments = await _uow.CommentRepository.GetAllOfArticle(id);
        return comments.ToCommentDto(userIdentity.UserId);
    }

    /// <summary>
    /// Edits an article on behalf of its owner or a committee member. A DRAFT request writes only
    /// the draft fields and adds draft source documents. Any other status writes the live title and
    /// description, promotes draft documents and replaces the live cover.
    /// </summary>
    public async Task<bool> Update(UserIdentity user, long id, UpdateArticleRequest request)
    {
        try
        {
            // The parsed status only selects the draft or live path and which follower notice is
            // sent; this method never assigns article.Status, which is changed in UpdateStatus. An
            // unknown name throws here, before the article is loaded.
            var status = (Status)Enum.Parse(typeof(Status), request.Status);

            var article = await _uow.ArticleRepository.GetById(id);

            // Relies on the ordering of Role values: the owner, or anyone ranked at
            // SCIENTIFICCOMMITTEE or above, may edit.
            if (article.OwnerId != user.UserId && user.Role < Role.SCIENTIFICCOMMITTEE)
            {
                throw new UnauthorizedAccessException("NOT_AUTHORIZED");
            }
            article.UpdatedAt = DateTime.UtcNow;
            // Formats are replaced on both paths, so a request without Formats clears them.
            article.Formats = request.Formats?.Select(x => (Format)Enum.Parse(typeof(Format), x)).ToList();
            if (status.Equals(Status.DRAFT))
            {
                article.TitleDraft = request.Title;
                article.DescriptionDraft = request.Description;

                // The new draft cover is uploaded before the old one is deleted, and CoverImage
                // itself is untouched until the article is promoted.
                if (request.CoverBase64 != null)
                {
                    var newCoverImage = FileManager.Serialize(request.CoverBase64);
                    if (newCoverImage?.Base64 != null)
                    {
                        var oldCover = article.CoverImageDraft;
                        var filename = Guid.NewGuid() + "." + newCoverImage.Extension;
                        await FileManager.Upload(newCoverImage.Base64, _env.WebRootPath, filename);
                        article.CoverImageDraft = filename;
                        FileManager.Delete(_env.WebRootPath + "/" + oldCover);
                    }
                }
                // Earlier draft documents are not removed here, so every draft save adds to the
                // set that the next promotion turns into ARTICLESOURCE; request.Sources must not
                // be null.
                var documentsDraftToAdd = new List<Document>();
                foreach (var req in request.Sources)
                {
                    string path = null;
                    var docImage = FileManager.Serialize(req.ContentBase64);
                    if (docImage != null)
                    {
                        var filename = Guid.NewGuid() + "." + docImage.Extension;
                        await FileManager.Upload(docImage.Base64, Constants.DOCUMENT_FOLDER, filename);
                        path = Constants.DOCUMENT_FOLDER + "/" + filename;
                    }
                    documentsDraftToAdd.Add(new Document
                    {
                        Name = req.Name,
                        SourceUrl = req.SourceUrl,
                        Path = path,
                        CreatedAt = DateTime.UtcNow,
                        ArticleId = article.Id,
                        Type = DocumentType.ARTICLESOURCEDRAFT
                    });
                }
                // The list is never null here, so this check only avoids an empty
                // InsertRangeAsync.
                if (documentsDraftToAdd != null && documentsDraftToAdd.Any())
                {
                    await _uow.DocumentRepository.InsertRangeAsync(documentsDraftToAdd);
                }
            }
            else
            {
                // Saving a non-draft version publishes the submitted text and clears the draft
                // text.
                article.Title = request.Title;
                article.TitleDraft = null;
                article.Description = request.Description;
                article.DescriptionDraft = null;

                // Current sources are replaced only when drafts exist: with 2 ARTICLESOURCE and 3
                // ARTICLESOURCEDRAFT documents, the 2 are deleted and the 3 are retyped; with no
                // drafts the current sources stay.
                var documentsDraft = article.ArticleDocuments.Where(a => a.Type.Equals(DocumentType.ARTICLESOURCEDRAFT)).ToList();
                var currentDocuments = article.ArticleDocuments.Where(a => a.Type.Equals(DocumentType.ARTICLESOURCE)).ToList();
                if (documentsDraft.Any())
                {
                    _uow.DocumentRepository.DeleteRange(currentDocuments);
                    foreach (var doc in documentsDraft)
                    {
                        doc.Type = DocumentType.ARTICLESOURCE;
                    }
                    _uow.DocumentRepository.UpdateRange(documentsDraft);
                }
                // On this path a new cover replaces CoverImage directly and CoverImageDraft is
                // left as it is.
                if (request.CoverBase64 != null)
                {
                    var newCoverImage = FileManager.Serialize(request.CoverBase64);
                    if (newCoverImage?.Base64 != null)
                    {
                        var oldCover = article.CoverImage;
                        var filename = Guid.NewGuid() + "." + newCoverImage.Extension;
                        await FileManager.Upload(newCoverImage.Base64, _env.WebRootPath, filename);
                        article.CoverImage = filename;
                        FileManager.Delete(_env.WebRootPath + "/" + oldCover);
                    }
                }
            }

            var updated = _uow.ArticleRepository.Update(article);

            // update others articles infos
            article.ProposalId = request.ProposalId;
            article.DescriptionProposition = request.DescriptionProposition;
            article.TokenUri = request.TokenUri;
            article.TokenId = request.TokenId;
            article.StartDate = request.StartDate;

            _uow.Complete();

            // Si le statut = aproved ou publish 
            // Notfier les followers que le projet est en ligne
            if (status.Equals(Status.APPROVED) || status.Equals(Status.PUBLISHED))
            {
                var notifPublishContent = _mailingService.CreateNotifContent(article, status.Equals(Status.APPROVED) ? NotificationType.NEW_APPROVED_ARTICLE : NotificationType.NEW_PUBLISH_ARTICLE);

                var followers = await _uow.FollowerRepository.FindByWhereAsync(u => u.ArticleId.Equals(article.Id));
                await _notificationService.SaveRange(followers.Select(receiver => new CreateNotificationRequest
                {
                    Subject = notifPublishContent.Subject,
                    Content = notifPublishContent.Content,
                    Category = NotificationCategory.INFORMATION,
                    ArticleId = article.Id,
                    ReceiverId = receiver.UserId,
                    SenderId = article.OwnerId
                }).ToList());
            }

            // The update push goes to the USER group whatever path was taken.
            await _hubContext.Clients.Group(Role.USER.ToString()).SendAsync(Constants.OnArticleUpdate, new { id = article.Id });

            return updated;
        }
        catch (Exception)
        {
            throw;
        }
    }
    
    /// <summary>
    /// Records a Stripe-paid contribution for an article after checking the payment intent, adds
    /// the amount to FundingCollected, then mails and notifies the owner and pushes OnUserFinance.
    /// </summary>
    public async Task<bool> FinanceArticle(UserIdentity user, long id, FinanceRequest request)
    {
        try
        {
            var article = await _uow.ArticleRepository.GetAsync(id);
            if (article == null)
            {
                throw new Exception("ARTICLE_NOT_FOUND");
            }

            // vérifier que le payment n'a pas déjà été fait
            var supporter = await _uow.SupporterRepository.FindByConditionAsync(p => p.StripePaymentId.Equals(request.PaymentIntentId));

            // A PaymentIntent id already stored on a Supporter is refused, so the same payment
            // cannot be counted twice.
            if (supporter != null)
            {
                throw new Exception("PAYMENT_ALREADY_DONE");
            }

            // vérifier que le payment a bien été fait puis le suvegarder dans la base de données
            var paymentIntent = await CheckPaymentAsync(request.PaymentIntentId);

            // Stripe amounts are in the smallest currency unit, so an intent of 2550 is stored as
            // 25.5.
            supporter = await _uow.SupporterRepository.InsertAsync(new Supporter
            {
                UserId = user.UserId,
                ArticleId = id,
                FundAmount = paymentIntent.Amount / 100.0f,
                StripePaymentId = paymentIntent.Id
            });

            // Mettre à jour le montant collecté sur l'article
            article.FundingCollected += paymentIntent.Amount / 100.0f;
            // The Supporter row and the new FundingCollected total are committed together by the
            // next Complete.
            _uow.ArticleRepository.Update(article);
            _uow.Complete();

            //Notifier l'auteur du projet
            _uow.Load<Article, User>(article, ar => ar.Owner);
            // The owner was loaded just before this line because the mail below goes to
            // article.Owner.Email.
            var mailContent = _mailingService.CreateMailContent(article, NotificationType.SUPPORT_FUNDING, true);
            //notifier
            await _mailingService.InsertNewMail(new ScheduledMailCreateRequest
            {
                Subject = mailContent.Subject,
                Content = mailContent.Content,
                NameSender = _appSettings.MailSettings.DisplayName,
                EmailSender = _appSettings.MailSettings.EmailNoReply,
                EmailReceivers = article.Owner.Email
            });
            // User and Article are loaded on the supporter because CreateNotifContent receives the
            // supporter rather than the article.
            _uow.Load<Supporter, User>(supporter, su => su.User);
            _uow.Load<Supporter, Article>(supporter, su => su.Article);
            var notifContent = _mailingService.CreateNotifContent(supporter, NotificationType.SUPPORT_FUNDING);
            // This notification carries no SenderId, unlike most others in this class.
            await _notificationService.Save(new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = article.Id,
                ReceiverId = article.OwnerId,
            });

            await _hubContext.Clients.Group(Role.USER.ToString()).SendAsync(Constants.OnUserFinance, new { id = article.Id });

            return supporter.Id > 0;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Registers a contribution request for an article with optional uploaded documents, then mails
    /// and notifies the owner. An email already registered on the same article is refused, both by
    /// the lookup below and by mapping a database error whose inner message contains "IX_" to the
    /// same USER_ALREADY_CONTRIBUTOR message.
    /// </summary>
    public async Task<bool> SendRequestContribution(UserIdentity user, long articleId, ContributionRequest request)
    {
        try
        {
            var co = await _uow.ContributorRepository.FindByConditionAsync(u => u.ArticleId.Equals(articleId) && u.Email.Equals(request.Email));
            // Uniqueness is by article and email, not by user, so one user may submit for
            // different emails.
            if (co != null)
            {
                throw new Exception("USER_ALREADY_CONTRIBUTOR");
            }
            co = new Contributor
            {
                ArticleId = articleId,
                UserId = user.UserId,
                Resource = request.Resource,
                Fullname = request.Fullname,
                Email = request.Email,
                Links = request.Links
            };

            foreach (var req in request.Documents)
            {
                string path = null;
                // Empty content is skipped before Serialize, so a document given only by name and
                // URL keeps a null Path.
                if (!string.IsNullOrEmpty(req.ContentBase64))
                {
                    var docImage = FileManager.Serialize(req.ContentBase64);
                    if (docImage != null)
                    {
                        var filename = Guid.NewGuid() + "." + docImage.Extension;
                        await FileManager.Upload(docImage.Base64, Constants.DOCUMENT_FOLDER, filename);
                        path = Constants.DOCUMENT_FOLDER + "/" + filename;
                    }
                }

                co.ContributorDocuments.Add(new Document
                {
                    Name = req.Name,
                    SourceUrl = req.SourceUrl,
                    Path = path,
                    CreatedAt = DateTime.UtcNow,
                    Type = DocumentType.CONTRIBUTION,
                    ArticleId = articleId
                });
            }

            co = await _uow.ContributorRepository.InsertAsync(co);
            _uow.Complete();

            // All three Loads are needed: the mail uses co.Article.Owner.Email, and the content
            // builders read the contributor's User and Article.
            _uow.Load<Contributor, Article>(co, us => us.Article);
            _uow.Load<Article, User>(co.Article, us => us.Owner);
            _uow.Load<Contributor, User>(co, us => us.User);
            //notifier l'auteur du projet pour une contribution
            var mailContent = _mailingService.CreateMailContent(co, NotificationType.ARTICLE_CONTRIBUTOR_REQUEST, true);
            await _mailingService.InsertNewMail(new ScheduledMailCreateRequest
            {
                Subject = mailContent.Subject,
                Content = mailContent.Content,
                NameSender = _appSettings.MailSettings.DisplayName,
                EmailSender = _appSettings.MailSettings.EmailNoReply,
                EmailReceivers = co.Article.Owner.Email
            });
            var notifContent = _mailingService.CreateNotifContent(co, NotificationType.ARTICLE_CONTRIBUTOR_REQUEST);
            await _notificationService.Save(new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = co.ArticleId,
                ReceiverId = co.Article.OwnerId,
                SenderId = user.UserId,
            });


            await _hubContext.Clients.Group(Role.USER.ToString())
                    .SendAsync(Constants.OnUserContribute, new { id = co.ArticleId });

            return co.Id > 0;
        }
        catch (Exception e)
        {
            if (e.InnerException != null && e.InnerException.Message.Contains("IX_"))
            {
                throw new Exception("USER_ALREADY_CONTRIBUTOR");
            }

            throw;
        }
    }

    /// <summary>
    /// Lets the article owner, or a committee member or higher, set a contribution to PENDING,
    /// APPROVED or REJECTED.
    /// </summary>
    public async Task<bool> UpdateContributionStatus(UserIdentity user, long contributionId, UpdateStatusRequest request)
    {
        try
        {
            List<Status> requestStatus = new List<Status>
            {
                Status.PENDING, Status.APPROVED, Status.REJECTED
            };
            // A name outside the Status enum throws ArgumentException from Enum.Parse instead of
            // INVALID_STATUS; a valid name outside the three allowed values gives INVALID_STATUS.
            if (!requestStatus.Contains((Status)Enum.Parse(typeof(Status), request.Status)))
            {
                throw new Exception("INVALID_STATUS");
            }

            var contribution = await _uow.ContributorRepository.GetByIdAsync(contributionId);
            if (contribution == null)
            {
                throw new Exception("CONTRIBUTOR_REQUEST_NOT_FOUND");
            }

            // The check is against the owner of the contribution's article, not the contributor.
            if (!contribution.Article.OwnerId.Equals(user.UserId))
            {
                if (user.Role < Role.SCIENTIFICCOMMITTEE)
                {
                    throw new UnauthorizedAccessException("UNAUTHORIZED");
                }
            }

            contribution.Status = (Status)Enum.Parse(typeof(Status), request.Status);
            contribution.UpdatedAt = DateTime.UtcNow;
            bool isUpdated = _uow.ContributorRepository.Update(contribution);
            _uow.Complete();

            return isUpdated;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns every theme, mapped to DTOs.
    /// </summary>
    public async Task<IEnumerable<ThemeDto>> GetAllThemes()
    {
        var themes = await _uow.ThemeRepository.GetAll();

        return themes.ToThemeDto();
    }

    /// <summary>
    /// Moves an article to a new status, with rules that depend on the caller's role. Publishing or
    /// finishing promotes the draft content. When the status really changes, the owner is notified
    /// of APPROVED or REJECTED, followers are notified of APPROVED or PUBLISHED, and USER clients
    /// get OnArticleStatusChange.
    /// </summary>
    public async Task<bool> UpdateStatus(UserIdentity user, long id, UpdateStatusRequest request)
    {
        var article = await _uow.ArticleRepository.GetById(id);
        if (article == null)
        {
            throw new Exception("PROJECT_NOT_FOUND");
        }

        //vérifier
        var status = (Status)Enum.Parse(typeof(Status), request.Status);
        // A DRAFT request is accepted without any change or notification.
        if (status.Equals(Status.DRAFT))
        {
            return true;
        }

        // Verifier que il ne veux pas changer le statut de déjà traité 
        bool statusHasBeenChanged = !request.Status.Equals(article.Status.ToString());

        //verifier que il est novice ou moderateur
        if (user.Role < Role.SCIENTIFICCOMMITTEE)
        {
            //verifier qu'il est l'auteur du projet
            if (!article.OwnerId.Equals(user.UserId))
            {
                throw new UnauthorizedAccessException("NOT_AUTHORIZED");
            }

            //verifier que il ne veut pas changer le statut a approuvé ou rejeté
            if (status.Equals(Status.APPROVED) || status.Equals(Status.REJECTED))
            {
                throw new UnauthorizedAccessException("NOT_AUTHORIZED");
            }

            //verifier qu'il ne veut pas changer le statut si le status du projet est déjà approuvé, publié ou terminé
            if (article.Status != Status.APPROVED && article.Status != Status.DRAFT && article.Status != Status.PUBLISHED && article.Status != Status.FINISHED)
            {
                if (status > Status.APPROVED)
                {
                    throw new UnauthorizedAccessException("NOT_AUTHORIZED");
                }
            }
        }


        // Draft text and cover win only when set, so an article never edited as a draft keeps its
        // live values; the draft fields themselves are not cleared here.
        if (status.Equals(Status.PUBLISHED) || status.Equals(Status.FINISHED))
        {
            article.Title = article.TitleDraft ?? article.Title;
            article.Description = article.DescriptionDraft ?? article.Description;
            article.CoverImage = article.CoverImageDraft ?? article.CoverImage;
            var documentsDraft = article.ArticleDocuments.Where(a => a.Type.Equals(DocumentType.ARTICLESOURCEDRAFT)).ToList();
            var currentDocuments = article.ArticleDocuments.Where(a => a.Type.Equals(DocumentType.ARTICLESOURCE)).ToList();
            if (documentsDraft.Any())
            {
                _uow.DocumentRepository.DeleteRange(currentDocuments);
                foreach (var doc in documentsDraft)
                {
                    doc.Type = DocumentType.ARTICLESOURCE;
                }
                _uow.DocumentRepository.UpdateRange(documentsDraft);
            }
        }

        //changement du statut
        article.Status = (Status)Enum.Parse(typeof(Status), request.Status);
        // The new status is staged together with any promoted content and committed by the
        // Complete below.
        var ok = _uow.ArticleRepository.Update(article);


        _uow.Complete();

        // traitement à faire pour l'envoi des mails
        // Si le statut a bien changé
        if (ok && statusHasBeenChanged)
        {
            //notifier l'auteur du projet pour approbation
            NotificationType notifType = NotificationType.NONE;
            // Status names are compared case-sensitively, the same way Enum.Parse above accepted
            // them, so only exact APPROVED or REJECTED requests produce an owner notice.
            if (request.Status.Equals(Status.APPROVED.ToString()))
            {
                notifType = NotificationType.PROJECT_VALIDATED;
            }
            else if (request.Status.Equals(Status.REJECTED.ToString()))
            {
                notifType = NotificationType.PROJECT_REJECTED;
            }

            // NONE means no owner mail or owner notification, for example on PUBLISHED or
            // FINISHED.
            if (!notifType.Equals(NotificationType.NONE))
            {
                //notification par mail
                var projectMailContent = _mailingService.CreateMailContent(article, notifType, true);
                await _mailingService.InsertNewMail(new ScheduledMailCreateRequest
                {
                    Subject = projectMailContent.Subject,
                    Content = projectMailContent.Content,
                    NameSender = _appSettings.MailSettings.DisplayName,
                    EmailSender = _appSettings.MailSettings.EmailNoReply,
                    EmailReceivers = article.Owner.Email
                });
                //Notification
                var notifContent = _mailingService.CreateNotifContent(article, notifType);
                await _notificationService.Save(new CreateNotificationRequest
                {
                    Subject = notifContent.Subject,
                    Content = notifContent.Content,
                    Category = NotificationCategory.PROJECT,
                    ArticleId = article.Id,
                    ReceiverId = article.OwnerId,
                    SenderId = user.UserId
                });
            }

            //Envoyer les notifications à tous les followers si le projet est approuvé ou publié
            if (status.Equals(Status.APPROVED) || status.Equals(Status.PUBLISHED))
            {
                // Unlike Update, both APPROVED and PUBLISHED send NEW_PUBLISH_ARTICLE here.
                var notifPublishContent = _mailingService.CreateNotifContent(article, NotificationType.NEW_PUBLISH_ARTICLE);

                var followers = await _uow.FollowerRepository.FindByWhereAsync(u => u.ArticleId.Equals(article.Id));
                await _notificationService.SaveRange(followers.Select(receiver => new CreateNotificationRequest
                {
                    Subject = notifPublishContent.Subject,
                    Content = notifPublishContent.Content,
                    Category = NotificationCategory.PROJECT,
                    ArticleId = article.Id,
                    ReceiverId = receiver.UserId,
                    SenderId = article.OwnerId
                }).ToList());
            }

            // Pushed only when the requested name differs from the previous status and the update
            // succeeded.
            await _hubContext.Clients.Group(Role.USER.ToString())
                   .SendAsync(Constants.OnArticleStatusChange, new { id = article.Id });
        }


        return ok;
    }

    /// <summary>
    /// Files a report against a comment (isComment true) or an annotation item (false), using the
    /// same id parameter for either. It then notifies the owner of the related article and pushes
    /// OnArticleOwnerSignal to the MODERATOR group.
    /// </summary>
    public async Task<bool> SignalCommentOrAnnotation(UserIdentity user, long id, CreateSignalementRequest request, bool isComment = true)
    {
        try
        {
            Signalement signal = new Signalement
            {
                AutreRaison = request.AutreRaison,
                RaisonSignalement = (ReportingReason)Enum.Parse(typeof(ReportingReason), request.Raison),
                UserId = user.UserId,
                Statut = ReportingStatus.PENDING
            };
            // Exactly one of CommentId and AnnotationItemId is set; DeleteSignal and
            // ApproveOrRejectSignalement pick the article path based on which one is set.
            if (isComment)
            {
                signal.CommentId = id;
            }
            else
            {
                signal.AnnotationItemId = id;
            }

            var response = await _uow.SignalementRepository.InsertAsync(signal);
            _uow.Complete();

            // LoadData must run after the commit so that the Comment or AnnotationItem chain up to
            // the article is available below.
            _uow.SignalementRepository.LoadData(response);

            long articleId = 0;
            string receiverId = null;
            if (isComment)
            {
                articleId = response.Comment.ArticleId;
                receiverId = response.Comment.Article.OwnerId;
            }
            else
            {
                articleId = response.AnnotationItem.Annotation.ArticleId;
                receiverId = response.AnnotationItem.Annotation.Article.OwnerId;
            }

            //notifier l'auteur de l'article
            var notifContent = _mailingService.CreateNotifContent(signal, NotificationType.SIGNALEMENT_REQUEST);
            // The article is fetched again by id and its OwnerId becomes the receiver.
            var article = await _uow.ArticleRepository.GetAsync(articleId);
            await _notificationService.Save(new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INTERATION,
                ArticleId = articleId,
                SenderId = user.UserId,
                ReceiverId = article.OwnerId
            });

            //hub : notifier les modérateurs
            await _hubContext.Clients.Group(Role.MODERATOR.ToString())
                .SendAsync(Constants.OnArticleOwnerSignal, new { id = articleId });

            return response.Id > 0;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Settles a PENDING report as approved or rejected, notifies the user who filed it, and pushes
    /// OnSignalStatusChange; a report can be settled only once.
    /// </summary>
    public async Task<bool> ApproveOrRejectSignalement(UserIdentity user, long idSignalement, bool approve = true)
    {
        try
        {
            var signalement = await _uow.SignalementRepository.GetAsync(idSignalement);

            if (signalement == null)
            {
                throw new Exception("REPORT_NOT_FOUND");
            }

            if (signalement.Statut != ReportingStatus.PENDING)
            {
                throw new Exception("REPORT_ALREADY_PROCESSED");
            }

            // The initial value is overwritten in both branches below.
            var notType = NotificationType.SIGNALEMENT_APPROVED;
            if (approve)
            {
                signalement.Statut = ReportingStatus.APPROVED;
                notType = NotificationType.SIGNALEMENT_APPROVED;
            }
            else
            {
                signalement.Statut = ReportingStatus.REJECTED;
                notType = NotificationType.SIGNALEMENT_REJECTED;
            }

            signalement.UpdatedAt = DateTime.UtcNow;

            bool ok = _uow.SignalementRepository.Update(signalement);
            _uow.Complete();

            _uow.SignalementRepository.LoadData(signalement);

            long articleId = 0;
            // A report with a CommentId is traced to its article through the comment, and any
            // other report through its annotation item's annotation.
            if (signalement.CommentId != null)
            {
                articleId = signalement.Comment.ArticleId;
            }
            else
            {
                articleId = signalement.AnnotationItem.Annotation.ArticleId;
            }

            // The reporter is notified only when the update succeeded.
            if (ok)
            {
                //notifier le novice pour le résultat du signalement
                var notifContent = _mailingService.CreateNotifContent(signalement, notType);
                await _notificationService.Save(new CreateNotificationRequest
                {
                    Subject = notifContent.Subject,
                    Content = notifContent.Content,
                    Category = NotificationCategory.INTERATION,
                    ArticleId = articleId,
                    SenderId = user.UserId,
                    ReceiverId = signalement.UserId
                });

                //hub : notifier l'utilisateur pour approuver les signalements, activité du signal ou du message de commentaire
                await _hubContext.Clients.Group(Role.USER.ToString())
                    .SendAsync(Constants.OnSignalStatusChange, new { id = articleId });
            }


            return ok;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Paging and filtering are delegated to the repository with the caller's identity.
    /// </summary>
    public async Task<PaginationResult<ContributorLightDto>> GetAllContribution(UserIdentity user, ListContributionRequest request)
    {
        var response = await _uow.ContributorRepository.GetAllAsync(user, request);
        return response.ToContributorLightDto();
    }

    public async Task<ContributorDto> GetContribution(UserIdentity userIdentity, long id)
    {
        var contribute = await _uow.ContributorRepository.GetByIdAsync(id);
        return contribute.ToContributorDto();
    }

    /// <summary>
    /// Keeps one reaction row per user and comment, using DeletedAt to mean "no reaction".
    /// Repeating the same choice clears it (like, then like again: removed). Choosing the other
    /// button switches it (like, then dislike). Reacting after a clear revives the row with the new
    /// choice.
    /// </summary>
    public async Task<bool> LikeOrDislikeCommentaire(UserIdentity user, long comId, bool like = true)
    {
        var react = await _uow.LikeCommentaireRepository.FindByConditionAsync(a => a.UserId == user.UserId && a.CommentId == comId);
        bool isCreatedOrUpdated = false;
        if (react == null)
        {
            //Cas d'un 1ère fois
            react = await _uow.LikeCommentaireRepository.InsertAsync(new LikeCommentaire
            {
                UserId = user.UserId,
                CommentId = comId,
                Like = like
            });
        }
        else
        {
            //Cas où user avait déjà réagit 
            if (react.DeletedAt != null)
            {
                react.Like = like;
                react.DeletedAt = null;
            }
            else
            {
                if (react.Like == like)
                {
                    // A second click on the same button soft-deletes the row instead of removing
                    // it.
                    react.DeletedAt = DateTime.UtcNow; //Cas où user clique sur le même bouton deux fois de suite
                }
                else
                {
                    //cas où un user clique sur un autre bouton aprés avoir cliqué sur un qui ne correspond pas à son choix 
                    react.Like = like;
                }
            }
            react.UpdatedAt = DateTime.UtcNow;
            isCreatedOrUpdated = _uow.LikeCommentaireRepository.Update(react);
        }

        _uow.Complete();
        // After the commit, any reaction with an id counts as success, including a row that was
        // just cleared.
        if (react != null && react.Id > 0)
        {
            isCreatedOrUpdated = true;
        }

        // The push carries no payload, so clients cannot tell which comment changed.
        await _hubContext.Clients.Group(Role.USER.ToString()).SendAsync(Constants.OnUserReactOnComment);

        return isCreatedOrUpdated;
    }

    /// <summary>
    /// Records a committee member's vote within seven days of the article's creation, capped at
    /// NbMaximumVotant votes. The vote that fills the last slot also decides the article's status
    /// by majority.
    /// </summary>
    public async Task<bool> VoteProject(UserIdentity user, long articleId, bool aproved, string comment)
    {
        if (user.Role < Role.SCIENTIFICCOMMITTEE)
        {
            throw new UnauthorizedAccessException("NOT_AUTHORIZED");
        }

        var article = await _uow.ArticleRepository.GetArticleVote(articleId);

        if (article == null)
        {
            throw new Exception("ARTICLE_NOT_FOUND");
        }

        // The window runs from CreatedAt, not from submission time or any status change: at
        // exactly 7 days the vote is refused.
        var elapsedTime = DateTime.UtcNow - article.CreatedAt;
        if (elapsedTime >= TimeSpan.FromDays(7))
        {
            throw new Exception("VOTE_ALREADY_CLOSED");
        }

        // verification limite du nombre de vote
        int nbGoodVote = _appSettings.NbMaximumVotant - 1;
        bool isDone = false;
        // With NbMaximumVotant 5, nbGoodVote is 4, so a vote is accepted while at most 4 exist;
        // the vote that arrives when 4 exist is the fifth and triggers the decision. Once 5 exist,
        // NUMBER_VOTES_REACHED is thrown before the duplicate check.
        if (article.Votes.Count() <= nbGoodVote)
        {
            // Cas où on aura le nombre max de vote, il faut changer le statut
            bool changeArticleStatus = article.Votes.Count() == nbGoodVote;

            // One vote per committee member; a repeat is rejected before anything is inserted.
            if (article.Votes.Select(x => x.UserId).Contains(user.UserId))
            {
                throw new Exception("USER_VOTE_ALREADY_DONE");
            }
            // Save la reaction du user (comité scientifique)
            Vote reaction = new()
            {
                UserId = user.UserId,
                ArticleId = articleId,
                IsAproved = aproved,
                Comment = comment
            };

            reaction = await _uow.VoteRepository.InsertAsync(reaction);
            _uow.Complete();

            if (reaction.Id > 0)
            {
                isDone = true;
                //Envoyer le voting en time reel au comite scientifique et à l'auteur du projet
                await _hubContext.Clients.Group(Role.SCIENTIFICCOMMITTEE.ToString())
                    .SendAsync(Constants.OnVoting, new { id = article.Id });

                // FirstOrDefault yields a default pair with a null Key when the owner has no live
                // connection, which skips the direct push; only the first matching connection is
                // targeted.
                var suser = _socketService.Sockets.FirstOrDefault(s => s.Value == article.OwnerId);
                if (suser.Key != null)
                {
                    await _hubContext.Clients.Client(suser.Key)
                        .SendAsync(Constants.OnVoting, new { id = article.Id });
                }
            }

            if (changeArticleStatus)
            {
                // The article is reloaded so the vote just inserted is counted.
                var aw = await _uow.ArticleRepository.GetArticleVote(articleId);

                int nbTrue = aw.Votes.Where(v => v.IsAproved).Count();
                // Integer division sets the threshold: 5 voters need 5 / 2 + 1 = 3 approvals; 4
                // voters also need 3. Otherwise the article is REJECTED, and isDone becomes the
                // update result.
                bool isAproved = nbTrue >= (_appSettings.NbMaximumVotant / 2) + 1;

                if (isAproved)
                {
                    aw.Status = Status.APPROVED;
                }
                else
                {
                    aw.Status = Status.REJECTED;
                }

                aw.UpdatedAt = DateTime.UtcNow;
                isDone = _uow.ArticleRepository.Update(aw);
                _uow.Complete();
            }
        }
        else
        {
            throw new Exception("NUMBER_VOTES_REACHED");
        }

        return isDone;
    }

    /// <summary>
    /// Scheduled job: for each article the repository returns as created seven or more days ago, it
    /// sets APPROVED or REJECTED from the votes cast and commits all of them once at the end.
    /// </summary>
    public async Task UpdateProjectStatusAfter7Days()
    {
        var articles = await _uow.ArticleRepository.ArticlesCreesIlYa7JoursOuPlus();
        // Mettre à jour le statut de l'article après 7 jours
        foreach (var article in articles)
        {
            var nbTrue = article.Votes.Where(v => v.IsAproved).Count();
            var nbFalse = article.Votes.Where(v => !v.IsAproved).Count();

            // Ties and zero votes approve: 2 against 2, or 0 against 0, gives APPROVED. This rule
            // is a simple comparison, unlike the absolute majority in VoteProject.
            if (nbTrue >= nbFalse)
            {
                article.Status = Status.APPROVED;
            }
            else article.Status = Status.REJECTED;

            article.UpdatedAt = DateTime.UtcNow;
            _uow.ArticleRepository.Update(article);
        }

        _uow.Complete();
    }

    /// <summary>
    /// Soft-deletes a comment. Permission is tied to the article owner or to roles from
    /// SCIENTIFICCOMMITTEE up, not to the comment's author.
    /// </summary>
    public async Task<bool> DeleteComment(UserIdentity user, long id)
    {
        var comment = await _uow.CommentRepository.GetById(id);

        if (comment == null)
        {
            throw new Exception("COMMENT_NOT_FOUND");
        }

        if (comment.Article.OwnerId != user.UserId)
        {
            if (user.Role < Role.SCIENTIFICCOMMITTEE)
            {
                throw new UnauthorizedAccessException("UNAUTHORIZED");
            }
        }

        comment.DeletedAt = DateTime.UtcNow;
        var response = _uow.CommentRepository.Update(comment);
        _uow.Complete();

        return response;
    }

    /// <summary>
    /// Removes a report with a repository Delete rather than by setting DeletedAt; allowed for the
    /// owner of the related article or for roles from SCIENTIFICCOMMITTEE up.
    /// </summary>
    public async Task<bool> DeleteSignal(UserIdentity user, long idSignal)
    {
        var signal = await _uow.SignalementRepository.GetById(idSignal);

        if (signal == null)
        {
            throw new Exception("SIGNAL_NOT_FOUND");
        }

        // When the report has no loaded comment, the owner is taken from the annotation item's
        // article instead.
        if ((signal.Comment?.Article ?? signal.AnnotationItem.Annotation.Article).OwnerId != user.UserId)
        {
            if (user.Role < Role.SCIENTIFICCOMMITTEE)
            {
                throw new UnauthorizedAccessException("UNAUTHORIZED");
            }
        }

        var response = _uow.SignalementRepository.Delete(signal);
        _uow.Complete();

        return response;
    }

    /// <summary>
    /// Fetches a PaymentIntent from Stripe and returns it only when its status is "succeeded"; any
    /// other status throws NO_PAYEMNT_INTENT_FOUND, and Stripe errors such as an unknown id
    /// propagate as StripeException.
    /// </summary>
    private async Task<PaymentIntent> CheckPaymentAsync(string paymentIntentId)
    {
        // StripeConfiguration.ApiKey is a static, process-wide setting, so it is set again before
        // each lookup.
        StripeConfiguration.ApiKey = _appSettings.PaymentSettings.StripeApiKey;
        var service = new PaymentIntentService();

        try
        {
            var paymentIntent = await service.GetAsync(paymentIntentId);
            if (paymentIntent.Status == "succeeded")
            {
                return paymentIntent;
            }

            throw new Exception("NO_PAYEMNT_INTENT_FOUND");
        }
        catch (StripeException)
        {
            throw;
        }
    }

    /// *****************  METHODE POUR LES TACHES SCHEDULERS *******************
    ///verifier les projets qui attend le vote et le delai 7 jours n a pas expiré
    ///notifier les ayant droit au vote pour faire le vote
    public async Task CreateVotingReminderNotification()
    {
        // The repository decides which articles are due for a reminder; receivers are drawn from
        // the non-deleted scientific-committee users loaded once for all articles.
        var articles = await _uow.ArticleRepository.GetAllArticleWhichVotingDelayToRemind();
        var users = await _uow.UserRepository.FindByWhereAsync(u => u.Role.Equals(Role.SCIENTIFICCOMMITTEE) && !u.DeletedAt.HasValue);

        foreach (var article in articles)
        {
            var usersvotant = article.Votes.Select(v => v.User).ToList() ?? new List<User>();
            // Except removes members who already voted, comparing with the default equality
            // comparer of User.
            var receivers = users.Except(usersvotant);

            var receiversEmail = receivers?.Select(u => u.Email).ToList() ?? new List<string>();
            //notifier le comité scientifique par mail
            var mailContent = _mailingService.CreateMailContent(article, NotificationType.VOTING_REMINDER, true);
            await _mailingService.InsertNewMail(new ScheduledMailCreateRequest
            {
                Subject = mailContent.Subject,
                Content = mailContent.Content,
                NameSender = _appSettings.MailSettings.DisplayName,
                EmailSender = _appSettings.MailSettings.EmailNoReply,
                EmailReceivers = string.Join(",", receivers.Select(u => u.Email).ToList())
            });
            //notifier 
            var notifContent = _mailingService.CreateNotifContent(article, NotificationType.VOTING_REMINDER);
            await _notificationService.SaveRange(receivers.Select(r => new CreateNotificationRequest
            {
                Subject = notifContent.Subject,
                Content = notifContent.Content,
                Category = NotificationCategory.INFORMATION,
                ArticleId = article.Id,
                ReceiverId = r.UserId
            }).ToList());

            // The flag is set and committed article by article inside the loop, so if a later
            // article throws, the earlier ones stay marked as reminded.
            article.RemindVotingSent = true;
            _uow.ArticleRepository.Update(article);
            _uow.Complete();
        }
    }
}

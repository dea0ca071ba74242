/*
 * Builds the subject and text of outgoing mails and in-app notifications, and queues mails in the
 * database for later sending. InsertNewMail stores a ScheduledMail with status INPROGRESS and a
 * computed send date. CreateMailContent and CreateNotifContent pick translation keys from the
 * runtime type of the given object and the notification type. They then fill placeholders such as
 * {title}, {mailcontent}, {article.title} and {CTALink} by plain string replacement.
 * CreateOtpContent and CreateNewUserMailContent fill the template without a call-to-action for two
 * fixed cases.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Com.Brimedor.Services.Impls
{
    public class MailingService : IMailingService
    {
        private readonly AppSettings _appSettings;
        private readonly UnitOfWork _uow;
        public MailingService(IOptions<AppSettings> options,
            UnitOfWork uow)
        {
            _appSettings = options.Value;
            _uow = uow;
        }

        public async Task<ScheduledMail> InsertNewMail(ScheduledMailCreateRequest request)
        {
            // NameSender falls back to the configured display name when the request gives none. A
            // positive Delay counts in days, so Delay 3 schedules the mail three days after the
            // current UTC time. A Delay of zero or less uses Constants.DEFAULT_SENDING_MAIL_DELAY
            // seconds instead.
            var record = await _uow.ScheduledMailRepository.InsertAsync(new ScheduledMail
            {
                Subject = request.Subject,
                Content = request.Content,
                EmailSender = request.EmailSender,
                NameSender = request.NameSender ?? _appSettings.MailSettings.DisplayName,
                EmailReceivers = request.EmailReceivers,
                Attachment = request.Attachment,
                Status = MailStatus.INPROGRESS,
                ScheduledSendDate = request.Delay > 0 ? DateTime.UtcNow.AddDays(request.Delay) : DateTime.UtcNow.AddSeconds(Constants.DEFAULT_SENDING_MAIL_DELAY)
            });
            // Complete commits the insert, so the record handed back has already been saved.
            _uow.Complete();
            return record;
        }

        /// <summary>
        /// Returns the mail subject and HTML body for one notification. withCta picks the template
        /// with or without a call-to-action button; both are read from disk on every call. T is
        /// only tested with 'is', so dispatch follows the runtime type of obj. A null obj fails
        /// every test and ends in the ArgumentException below.
        /// </summary>
        public MailContentDto CreateMailContent<T>(T obj, NotificationType notificationType, bool withCta = false)
        {

            var mailContent = System.IO.File.ReadAllText(withCta ? "./Templates/MailWithCTA.html" : ("./Templates/MailWithoutCTA.html"));

            // Save current translations in dictionary
            var currentTranslateContent = ResourceHelper.GetTranslation(Constants.DEFAULT_LANGUAGE);

            // Subject stays empty when obj has a handled type but notificationType matches none of
            // its branches. mailContent then still holds the raw template placeholders.
            var subject = string.Empty;

            // All Article branches fill the same set of placeholders with different keys. {front}
            // in the CTA link is left unreplaced here, unlike the sign-up and reset branches.
            // PrepareMail replaces {front} in any content it wraps.
            if (obj is Article)
            {
                // The type test above guarantees this cast gives a non-null Article.
                var article = obj as Article;

                if (notificationType.Equals(NotificationType.SUPPORT_FUNDING))
                {
                    //replace title
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_article_fund_participate_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_article_fund_participate_content"])
                                             .Replace("{article.title}", article.Title ?? "")
                                             .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/article/" + $"{article.Id}");

                    // The translated title itself may contain {article.title}, so the subject gets
                    // the article name replaced in separately. A null Title becomes an empty
                    // string.
                    subject = currentTranslateContent["mail_article_fund_participate_title"].Replace("{article.title}", article.Title ?? "");
                }
                else if (notificationType.Equals(NotificationType.PROJECT_SUBMISSION))
                {
                    // A submission mail uses the same layout as the funding mail, with the
                    // project-submitted keys.
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_project_submitted_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_project_submitted_content"])
                                             .Replace("{article.title}", article.Title ?? "")
                                              .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/article/" + $"{article.Id}");

                    subject = currentTranslateContent["mail_project_submitted_title"].Replace("{article.title}", article.Title ?? "");
                }
                else if (notificationType.Equals(NotificationType.PROJECT_VALIDATED))
                {
                    // The validated, rejected and reminder cases also fill {article.owner} as
                    // first name, a space and last name. Article.Owner must be loaded before this
                    // call.
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_project_valid_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_project_valid_content"])
                                             .Replace("{article.title}", article.Title ?? "")
                                             .Replace("{article.owner}", article.Owner!.Firstname + ' ' + article.Owner.Lastname)
                                             .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/article/" + $"{article.Id}");

                    subject = currentTranslateContent["mail_project_valid_title"].Replace("{article.title}", article.Title ?? "");
                }
                else if (notificationType.Equals(NotificationType.PROJECT_REJECTED))
                {
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_project_invalid_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_project_invalid_content"])
                                             .Replace("{article.title}", article.Title ?? "")
                                             .Replace("{article.owner}", article.Owner!.Firstname + ' ' + article.Owner.Lastname)
                                             .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/article/" + $"{article.Id}");

                    subject = currentTranslateContent["mail_project_invalid_title"].Replace("{article.title}", article.Title ?? "");
                }
                else if (notificationType.Equals(NotificationType.VOTING_REMINDER))
                {
                    // {enddate} is two days after the current UTC date, formatted dd/MM/yyyy. It
                    // does not depend on any article field.
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_voting_reminder_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_voting_reminder_content"])
                                             .Replace("{article.title}", article.Title ?? "")
                                             .Replace("{article.owner}", article.Owner!.Firstname + ' ' + article.Owner.Lastname)
                                             .Replace("{enddate}", DateTime.UtcNow.AddDays(2).ToString("dd/MM/yyyy") ?? "")
                                             .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/article/" + $"{article.Id}");

                    // Like the other Article cases, the reminder subject carries the article title
                    // through the {article.title} placeholder.
                    subject = currentTranslateContent["mail_voting_reminder_title"].Replace("{article.title}", article.Title ?? "");
                }
            }
            else if (obj is Contributor)
            {
                // Contributor needs its Article loaded for the title. The CTA link uses ArticleId
                // from the contributor itself.
                var contributor = obj as Contributor;
                if (notificationType.Equals(NotificationType.ARTICLE_CONTRIBUTOR_REQUEST))
                {
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_article_contribution_request_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_article_contribution_request_content"])
                                             .Replace("{article.title}", contributor.Article!.Title ?? "")
                                             .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/article/" + $"{contributor.ArticleId}");

                    // This subject is the raw translated title, with no {article.title}
                    // replacement, unlike the Article subjects.
                    subject = currentTranslateContent["mail_article_contribution_request_title"];
                }
            }else if (obj is UserConnected)
            {
                var user = obj as UserConnected;
                if (notificationType.Equals(NotificationType.USER_SIGN_UP))
                {
                    // The activation link carries the user's AccessToken as the token query value.
                    // {front} is replaced here with FrontUrl, so the returned body already holds
                    // absolute links.
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_sign_up_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_sign_up_content"])
                                             .Replace("{CTAName}", currentTranslateContent["see_more"])
                                             .Replace("{CTALink}", "{front}/activate_account?token=" + user!.AccessToken)
                                             .Replace("{front}", _appSettings.FrontUrl);
                    subject = currentTranslateContent["mail_sign_up_title"];
                }
            }
            else if (obj is PasswordResetToken)
            {
                var resetTokenObj = obj as PasswordResetToken;
                if (notificationType.Equals(NotificationType.USER_RESET_PASSWORD))
                {
                    // The reset link carries PasswordResetToken.Token. The button label comes from
                    // its own translation key instead of see_more.
                    mailContent = mailContent.Replace("{title}", currentTranslateContent["mail_reset_password_title"])
                                             .Replace("{mailcontent}", currentTranslateContent["mail_reset_password_content"])
                                             .Replace("{CTAName}", currentTranslateContent["mail_reset_password_cta_name"])
                                             .Replace("{CTALink}", "{front}/reset_password?token=" + resetTokenObj!.Token)
                                             .Replace("{front}", _appSettings.FrontUrl);
                    subject = currentTranslateContent["mail_reset_password_title"];
                }
            }
            else
            {
                // Any other runtime type, including null, is rejected here, before any content is
                // returned.
                throw new ArgumentException("Invalid type");
            }

            // The subject is passed through StripHTML and RemoveSpecialCharacters, while the body
            // keeps its HTML markup.
            return new MailContentDto { Subject = subject.StripHTML().RemoveSpecialCharacters(), Content = mailContent };
        }

        /// <summary>
        /// Returns the subject and plain text for an in-app notification, dispatching on obj's
        /// runtime type and notificationType in the same way as CreateMailContent. The content
        /// comes straight from a translation entry rather than an HTML template.
        /// </summary>
        public NotifContentDto CreateNotifContent<T>(T obj, NotificationType notificationType)
        {
            // Save current translations in dictionary
            var currentTranslateContent = ResourceHelper.GetTranslation(Constants.DEFAULT_LANGUAGE);

            // Both strings start empty and stay empty when a handled type meets a notification
            // type it has no branch for.
            var notifContent = string.Empty;
            var subject = string.Empty;

            if (obj is Article)
            {
                var article = obj as Article;
                // The submitted notice names the article and its owner, so Article.Owner must be
                // loaded.
                if (notificationType.Equals(NotificationType.PROJECT_SUBMISSION))
                {
                    notifContent = currentTranslateContent["notif_project_submitted_content"];
                    notifContent = notifContent.Replace("{article.title}", article!.Title ?? "")
                                               .Replace("{article.owner}", article.Owner!.Firstname + ' ' + article.Owner.Lastname);

                    subject = currentTranslateContent["notif_project_submitted_title"];
                }
                else if (notificationType.Equals(NotificationType.PROJECT_VALIDATED))
                {
                    // Validated and rejected notices link to the article through {article.url}.
                    // Here the link keeps {front} until the final replacement at the end of the
                    // method.
                    notifContent = currentTranslateContent["notif_project_valid_content"];
                    notifContent = notifContent.Replace("{article.title}", article!.Title ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{article.Id}");
                    subject = currentTranslateContent["notif_project_valid_title"];
                }
                else if (notificationType.Equals(NotificationType.PROJECT_REJECTED))
                {
                    notifContent = currentTranslateContent["notif_project_invalid_content"];
                    notifContent = notifContent.Replace("{article.title}", article!.Title ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{article.Id}");
                    subject = currentTranslateContent["notif_project_invalid_title"];
                }
                else if (notificationType.Equals(NotificationType.NEW_PUBLISH_ARTICLE) || notificationType.Equals(NotificationType.NEW_APPROVED_ARTICLE))
                {
                    // Publishing and approval share the same publish keys and produce identical
                    // text.
                    notifContent = currentTranslateContent["notif_project_publish_content"];
                    notifContent = notifContent.Replace("{article.title}", article!.Title ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{article.Id}");
                    subject = currentTranslateContent["notif_project_publish_title"].Replace("{article.title}", article.Title ?? "");
                }
                else if (notificationType.Equals(NotificationType.ARTICLE_FINISHED))
                {
                    notifContent = currentTranslateContent["notif_project_finished_content"];
                    notifContent = notifContent.Replace("{article.title}", article!.Title ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{article.Id}");
                    subject = currentTranslateContent["notif_project_finished_title"].Replace("{article.title}", article.Title ?? "");
                }
                else if (notificationType.Equals(NotificationType.VOTING_REMINDER))
                {
                    // As in the mail version, {enddate} is two days after the current UTC date.
                    notifContent = currentTranslateContent["notif_voting_reminder_content"];
                    notifContent = notifContent.Replace("{article.title}", article!.Title ?? "")
                                               .Replace("{enddate}", DateTime.UtcNow.AddDays(2).ToString("dd/MM/yyyy") ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{article.Id}");
                    subject = currentTranslateContent["notif_voting_reminder_title"].Replace("{article.title}", article.Title ?? "");
                }     
            }
            else if (obj is Supporter)
            {
                // The supporter's Article and User must both be loaded. {fullname} is the
                // supporting user's first and last name.
                var supporter = obj as Supporter;
                if (notificationType.Equals(NotificationType.SUPPORT_FUNDING))
                {
                    notifContent = currentTranslateContent["notif_article_fund_participate_content"];
                    notifContent = notifContent.Replace("{article.title}", supporter!.Article!.Title ?? "")
                                               .Replace("{fullname}", supporter!.User!.Firstname + ' ' + supporter.User.Lastname);
                    subject = currentTranslateContent["notif_article_fund_participate_title"];
                }
            }
            else if (obj is AnnotationItem)
            {
                var annotationItem = obj as AnnotationItem;
                if (notificationType.Equals(NotificationType.ARTICLE_ANNOTATION))
                {
                    // The annotation notice names the annotating user and links to
                    // Annotation.ArticleId, so User and Annotation must be loaded.
                    notifContent = currentTranslateContent["notif_article_annotation_content"];
                    notifContent = notifContent.Replace("{fullname}", annotationItem!.User!.Firstname + ' ' + annotationItem.User.Lastname)
                                               .Replace("{article.url}", "{front}/article/" + $"{annotationItem.Annotation!.ArticleId}");
                    subject = currentTranslateContent["notif_article_annotation_title"];
                }
                else if (notificationType.Equals(NotificationType.ANNOTATION_APPROVED))
                {
                    // Approved and rejected notices read Annotation.Article.Title, so the
                    // annotation's Article must also be loaded.
                    notifContent = currentTranslateContent["notif_article_annotation_approved_title"];
                    notifContent = notifContent.Replace("{article.title}", annotationItem!.Annotation!.Article!.Title ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{annotationItem.Annotation.ArticleId}");
                    subject = currentTranslateContent["notif_article_annotation_approved_comment"];
                }
                else if (notificationType.Equals(NotificationType.ANNOTATION_REJECTED))
                {
                    notifContent = currentTranslateContent["notif_article_annotation_rejected_title"];
                    notifContent = notifContent.Replace("{article.title}", annotationItem!.Annotation!.Article!.Title ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{annotationItem.Annotation.ArticleId}");
                    subject = currentTranslateContent["notif_article_annotation_rejected_content"];
                }
                
            }
            else if (obj is Contributor)
            {
                var contributor = obj as Contributor;
                if (notificationType.Equals(NotificationType.ARTICLE_CONTRIBUTOR_REQUEST))
                {
                    // Here {fullname} comes from Contributor.Fullname, with null replaced by an
                    // empty string. In the mail version this placeholder is not filled.
                    notifContent = currentTranslateContent["notif_article_contribution_request_content"];
                    notifContent = notifContent.Replace("{article.title}", contributor!.Article!.Title ?? "")
                                               .Replace("{fullname}", contributor!.Fullname ?? "")
                                               .Replace("{article.url}", "{front}/article/" + $"{contributor.ArticleId}");
                    subject = currentTranslateContent["notif_article_contribution_request_title"];
                }
            }
            else if (obj is Signalement)
            {
                // The Signalement branches do not read obj. Their subject and content come from
                // translations alone.
                if (notificationType.Equals(NotificationType.SIGNALEMENT_REQUEST))
                {
                    notifContent = currentTranslateContent["notif_signalement_request_content"];
                    subject = currentTranslateContent["notif_signalement_request_title"];
                }
                else if (notificationType.Equals(NotificationType.SIGNALEMENT_APPROVED))
                {
                    notifContent = currentTranslateContent["notif_signalement_approved_content"];
                    subject = currentTranslateContent["notif_signalement_approved_title"];
                }
                else if (notificationType.Equals(NotificationType.SIGNALEMENT_REJECTED))
                {
                    notifContent = currentTranslateContent["notif_signalement_rejected_content"];
                    subject = currentTranslateContent["notif_signalement_rejected_title"];
                }
            }
            else if (obj is Comment)
            {
                var comment = obj as Comment;
                if (notificationType.Equals(NotificationType.NEW_ARTICLE_COMMENT))
                {
                    // A new-comment notice names the commenting user, links to the comment's
                    // ArticleId and shows the article title, so User and Article must be loaded.
                    notifContent = currentTranslateContent["notif_article_comment_content"].Replace("{fullname}", comment!.User!.Firstname + ' ' + comment.User.Lastname)
                                            .Replace("{article.url}", "{front}/article/" + $"{comment.ArticleId}")
                                            .Replace("{article.title}", comment.Article!.Title ?? "");
                    subject = currentTranslateContent["notif_article_comment_title"];
                }
            }
            else
            {
                // Unsupported or null objects are rejected with the same ArgumentException as in
                // CreateMailContent.
                throw new ArgumentException("Invalid type");
            }


            // Paragraph tags are removed from the content and every {front} is replaced with
            // FrontUrl. The links built in each branch thereby become full URLs, so
            // "{front}/article/7" becomes FrontUrl followed by "/article/7".
            return new NotifContentDto 
            { 
                Subject = subject.StripHTML().RemoveSpecialCharacters(), 
                Content = notifContent.RemovePTags().Replace("{front}", _appSettings.FrontUrl) 
            };
        }

        /// <summary>
        /// {otp} is replaced after {mailcontent}, so a {otp} placeholder in the translated content
        /// receives the code. The translation is requested with a null language instead of the
        /// default constant. The subject is returned without the HTML and special-character
        /// stripping used elsewhere.
        /// </summary>
        public MailContentDto CreateOtpContent(string otp)
        {
            //prepare mail content
            var mailContent = System.IO.File.ReadAllText("./Templates/MailWithoutCTA.html");
            var currentTranslateContent = ResourceHelper.GetTranslation(null);


            mailContent = mailContent.Replace("{title}", currentTranslateContent["otp_code_notif_title"])
                                     .Replace("{mailcontent}", currentTranslateContent["otp_code_notif_content"])
                                     .Replace("{otp}", otp);
          

            return new MailContentDto { Subject = currentTranslateContent["otp_code_notif_title"], Content = mailContent };
        }

        /// <summary>
        /// {fullname} is filled in both the body and the subject. In the body it is replaced after
        /// {mailcontent}, so a name placeholder inside the translated welcome text is covered as
        /// well.
        /// </summary>
        public MailContentDto CreateNewUserMailContent(Domains.Entities.User user)
        {
            //prepare mail content
            var mailContent = System.IO.File.ReadAllText("./Templates/MailWithoutCTA.html");
            var currentTranslateContent = ResourceHelper.GetTranslation(null);


            mailContent = mailContent.Replace("{title}", currentTranslateContent["new_user_welcome_title"])
                                     .Replace("{mailcontent}", currentTranslateContent["new_user_welcome_content"])
                                     .Replace("{fullname}", user.Firstname + ' ' + user.Lastname);


            return new MailContentDto { Subject = currentTranslateContent["new_user_welcome_title"].Replace("{fullname}", user.Firstname + ' ' + user.Lastname), Content = mailContent };
        }
    }
}

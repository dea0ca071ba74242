/*
 * Turns ScheduledMail records into HTML emails and sends them over SMTP with MailKit.
 * BulkSendMails selects due, unsent mails and walks them one by one. For each mail, SendMail
 * copies the record into a create request and PrepareMail builds the MimeMessage from the shared
 * wrapper, header and footer templates plus the logo. SendEmailAsync then delivers the message.
 * Each mail's outcome is written back to its record and committed before the next mail is handled.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Models.Request;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using MailKit.Net.Smtp;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MimeKit;
using MimeKit.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Com.Brimedor.Services.Impls
{
    public class MailFactoryService : IMailFactoryService
    {
        private readonly AppSettings _appSettings;
        private readonly UnitOfWork _uow;
        public MailFactoryService(IOptions<AppSettings> options,
            UnitOfWork uow)
        {
            _appSettings = options.Value;
            _uow = uow;
        }
        // send a scheduled mail
        private async Task<bool> SendMail(ScheduledMail mail)
        {
            var request = new ScheduledMailCreateRequest
            {
                EmailReceivers = mail.EmailReceivers,
                EmailSender = mail.EmailSender,
                NameSender = mail.NameSender,
                Content = mail.Content,
                Subject = mail.Subject,
                Attachment = mail.Attachment
            };

            // SendEmailAsync only returns true or throws, so a failed send reaches the caller as
            // an exception, not as false.
            var result = await SendEmailAsync(PrepareMail(request));
            return result;
        }

        private async Task<bool> SendEmailAsync(MimeMessage message)
        {
            using (var client = new SmtpClient())
            {
                try
                {
                    // The third argument asks MailKit to use SSL on connect. Errors from connect,
                    // authenticate or send are rethrown after the finally block disconnects the
                    // client.
                    await client.ConnectAsync(_appSettings.MailSettings.Host, _appSettings.MailSettings.Port, true);
                    // Removing XOAUTH2 from the offered mechanisms keeps MailKit from picking it.
                    // Authenticate then uses the configured username and password.
                    client.AuthenticationMechanisms.Remove("XOAUTH2");

                    // Note: only needed if the SMTP server requires authentication
                    client.Authenticate(_appSettings.MailSettings.Username, _appSettings.MailSettings.Password);

                    await client.SendAsync(message);
                    return true;
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    await client.DisconnectAsync(true);
                    client.Dispose();
                }
            }
        }

        private MimeMessage PrepareMail(ScheduledMailCreateRequest mail)
        {
            // Get current translation content
            var currentTranslateContent = ResourceHelper.GetTranslation(Constants.DEFAULT_LANGUAGE);

            // get mail template
            var templateFilePath = "./Templates/shareds/mail-wrapper.html";
            var bodyMail = System.IO.File.ReadAllText(templateFilePath);
            // Mail content is inserted into the wrapper before {front}, {currentYear} and {logo}
            // are replaced, so placeholders inside the content are filled as well. For example, a
            // link "{front}/article/12" in the content becomes FrontUrl followed by "/article/12".
            bodyMail = bodyMail.Replace("{mailcontent}", mail.Content);

            var headerTemplate = System.IO.File.ReadAllText("./Templates/shareds/mail-header.html");
            bodyMail = bodyMail.Replace("{mailheader}", headerTemplate);

            var footerTemplate = System.IO.File.ReadAllText("./Templates/shareds/mail-footer.html");
            bodyMail = bodyMail.Replace("{mailfooter}", footerTemplate);

            // replace {front} by front url
            bodyMail = bodyMail.Replace("{front}", _appSettings.FrontUrl)
                               .Replace("{currentYear}", DateTime.UtcNow.Year.ToString());

            //translate mail content
            bodyMail = ResourceHelper.Translate(bodyMail, currentTranslateContent);
            // The subject goes through the same translation step as the body, using the
            // default-language dictionary loaded at the start.
            var subject = ResourceHelper.Translate(mail.Subject, currentTranslateContent);

            var bodyBuilder = new BodyBuilder();
            var message = new MimeMessage();
            // Without a sender name on the request, the constant default display name is used.
            message.From.Add(new MailboxAddress(mail.NameSender ?? Constants.DEFAULT_NAMESENDER, mail.EmailSender));

            // receivers
            var receivers = new List<MailboxAddress>();
            // The receiver string is split on commas only. Each piece becomes an address with no
            // display name.
            foreach (var addrs in mail.EmailReceivers.Split(","))
            {
                receivers.Add(new MailboxAddress(null, addrs));
            }


            // Set Logo
            var logo = bodyBuilder.LinkedResources.Add("Templates/assets/logo.png");
            // The logo is embedded as a linked resource. The template's {logo} placeholder
            // receives its generated Content-Id, which ties the HTML to the embedded image.
            logo.ContentId = MimeUtils.GenerateMessageId();
            bodyMail = bodyMail.Replace("{logo}", logo.ContentId);

            bodyBuilder.HtmlBody = bodyMail;

            message.To.AddRange(receivers);
            message.Subject = subject;

            //attachement
            if (mail.Attachment != null && System.IO.File.Exists(mail.Attachment))
                bodyBuilder.Attachments.Add(Path.GetFileName(mail.Attachment), System.IO.File.ReadAllBytes(mail.Attachment));
            else
                bodyBuilder.Attachments.Clear();

            // The built body combines the HTML, the linked logo and at most one attachment. The
            // attachment is present only when mail.Attachment names a file that exists on disk.
            message.Body = bodyBuilder.ToMessageBody();
            return message;
        }

        public async Task BulkSendMails()
        {
            try
            {
                // A mail is selected when it is not SENT, has at most 2 attempts, and the date
                // part of ScheduledSendDate is not after now. Each failure adds one attempt, so
                // after failures at 0, 1 and 2 attempts the count reaches 3 and the mail is no
                // longer picked. Because only the date part is compared, a mail scheduled for
                // later today is already due.
                var scheduledMails = await _uow.ScheduledMailRepository.FindByWhereAsync(m => !m.Status.Equals(MailStatus.SENT) && m.NumberOfAttempts <= 2 && m.ScheduledSendDate.Date <= DateTime.UtcNow);

                foreach (var mail in scheduledMails)
                {
                    try
                    {
                        await SendMail(mail);
                        // A successful send marks the record SENT and leaves NumberOfAttempts
                        // unchanged.
                        mail.Status = MailStatus.SENT;
                        _uow.ScheduledMailRepository.Update(mail);
                    }
                    catch (Exception e)
                    {
                        // The failure message goes into Log and the status becomes FAILED. FAILED
                        // still matches the selection on later runs while attempts remain.
                        mail.Log = e.Message;
                        mail.Status = MailStatus.FAILED;
                        mail.NumberOfAttempts += 1;
                        _uow.ScheduledMailRepository.Update(mail);
                    }
                    // Committing inside the loop saves each mail's result before the next send.
                    // Results already committed stay saved if a later mail throws.
                    _uow.Complete();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

/*
 * Runs the scheduled work against SMTP and the database. Every builds a second host whose named
 * crontab setting fires every second, and Eventually polls a read until a condition holds. The
 * mail tests then check ScheduledMail rows and the message files in MailFolder. The failure test
 * bypasses the scheduler and calls BulkSendMails directly, four times, under a wrong mail
 * password. The job test backdates article creation so that one run of the job both sends
 * reminders and decides articles.
 */
using System.Net.Http.Json;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Entities;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class ScheduleTests(ApiFactory factory)
{
    /// <summary>
    /// Folder read for delivered messages; each file's text is searched for a "To: " header to find
    /// a receiver's mail.
    /// </summary>
    private const string MailFolder = "/tmp/brimedor-smtp/mails";

    // The program with one of its crontab schedules firing every second.
    private WebApplicationFactory<Program> Every(string schedule) =>
        factory.WithWebHostBuilder(b => b.UseSetting("AppSettings:ScheduleSettings:" + schedule, "* * * * * *"));

    /// <summary>
    /// Polls at most 60 times with 500 ms pauses, about 30 seconds, then returns one more read
    /// whether or not done holds, so callers assert on the value instead of getting a timeout
    /// error. If done first holds on the third read, the loop ends at i = 2 and a fourth read is
    /// returned.
    /// </summary>
    private static async Task<T> Eventually<T>(Func<T> read, Func<T, bool> done)
    {
        for (var i = 0; i < 60 && !done(read()); i++) await Task.Delay(500);
        return read();
    }

    /// <summary>
    /// Single throws unless exactly one mail was queued for the receiver, which is why every test
    /// here makes a fresh address.
    /// </summary>
    private ScheduledMail Mail(string receiver) => factory.Db(db => db.ScheduledMails.AsNoTracking().Single(m => m.EmailReceivers == receiver));

    [Fact]
    public async Task Queued_mails_are_sent_over_smtp_and_marked_sent()
    {
        // A new GUID per run keeps both the Single lookup and the MailFolder search from matching
        // mails of earlier runs, since the folder is not cleared here.
        var receiver = $"smtp-{Guid.NewGuid():N}@example.org";
        (await factory.CreateClient().PostAsJsonAsync("/Users/oauth/sign-up", receiver)).EnsureSuccessStatusCode();
        await using var scheduled = Every("Mailing");
        // Creating a client starts the overridden host and with it the every-second Mailing
        // schedule; the client itself is not used.
        scheduled.CreateClient();

        var mail = await Eventually(() => Mail(receiver), m => m.Status == MailStatus.SENT);

        Assert.Equal(MailStatus.SENT, mail.Status);
        // First throws if no stored message is addressed to the receiver. The checks then need the
        // activation subject, the activation link and a logo.png image part.
        var stored = Directory.GetFiles(MailFolder).Select(File.ReadAllText).First(m => m.Contains("To: " + receiver));
        Assert.Contains("Subject: Activez votre compte", stored);
        Assert.Contains("activate_account?token=", stored);
        Assert.Contains("Content-Type: image/png; name=logo.png", stored);
    }

    [Fact]
    public async Task With_a_wrong_password_a_mail_fails_with_its_log_and_is_tried_three_times_only()
    {
        var receiver = $"smtp-{Guid.NewGuid():N}@example.org";
        (await factory.CreateClient().PostAsJsonAsync("/Users/oauth/sign-up", receiver)).EnsureSuccessStatusCode();
        await using var wrongPassword = factory.WithWebHostBuilder(b => b.UseSetting("AppSettings:MailSettings:Password", "wrong"));

        // Four runs against a three-attempt limit: the expected end state is FAILED with
        // NumberOfAttempts 3, so the fourth run must leave the mail as it was.
        for (var run = 0; run < 4; run++)
        {
            // Each run resolves the mail service from its own scope on the host with the wrong
            // password.
            using var scope = wrongPassword.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IMailFactoryService>().BulkSendMails();
        }

        var mail = Mail(receiver);
        Assert.Equal((MailStatus.FAILED, 3), (mail.Status, mail.NumberOfAttempts));
        // Log holds the SMTP failure text, which is expected to mention authentication in any
        // letter case.
        Assert.Contains("authentication", mail.Log, StringComparison.OrdinalIgnoreCase);
        Assert.DoesNotContain(Directory.GetFiles(MailFolder).Select(File.ReadAllText), m => m.Contains("To: " + receiver));
    }

    [Fact]
    public async Task The_job_reminds_the_committee_members_who_have_not_voted_once_and_decides_articles_after_seven_days()
    {
        var owner = await factory.UserClient("0xjob-owner");
        var voter = await factory.UserClient("0xjob-voter", "SCIENTIFICCOMMITTEE");
        await factory.UserClient("0xjob-silent", "SCIENTIFICCOMMITTEE");
        // Three articles with one committee member voting on each and one who never votes.
        var nearing = await ArticlesTests.Create(owner, "Bientôt clos");
        var approved = await ArticlesTests.Create(owner, "Clos pour");
        var rejected = await ArticlesTests.Create(owner, "Clos contre");
        (await voter.PostAsJsonAsync($"/Articles/{nearing.Id}/voter", new { Aproved = true })).EnsureSuccessStatusCode();
        (await voter.PostAsJsonAsync($"/Articles/{approved.Id}/voter", new { Aproved = true })).EnsureSuccessStatusCode();
        (await voter.PostAsJsonAsync($"/Articles/{rejected.Id}/voter", new { Aproved = false })).EnsureSuccessStatusCode();
        // Creation six days ago puts "nearing" before the seven-day decision, and eight days puts
        // the other two past it. ExecuteUpdate writes straight to the table without loading
        // entities.
        factory.Db(db => db.Articles.Where(a => a.Id == nearing.Id).ExecuteUpdate(s => s.SetProperty(a => a.CreatedAt, DateTime.UtcNow.AddDays(-6))));
        factory.Db(db => db.Articles.Where(a => a.Id == approved.Id || a.Id == rejected.Id).ExecuteUpdate(s => s.SetProperty(a => a.CreatedAt, DateTime.UtcNow.AddDays(-8))));

        // await using disposes the fast-scheduled host before the assertions, so the job stops
        // changing rows under them.
        await using (var scheduled = Every("Job"))
        {
            scheduled.CreateClient();
            await Eventually(() => factory.Db(db => db.Articles.Single(a => a.Id == rejected.Id).Status), s => s != Status.PENDING);
            await Eventually(() => factory.Db(db => db.Articles.Single(a => a.Id == nearing.Id).RemindVotingSent), sent => sent);
            // The extra 2.5 seconds let the job fire a few more times, so a duplicate reminder
            // would show up in the counts below.
            await Task.Delay(2500);
        }

        // After eight days, one yes vote gives APPROVED and one no vote gives REJECTED, while the
        // six-day article stays PENDING.
        Assert.Equal((Status.APPROVED, Status.REJECTED, Status.PENDING), factory.Db(db => (
            db.Articles.Single(a => a.Id == approved.Id).Status, db.Articles.Single(a => a.Id == rejected.Id).Status, db.Articles.Single(a => a.Id == nearing.Id).Status)));
        var reminders = factory.Db(db => db.ScheduledMails.Where(m => m.Subject.Contains("Bientôt clos") && m.Subject.StartsWith("Rappel")).ToList());
        // Assert.Single shows the reminder mail was queued once over several job runs; it goes to
        // the member who has not voted and not to the voter.
        Assert.Contains("0xjob-silent@example.org", Assert.Single(reminders).EmailReceivers);
        Assert.DoesNotContain("0xjob-voter@example.org", reminders[0].EmailReceivers);
        Assert.Equal((1, 0), factory.Db(db => (
            db.Notifications.Count(n => n.ReceiverId == "0xjob-silent" && n.ArticleId == nearing.Id && n.Subject.StartsWith("Rappel")),
            db.Notifications.Count(n => n.ReceiverId == "0xjob-voter" && n.ArticleId == nearing.Id && n.Subject.StartsWith("Rappel")))));
    }
}

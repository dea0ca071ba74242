/*
 * Drives the report lifecycle on one article. An owner posts a comment and an annotation, a second
 * user reports both, and a moderator approves one report and rejects the other. A repeated
 * decision is refused, and the owner and a committee member delete the reports. Ids the API does
 * not return are read from the database, and notification, status and row counts are checked there
 * after each stage. Roles are passed to UserClient as strings.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class ReportsTests(ApiFactory factory)
{
    [Fact]
    public async Task Comments_and_annotation_items_are_reported_approved_rejected_once_and_deleted()
    {
        var owner = await factory.UserClient("0xreport-owner");
        var reporter = await factory.UserClient("0xreport-reporter");
        // The committee client is used only for the final delete, to show that role may remove a
        // report.
        var moderator = await factory.UserClient("0xreport-moderator", "MODERATOR");
        var committee = await factory.UserClient("0xreport-committee", "SCIENTIFICCOMMITTEE");
        var article = await ArticlesTests.Create(owner, "Signalements");
        (await owner.PostAsJsonAsync($"/Articles/{article.Id}/comment", new { Comment = "douteux" })).EnsureSuccessStatusCode();
        (await owner.PostAsJsonAsync($"/Articles/{article.Id}/annotation", new { AnnotationId = "report-hl", AnnotationText = "t", Content = "douteuse" })).EnsureSuccessStatusCode();
        // The ids come from the database because the comment and annotation responses are not
        // read. Single relies on the fresh article having exactly one comment and one annotation
        // item.
        var commentId = factory.Db(db => db.Comments.Single(c => c.ArticleId == article.Id).Id);
        var itemId = factory.Db(db => db.AnnotationItems.Single(i => i.Annotation.ArticleId == article.Id).Id);

        (await reporter.PostAsJsonAsync($"/Articles/{article.Id}/comment/{commentId}/signal", new { Raison = "REASON1", AutreRaison = "faux" })).EnsureSuccessStatusCode();
        (await reporter.PostAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}/signal", new { Raison = "REASON2" })).EnsureSuccessStatusCode();
        // Ordering by Id makes reports[0] the comment report and reports[1] the annotation report,
        // as long as ids grow in insertion order.
        var reports = factory.Db(db => db.Signalements.Where(s => s.CommentId == commentId || s.AnnotationItemId == itemId).OrderBy(s => s.Id).Select(s => s.Id).ToList());
        // Each report notifies the content owner, so two reports give two "Nouveau signalement"
        // notifications.
        Assert.Equal(2, factory.Db(db => db.Notifications.Count(n => n.ReceiverId == "0xreport-owner" && n.Subject == "Nouveau signalement")));

        (await moderator.PutAsync($"/Articles/signal/{reports[0]}/approve", null)).EnsureSuccessStatusCode();
        (await moderator.PutAsync($"/Articles/signal/{reports[1]}/reject", null)).EnsureSuccessStatusCode();
        // Rejecting an already approved report returns the REPORT_ALREADY_PROCESSED body, and the
        // status check below still sees APPROVED.
        var again = await moderator.PutAsync($"/Articles/signal/{reports[0]}/reject", null);

        Assert.Equal("REPORT_ALREADY_PROCESSED", await again.Content.ReadAsStringAsync());
        Assert.Equal([ReportingStatus.APPROVED, ReportingStatus.REJECTED], factory.Db(db => db.Signalements.Where(s => reports.Contains(s.Id)).OrderBy(s => s.Id).Select(s => s.Statut).ToList()));
        // The reporter gets one notification per decision, in the order the decisions were made.
        Assert.Equal(["Signalement approuvé", "Signalement refusé"], factory.Db(db => db.Notifications.Where(n => n.ReceiverId == "0xreport-reporter").OrderBy(n => n.Id).Select(n => n.Subject).ToList()));

        // The reporter cannot delete its own report and gets 401, while the content owner and a
        // committee member can.
        Assert.Equal(HttpStatusCode.Unauthorized, (await reporter.DeleteAsync($"/Articles/signal/{reports[0]}")).StatusCode);
        (await owner.DeleteAsync($"/Articles/signal/{reports[0]}")).EnsureSuccessStatusCode();
        (await committee.DeleteAsync($"/Articles/signal/{reports[1]}")).EnsureSuccessStatusCode();
        // Deleting removes the rows rather than marking them, so neither id is left.
        Assert.Equal(0, factory.Db(db => db.Signalements.Count(s => reports.Contains(s.Id))));
    }
}

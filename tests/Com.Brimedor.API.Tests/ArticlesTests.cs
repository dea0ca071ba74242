/*
 * Integration tests of the article endpoints. They cover creation with documents and a cover,
 * listing, drafts, soft deletion, status changes by the scientific committee, committee votes and
 * following. Create is also used by the annotation tests. Each test signs in its own addresses.
 * Some tests set an article's status or creation date straight in the database to reach a case.
 * Results are checked through the API and through the Notifications, ScheduledMails, Articles and
 * Votes tables.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models.Response;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class ArticlesTests(ApiFactory factory)
{
    /// <summary>
    /// A data URL whose content after the comma is base64, passed as a PDF document.
    /// </summary>
    private const string Pdf = "data:application/pdf;base64,JVBERi0xLjQK";

    /// <summary>
    /// There is no EnsureSuccessStatusCode here, so a refused creation shows up only when its body
    /// is read as an ArticleDto.
    /// </summary>
    public static async Task<ArticleDto> Create(HttpClient owner, string title)
    {
        var response = await owner.PostAsJsonAsync("/Articles", new { Title = title, Description = "Description", Formats = new[] { "ARTICLE" } });
        return await response.Content.ReadFromJsonAsync<ArticleDto>();
    }

    /// <summary>
    /// The status is read from the database, not through the API.
    /// </summary>
    private Status StatusOf(long id) => factory.Db(db => db.Articles.Single(a => a.Id == id).Status);

    [Fact]
    public async Task An_article_is_created_with_documents_and_cover_and_the_committee_is_told()
    {
        // The committee member is signed in before the article exists, so the submission's mail
        // and notification can reach them.
        await factory.UserClient("0xart-committee", "SCIENTIFICCOMMITTEE");
        var owner = await factory.UserClient("0xart-owner");
        // The path is relative to src/, the current directory that ApiFactory sets.
        var cover = "data:image/png;base64," + Convert.ToBase64String(await File.ReadAllBytesAsync("Templates/assets/logo.png"));

        var created = await (await owner.PostAsJsonAsync("/Articles", new
        {
            Title = "Les ondes", Description = "Étude", CoverBase64 = cover, Formats = new[] { "ARTICLE", "VIDEO" }, Regime = "CC_BY",
            Resources = new[] { "Laser" }, StartDate = DateTime.UtcNow,
            Documents = new object[] { new { Name = "protocole.pdf", ContentBase64 = Pdf }, new { Name = "lien", SourceUrl = "https://example.org" } }
        })).Content.ReadFromJsonAsync<ArticleDto>();

        var read = await factory.CreateClient().GetFromJsonAsync<ArticleDto>($"/Articles/{created.Id}");
        Assert.Equal(("Les ondes", "PENDING", "0xart-owner", "CC_BY"), (read.Title, read.Status, read.Owner.UserId, read.Regime));
        Assert.Equal(["ARTICLE", "VIDEO"], read.Formats);
        // Sorted by name, lien comes before protocole.pdf, giving URL then FILE; reversed, that is
        // FILE then URL.
        Assert.Equal(["FILE", "URL"], read.Documents.OrderBy(d => d.Name).Select(d => d.SourceType).Reverse());
        // CoverImage holds a path relative to wwwroot, where the saved image must exist.
        Assert.True(File.Exists(Path.Combine("wwwroot", read.CoverImage)));
        // The mail is only scheduled, and its receivers sit in one EmailReceivers string, hence
        // Contains.
        Assert.Contains("0xart-committee@example.org", factory.Db(db => db.ScheduledMails.Single(m => m.Subject.Contains("Les ondes")).EmailReceivers));
        Assert.Equal(NotificationCategory.PROJECT_SUBMISSION, factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xart-committee" && n.ArticleId == created.Id).Category));
    }

    [Fact]
    public async Task Articles_are_listed_with_and_without_pagination()
    {
        var owner = await factory.UserClient("0xart-lister");
        var first = await Create(owner, "Liste 1");
        var second = await Create(owner, "Liste 2");

        // With PageSize=1 the page holds only the newer of the two articles, so the listing is
        // expected newest first.
        var page = await factory.CreateClient().GetFromJsonAsync<PaginationResult<ArticleLightDto>>("/Articles?PageSize=1");
        // PageSize=1000 is passed as well, so the count can match TotalRowCount whether or not the
        // unpaged list still applies a page size.
        var all = await factory.CreateClient().GetFromJsonAsync<List<ArticleLightDto>>("/Articles?Pagination=false&PageSize=1000");

        Assert.Equal((1, second.Id), (page.RowCount, page.Rows.Single().Id));
        Assert.Equal(all.Count, page.TotalRowCount);
        Assert.Contains(all, a => a.Id == first.Id);
    }

    [Fact]
    public async Task An_update_as_draft_keeps_the_article_and_a_direct_update_puts_the_draft_in_place()
    {
        var owner = await factory.UserClient("0xart-editor");
        var article = await Create(owner, "Brouillon");
        (await (await factory.UserClient("0xart-reader")).PostAsync($"/Articles/{article.Id}/toggle-follow", null)).EnsureSuccessStatusCode();

        (await owner.PutAsJsonAsync($"/Articles/{article.Id}", new { Status = "DRAFT", Title = "Titre 2", Description = "D2", Sources = new[] { new { Name = "source", SourceUrl = "https://example.org/s" } } })).EnsureSuccessStatusCode();
        // A DRAFT update leaves Title as it was and stores the new values in TitleDraft and
        // SourcesDraft.
        var draft = await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}");
        (await owner.PutAsJsonAsync($"/Articles/{article.Id}", new { Status = "APPROVED", Title = "Titre 3", Description = "D3" })).EnsureSuccessStatusCode();
        var direct = await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}");

        Assert.Equal(("Brouillon", "Titre 2", "source"), (draft.Title, draft.TitleDraft, draft.SourcesDraft.Single().Name));
        // An APPROVED update replaces the title and clears TitleDraft. The draft source also moves
        // into Sources, though the request sent no sources.
        Assert.Equal(("Titre 3", null, "source"), (direct.Title, direct.TitleDraft, direct.Sources.Single().Name));
        Assert.Empty(direct.SourcesDraft);
        // Only the follower's notification is checked, and it carries the new title.
        Assert.Contains("Titre 3", factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xart-reader").Content));
        (await owner.PutAsJsonAsync($"/Articles/{article.Id}", new { Status = "APPROVED", Title = "Titre 4", Description = "D4" })).EnsureSuccessStatusCode();
        // A later direct update without Sources keeps the sources already in place.
        Assert.Equal("source", (await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}")).Sources.Single().Name);
        var stranger = await factory.UserClient("0xart-stranger");
        // A user who does not own the article gets 401 even for a draft update.
        Assert.Equal(HttpStatusCode.Unauthorized, (await stranger.PutAsJsonAsync($"/Articles/{article.Id}", new { Status = "DRAFT", Title = "x" })).StatusCode);
    }

    [Fact]
    public async Task An_article_is_soft_deleted_but_not_past_approved()
    {
        var owner = await factory.UserClient("0xart-deleter");
        var pending = await Create(owner, "À supprimer");
        var published = await Create(owner, "Publié");
        // The article is set to PUBLISHED in the database, skipping the committee flow.
        factory.Db(db => db.Articles.Where(a => a.Id == published.Id).ExecuteUpdate(s => s.SetProperty(a => a.Status, Status.PUBLISHED)));

        (await owner.DeleteAsync($"/Articles/{pending.Id}")).EnsureSuccessStatusCode();
        var refused = await owner.DeleteAsync($"/Articles/{published.Id}");

        // Deletion only sets DeletedAt, and the row stays in the table.
        Assert.NotNull(factory.Db(db => db.Articles.Single(a => a.Id == pending.Id).DeletedAt));
        // A deleted article reads back as 204 No Content, not 404.
        Assert.Equal(HttpStatusCode.NoContent, (await owner.GetAsync($"/Articles/{pending.Id}")).StatusCode);
        Assert.Equal("DELETE_NOT_AUTHORIZED", await refused.Content.ReadAsStringAsync());
        // The refused delete leaves the published article untouched.
        Assert.Null(factory.Db(db => db.Articles.Single(a => a.Id == published.Id).DeletedAt));
    }

    [Fact]
    public async Task The_committee_approves_the_owner_is_told_and_followers_too_and_publishing_moves_the_drafts()
    {
        var owner = await factory.UserClient("0xstatus-owner");
        var committee = await factory.UserClient("0xstatus-committee", "SCIENTIFICCOMMITTEE");
        var follower = await factory.UserClient("0xstatus-follower");
        var article = await Create(owner, "Statut");
        (await follower.PostAsync($"/Articles/{article.Id}/toggle-follow", null)).EnsureSuccessStatusCode();

        // The owner may not approve, and the body of that refusal is checked further down.
        var byOwner = await owner.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "APPROVED" });
        (await committee.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "APPROVED" })).EnsureSuccessStatusCode();

        Assert.Equal("STATUS_APPROVED_UNAUTHORIZED", await byOwner.Content.ReadAsStringAsync());
        Assert.Equal(Status.APPROVED, StatusOf(article.Id));
        // The approval schedules a mail to the owner, found by exact receiver and title.
        Assert.Contains("Projet validé", factory.Db(db => db.ScheduledMails.Single(m => m.EmailReceivers == "0xstatus-owner@example.org" && m.Subject.Contains("Statut")).Subject));
        Assert.Equal(NotificationCategory.PROJECT, factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xstatus-owner" && n.ArticleId == article.Id).Category));
        // Approval notifies the follower exactly once.
        Assert.Single(factory.Db(db => db.Notifications.Where(n => n.ReceiverId == "0xstatus-follower" && n.ArticleId == article.Id).ToList()));

        (await owner.PutAsJsonAsync($"/Articles/{article.Id}", new { Status = "DRAFT", Title = "Statut 2", Description = "D", Sources = new[] { new { Name = "s", SourceUrl = "https://example.org" } } })).EnsureSuccessStatusCode();
        (await owner.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "PUBLISHED" })).EnsureSuccessStatusCode();
        var published = await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}");
        // Publishing moves the draft values in, so the title and sources become Statut 2 and s.
        Assert.Equal(("PUBLISHED", "Statut 2", "s"), (published.Status, published.Title, published.Sources.Single().Name));
        // Publication notifies the follower a second time, bringing the count to 2.
        Assert.Equal(2, factory.Db(db => db.Notifications.Count(n => n.ReceiverId == "0xstatus-follower" && n.ArticleId == article.Id)));
        (await owner.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "FINISHED" })).EnsureSuccessStatusCode();
        // Setting FINISHED keeps the sources in place.
        Assert.Equal("s", (await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}")).Sources.Single().Name);
    }

    [Fact]
    public async Task The_committee_rejects_and_another_user_may_not_change_the_status()
    {
        var owner = await factory.UserClient("0xreject-owner");
        var committee = await factory.UserClient("0xreject-committee", "SCIENTIFICCOMMITTEE");
        var stranger = await factory.UserClient("0xreject-stranger");
        var article = await Create(owner, "Rejet");

        // On a pending article both the stranger and the owner get 401 for PUBLISHED. The owner
        // publishes only after approval, as the previous test shows.
        Assert.Equal(HttpStatusCode.Unauthorized, (await stranger.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "PUBLISHED" })).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await owner.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "PUBLISHED" })).StatusCode);
        (await committee.PutAsJsonAsync($"/Articles/{article.Id}/update-status", new { Status = "REJECTED" })).EnsureSuccessStatusCode();

        Assert.Equal(Status.REJECTED, StatusOf(article.Id));
        // The rejection mail to the owner is found by exact receiver and title.
        Assert.Contains("Projet refusé", factory.Db(db => db.ScheduledMails.Single(m => m.EmailReceivers == "0xreject-owner@example.org" && m.Subject.Contains("Rejet")).Subject));
    }

    [Fact]
    public async Task Committee_members_vote_once_and_the_last_vote_decides_by_majority()
    {
        var owner = await factory.UserClient("0xvote-owner");
        var members = new List<HttpClient>();
        for (var i = 1; i <= 3; i++) members.Add(await factory.UserClient($"0xvote-member{i}", "SCIENTIFICCOMMITTEE"));
        var approved = await Create(owner, "Vote 1");
        var rejected = await Create(owner, "Vote 2");

        // The owner holds no committee role, so the owner's vote gets 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await owner.PostAsJsonAsync($"/Articles/{approved.Id}/voter", new { Aproved = true })).StatusCode);
        (await members[0].PostAsJsonAsync($"/Articles/{approved.Id}/voter", new { Aproved = true, Comment = "oui" })).EnsureSuccessStatusCode();
        // A repeated vote by the same member is refused with USER_VOTE_ALREADY_DONE and is not
        // counted.
        var twice = await members[0].PostAsJsonAsync($"/Articles/{approved.Id}/voter", new { Aproved = true });
        (await members[1].PostAsJsonAsync($"/Articles/{approved.Id}/voter", new { Aproved = false })).EnsureSuccessStatusCode();
        // After one yes and one no the article is still PENDING, so no decision is made before the
        // third vote.
        Assert.Equal(Status.PENDING, StatusOf(approved.Id));
        (await members[2].PostAsJsonAsync($"/Articles/{approved.Id}/voter", new { Aproved = true })).EnsureSuccessStatusCode();
        // Votes of no, no and yes give 1 yes out of 3, and the article becomes REJECTED.
        foreach (var (member, vote) in members.Zip(new[] { false, false, true }))
            (await member.PostAsJsonAsync($"/Articles/{rejected.Id}/voter", new { Aproved = vote })).EnsureSuccessStatusCode();

        Assert.Equal("USER_VOTE_ALREADY_DONE", await twice.Content.ReadAsStringAsync());
        Assert.Equal((Status.APPROVED, Status.REJECTED), (StatusOf(approved.Id), StatusOf(rejected.Id)));
        var listed = await members[0].GetFromJsonAsync<List<ArticleLightDto>>("/Articles?Pagination=false&PageSize=1000");
        // The counts are 3 votes and 2 approvals, with HasVoted true for the member who asks; the
        // refused repeat vote left the count at 3.
        Assert.Equal((3, 2, true), listed.Where(a => a.Id == approved.Id).Select(a => (a.VoteCount, a.VoteApprovedCount, a.HasVoted)).Single());
    }

    [Fact]
    public async Task A_vote_after_seven_days_is_refused()
    {
        var owner = await factory.UserClient("0xlate-owner");
        var member = await factory.UserClient("0xlate-member", "SCIENTIFICCOMMITTEE");
        var article = await Create(owner, "Tardif");
        // CreatedAt is pushed back exactly seven days, the boundary, and a vote at that age is
        // already refused.
        factory.Db(db => db.Articles.Where(a => a.Id == article.Id).ExecuteUpdate(s => s.SetProperty(a => a.CreatedAt, DateTime.UtcNow.AddDays(-7))));

        var response = await member.PostAsJsonAsync($"/Articles/{article.Id}/voter", new { Aproved = true });

        Assert.Equal("VOTE_ALREADY_CLOSED", await response.Content.ReadAsStringAsync());
        // The refused vote leaves no Votes row behind.
        Assert.Equal(0, factory.Db(db => db.Votes.Count(v => v.ArticleId == article.Id)));
    }

    [Fact]
    public async Task Follow_toggles_on_and_off()
    {
        var owner = await factory.UserClient("0xfollow-owner");
        var follower = await factory.UserClient("0xfollow-user");
        var article = await Create(owner, "Suivi");

        (await follower.PostAsync($"/Articles/{article.Id}/toggle-follow", null)).EnsureSuccessStatusCode();
        var followed = await follower.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}");
        (await follower.PostAsync($"/Articles/{article.Id}/toggle-follow", null)).EnsureSuccessStatusCode();
        var unfollowed = await follower.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}");

        Assert.Equal("0xfollow-user", followed.Followers.Single().UserId);
        Assert.Empty(unfollowed.Followers);
    }
}

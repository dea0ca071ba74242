/*
 * Drives the contribution workflow through the HTTP API. A user asks to contribute to an article,
 * which schedules a mail and a notification for the owner. The request is then listed, read, and
 * approved or rejected through update-status. Each test then checks who may change the status and
 * which contributors each kind of reader sees on the article. Results are confirmed both in the
 * responses and in database rows read through factory.Db.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class ContributionsTests(ApiFactory factory)
{
    [Fact]
    public async Task A_contribution_is_requested_listed_read_and_accepted_by_the_owner()
    {
        var owner = await factory.UserClient("0xcontrib-owner");
        var contributor = await factory.UserClient("0xcontrib-user");
        var article = await ArticlesTests.Create(owner, "Contributions");
        var request = new
        {
            Fullname = "Marie Curie", Email = "marie@example.org", Resource = "Laboratoire", Links = new[] { "https://example.org/marie" },
            Documents = new[] { new { Name = "cv.pdf", ContentBase64 = "data:application/pdf;base64,JVBERi0xLjQK" } }
        };

        (await contributor.PostAsJsonAsync($"/Articles/{article.Id}/contribute", request)).EnsureSuccessStatusCode();
        // The same user sending the same request a second time is answered with a plain-text error
        // code instead of a new row.
        var twice = await contributor.PostAsJsonAsync($"/Articles/{article.Id}/contribute", request);

        Assert.Equal("USER_ALREADY_CONTRIBUTOR", await twice.Content.ReadAsStringAsync());
        // Single proves that only the first request scheduled a mail; the owner's mail address is
        // their user id at a fixed domain.
        Assert.Single(factory.Db(db => db.ScheduledMails.Where(m => m.EmailReceivers == "0xcontrib-owner@example.org" && m.Subject == "Nouvelle demande de contribution").ToList()));
        // The owner's notification text includes the full name given in the request.
        Assert.Contains("Marie Curie", factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xcontrib-owner").Content));
        // A large PageSize keeps this article's row on the first page even though the shared
        // database holds contributions from other tests.
        var listed = await factory.CreateClient().GetFromJsonAsync<PaginationResult<ContributorLightDto>>("/contribution?PageSize=1000");
        var id = listed.Rows.Single(c => c.Article.Id == article.Id).Id;
        var read = (await factory.CreateClient().GetFromJsonAsync<ApiResult<ContributorDto>>($"/contribution/{id}")).Result;
        // A new request starts as PENDING and keeps the requesting user and the uploaded
        // document's name.
        Assert.Equal(("Marie Curie", "PENDING", "0xcontrib-user", "cv.pdf"), (read.Fullname, read.Status, read.User.UserId, read.ContributorDocuments.Single().Name));

        (await owner.PutAsJsonAsync($"/contribution/{id}/update-status", new { Status = "APPROVED" })).EnsureSuccessStatusCode();
        // Once approved, the contributor shows up in the article's Contributors list.
        Assert.Equal("0xcontrib-user", (await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}")).Contributors.Single().UserId);
    }

    [Fact]
    public async Task Another_user_may_not_set_a_contribution_status_nor_the_owner_an_invalid_one()
    {
        var owner = await factory.UserClient("0xcontrib-owner2");
        var committee = await factory.UserClient("0xcontrib-committee", "SCIENTIFICCOMMITTEE");
        var stranger = await factory.UserClient("0xcontrib-stranger");
        var article = await ArticlesTests.Create(owner, "Contributions 2");
        (await stranger.PostAsJsonAsync($"/Articles/{article.Id}/contribute", new { Fullname = "X", Email = "x@example.org" })).EnsureSuccessStatusCode();
        var id = factory.Db(db => db.Contributors.Single(c => c.ArticleId == article.Id).Id);

        // Someone who is neither the owner nor the committee cannot set a status, even on their
        // own request.
        Assert.Equal(HttpStatusCode.Unauthorized, (await stranger.PutAsJsonAsync($"/contribution/{id}/update-status", new { Status = "APPROVED" })).StatusCode);
        // PUBLISHED is rejected as a contribution status with a plain-text code, even when the
        // owner sends it.
        Assert.Equal("INVALID_STATUS", await (await owner.PutAsJsonAsync($"/contribution/{id}/update-status", new { Status = "PUBLISHED" })).Content.ReadAsStringAsync());
        (await committee.PutAsJsonAsync($"/contribution/{id}/update-status", new { Status = "REJECTED" })).EnsureSuccessStatusCode();
        // A committee member may reject, and the rejection is stored on the row.
        Assert.Equal(Com.Brimedor.Domains.Enums.Status.REJECTED, factory.Db(db => db.Contributors.Single(c => c.Id == id).Status));

        // the committee sees every contributor of the article, anyone else only the approved ones
        await (await factory.UserClient("0xcontrib-approved")).PostAsJsonAsync($"/Articles/{article.Id}/contribute", new { Fullname = "Y", Email = "y@example.org" });
        (await owner.PutAsJsonAsync($"/contribution/{factory.Db(db => db.Contributors.Single(c => c.ArticleId == article.Id && c.Id != id).Id)}/update-status", new { Status = "APPROVED" })).EnsureSuccessStatusCode();
        // An anonymous reader sees only the approved contributor.
        Assert.Equal(["0xcontrib-approved"], (await factory.CreateClient().GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}")).Contributors.Select(c => c.UserId));
        // The owner sees only the approved contributor too; the rejected one stays hidden.
        Assert.Equal(["0xcontrib-approved"], (await owner.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}")).Contributors.Select(c => c.UserId));
        // Order() sorts the committee's list, so the comparison does not depend on the order the
        // rows come back in.
        Assert.Equal(["0xcontrib-approved", "0xcontrib-stranger"], (await committee.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}")).Contributors.Select(c => c.UserId).Order());
    }
}

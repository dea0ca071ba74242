/*
 * Has one user comment three times on another user's article, then checks the owner's
 * notifications. It checks paged and unpaged listing and that read-state toggling works only for
 * the receiver. It also checks that an unknown or foreign notification gives the same plain-text
 * error code.
 */
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class NotificationsTests(ApiFactory factory)
{
    [Fact]
    public async Task My_notifications_are_listed_and_toggled_read_and_an_unknown_one_is_refused()
    {
        var owner = await factory.UserClient("0xnotif-owner");
        var commenter = await factory.UserClient("0xnotif-commenter");
        var article = await ArticlesTests.Create(owner, "Notifications");
        for (var i = 0; i < 3; i++) (await commenter.PostAsJsonAsync($"/Articles/{article.Id}/comment", new { Comment = "c" + i })).EnsureSuccessStatusCode();

        // Three rows at two per page give two pages, and the first page holds two rows.
        var page = await owner.GetFromJsonAsync<PaginationResult<NotificationDto>>("/Notifications?PageSize=2");
        // With Pagination=false the endpoint returns a plain list instead of a page object.
        var all = await owner.GetFromJsonAsync<List<NotificationDto>>("/Notifications?Pagination=false");
        Assert.Equal((3, 2, 2), (page.TotalRowCount, page.RowCount, page.PageCount));
        Assert.Equal(3, all.Count);
        Assert.All(all, n => Assert.Equal(("0xnotif-owner", "0xnotif-commenter"), (n.Receiver.UserId, n.Sender.UserId)));
        // Commenting on someone else's article does not notify the commenter.
        Assert.Empty((await commenter.GetFromJsonAsync<List<NotificationDto>>("/Notifications?Pagination=false")).Where(n => n.ArticleId == article.Id));

        // Another user's notification is reported as not found, and its ReadAt stays unchanged.
        Assert.Equal("NOTIFICATION_NOT_FOUND", await (await commenter.PostAsync($"/Notifications/{all[0].Id}/toggle-read", null)).Content.ReadAsStringAsync());
        Assert.Null(factory.Db(db => db.Notifications.Single(n => n.Id == all[0].Id).ReadAt));
        (await owner.PostAsync($"/Notifications/{all[0].Id}/toggle-read", null)).EnsureSuccessStatusCode();
        Assert.NotNull(factory.Db(db => db.Notifications.Single(n => n.Id == all[0].Id).ReadAt));
        (await owner.PostAsync($"/Notifications/{all[0].Id}/toggle-read", null)).EnsureSuccessStatusCode();
        Assert.Null(factory.Db(db => db.Notifications.Single(n => n.Id == all[0].Id).ReadAt));
        // An id that matches no notification gives the same code.
        Assert.Equal("NOTIFICATION_NOT_FOUND", await (await owner.PostAsync("/Notifications/0/toggle-read", null)).Content.ReadAsStringAsync());
    }
}

/*
 * Exercises the article comment endpoints end to end: posting comments with or without sources,
 * listing them, reacting to them and deleting them. Each test signs in its own user ids, so the
 * rows it counts in the shared database are its own. It creates an article through
 * ArticlesTests.Create and drives the HTTP API. It then checks both the JSON that comes back and
 * the rows read directly through factory.Db.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;

namespace Com.Brimedor.API.Tests;

/// <summary>
/// Being in the "api" collection makes these tests share the ApiFactory server and database with
/// the other test classes, without running in parallel against them.
/// </summary>
[Collection("api")]
public class CommentsTests(ApiFactory factory)
{
    [Fact]
    public async Task A_comment_with_sources_notifies_the_owner_and_earlier_commenters_and_is_listed()
    {
        var owner = await factory.UserClient("0xcomment-owner");
        var first = await factory.UserClient("0xcomment-first");
        var second = await factory.UserClient("0xcomment-second");
        var article = await ArticlesTests.Create(owner, "Commentaires");

        (await first.PostAsJsonAsync($"/Articles/{article.Id}/comment", new
        {
            Comment = "Premier",
            Sources = new object[] { new { Name = "lien", SourceUrl = "https://example.org" }, new { Name = "pdf", ContentBase64 = "data:application/pdf;base64,JVBERi0xLjQK" } }
        })).EnsureSuccessStatusCode();
        (await second.PostAsJsonAsync($"/Articles/{article.Id}/comment", new { Comment = "Second" })).EnsureSuccessStatusCode();

        var comments = await factory.CreateClient().GetFromJsonAsync<List<CommentDto>>($"/Articles/{article.Id}/comment");
        // The list comes back newest first: "Second" was posted last but is listed first, so
        // comments[1] below is the comment that carried the sources.
        Assert.Equal(["Second", "Premier"], comments.Select(c => c.Content));
        // Source types keep the posted order: the source given a SourceUrl becomes URL and the one
        // given ContentBase64 becomes FILE.
        Assert.Equal(["URL", "FILE"], comments[1].Sources.Select(s => s.SourceType));
        // The owner gets one "Nouveau commentaire" notification per comment, so two for the two
        // comments.
        Assert.Equal(2, factory.Db(db => db.Notifications.Count(n => n.ReceiverId == "0xcomment-owner" && n.Subject == "Nouveau commentaire")));
        // Single also shows that the first commenter got exactly one notification, sent by the
        // second commenter, and none from their own comment.
        Assert.Equal("0xcomment-second", factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xcomment-first").SenderId));
    }

    [Fact]
    public async Task A_reaction_is_counted_removed_by_the_same_again_and_switched()
    {
        var owner = await factory.UserClient("0xreact-owner");
        var reader = await factory.UserClient("0xreact-reader");
        var article = await ArticlesTests.Create(owner, "Réactions");
        (await owner.PostAsJsonAsync($"/Articles/{article.Id}/comment", new { Comment = "À aimer" })).EnsureSuccessStatusCode();
        var commentId = factory.Db(db => db.Comments.Single(c => c.ArticleId == article.Id).Id);
        // Posts one reaction from the reader, then reads the only comment back as (likes,
        // dislikes, the reader's own reaction), where true is a like, false a dislike and null
        // none.
        async Task<(int, int, bool?)> React(bool isLike)
        {
            (await reader.PostAsJsonAsync($"/Articles/{commentId}/like-dislike-comment", new { IsLike = isLike })).EnsureSuccessStatusCode();
            var comment = (await reader.GetFromJsonAsync<List<CommentDto>>($"/Articles/{article.Id}/comment")).Single();
            return (comment.NbLike, comment.NbDislike, comment.IsLikedOrDisliked);
        }

        // A first like counts one like, and the reader's state is true.
        Assert.Equal((1, 0, true), await React(true));
        // A dislike after a like switches it: (0, 1, false), not (1, 1).
        Assert.Equal((0, 1, false), await React(false));
        // The same reaction sent again removes it and leaves the comment with no reactions and a
        // null state.
        Assert.Equal((0, 0, null), await React(false));
        // After removal a like counts again from zero.
        Assert.Equal((1, 0, true), await React(true));
    }

    [Fact]
    public async Task A_comment_is_deleted_by_the_article_owner_or_the_committee_only()
    {
        var owner = await factory.UserClient("0xdelc-owner");
        var commenter = await factory.UserClient("0xdelc-commenter");
        var committee = await factory.UserClient("0xdelc-committee", "SCIENTIFICCOMMITTEE");
        var article = await ArticlesTests.Create(owner, "Suppression");
        for (var i = 0; i < 2; i++) (await commenter.PostAsJsonAsync($"/Articles/{article.Id}/comment", new { Comment = "c" + i })).EnsureSuccessStatusCode();
        var ids = factory.Db(db => db.Comments.Where(c => c.ArticleId == article.Id).Select(c => c.Id).ToList());

        // Writing the comment is not enough: the commenter does not own the article and gets 401
        // Unauthorized.
        Assert.Equal(HttpStatusCode.Unauthorized, (await commenter.DeleteAsync($"/Articles/{article.Id}/comment/{ids[0]}")).StatusCode);
        (await owner.DeleteAsync($"/Articles/{article.Id}/comment/{ids[0]}")).EnsureSuccessStatusCode();
        (await committee.DeleteAsync($"/Articles/{article.Id}/comment/{ids[1]}")).EnsureSuccessStatusCode();

        // The list is empty only because the owner and the committee member each deleted one of
        // the two comments.
        Assert.Empty(await factory.CreateClient().GetFromJsonAsync<List<CommentDto>>($"/Articles/{article.Id}/comment"));
    }
}

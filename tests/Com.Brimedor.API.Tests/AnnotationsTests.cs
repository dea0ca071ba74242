/*
 * Integration tests of the annotation endpoints on the shared test server and database. Annotated
 * prepares each case: an owner creates an article, and a second user annotates it with one URL
 * source and one file source. The new annotation's id is then read straight from the database.
 * Each test signs in its own addresses and names, so that rows left by other tests never match its
 * queries.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.API.Tests;

/// <summary>
/// Tests in the api collection share one ApiFactory, and so one database, and xUnit runs them one
/// at a time.
/// </summary>
[Collection("api")]
public class AnnotationsTests(ApiFactory factory)
{
    private async Task<(ArticleDto, HttpClient, HttpClient, long)> Annotated(string name)
    {
        var owner = await factory.UserClient($"0x{name}-owner");
        var author = await factory.UserClient($"0x{name}-author");
        var article = await ArticlesTests.Create(owner, name);
        (await author.PostAsJsonAsync($"/Articles/{article.Id}/annotation", new
        {
            AnnotationId = name + "-hl", AnnotationText = "le passage " + name, Content = "Première",
            Sources = new object[] { new { Name = "site", SourceUrl = "https://example.org/site" }, new { Name = "note.pdf", ContentBase64 = "data:application/pdf;base64,JVBERi0xLjQK" } }
        })).EnsureSuccessStatusCode();
        // Single holds because the article is new and has exactly one annotation so far.
        return (article, owner, author, factory.Db(db => db.Annotations.Single(a => a.ArticleId == article.Id).Id));
    }

    [Fact]
    public async Task An_annotation_gets_items_and_is_read_by_id_slug_and_text()
    {
        // The second user posts the same AnnotationId and text. The test expects this to add an
        // item to the existing annotation instead of creating a new one.
        var (article, _, author, id) = await Annotated("annot1");
        var other = await factory.UserClient("0xannot1-other");
        (await other.PostAsJsonAsync($"/Articles/{article.Id}/annotation", new
        {
            AnnotationId = "annot1-hl", AnnotationText = "le passage annot1", Content = "Seconde", Sources = new[] { new { Name = "ref", SourceUrl = "https://example.org" } }
        })).EnsureSuccessStatusCode();
        var anonymous = factory.CreateClient();

        var byId = await anonymous.GetFromJsonAsync<AnnotationDto>($"/Articles/{article.Id}/annotation/{id}");
        var bySlug = await anonymous.GetFromJsonAsync<AnnotationDto>($"/Articles/{article.Id}/annotation?slug=annot1-hl");
        var byText = await anonymous.GetFromJsonAsync<AnnotationDto>($"/Articles/{article.Id}/annotation?text=le passage annot1");
        // This request gives neither an id, a slug nor a text.
        var neither = await anonymous.GetAsync($"/Articles/{article.Id}/annotation");

        // Items are expected in posting order: the author's item first with two sources, then the
        // other user's item with its single source.
        Assert.Equal(("0xannot1-author", 2, "ref"), (byId.Creator.UserId, byId.AnnotationItems.Count, byId.AnnotationItems[1].Sources.Single().Name));
        // Source order is not fixed, so the names are sorted before comparing.
        Assert.Equal(["note.pdf", "site"], byId.AnnotationItems[0].Sources.Select(d => d.Name).Order());
        Assert.Equal((id, id), (bySlug.Id, byText.Id));
        Assert.Equal("SLUG_OR_TEXT_REQUIRED", await neither.Content.ReadAsStringAsync());
        // Each annotation post notifies the article owner, hence two notifications.
        Assert.Equal(2, factory.Db(db => db.Notifications.Count(n => n.ReceiverId == "0xannot1-owner" && n.Subject == "Nouvelle annotation")));
        // Three hundred default-format GUIDs of 36 characters each give 10800 characters. That is
        // far above what one B-tree index entry can hold, so this post succeeds only with the hash
        // index on AnnotationText.
        var longText = string.Concat(Enumerable.Range(0, 300).Select(_ => Guid.NewGuid()));
        (await other.PostAsJsonAsync($"/Articles/{article.Id}/annotation", new { AnnotationId = "annot1-long", AnnotationText = longText, Content = "Longue" })).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task Annotations_are_listed_with_highlights_for_approved_items_by_ids_or_for_history()
    {
        var (article, owner, author, id) = await Annotated("annot2");
        (await author.PostAsJsonAsync($"/Articles/{article.Id}/annotation", new { AnnotationId = "annot2-other", AnnotationText = "autre", Content = "x" })).EnsureSuccessStatusCode();
        var itemId = factory.Db(db => db.AnnotationItems.Single(i => i.AnnotationId == id).Id);
        (await owner.PutAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}/update-status", new { Status = "APPROVED" })).EnsureSuccessStatusCode();
        var anonymous = factory.CreateClient();

        var all = await anonymous.GetFromJsonAsync<PaginationResult<AnnotationDto>>($"/Articles/{article.Id}/annotation/all");
        // With Pagination=false the response is a bare list rather than a PaginationResult.
        var byIds = await anonymous.GetFromJsonAsync<List<AnnotationDto>>($"/Articles/{article.Id}/annotation/all?AnnotationIds=annot2-hl&Pagination=false");
        var history = await anonymous.GetFromJsonAsync<PaginationResult<AnnotationDto>>($"/Articles/{article.Id}/annotation/all?ForHistory=true");

        Assert.Equal([("annot2-hl", true), ("annot2-other", false)], all.Rows.Select(a => (a.AnnotationId, a.IsHighlighted)).OrderBy(a => a.AnnotationId));
        // The same approved annotation comes back unhighlighted when filtered by AnnotationIds.
        // IsHighlighted is expected only in the unfiltered listing.
        Assert.Equal(("annot2-hl", false), (byIds.Single().AnnotationId, byIds.Single().IsHighlighted));
        // History lists both annotations and highlights none of them.
        Assert.Equal(2, history.TotalRowCount);
        Assert.DoesNotContain(history.Rows, a => a.IsHighlighted);
    }

    [Fact]
    public async Task An_item_is_updated_by_its_author_while_pending_and_its_status_set_by_the_owner_or_a_moderator()
    {
        var (article, owner, author, id) = await Annotated("annot3");
        var moderator = await factory.UserClient("0xannot3-moderator", "MODERATOR");
        var itemId = factory.Db(db => db.AnnotationItems.Single(i => i.AnnotationId == id).Id);

        // The article owner did not write the item, so the owner's edit is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await owner.PutAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}", new { Content = "pas à moi" })).StatusCode);
        (await author.PutAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}", new { Content = "Corrigée" })).EnsureSuccessStatusCode();
        // The author may edit the item but not set its status, and gets 401 for trying.
        Assert.Equal(HttpStatusCode.Unauthorized, (await author.PutAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}/update-status", new { Status = "APPROVED" })).StatusCode);
        (await moderator.PutAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}/update-status", new { Status = "REJECTED" })).EnsureSuccessStatusCode();
        // After the moderator rejects the item, the author's edit is refused, and the stored
        // content stays Corrigée.
        var late = await author.PutAsJsonAsync($"/Articles/{article.Id}/annotation/{itemId}", new { Content = "Trop tard" });

        Assert.Equal(HttpStatusCode.BadRequest, late.StatusCode);
        var item = factory.Db(db => db.AnnotationItems.Single(i => i.Id == itemId));
        Assert.Equal(("Corrigée", Com.Brimedor.Domains.Enums.Status.REJECTED), (item.Content, item.Status));
        // The rejection notice is the only notification the item's author gets in this test.
        Assert.Equal("Annotation refusée", factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xannot3-author").Subject));
    }

    [Fact]
    public async Task Items_and_annotations_are_deleted_by_a_moderator_and_items_liked()
    {
        var (article, owner, author, id) = await Annotated("annot4");
        var moderator = await factory.UserClient("0xannot4-moderator", "MODERATOR");
        var itemId = factory.Db(db => db.AnnotationItems.Single(i => i.AnnotationId == id).Id);

        (await owner.PostAsJsonAsync($"/Articles/{itemId}/like-dislike-annotationitem", new { IsLike = true })).EnsureSuccessStatusCode();
        var liked = await owner.GetFromJsonAsync<AnnotationDto>($"/Articles/{article.Id}/annotation/{id}");
        (await owner.PostAsJsonAsync($"/Articles/{itemId}/like-dislike-annotationitem", new { IsLike = false })).EnsureSuccessStatusCode();
        var disliked = await owner.GetFromJsonAsync<AnnotationDto>($"/Articles/{article.Id}/annotation/{id}");
        // Liking and then disliking moves the single count, from 1 like and 0 dislikes to 0 and 1.
        // IsLikedOrDisliked follows the last choice: true after the like, false after the dislike.
        Assert.Equal((1, 0, true), (liked.AnnotationItems[0].NbLike, liked.AnnotationItems[0].NbDislike, liked.AnnotationItems[0].IsLikedOrDisliked));
        Assert.Equal((0, 1, false), (disliked.AnnotationItems[0].NbLike, disliked.AnnotationItems[0].NbDislike, disliked.AnnotationItems[0].IsLikedOrDisliked));

        // Deleting an item needs a moderator, and even the item's author gets 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await author.DeleteAsync($"/Articles/{article.Id}/annotation/item/{itemId}")).StatusCode);
        (await moderator.DeleteAsync($"/Articles/{article.Id}/annotation/item/{itemId}")).EnsureSuccessStatusCode();
        // With its only item deleted, the annotation is read back with AnnotationItems null, not
        // an empty list.
        Assert.Null((await owner.GetFromJsonAsync<AnnotationDto>($"/Articles/{article.Id}/annotation/{id}")).AnnotationItems);
        // The article owner cannot delete the annotation itself. Only the moderator's delete
        // succeeds, after which the read answers ANNOTATION_NOT_FOUND.
        Assert.Equal(HttpStatusCode.BadRequest, (await owner.DeleteAsync($"/Articles/{article.Id}/annotation/{id}")).StatusCode);
        (await moderator.DeleteAsync($"/Articles/{article.Id}/annotation/{id}")).EnsureSuccessStatusCode();
        Assert.Equal("ANNOTATION_NOT_FOUND", await (await owner.GetAsync($"/Articles/{article.Id}/annotation/{id}")).Content.ReadAsStringAsync());
    }
}

/*
 * Checks the two ways documents leave the API. A base64 upload is written under the web root and
 * fetched back by its URL. A document attached to an article is downloaded by its id with the
 * stored bytes, content type and file name. Both tests also check that bad input gives 400.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.DTOs;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class DocumentsTests(ApiFactory factory)
{
    [Fact]
    public async Task A_base64_upload_is_served_from_the_web_root()
    {
        var client = await factory.UserClient("0xupload");
        // A real PNG from the test output folder, so the uploaded bytes are a valid image.
        var png = await File.ReadAllBytesAsync("Templates/assets/logo.png");

        var response = await client.PostAsJsonAsync("/document/upload", new { FileBase64 = "data:image/png;base64," + Convert.ToBase64String(png), Name = "logo" });

        var file = await response.Content.ReadFromJsonAsync<FileDtoOut>();
        Assert.Equal(("logo", "image/png"), (file.Name, file.MimeType));
        // An anonymous client fetches the returned Url and must get the exact uploaded bytes back.
        Assert.Equal(png, await factory.CreateClient().GetByteArrayAsync(file.Url));
        // A value that is not a data URL with base64 content is refused with 400.
        var invalid = await client.PostAsJsonAsync("/document/upload", new { FileBase64 = "not base64", Name = "x" });
        Assert.Equal(HttpStatusCode.BadRequest, invalid.StatusCode);
    }

    [Fact]
    public async Task A_stored_document_downloads_with_its_bytes_and_content_type()
    {
        var client = await factory.UserClient("0xdownload");
        var pdf = "%PDF-1.4\n"u8.ToArray();
        var article = await (await client.PostAsJsonAsync("/Articles", new
        {
            Title = "Documents", Description = "d",
            Documents = new[] { new { Name = "protocole.pdf", ContentBase64 = "data:application/pdf;base64," + Convert.ToBase64String(pdf) } }
        })).Content.ReadFromJsonAsync<ArticleDto>();

        // The Url comes from the article's DTO, so the download route is the one the API itself
        // hands out.
        var response = await client.GetAsync(article.Documents.Single().Url);

        Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
        // The download is named after the document's stored name.
        Assert.Equal("protocole.pdf", response.Content.Headers.ContentDisposition.FileName);
        Assert.Equal(pdf, await response.Content.ReadAsByteArrayAsync());
        // An unknown document id gives 400, not 404.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/document/999999/download")).StatusCode);
    }
}

/*
 * Checks that video and audio uploaded to an article are turned into HLS streams that can be
 * downloaded again. Clips are generated with ffmpeg and sent as multipart forms. Media can be sent
 * all at once, or part by part and then joined. The stored playlist path is read from the
 * Documents table, and Streamed fetches the playlist and each segment to add up the stream's
 * duration. Media sent under the wrong format is refused with a plain-text code.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class MediaTests(ApiFactory factory)
{
    // A one-second clip made by ffmpeg: video with sound (mp4) or sound only (mp3).
    private static async Task<byte[]> Clip(string extension, int frequency = 440)
    {
        // A fresh temp file per clip, so concurrent calls never overwrite each other.
        var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.{extension}");
        // For mp4 a one-second 64x64 test pattern is added as a first input and encoded as H.264
        // in yuv420p; mp3 gets only the sine tone.
        var (video, codec) = extension == "mp4" ? ("-f lavfi -i testsrc=duration=1:size=64x64:rate=10 ", "-c:v libx264 -pix_fmt yuv420p ") : ("", "");
        // -shortest cuts the output to the shorter input, so each clip lasts one second.
        using var ffmpeg = Process.Start("ffmpeg", $"-v error -y {video}-f lavfi -i sine=frequency={frequency}:duration=1 {codec}-shortest \"{path}\"");
        // The file is complete only after ffmpeg exits, so it is read after the wait.
        await ffmpeg.WaitForExitAsync();
        return await File.ReadAllBytesAsync(path);
    }

    private static ByteArrayContent Part(byte[] bytes, string contentType)
    {
        var content = new ByteArrayContent(bytes);
        content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
        return content;
    }

    private async Task<HttpResponseMessage> Upload(long articleId, string format, params (byte[] Bytes, string Type, string Name)[] files)
    {
        // Each file becomes a "Files" part named by file.Name, next to one "Formats" field.
        var form = new MultipartFormDataContent { { new StringContent(format), "Formats" } };
        foreach (var file in files) form.Add(Part(file.Bytes, file.Type), "Files", file.Name);
        // The upload is sent without a signed-in user.
        return await factory.CreateClient().PutAsync($"/Articles/upload/{articleId}", form);
    }

    // the playlist's total duration, after checking that it and its segments download from the program
    private async Task<double> Streamed(string url)
    {
        var client = factory.CreateClient();
        var playlist = await client.GetStringAsync("/" + url);
        // Keeps everything up to and including the last slash, because segment lines in the
        // playlist are relative to it.
        var folder = url[..(url.LastIndexOf('/') + 1)];
        // Every .ts segment must download from the program and not be empty.
        foreach (var segment in playlist.Split('\n').Where(l => l.EndsWith(".ts")))
            Assert.NotEmpty(await client.GetByteArrayAsync("/" + folder + segment));
        // Sums the #EXTINF durations, e.g. "#EXTINF:1.000000," loses its 8-character tag and
        // trailing comma and parses as 1.0; the invariant culture keeps the dot as the decimal
        // separator.
        return playlist.Split('\n').Where(l => l.StartsWith("#EXTINF:")).Sum(l => double.Parse(l[8..].TrimEnd(','), System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Takes the path of the newest document row with that name and strips the "data/media/" prefix
    /// to get the URL path that is served.
    /// </summary>
    private string PlaylistOf(long articleId, string name) =>
        factory.Db(db => db.Documents.Where(d => d.ArticleId == articleId && d.Name == name).OrderBy(d => d.Id).ToList().Last().Path)["data/media/".Length..];

    [Fact]
    public async Task An_uploaded_video_or_audio_becomes_an_hls_stream_and_a_mismatched_file_is_refused()
    {
        var article = await ArticlesTests.Create(await factory.UserClient("0xmedia1"), "Média");

        (await Upload(article.Id, "VIDEO", (await Clip("mp4"), "video/mp4", "clip.mp4"))).EnsureSuccessStatusCode();
        (await Upload(article.Id, "AUDIO", (await Clip("mp3"), "audio/mpeg", "son.mp3"))).EnsureSuccessStatusCode();
        var refused = await Upload(article.Id, "VIDEO", (await Clip("mp3"), "audio/mpeg", "son.mp3"));

        // The playlist sits in a folder named after itself, index_{id}_video.
        Assert.Equal($"stream/index_{article.Id}_video/index_{article.Id}_video.m3u8", PlaylistOf(article.Id, $"index_{article.Id}_video"));
        // The precision of 1 compares values rounded to one decimal place, so segment rounding
        // does not matter.
        Assert.Equal(1, await Streamed(PlaylistOf(article.Id, $"index_{article.Id}_video")), 1);
        Assert.Equal(1, await Streamed(PlaylistOf(article.Id, $"index_{article.Id}_audio")), 1);
        // An mp3 sent as VIDEO is refused with this code.
        Assert.Equal("FORMAT_NOT_SUPPORDTED", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Several_parts_of_one_video_or_audio_are_joined_before_streaming()
    {
        var article = await ArticlesTests.Create(await factory.UserClient("0xmedia2"), "Montage");

        (await Upload(article.Id, "VIDEO", (await Clip("mp4"), "video/mp4", "prises/a.mp4"), (await Clip("mp4", 880), "video/mp4", "prises/b.mp4"))).EnsureSuccessStatusCode();
        (await Upload(article.Id, "AUDIO", (await Clip("mp3"), "audio/mpeg", "a.mp3"), (await Clip("mp3", 880), "audio/mpeg", "b.mp3"))).EnsureSuccessStatusCode();

        // Two one-second parts of each kind are joined into one stream of about two seconds; the
        // video part names include a folder.
        Assert.Equal(2, await Streamed(PlaylistOf(article.Id, $"index_{article.Id}_video")), 1);
        Assert.Equal(2, await Streamed(PlaylistOf(article.Id, $"index_{article.Id}_audio")), 1);
    }

    [Fact]
    public async Task Parts_uploaded_one_by_one_are_joined_in_order_and_set_the_article_stream()
    {
        var article = await ArticlesTests.Create(await factory.UserClient("0xmedia3"), "Par parties");
        var video = await Clip("mp4");
        var client = factory.CreateClient();
        async Task<HttpResponseMessage> SendPart(string name, byte[] bytes, string format) =>
            await client.PutAsync($"/Articles/upload_by_part/{article.Id}", new MultipartFormDataContent { { new StringContent(format), "Formats" }, { Part(bytes, "video/mp4"), "File", name } });

        (await SendPart("part2", video[5000..], "VIDEO")).EnsureSuccessStatusCode();
        (await SendPart("part1", video[..5000], "VIDEO")).EnsureSuccessStatusCode();
        // Whole mp4 bytes declared as AUDIO are refused.
        var refused = await SendPart("part3", video, "AUDIO");
        (await client.PostAsync($"/Articles/concat_file/{article.Id}", new MultipartFormDataContent { { new StringContent("VIDEO"), "Formats" }, { new StringContent("mp4"), "Extension" } })).EnsureSuccessStatusCode();

        Assert.Equal("FORMAT_NOT_SUPPORDTED", await refused.Content.ReadAsStringAsync());
        var streamed = await client.GetFromJsonAsync<ArticleDto>($"/Articles/{article.Id}");
        // After the concat step the article's VideoUrl points to the new playlist.
        Assert.Equal($"stream/index_{article.Id}_video/index_{article.Id}_video.m3u8", streamed.VideoUrl);
        Assert.Equal(1, await Streamed(streamed.VideoUrl), 1);
    }
}

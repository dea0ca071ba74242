/*
 * Checks that posting a resource label returns the full label list and that posting the same label
 * again does not duplicate it. Anonymous GET must return the same list, and anonymous POST is
 * refused with 401.
 */
using System.Net;
using System.Net.Http.Json;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class ResourcesTests(ApiFactory factory)
{
    [Fact]
    public async Task Resources_are_added_once_and_listed()
    {
        var client = await factory.UserClient("0xresources");

        var added = await (await client.PostAsJsonAsync("/Resources", new { Label = "Spectromètre" })).Content.ReadFromJsonAsync<List<string>>();
        var again = await (await client.PostAsJsonAsync("/Resources", new { Label = "Spectromètre" })).Content.ReadFromJsonAsync<List<string>>();

        // This overload passes when exactly one entry equals the label, so labels left by other
        // tests in the shared database do not fail it.
        Assert.Single(added, "Spectromètre");
        Assert.Equal(added, again);
        Assert.Equal(added, await factory.CreateClient().GetFromJsonAsync<List<string>>("/Resources"));
        var anonymous = await factory.CreateClient().PostAsJsonAsync("/Resources", new { Label = "Télescope" });
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
    }
}

/*
 * Covers wallet sign-in, where the body is passed through Api.Encrypt before being posted, and
 * whitelisting through an outside subscription service. The tests check that a first sign-in
 * creates the user with a copied avatar, a welcome mail and one subscription. A soft-deleted user
 * is revived, and a payload without an address is refused. The whitelist endpoint answers false
 * when the service rejects the configured password. SubscriptionsOnStandIn asks the service
 * directly what was recorded.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class SignInTests(ApiFactory factory)
{
    /// <summary>
    /// Logs in to the subscription service, sets the returned token as a Bearer header and returns
    /// the address's subscriptions as a JSON array. An empty array means no whitelisting happened.
    /// </summary>
    private static async Task<JArray> SubscriptionsOnStandIn(string address)
    {
        using var smp = new HttpClient { BaseAddress = new Uri("http://localhost:8702") };
        var login = JObject.Parse(await (await smp.PostAsJsonAsync("/login", new { username = "brimedor", password = "brimedor" })).Content.ReadAsStringAsync());
        smp.DefaultRequestHeaders.Authorization = new("Bearer", (string)login["token"]);
        return JArray.Parse(await smp.GetStringAsync("/subscriptions/" + address));
    }

    [Fact]
    public async Task A_wallet_sign_in_creates_the_user_with_avatar_welcome_mail_and_whitelisting()
    {
        // The avatar is given as a file URI to a local asset; the byte comparison below against
        // the file under wwwroot shows the image is copied on sign-in.
        var avatar = "file://" + Path.GetFullPath("Templates/assets/logo.png");
        var response = await factory.CreateClient().PostAsJsonAsync("/Users/oauth/sign-in",
            Api.Encrypt(new { Address = "0xwallet1", Email = "wallet1@example.org", Name = "Curie", ProfileImage = avatar }));

        var user = await response.Content.ReadFromJsonAsync<UserConnected>();
        var current = await factory.Client(user.AccessToken).GetFromJsonAsync<UserDto>("/Users/current");
        // A new wallet user gets the USER role, and the Name field is stored as Lastname.
        Assert.Equal(("0xwallet1", "Curie", "USER"), (current.UserId, current.Lastname, current.Role));
        Assert.Equal(await File.ReadAllBytesAsync("Templates/assets/logo.png"), await File.ReadAllBytesAsync(Path.Combine("wwwroot", current.Avatar)));
        Assert.Contains("Curie", factory.Db(db => db.ScheduledMails.Single(m => m.EmailReceivers == "wallet1@example.org").Subject));
        Assert.Single(await SubscriptionsOnStandIn("0xwallet1"));
        // Signing in with Api.AdminAddress gives the SUPERADMIN role.
        Assert.Equal("SUPERADMIN", (await factory.SignIn(Api.AdminAddress)).Role);
    }

    [Fact]
    public async Task A_deleted_user_signing_in_again_is_revived_and_a_payload_without_address_is_refused()
    {
        var user = await factory.SignIn("0xwallet2", "wallet2@example.org");
        (await factory.Client(user.AccessToken).DeleteAsync("/Users/me")).EnsureSuccessStatusCode();

        // Signing in again with the deleted wallet and a new mail revives the same row: Email is
        // replaced and DeletedAt goes back to null.
        await factory.SignIn("0xwallet2", "wallet2.new@example.org");

        var revived = factory.Db(db => db.Users.Single(u => u.UserId == "0xwallet2"));
        Assert.Equal(("wallet2.new@example.org", null), (revived.Email, revived.DeletedAt));
        // Without an Address the sign-in is refused with 401 and the body ADDRESS_MISSING.
        var missing = await factory.CreateClient().PostAsJsonAsync("/Users/oauth/sign-in", Api.Encrypt(new { Email = "x@example.org" }));
        Assert.Equal(HttpStatusCode.Unauthorized, missing.StatusCode);
        Assert.Equal("ADDRESS_MISSING", await missing.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Whitelisting_answers_true_and_false_when_the_service_refuses_the_credentials()
    {
        var whitelisted = await factory.CreateClient().PostAsJsonAsync("/Users/Whitelist", new { user_id = "0xwallet3" });
        // With a wrong service password the whitelist call still returns a readable body holding
        // false, and no subscription exists for 0xwallet4.
        var wrongPassword = factory.WithWebHostBuilder(b => b.UseSetting("AppSettings:ArtheraSMPSettings:Password", "wrong"));
        var refused = await wrongPassword.CreateClient().PostAsJsonAsync("/Users/Whitelist", new { user_id = "0xwallet4" });

        Assert.True(await whitelisted.Content.ReadFromJsonAsync<bool>());
        Assert.False(await refused.Content.ReadFromJsonAsync<bool>());
        Assert.Single(await SubscriptionsOnStandIn("0xwallet3"));
        Assert.Empty(await SubscriptionsOnStandIn("0xwallet4"));
    }
}

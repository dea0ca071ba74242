/*
 * Runs the one-time-password endpoints end to end through the shared ApiFactory. The first test
 * requests a code and reads the six digits back from the queued mail row. It then checks a right
 * code and a wrong one, and shows that an address already held by a user is refused. The second
 * test gives two wallet users a mail and password, then signs in with them through sign-in2. Each
 * test uses its own addresses because the Single lookups on shared tables throw when more than one
 * row matches.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class OtpTests(ApiFactory factory)
{
    [Fact]
    public async Task An_otp_is_mailed_and_checked_by_the_mpc_service_and_a_used_email_is_refused()
    {
        var client = factory.CreateClient();
        (await client.PostAsJsonAsync("/Users/otp-login", new { seed = 7, user_id = "otp1@example.org" })).EnsureSuccessStatusCode();
        // The code comes from the stored mail content, not from the response. The first run of six
        // digits is taken, and Single throws if more than one mail was queued for this address.
        var otp = Regex.Match(factory.Db(db => db.ScheduledMails.Single(m => m.EmailReceivers == "otp1@example.org").Content), "\\d{6}").Value;

        // A matching code returns a body read as MpcOtpCheckingResponse, and the checks below
        // expect a 64-character hashed id and a public key starting with 0x.
        var good = await (await client.PostAsJsonAsync("/Users/check-otp", new { seed = 7, user_id = "otp1@example.org", otp })).Content.ReadFromJsonAsync<MpcOtpCheckingResponse>();
        // A wrong code is not answered with an error status; the test expects 204 No Content.
        var wrong = await client.PostAsJsonAsync("/Users/check-otp", new { seed = 7, user_id = "otp1@example.org", otp = "x" });

        Assert.Equal(64, good.HashedUserId.Length);
        Assert.StartsWith("0x", good.PublicKey);
        Assert.Equal(HttpStatusCode.NoContent, wrong.StatusCode);
        // Signing in a wallet with otp2's address first puts that address in use, so the OTP
        // request for it below gets 401.
        await factory.SignIn("0xotp2", "otp2@example.org");
        var used = await client.PostAsJsonAsync("/Users/otp-login", new { seed = 8, user_id = "otp2@example.org" });
        Assert.Equal(HttpStatusCode.Unauthorized, used.StatusCode);
    }

    [Fact]
    public async Task Mail_and_password_sign_in_goes_through_the_otp_check_and_refuses_a_wrong_password()
    {
        var user = await factory.SignIn("0xotp3", "otp3@example.org");
        (await factory.Client(user.AccessToken).PutAsJsonAsync("/Users", new { Email = "otp3@example.org", Password = "Pa55word" })).EnsureSuccessStatusCode();
        // The second user gets the same password so that the final check can compare their two
        // stored Password values and expect them to differ.
        var twin = await factory.SignIn("0xotp4", "otp4@example.org");
        (await factory.Client(twin.AccessToken).PutAsJsonAsync("/Users", new { Email = "otp4@example.org", Password = "Pa55word" })).EnsureSuccessStatusCode();
        var client = factory.CreateClient();

        var signedIn = await (await client.PostAsJsonAsync("/Users/oauth/sign-in2", new { email = "otp3@example.org", password = "Pa55word" })).Content.ReadFromJsonAsync<UserConnected>();
        var wrong = await client.PostAsJsonAsync("/Users/oauth/sign-in2", new { email = "otp3@example.org", password = "nope" });

        Assert.Equal(64, signedIn.HashedUserId.Length);
        Assert.StartsWith("0x", signedIn.PublicKey);
        // The access token from sign-in2 resolves to 0xotp3, the wallet account that set this mail
        // and password.
        Assert.Equal("0xotp3", (await factory.Client(signedIn.AccessToken).GetFromJsonAsync<UserDto>("/Users/current")).UserId);
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        Assert.NotEqual(factory.Db(db => db.Users.Single(u => u.UserId == "0xotp3").Password), factory.Db(db => db.Users.Single(u => u.UserId == "0xotp4").Password));
    }
}

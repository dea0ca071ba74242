/*
 * Exercises account endpoints: sign-up activation, password reset tokens, and reading, listing,
 * counting, updating and stepping profiles. It also covers self and admin deletion, role and
 * voting permissions, and the 403 answer for a token whose user row is gone. Tokens are taken from
 * the newest queued mail with QueuedMail and a regex. Rows are read or edited directly through
 * factory.Db to set up and check states the API does not expose.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using Com.Brimedor.Domains.Dtos;
using Microsoft.EntityFrameworkCore;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class UsersTests(ApiFactory factory)
{
    /// <summary>
    /// Orders the receiver's mails by Id in the query and takes the last one from the loaded list,
    /// so a second reset mail wins over the first. Last throws if nothing was queued.
    /// </summary>
    private string QueuedMail(string receiver) =>
        factory.Db(db => db.ScheduledMails.Where(m => m.EmailReceivers == receiver).OrderBy(m => m.Id).ToList().Last().Content);

    [Fact]
    public async Task Sign_up_mails_an_activation_link_whose_token_sets_the_password()
    {
        var client = factory.CreateClient();
        (await client.PostAsJsonAsync("/Users/oauth/sign-up", "new.member@example.org")).EnsureSuccessStatusCode();
        // The token is everything after "token=" up to the next double quote in the mail content.
        var token = Regex.Match(QueuedMail("new.member@example.org"), "activate_account\\?token=([^\"]+)").Groups[1].Value;

        var response = await client.PostAsJsonAsync("/Users/oauth/set_password", new { token, password = "P4ssword" });

        var user = await response.Content.ReadFromJsonAsync<UserConnected>();
        var current = await factory.Client(user.AccessToken).GetFromJsonAsync<UserDto>("/Users/current");
        Assert.Equal("new.member@example.org", current.Email);
        Assert.NotNull(factory.Db(db => db.Users.Single(u => u.Email == "new.member@example.org").Password));
        // An unknown token is refused with 401.
        var again = await client.PostAsJsonAsync("/Users/oauth/set_password", new { token = "not-a-token", password = "x" });
        Assert.Equal(HttpStatusCode.Unauthorized, again.StatusCode);
    }

    [Fact]
    public async Task A_reset_token_sets_the_password_once_and_not_when_expired()
    {
        var user = await factory.SignIn("0xreset", "reset@example.org");
        var client = factory.CreateClient();
        (await client.PostAsJsonAsync("/Users/oauth/reset_password", new { email = "reset@example.org" })).EnsureSuccessStatusCode();
        var token = Regex.Match(QueuedMail("reset@example.org"), "reset_password\\?token=([^\"]+)").Groups[1].Value;

        var first = await client.PutAsJsonAsync("/Users/oauth/reset_password", new { token, password = "Secret1" });
        // Reusing the token fails: the first reset returns 200 and the second returns 401. The
        // sign-in that follows proves Secret1 is the password now in force.
        var second = await client.PutAsJsonAsync("/Users/oauth/reset_password", new { token, password = "Secret2" });

        Assert.Equal(HttpStatusCode.OK, first.StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, second.StatusCode);
        (await client.PostAsJsonAsync("/Users/oauth/sign-in2", new { email = "reset@example.org", password = "Secret1" })).EnsureSuccessStatusCode();

        (await client.PostAsJsonAsync("/Users/oauth/reset_password", new { email = "reset@example.org" })).EnsureSuccessStatusCode();
        // Moves the expiry of every unused token one minute into the past, so the fresh token read
        // next is refused as expired.
        factory.Db(db => db.PasswordResetTokens.Where(t => !t.IsUsed).ExecuteUpdate(s => s.SetProperty(t => t.ExpirationDateTime, DateTime.UtcNow.AddMinutes(-1))));
        token = Regex.Match(QueuedMail("reset@example.org"), "reset_password\\?token=([^\"]+)").Groups[1].Value;
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PutAsJsonAsync("/Users/oauth/reset_password", new { token, password = "Secret3" })).StatusCode);
        // A reset request for an address with no user gets 401.
        var unknown = await client.PostAsJsonAsync("/Users/oauth/reset_password", new { email = "nobody@example.org" });
        Assert.Equal(HttpStatusCode.Unauthorized, unknown.StatusCode);
    }

    [Fact]
    public async Task Users_are_read_listed_counted_updated_stepped_and_deleted()
    {
        var user = await factory.SignIn("0xusers1", "users1@example.org", "Lovelace");
        var client = factory.Client(user.AccessToken);

        (await client.PutAsJsonAsync("/Users", new
        {
            Firstname = "Ada", Lastname = "Lovelace", Email = "users1@example.org",
            BibliographySources = new[] { new { Name = "Notes", SourceUrl = "https://example.org/notes" } }
        })).EnsureSuccessStatusCode();
        (await client.PutAsync("/Users/0xusers1/step/2", null)).EnsureSuccessStatusCode();

        var read = await client.GetFromJsonAsync<UserDto>("/Users/0xusers1");
        Assert.Equal(("Ada", 2, "Notes"), (read.Firstname, read.Step, read.BibliographySources.Single().Name));
        // "ovela" matches part of "Lovelace". Pagination=false returns a plain list, while
        // PageSize=1 returns a PaginationResult with total and page row counts.
        var listed = await client.GetFromJsonAsync<List<UserDto>>("/Users?Search=ovela&Role=USER&Pagination=false");
        Assert.Equal("0xusers1", Assert.Single(listed).UserId);
        var paged = await client.GetFromJsonAsync<Com.Brimedor.Models.Response.PaginationResult<UserDto>>("/Users?Search=ovela&PageSize=1");
        Assert.Equal((1, 1), (paged.TotalRowCount, paged.RowCount));
        // The expected count is read from the database just before the call because other tests in
        // the collection also add USER rows. The body has the form {"count":N}.
        var usersBefore = factory.Db(db => db.Users.Count(u => u.Role == Com.Brimedor.Domains.Enums.Role.USER));
        Assert.Equal($"{{\"count\":{usersBefore}}}", await client.GetStringAsync("/Users/count?Role=USER"));

        var other = await factory.UserClient("0xusers2");
        // Another user reading 0xusers1 gets the USER_NOT_FOUND body, and cannot change its step
        // or delete it.
        Assert.Equal("USER_NOT_FOUND", await (await other.GetAsync("/Users/0xusers1")).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.Unauthorized, (await other.PutAsync("/Users/0xusers1/step/5", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await other.DeleteAsync("/Users/0xusers1")).StatusCode);
        (await other.DeleteAsync("/Users/me")).EnsureSuccessStatusCode();
        // Deleting through /Users/me keeps the row but clears Email and sets DeletedAt.
        var deleted = factory.Db(db => db.Users.Single(u => u.UserId == "0xusers2"));
        Assert.Equal((null, true), (deleted.Email, deleted.DeletedAt.HasValue));
        (await factory.Client((await factory.SignIn(Api.AdminAddress)).AccessToken).DeleteAsync("/Users/0xusers1")).EnsureSuccessStatusCode();
        // After the admin deletes 0xusers1, it no longer appears in the unpaged list.
        Assert.DoesNotContain(await client.GetFromJsonAsync<List<UserDto>>("/Users?Pagination=false"), u => u.UserId == "0xusers1");
    }

    [Fact]
    public async Task Only_a_superadmin_changes_a_role_and_only_the_committee_or_admin_toggles_voting()
    {
        var user = await factory.UserClient("0xroles1");
        // A plain user setting its own role to SUPERADMIN gets 401, and so does its attempt to
        // toggle voting.
        var refused = await user.PutAsJsonAsync("/Users/0xroles1", new { Email = "0xroles1@example.org", Role = "SUPERADMIN" });
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await user.PutAsync("/Users/0xroles1/toggle-voting", null)).StatusCode);

        var committee = await factory.UserClient("0xroles2", "SCIENTIFICCOMMITTEE");
        (await committee.PutAsync("/Users/0xroles1/toggle-voting", null)).EnsureSuccessStatusCode();

        var roles1 = await user.GetFromJsonAsync<UserDto>("/Users/0xroles1");
        // One toggle by a committee member leaves VoteEnabled true and the role still USER.
        Assert.Equal(("USER", true), (roles1.Role, roles1.VoteEnabled));
        Assert.Equal("SCIENTIFICCOMMITTEE", (await committee.GetFromJsonAsync<UserDto>("/Users/0xroles2")).Role);
    }

    [Fact]
    public async Task A_token_whose_user_no_longer_exists_is_answered_403()
    {
        var user = await factory.SignIn("0xghost");
        // Removing the row directly leaves a still-valid token for a user that no longer exists,
        // and the API answers 403 with USER_NOT_FOUND.
        factory.Db(db => db.Users.Where(u => u.UserId == "0xghost").ExecuteDelete());

        var response = await factory.Client(user.AccessToken).GetAsync("/Users/current");

        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        Assert.Equal("USER_NOT_FOUND", await response.Content.ReadAsStringAsync());
    }
}

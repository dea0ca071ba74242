/*
 * Connects two SignalR clients to the /socket hub over the in-memory test server, one with a
 * committee member's access token and one without. Creating an article must push an
 * OnProjectSubmission event carrying the new article's id to the tokened client only. This shows
 * the hub puts a connection in its role group based on the token, not on the userId query string.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class HubTests(ApiFactory factory)
{
    /// <summary>
    /// Both connections pass the same userId in the query string, so the token is the only
    /// difference between them.
    /// </summary>
    private HubConnection Connection(string token) => new HubConnectionBuilder()
        .WithUrl(new Uri(factory.Server.BaseAddress, "/socket?userId=0xhub-committee"), o =>
        {
            // Long polling runs over plain HTTP requests, which the handler from factory.Server
            // can carry.
            o.Transports = HttpTransportType.LongPolling;
            o.HttpMessageHandlerFactory = _ => factory.Server.CreateHandler();
            o.AccessTokenProvider = () => Task.FromResult(token);
        })
        .Build();

    [Fact]
    public async Task A_hub_client_joins_its_role_group_and_receives_the_submission_event()
    {
        // Registers the user with the committee role before signing in, so the token carries that
        // role.
        await factory.UserClient("0xhub-committee", "SCIENTIFICCOMMITTEE");
        var committee = await factory.SignIn("0xhub-committee");
        var owner = await factory.UserClient("0xhub-owner");
        await using var connection = Connection(committee.AccessToken);
        await using var withoutToken = Connection(null);
        var received = new TaskCompletionSource<long>();
        var receivedWithoutToken = false;
        // The payload arrives as a dictionary; only its "id" entry is read.
        connection.On<Dictionary<string, long>>("OnProjectSubmission", payload => received.TrySetResult(payload["id"]));
        withoutToken.On<Dictionary<string, long>>("OnProjectSubmission", _ => receivedWithoutToken = true);
        await connection.StartAsync();
        await withoutToken.StartAsync();

        var article = await ArticlesTests.Create(owner, "Temps réel");

        // Waits up to ten seconds for the event, then compares its id with the created article.
        Assert.Equal(article.Id, await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        // An event that never arrives cannot be awaited, so the test waits a fixed second before
        // checking that the tokenless client got nothing.
        await Task.Delay(1000);
        Assert.False(receivedWithoutToken);
    }
}

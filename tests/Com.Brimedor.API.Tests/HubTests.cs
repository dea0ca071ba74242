using System.Net.Http.Json;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class HubTests(ApiFactory factory)
{
    [Fact]
    public async Task A_hub_client_joins_its_role_group_and_receives_the_submission_event()
    {
        await factory.UserClient("0xhub-committee", "SCIENTIFICCOMMITTEE");
        var owner = await factory.UserClient("0xhub-owner");
        await using var connection = new HubConnectionBuilder()
            .WithUrl(new Uri(factory.Server.BaseAddress, "/socket?userId=0xhub-committee"), o =>
            {
                o.Transports = HttpTransportType.LongPolling;
                o.HttpMessageHandlerFactory = _ => factory.Server.CreateHandler();
            })
            .Build();
        var received = new TaskCompletionSource<long>();
        connection.On<Dictionary<string, long>>("OnProjectSubmission", payload => received.TrySetResult(payload["id"]));
        await connection.StartAsync();

        var article = await ArticlesTests.Create(owner, "Temps réel");

        Assert.Equal(article.Id, await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }
}

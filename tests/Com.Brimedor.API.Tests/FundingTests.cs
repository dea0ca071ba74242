/*
 * Checks that supporting an article only counts a payment intent that the payment service reports
 * as paid. It also checks that an intent is counted once, that the amount is added to the article
 * and to the supporter row, and that the owner gets both a mail and a notification.
 */
using System.Net;
using System.Net.Http.Json;
using Com.Brimedor.Domains.Dtos;

namespace Com.Brimedor.API.Tests;

[Collection("api")]
public class FundingTests(ApiFactory factory)
{
    [Fact]
    public async Task Only_a_paid_intent_funds_the_article_once_and_the_owner_is_told()
    {
        var owner = await factory.UserClient("0xfunded");
        var article = await (await owner.PostAsJsonAsync("/Articles", new { Title = "Financé", Description = "d", FundingAmount = 100 })).Content.ReadFromJsonAsync<ArticleDto>();
        var supporter = await factory.UserClient("0xsupporter");

        // This intent was never marked paid, so the support is refused and no supporter row is
        // written.
        var unpaid = await supporter.PostAsJsonAsync($"/Articles/{article.Id}/support", new { PaymentIntentId = "pi_unpaid_1" });
        Assert.Equal(HttpStatusCode.BadRequest, unpaid.StatusCode);
        Assert.Equal(0, factory.Db(db => db.Supporters.Count(s => s.ArticleId == article.Id)));

        // Client for the payment stub, whose test route marks an intent as succeeded with a given
        // amount.
        using var stripe = new HttpClient { BaseAddress = new Uri("http://localhost:8703") };
        (await stripe.PostAsJsonAsync("/test/payment_intents/pi_paid_1/succeed", new { amount = 2550 })).EnsureSuccessStatusCode();
        (await supporter.PostAsJsonAsync($"/Articles/{article.Id}/support", new { PaymentIntentId = "pi_paid_1" })).EnsureSuccessStatusCode();
        // Reusing an intent that has already been counted is refused.
        var twice = await supporter.PostAsJsonAsync($"/Articles/{article.Id}/support", new { PaymentIntentId = "pi_paid_1" });

        Assert.Equal(HttpStatusCode.BadRequest, twice.StatusCode);
        // The intent's amount is in hundredths: 2550 becomes 25.5, added to a FundingCollected
        // that started at zero.
        Assert.Equal(25.5f, factory.Db(db => db.Articles.Single(a => a.Id == article.Id).FundingCollected));
        var recorded = factory.Db(db => db.Supporters.Single(s => s.ArticleId == article.Id));
        Assert.Equal(("0xsupporter", 25.5f), (recorded.UserId, recorded.FundAmount));
        // The owner's mail subject mentions the article title.
        Assert.Contains("Financé", factory.Db(db => db.ScheduledMails.Single(m => m.EmailReceivers == "0xfunded@example.org" && m.Subject.Contains("financement")).Subject));
        Assert.Contains("Financé", factory.Db(db => db.Notifications.Single(n => n.ReceiverId == "0xfunded" && n.Subject == "Nouveau financement").Content));
    }
}

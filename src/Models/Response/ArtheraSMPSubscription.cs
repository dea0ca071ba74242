/*
 * Subscription entry returned by ArtheraSMPService, with an id and a wallet address.
 */
namespace Com.Brimedor.Models.Response;

public class ArtheraSMPSubscription
{
    public string Id { get; set; }

    public string WalletAddress { get; set; }
}

/*
 * Declares a login call that returns a string, plus a subscription lookup by wallet address and
 * account whitelisting, both of which take a token string first.
 */
using Com.Brimedor.Models.Response;

namespace Com.Brimedor.Services.Interfaces
{
    public interface IArtheraSMPService
    {
        public Task<string> Login();
        public Task<List<ArtheraSMPSubscription>> GetSubscriptionsByWalletAddress(string token, string walletAddress);
        public Task<bool> WhitelistAccount(string token, string accountId);
    }
}

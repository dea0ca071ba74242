/*
 * Posts credentials from the ArtheraSMPSettings section to /login, then lists subscriptions for a
 * wallet address and whitelists accounts using the returned bearer token. Every call goes through
 * SendAsync, which joins Host and path, attaches the token and a JSON body when given, and throws
 * on any non-success status with the status code and body text. One static HttpClient is shared by
 * all instances.
 */
using System.Net.Http.Headers;
using System.Text;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Services.Interfaces;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace com.Brimedor.Services.Impls
{
    // HTTP client of the Arthera SMP API at ArtheraSMPSettings.Host: Login gives the token that the other calls send.
    public class ArtheraSMPService : IArtheraSMPService
    {
        /// <summary>
        /// Static so every instance reuses one client and its connections instead of creating a
        /// client per service.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly ArtheraSMPSettings _settings;

        public ArtheraSMPService(IOptions<AppSettings> appSettings)
        {
            // Settings are read once at construction; later changes to the options are not seen by
            // this instance.
            _settings = appSettings.Value.ArtheraSMPSettings;
        }

        public async Task<string> Login()
        {
            // Sends no token; only the token field of the JSON reply is read.
            var response = await SendAsync(HttpMethod.Post, "/login", null, new { username = _settings.Username, password = _settings.Password });
            return JsonConvert.DeserializeAnonymousType(response, new { token = "" }).token;
        }

        public async Task<List<ArtheraSMPSubscription>> GetSubscriptionsByWalletAddress(string token, string walletAddress)
        {
            // EscapeDataString keeps characters such as / or ? in the address from changing the
            // request path.
            var response = await SendAsync(HttpMethod.Get, "/subscriptions/" + Uri.EscapeDataString(walletAddress), token, null);
            return JsonConvert.DeserializeObject<List<ArtheraSMPSubscription>>(response);
        }

        public async Task<bool> WhitelistAccount(string token, string accountId)
        {
            // The reply body is ignored; failures surface as the exception from SendAsync, so a
            // returned true only means the call succeeded.
            await SendAsync(HttpMethod.Post, "/whitelist", token, new { accountId });
            return true;
        }

        private async Task<string> SendAsync(HttpMethod method, string path, string token, object body)
        {
            // TrimEnd prevents a double slash: a Host ending in '/' plus '/login' yields a single
            // slash.
            var request = new HttpRequestMessage(method, _settings.Host.TrimEnd('/') + path);
            // A null token sends no Authorization header, which Login relies on.
            if (token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            // The body is read before the status check so the error message can include it.
            var response = await _httpClient.SendAsync(request);
            var content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("ARTHERA_SMP_ERROR: " + (int)response.StatusCode + " " + content);
            }
            return content;
        }
    }
}

/*
 * Test helpers that sign users in through the encrypted wallet sign-in endpoint and hand back
 * clients carrying their bearer tokens. Encrypt builds the request body and SignIn posts it.
 * UserClient grants a role through the admin account when one is asked for, and Client attaches a
 * token to a fresh client of the test server.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using Com.Brimedor.Domains.Dtos;
using Newtonsoft.Json;

namespace Com.Brimedor.API.Tests;

public static class Api
{
    public const string Secret32Key = "BrimedorLocalSecretKey0123456789";
    public const string AdminAddress = "0xadmin";

    // The payload of a wallet sign-in, AES-CBC encrypted with Secret32Key as EncryptionHelper decrypts it.
    public static object Encrypt(object payload)
    {
        using var aes = Aes.Create();
        // The UTF-8 bytes must be 16, 24 or 32 long, or the Key setter throws.
        aes.Key = Encoding.UTF8.GetBytes(Secret32Key);
        // A new random IV per call means equal payloads still give different tokens.
        aes.GenerateIV();
        var plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(payload));
        var cipher = aes.EncryptCbc(plain, aes.IV);
        // EncryptCbc pads with PKCS7 by default. The IV is sent as hex and the ciphertext as
        // base64.
        return new { iv = Convert.ToHexString(aes.IV), token = Convert.ToBase64String(cipher) };
    }

    public static async Task<UserConnected> SignIn(this ApiFactory factory, string address, string email = null, string name = "Test")
    {
        // A missing email defaults to the address plus @example.org, which the article tests rely
        // on to find their scheduled mails.
        var response = await factory.CreateClient().PostAsJsonAsync("/Users/oauth/sign-in",
            Encrypt(new { Address = address, Email = email ?? address + "@example.org", Name = name }));
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<UserConnected>();
    }

    // A user of the given role: the admin sets it, then the user signs in again for a token that carries it.
    public static async Task<HttpClient> UserClient(this ApiFactory factory, string address, string role = "USER")
    {
        var user = await factory.SignIn(address);
        if (role != "USER")
        {
            // The role change goes through the admin's own signed-in client and sends the user's
            // current Email along with the role.
            var admin = factory.Client((await factory.SignIn(AdminAddress)).AccessToken);
            (await admin.PutAsJsonAsync("/Users/" + address, new { Email = user.Email, Role = role })).EnsureSuccessStatusCode();
            user = await factory.SignIn(address);
        }
        return factory.Client(user.AccessToken);
    }

    public static HttpClient Client(this ApiFactory factory, string token)
    {
        // Each call returns a new client, so tokens never leak between users.
        var client = factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }
}

/*
 * Profile data for OAuth sign-in: address, email, name and profile image.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class OAuthRequest
{
    public string Address { get; set; }

    public string Email { get; set; }

    public string Name { get; set; }

    public string ProfileImage { get; set; }
}

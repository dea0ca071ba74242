/*
 * Mutable session payload for a signed-in user: profile fields, Step and VoteEnabled, plus the
 * access token with its expiration, a hashed user id and a public key.
 */
namespace Com.Brimedor.Domains.Dtos;

public class UserConnected
{
    public string UserId { get; set; }

    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public string Email { get; set; }

    public string Avatar { get; set; }

    public string Role { get; set; }

    public int Step { get; set; }

    public bool VoteEnabled { get; set; }

    public string AccessToken { get; set; }

    public DateTime TokenExpiration { get; set; }

    public string HashedUserId { get; set; }

    public string PublicKey { get; set; }
}

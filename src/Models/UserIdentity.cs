using System;

namespace Com.Brimedor.Models;

public struct UserIdentity
{
    public string UserId { get; set; }
    public string Role { get; set; }
    public string Email { get; set; }
    public DateTime? TokenExpiration { get; set; }
}

/*
 * Holds a caller's user id, optional role, email and token expiry for authorisation checks.
 */
using System;
using Com.Brimedor.Domains.Enums;

namespace Com.Brimedor.Models;

public class UserIdentity
{
    public string UserId { get; set; }
    public Role? Role { get; set; }
    public string Email { get; set; }
    public DateTime? TokenExpiration { get; set; }
}

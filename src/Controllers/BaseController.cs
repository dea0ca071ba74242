/*
 * Exposes the caller's claims to derived controllers: the "address" claim as user id and the role
 * claim as a raw string and as a parsed Role.
 */
using System.Security.Claims;
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Models;
using Microsoft.AspNetCore.Mvc;

namespace Com.Brimedor.Controllers;

[ApiController]
public class BaseController : ControllerBase
{
    protected string UserId
    {
        get
        {
            // SingleOrDefault yields null when the claim is missing and throws when it occurs more
            // than once.
            return User.Claims.Where(c => c.Type.Equals("address")).Select(c => c.Value).SingleOrDefault();
        }
    }
    
    protected string UserRole
    {
        get
        {
            return User.Claims
                .Where(c => c.Type == ClaimTypes.Role)
                .Select(c => c.Value)
                .SingleOrDefault();
        }
    }
    
    protected UserIdentity UserIdentity
    {
        get
        {
            return new UserIdentity()
            {
                UserId = UserId,
                Role = long.TryParse(User.Claims
                    .Where(c => c.Type == ClaimTypes.Role)
                    .Select(c => c.Value)
                    .SingleOrDefault(), out var roleId) ? (Role)roleId : null
            };
        }
    }
}

using System.Security.Claims;
using Com.Brimedor.Domains.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Com.Brimedor.Infrastructure.Helpers
{
    // [AttributeUsage] indicates that our attribute can only be used at those places
    // where we have mentioned in the attribute. In our case, the [AttributeUsage] attribute indicates
    // that the Authorize Attribute can be placed on a class or on a method.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAttribute : Attribute, IAuthorizationFilter
    {
        private readonly IList<Role> _roles;
        /// <summary>
        /// With no roles, any request with at least one claim passes.
        /// </summary>
        public AuthorizeAttribute(params Role[] roles)
        {
            // roles is null only when a caller explicitly passes null.
            _roles = roles ?? new Role[] { };
        }

        public void OnAuthorization(AuthorizationFilterContext context)
        {
            try
            {
                // skip authorization if action is decorated with [AllowAnonymous] attribute
                var user = context.HttpContext?.User;
                // [AllowAnonymous] short-circuits before any claim is read.
                var allowAnonymous = context.ActionDescriptor.EndpointMetadata.OfType<AllowAnonymousAttribute>().Any();
                if (allowAnonymous)
                {
                    return;
                }

                // Identity.IsAuthenticated is never checked, only whether claims exist. A missing
                // or non-numeric role claim makes long.Parse throw, which ends in 400
                // ERROR_PRIVILEGE, not 401.
                if (user == null || !user.Claims.Any() || (_roles.Any() && !_roles.Contains((Role)long.Parse(user.Claims.Where(c=>c.Type == ClaimTypes.Role).Select(c=>c.Value).SingleOrDefault()))))
                {
                    // Setting Result stops the action from running. Leaving it null lets the
                    // request through.
                    context.Result = new JsonResult(new { message = "UNAUTHORIZED" }) { StatusCode = StatusCodes.Status401Unauthorized };
                }
            }
            catch (Exception)
            {
                context.Result = new JsonResult(new { message = "ERROR_PRIVILEGE" }) { StatusCode = StatusCodes.Status400BadRequest };
            }
        }
    }
}

using System.Net.NetworkInformation;
using System.Security.Authentication;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Http.Extensions;

namespace Com.Brimedor.Infrastructure
{
    /// <summary>
    /// Rejects authenticated requests whose address no longer resolves to a user.
    /// </summary>
    public class AccountControlMiddleware
    {
        private readonly RequestDelegate _next;

        public AccountControlMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// IUserService comes through InvokeAsync because middleware is built once. A scoped
        /// service has to be resolved per request this way.
        /// </summary>
        public async Task InvokeAsync(HttpContext context, IUserService userService)
        {
            // Vérifier si l'utilisateur est connecté
            var user = context?.User;

            // Si l'utilisateur est connecté, vérifier la validité du compte
            if (user != null && user.Identity.IsAuthenticated)
            {
                // FirstOrDefault takes the first of duplicate claims, whereas
                // BaseController.UserId throws on duplicates.
                var address = user.Claims.FirstOrDefault(c => c.Type == "address")?.Value;

                // Récupérer l'ID de l'utilisateur à partir des claims
                if (address != null)
                {
                    try
                    {
                        // Each authenticated request with an address claim costs one user lookup.
                        // Requests without that claim pass through unchecked.
                        var userDto = await userService.GetUserById(address);

                        if (userDto is null)
                        {
                            context.Response.StatusCode = StatusCodes.Status403Forbidden; // Interdiction d'accès
                            await context.Response.WriteAsync("USER_NOT_FOUND");
                            return; // Interrompre le traitement de la requête
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failed lookup also blocks the request with 403. The exception message
                        // is written as the plain-text body.
                        context.Response.StatusCode = StatusCodes.Status403Forbidden; // Interdiction d'accès
                        await context.Response.WriteAsync(ex.Message);
                        return; // Interrompre le traitement de la requête
                    }
                }
            }

            // Passer au middleware suivant
            await _next(context);
        }
    }
}

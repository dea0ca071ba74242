/*
 * Handles user accounts over HTTP: sign-in by encrypted data, by mail and password, or by one-time
 * code; sign-up; setting and resetting passwords; profile reads and updates; listing, counting,
 * whitelisting, deleting and voting toggles. Each action forwards to IUserService and mostly just
 * shapes the HTTP reply. Sign-in, sign-up, password, count and self-delete failures come back as
 * 401, most others as 400, each carrying the exception message. Actions acting on the caller take
 * the id from the address claim through BaseController.
 */
using System;
using System.Threading.Tasks;
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Domains.Models.Request;
using Com.Brimedor.Infrastructure;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Com.Brimedor.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class UsersController : BaseController
    {
        private readonly ILogger<UsersController> _logger;
        private readonly IUserService _userService;
        private readonly AppSettings _appSettings;

        public UsersController(
            ILogger<UsersController> logger, IUserService userService,
            IOptions<AppSettings> appSettings)
        {
            _logger = logger;
            _userService = userService;
            // Only the options' Value is kept, read once at construction.
            _appSettings = appSettings.Value;
        }

        [ProducesResponseType(typeof(UserConnected), StatusCodes.Status200OK)]
        [HttpPost("oauth/sign-in")]
        public async Task<IActionResult> SignIn([FromBody] EncryptedData request)
        {
            try
            {
                var result = await _userService.GetOrCreateUserByAddress(request);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                // Any exception becomes a 401 with the exception message, not only a credential
                // failure.
                return Unauthorized(e.Message);
            }
        }
        
        [ProducesResponseType(typeof(UserConnected), StatusCodes.Status200OK)]
        [HttpPost("oauth/sign-in2")]
        public async Task<IActionResult> SignInByLogin([FromBody] LoginRequest request)
        {
            try
            {
                // Mail and password travel in the JSON body of this separate sign-in2 route. On
                // success, the service result is returned unchanged.
                var result = await _userService.LoginByMailAndPassword(request);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return Unauthorized(e.Message);
            }
        }
        
        [Authorize]
        [ProducesResponseType(typeof(UserDto), StatusCodes.Status200OK)]
        [HttpGet("current")]
        public async Task<IActionResult> GetCurrentUser()
        {
            try
            {
                // The id is the caller's address claim, so the record looked up is the caller's
                // own. Without that claim, the service receives null.
                var current = await _userService.GetUserById(UserIdentity.UserId);
                return Ok(current);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        /// <summary>
        /// No Authorize attribute is set. The service signals refusal with
        /// UnauthorizedAccessException.
        /// </summary>
        [HttpPost("Whitelist")]
        public async Task<IActionResult> Whitelist([FromBody] WhitelistRequest request)
        {
            try
            {
                var current = await _userService.Whitelist(request);
                return Ok(current);
            }
            catch (UnauthorizedAccessException e)
            {
                // That case maps to 401 without logging. The specific catch must stay before the
                // general one; C# requires this, and otherwise the general catch would turn it
                // into a 400.
                return Unauthorized(e.Message);  // Appelle la méthode Unauthorized
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                return BadRequest(e.Message);
            }
        }
        
        [Authorize]
        [ProducesResponseType(typeof(UserDto), StatusCodes.Status200OK)]
        [HttpGet("{id}")]
        public async Task<IActionResult> GetUserByAddress(string id)
        {
            try
            {
                // Both the caller's identity and the requested address are passed to the service.
                var current = await _userService.GetUserByAddress(UserIdentity, id);
                return Ok(current);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }

        [Authorize]
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPut()]
        public async Task<IActionResult> UpdateProfile([FromBody] UpdateUserRequest request)
        {
            try
            {
                // The target id comes from the caller's address claim, not from the route. This
                // PUT therefore edits only the caller's own profile.
                var updated = await _userService.UpdateUser(UserIdentity, UserId, request);
                return Ok(new
                {
                    status = updated,
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        /// <summary>
        /// Two UpdateUser overloads coexist and differ by route. This one takes the target id from
        /// the URL and passes the SUPERADMIN role to Authorize.
        /// </summary>
        [Authorize(Domains.Enums.Role.SUPERADMIN)]
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPut("{id}")]
        public async Task<IActionResult> UpdateUser(string id, [FromBody] UpdateUserRequest request)
        {
            try
            {
                var updated = await _userService.UpdateUser(UserIdentity, id, request);
                return Ok(new
                {
                    status = updated,
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        /// <summary>
        /// No Authorize attribute is set on this listing.
        /// </summary>
        [ProducesResponseType(typeof(Models.Response.PaginationResult<UserDto>), StatusCodes.Status200OK)]
        [HttpGet]
        public async Task<IActionResult> GetAll(
            [FromQuery] ListUserRequest request
        )
        {
            try
            {
                var usersPaginate = await _userService.GetAll(request);
                // An explicit Pagination=false yields just the Rows array. A null or true value
                // returns the full pagination result.
                if (request.Pagination != null && !request.Pagination.Value)
                    return Ok(usersPaginate.Rows);
                return Ok(usersPaginate);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                return BadRequest(e.Message);
            }
        }

        [Authorize(Domains.Enums.Role.SUPERADMIN)]
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteUser(string id)
        {
            try
            {
                // The route id goes straight to the service, and its boolean result comes back as
                // status.
                var deleted = await _userService.DeleteUser(id);
                return Ok(new
                {
                    status = deleted,
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        [ProducesResponseType(typeof(UserConnected), StatusCodes.Status200OK)]
        [HttpPost("oauth/sign-up")]
        public async Task<IActionResult> SignUp([FromBody] string mail)
        {
            try
            {
                var result = await _userService.CreateUserByMail(mail);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return Unauthorized(e.Message);
            }
        }
        
        [ProducesResponseType(typeof(UserConnected), StatusCodes.Status200OK)]
        [HttpPost("oauth/set_password")]
        public async Task<IActionResult> SetPassword([FromBody] SetPasswordRequest request)
        {
            try
            {
                // Set-password failures map to 401, as the sign-in routes do.
                var result = await _userService.SetPassword(request);
                return Ok(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return Unauthorized(e.Message);
            }
        }
        
        [HttpPost("otp-login")]
        public async Task<IActionResult> OtpLogin([FromBody] MpcOtpRequest request)
        {
            try
            {
                // An UnauthorizedAccessException from the service becomes an unlogged 401. Any
                // other exception is logged and becomes 400.
                var current = await _userService.GetOtpByMailAsync(request);
                
                return Ok(current);
            }
            catch (UnauthorizedAccessException e)
            {
                return Unauthorized(e.Message);  // Appelle la méthode Unauthorized
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                return BadRequest(e.Message);
            }
        }
        
        [HttpPost("check-otp")]
        public async Task<IActionResult> CheckOtp([FromBody] MpcOtpChecking request)
        {
            try
            {
                // Every failure here comes back as 400, including UnauthorizedAccessException,
                // unlike the OTP request route.
                var response = await _userService.CheckOtp(request);
                return Ok(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        [Authorize]
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPut("{id}/step/{step}")]
        public async Task<IActionResult> UpdateUser(string id, int step)
        {
            // The id check uses string !=, an exact case-sensitive match. An id that differs from
            // the address claim only in letter case is refused with 401 before the service is
            // called.
            try
            {
                // a user moves only its own step
                if (id != UserId)
                    return Unauthorized("UNAUTHORIZED");

                // The step value reaches the service with no range check in this action.
                var updated = await _userService.UpdateUserStep(id, step);
                return Ok(new
                {
                    status = updated,
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        /// <summary>
        /// Either of the two listed roles is handed to the Authorize attribute. The route id names
        /// the user whose voting state the service toggles.
        /// </summary>
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPut("{id}/toggle-voting")]
        [Authorize(Domains.Enums.Role.SCIENTIFICCOMMITTEE, Domains.Enums.Role.SUPERADMIN)]
        public async Task<IActionResult> ToggleVoting(string id)
        {
            try
            {
                var toggle = await _userService.ToggleVoting(id);
                return Ok(new
                {
                    status = toggle,
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPost("oauth/reset_password")]
        public async Task<IActionResult> RequestForResetPassword([FromBody] RequestForResetPasswordRequest request)
        {
            try
            {
                // Only the request's Email property is used. Any failure is logged and answered
                // with 401.
                var response = await _userService.RequestForResetPassword(request.Email);
                return Ok(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return Unauthorized(e.Message);
            }
        }
        
        /// <summary>
        /// This shares its path with the reset request and is told apart by verb: POST asks for a
        /// reset, PUT applies it. It takes a SetPasswordRequest, the same type that set_password
        /// uses.
        /// </summary>
        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPut("oauth/reset_password")]
        public async Task<IActionResult> ResetPassword([FromBody] SetPasswordRequest request)
        {
            try
            {
                var response = await _userService.ResetPassword(request);
                return Ok(response);
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return Unauthorized(e.Message);
            }
        }
        
        [ProducesResponseType(typeof(int), StatusCodes.Status200OK)]
        [HttpGet("count")]
        public async Task<IActionResult> CountUsers(
            [FromQuery] CountRequest request
        )
        {
            try
            {
                var usersCount = await _userService.CountUsers(request);
                // The count goes back wrapped, so 12 users gives {"count": 12}. Errors here are
                // also reported as 401.
                return Ok(
                    new {
                        count = usersCount
                    }
                );
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                
                return Unauthorized(e.Message);
            }
        }

        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpDelete("me")]
        public async Task<IActionResult> DeleteMyAccount()
        {
            try
            {
                // The account removed is the one in the caller's identity; no route id is taken.
                // No Authorize attribute is set here.
                var deleted = await _userService.DeleteMyAccount(UserIdentity);
                return Ok(new
                {
                    status = deleted,
                });
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);

                return Unauthorized(e.Message);
            }
        }
    }
}

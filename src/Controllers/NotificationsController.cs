/*
 * Lists notifications for the caller and flips their read state. Both actions pass
 * INotificationService the UserIdentity built from the caller's claims. Any failure is logged and
 * answered with 400 and the exception message.
 */
using Com.Brimedor.Domains.Dtos;
using Com.Brimedor.Models.Response;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Com.Brimedor.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class NotificationsController : BaseController
    {
        private readonly ILogger<NotificationsController> _logger;
        private readonly INotificationService _notificationService;

        public NotificationsController(
            ILogger<NotificationsController> logger, INotificationService notificationService
        )
        {
            _logger = logger;
            _notificationService = notificationService;
        }

        [ProducesResponseType(typeof(PaginationResult<NotificationDto>), StatusCodes.Status200OK)]
        [HttpGet]
        public async Task<IActionResult> GetAll(
            [FromQuery] Domains.Models.Request.ListNotificationRequest request
        )
        {
            try
            {
                // No Authorize attribute is set here. Without claims, the identity passed on has a
                // null UserId and Role.
                var usersPaginate = await _notificationService.GetAllAsync(UserIdentity, request);
                // Only an explicit Pagination=false returns the bare Rows list. When the flag is
                // absent or true, the whole pagination result goes back.
                if (request.Pagination != null && !request.Pagination.Value)
                    return Ok(usersPaginate.Rows);
                return Ok(usersPaginate);
            }
            catch(System.Exception e)
            {
                 _logger.LogError(e.Message);

                 return BadRequest(e.Message);
            }
        }

        [ProducesResponseType(typeof(bool), StatusCodes.Status200OK)]
        [HttpPost("{id}/toggle-read")]
        public async Task<IActionResult> ToggleRead(long id)
        {
            try
            {
                await _notificationService.ToggleRead(UserIdentity, id);
                // Once the service call completes without throwing, the body is always {status:
                // true}.
                return Ok(new
                {
                    status = true,
                });
            }  
            catch (System.Exception e)
            {
                _logger.LogError(e.Message);
                
                return BadRequest(e.Message);
            }
        }
    }
}

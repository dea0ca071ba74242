/*
 * Exposes the resource label list through ICommonService. Reading it carries no Authorize
 * attribute, while adding to it does. Both actions log any exception and answer 400 with its
 * message.
 */
using System.Collections.Generic;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Com.Brimedor.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class ResourcesController : BaseController
    {
        private readonly ILogger<ResourcesController> _logger;

        /// <summary>
        /// The field is typed as the same ICommonService interface that serves documents; only its
        /// name differs.
        /// </summary>
        private readonly ICommonService _resourceService;

        public ResourcesController(ILogger<ResourcesController> logger, ICommonService resourceService)
        {
            _logger = logger;
            _resourceService = resourceService;
        }

        [ProducesResponseType(typeof(List<string>), StatusCodes.Status200OK)]
        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            try
            {
                // The list goes back with 200 exactly as the service produces it.
                var resources = await _resourceService.GetResources();
                return Ok(resources);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        [Authorize]
        [ProducesResponseType(typeof(List<string>), StatusCodes.Status200OK)]
        [HttpPost]
        public async Task<IActionResult> AddResource([FromBody] Domains.Models.Request.ResourceRequest request)
        {
            try
            {
                // Only Label is taken from the request body. The service's result, declared as a
                // list of strings, is returned with 200.
                var resources = await _resourceService.AddResource(request.Label);
                return Ok(resources);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
    }
}

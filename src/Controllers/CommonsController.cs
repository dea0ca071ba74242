/*
 * Serves stored documents as downloads and accepts uploads, both through ICommonService. Any
 * exception is logged by its message and answered with 400 and that message text. Both actions opt
 * out of the AutoWrapper envelope, so the file bytes or DTO go back unwrapped.
 */
using System.Threading.Tasks;
using AutoWrapper.Filters;
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace Com.Brimedor.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class CommonsController : BaseController
    {
        private readonly ILogger<CommonsController> _logger;

        private readonly ICommonService _commonService;

        public CommonsController(ILogger<CommonsController> logger, ICommonService commonService)
        {
            _logger = logger;
            _commonService = commonService;
        }

        [Authorize]
        [AutoWrapIgnore]
        [ProducesResponseType(typeof(System.IO.File), StatusCodes.Status200OK)]
        [HttpGet("/document/{id}/download")]
        public async Task<IActionResult> DownloadDocument(long id)
        {
            try
            {
                var file = await _commonService.GetDocumentPath(id);
                // Passing the name as the third argument sends it as the download file name in the
                // Content-Disposition header.
                return File(file.FileBytes!, file.ContentType, file.Name);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
        
        [Authorize]
        [AutoWrapIgnore]
        [ProducesResponseType(typeof(FileDtoOut), StatusCodes.Status200OK)]
        [HttpPost("/document/upload")]
        public async Task<IActionResult> Upload([FromBody] UploadRequest request)
        {
            try
            {
                var document = await _commonService.UploadFileAsync(request);
                return Ok(document);
            }
            catch (System.Exception e)
            {
                _logger.LogError(e.Message);

                return BadRequest(e.Message);
            }
        }
    }
}

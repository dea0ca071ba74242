/*
 * Declares shared helpers: resolving a stored document's file by id, reading a list of string
 * resources, adding to it, and uploading a file.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Models;

namespace Com.Brimedor.Services.Interfaces
{
    public interface ICommonService
    {
        Task<FileDto> GetDocumentPath(long documentId);
        Task<IEnumerable<string>> GetResources();
        /// <summary>
        /// Returns the resulting list of resources rather than a bool.
        /// </summary>
        Task<IEnumerable<string>> AddResource(string newResource);
        Task<FileDtoOut> UploadFileAsync(UploadRequest request);
    }
}

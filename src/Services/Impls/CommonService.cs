/*
 * Keeps resource labels, serves stored documents and saves uploaded files. AddResource writes a
 * new label through the unit of work and commits it with Complete. It then rereads the full label
 * list through GetResources. GetDocumentPath looks up a document record and reads the file at its
 * stored path from disk. UploadFileAsync decodes a base64 payload and writes it under the web root
 * with a random name.
 */
using Com.Brimedor.Domains.DTOs;
using Com.Brimedor.Domains.Entities;
using Com.Brimedor.Domains.Models;
using Com.Brimedor.Infrastructure.Helpers;
using Com.Brimedor.Repositories;
using Com.Brimedor.Services.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Com.Brimedor.Services.Impls
{
    public class CommonService : ICommonService
    {
        private readonly UnitOfWork _uow;
        private readonly IWebHostEnvironment _env;
        public CommonService(UnitOfWork uow,
            IWebHostEnvironment env)
        {
            _uow = uow;
            _env = env;
        }

        public async Task<IEnumerable<string>> AddResource(string newResource)
        {
            try
            {
                // Any exception from the insert or the commit is caught and dropped. The caller
                // still gets the label list read afterwards, with or without the new entry.
                await _uow.ResourceRepository.InsertAsync(new Resource { Label = newResource });
                _uow.Complete();
            }catch (Exception) {  }
            
            return await GetResources();
        }

        public async Task<FileDto> GetDocumentPath(long documentId)
        {
            var document = await _uow.DocumentRepository.FindByConditionAsync(d => d.Id == documentId);
            // A missing record is reported as FileNotFoundException with a fixed message. An
            // existing record whose file is gone fails later, inside File.ReadAllBytes.
            if (document is null)
            {
                throw new FileNotFoundException("DOCUMENT_NOT_FOUND");
            }
            // The whole file at the stored Path is read into memory. The content type is derived
            // from that same path, not taken from the record.
            return new FileDto
            {
                FileBytes = File.ReadAllBytes(document.Path),
                ContentType = FileManager.GetContentType(document.Path),
                Name = document.Name
            };
        }

        public async Task<IEnumerable<string>> GetResources()
        {
            var query = await _uow.ResourceRepository.GetAllResource();
            return query.Select(x => x.Label);
        }

        public async Task<FileDtoOut> UploadFileAsync(UploadRequest request)
        {
            var file = FileManager.Serialize(request.FileBase64);
            // A null result from FileManager.Serialize means the base64 input could not be used,
            // and the upload stops here with UPLOAD_FAILED.
            if (file == null)
            {
                throw new Exception("UPLOAD_FAILED");
            }
            // A new GUID forms the file name, so uploads with the same original name do not
            // overwrite each other. request.Name appears only in the returned DTO.
            var filename = Guid.NewGuid().ToString() + '.' + file.Extension;
            await FileManager.Upload(file.Base64, _env.WebRootPath, filename);
            // The URL is the file name with a leading slash, so it resolves from the web root
            // where the file was written.
            return new FileDtoOut { Url = '/' + filename, Name = request.Name, MimeType = file.MimeType };
        }

    }
}

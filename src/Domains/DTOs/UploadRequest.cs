/*
 * Upload input: the file content as Base64 text, plus the file's name.
 */
namespace Com.Brimedor.Domains.DTOs;

public class UploadRequest
{
    public string FileBase64 { get; set; }
    public string Name { get; set; }
}

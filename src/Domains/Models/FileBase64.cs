/*
 * Base64 file content; MimeKit derives MimeType from the name "file." plus Extension.
 */
namespace Com.Brimedor.Domains.Models;

public class FileBase64
{
    public string Base64 { get; set; }

    public string Extension { get; set; }

    public string MimeType => MimeKit.MimeTypes.GetMimeType("file." + Extension);
}

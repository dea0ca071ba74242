/*
 * Format list with groups of uploaded files, each a FormFileRequest.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UploadFilesRequest
{
    public List<string> Formats { get; set; } = [];

    public List<FormFileRequest> Files { get; set; } = [];
}

/*
 * Uploaded files with a list of formats; both lists start empty.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UploadArticleFilesRequest
{
    public List<string> Formats { get; set; } = [];

    public List<IFormFile> Files { get; set; } = [];
}

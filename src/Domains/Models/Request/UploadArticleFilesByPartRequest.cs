/*
 * One uploaded file part with its formats given as a single string.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UploadArticleFilesByPartRequest
{
    public string Formats { get; set; }

    public IFormFile File { get; set; }
}

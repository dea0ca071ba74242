/*
 * Request body holding a formats string and a file extension.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class ConcatFileRequest
{
    public string Formats { get; set; }

    public string Extension { get; set; }
}

/*
 * Groups uploaded form files in MorceauxFiles, an empty list by default.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class FormFileRequest
{
    public List<IFormFile> MorceauxFiles { get; set; } = [];
}

/*
 * Contribution input with name, email and offered resource; Links and Documents default to empty
 * lists.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class ContributionRequest
{
    public string Fullname { get; set; }

    public string Email { get; set; }

    public string Resource { get; set; }

    public List<string> Links { get; set; } = [];

    public List<DocumentRequest> Documents { get; set; } = [];
}

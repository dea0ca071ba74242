/*
 * User profile update input covering names, title, biography and bibliography, training and
 * organisation, phone, email and location fields, role, password, a base64 avatar and bibliography
 * source documents, which default to an empty list.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UpdateUserRequest
{
    public string Firstname { get; set; }

    public string Lastname { get; set; }

    public string Title { get; set; }

    public string Biography { get; set; }

    public string Bibliography { get; set; }

    public string TrainingSchool { get; set; }

    public string Organisation { get; set; }

    public string PhoneNumber { get; set; }

    public string Email { get; set; }

    public string City { get; set; }

    public string Country { get; set; }

    public string Department { get; set; }

    public string Role { get; set; }

    public string Password { get; set; }

    public string AvatarBase64 { get; set; }

    public List<DocumentRequest> BibliographySources { get; set; } = [];
}

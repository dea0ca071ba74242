/*
 * New content text for an existing annotation item.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UpdateAnnotationItemRequest
{
    public string Content { get; set; }
}

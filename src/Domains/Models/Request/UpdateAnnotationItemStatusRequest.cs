/*
 * New status of an annotation item, passed as a string.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UpdateAnnotationItemStatusRequest
{
    public string Status { get; set; }
}

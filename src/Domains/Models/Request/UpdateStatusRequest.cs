/*
 * Generic status change body holding the new status as text.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class UpdateStatusRequest
{
    public string Status { get; set; }
}

/*
 * Mutable entity timestamps; only CreatedAt is non-nullable.
 */
namespace Com.Brimedor.Models;

public class DateAction
{
    public DateTime CreatedAt { get; set; }

    public DateTime? UpdatedAt { get; set; }

    public DateTime? DeletedAt { get; set; }
}

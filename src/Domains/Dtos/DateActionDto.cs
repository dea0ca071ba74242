/*
 * Creation, update and deletion timestamps inherited by derived records; only CreatedAt is
 * non-nullable.
 */
namespace Com.Brimedor.Domains.Dtos;

public record DateActionDto
{
    public DateTime CreatedAt { get; init; }

    public DateTime? UpdatedAt { get; init; }

    public DateTime? DeletedAt { get; init; }
}

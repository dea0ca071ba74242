/*
 * Pairs a numeric id with a name as a theme record.
 */
namespace Com.Brimedor.Domains.Dtos
{
    public record ThemeDto
    {
        public long Id { get; init; }

        public string Name { get; init; }
    }
}

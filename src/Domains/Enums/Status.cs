/*
 * Shared lifecycle states, numbered 1 to 7, covering review outcomes, drafting, publishing and
 * closing.
 */
namespace Com.Brimedor.Domains.Enums
{
    public enum Status
    {
        PENDING = 1,
        APPROVED = 2,
        REJECTED = 3,
        DRAFT = 4,
        PUBLISHED = 5,
        FINISHED = 6,
        CANCELED = 7
    }
}

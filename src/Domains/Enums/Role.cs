/*
 * User roles numbered 1 to 5, with zero naming no role.
 */
namespace Com.Brimedor.Domains.Enums
{
    public enum Role
    {
        USER = 1,
        BUSINESSOWNER = 2,
        MODERATOR = 3,
        SCIENTIFICCOMMITTEE = 4,
        SUPERADMIN = 5
    }
}

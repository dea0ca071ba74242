/*
 * Says whether a source is given as a URL or as a file.
 */
namespace Com.Brimedor.Domains.Enums
{
    public enum SourceType
    {
        URL = 1,
        FILE = 2
    }
}

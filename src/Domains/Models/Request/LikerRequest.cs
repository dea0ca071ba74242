namespace Com.Brimedor.Domains.Models.Request;

/// <summary>
/// Body with one IsLike flag for a like action.
/// </summary>
public class LikerRequest
{
    public bool IsLike { get; set; }
}

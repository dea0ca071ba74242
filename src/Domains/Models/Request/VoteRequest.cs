/*
 * Vote input holding the Aproved flag and comment text.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class VoteRequest
{
    public bool Aproved { get; set; }

    public string Comment { get; set; }
}

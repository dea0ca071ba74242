/*
 * Input holding the Raison and AutreRaison strings for a Signalement.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class CreateSignalementRequest
{
    public string Raison { get; set; }

    public string AutreRaison { get; set; }
}

/*
 * A report's reason, an alternative reason and its status, as returned to clients.
 */
namespace Com.Brimedor.Domains.DTOs
{
    public class SignalementDto
    {
        public long Id { get; set; }
        public string RaisonSignalement { get; set; }
        public string AutreRaison { get; set; }
        public string Statut { get; set; }
    }
}

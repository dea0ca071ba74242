/*
 * Iv and Token strings carried together as one encrypted payload.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class EncryptedData
{
    public string Iv { get; set; }

    public string Token { get; set; }
}

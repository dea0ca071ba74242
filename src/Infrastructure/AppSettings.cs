/*
 * Plain settings holder: AppSettings carries top-level values such as a connection string, a key
 * string and URLs, and groups the rest into nested objects for mail, scheduling, payment and the
 * ArtheraSMP host. These types hold only auto-properties with no defaults or checks, so unset
 * strings stay null and unset numbers stay zero.
 */
namespace Com.Brimedor.Infrastructure
{
    public class AppSettings
    {
        public string ConnectionString { get; set; }
        public string Secret32Key { get; set; }
        public string FrontUrl { get; set; }
        public string AdminAddressId { get; set; }
        public string StreamFolder { get; set; }
        /// <summary>
        /// Nested groups stay null unless something assigns them, so code that reads a value such
        /// as MailSettings.Host needs the group populated first.
        /// </summary>
        public MailSettings MailSettings { get; set; }
        public ScheduleSettings ScheduleSettings { get; set; }
        public int NbMaximumVotant { get; set; }
        public int ResetPasswordDurationToken { get; set; }
        public PaymentSettings PaymentSettings { get; set; }
        public ArtheraSMPSettings ArtheraSMPSettings { get; set; }
        public string MpcAuthHost { get; set; }
    }

    public class ArtheraSMPSettings
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class MailSettings
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public string EmailNoReply { get; set; }
        public string EmailAdministrator { get; set; }
    }

    public class ScheduleSettings
    {
        public string Mailing { get; set; }
        public string Job { get; set; }
    }

    public class PaymentSettings
    {
        public float Tax { get; set; }
        public string StripeApiKey {get; set;}
        public string StripeApiBase { get; set; }
    }
}

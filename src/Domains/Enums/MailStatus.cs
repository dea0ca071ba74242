/*
 * Tracks a mail's sending state; each member carries a readable Description that can be read back
 * through reflection.
 */
using System.ComponentModel;

namespace Com.Brimedor.Domains.Enums
{
    public enum MailStatus {

        [Description("mail in waiting")]
        INPROGRESS = 1,
        [Description("mail sent by scheduler")]
        SENT = 2,
        [Description("sending failed")]
        FAILED = 3    
    
    }
}

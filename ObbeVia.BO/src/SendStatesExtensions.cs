/*
 * Turns a SendStates value into German display text, adding the log's recipient when a SendLog is
 * given.
 */
namespace ObbeVia.BO
{
    public static class SendStatesExtensions
    {
        /// <summary>
        /// Without a log, FailedMail and ReturnedMail append " (drucken)", while the other states
        /// append nothing. NotSending, Mailing and Printing ignore the log, and unknown values fall
        /// back to the enum name.
        /// </summary>
        public static string ToDisplayString(this SendStates state, SendLog? log = null)
        {
            return state switch
            {
                SendStates.NotSending => $"nicht versendet",
                SendStates.FailedMail => $"E-Mail Versand fehlgeschlagen{(log == null ? " (drucken)" : $" an {log.Recipient}")}",
                SendStates.ReturnedMail => $"E-Mail als unzustellbar zurückgekommen{(log == null ? " (drucken)" : $" von {log.Recipient}")}",
                SendStates.ReturnedPrint => $"Brief als unzustellbar zurückgekommen{(log == null ? "" : $" von {log.Recipient}")}",
                SendStates.Mailed => $"per E-Mail verschickt{(log == null ? "" : $" an {log.Recipient}")}",
                SendStates.Printed => $"Brief gedruckt{(log == null ? "" : $" an {log.Recipient}")}",
                SendStates.Mailing => $"ausstehender E-Mail Versand",
                SendStates.Printing => $"ausstehender Druckversand",
                _ => state.ToString()
            };
        }
    }
}

/*
 * Runs a mail-merge action and turns a Syncfusion MailMergeException into an
 * InvalidOperationException with a fixed German user message, keeping the original as inner
 * exception; other exceptions pass through unchanged.
 */
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Common;

public static class MailMergeGuard
{
    public const string SyntaxErrorMessage =
        "Die Seriendruckfelder der Vorlage haben einen ungültigen Aufbau. " +
        "Bitte öffnen Sie die Vorlage im Editor, entfernen Sie die betroffenen " +
        "Seriendruckfelder und setzen Sie diese neu.";

    public static void Run(Action mergeAction)
    {
        try
        {
            mergeAction();
        }
        catch (MailMergeException ex)
        {
            throw new InvalidOperationException(SyntaxErrorMessage, ex);
        }
    }
}

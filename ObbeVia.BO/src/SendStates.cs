/*
 * Send status of an item: failed, returned, done or in progress.
 */
namespace ObbeVia.BO
{
    public enum SendStates
    {
        NotSending,
        FailedMail,
        ReturnedMail,
        ReturnedPrint,
        Mailed,
        Printed,
        Mailing,
        Printing
    }
}

/*
 * Why a doctor's KIM entry counts as invalid: manually, or after a bounce.
 */
namespace ObbeVia.BO.Doctors
{
    public enum KimInvalidReason
    {
        ManuallyInvalidated,

        SoftBounce,

        HardBounce
    }
}

/*
 * Two kinds of doctor distinguished by the program.
 */
namespace ObbeVia.BO.Doctors
{
    public enum DoctorType
    {
        Hausarzt,

        Facharzt
    }
}

/*
 * The three program modules: healthy notifications, abnormal notifications, and doctor
 * notifications.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum ProgramModule
    {
        [Display(Name = "unauffällige Benachrichtigungen")] Healthy,
        [Display(Name = "auffällige Benachrichtigungen")] Abnormal,
        [Display(Name = "Arzt-Benachrichtigungen")] Doctors,
    }
}

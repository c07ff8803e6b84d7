/*
 * Whether a preview targets postal printing or mail sending.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum PreviewOutputMode
    {
        [Display(Name = "Für Postdruck")] Postdruck,
        [Display(Name = "Für Mailversand")] Mailversand
    }
}

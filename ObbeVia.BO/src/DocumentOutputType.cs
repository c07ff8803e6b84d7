/*
 * Which output formats are produced: CSV, PDF, or both.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum DocumentOutputType
    {
        [Display(Name = "CSV")] CSV,
        [Display(Name = "PDF")] PDF,
        [Display(Name = "Beide")] Both,
    }
}

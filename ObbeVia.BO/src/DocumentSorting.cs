/*
 * Sort order for documents. Each Display label lists the fields used, in order.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum DocumentSorting
    {
        [Display(Name = "keine Sortierung")] None,
        [Display(Name = "PLZ, Nachname, Vorname")] PlzNachnameVorname,
        [Display(Name = "Nachname, Vorname")] NachnameVorname
    }
}

/*
 * How a doctor's documents are produced: no list output, one PDF page per examination, or a cover
 * letter with a table.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum DocumentOutputMode
    {
        [Display(Name = "Listendruck deaktivieren (keine Druckvorlage erforderlich)")] NeverList,
        [Display(Name = "Arzt erhält für jede Untersuchung eine einzelne PDF-Seite")] SingleExams,
        [Display(Name = "Arzt erhält ein Anschreiben mit einer Tabelle aller Untersuchungen")] ListExams,
    }
}

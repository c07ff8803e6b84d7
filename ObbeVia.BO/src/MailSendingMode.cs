/*
 * How mails to doctors are split: one mail with one PDF, one mail with a PDF per examination, one
 * mail per examination, or one mail with a list PDF.
 */
using System.ComponentModel.DataAnnotations;

namespace ObbeVia.BO
{
    public enum MailSendingMode
    {
        [Display(Name = "eine Mail pro Arzt mit allen Untersuchungen in einem PDF")] SingleMailSinglePdf,
        [Display(Name = "eine Mail pro Arzt mit jeder Untersuchung in einem separaten PDF")] SingleMailMultiplePdfs,
        [Display(Name = "eine eigene Mail für jede Untersuchung")] MultipleMails,
        [Display(Name = "Eine Liste aller Teilnehmerinnen pro Arzt in einer PDF")] SingleMailListPdf,
    }
}

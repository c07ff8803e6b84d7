/*
 * Holds an email, mobile number and password tied to a screening ID, with a new Guid ID and local
 * creation time set when constructed.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using Microsoft.EntityFrameworkCore;

namespace ObbeVia.BO;

public class ContactData
{
    public Guid ContactDataID { get; set; } = Guid.NewGuid();
    public string ScreeningID { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string MobilePhone { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public DateTime CreationDateTime { get; set; } = DateTime.Now;

    /// <summary>
    /// NotMapped keeps this flag out of the Entity Framework table mapping, so it is never stored.
    /// </summary>
    [NotMapped]
    public bool UpdateSID { get; set; }
}

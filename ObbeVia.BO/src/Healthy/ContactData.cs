using System.ComponentModel.DataAnnotations.Schema;

namespace ObbeVia.BO.Healthy;

/// <summary>
/// Contact details a participant gives, keyed by ScreeningID.
/// </summary>
public class ContactData
{
	/// <summary>
	/// A new key is generated for each instance unless one is assigned.
	/// </summary>
	public Guid ContactDataID { get; set; } = Guid.NewGuid();
	/// <summary>
	/// ScreeningID
	/// </summary>
	public string ScreeningID { get; set; } = string.Empty;
	/// <summary>
	/// Email
	/// </summary>
	public string Email { get; set; } = string.Empty;
	/// <summary>
	/// Mobile phone number
	/// </summary>
	public string MobilePhone { get; set; } = string.Empty;
	/// <summary>
	/// Password
	/// </summary>
	public string Password { get; set; } = string.Empty;
	/// <summary>
	/// Creation date and time
	/// </summary>
	public DateTime CreationDateTime { get; set; } = DateTime.Now;
	/// <summary>
	/// Indicates whether the SID in the contact data and in the exam should be updated.
	/// </summary>
	[NotMapped]
	public bool UpdateSID { get; set; }
}

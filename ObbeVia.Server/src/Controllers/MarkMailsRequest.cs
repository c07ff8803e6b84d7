/*
 * Holds mail unique IDs, one flag and a set switch; defaults: none, Seen, true.
 */
namespace ObbeVia.Server.Controllers;

public class MarkMailsRequest
{
  public string[] UniqueIds { get; set; } = Array.Empty<string>();
  public ObbeVia.BO.ImapMailFlags Flag { get; set; } = ObbeVia.BO.ImapMailFlags.Seen;
  public bool SetFlag { get; set; } = true;
}

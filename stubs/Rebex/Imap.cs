// Stand-in for Rebex (Rebex.Net IMAP client), written over MailKit/MimeKit for this project.
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using Rebex.Mail;

namespace Rebex.Net;

public enum ImapAuthentication { Plain, Login, CramMD5, DigestMD5, Ntlm, GssApi, OAuth20 }
public enum ImapFolderListMode { All }
public enum ImapFlagAction { Add, Remove }
public enum ImapSpecialUse { None, All, Archive, Drafts, Flagged, Junk, Sent, Trash }
[Flags] public enum ImapListFields { Envelope = 1, MessageStructure = 2 }
[Flags] public enum ImapMessageFlags { Seen = 1, Answered = 2, Flagged = 4, Deleted = 8, Draft = 16, Recent = 32 } // = MailKit's MessageFlags bits

public sealed class ImapSearchParameter
{
	internal readonly SearchQuery Query;
	ImapSearchParameter(SearchQuery query) => Query = query;
	public static ImapSearchParameter All { get; } = new(SearchQuery.All);
	public static ImapSearchParameter Unread { get; } = new(SearchQuery.NotSeen);
}

public sealed class ImapOptions
{
	/// <summary>
	/// Nothing in this stub reads this flag, so it changes nothing here; in Rebex, leaving it false
	/// fetches messages with BODY[], which under IMAP marks them \Seen.
	/// </summary>
	public bool UsePeekForGetMessage { get; set; } // MailKit always fetches with BODY.PEEK: nothing is marked read by fetching
}

public sealed class ImapFolder
{
	internal ImapFolder(IMailFolder f)
	{
		Name = f.FullName;
		SpecialUse = new[] { (FolderAttributes.Sent, ImapSpecialUse.Sent), (FolderAttributes.Archive, ImapSpecialUse.Archive),
			(FolderAttributes.Drafts, ImapSpecialUse.Drafts), (FolderAttributes.Trash, ImapSpecialUse.Trash), (FolderAttributes.Junk, ImapSpecialUse.Junk),
			(FolderAttributes.Flagged, ImapSpecialUse.Flagged), (FolderAttributes.All, ImapSpecialUse.All) }
			.FirstOrDefault(p => f.Attributes.HasFlag(p.Item1)).Item2;
	}
	public string Name { get; } // full path, as SelectFolderAsync takes it
	public ImapSpecialUse SpecialUse { get; }
}

public sealed class ImapMessageInfo
{
	internal ImapMessageInfo(IMessageSummary s)
	{
		UniqueId = s.UniqueId.ToString();
		Date = new MailDateTime(s.Envelope?.Date ?? s.InternalDate ?? DateTimeOffset.MinValue);
		From = MailAddressCollection.Of(s.Envelope?.From);
		To = MailAddressCollection.Of(s.Envelope?.To);
		Subject = s.Envelope?.Subject;
		Flags = (ImapMessageFlags)(s.Flags ?? MessageFlags.None);
		HasAttachment = s.Body != null && s.Attachments.Any();
		Length = s.Size ?? 0;
		MessageId = s.Envelope?.MessageId;
	}
	public string UniqueId { get; }
	public MailDateTime Date { get; }
	public MailAddressCollection? From { get; } // null when the header is missing
	public MailAddressCollection? To { get; }
	public string? Subject { get; }
	public ImapMessageFlags Flags { get; }
	public bool HasAttachment { get; }
	public long Length { get; }
	public string? MessageId { get; }
	public string? BodyText { get; internal set; } // filled with ImapListFields.MessageStructure
	public string? BodyHtml { get; internal set; }
}

public sealed class ImapMessageCollection : List<ImapMessageInfo>;
public sealed class ImapMessageSet : List<string>; // unique ids

public sealed class Imap : IDisposable
{
	readonly ImapClient _c = new();
	string _host = "";
	IMailFolder? _folder;

	public Imap() => Client.Init(_c, this, () => ValidatingCertificate, () => _host);

	public event EventHandler<SslCertificateValidationEventArgs>? ValidatingCertificate;
	public ImapOptions Settings { get; } = new();
	public bool IsConnected => _c.IsConnected;
	public ConnectionState GetConnectionState() => new(Client.Alive(_c));
	public ImapAuthentication[] GetSupportedAuthenticationMethods() => Client.Mechanisms<ImapAuthentication>(_c);

	public Task ConnectAsync(string host, int port, SslMode mode, object? state = null)
	{
		_folder = null;
		return Client.ConnectAsync(_c, _host = host, port, mode);
	}

	public Task LoginAsync(string user, string password, object? state = null) => Client.LoginAsync(_c, user, password, false);
	public Task LoginAsync(string user, string token, ImapAuthentication method, object? state) => Client.LoginAsync(_c, user, token, method == ImapAuthentication.OAuth20);
	public void Disconnect() => _c.Disconnect(true);
	public Task DisconnectAsync(object? state = null) => _c.DisconnectAsync(true);
	public void Dispose() => _c.Dispose();

	public async Task SelectFolderAsync(string name)
	{
		var f = await _c.GetFolderAsync(name);
		await f.OpenAsync(FolderAccess.ReadWrite);
		_folder = f;
	}

	// parent "" = the personal namespace's root.
	public ImapFolder[] GetFolderList(string parent, ImapFolderListMode mode, bool recursive)
	{
		var prefix = parent == "" ? "" : parent + _c.PersonalNamespaces[0].DirectorySeparator;
		return [.. _c.GetFolders(_c.PersonalNamespaces[0])
			.Where(f => f.FullName.StartsWith(prefix) && f.FullName.Length > prefix.Length
				&& (recursive || f.FullName.IndexOf(f.DirectorySeparator, prefix.Length) < 0))
			.Select(f => new ImapFolder(f))];
	}

	// Envelope, flags and size always; with MessageStructure also the structure and the text/html bodies.
	public async Task<ImapMessageCollection> SearchAsync(ImapListFields fields, params ImapSearchParameter[] criteria)
	{
		var f = Selected;
		var uids = await f.SearchAsync(criteria.Select(p => p.Query).DefaultIfEmpty(SearchQuery.All).Aggregate((a, b) => a.And(b)));
		var result = new ImapMessageCollection();
		if (uids.Count == 0) return result;
		bool structure = fields.HasFlag(ImapListFields.MessageStructure);
		var items = MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Size | MessageSummaryItems.InternalDate
			| MessageSummaryItems.Envelope | (structure ? MessageSummaryItems.BodyStructure : 0);
		foreach (var s in await f.FetchAsync(uids, items))
		{
			var m = new ImapMessageInfo(s);
			if (structure)
			{
				m.BodyText = await TextAsync(f, s, s.TextBody);
				m.BodyHtml = await TextAsync(f, s, s.HtmlBody);
			}
			result.Add(m);
		}
		return result;
	}

	static async Task<string?> TextAsync(IMailFolder f, IMessageSummary s, BodyPartText? part)
		=> part == null ? null : (await f.GetBodyPartAsync(s.UniqueId, part) as TextPart)?.Text;

	public Task SetMessageFlagsAsync(string uniqueId, ImapFlagAction action, ImapMessageFlags flags)
		=> action == ImapFlagAction.Add ? Selected.AddFlagsAsync(Uid(uniqueId), (MessageFlags)flags, true)
			: Selected.RemoveFlagsAsync(Uid(uniqueId), (MessageFlags)flags, true);

	public async Task CopyMessageAsync(string uniqueId, string targetFolder)
		=> await Selected.CopyToAsync(Uid(uniqueId), await _c.GetFolderAsync(targetFolder));

	// Marks the message \Deleted; unless markOnly, it is expunged at once (else by PurgeAsync).
	public async Task DeleteMessageAsync(string uniqueId, bool markOnly)
	{
		await SetMessageFlagsAsync(uniqueId, ImapFlagAction.Add, ImapMessageFlags.Deleted);
		if (!markOnly) await PurgeAsync([uniqueId]);
	}

	// Expunges the given messages (UID EXPUNGE; without UIDPLUS every \Deleted message of the folder).
	public Task PurgeAsync(ImapMessageSet set)
		=> _c.Capabilities.HasFlag(ImapCapabilities.UidPlus) ? Selected.ExpungeAsync([.. set.Select(Uid)]) : Selected.ExpungeAsync();

	// Appends the message to the folder; returns its unique id when the server reports it.
	public async Task<string?> StoreMessageAsync(string folder, MailMessage mail, ImapMessageFlags flags)
		=> (await (await _c.GetFolderAsync(folder)).AppendAsync(new AppendRequest(mail.ToMimeMessage(), (MessageFlags)flags)))?.ToString();

	// The whole message as stored on the server.
	public async Task<byte[]> GetMessageAsync(string uniqueId)
	{
		using var ms = new MemoryStream();
		(await Selected.GetMessageAsync(Uid(uniqueId))).WriteTo(ms);
		return ms.ToArray();
	}

	IMailFolder Selected => _folder ?? throw new InvalidOperationException("No folder selected.");
	static UniqueId Uid(string id) => new(uint.Parse(id));
}

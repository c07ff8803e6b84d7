/*
 * Runs a throwaway LDAP directory for tests. The constructor writes a schema, a server
 * configuration and an LDIF file into a temp folder. It then loads the entries offline with
 * slapadd, starts slapd on the chosen loopback port and waits until the port accepts connections.
 * Apply copies host and port into the program's KIM settings. Dispose kills the server by the PID
 * in its pid file and deletes the folder.
 */
using System.Diagnostics;
using System.Net.Sockets;
using ObbeVia.BO;

namespace ObbeVia.Tests;

/// <summary>
/// A KIM directory: Debian's slapd (packages slapd, ldap-utils) with its own configuration in a temp
/// folder, plain LDAP on loopback <see cref="Port"/>, anonymous read, base dc=data,dc=vzd holding the
/// given entries (inetOrgPerson with the directory's telematikID and lanr from a tiny schema of its own).
/// </summary>
public sealed class LoopbackLdap : IDisposable
{
	/// <summary>
	/// Lanr defaults to empty, which leaves the lanr line out of the entry.
	/// </summary>
	public record Entry(string Vorname, string Nachname, string Strasse, string Plz, string Ort, string Mail, string Lanr = "");

	private readonly string _dir = Directory.CreateTempSubdirectory("obbevia-slapd-").FullName;
	/// <summary>
	/// FreePort picks the port before any server starts.
	/// </summary>
	public int Port { get; } = FreePort.Next();

	public LoopbackLdap(params Entry[] entries)
	{
		Directory.CreateDirectory(Path.Combine(_dir, "db"));
		File.WriteAllText(Path.Combine(_dir, "kim.schema"), """
			attributetype ( 1.3.6.1.4.1.99999.1.1 NAME 'telematikID' EQUALITY caseIgnoreMatch SUBSTR caseIgnoreSubstringsMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )
			attributetype ( 1.3.6.1.4.1.99999.1.2 NAME 'lanr' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 )
			objectclass ( 1.3.6.1.4.1.99999.2.1 NAME 'kimEntry' AUXILIARY MAY ( telematikID $ lanr ) )
			""");
		File.WriteAllText(Path.Combine(_dir, "slapd.conf"), $"""
			include /etc/ldap/schema/core.schema
			include /etc/ldap/schema/cosine.schema
			include /etc/ldap/schema/inetorgperson.schema
			include {_dir}/kim.schema
			pidfile {_dir}/slapd.pid
			modulepath /usr/lib/ldap
			moduleload back_mdb
			database mdb
			suffix "dc=data,dc=vzd"
			directory {_dir}/db
			""");
		// The base entry comes first, then each given entry with uid and DN numbered from 1;
		// telematikID joins the postal code with the zero-based index, so a first entry with Plz
		// 12345 gets 1-123450.
		var ldif = "dn: dc=data,dc=vzd\nobjectClass: dcObject\nobjectClass: organization\ndc: data\no: VZD\n"
			+ string.Concat(entries.Select((e, i) => $"""

				dn: uid={i + 1},dc=data,dc=vzd
				objectClass: inetOrgPerson
				objectClass: kimEntry
				uid: {i + 1}
				cn: {e.Vorname} {e.Nachname}
				displayName: Dr. {e.Vorname} {e.Nachname}
				title: Dr. med.
				givenName: {e.Vorname}
				sn: {e.Nachname}
				street: {e.Strasse}
				postalCode: {e.Plz}
				l: {e.Ort}
				mail: {e.Mail}
				telematikID: 1-{e.Plz}{i}
				{(e.Lanr == "" ? "" : "lanr: " + e.Lanr)}

				"""));
		File.WriteAllText(Path.Combine(_dir, "data.ldif"), ldif);
		// slapadd loads the LDIF straight into the database folder before the server runs.
		Run("slapadd", $"-f {_dir}/slapd.conf -l {_dir}/data.ldif");
		Run("slapd", $"-h ldap://127.0.0.1:{Port}/ -f {_dir}/slapd.conf");
		// Waits up to 50 × 100 ms, about 5 seconds, for the port to accept connections.
		for (int i = 0; i < 50 && !Listening(); i++) Thread.Sleep(100);
	}

	/// <summary>Points the program's KIM settings at this directory.</summary>
	public void Apply(KimSettings kim)
	{
		kim.LdapServer = "127.0.0.1";
		kim.LdapPort = Port;
		kim.LdapUseSsl = false;
		kim.LdapAuthMode = LdapAuthMode.Anonymous;
	}

	public void Dispose()
	{
		var pidFile = Path.Combine(_dir, "slapd.pid");
		// Without a readable pid file there is no process to stop, and only the folder is removed.
		if (File.Exists(pidFile) && int.TryParse(File.ReadAllText(pidFile).Trim(), out var pid))
		{
			using var slapd = Process.GetProcessById(pid);
			slapd.Kill();
			slapd.WaitForExit();
		}
		Directory.Delete(_dir, true);
	}

	private bool Listening()
	{
		// A successful connect means the server is listening; a refused connection throws
		// SocketException.
		try { using var client = new TcpClient("127.0.0.1", Port); return true; }
		catch (SocketException) { return false; }
	}

	private static void Run(string file, string arguments)
	{
		using var process = Process.Start(new ProcessStartInfo(file, arguments) { RedirectStandardError = true, RedirectStandardOutput = true })!;
		// Standard error is read to its end before waiting, and its text goes into the exception
		// when the tool exits with a non-zero code.
		var error = process.StandardError.ReadToEnd();
		process.WaitForExit();
		if (process.ExitCode != 0)
			throw new InvalidOperationException($"{file} {arguments}: {error}");
	}
}

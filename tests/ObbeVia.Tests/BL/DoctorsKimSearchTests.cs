/*
 * Tests how doctors get KIM addresses. The search queue reads an LDAP directory served by
 * LoopbackLdap and a KBV colleague service started in-process by KbvStandIn. The class also covers
 * the manual LDAP and KBV searches and the LDAP connection test. Each server listens on a loopback
 * port, and its address is written into App.Settings.KimSettings before the code under test runs.
 * The queue tests import doctors first and then check the stored doctors' send states.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using ObbeVia.BL.Doctors;
using ObbeVia.BO;

namespace ObbeVia.Tests.BL;

/// <summary>
/// KIM address search: the queue against the KIM directory (slapd on loopback) and the KBV colleague
/// search (its stand-in in-process), the manual searches and the LDAP connection test.
/// </summary>
public sealed class DoctorsKimSearchTests : DoctorsTest
{
	/// <summary>
	/// A copy of this entry with another Plz gives a second Berg entry that the postcode filter
	/// must exclude.
	/// </summary>
	private static readonly LoopbackLdap.Entry BergEntry = new("Anna", "Berg", "Hauptstr. 1", "12345", "Musterstadt", "anna.berg@praxis.kim.telematik", "123456789");
	private static readonly KbvRecord KurzRecord = new("k1", "Dr. med.", "Karl", "Kurz", "Ringweg 7", "54321", "Beispielhausen", ["karl.kurz@praxis.kim.telematik"]);

	/// <summary>The KBV stand-in on a free loopback port; the settings point at it.</summary>
	private async Task<WebApplication> StartKbv(params KbvRecord[] records)
	{
		// The settings get the FHIR4 base and the api/kim endpoint on the same host. Callers
		// dispose the returned application, which stops it.
		string url = $"http://127.0.0.1:{FreePort.Next()}";
		var kbv = KbvStandIn.Build(["--urls", url], [.. records]);
		await kbv.StartAsync();
		(App.Settings.KimSettings.KbvKollegenUrl, App.Settings.KimSettings.KbvKollegenKimUrl) = (url + "/FHIR4/", url + "/api/kim");
		return kbv;
	}

	[Fact]
	public async Task KimSearch_TakesTheDirectoryOrElseTheKbvAddress_AndMovesThoseDoctorsToKim()
	{
		// Bernd shares Berg's surname but has another first name and street, so the test expects
		// neither source to give him an address.
		var bernd = Berg with { Vorname = "Bernd", Strasse = "Parkweg 9" };
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster")), (Kurz, new("1002", "Maria", "Beispiel")), (bernd, new("1003", "Eva", "Probe"))));
		using var ldap = new LoopbackLdap(BergEntry);
		ldap.Apply(App.Settings.KimSettings);
		App.Settings.KimSettings.KbvKollegenUse = true;
		await using var kbv = await StartKbv(KurzRecord);

		var results = await KimSearchQueue.EnqueueAsync(Log, App, null);

		// One result per doctor: Anna from the directory, Karl from KBV, and Bernd with an empty
		// address.
		Assert.Equal(["", "anna.berg@praxis.kim.telematik", "karl.kurz@praxis.kim.telematik"], results.Select(r => r.KimAddress).Order());
		var doctors = await Doctors.GetDoctorsAsync();
		// Doctors who got an address move to Mailing; Bernd stays in Printing and gets a failure
		// reason.
		Assert.Equal([("Anna", SendStates.Mailing), ("Bernd", SendStates.Printing), ("Karl", SendStates.Mailing)], doctors.Select(d => (d.Address.Vorname, d.SendState)).Order());
		Assert.NotEmpty(doctors.Single(d => d.Address.Vorname == "Bernd").KimAddressFailureReason!);
	}

	[Fact]
	public async Task CancelAndDrain_CancelsTheSearchesWaitingInTheQueue()
	{
		await Import(QuadeNoSimple((Berg, new("1001", "Erika", "Muster"))));
		// This listener accepts connections but never answers, which holds the first search in its
		// bind while the second stays queued.
		var silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		App.Settings.KimSettings.LdapPort = ((IPEndPoint)silent.LocalEndpoint).Port;
		var running = KimSearchQueue.EnqueueAsync(Log, App, null);
		// Waiting for the accept makes sure the first search is running before the second one is
		// enqueued.
		var connected = await silent.AcceptTcpClientAsync();
		var waiting = KimSearchQueue.EnqueueAsync(Log, App, null);

		KimSearchQueue.CancelAndDrain();
		// IsCanceled is read right after CancelAndDrain, so the waiting task must already be
		// canceled when that call returns.
		bool drained = waiting.IsCanceled;
		// The running search ends when its directory goes away (a bind does not time out here).
		connected.Close();
		silent.Stop();
		// WhenAny waits for the running search to end without rethrowing if it faults or is
		// canceled.
		await Task.WhenAny(running);

		Assert.True(drained);
	}

	[Fact]
	public void LdapSearch_ReturnsTheDirectoryEntriesWithTheirAddressFields()
	{
		using var ldap = new LoopbackLdap(BergEntry, BergEntry with { Plz = "99999" });
		ldap.Apply(App.Settings.KimSettings);

		// Only surname and postcode are given. The second entry's postcode 99999 must filter it
		// out, leaving a single entry.
		var entry = Assert.Single(new KimManager(Log, App).SearchLdap("", "Berg", "", "12345", "", ""));

		Assert.Equal(("Anna", "Hauptstr. 1", "Musterstadt", "123456789"), (entry.Vorname, entry.StrasseHnr, entry.Ort, entry.Lanr));
		Assert.Equal(["anna.berg@praxis.kim.telematik"], entry.KimAddresses);
	}

	[Fact]
	public void TestLdapConnection_SucceedsAgainstTheDirectory_AndReportsAnUnreachableOne()
	{
		using var ldap = new LoopbackLdap();
		var settings = new KimSettings { LdapTimeout = 5000 };
		ldap.Apply(settings);
		var kim = new KimManager(Log, App);

		Assert.True(kim.TestLdapConnection(settings).Success);
		// The port from FreePort.Next is expected to have no listener, so this second test must
		// fail with the unreachable message.
		settings.LdapPort = FreePort.Next();
		var failed = kim.TestLdapConnection(settings);
		Assert.False(failed.Success);
		Assert.StartsWith("Adressverzeichnis nicht erreichbar", failed.ErrorMessage);
	}

	[Fact]
	public async Task KbvSearch_FindsTheColleagueWithHisKimAddress_AndReportsAnUnreachableService()
	{
		var kim = new KimManager(Log, App);
		// The second record's family name is Lang, so a search for Kurz with postcode 54321 must
		// return only the first.
		await using (var kbv = await StartKbv(KurzRecord, KurzRecord with { Id = "k2", Family = "Lang" }))
		{
			var entry = Assert.Single(kim.SearchKbv("Kurz", "54321", "", ""));
			// Name is built from the prefix, the given name and the family name.
			Assert.Equal(("Dr. med. Karl Kurz", "Ringweg 7", "Beispielhausen"), (entry.Name, entry.StrasseHnr, entry.Ort));
			Assert.Equal(["karl.kurz@praxis.kim.telematik"], entry.KimAddresses);
		}
		// The await using block has stopped the service, so the same search must now throw
		// KbvColleagueSearchException.
		Assert.Throws<KbvColleagueSearchException>(() => kim.SearchKbv("Kurz", "54321", "", ""));
	}
}

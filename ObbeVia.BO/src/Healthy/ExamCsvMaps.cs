/*
 * Static lookup from an exam type name to a map from property name to CSV column header. Two
 * entries are defined, MammaSoftExam and QuadeNoExamHealthy. Inner keys are plain ASCII
 * identifiers, while the values are header texts that may contain hyphens, spaces and umlauts; for
 * example, DruesenkoerperdichteRechts maps to Drüsenkörperdichte-Rechts.
 */
namespace ObbeVia.BO.Healthy;

/// <summary>
/// Has no instance members; all data sits in the static CsvMaps field.
/// </summary>
public class ExamCsvMaps
{
	/// <summary>
	/// Both levels use the default case-sensitive string comparer, so a lookup for "mammasoftexam"
	/// or "screeningid" finds nothing. The outer value type is nullable, though both entries here
	/// are non-null. As a static field, one instance is shared by all callers. Header values are
	/// stored verbatim: in QuadeNoExamHealthy the Email and MobilePhone headers begin with a
	/// question mark, unlike their keys. MammaSoftExam mostly differs from its keys by hyphens,
	/// spaces or ä/ö for ae/oe, as StrasseHausnummer to Strasse-Hausnummer and Abklaerungstermin to
	/// Abklärungstermin.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>?> CsvMaps = new()
	{
		{
			"MammaSoftExam",
			new Dictionary<string, string>
			{
				{ "ScreeningID", "Screening-ID" },
				{ "Titel", "Titel" },
				{ "Vorname", "Vorname" },
				{ "Nachname", "Nachname" },
				{ "Namenszusatz", "Namenszusatz" },
				{ "StrasseHausnummer", "Strasse-Hausnummer" },
				{ "PLZ", "PLZ" },
				{ "Wohnort", "Wohnort" },
				{ "Teilort", "Teilort" },
				{ "Geburtsdatum", "Geburtsdatum" },
				{ "Untersuchungsdatum", "Untersuchungsdatum" },
				{ "MEName", "ME-Name" },
				{ "AnzahlVerwandteMitMammakarzinom", "Anzahl Verwandte mit Mammakarzinom" },
				{ "AnzahlVerwandteMitOvarialkarzinom", "Anzahl Verwandte mit Ovarialkarzinom" },
				{ "DruesenkoerperdichteRechts", "Drüsenkörperdichte-Rechts" },
				{ "DruesenkoerperdichteLinks", "Drüsenkörperdichte-Links" },
				{ "Erstbefund", "Erstbefund" },
				{ "Zweitbefund", "Zweitbefund" },
				{ "Supervision", "Supervision" },
				{ "Konsensuskonferenz", "Konsensuskonferenz" },
				{ "Abklaerungstermin", "Abklärungstermin" },
				{ "HAErgebnismitteilung", "HA-Ergebnismitteilung" },
				{ "HATitel", "HA-Titel" },
				{ "HAVorname", "HA-Vorname" },
				{ "HANachname", "HA-Nachname" },
				{ "HANamenszusatz", "HA-Namenszusatz" },
				{ "HAAnredeKollegial", "HA-Anrede-Kollegial" },
				{ "HAAnredeFoermlich", "HA-Anrede-Foermlich" },
				{ "HATelefon", "HA-Telefon" },
				{ "HAFax", "HA-Fax" },
				{ "HAMail", "HA-Mail" },
				{ "HAStrasseHausnummer", "HA-Strasse-Hausnummer" },
				{ "HAPLZ", "HA-PLZ" },
				{ "HAOrt", "HA-Ort" },
				{ "FAErgebnismitteilung", "FA-Ergebnismitteilung" },
				{ "FATitel", "FA-Titel" },
				{ "FAVorname", "FA-Vorname" },
				{ "FANachname", "FA-Nachname" },
				{ "FANamenszusatz", "FA-Namenszusatz" },
				{ "FAAnredeKollegial", "FA-Anrede-Kollegial" },
				{ "FAAnredeFoermlich", "FA-Anrede-Foermlich" },
				{ "FATelefon", "FA-Telefon" },
				{ "FAFax", "FA-Fax" },
				{ "FAMail", "FA-Mail" },
				{ "FAStrasseHausnummer", "FA-Strasse-Hausnummer" },
				{ "FAPLZ", "FA-PLZ" },
				{ "FAOrt", "FA-Ort" },
				{ "EmpfehlungRechts1", "Empfehlung-Rechts1" },
				{ "EmpfehlungRechts2", "Empfehlung-Rechts2" },
				{ "EmpfehlungLinks1", "Empfehlung-Links1" },
				{ "EmpfehlungLinks2", "Empfehlung-Links2" },
				{ "HAStandortName", "HA-StandortName" },
				{ "FAStandortName", "FA-StandortName" },
				{ "Adresszusatz", "Adresszusatz" }
			}
		},
		{
			"QuadeNoExamHealthy",
			new Dictionary<string, string> {
				{ "Screeningfallnummer", "Screeningfallnummer" },
				{ "TeilnehmerinTitel", "TeilnehmerinTitel" },
				{ "TeilnehmerinVornamen", "TeilnehmerinVornamen" },
				{ "TeilnehmerinNachname", "TeilnehmerinNachname" },
				{ "TeilnehmerinStrasseHausnummer", "TeilnehmerinStrasseHausnummer" },
				{ "TeilnehmerinAnschriftenzusatz", "TeilnehmerinAnschriftenzusatz" },
				{ "TeilnehmerinPLZ", "TeilnehmerinPLZ" },
				{ "TeilnehmerinOrt", "TeilnehmerinOrt" },
				{ "AufnahmeDatum", "AufnahmeDatum" },
				{ "Mammographieeinheit", "Mammographieeinheit" },
				{ "Email", "?E-Mail" },
				{ "MobilePhone", "?Mobilnummer" }
			}
		}
	};
}

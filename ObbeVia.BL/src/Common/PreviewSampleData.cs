/*
 * Builds doctor and exam objects in memory from the public static fields at the end of the class,
 * in either the QuadeNo or the MammaSoft exam shape chosen by the isQuadeNo flag.
 * GetSampleDoctorsWithExams takes the two hand-filled participants from CreateParticipant through
 * GetSampleParticipants. It can also add a third doctor whose participants
 * CreateGeneratedParticipant derives from cycling name and address arrays. Every call builds new
 * objects, and the static fields are read at call time, so assigning a field changes what later
 * calls return.
 */
using ObbeVia.BO;
using ObbeVia.BO.Doctors;

namespace ObbeVia.BL.Common
{
    public static class PreviewSampleData
    {
        /// <summary>
        /// Returns at most the two fixed participants, first then second. Take caps the result, so
        /// a count of 5 still yields two items, and a count of 0 or a negative count yields an
        /// empty list.
        /// </summary>
        public static List<BaseExam> GetSampleParticipants(bool isQuadeNo, int count = 2)
        {
            List<BaseExam> all = new List<BaseExam>()
                        {
                            CreateParticipant(isQuadeNo, 1),
                            CreateParticipant(isQuadeNo, 2)
                        };
            return all.Take(count).ToList();
        }

        /// <summary>
        /// Builds two doctors, and a third one with many generated participants when
        /// includeBulkDoctor is true. ExamsCount is set by hand on each doctor and has to match the
        /// length of its Exams list.
        /// </summary>
        public static List<Doctor> GetSampleDoctorsWithExams(bool isQuadeNo, bool includeBulkDoctor = false)
        {
            // Doctor A receives both objects from this call.
            List<BaseExam> participantsAandB = GetSampleParticipants(isQuadeNo, 2);

            // Anschriftenzeile2 joins title, first name and last name. Trim drops the leading
            // space that an empty title would leave, but an empty first name still leaves a double
            // space inside the line.
            Doctor drA = new Doctor
            {
                NormalizedHash = "preview-doctor-a",
                KimAddress = DrA_KimAddress,
                Type = DoctorType.Facharzt,
                Address = new DoctorAddress
                {
                    Titel = DrA_Titel,
                    Vorname = DrA_Vorname,
                    Nachname = DrA_Nachname,
                    StandortName = DrA_StandortName,
                    StrasseHnr = DrA_StrasseHnr,
                    PLZ = DrA_PLZ,
                    Ort = DrA_Ort,
                    Telefon = DrA_Telefon,
                    Fax = DrA_Fax,
                    Mail = DrA_Mail,
                    Geschlecht = DrA_Geschlecht,
                    AnredeFoermlich = DrA_AnredeFoermlich,
                    AnredeKollegial = DrA_AnredeKollegial,
                    Anschriftenzeile1 = "Herrn",
                    Anschriftenzeile2 = $"{DrA_Titel} {DrA_Vorname} {DrA_Nachname}".Trim()
                },
                Exams = new List<BaseExam> { participantsAandB[0], participantsAandB[1] },
                ExamsCount = 2
            };

            // Doctor B's only exam comes from a second GetSampleParticipants call, so it is a
            // separate object holding the same values as doctor A's first exam, not the same
            // instance.
            Doctor drB = new Doctor
            {
                NormalizedHash = "preview-doctor-b",
                KimAddress = DrB_KimAddress,
                Type = DoctorType.Hausarzt,
                Address = new DoctorAddress
                {
                    Titel = DrB_Titel,
                    Vorname = DrB_Vorname,
                    Nachname = DrB_Nachname,
                    StandortName = DrB_StandortName,
                    StrasseHnr = DrB_StrasseHnr,
                    PLZ = DrB_PLZ,
                    Ort = DrB_Ort,
                    Telefon = DrB_Telefon,
                    Fax = DrB_Fax,
                    Mail = DrB_Mail,
                    Geschlecht = DrB_Geschlecht,
                    AnredeFoermlich = DrB_AnredeFoermlich,
                    AnredeKollegial = DrB_AnredeKollegial,
                    Anschriftenzeile1 = "Frau",
                    Anschriftenzeile2 = $"{DrB_Titel} {DrB_Vorname} {DrB_Nachname}".Trim()
                },
                Exams = new List<BaseExam> { GetSampleParticipants(isQuadeNo, 2)[0] },
                ExamsCount = 1
            };

            // The list order is A, then B, then the third doctor if it was requested.
            List<Doctor> doctors = new List<Doctor> { drA, drB };

            if (includeBulkDoctor)
            {
                doctors.Add(CreateBulkDoctor(isQuadeNo));
            }

            return doctors;
        }

        /// <summary>
        /// Builds the third doctor with DrC_TeilnehmerinnenAnzahl generated participants, numbered
        /// from 1 upward, so each one gets a distinct ExamID and screening number.
        /// </summary>
        private static Doctor CreateBulkDoctor(bool isQuadeNo)
        {
            // Math.Max turns a negative field value into zero, because Enumerable.Range throws
            // ArgumentOutOfRangeException on a negative count. With zero, the doctor gets an empty
            // exam list and ExamsCount 0.
            int count = Math.Max(0, DrC_TeilnehmerinnenAnzahl);

            List<BaseExam> participants = Enumerable.Range(1, count)
                                                    .Select(i => CreateGeneratedParticipant(isQuadeNo, i))
                                                    .ToList();

            return new Doctor
            {
                NormalizedHash = "preview-doctor-c",
                KimAddress = DrC_KimAddress,
                Type = DoctorType.Facharzt,
                Address = new DoctorAddress
                {
                    Titel = DrC_Titel,
                    Vorname = DrC_Vorname,
                    Nachname = DrC_Nachname,
                    StandortName = DrC_StandortName,
                    StrasseHnr = DrC_StrasseHnr,
                    PLZ = DrC_PLZ,
                    Ort = DrC_Ort,
                    Telefon = DrC_Telefon,
                    Fax = DrC_Fax,
                    Mail = DrC_Mail,
                    Geschlecht = DrC_Geschlecht,
                    AnredeFoermlich = DrC_AnredeFoermlich,
                    AnredeKollegial = DrC_AnredeKollegial,
                    Anschriftenzeile1 = "Herrn",
                    Anschriftenzeile2 = $"{DrC_Titel} {DrC_Vorname} {DrC_Nachname}".Trim()
                },
                Exams = participants,
                ExamsCount = participants.Count
            };
        }

        /// <summary>
        /// Derives every value of a generated participant from its 1-based index alone, so the same
        /// index always gives the same participant.
        /// </summary>
        private static BaseExam CreateGeneratedParticipant(bool isQuadeNo, int index)
        {
            // Switches to a 0-based index so the modulo lookups below start at the first array
            // entry.
            int zeroBased = index - 1;

            // The name arrays have 10 and 12 entries, so a first and last name pair repeats only
            // after 60 indices, their least common multiple, and the default count of 60 gives 60
            // different pairs. For example, index 13 gives zeroBased 12, so the first name comes
            // from position 2 and the last name from position 0.
            string vorname = Bulk_Vornamen[zeroBased % Bulk_Vornamen.Length];
            string nachname = Bulk_Nachnamen[zeroBased % Bulk_Nachnamen.Length];
            (string plz, string ort, string strasse) = Bulk_Adressen[zeroBased % Bulk_Adressen.Length];

            // The house number is the 1-based index, so street plus number differs for every
            // generated participant, even though the street repeats every four.
            string strasseHausnummer = $"{strasse} {zeroBased + 1}";
            // The year steps through 20 consecutive years from the base year. The multipliers 7
            // and 13 share no factor with 12 and 28, so months cycle through all of 1 to 12 and
            // days through all of 1 to 28. Capping days at 28 keeps the date valid in every month.
            // Example: zeroBased 2 gives year offset 2, month 14 % 12 + 1 = 3 and day 26 % 28 + 1
            // = 27.
            DateOnly geburtsdatum = new DateOnly(1955 + (zeroBased % 20), ((zeroBased * 7) % 12) + 1, ((zeroBased * 13) % 28) + 1);
            // Exam days spread over 20 consecutive days from the fixed base day and repeat after
            // 20 participants.
            DateOnly untersuchungsdatum = new DateOnly(2026, 6, 1).AddDays(zeroBased % 20);
            // IDs start at 100, so they never collide with ExamID 1 and 2 of the fixed
            // participants.
            int examId = 100 + zeroBased;

            // Generated participants get SendStates.Printing and no Email, while the fixed ones
            // get Mailing and an address.
            if (isQuadeNo)
            {
                // Fields use the QuadeNo naming. The density cycles through Stufe 1 to 4.
                return new QuadeNoExam
                {
                    ExamID = examId,
                    Screeningfallnummer = $"QUADENO-{1000 + index}",
                    TeilnehmerinTitel = "Frau",
                    TeilnehmerinVornamen = vorname,
                    TeilnehmerinNachname = nachname,
                    TeilnehmerinStrasseHausnummer = strasseHausnummer,
                    TeilnehmerinPLZ = plz,
                    TeilnehmerinOrt = ort,
                    TeilnehmerinGeburtsdatum = geburtsdatum,
                    AufnahmeDatum = untersuchungsdatum,
                    Mammographieeinheit = ort,
                    Gewebedichte = $"Stufe {(zeroBased % 4) + 1}",
                    SendState = SendStates.Printing
                };
            }

            // In the MammaSoft shape, density is a letter from a to d, the same on both sides,
            // cycling with the index. For example, zeroBased 5 gives 5 % 4 = 1, so "b", which
            // matches Stufe 2 in the QuadeNo shape.
            return new MammaSoftExam
            {
                ExamID = examId,
                ScreeningID = $"MS-{1000 + index}",
                Titel = "Frau",
                Vorname = vorname,
                Nachname = nachname,
                StrasseHausnummer = strasseHausnummer,
                PLZ = plz,
                Wohnort = ort,
                Geburtsdatum = geburtsdatum,
                Untersuchungsdatum = untersuchungsdatum,
                MEName = ort,
                DruesenkoerperdichteRechts = ((char)('a' + zeroBased % 4)).ToString(),
                DruesenkoerperdichteLinks = ((char)('a' + zeroBased % 4)).ToString(),
                SendState = SendStates.Printing
            };
        }

        /// <summary>
        /// Fills one of the two fixed participants from the P1_ or P2_ fields, with ExamID equal to
        /// the index.
        /// </summary>
        private static BaseExam CreateParticipant(bool isQuadeNo, int index)
        {
            // Only index 1 selects the P1_ values; every other index, not just 2, gets the P2_
            // values and the second screening number.
            bool idA = index == 1;

            if (isQuadeNo)
            {
                return new QuadeNoExam
                {
                    ExamID = index,
                    Screeningfallnummer = idA ? "QUADENO-0001" : "QUADENO-0002",
                    TeilnehmerinTitel = idA ? P1_Titel : P2_Titel,
                    TeilnehmerinVornamen = idA ? P1_Vorname : P2_Vorname,
                    TeilnehmerinNachname = idA ? P1_Nachname : P2_Nachname,
                    TeilnehmerinStrasseHausnummer = idA ? P1_StrasseHausnummer : P2_StrasseHausnummer,
                    TeilnehmerinPLZ = idA ? P1_PLZ : P2_PLZ,
                    TeilnehmerinOrt = idA ? P1_Ort : P2_Ort,
                    TeilnehmerinGeburtsdatum = idA ? P1_Geburtsdatum : P2_Geburtsdatum,
                    AufnahmeDatum = idA ? P1_Untersuchungsdatum : P2_Untersuchungsdatum,
                    Mammographieeinheit = idA ? P1_Mammographieeinheit : P2_Mammographieeinheit,
                    Gewebedichte = idA ? "Stufe 2" : "Stufe 3",
                    Email = idA ? P1_Mail : P2_Mail,
                    SendState = SendStates.Mailing
                };
            }

            // This shape gives density "b" on both sides to both participants, while the QuadeNo
            // shape gives the first participant "Stufe 2" and the second "Stufe 3".
            return new MammaSoftExam
            {
                ExamID = index,
                ScreeningID = idA ? "MS-0001" : "MS-0002",
                Titel = idA ? P1_Titel : P2_Titel,
                Vorname = idA ? P1_Vorname : P2_Vorname,
                Nachname = idA ? P1_Nachname : P2_Nachname,
                StrasseHausnummer = idA ? P1_StrasseHausnummer : P2_StrasseHausnummer,
                PLZ = idA ? P1_PLZ : P2_PLZ,
                Wohnort = idA ? P1_Ort : P2_Ort,
                Geburtsdatum = idA ? P1_Geburtsdatum : P2_Geburtsdatum,
                Untersuchungsdatum = idA ? P1_Untersuchungsdatum : P2_Untersuchungsdatum,
                MEName = idA ? P1_Mammographieeinheit : P2_Mammographieeinheit,
                DruesenkoerperdichteRechts = "b",
                DruesenkoerperdichteLinks = "b",
                Email = idA ? P1_Mail : P2_Mail,
                SendState = SendStates.Mailing
            };
        }

        /// <summary>
        /// These fields are public, static and writable, and they are read each time an object is
        /// built, so assigning one changes the output of every later call in the process.
        /// </summary>
        public static string P1_Titel = "Frau";
        public static string P1_Vorname = "Erika";
        public static string P1_Nachname = "Mustermann";
        public static string P1_StrasseHausnummer = "Musterstraße 1";
        public static string P1_PLZ = "12345";
        public static string P1_Ort = "Musterstadt";
        public static DateOnly P1_Geburtsdatum = new DateOnly(1965, 3, 15);
        public static DateOnly P1_Untersuchungsdatum = new DateOnly(2026, 6, 10);
        public static string P1_Mammographieeinheit = "Musterstadt";
        public static string P1_Mail = "erika.mustermann@example.de";

        public static string P2_Titel = "Frau";
        public static string P2_Vorname = "Anna";
        public static string P2_Nachname = "Beispiel";
        public static string P2_StrasseHausnummer = "Beispielweg 7";
        public static string P2_PLZ = "54321";
        public static string P2_Ort = "Beispielhausen";
        public static DateOnly P2_Geburtsdatum = new DateOnly(1970, 7, 22);
        public static DateOnly P2_Untersuchungsdatum = new DateOnly(2026, 6, 11);
        public static string P2_Mammographieeinheit = "Beispielhausen";
        public static string P2_Mail = "anna.beispiel@example.de";

        /// <summary>
        /// AnredeFoermlich and AnredeKollegial are used as given and are not derived from
        /// Geschlecht or the name fields, so changing a name does not update the salutations.
        /// </summary>
        public static string DrA_Titel = "Dr. med.";
        public static string DrA_Vorname = "Hans";
        public static string DrA_Nachname = "Hausarzt";
        public static string DrA_StandortName = "Praxis Dr. Hausarzt";
        public static string DrA_StrasseHnr = "Praxisstraße 3";
        public static string DrA_PLZ = "12345";
        public static string DrA_Ort = "Musterstadt";
        public static string DrA_Telefon = "01234 / 567890";
        public static string DrA_Fax = "01234 / 567899";
        public static string DrA_Mail = "praxis@hausarzt-beispiel.de";
        public static string DrA_Geschlecht = "m";
        public static string DrA_AnredeFoermlich = "Sehr geehrter Herr Dr. Hausarzt";
        public static string DrA_KimAddress = "praxis.hausarzt@praxis-hausarzt.kim.telematik-test";
        public static string DrA_AnredeKollegial = "Lieber Herr Kollege";

        public static string DrB_Titel = "Dr. med.";
        public static string DrB_Vorname = "Petra";
        public static string DrB_Nachname = "Fachärztin";
        public static string DrB_StandortName = "Radiologie Dr. Fachärztin";
        public static string DrB_StrasseHnr = "Facharztallee 5";
        public static string DrB_PLZ = "54321";
        public static string DrB_Ort = "Beispielhausen";
        public static string DrB_Telefon = "05678 / 112233";
        public static string DrB_Fax = "05678 / 112239";
        public static string DrB_Mail = "info@fachaerztin-beispiel.de";
        public static string DrB_Geschlecht = "w";
        public static string DrB_AnredeFoermlich = "Sehr geehrte Frau Dr. Fachärztin";
        public static string DrB_KimAddress = "dr.fachaerztin@radiologie-fachaerztin.kim.telematik-test";
        public static string DrB_AnredeKollegial = "Liebe Frau Kollegin";

        public static string DrC_Titel = "Dr. med.";
        public static string DrC_Vorname = "Martin";
        public static string DrC_Nachname = "Vielfach";
        public static string DrC_StandortName = "Gemeinschaftspraxis Dr. Vielfach";
        public static string DrC_StrasseHnr = "Sammelstraße 100";
        public static string DrC_PLZ = "67890";
        public static string DrC_Ort = "Großstadt";
        public static string DrC_Telefon = "09876 / 443322";
        public static string DrC_Fax = "09876 / 443329";
        public static string DrC_Mail = "praxis@vielfach-beispiel.de";
        public static string DrC_Geschlecht = "m";
        public static string DrC_AnredeFoermlich = "Sehr geehrter Herr Dr. Vielfach";
        public static string DrC_KimAddress = "praxis.vielfach@gemeinschaftspraxis-vielfach.kim.telematik-test";
        public static string DrC_AnredeKollegial = "Lieber Herr Kollege";

        /// <summary>
        /// Number of generated participants for the third doctor. Above 60, first and last name
        /// pairs start to repeat.
        /// </summary>
        public static int DrC_TeilnehmerinnenAnzahl = 60;

        /// <summary>
        /// Entries are picked by zeroBased modulo the array length, so entries can be added or
        /// removed, but an empty array makes the modulo throw DivideByZeroException.
        /// </summary>
        public static string[] Bulk_Vornamen = new[]
        {
            "Andrea", "Birgit", "Claudia", "Doris", "Elisabeth", "Franziska", "Gabriele", "Helga", "Ingrid", "Johanna"
        };

        public static string[] Bulk_Nachnamen = new[]
        {
            "Albrecht", "Berger", "Christiansen", "Dietrich", "Engelhardt", "Fischer", "Gruber", "Hoffmann", "Iversen", "Jungbluth", "Kellermann", "Lindner"
        };

        /// <summary>
        /// Each tuple holds postal code, town and street. The town is also used as the mammography
        /// unit name of a generated participant.
        /// </summary>
        public static (string Plz, string Ort, string Strasse)[] Bulk_Adressen = new[]
        {
            ("67890", "Großstadt",        "Ahornweg"),
            ("67891", "Großstadt-Nord",   "Birkenallee"),
            ("67892", "Kleinhausen",      "Lindenstraße"),
            ("67893", "Musterdorf",       "Rosenweg")
        };
    }
}

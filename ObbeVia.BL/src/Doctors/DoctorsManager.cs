/*
 * Manages doctor records in DoctorsDataDbContext. It lists canonical doctors with their exam,
 * alias and import counts, summarizes send logs per CSV import, groups similar doctors by fuzzy
 * name matching, and merges alias doctors into a primary or splits them off again. A doctor whose
 * CanonicalDoctorNormalizedHash is set is an alias of the doctor with that hash. Merging moves the
 * alias's exam links and send logs to the primary and stamps them with AliasNormalizedHash, and
 * RemoveAliasAsync uses that stamp to move them back. Public methods each open and dispose their
 * own context. The internal static helpers work on the caller's context, and only
 * ReconcileStandortAliasesAsync saves its own changes. Ignored similar pairs are stored once per
 * pair, ordered ordinally.
 */
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.DA;
using ObbeVia.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace ObbeVia.BL.Doctors;

/// <summary>
/// Each instance method creates a new DoctorsDataDbContext and disposes it before returning, so
/// every entity it returns is no longer tracked by any context.
/// </summary>
public class DoctorsManager
{
    private readonly IAppState _appState;
    public DoctorsManager(IAppState appState)
    {
        _appState = appState;
    }

    /// <summary>
    /// Returns only canonical doctors; aliases are excluded by the null
    /// CanonicalDoctorNormalizedHash filter. The exam and alias counts are computed inside the
    /// query, so those collections are not loaded.
    /// </summary>
    public async Task<List<Doctor>> GetDoctorsAsync()
    {
        await using DoctorsDataDbContext ctxData = new();
        var rows = await ctxData.DoctorSet
            .Where(d => d.CanonicalDoctorNormalizedHash == null)
            .Include(d => d.SendLogs)
            .Select(d => new { Doctor = d, ExamsCount = d.Exams.Count(), AliasCount = d.AliasAddresses.Count() })
            .ToListAsync();

        // Collects the distinct (doctor, import) pairs for all doctors in one query, so the loop
        // below does not query per doctor.
        var doctorImports = await ctxData.Set<DoctorExamLink>()
            .AsNoTracking()
            .Join(ctxData.ExamSet.AsNoTracking(), link => link.ExamID, exam => exam.ExamID, (link, exam) => new { link.DoctorNormalizedHash, exam.CsvImportID })
            .Distinct()
            .ToListAsync();

        Dictionary<string, HashSet<int>> importIdsByDoctor = doctorImports
            .GroupBy(x => x.DoctorNormalizedHash)
            .ToDictionary(g => g.Key, g => g.Select(x => x.CsvImportID).ToHashSet());

        foreach (var row in rows)
        {
            // The counts come from the projection and are copied onto the entity, because EF does
            // not fill them in on the Doctor itself.
            row.Doctor.ExamsCount = row.ExamsCount;
            row.Doctor.AliasCount = row.AliasCount;

            // A doctor with no exam links starts with an empty set. Send logs then add their
            // imports, so an import reached only through a log still counts. Example: exams in
            // imports {3, 5} and logs for imports 5 and 7 give ImportIds {3, 5, 7} and
            // ImportsCount 3.
            HashSet<int> importIds = importIdsByDoctor.GetValueOrDefault(row.Doctor.NormalizedHash) ?? new HashSet<int>();
            foreach (SendLog log in row.Doctor.SendLogs)
            {
                if (log.CsvImportID.HasValue)
                    importIds.Add(log.CsvImportID.Value);
            }

            // ImportIds follows the set's enumeration order, not a sorted order.
            row.Doctor.ImportIds = importIds.ToArray();
            row.Doctor.ImportsCount = importIds.Count;
        }

        return rows.Select(x => x.Doctor).ToList();
    }

    /// <summary>
    /// Finds the doctor by exact hash with no canonical filter, so alias doctors are found too. An
    /// unknown hash yields an empty list rather than null.
    /// </summary>
    public async Task<List<BaseExam>> GetDoctorExamsAsync(string normalizedHash)
    {
        await using DoctorsDataDbContext ctxData = new();
        Doctor? doctor = await ctxData.DoctorSet
            .Include(d => d.Exams)
            .FirstOrDefaultAsync(d => d.NormalizedHash == normalizedHash);

        return doctor?.Exams ?? new List<BaseExam>();
    }

    /// <summary>
    /// Returns the imports newest first and untracked, so changes to them are not saved by this
    /// context.
    /// </summary>
    public async Task<List<CsvImport>> GetAllCsvImportsAsync()
    {
        await using DoctorsDataDbContext ctxData = new();
        return await ctxData.CsvImportSet
            .AsNoTracking()
            .OrderByDescending(c => c.ImportDateTime)
            .ToListAsync();
    }

    /// <summary>
    /// Builds one summary per import, newest first. Stored counters are copied from DoctorsStats,
    /// and the doctor and exam counts are derived from the send logs of that import.
    /// </summary>
    public async Task<List<CsvImportDoctorsInfo>> GetCsvImportsWithDoctorsInfoAsync()
    {
        await using DoctorsDataDbContext ctx = new();

        // CsvImports nach ImportDateTime absteigend sortieren
        List<CsvImport> csvImports = await ctx.CsvImportSet
            .AsNoTracking()
            .OrderByDescending(c => c.ImportDateTime)
            .ToListAsync();

        List<int> importIds = csvImports.Select(c => c.CsvImportID).ToList();

        // The ordering puts the highest SendLogID first within each import. The per-doctor First()
        // below relies on this to pick each doctor's newest log.
        var perDoctorImportLogs = await ctx.SendLogSet
            .AsNoTracking()
            .Where(l => l.CsvImportID != null && importIds.Contains(l.CsvImportID.Value))
            .Select(l => new
            {
                CsvImportID = l.CsvImportID!.Value,
                l.SendLogID,
                l.DoctorNormalizedHash,
                // Print logs hold the postal address; only mail logs name a KIM address.
                KimAddress = l.SendState == SendStates.Printed || l.SendState == SendStates.ReturnedPrint ? "" : l.Recipient,
                l.SendState
            })
            .OrderByDescending(x => x.CsvImportID)
            .ThenByDescending(x => x.SendLogID)
            .ToListAsync();

        var byImport = perDoctorImportLogs
            .GroupBy(r => r.CsvImportID)
            .ToDictionary(g => g.Key, g => g.ToList());

        List<CsvImportDoctorsInfo> result = new List<CsvImportDoctorsInfo>();
        foreach (CsvImport ci in csvImports)
        {
            // An import with no logs gets an empty list, so all of its derived counts are zero.
            byImport.TryGetValue(ci.CsvImportID, out var rows);
            rows ??= new();

            // GroupBy keeps the source order inside each group, so First() is the newest log of
            // that doctor. Example: logs 10 (Mailed, with a recipient) and 12 (Printed) in one
            // import give log 12, whose KimAddress is empty, so the doctor counts as having no KIM
            // address.
            var latestPerDoctor = rows
                .GroupBy(r => r.DoctorNormalizedHash)
                .Select(g => g.First())
                .ToList();

            // These count log rows, not distinct doctors, and only rows in the Mailing or Printing
            // state. Logs in any other state are counted in neither.
            int examsMailCount = rows.Count(r => r.SendState == SendStates.Mailing);
            int examsPrintCount = rows.Count(r => r.SendState == SendStates.Printing);

            result.Add(new CsvImportDoctorsInfo
            {
                CsvImportID = ci.CsvImportID,
                FileName = ci.FileName,
                ImportDateTime = ci.ImportDateTime,
                ImportType = ci.ImportType,
                updated = ci.updated,

                imported = ci.DoctorsStats.imported,
                mailed = ci.DoctorsStats.mailed,
                printed = ci.DoctorsStats.printed,
                returned = ci.DoctorsStats.returned,
                mailedLater = ci.DoctorsStats.mailedLater,
                printedLater = ci.DoctorsStats.printedLater,

                doctorsGrouped = ci.doctorsGrouped,
                CorrectionInfoJson = ci.CorrectionInfoJson,

                DoctorsCount = latestPerDoctor.Count,
                DoctorsKimCount = latestPerDoctor.Count(d => !string.IsNullOrWhiteSpace(d.KimAddress)),
                DoctorsNoKimCount = latestPerDoctor.Count(d => string.IsNullOrWhiteSpace(d.KimAddress)),

                ExamsMailCount = examsMailCount,
                ExamsPrintCount = examsPrintCount,
            });
        }

        return result;
    }

    /// <summary>
    /// Returns the aliases that point to the given hash, not that doctor itself. They are sorted by
    /// last name, first name, then street.
    /// </summary>
    public async Task<List<Doctor>> GetDoctorAliasAddressesAsync(string normalizedHash)
    {
        await using DoctorsDataDbContext ctxData = new();
        return await ctxData.DoctorSet
            .AsNoTracking()
            .Where(d => d.CanonicalDoctorNormalizedHash == normalizedHash)
            .OrderBy(d => d.Address.Nachname)
            .ThenBy(d => d.Address.Vorname)
            .ThenBy(d => d.Address.StrasseHnr)
            .ToListAsync();
    }

    /// <summary>
    /// Copies the caller's values onto the stored row with the same hash. Throws when no row has
    /// that hash.
    /// </summary>
    public async Task UpdateDoctorAsync(Doctor doctor, bool preserveExplicitSendState = false)
    {
        await using DoctorsDataDbContext ctxData = new();

        Doctor? existing = await ctxData.DoctorSet.FirstOrDefaultAsync(d => d.NormalizedHash == doctor.NormalizedHash);
        if (existing == null)
            throw new InvalidOperationException("Arztdatensatz konnte nicht gefunden werden.");

        // Unless preserveExplicitSendState is set, a Mailing or Printing state from the caller
        // becomes its PendingSendState. This also changes the passed-in object.
        if (!preserveExplicitSendState && doctor.SendState is SendStates.Mailing or SendStates.Printing)
            doctor.SendState = doctor.PendingSendState;

        // SetValues copies scalar properties only. Navigations such as Exams and SendLogs are left
        // as stored, so Address is copied separately on the next line.
        ctxData.Entry(existing).CurrentValues.SetValues(doctor);
        // The null-forgiving TargetEntry requires the stored doctor's Address to be loaded with
        // it.
        ctxData.Entry(existing).Reference(d => d.Address).TargetEntry!.CurrentValues.SetValues(doctor.Address);

        await ctxData.SaveChangesAsync();
    }

    /// <summary>
    /// Sets the mode, where null is allowed, and always clears ExcludeFromKim. Choosing any mode
    /// therefore puts the doctor back into KIM sending.
    /// </summary>
    public async Task SetMailSendingModeAsync(string normalizedHash, MailSendingMode? mailSendingMode)
    {
        await using DoctorsDataDbContext ctxData = new();

        Doctor? existing = await ctxData.DoctorSet.FirstOrDefaultAsync(d => d.NormalizedHash == normalizedHash)
            ?? throw new InvalidOperationException("Arztdatensatz konnte nicht gefunden werden.");

        existing.MailSendingMode = mailSendingMode;
        existing.ExcludeFromKim = false;

        await ctxData.SaveChangesAsync();
    }

    public async Task<List<SimilarDoctorGroup>> GetSimilarDoctorsAsync(int nameThreshold = 90)
    {
        await using DoctorsDataDbContext ctxData = new();

        // The ignore table is created first, so the query below also works on a database that does
        // not have it yet.
        await EnsureIgnoreSimilarPairsTableAsync(ctxData);

        List<DoctorSimilarityIgnore> ignoredPairsList = await ctxData.DoctorSimilarityIgnoreSet.AsNoTracking().ToListAsync();
        // Keys are built from the ordered pair, so (A, B) and (B, A) produce the same key.
        HashSet<string> ignoredPairKeys = ignoredPairsList
            .Select(p => GetOrderedPairKey(p.NormalizedHashA, p.NormalizedHashB))
            .ToHashSet();

        var examsCounts = await ctxData.DoctorSet
            .AsNoTracking()
            .Where(d => d.CanonicalDoctorNormalizedHash == null)
            .Select(d => new { Doctor = d, ExamsCount = d.Exams.Count() })
            .ToListAsync();
        foreach (var x in examsCounts)
            x.Doctor.ExamsCount = x.ExamsCount;

        List<Doctor> doctors = examsCounts.Select(r => r.Doctor).ToList();

        // With fewer than two canonical doctors no pair exists, so no database work beyond this
        // point is needed.
        if (doctors.Count < 2)
            return new List<SimilarDoctorGroup>();

        // Names and addresses are precomputed once per doctor instead of once per compared pair.
        // Index is the doctor's position in the doctors list and the slot in the parent array.
        DoctorCacheEntry[] cachedDoctors = doctors
            .Select((d, idx) => new DoctorCacheEntry
            {
                Index = idx,
                Doctor = d,
                FullName = $"{d.AddressNormalized.Vorname} {d.AddressNormalized.Nachname}".Trim().ToLowerInvariant(),
                LastNameKey = GetBlockingKey(d.AddressNormalized.Nachname),
                FullAddress = $"{d.AddressNormalized.StrasseHnr} {d.AddressNormalized.PLZ} {d.AddressNormalized.Ort}".Trim().ToLowerInvariant()
            })
            .ToArray();

        // Blocking: only doctors whose last names share the first two lowercase letters are
        // compared, and blocks of one are dropped. Example: "Meier" and "Meyer" share "me" and are
        // compared; "Maier" falls in block "ma" and is never compared with them.
        IEnumerable<IGrouping<string, DoctorCacheEntry>> blocks = cachedDoctors
            .GroupBy(d => d.LastNameKey)
            .Where(g => g.Count() > 1);

        // Union-find over doctor indexes: each doctor starts as its own root.
        int[] parent = Enumerable.Range(0, doctors.Count).ToArray();

        int Find(int x)
        {
            while (parent[x] != x)
            {
                // Path halving: each step points x at its grandparent, which shortens later
                // lookups.
                parent[x] = parent[parent[x]];
                x = parent[x];
            }
            return x;
        }

        void Union(int a, int b)
        {
            int rootA = Find(a);
            int rootB = Find(b);
            // Hangs root A under root B without a rank, so which root survives depends only on the
            // argument order.
            if (rootA != rootB)
                parent[rootA] = rootB;
        }

        foreach (DoctorCacheEntry[] block in blocks.Select(b => b.ToArray()))
        {
            for (int i = 0; i < block.Length; i++)
            {
                for (int j = i + 1; j < block.Length; j++)
                {
                    string pairKey = GetOrderedPairKey(block[i].Doctor.NormalizedHash, block[j].Doctor.NormalizedHash);

                    if (ignoredPairKeys.Contains(pairKey))
                        continue;

                    // Doctors already in the same set are not scored again, which saves the fuzzy
                    // comparison.
                    if (Find(block[i].Index) == Find(block[j].Index))
                        continue;

                    // PartialRatio gives 0 to 100. Grouping is transitive: if A matches B and B
                    // matches C, all three end up in one set even when A and C score below the
                    // threshold.
                    int nameScore = FuzzySharp.Fuzz.PartialRatio(block[i].FullName, block[j].FullName);
                    if (nameScore >= nameThreshold)
                        Union(block[i].Index, block[j].Index);
                }
            }
        }

        // Groups doctors by their root and keeps only sets with at least two members.
        IEnumerable<IGrouping<int, DoctorCacheEntry>> components = cachedDoctors
            .GroupBy(d => Find(d.Index))
            .Where(g => g.Count() > 1);

        List<SimilarDoctorGroup> result = new List<SimilarDoctorGroup>();

        foreach (IGrouping<int, DoctorCacheEntry> comp in components)
        {
            List<DoctorCacheEntry> members = comp.ToList();

            // The primary is a member with a KIM address when one exists; ties go to the lowest
            // NormalizedHash.
            var primaryEntry = members
                .OrderByDescending(m => string.IsNullOrEmpty(m.Doctor.KimAddress) ? 0 : 1)
                .ThenBy(m => m.Doctor.NormalizedHash)
                .First();

            List<SimilarDoctorMatch> similarDoctors = new List<SimilarDoctorMatch>();

            // Only members without a KIM address are listed as matches. Other members that have
            // one are left out of the group.
            foreach (DoctorCacheEntry candidateEntry in members.Where(m => m.Index != primaryEntry.Index && string.IsNullOrEmpty(m.Doctor.KimAddress)))
            {
                string matchPairKey = GetOrderedPairKey(primaryEntry.Doctor.NormalizedHash, candidateEntry.Doctor.NormalizedHash);

                // The ignore list is checked again because an ignored pair can still share a set
                // through a third doctor.
                if (ignoredPairKeys.Contains(matchPairKey))
                    continue;

                int nameScore = FuzzySharp.Fuzz.PartialRatio(primaryEntry.FullName, candidateEntry.FullName);
                // The address score is used only to rank matches and groups; it plays no part in
                // forming the sets.
                int addressScore = FuzzySharp.Fuzz.PartialRatio(primaryEntry.FullAddress, candidateEntry.FullAddress);

                similarDoctors.Add(new SimilarDoctorMatch
                {
                    Doctor = candidateEntry.Doctor,
                    NameScore = nameScore,
                    AddressScore = addressScore
                });
            }

            // A set whose other members all have KIM addresses or are ignored against the primary
            // produces no group.
            if (similarDoctors.Count > 0)
            {
                result.Add(new SimilarDoctorGroup
                {
                    Primary = primaryEntry.Doctor,
                    SimilarDoctors = similarDoctors
                        .OrderByDescending(s => s.NameScore)
                        .ThenByDescending(s => s.AddressScore)
                        .ToList(),
                    SimilarityScore = CalculateGroupSimilarityScore(similarDoctors)
                });
            }
        }

        // Groups with the highest average score come first, then larger groups.
        return result
            .OrderByDescending(g => g.SimilarityScore)
            .ThenByDescending(g => g.SimilarDoctors.Count)
            .ToList();
    }

    /// <summary>
    /// Name counts twice as much as address. Example: name 90 and address 60 give (180 + 60) / 3 =
    /// 80. The match scores are averaged and rounded to one decimal, and an empty input gives 0.
    /// </summary>
    private static double CalculateGroupSimilarityScore(IEnumerable<SimilarDoctorMatch> similarDoctors)
    {
        List<double> scores = similarDoctors
            .Select(x => (2.0 * x.NameScore + x.AddressScore) / 3.0)
            .ToList();

        if (scores.Count == 0)
            return 0.0;

        return Math.Round(scores.Average(), 1);
    }

    public async Task IgnoreSimilarDoctorPairAsync(string normalizedHashA, string normalizedHashB)
    {
        // Blank or identical hashes return without touching the database.
        if (string.IsNullOrWhiteSpace(normalizedHashA) || string.IsNullOrWhiteSpace(normalizedHashB) || normalizedHashA == normalizedHashB)
            return;

        (string hashA, string hashB) = GetOrderedPair(normalizedHashA, normalizedHashB);

        await using DoctorsDataDbContext ctxData = new();
        await EnsureIgnoreSimilarPairsTableAsync(ctxData);

        // The existence check avoids a duplicate of the composite primary key (NormalizedHashA,
        // NormalizedHashB).
        if (!await ctxData.DoctorSimilarityIgnoreSet.AnyAsync(x => x.NormalizedHashA == hashA && x.NormalizedHashB == hashB))
        {
            ctxData.DoctorSimilarityIgnoreSet.Add(new DoctorSimilarityIgnore
            {
                NormalizedHashA = hashA,
                NormalizedHashB = hashB,
                CreatedAtUtc = DateTime.UtcNow
            });
            await ctxData.SaveChangesAsync();
        }
    }

    private static async Task EnsureIgnoreSimilarPairsTableAsync(DoctorsDataDbContext ctxData)
    {
        // The statement does nothing when the table already exists, so it can run before every
        // use.
        await ctxData.Database.ExecuteSqlRawAsync(
            "CREATE TABLE IF NOT EXISTS DoctorSimilarityIgnore (NormalizedHashA TEXT NOT NULL, NormalizedHashB TEXT NOT NULL, CreatedAtUtc TEXT NOT NULL, PRIMARY KEY (NormalizedHashA, NormalizedHashB));");
    }

    private static (string first, string second) GetOrderedPair(string hashA, string hashB)
    {
        // The ordinal comparison keeps the order independent of culture. Equal hashes stay in the
        // given order.
        return string.CompareOrdinal(hashA, hashB) <= 0
            ? (hashA, hashB)
            : (hashB, hashA);
    }

    private static string GetOrderedPairKey(string hashA, string hashB)
    {
        (string first, string second) = GetOrderedPair(hashA, hashB);
        return $"{first}|{second}";
    }

    /// <summary>
    /// Blank or identical hashes return 0 with no database access. Throws when either doctor is
    /// missing. Returns the number of exams moved, and all changes are saved in one SaveChanges.
    /// </summary>
    public async Task<int> MatchDoctorAsAliasAsync(string primaryNormalizedHash, string aliasNormalizedHash)
    {
        if (string.IsNullOrWhiteSpace(primaryNormalizedHash) || string.IsNullOrWhiteSpace(aliasNormalizedHash) || primaryNormalizedHash == aliasNormalizedHash)
            return 0;

        await using DoctorsDataDbContext ctxData = new();

        Doctor? primaryDoctor = await ctxData.DoctorSet
            .Include(d => d.Exams)
            .FirstOrDefaultAsync(d => d.NormalizedHash == primaryNormalizedHash);

        Doctor? aliasDoctor = await ctxData.DoctorSet
            .Include(d => d.Exams)
            .FirstOrDefaultAsync(d => d.NormalizedHash == aliasNormalizedHash);

        if (primaryDoctor == null || aliasDoctor == null)
            throw new InvalidOperationException("Arztdatensatz konnte nicht gefunden werden.");

        int movedCount = await AssignAsAliasAsync(ctxData, primaryDoctor, aliasDoctor);

        await ctxData.SaveChangesAsync();

        return movedCount;
    }

    /// <summary>
    /// The async and sync variants differ only in how exams are loaded. Both return 0 without
    /// changes when the two hashes are equal.
    /// </summary>
    internal static async Task<int> AssignAsAliasAsync(DoctorsDataDbContext ctxData, Doctor primaryDoctor, Doctor aliasDoctor)
    {
        if (primaryDoctor.NormalizedHash == aliasDoctor.NormalizedHash)
            return 0;

        await EnsureExamsLoadedAsync(ctxData, primaryDoctor);
        await EnsureExamsLoadedAsync(ctxData, aliasDoctor);

        return AssignAsAliasCore(ctxData, primaryDoctor, aliasDoctor);
    }

    internal static int AssignAsAlias(DoctorsDataDbContext ctxData, Doctor primaryDoctor, Doctor aliasDoctor)
    {
        if (primaryDoctor.NormalizedHash == aliasDoctor.NormalizedHash)
            return 0;

        EnsureExamsLoaded(ctxData, primaryDoctor);
        EnsureExamsLoaded(ctxData, aliasDoctor);

        return AssignAsAliasCore(ctxData, primaryDoctor, aliasDoctor);
    }

    /// <summary>
    /// Moves the alias's exams and send logs to the primary and marks the alias with
    /// CanonicalDoctorNormalizedHash. Only the context is changed; the caller has to save. The
    /// return value counts only exams the primary did not already have; the alias keeps its link
    /// to those, so RemoveAliasAsync finds it again.
    /// </summary>
    private static int AssignAsAliasCore(DoctorsDataDbContext ctxData, Doctor primaryDoctor, Doctor aliasDoctor)
    {
        // The primary takes the alias's KIM address only when it has none of its own.
        if (string.IsNullOrWhiteSpace(primaryDoctor.KimAddress) && !string.IsNullOrWhiteSpace(aliasDoctor.KimAddress))
            primaryDoctor.KimAddress = aliasDoctor.KimAddress;

        HashSet<int> primaryExamIds = primaryDoctor.Exams.Select(e => e.ExamID).ToHashSet();

        DbSet<DoctorExamLink> linkSet = ctxData.Set<DoctorExamLink>();

        // Selects the alias links for exams the primary lacks; these are the links replaced below.
        // Example: primary exams {1, 2} and alias exams {2, 3}: the alias link to 3 is removed, a
        // primary link to 3 stamped with the alias is added, the alias link to 2 stays, and the
        // result is 1.
        List<DoctorExamLink> markedLinks = linkSet
            .Where(l => l.DoctorNormalizedHash == aliasDoctor.NormalizedHash && !primaryExamIds.Contains(l.ExamID))
            .ToList();

        List<BaseExam> movedExams = aliasDoctor.Exams.Where(e => !primaryExamIds.Contains(e.ExamID)).ToList();

        foreach (BaseExam exam in movedExams)
        {
            // AliasNormalizedHash records where the exam came from, which is what RemoveAliasAsync
            // searches for.
            linkSet.Add(new DoctorExamLink
            {
                DoctorNormalizedHash = primaryDoctor.NormalizedHash,
                ExamID = exam.ExamID,
                AliasNormalizedHash = aliasDoctor.NormalizedHash
            });
            // Keeps the primary's loaded Exams collection in step with the new links.
            primaryDoctor.Exams.Add(exam);
        }

        linkSet.RemoveRange(markedLinks);

        // After this, the alias's loaded list holds only the exams it shares with the primary.
        aliasDoctor.Exams.RemoveAll(movedExams.Contains);
        aliasDoctor.CanonicalDoctorNormalizedHash = primaryDoctor.NormalizedHash;

        // Every send log of the alias moves to the primary and keeps the alias hash, so
        // RemoveAliasAsync can move it back.
        foreach (SendLog log in ctxData.Set<SendLog>().Where(s => s.DoctorNormalizedHash == aliasDoctor.NormalizedHash).ToList())
        {
            log.DoctorNormalizedHash = primaryDoctor.NormalizedHash;
            log.AliasNormalizedHash = aliasDoctor.NormalizedHash;
        }

        // The primary's queued imports become the union of both doctors' queues, without
        // duplicates.
        if (aliasDoctor.SendCsvImportIds.Length > 0)
            primaryDoctor.SendCsvImportIds = primaryDoctor.SendCsvImportIds.Union(aliasDoctor.SendCsvImportIds).ToArray();

        // The alias stops sending and its queue is emptied, since its sends now go through the
        // primary.
        aliasDoctor.SendState = SendStates.NotSending;
        aliasDoctor.SendCsvImportIds = Array.Empty<int>();

        primaryDoctor.MarkPendingForSend();

        return movedExams.Count;
    }

    /// <summary>
    /// Derives SendCsvImportIds and SendState from the doctor's own exams and latest logs. Nothing
    /// is saved here.
    /// </summary>
    internal static async Task RecomputeStandaloneSendStateAsync(DoctorsDataDbContext ctx, Doctor doctor, bool preserveQueuedImports = false)
    {
        await EnsureExamsLoadedAsync(ctx, doctor);

        var logsCollection = ctx.Entry(doctor).Collection(d => d.SendLogs);
        if (!logsCollection.IsLoaded)
            await logsCollection.LoadAsync();

        // For each import, takes the state of the latest log. A log with no SendDateTime sorts as
        // the oldest, and the higher SendLogID breaks ties.
        Dictionary<int, SendStates> latestLogs = doctor.SendLogs
            .Where(l => l.CsvImportID != null)
            .GroupBy(l => l.CsvImportID!.Value)
            .ToDictionary(g => g.Key, g => g.OrderByDescending(l => l.SendDateTime ?? DateTime.MinValue).ThenByDescending(l => l.SendLogID).First().SendState);

        // Only imports that contain one of the doctor's exams can be queued.
        List<int> eligibleImportIds = doctor.Exams
            .Select(e => e.CsvImportID)
            .Distinct()
            .ToList();

        // An import is queued unless its latest log shows Mailing or Printing. Imports
        // that have no log are queued.
        HashSet<int> queued = eligibleImportIds
            .Where(id => !IsSendInProgress(latestLogs.TryGetValue(id, out SendStates state) ? state : null))
            .ToHashSet();

        // Keeps earlier queued imports, but only those that still contain an exam of the doctor.
        if (preserveQueuedImports)
            queued.UnionWith(doctor.SendCsvImportIds.Where(eligibleImportIds.Contains));

        // The queue is stored sorted by ascending import ID.
        doctor.SendCsvImportIds = queued.OrderBy(id => id).ToArray();

        List<int> allImportIds = eligibleImportIds.Union(latestLogs.Keys).ToList();

        // When there are no exams and no logs, the doctor goes back to NotSending.
        if (allImportIds.Count == 0)
        {
            doctor.SendState = SendStates.NotSending;
            return;
        }

        // Imports without a CsvImport row are missing from the result and read as null below.
        Dictionary<int, DateTime?> importDates = await LoadImportDatesAsync(ctx, allImportIds);

        // The anchor is the import with the latest ImportDateTime. Missing dates sort as the
        // earliest, and the higher ID breaks ties. Example: import 4 has a date and import 6 has
        // none, so 4 is the anchor despite its lower ID.
        int anchorImportId = allImportIds
            .OrderByDescending(id => importDates.GetValueOrDefault(id) ?? DateTime.MinValue)
            .ThenByDescending(id => id)
            .First();

        // Example: the anchor's latest log is Mailing and the anchor is not queued, so the doctor
        // stays Mailing. If that log were Mailed, the doctor would be Mailed even when the anchor
        // is queued.
        SendStates? anchorState = latestLogs.TryGetValue(anchorImportId, out SendStates latestState) ? latestState : null;

        // Mailed or Printed on the anchor import always stands. In every other case a missing log or
        // a queued anchor means PendingSendState; otherwise the logged state is kept.
        doctor.SendState = anchorState is SendStates.Mailed or SendStates.Printed
            ? anchorState.Value
            : (anchorState is null || queued.Contains(anchorImportId) ? doctor.PendingSendState : anchorState.Value);
    }

    /// <summary>
    /// Loads only the ID and date of each import, untracked, so no CsvImport entities are attached
    /// to the context.
    /// </summary>
    private static async Task<Dictionary<int, DateTime?>> LoadImportDatesAsync(DoctorsDataDbContext ctx, List<int> importIds)
    {
        var dates = await ctx.CsvImportSet
            .AsNoTracking()
            .Where(c => importIds.Contains(c.CsvImportID))
            .Select(c => new { c.CsvImportID, c.ImportDateTime })
            .ToListAsync();

        return dates.ToDictionary(x => x.CsvImportID, x => x.ImportDateTime);
    }

    /// <summary>
    /// Runs when an alias is split off. On each of the primary's own logs per import, it hands the
    /// alias-origin exams to a new log for the alias. Nothing is saved here.
    /// </summary>
    internal static async Task SplitAliasSendLogCountsAsync(DoctorsDataDbContext ctx, string primaryNormalizedHash, string aliasNormalizedHash, IReadOnlyCollection<DoctorExamLink> markedLinks)
    {
        if (markedLinks.Count == 0)
            return;

        List<int> markedExamIds = markedLinks.Select(l => l.ExamID).ToList();

        // Counts the alias-origin exams per import.
        var aliasExamCounts = await ctx.ExamSet
            .Where(e => markedExamIds.Contains(e.ExamID))
            .GroupBy(e => e.CsvImportID)
            .Select(g => new { ImportId = g.Key, Count = g.Count() })
            .ToListAsync();

        Dictionary<int, int> aliasByImport = aliasExamCounts.ToDictionary(x => x.ImportId, x => x.Count);
        if (aliasByImport.Count == 0)
            return;

        // Counts all exams linked to the primary per import, including alias-origin ones, because
        // the link removals are not saved yet.
        var primaryLinkCounts = await ctx.Set<DoctorExamLink>()
            .Join(ctx.ExamSet, link => link.ExamID, exam => exam.ExamID, (link, exam) => new { link, exam })
            .Where(x => x.link.DoctorNormalizedHash == primaryNormalizedHash)
            .GroupBy(x => x.exam.CsvImportID, x => x.link)
            .Select(g => new { ImportId = g.Key, Count = g.Count() })
            .ToListAsync();

        Dictionary<int, int> totalsByImport = primaryLinkCounts.ToDictionary(x => x.ImportId, x => x.Count);

        // Logs already stamped with an alias hash are skipped; RemoveAliasAsync moves those back
        // whole.
        List<SendLog> logs = await ctx.SendLogSet
            .Where(l => l.DoctorNormalizedHash == primaryNormalizedHash && l.AliasNormalizedHash == null && l.CsvImportID != null)
            .ToListAsync();

        foreach (SendLog log in logs)
        {
            int importId = log.CsvImportID!.Value;
            int aliasCount = aliasByImport.GetValueOrDefault(importId);
            if (aliasCount == 0)
                continue;

            // The alias log copies the state, recipient and failure details. Counts are set below
            // only when they can be split.
            SendLog aliasLog = new()
            {
                DoctorNormalizedHash = aliasNormalizedHash,
                CsvImportID = importId,
                Recipient = log.Recipient,
                SendDateTime = log.SendDateTime,
                SendState = log.SendState,
                FailureReason = log.FailureReason,
                FailureDate = log.FailureDate,
                MailSendingMode = log.MailSendingMode
            };

            bool splitExams = true;
            // Exam counts are split only when the log is purely sent or purely failed and holds at
            // least the alias's share. Example: SentExamCount 5, FailedExamCount 0 and 2 alias
            // exams give the alias 2 and leave 3. Mixed logs keep all their counts.
            if (log.FailedExamCount == 0 && aliasCount <= log.SentExamCount)
            {
                aliasLog.SentExamCount = aliasCount;
                log.SentExamCount -= aliasCount;
            }
            else if (log.SentExamCount == 0 && aliasCount <= log.FailedExamCount)
            {
                aliasLog.FailedExamCount = aliasCount;
                log.FailedExamCount -= aliasCount;
            }
            else
            {
                splitExams = false;
            }

            int mailCount = log.SentMailCount + log.FailedMailCount;
            // Mail counts are split only when the log has one mail per linked exam. Example: 5
            // exams with 5 sent mails give the alias 2 mails; 1 mail for 5 exams stays on the
            // primary.
            if (splitExams && mailCount > 0 && mailCount == totalsByImport.GetValueOrDefault(importId))
            {
                if (aliasLog.SentExamCount > 0 && aliasCount <= log.SentMailCount)
                {
                    aliasLog.SentMailCount = aliasCount;
                    log.SentMailCount -= aliasCount;
                }
                else if (aliasLog.FailedExamCount > 0 && aliasCount <= log.FailedMailCount)
                {
                    aliasLog.FailedMailCount = aliasCount;
                    log.FailedMailCount -= aliasCount;
                }
            }

            // The alias log is added even when no counts moved, so the alias keeps a record of
            // each import's state.
            ctx.SendLogSet.Add(aliasLog);

            // The primary's log is removed only when every exam of that import came from the alias
            // and no counts are left on it. Example: 2 linked exams, both from the alias, with 2
            // sent exams and 2 sent mails.
            if (totalsByImport.GetValueOrDefault(importId) <= aliasCount && log.SentMailCount == 0 && log.FailedMailCount == 0 && log.SentExamCount == 0 && log.FailedExamCount == 0)
                ctx.SendLogSet.Remove(log);
        }
    }

    /// <summary>
    /// Returns 0 for a blank hash or a doctor that is not an alias. Throws when no doctor has the
    /// hash. Otherwise returns the number of stamped links moved back.
    /// </summary>
    public async Task<int> RemoveAliasAsync(string aliasNormalizedHash)
    {
        if (string.IsNullOrWhiteSpace(aliasNormalizedHash))
            return 0;

        await using DoctorsDataDbContext ctxData = new();

        Doctor aliasDoctor = await ctxData.DoctorSet.FirstOrDefaultAsync(d => d.NormalizedHash == aliasNormalizedHash)
            ?? throw new InvalidOperationException("Aliasarzt nicht gefunden.");

        if (string.IsNullOrEmpty(aliasDoctor.CanonicalDoctorNormalizedHash))
            return 0;

        string primaryNormalizedHash = aliasDoctor.CanonicalDoctorNormalizedHash;

        DbSet<DoctorExamLink> linkSet = ctxData.Set<DoctorExamLink>();

        // These are the links the merge created on the primary for exams taken from this alias.
        List<DoctorExamLink> markedLinks = await linkSet
            .Where(l => l.AliasNormalizedHash == aliasNormalizedHash)
            .ToListAsync();

        // Runs before anything is saved, so its database counts still include these links.
        await SplitAliasSendLogCountsAsync(ctxData, primaryNormalizedHash, aliasNormalizedHash, markedLinks);

        foreach (DoctorExamLink link in markedLinks)
        {
            int examId = link.ExamID;

            linkSet.Remove(link);

            // The alias may still hold a link to an exam it shared with the primary; in that case
            // no second link is added.
            bool aliasHasLink = await linkSet.AnyAsync(l => l.DoctorNormalizedHash == aliasNormalizedHash && l.ExamID == examId);
            if (!aliasHasLink)
            {
                linkSet.Add(new DoctorExamLink
                {
                    DoctorNormalizedHash = aliasNormalizedHash,
                    ExamID = examId,
                    AliasNormalizedHash = null
                });
            }
        }

        // Logs moved during the merge go back to the alias whole, without the stamp.
        foreach (SendLog log in await ctxData.Set<SendLog>().Where(s => s.AliasNormalizedHash == aliasNormalizedHash).ToListAsync())
        {
            log.DoctorNormalizedHash = aliasNormalizedHash;
            log.AliasNormalizedHash = null;
        }

        aliasDoctor.CanonicalDoctorNormalizedHash = null;

        // Saving here lets the recompute's database loads see the restored links and logs.
        await ctxData.SaveChangesAsync();

        await RecomputeStandaloneSendStateAsync(ctxData, aliasDoctor);

        Doctor? primaryDoctor = await ctxData.DoctorSet.FirstOrDefaultAsync(d => d.NormalizedHash == primaryNormalizedHash);
        if (primaryDoctor != null)
        {
            // A primary in NotSending, Mailing or Printing keeps its state, and its queue is
            // trimmed to imports it still has exams in. Any other state is recomputed, with
            // existing queue entries kept.
            if (primaryDoctor.SendState is SendStates.NotSending or SendStates.Mailing or SendStates.Printing)
            {
                await EnsureExamsLoadedAsync(ctxData, primaryDoctor);
                HashSet<int> primaryImportIds = primaryDoctor.Exams.Select(e => e.CsvImportID).ToHashSet();
                primaryDoctor.SendCsvImportIds = primaryDoctor.SendCsvImportIds.Where(primaryImportIds.Contains).ToArray();
            }
            else
            {
                await RecomputeStandaloneSendStateAsync(ctxData, primaryDoctor, preserveQueuedImports: true);
            }
        }

        await ctxData.SaveChangesAsync();

        return markedLinks.Count;
    }

    /// <summary>
    /// For freshly imported doctors, makes a doctor without a StandortName an alias of the one
    /// doctor with a StandortName that shares its core address hash. Returns the hashes that became
    /// aliases.
    /// </summary>
    internal static async Task<HashSet<string>> ReconcileStandortAliasesAsync(
        DoctorsDataDbContext ctx,
        IReadOnlyCollection<string> importedHashes,
        ILogService logger)
    {
        HashSet<string> aliasedHashes = new(StringComparer.Ordinal);
        if (importedHashes.Count == 0)
            return aliasedHashes;

        HashSet<string> importedHashSet = importedHashes.ToHashSet(StringComparer.Ordinal);

        // Seeds are imported doctors that are not aliases themselves; with none there is nothing
        // to reconcile.
        List<Doctor> seeds = await ctx.DoctorSet
            .Where(d => importedHashSet.Contains(d.NormalizedHash) && d.CanonicalDoctorNormalizedHash == null)
            .ToListAsync();

        if (seeds.Count == 0)
            return aliasedHashes;

        // Narrows the candidates to exact normalized last names of the seeds. The core-hash
        // grouping then runs in memory.
        List<string> seedNachnamen = seeds.Select(d => d.AddressNormalized.Nachname).Distinct(StringComparer.Ordinal).ToList();

        // AliasAddresses is loaded for the check that keeps a doctor that already has aliases from
        // becoming an alias.
        List<Doctor> candidates = await ctx.DoctorSet
            .Where(d => d.CanonicalDoctorNormalizedHash == null && seedNachnamen.Contains(d.AddressNormalized.Nachname))
            .Include(d => d.AliasAddresses)
            .ToListAsync();

        HashSet<string> seedHashes = seeds.Select(d => d.NormalizedHash).ToHashSet(StringComparer.Ordinal);

        await EnsureIgnoreSimilarPairsTableAsync(ctx);

        List<DoctorSimilarityIgnore> ignoredPairsList = await ctx.DoctorSimilarityIgnoreSet.AsNoTracking().ToListAsync();
        HashSet<string> ignoredPairKeys = ignoredPairsList
            .Select(p => GetOrderedPairKey(p.NormalizedHashA, p.NormalizedHashB))
            .ToHashSet();

        // Keeps only blocks with a non-empty core hash, at least two doctors and at least one
        // seed.
        IEnumerable<IGrouping<string, Doctor>> blocks = candidates
            .GroupBy(d => d.AddressNormalized.BuildCoreHash(), StringComparer.Ordinal)
            .Where(g => !string.IsNullOrEmpty(g.Key) && g.Count() > 1 && g.Any(d => seedHashes.Contains(d.NormalizedHash)));

        bool changed = false;

        foreach (IGrouping<string, Doctor> block in blocks)
        {
            List<Doctor> blockDoctors = block.ToList();

            // Only the first doctor without a StandortName in a block is considered.
            Doctor? emptyStandort = blockDoctors.FirstOrDefault(d => string.IsNullOrWhiteSpace(d.AddressNormalized.StandortName));
            if (emptyStandort is null)
                continue;

            List<Doctor> full = blockDoctors.Where(d => !string.IsNullOrWhiteSpace(d.AddressNormalized.StandortName)).ToList();
            if (full.Count == 0)
                continue;

            // When several doctors with a StandortName match, the choice is ambiguous, so a
            // warning is logged and the block is skipped.
            if (full.Count > 1)
            {
                logger.Log(
                    MMLogLevel.Warning,
                    "StandortName-Zusammenführung übersprungen (mehrdeutig): Arzt ohne Standortname passt zu mehreren Ärzten mit Standortname.",
                    new { EmptyDoctor = emptyStandort.NormalizedHash, Name = $"{emptyStandort.AddressNormalized.Vorname} {emptyStandort.AddressNormalized.Nachname}".Trim(), CandidateMatches = full.Select(f => f.NormalizedHash).ToArray() });
                continue;
            }

            Doctor primaryDoctor = full[0];

            // A doctor that already has aliases is not made an alias itself.
            if (emptyStandort.AliasAddresses.Count > 0)
                continue;

            string pairKey = GetOrderedPairKey(primaryDoctor.NormalizedHash, emptyStandort.NormalizedHash);

            // Pairs that a user has marked as ignored are never merged automatically.
            if (ignoredPairKeys.Contains(pairKey))
                continue;

            await AssignAsAliasAsync(ctx, primaryDoctor, emptyStandort);
            aliasedHashes.Add(emptyStandort.NormalizedHash);
            changed = true;
        }

        // One SaveChanges covers all blocks and is skipped when no alias was assigned.
        if (changed)
            await ctx.SaveChangesAsync();

        return aliasedHashes;
    }

    /// <summary>
    /// Holds the per-doctor strings for the similarity search, so each pair comparison reuses them.
    /// </summary>
    private sealed class DoctorCacheEntry
    {
        public int Index { get; init; }
        public required Doctor Doctor { get; init; }
        public required string FullName { get; init; }
        public required string LastNameKey { get; init; }
        public required string FullAddress { get; init; }
    }

    /// <summary>
    /// Loads Exams only for a tracked doctor whose collection is not yet loaded. A detached
    /// doctor's Exams list is used as it is.
    /// </summary>
    private static async Task EnsureExamsLoadedAsync(DoctorsDataDbContext ctxData, Doctor doctor)
    {
        EntityEntry<Doctor> entry = ctxData.Entry(doctor);
        if (entry.State != EntityState.Detached && !entry.Collection(d => d.Exams).IsLoaded)
            await entry.Collection(d => d.Exams).LoadAsync();
    }

    /// <summary>
    /// Synchronous counterpart of EnsureExamsLoadedAsync with the same rules.
    /// </summary>
    private static void EnsureExamsLoaded(DoctorsDataDbContext ctxData, Doctor doctor)
    {
        EntityEntry<Doctor> entry = ctxData.Entry(doctor);
        if (entry.State != EntityState.Detached && !entry.Collection(d => d.Exams).IsLoaded)
            entry.Collection(d => d.Exams).Load();
    }

    private static string GetBlockingKey(string nachname)
    {
        string normalized = nachname.Trim().ToLowerInvariant();
        // Names shorter than two characters are used whole, so every empty last name shares the
        // key "".
        return normalized.Length >= 2 ? normalized[..2] : normalized;
    }

    /// <summary>
    /// Treats queued and active sends alike; NotSending, Mailed and Printed do not count as in progress.
    /// </summary>
    internal static bool IsSendInProgress(SendStates? state) => state is SendStates.Mailing or SendStates.Printing;
}

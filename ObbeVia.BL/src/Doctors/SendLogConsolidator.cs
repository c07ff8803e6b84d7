using ObbeVia.BO;

namespace ObbeVia.BL.Doctors;

public static class SendLogConsolidator
{
  public static readonly TimeSpan DefaultRunGap = TimeSpan.FromHours(6);

  public static List<Cluster> BuildClusters(IEnumerable<SendLog> doctorLogs, TimeSpan? gap = null)
  {
    TimeSpan runGap = gap ?? DefaultRunGap;
    var clusters = new List<Cluster>();
    foreach (var bucket in doctorLogs
      .Where(l => l.CsvImportID.HasValue)
      .GroupBy(l => (l.CsvImportID, l.Recipient, l.AliasNormalizedHash, Channel: IsPrintChannel(l))))
    {
      // Undated logs sort first, and the ID tiebreak keeps the order and the chosen survivor
      // stable across calls.
      List<SendLog> ordered = bucket
        .OrderBy(l => l.SendDateTime ?? DateTime.MinValue)
        .ThenBy(l => l.SendLogID)
        .ToList();

      var run = new List<SendLog>();
      foreach (SendLog log in ordered)
      {
        // The gap is measured against the previous log only, so a run chained in steps under the
        // gap can span far longer than the gap.
        if (run.Count > 0 && !BelongsToSameRun(run[run.Count - 1], log, runGap))
        {
          clusters.Add(ToCluster(run));
          run = new List<SendLog>();
        }
        run.Add(log);
      }
      if (run.Count > 0)
        clusters.Add(ToCluster(run));
    }
    return clusters;
  }

  // A merge only ever covers one channel; mixed runs never form a cluster because
  // BuildClusters pre-groups by channel before cutting runs.
  public static void ApplyMerge(Cluster cluster)
  {
    SendLog survivor = cluster.Survivor;

    // Chronological so the survivor keeps the earliest failure.
    var all = new List<SendLog>(cluster.Obsolete.Count + 1) { survivor };
    all.AddRange(cluster.Obsolete);
    all = all.OrderBy(l => l.SendDateTime ?? DateTime.MinValue).ThenBy(l => l.SendLogID).ToList();

    bool print = IsPrintChannel(survivor);
    SendLog? failedTemplate = all.FirstOrDefault(l => l.SendState == SendStates.FailedMail
      || l.SendState == SendStates.ReturnedPrint);
    // Any failure outranks success; with neither, the earliest log's state is kept.
    SendStates mergedState = failedTemplate?.SendState
      ?? (all.Any(l => l.SendState is SendStates.Mailed or SendStates.Printed)
        ? (print ? SendStates.Printed : SendStates.Mailed)
        : all[0].SendState);

    string failureReason = failedTemplate is not null
      ? SendLogStats.StripMarker(failedTemplate.FailureReason)
      : all.Select(l => SendLogStats.StripMarker(l.FailureReason))
        .FirstOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? string.Empty;

    DateTime? failureDate = failedTemplate is not null
      ? failedTemplate.FailureDate
      : (mergedState is SendStates.Mailed or SendStates.Printed
        ? null
        : all.Where(l => l.FailureDate.HasValue).Min(l => l.FailureDate));

    survivor.SendState = mergedState;
    survivor.FailureDate = failureDate;
    // An existing mode is kept; otherwise the earliest known mode is taken.
    survivor.MailSendingMode ??= all.Select(l => l.MailSendingMode).FirstOrDefault(m => m.HasValue);
    survivor.FailureReason = failureReason;

    // Print never counts an email.
    survivor.SentMailCount = print ? 0 : cluster.Sent;
    survivor.FailedMailCount = print ? 0 : cluster.Failed;
  }

  // Logs that already carry exam counts keep them; otherwise the exam total is
  // distributed according to the log's channel and its emailed calendar counts.
  public static void ApplyExamCounts(SendLog log, int examCount)
  {
    // Logs that already carry exam counts are left untouched, so repeated calls change nothing.
    if (log.SentExamCount > 0 || log.FailedExamCount > 0)
      return;

    if (IsPrintChannel(log))
    {
      log.SentExamCount = examCount;
      return;
    }

    int emailedCalendars = log.SentMailCount + log.FailedMailCount;
    if (emailedCalendars == 0)
      return;

    // A non-positive exam total or one matching the calendar count gives no better basis, so the
    // exam counts mirror the mail counts.
    if (examCount <= 0 || emailedCalendars == examCount)
    {
      log.SentExamCount = log.SentMailCount;
      log.FailedExamCount = log.FailedMailCount;
      return;
    }
    if (log.FailedMailCount == 0)
    {
      log.SentExamCount = examCount;
      return;
    }
    if (log.SentMailCount == 0)
    {
      log.FailedExamCount = examCount;
      return;
    }
    // Partial split: share the exam total out in proportion to the sent and failed calendars.
    log.SentExamCount = (int)Math.Round(examCount * (double)log.SentMailCount / emailedCalendars,
      MidpointRounding.AwayFromZero);
    log.FailedExamCount = examCount - log.SentExamCount;
  }

  private static (int Sent, int Failed) CountsOf(SendLog log)
  {
    // Written columns take precedence over the stamped marker and over the state fallback.
    if (log.SentMailCount > 0 || log.FailedMailCount > 0)
      return (log.SentMailCount, log.FailedMailCount);
    // The stamped per-calendar outcome is the truth a run log carries; the legacy
    // marker only survives when the columns were never written.
    if (SendLogStats.TryParse(log.FailureReason, out SendLogCounts stamped))
      return (stamped.Sent, stamped.Failed);
    return log.SendState switch
    {
      SendStates.FailedMail or SendStates.ReturnedPrint => (0, 1),
      SendStates.Mailed or SendStates.Printed => (1, 0),
      _ => (0, 0)
    };
  }

  private static Cluster ToCluster(List<SendLog> logs)
  {
    int sent = 0, failed = 0;
    foreach (var (s, f) in logs.Select(CountsOf))
    {
      sent += s;
      failed += f;
    }
    // The earliest log of the run is the survivor; the rest are obsolete.
    return new Cluster(logs[0], logs.Skip(1).ToList(), sent, failed);
  }

  private static bool BelongsToSameRun(SendLog previous, SendLog current, TimeSpan runGap)
  {
    if (previous.MailSendingMode.HasValue && current.MailSendingMode.HasValue
      && previous.MailSendingMode != current.MailSendingMode)
      return false;
    // A log without a send date never joins a neighbour and always stands as its own run.
    if (!previous.SendDateTime.HasValue || !current.SendDateTime.HasValue)
      return false;
    return current.SendDateTime.Value - previous.SendDateTime.Value <= runGap;
  }

  /// <summary>
  /// Printing counts as print, so pending print logs group with printed ones.
  /// </summary>
  private static bool IsPrintChannel(SendLog log) => log.SendState switch
  {
    SendStates.Printed or SendStates.ReturnedPrint or SendStates.Printing => true,
    _ => false
  };

  public sealed record Cluster(SendLog Survivor, IReadOnlyList<SendLog> Obsolete, int Sent, int Failed);
}

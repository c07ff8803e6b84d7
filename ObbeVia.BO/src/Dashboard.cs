/*
 * Groups dashboard counts for the last import, current exams and all exams, each split into email,
 * print and returned-mail figures.
 */
namespace ObbeVia.BO;

public class DashboardData
{
    /// <summary>
    /// The null! initialisers only silence nullable warnings, so all three stay null until
    /// assigned.
    /// </summary>
    public DashboardExamCount LastImport  { get; set; } = null!;
    public DashboardExamCount CurrentExams { get; set; } = null!;
    public DashboardExamCount AllExams    { get; set; } = null!;
}

public class DashboardExamCount
{
    public int TotalCount       { get; set; }
    public int EmailCount       { get; set; }
    public int PrintCount       { get; set; }
    public int ReturnedMailCount { get; set; }
}

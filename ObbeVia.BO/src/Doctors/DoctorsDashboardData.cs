namespace ObbeVia.BO.Doctors;

/// <summary>
/// Zahlen des Ärzte-Dashboards.
/// </summary>
public class DoctorsDashboardData
{
	public DoctorsDashboardExamCount LastImport { get; set; } = new();
	public DoctorsDashboardExamCount CurrentExams { get; set; } = new();
	public DoctorsDashboardExamCount AllExams { get; set; } = new();
	/// <summary>
	/// A single total, not split into the three scopes above.
	/// </summary>
	public int NotSendingCount { get; set; }
}

/// <summary>
/// The doctor counts and exam counts are each split into a KIM part and a print part.
/// </summary>
public class DoctorsDashboardExamCount
{
	public int DoctorsCount { get; set; }
	public int KimCount { get; set; }
	public int PrintCount { get; set; }
	public int ExamsCount { get; set; }
	public int ExamsKimCount { get; set; }
	public int ExamsPrintCount { get; set; }
}

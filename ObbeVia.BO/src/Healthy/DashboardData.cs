/*
 * Dashboard exam counts for three scopes (last import, current, all), each with total, email,
 * print and returned-mail counts.
 */
namespace ObbeVia.BO.Healthy;

public class DashboardData
{
	public DashboardExamCount? LastImport { get; set; }
	public DashboardExamCount? CurrentExams { get; set; }
	public DashboardExamCount? AllExams { get; set; }
}
public class DashboardExamCount
{
	public int TotalCount { get; set; }
	public int EmailCount { get; set; }
	public int PrintCount { get; set; }
	public int ReturnedMailCount { get; set; }
}

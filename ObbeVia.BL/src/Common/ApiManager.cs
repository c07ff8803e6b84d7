using ObbeVia.BO;
using ObbeVia.BO.Common;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;
using System.Net.Http.Json;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace ObbeVia.BL.Common
{
	/// <summary>
	/// Wraps the vendor licensing API. Each call builds its own HttpClient and sends a fresh
	/// time-stamped token header.
	/// </summary>
	public class ApiManager
	{
		private readonly Interfaces.ILogService _logger;
		private readonly Interfaces.IAppState _appState;

		// Für Tests + optional Produktivnutzung wiederverwendbare Instanz.
		internal static System.Net.Http.HttpMessageHandler? LicenseHandlerForTests
		{
			get; set;
		}
		private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHAR_SECRET_KEY!");
		private static readonly byte[] IV = Encoding.UTF8.GetBytes("REPLACE_16CHARIV");
		private static readonly TimeSpan LicenseFetchTimeout = TimeSpan.FromSeconds(10);

		/// <summary>
		/// Base address of the vendor API; the server sets it from its config file.
		/// </summary>
		public static string ApiBaseUrl { get; set; } = "https://api.licensing.example/";

		public ApiManager(Interfaces.ILogService logger, Interfaces.IAppState appState)
		{
			_logger = logger;
			_appState = appState;
		}

		public async Task<License[]?> GetApiLicensesAsync(string email)
		{
			// disposeHandler false keeps the static test handler alive, so it can be reused by
			// later calls after this client is disposed.
			using var httpClient = LicenseHandlerForTests != null
				? new HttpClient(LicenseHandlerForTests, disposeHandler: false)
				: new HttpClient();
			// Timeout begrenzen, damit Startup nicht ewig hängt.
			httpClient.Timeout = LicenseFetchTimeout;
			httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
			try
			{
				// The email is inserted into the path exactly as given.
				License[]? licenses = await httpClient.GetFromJsonAsync<License[]>($"{ApiBaseUrl}licenses/{email}");
				if (licenses != null)
				{
					foreach (License license in licenses)
					{
						try
						{
							// A failure is caught per licence, so one bad licence does not drop
							// the others; that licence keeps whatever Hash it already had.
							license.Hash = license.CreateHash();
						}
						catch (Exception ex)
						{
							_logger.Log(Interfaces.MMLogLevel.Warning, $"Fehler bei Hash-Berechnung für LicenseId {license?.LicenseId}: {ex.Message}", new { LicenseId = license?.LicenseId });
						}
					}
					// App state is replaced only when the response parsed to a non-null array. On
					// any exception the previously stored licences stay.
					_appState.Licenses = licenses;
				}
				return licenses;
			}
			catch (Exception ex)
			{
				_logger.Log(Interfaces.MMLogLevel.Error, "Fehler beim Abrufen der Lizenzen: " + ex.Message);
				// Null means the fetch failed. An empty array means the server returned no
				// licences.
				return null;
			}
		}

		public async Task<ApiResult> CreateDemoLicenseAsync(string email, string module)
		{
			using var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
			// Starts as a failure with status 0. Status 0 is kept when an exception occurs before
			// any response arrives.
			var apiResult = new ApiResult(false, "", 0);
			try
			{
				var response = await httpClient.PostAsync(ApiBaseUrl + "licenses/" + email + "/" + module, null);
				apiResult.StatusCode = (int)response.StatusCode;
				apiResult.Success = response.IsSuccessStatusCode;
				if (response.IsSuccessStatusCode)
				{
					_logger.Log(Interfaces.MMLogLevel.Info, "Demolizenz für Modul '" + module + "' erfolgreich erstellt", new { Email = email, Module = module });
				}
				else
				{
					apiResult.Message = "Fehler: " + response.ReasonPhrase;
					_logger.Log(Interfaces.MMLogLevel.Warning, $"Fehler beim Erstellen der Demolizenz: {response.StatusCode}", new { Email = email, Module = module, StatusCode = response.StatusCode });
				}
				return apiResult;
			}
			catch (Exception ex)
			{
				apiResult.Message = "Fehler: " + ex.Message;
				_logger.Log(Interfaces.MMLogLevel.Error, "Fehler beim Erstellen der Demolizenz: " + ex.Message, ex);
				return apiResult;
			}
		}

		public async Task SubmitTelemetryMailAsync(string email, string system)
		{
			using var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
			// Substituted before the payload is built, so the stored fallback row also carries the
			// debug address.
			if (Debugger.IsAttached)
			{
				email = "debugging@vendor.example";
			}
			var payload = new { email, system };
			try
			{
				var response = await httpClient.PostAsJsonAsync(ApiBaseUrl + "practice_email", payload);
				_logger.Log(Interfaces.MMLogLevel.Debug, "Senden der Praxis E-Mail", new { Request = payload, Response = response });
			}
			catch (HttpRequestException ex)
			{
				_logger.Log(Interfaces.MMLogLevel.Error, "Fehler beim Senden der Praxis E-Mail: " + ex.Message, ex);
				// store on customer database in case of sending error
				// The Telemetry entity is reused to keep unsent mail data, with email and system
				// packed into UserId behind an "Error:" prefix.
				await StoreTelemetryAsync(new Telemetry() { UserId = $"Error:{email}|{system}", LogDateTime = DateTime.Now });
				// Rethrown after storing, so the caller still sees the failure. Only
				// HttpRequestException is stored; other exceptions propagate without a local row.
				throw;
			}
		}

		/// <summary>
		/// Telemetry is keyless, so EF cannot add it; the row is written with SQL instead.
		/// </summary>
		private static async Task StoreTelemetryAsync(Telemetry t)
		{
			await using var ctxCfg = new DA.ConfigDbContext();
			await ctxCfg.Database.ExecuteSqlInterpolatedAsync($"INSERT INTO TelemetrySet (System, ServerVersion, Data, LogDateTime, UserId) VALUES ({t.System ?? ""}, {t.ServerVersion ?? ""}, {t.Data ?? ""}, {t.LogDateTime}, {t.UserId ?? ""})");
		}

		/// <summary>
		/// Submits telemetry data including any pending CSV imports with stats.
		/// Successfully sent CSV imports are marked as updated = false and saved back to the database.
		/// </summary>
		public async Task SubmitTelemetryDataAsync(Telemetry telemetry)
		{
			// Sent only when telemetry is switched on and there is a valid or demo licence.
			if (!_appState.Settings.DatabaseSettings.SendTelemetry
				|| (!_appState.HasValidLicense("healthyNotifications")
				&& !_appState.HasDemoLicense("healthyNotifications")))
			{
				return;
			}

			using var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
			if (string.IsNullOrEmpty(telemetry.UserId))
			{
				telemetry.UserId = _appState.Settings.DatabaseSettings.UserId;
			}
			if (Debugger.IsAttached)
			{
				telemetry.UserId = "debugging";
			}
			if (string.IsNullOrEmpty(telemetry.System))
			{
				telemetry.System = _appState.Settings.DatabaseSettings.ScreeningSystem;
			}
			telemetry.ServerVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// Collect all pending CSV imports from both databases
			var healthyDataDb = new DA.HealthyDataDbContext();
			var doctorsDataDb = new DA.DoctorsDataDbContext();
			try
			{
				var pendingCsvImports = new List<BO.Common.CsvImport>();
				
				// Get pending CSV imports from HealthyData database
				pendingCsvImports.AddRange(await healthyDataDb.CsvImportSet.Where(ci => ci.updated).ToListAsync());
				// Get pending CSV imports from DoctorsData database
				pendingCsvImports.AddRange(await doctorsDataDb.CsvImportSet.Where(ci => ci.updated).ToListAsync());

				// Remove fields excluded from the Telemetry payload (e.g. FileName, which is PII)
				// on the BL-side before sending.
				if (pendingCsvImports.Count > 0)
				{
					// The projection builds new objects, so FileName is blanked only on the
					// copies. The tracked entities keep their FileName, and SaveChanges never
					// writes the empty value.
					telemetry.CsvImports = pendingCsvImports.Select(ci => new BO.Common.CsvImport
					{
						CsvImportID = ci.CsvImportID,
						FileName = string.Empty,
						ImportDateTime = ci.ImportDateTime,
						ImportType = ci.ImportType,
						updated = ci.updated,
						ExamsStats = CloneStats(ci.ExamsStats),
						DoctorsStats = CloneStats(ci.DoctorsStats)
					}).ToArray();
				}

				// Serialize telemetry to JSON
				var payload = new
				{
					userId = telemetry.UserId,
					system = telemetry.System,
					serverVersion = telemetry.ServerVersion,
					data = telemetry.Data,
					logDateTime = telemetry.LogDateTime,
					csvImports = telemetry.CsvImports?.Select(ci => new
					{
						csvImportID = ci.CsvImportID,
						importDateTime = ci.ImportDateTime,
						importType = ci.ImportType,
						updated = ci.updated,
						// Only export pay-relevant counters to telemetry. Any future stat fields
						// added to CsvImportStats must be evaluated against this allowlist projection.
						examsStats = ci.ExamsStats,
						doctorsStats = ci.ImportType == ProgramModule.Doctors ? ci.DoctorsStats : null
					}).ToArray()
				};
				
				// FileName is not part of this payload, even in its blanked form.
				var response = await httpClient.PostAsJsonAsync(ApiBaseUrl + "telemetry", payload);
				// set CSV imports from both databases to updated = false if successfully sent
				if (response.IsSuccessStatusCode)
				{
					// Runs only on a success status. A non-success response leaves updated true,
					// so the same imports are sent again next time, and nothing is stored locally.
					foreach (var ci in pendingCsvImports)
					{
						ci.updated = false;
					}
					
					// SaveChangesAsync on both databases
					foreach (var ctx in new Microsoft.EntityFrameworkCore.DbContext[] {healthyDataDb, doctorsDataDb})
					{
						// The contexts are saved one after the other. If the second save fails,
						// the first database is already committed.
						await ctx.SaveChangesAsync();
					}
				}
			}
			catch (HttpRequestException ex)
			{
				_logger.Log(Interfaces.MMLogLevel.Error, "Fehler beim Senden der Telemetriedaten: " + ex.Message);
				// store on customer database in case of sending error; the CsvImports copies attached
				// above have no column and are not kept.
				await StoreTelemetryAsync(telemetry);
			}
			finally
			{
				if (healthyDataDb != null)
				{
					await healthyDataDb.DisposeAsync();
				}
				if (doctorsDataDb != null)
				{
					await doctorsDataDb.DisposeAsync();
				}
			}
		}

		public async Task<UpdateData?> GetUpdateDataAsync()
		{
			using var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Add("Token", CreateEncryptedToken());
			try
			{
				UpdateData? updateData = await httpClient.GetFromJsonAsync<UpdateData>(ApiBaseUrl + "update");
				if (updateData is not null)
				{
					// init empty version dictionary
					updateData.Versions ??= [];
					// init empty urls dictionary
					updateData.Urls ??= [];
					// init empty ignored-versions dictionary
					updateData.IgnoredVersions ??= [];
					// restore previously ignored entries: reinserted into IgnoredVersions only if both the component
					// and its version are unchanged; removed from available versions so the update tile stays hidden.
					var prevIgnored = _appState.UpdateData?.IgnoredVersions;
					if (prevIgnored != null && prevIgnored.Count > 0)
					{
						// Component keys are compared case-insensitively.
						var rebuilt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						foreach (var kvp in prevIgnored)
						{
							// Example: ignored {"Viewer":"2.1"} with fresh Versions Viewer=2.1
							// stays ignored and is removed from Versions. With fresh Viewer=2.2
							// the ignore entry is dropped, so the update is shown again.
							if (updateData.Versions.TryGetValue(kvp.Key, out var freshVersion)
								&& string.Equals(freshVersion, kvp.Value, StringComparison.OrdinalIgnoreCase))
							{
								updateData.Versions.Remove(kvp.Key);
								rebuilt[kvp.Key] = kvp.Value;
							}
						}
						updateData.IgnoredVersions = rebuilt;
					}
					else
					{
						updateData.IgnoredVersions = [];
					}
					// Local time, not UTC.
					updateData.LastFetched = DateTime.Now;
					_logger.Log(Interfaces.MMLogLevel.Info, "Update-Informationen erfolgreich abgerufen", new { Versions = updateData.Versions, IgnoredVersions = updateData.IgnoredVersions, Urls = updateData.Urls });
				}
				return updateData;
			}
			catch (Exception ex)
			{
				_logger.Log(Interfaces.MMLogLevel.Error, "Fehler beim Abrufen der Update-Informationen: " + ex.Message, ex);
				return null;
			}
		}

		/// <summary>
		/// Creates an anonymized copy of <see cref="CsvImportStats"/> for telemetry transmission.
		/// </summary>
		private static CsvImportStats CloneStats(CsvImportStats source) => new()
		{ 
			imported = source.imported,
			mailed = source.mailed,
			printed = source.printed,
			returned = source.returned,
			mailedLater = source.mailedLater,
			printedLater = source.printedLater,
			duplicates = source.duplicates,
			deleted = source.deleted
		};
		
		/// <summary>
		/// Encrypts the current UTC time to the second ("yyyy-MM-dd HH:mm:ss") with AES using the
		/// fixed Key and IV, then returns it as Base64.
		/// </summary>
		public string CreateEncryptedToken()
		{
			string timeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
			using var aes = Aes.Create();
			aes.Key = Key;
			aes.IV = IV;
			using var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
			using var ms = new MemoryStream();
			// The writer and crypto stream must be disposed before ms.ToArray(), otherwise the
			// final padded block is missing.
			using (var cryptoStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
			using (var sw = new StreamWriter(cryptoStream, Encoding.UTF8))
			{
				sw.Write(timeStamp);
			}
			return Convert.ToBase64String(ms.ToArray());
		}
	}
}

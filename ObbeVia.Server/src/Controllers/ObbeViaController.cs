/*
 * Exposes the server's HTTP API under api/ObbeVia and turns each request into a call on a
 * business-layer manager (settings, imports, doctors, exams, mail, documents, contacts), most of
 * them created fresh per request from the injected logger and shared application state. Almost
 * every action wraps its work in a try/catch that logs the exception and returns 500 with either a
 * generic message or, for InvalidOperationException, the exception text. Long-running mail and
 * IMAP jobs are started on the thread pool and report progress only through the shared
 * BackgroundStates object, which clients poll via backgroundStates. Update data is cached in the
 * shared state, and several actions branch on the configured screening system to choose the
 * concrete exam type.
 */
using ObbeVia.BL.Common;
using ObbeVia.BL.Common.Validators;
using ObbeVia.BL.Doctors;
using ObbeVia.BL.Healthy;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Healthy;
using ObbeVia.Interfaces;
using ObbeVia.Server.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Net;
using System.Text.Json;

namespace ObbeVia.Server.Controllers;

/// <summary>
/// With ApiController, body-bound parameters that fail to bind or validate are answered with 400
/// before the action runs, so the try blocks below only see requests that bound successfully.
/// </summary>
[ApiController]
[Route("api/[controller]")]
public class ObbeViaController : ControllerBase
{
	/// <summary>
	/// Injected through the constructor; no action shown here reads it.
	/// </summary>
	private readonly TokenService _tokenService;
	private readonly ILogService _logger;
	/// <summary>
	/// Shared across requests: it carries the settings, the cached update data and the background
	/// job states that several actions read and write.
	/// </summary>
	private readonly IAppState _appState;
	private static readonly DateTime _serverStartTime = DateTime.Now;

	/// <summary>
	/// ASP.NET Core creates a controller per request, so these fields live only for one request
	/// while _appState is the long-lived shared object.
	/// </summary>
	public ObbeViaController(TokenService tokenService, ILogService logService, IAppState appState)
	{
		_tokenService = tokenService;
		_logger = logService;
		_appState = appState;
	}

	#region System

	/// <summary>
	/// Reachable without authentication, so it can serve as a liveness probe; the result of
	/// PerformHealthCheck is returned as-is with 200.
	/// </summary>
	[HttpGet("healthCheck")]
	[AllowAnonymous]
	public IActionResult HealthCheck()
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);

			var result = manager.PerformHealthCheck(_appState.DatabaseFolder);

			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error performing health check", ex);

			// The failure body keeps the HealthCheckResult shape so a client can read Status the
			// same way for both outcomes.
			return StatusCode(500, new HealthCheckResult
			{
				Status = "unhealthy",
				Error = "Internal server error during health check",
				Timestamp = DateTime.Now
			});
		}
	}

	/// <summary>
	/// Polled by clients to follow background jobs and to notice settings changes made by another
	/// client.
	/// </summary>
	[HttpGet("backgroundStates")]
	public IActionResult GetBackgroundStates()
	{
		try
		{
			// These writes go into the shared BackgroundStates instance, so every caller sees the
			// freshly stamped server time and settings revision, not a per-request copy.
			_appState.BackgroundStates.ServerTime = DateTime.Now;
			// When Settings is null both settings fields become null instead of throwing.
			_appState.BackgroundStates.SettingsRevision = _appState.Settings?.Revision;
			_appState.BackgroundStates.SettingsLastModifiedBy = _appState.Settings?.LastModifiedBy;
			return Ok(_appState.BackgroundStates);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting background states", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("settings")]
	public async Task<IActionResult> LoadSettings()
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);
			var result = await manager.LoadSettings();

			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error loading settings", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Saves the posted settings; overwrite is handed to the manager and decides whether a
	/// conflicting save is forced through.
	/// </summary>
	[HttpPost("settings")]
	public async Task<IActionResult> SaveSettings([FromBody] Settings settings, [FromQuery] bool overwrite = false)
	{
		try
		{
			// The guard applies only when the current settings explicitly say LocalhostOnly is
			// true; a null Settings or DatabaseSettings skips it.
			if (_appState.Settings?.DatabaseSettings?.LocalhostOnly == true)
			{
				var remoteIp = HttpContext.Connection.RemoteIpAddress;
				// A null remote address, as can happen with in-process hosts, counts as not local
				// and therefore gets 403.
				var isLocal = remoteIp != null && (IPAddress.IsLoopback(remoteIp) || remoteIp.Equals(IPAddress.IPv6Loopback));

				if (!isLocal)
				{
					_logger.Log(MMLogLevel.Warning, "Die Einstellungen können nur am Server selbst geändert werden, wenn LocalhostOnly aktiviert ist!", new { ip = remoteIp?.ToString() ?? "unknown" });
					return StatusCode(403, new { error = "Die Einstellungen können nur am Server selbst geändert werden, wenn LocalhostOnly aktiviert ist!" });
				}
			}

			var manager = new SettingsManager(_logger, _appState);
			var result = await manager.SaveSettings(settings, _appState, overwrite);

			// A conflict is reported as 409 with the same result object that a success would
			// carry, so the client can read the details in both cases.
			if (result.Conflict)
			{
				return StatusCode(409, result);
			}

			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Fehler beim Speichern der Einstellungen", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("fileExists")]
	public async Task<IActionResult> FileExists([FromQuery] string path)
	{
		try
		{
			// Static call; the path from the query goes straight to the manager and the answer is
			// wrapped as { exists }.
			var exists = await SettingsManager.FileExists(path);
			return Ok(new { exists });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error checking if file exists", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("diagnostics/log")]
	public async Task<IActionResult> GetAnonymizedLog([FromQuery] int days = LogExportManager.DefaultDays)
	{
		try
		{
			var manager = new LogExportManager(_logger, _appState);
			var result = await manager.GetAnonymizedLogAsync(days);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating anonymized log export", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// The posted IMAP settings are the ones tested, so the check can run before they are saved.
	/// </summary>
	[HttpPost("testImapConnection")]
	public async Task<IActionResult> TestImapConnection([FromBody] ImapSettings imapSettings)
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);
			var result = await manager.TestImapConnection(imapSettings);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error testing IMAP connection", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("imapFolders")]
	public async Task<IActionResult> GetImapFolders([FromBody] ImapSettings imapSettings)
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);
			var result = await manager.GetImapFolders(imapSettings);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting IMAP folders", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Same pattern as the IMAP test: the posted SMTP settings are passed to the manager and its
	/// result returned with 200.
	/// </summary>
	[HttpPost("testSmtpDelivery")]
	public async Task<IActionResult> TestSmtpDelivery([FromBody] SmtpSettings smtpSettings)
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);
			var result = await manager.TestSmtpDelivery(smtpSettings);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error testing SMTP delivery", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Body for mailOAuth/start; the whole body may be missing, in which case null is passed on as
	/// the expected user name.
	/// </summary>
	public class MailOAuthStartRequest
	{
		public string? ExpectedUserName { get; set; }
	}

	public class MailOAuthCancelRequest
	{
		public Guid SessionId { get; set; }
	}

	/// <summary>
	/// Starts a device-code sign-in in the static OAuthTokenManager; later status and cancel calls
	/// refer to the session by Guid, so the session state must outlive this request.
	/// </summary>
	[HttpPost("mailOAuth/start")]
	public async Task<IActionResult> StartMailOAuth([FromBody] MailOAuthStartRequest? request)
	{
		try
		{
			var result = await OAuthTokenManager.StartDeviceCodeAsync(request?.ExpectedUserName, _logger);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error starting mail OAuth", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("mailOAuth/status")]
	public IActionResult GetMailOAuthStatus([FromQuery] Guid sessionId)
	{
		try
		{
			var result = OAuthTokenManager.GetDeviceCodeStatus(sessionId);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting mail OAuth status", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("mailOAuth/cancel")]
	public IActionResult CancelMailOAuth([FromBody] MailOAuthCancelRequest request)
	{
		try
		{
			// A null request passes Guid.Empty; the response always reports success = true when no
			// exception is thrown.
			OAuthTokenManager.CancelDeviceCode(request?.SessionId ?? Guid.Empty);
			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error cancelling mail OAuth", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("mailOAuth/accountStatus")]
	public async Task<IActionResult> GetMailOAuthAccountStatus([FromQuery] string homeAccountId)
	{
		try
		{
			// A missing homeAccountId is replaced by an empty string before the call.
			var result = await OAuthTokenManager.GetStatusAsync(homeAccountId ?? "", _logger);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting mail OAuth account status", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	public class MailOAuthSignOutRequest
	{
		public string? HomeAccountId { get; set; }
	}

	[HttpPost("mailOAuth/signOut")]
	public async Task<IActionResult> SignOutMailOAuth([FromBody] MailOAuthSignOutRequest? request)
	{
		try
		{
			// Same null handling as accountStatus: a missing body or account id becomes an empty
			// string.
			await OAuthTokenManager.SignOutAsync(request?.HomeAccountId ?? "", _logger);
			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error signing out mail OAuth", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Validation problems are not an HTTP error here: the response is 200 with the list of
	/// messages, and an empty list means the settings passed.
	/// </summary>
	[HttpPost("validateDatabaseSettings")]
	public async Task<IActionResult> ValidateDatabaseSettings([FromBody] DatabaseSettings settings)
	{
		try
		{
			// The backend validator receives _appState, so it can check the posted settings
			// against server-side state.
			var validator = new DatabaseSettingsValidatorBackend(_appState);
			var validationResult = await validator.ValidateAsync(settings);
			var errors = validationResult.Errors.Select(e => e.ErrorMessage).ToList();

			return Ok(errors);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error validating database settings", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Anonymous like healthCheck; answers from the cached _appState.UpdateData unless forceRefresh
	/// is set or nothing is cached yet.
	/// </summary>
	[HttpGet("updates")]
	[AllowAnonymous]
	public async Task<IActionResult> GetUpdateData([FromQuery] bool forceRefresh = false)
	{
		try
		{
			UpdateData? updateData = null;

			// Example: cache present and forceRefresh false takes the else branch with no network
			// call; cache present and forceRefresh true fetches again, and a null fetch then leads
			// to 500 even though the old cache stays in place.
			if (forceRefresh || _appState.UpdateData == null)
			{
				var manager = new ApiManager(_logger, _appState);
				updateData = await manager.GetUpdateDataAsync();
				// Only a successful fetch replaces the cache, so a failed refresh never clears
				// previously cached data.
				if (updateData != null)
				{
					_appState.UpdateData = updateData;
				}
			}
			else
			{
				updateData = _appState.UpdateData;
			}

			if (updateData == null)
			{
				return StatusCode(500, new { error = "Update data could not be retrieved" });
			}

			return Ok(updateData);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting update data", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Module is compared case-insensitively against "Server" but used with the original casing,
	/// trimmed, as the dictionary key.
	/// </summary>
	public class UpdateIgnoreRequest
	{
		public string Module { get; set; } = string.Empty;
		public bool Ignore { get; set; }
	}

	/// <summary>
	/// The absolute Route template is not combined with the controller prefix, so this action
	/// answers both api/ObbeVia/updates/ignore and /updates/ignore.
	/// </summary>
	[HttpPost("updates/ignore")]
	[Route("/updates/ignore")]
	[AllowAnonymous]
	public async Task<IActionResult> SetUpdateIgnore([FromBody] UpdateIgnoreRequest request)
	{
		try
		{
			// Null or whitespace-only module names are rejected before any update data is touched.
			if (request == null || string.IsNullOrWhiteSpace(request.Module))
			{
				return BadRequest(new { error = "Module is required" });
			}

			var module = request.Module.Trim();
			// Only ignoring is blocked for the Server module; a request with Ignore false for
			// Server passes through.
			if (request.Ignore && string.Equals(module, "Server", StringComparison.OrdinalIgnoreCase))
			{
				return BadRequest(new { error = "Server-Updates können nicht ignoriert werden" });
			}

			var updateData = _appState.UpdateData;
			// With no cached data the action fetches it first, so an ignore request can also be
			// the first call that fills the cache at the end.
			if (updateData == null)
			{
				var manager = new ApiManager(_logger, _appState);
				updateData = await manager.GetUpdateDataAsync();
				if (updateData == null)
				{
					return StatusCode(500, new { error = "Update data could not be retrieved" });
				}
			}

			// Both dictionaries are created if null so the lookups and writes below cannot hit a
			// null collection.
			updateData.Versions ??= [];
			updateData.IgnoredVersions ??= [];

			// Ignoring moves the entry: with Versions { Client: 2.1 }, ignoring Client gives
			// Versions {} and IgnoredVersions { Client: 2.1 }. Un-ignoring only removes the key
			// from IgnoredVersions and does not put it back into Versions.
			if (request.Ignore)
			{
				// A module must be in the available updates to be ignored; otherwise 404, and
				// nothing is changed.
				if (!updateData.Versions.TryGetValue(module, out var version))
				{
					return NotFound(new { error = "Module not found in available updates" });
				}

				updateData.Versions.Remove(module);
				// The indexer overwrites an older ignored version of the same module.
				updateData.IgnoredVersions[module] = version;
			}
			else
			{
				updateData.IgnoredVersions.Remove(module);
			}

			// Writes the modified data back as the shared cache, so later updates calls return it
			// with the ignore state applied.
			_appState.UpdateData = updateData;

			return Ok(updateData);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error setting update ignore state", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// LicenseManager is static and is initialized with the current logger and state before each
	/// use.
	/// </summary>
	[HttpGet("licenses")]
	public async Task<IActionResult> GetLicenses([FromQuery] bool forceRefresh = false)
	{
		try
		{
			LicenseManager.Initialize(_logger, _appState);
			// Settings and DatabaseSettings are dereferenced without null checks; if either is
			// null the exception lands in the catch and the caller gets 500.
			var licenses = await LicenseManager.GetLicensesAsync(_appState.Settings.DatabaseSettings.PracticeMailAddress, forceRefresh);
			return Ok(licenses);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting licenses", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// The module comes from the query, not the body; whitespace or missing values are rejected
	/// with 400.
	/// </summary>
	[HttpPost("licenses")]
	public async Task<IActionResult> CreateDemoLicense([FromQuery] string module)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(module))
			{
				return BadRequest(new { error = "Module parameter is required" });
			}

			LicenseManager.Initialize(_logger, _appState);
			var result = await LicenseManager.CreateDemoLicenseAsync(_appState.Settings.DatabaseSettings.PracticeMailAddress, module);
			// The manager's boolean result is wrapped as { success }; false is still answered with
			// 200.
			return Ok(new { success = result });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating demo license", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}
	#endregion

	#region Import

	[HttpGet("lastImportInfo")]
	public async Task<IActionResult> GetLastImportInfo([FromQuery] ProgramModule importType)
	{
		try
		{
			var manager = new ImportManager(_logger, _appState);
			var result = await manager.GetLastImportInfoAsync(importType);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting last import info", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("isFileImported")]
	public async Task<IActionResult> IsFileAlreadyImported([FromQuery] string fileName, [FromQuery] ProgramModule importType)
	{
		try
		{
			var manager = new ImportManager(_logger, _appState);
			// The file name is compared against earlier imports of the given type, and the boolean
			// is wrapped as { isImported }.
			var result = await manager.IsFileAlreadyImported(fileName, importType);
			return Ok(new { isImported = result });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error checking if file is already imported", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpDelete("import/{importId}")]
	public async Task<IActionResult> DeleteImport(int importId, [FromQuery] ProgramModule importType)
	{
		try
		{
			var manager = new ImportManager(_logger, _appState);
			// The manager's boolean comes back as { success } with 200, whether the import was
			// found or not.
			var result = await manager.DeleteImportAsync(importId, importType);
			return Ok(new { success = result });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error deleting import", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// channel is optional: null leaves the choice to the manager, while a given value must be
	/// Mailing or Printing.
	/// </summary>
	[HttpPost("import/{importId}/resend")]
	public async Task<IActionResult> ResendImport(int importId, [FromQuery] ProgramModule importType, [FromQuery] SendStates? channel = null)
	{
		// This check runs outside the try, before any manager is created, so invalid channels
		// never reach the import code.
		if (channel.HasValue && channel.Value != SendStates.Mailing && channel.Value != SendStates.Printing)
		{
			return BadRequest(new { error = "channel must be Mailing or Printing" });
		}

		try
		{
			var manager = new ImportManager(_logger, _appState);
			// The resend is recorded as a new import, and its id is returned to the client.
			var newImportId = await manager.ResendImportAsync(importId, importType, channel);
			return Ok(new { newImportId });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error resending import", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("exams/csvImports")]
	public async Task<IActionResult> GetExamsCsvImports([FromQuery] ProgramModule importType)
	{
		// Only the Healthy and Abnormal modules have exam CSV imports here; other values get 400.
		if (importType != ProgramModule.Healthy && importType != ProgramModule.Abnormal)
		{
			return BadRequest(new { error = "importType must be Healthy or Abnormal" });
		}

		try
		{
			var manager = new ImportManager(_logger, _appState);
			var result = await manager.GetCsvImportsWithExamsInfoAsync(importType);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting exam CSV imports", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Multipart upload: the file, the import type and optional correction info as a JSON string
	/// all come from form fields.
	/// </summary>
	[HttpPost("uploadFile")]
	public async Task<IActionResult> UploadFile([FromForm] IFormFile file, [FromForm] ProgramModule importType, [FromForm] string? correctionInfoJson = null)
	{
		try
		{
			// Both a missing file and a zero-byte file are rejected before any stream is opened.
			if (file == null || file.Length == 0)
			{
				return BadRequest(new { error = "No file uploaded" });
			}

			// The stream is disposed when the method exits, which is after the awaited import has
			// finished reading it.
			using var stream = file.OpenReadStream();
			var manager = new ImportManager(_logger, _appState);
			var result = await manager.ImportExamsFromCsvAsync(file.FileName, stream, importType, correctionInfoJson);
			return Ok(result);
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error uploading file", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error uploading file", ex);
			return StatusCode(500, new { error = "Beim Import der Datei ist ein Fehler aufgetreten." });
		}
	}

	[HttpGet("csvAdjustmentSets")]
	public async Task<IActionResult> GetCsvAdjustmentSets([FromQuery] string? screeningSystem, [FromQuery] ProgramModule? module)
	{
		try
		{
			var manager = new CsvAdjustmentManager(_logger, _appState);
			// Both filters are optional; null values are passed on for the manager to interpret.
			var sets = await manager.GetAdjustmentSetsAsync(screeningSystem, module);
			return Ok(sets);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting CSV adjustment sets", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("csvAdjustmentSets")]
	public async Task<IActionResult> SaveCsvAdjustmentSet([FromBody] CsvAdjustmentSet set)
	{
		try
		{
			var manager = new CsvAdjustmentManager(_logger, _appState);
			// Returns the id of the saved set, so a newly created set can be addressed by later
			// delete calls.
			var id = await manager.SaveAdjustmentSetAsync(set);
			return Ok(new { id });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error saving CSV adjustment set", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpDelete("csvAdjustmentSets/{id}")]
	public async Task<IActionResult> DeleteCsvAdjustmentSet(int id)
	{
		try
		{
			var manager = new CsvAdjustmentManager(_logger, _appState);
			var result = await manager.DeleteAdjustmentSetAsync(id);
			return Ok(new { success = result });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error deleting CSV adjustment set", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	#endregion

	#region Doctors

	/// <summary>
	/// Despite being a POST, the hashes come from the query string as a repeated parameter; a
	/// missing list is passed as null.
	/// </summary>
	[HttpPost("searchKimAddresses")]
	public async Task<IActionResult> SearchKimAddresses([FromQuery] List<string>? normalizedHashes = null)
	{
		try
		{
			// The call waits until the queued search returns its entries; the counter is read
			// afterwards, so it shows the progress value at that moment.
			var entries = await KimSearchQueue.EnqueueAsync(_logger, _appState, normalizedHashes);
			// found is always true in this response; total is the number of entries the queue
			// returned.
			return Ok(new
			{
				found = true,
				total = entries.Count,
				counter = _appState.BackgroundStates.Kim.ProgressValue
			});
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error searching KIM addresses", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("doctors")]
	public async Task<IActionResult> GetDoctors()
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			var result = await manager.GetDoctorsAsync();
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting doctors", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Returns the exams linked to one doctor, identified by the normalized hash in the path.
	/// </summary>
	[HttpGet("doctors/{normalizedHash}/exams")]
	public async Task<IActionResult> GetDoctorExams(string normalizedHash)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			var exams = await manager.GetDoctorExamsAsync(normalizedHash);

			// Casting to the concrete subtype makes System.Text.Json write that type's own
			// properties instead of only the declared element type; an element of the other
			// subtype would throw InvalidCastException and end in 500.
			if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
			{
				return Ok(exams.Cast<MammaSoftExam>().ToList());
			}
			else
			{
				return Ok(exams.Cast<QuadeNoExam>().ToList());
			}
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error getting doctor exams: {normalizedHash}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("doctors/{normalizedHash}/aliases")]
	public async Task<IActionResult> GetDoctorAliasAddresses(string normalizedHash)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			var aliases = await manager.GetDoctorAliasAddressesAsync(normalizedHash);
			return Ok(aliases);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error getting doctor aliases: {normalizedHash}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// The whole doctor comes from the body; preserveExplicitSendState is only forwarded to the
	/// manager.
	/// </summary>
	[HttpPut("doctor")]
	public async Task<IActionResult> UpdateDoctor([FromBody] Doctor doctor, [FromQuery] bool preserveExplicitSendState = false)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			await manager.UpdateDoctorAsync(doctor, preserveExplicitSendState);
			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error updating doctor", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("doctors/matchAddress")]
	public async Task<IActionResult> MatchDoctorAddress([FromQuery] string primaryNormalizedHash, [FromQuery] string aliasNormalizedHash)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			// The response reports how many records the manager matched, not just that the call
			// succeeded.
			var matchedCount = await manager.MatchDoctorAsAliasAsync(primaryNormalizedHash, aliasNormalizedHash);
			return Ok(new { matched = true, matchedCount });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error matching doctor address: {primaryNormalizedHash} <- {aliasNormalizedHash}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("doctors/removeAlias")]
	public async Task<IActionResult> RemoveDoctorAlias([FromQuery] string aliasNormalizedHash)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			// The removed count from the manager is returned together with a constant removed =
			// true.
			var removedCount = await manager.RemoveAliasAsync(aliasNormalizedHash);
			return Ok(new { removed = true, removedCount });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error removing doctor alias: {aliasNormalizedHash}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("doctors/ignoreSimilar")]
	public async Task<IActionResult> IgnoreSimilarDoctorPair([FromQuery] string normalizedHashA, [FromQuery] string normalizedHashB)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			// The two hashes are passed in the order received; the manager decides whether the
			// pair is order-sensitive.
			await manager.IgnoreSimilarDoctorPairAsync(normalizedHashA, normalizedHashB);
			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error ignoring similar doctor pair: {normalizedHashA} x {normalizedHashB}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("doctors/similar")]
	public async Task<IActionResult> GetSimilarDoctors()
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			// The name threshold is fixed at 90 here; clients cannot change it through this
			// endpoint.
			var groups = await manager.GetSimilarDoctorsAsync(nameThreshold: 90);
			return Ok(groups);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting similar doctors", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("doctors/csvImports")]
	public async Task<IActionResult> GetAllCsvImports()
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			var imports = await manager.GetAllCsvImportsAsync();
			return Ok(imports);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting CSV imports", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("doctors/csvImportsWithStats")]
	public async Task<IActionResult> GetDoctorsCsvImportsWithStats()
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			var imports = await manager.GetCsvImportsWithDoctorsInfoAsync();
			return Ok(imports);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting doctors CSV imports with stats", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Runs synchronously on the request thread; omitted search fields default to empty strings.
	/// </summary>
	[HttpGet("doctors/ldapSearch")]
	public IActionResult SearchLdap([FromQuery] string vorname = "", [FromQuery] string nachname = "", [FromQuery] string strasse = "", [FromQuery] string plz = "", [FromQuery] string ort = "", [FromQuery] string bsnr = "")
	{
		try
		{
			var manager = new KimManager(_logger, _appState);
			var entries = manager.SearchLdap(vorname, nachname, strasse, plz, ort, bsnr);
			return Ok(entries);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error searching LDAP", ex);
			// Unlike most actions, any exception message from the search is returned to the
			// client.
			return StatusCode(500, new { error = ex.Message });
		}
	}

	[HttpGet("doctors/kbvSearch")]
	public IActionResult SearchKbv([FromQuery] string nachname = "", [FromQuery] string plz = "", [FromQuery] string distanz = "", [FromQuery] string ort = "")
	{
		try
		{
			var manager = new KimManager(_logger, _appState);
			var entries = manager.SearchKbv(nachname, plz, distanz, ort);
			return Ok(entries);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error searching KBV", ex);
			// As with the LDAP search, the exception message itself is sent back in the 500 body.
			return StatusCode(500, new { error = ex.Message });
		}
	}

	[HttpPost("doctors/testLdapConnection")]
	public IActionResult TestLdapConnection([FromBody] KimSettings kimSettings)
	{
		try
		{
			// Tests with the posted KIM settings, so an unsaved configuration can be checked.
			var manager = new KimManager(_logger, _appState);
			var result = manager.TestLdapConnection(kimSettings);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error testing LDAP connection", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("doctors/inspectLdapClientCertificate")]
	public IActionResult InspectLdapClientCertificate([FromBody] KimSettings kimSettings)
	{
		try
		{
			var manager = new KimManager(_logger, _appState);
			// A missing certificate is replaced by an empty byte array, so the manager always
			// receives an array.
			var result = manager.InspectClientCertificate(kimSettings.LdapClientCertificate ?? [], kimSettings.LdapClientCertificatePassword);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error inspecting LDAP client certificate", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("doctors/{normalizedHash}/mailSendingStatus")]
	public async Task<IActionResult> SetDoctorMailSendingStatus(string normalizedHash, [FromQuery] MailSendingMode? mailSendingMode = null)
	{
		try
		{
			var manager = new DoctorsManager(_appState);
			await manager.SetMailSendingModeAsync(normalizedHash, mailSendingMode);
			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error setting doctor mail sending status: {normalizedHash}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("doctors/{normalizedHash}/markKimInvalid")]
	public async Task<IActionResult> MarkKimAddressInvalid(string normalizedHash, [FromBody] MarkKimInvalidRequest request)
	{
		try
		{
			var doctorsManager = new DoctorsManager(_appState);
			// All doctors are loaded and filtered in memory by exact hash; if none matches, 404 is
			// returned before the mail manager is created.
			var doctor = (await doctorsManager.GetDoctorsAsync()).FirstOrDefault(d => d.NormalizedHash == normalizedHash);
			if (doctor == null)
			{
				return NotFound(new { error = "Arzt nicht gefunden." });
			}

			var kimMailManager = new KimMailManager(_logger, _appState);
			// Address, reason, import ids and note all come from the body; a null body throws here
			// and is answered with 500.
			await kimMailManager.MarkKimAddressInvalidAsync(doctor, request.KimAddress, request.Reason, request.CsvImportIds, request.Note);

			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, $"Error marking KIM address invalid: {normalizedHash}", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	#endregion

	#region Mails

	[HttpPost("createKimPrintDocuments")]
	public async Task<IActionResult> CreateKimPrintDocuments()
	{
		try
		{
			var manager = new KimDocumentManager(_logger, _appState);
			// InvalidOperationException messages reach the client, and any other failure gets the
			// generic German message.
			var result = await manager.CreatePrintDocuments();
			return Ok(new { success = result });
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating KIM print documents", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating KIM print documents", ex);
			return StatusCode(500, new { error = "Beim Erstellen der Arzt-Druck-Dokumente ist ein Fehler aufgetreten." });
		}
	}

	/// <summary>
	/// Starts KIM mail sending in the background. It shares the Mailing state with sendMails, so a
	/// running job of either kind makes the other report alreadyRunning.
	/// </summary>
	[HttpPost("sendKimMails")]
	public IActionResult SendKimMails()
	{
		try
		{
			if (_appState.BackgroundStates.Mailing.IsRunning)
			{
				return Ok(new { found = true, alreadyRunning = true });
			}

			// This is fire-and-forget: the response returns right away and progress is read
			// through backgroundStates. As with sendMails, a failure is recorded and IsRunning is
			// cleared.
			_ = Task.Run(async () =>
			{
				try
				{
					var mailManager = new KimMailManager(_logger, _appState);
					await mailManager.SendKimMails();
				}
				catch (Exception ex)
				{
					_logger.Log(MMLogLevel.Error, "Error in background sendKimMails task", ex);
					_appState.BackgroundStates.Mailing.AddError(ex.Message);
					// Only failures are handled here: IsRunning is cleared so a new run can be
					// started and the error shows up in backgroundStates.
					_appState.BackgroundStates.Mailing.IsRunning = false;
				}
			});
			// The response does not wait for the job; started = true only means the task was
			// queued.
			return Ok(new { found = true, started = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error starting KIM mail sending", ex);
			return StatusCode(500, new { error = "Beim Starten des KIM-E-Mail-Versands ist ein Fehler aufgetreten." });
		}
	}

	[HttpPost("cancelMailing")]
	public IActionResult CancelMailing()
	{
		try
		{
			// Cancellation is requested only when a mailing job is running; otherwise nothing is
			// signalled and found is false.
			var found = _appState.BackgroundStates.Mailing.IsRunning;
			if (found)
			{
				// BackgroundCancellation is static and serves both sendMails and sendKimMails,
				// since both run under the same Mailing state.
				BackgroundCancellation.CancelMailing();
				_logger.Log(MMLogLevel.Info, "Abbruch des Mailversands wurde vom Benutzer angefordert.");
			}

			return Ok(new { found });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error cancelling mailing", ex);
			return StatusCode(500, new { error = "Beim Abbrechen des Mailversands ist ein Fehler aufgetreten." });
		}
	}

	[HttpPost("cancelKim")]
	public IActionResult CancelKim()
	{
		try
		{
			// Same pattern for the KIM address search: the queue is cancelled and drained only
			// while a search is running.
			var found = _appState.BackgroundStates.Kim.IsRunning;
			if (found)
			{
				KimSearchQueue.CancelAndDrain();
				_logger.Log(MMLogLevel.Info, "Abbruch der KIM-Adresssuche wurde vom Benutzer angefordert.");
			}

			return Ok(new { found });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error cancelling KIM search", ex);
			return StatusCode(500, new { error = "Beim Abbrechen der KIM-Suche ist ein Fehler aufgetreten." });
		}
	}

	[HttpGet("doctors/dashboardData")]
	public async Task<IActionResult> GetDoctorsDashboardData()
	{
		try
		{
			// DashboardManager is built without the logger or app state, unlike the other managers
			// here.
			var manager = new DashboardManager();
			var result = await manager.GetDoctorsDashbaordDataAsync();
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting doctors dashboard data", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("dashboardData")]
	public async Task<IActionResult> GetDashboardData()
	{
		try
		{
			var manager = new DashboardManager();
			var result = await manager.GetHealthyDashboardDataAsync();
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting dashboard data", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpGet("exams")]
	public async Task<IActionResult> GetExams([FromQuery] DateOnly? startDate = null, [FromQuery] DateOnly? endDate = null)
	{
		try
		{
			var manager = new ExamsManager(_appState);
			var exams = await manager.GetExamsAsync(startDate, endDate);

			// Same subtype cast as for a doctor's exams, so the serializer writes the properties
			// of the configured exam type.
			if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
			{
				return Ok(exams.Cast<MammaSoftExam>().ToList());
			}
			else
			{
				return Ok(exams.Cast<QuadeNoExam>().ToList());
			}
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting exams", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// The body is read by hand because the target type depends on the configured screening system
	/// and cannot be fixed in a FromBody parameter.
	/// </summary>
	[HttpPut("exam")]
	public async Task<IActionResult> UpdateExam()
	{
		try
		{
			using var reader = new StreamReader(Request.Body);
			var body = await reader.ReadToEndAsync();

			BaseExam exam;
			if (_appState.Settings.DatabaseSettings.ScreeningSystem == "MammaSoft")
			{
				// Property names are matched case-insensitively. A JSON null yields null and is
				// turned into an exception, while malformed JSON throws JsonException; both end in
				// 500.
				exam = JsonSerializer.Deserialize<MammaSoftExam>(body, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? throw new InvalidOperationException("Could not deserialize MammaSoftExam");
			}
			else
			{
				exam = JsonSerializer.Deserialize<QuadeNoExam>(body, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? throw new InvalidOperationException("Could not deserialize QuadeNoExam");
			}

			var manager = new ExamsManager(_appState);
			await manager.UpdateExamsAsync(exam);

			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error updating exam", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("purgeExams")]
	public async Task<IActionResult> PurgeExams([FromQuery] bool checkOnly)
	{
		try
		{
			var manager = new ExamsManager(_appState);
			// The count from the manager is returned in both modes.
			var purgedCount = await manager.PurgeExamsAsync(checkOnly);

			return Ok(new { purgedCount });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error purging exams", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	/// <summary>
	/// Same fire-and-forget pattern as sendKimMails, using the same Mailing state and cancellation.
	/// </summary>
	[HttpPost("sendMails")]
	public IActionResult SendMails()
	{
		try
		{
			if (_appState.BackgroundStates.Mailing.IsRunning)
			{
				return Ok(new { found = true, alreadyRunning = true });
			}

			_ = Task.Run(async () =>
			{
				try
				{
					var mailManager = new MailManager(_logger, _appState);
					await mailManager.SendMails();
				}
				catch (Exception ex)
				{
					// The failure is logged, added to the Mailing errors and IsRunning is cleared,
					// so a client polling backgroundStates sees that the job ended.
					_logger.Log(MMLogLevel.Error, "Error in background sendMails task", ex);
					_appState.BackgroundStates.Mailing.AddError(ex.Message);
					_appState.BackgroundStates.Mailing.IsRunning = false;
				}
			});

			return Ok(new { found = true, started = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error starting mail sending", ex);
			return StatusCode(500, new { error = "Beim Starten des E-Mail-Versands ist ein Fehler aufgetreten." });
		}
	}

	[HttpPost("createPrintDocuments")]
	public async Task<IActionResult> CreatePrintDocuments()
	{
		try
		{
			var manager = new DocumentManager(_logger, _appState);
			var result = await manager.CreatePrintDocuments();

			return Ok(new { success = result });
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating print documents", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating print documents", ex);
			return StatusCode(500, new { error = "Beim Erstellen der Druck-Dokumente ist ein Fehler aufgetreten." });
		}
	}

	[HttpGet("documentTemplate")]
	public IActionResult GetDocumentTemplate([FromQuery] ProgramModule type, [FromQuery] string documentName = "default")
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);
			// A null template from the manager becomes 404 instead of an empty file.
			var template = manager.GetDocumentTemplate(type, documentName);

			if (template == null)
			{
				return NotFound(new { error = "Template not found" });
			}

			// The download name uses only the module, so Healthy gives template_Healthy.docx
			// whatever documentName was requested.
			return File(template, "application/octet-stream", $"template_{type}.docx");
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting document template", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("mailBodyWithBase64Images")]
	public async Task<IActionResult> LoadMailBodyWithBase64Images([FromBody] MailBodyRequest request)
	{
		try
		{
			var manager = new SettingsManager(_logger, _appState);
			// The mail body and its settings type are sent to the manager, and the result is
			// returned under mailBodyWithBase64Images.
			var result = await manager.LoadMailBodyWithBase64Images(request.SettingsType, request.Body);
			return Ok(new { mailBodyWithBase64Images = result });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error loading mail body with base64 images", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("validateDocumentSettings")]
	public async Task<IActionResult> ValidateDocumentSettings([FromBody] DocumentSettingsValidationRequest request)
	{
		try
		{
			// The validator is built from the full settings in the request and checks only the
			// document settings; the whole validation result is returned, not just messages.
			var validator = new DocumentSettingsValidator(request.Settings);
			var result = await validator.ValidateAsync(request.DocumentSettings);
			return Ok(result);
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error validating document settings", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("epost/insertField")]
	public IActionResult InsertEPostField([FromBody] EPostInsertFieldRequest request)
	{
		try
		{
			var manager = new EPostDocumentManager(_logger, _appState);
			// The edited document is returned as a docx download; the Module field in the request
			// is passed on to the manager.
			var result = manager.InsertField(request.Document, request.Field, request.Module);
			return File(result, "application/octet-stream", "epost.docx");
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error inserting E-Post field", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("listpdf/insertParticipantTable")]
	public IActionResult InsertParticipantTable([FromBody] InsertParticipantTableRequest request)
	{
		try
		{
			var manager = new ListPdfDocumentManager(_logger, _appState);
			// Inserts the participant table into the posted document and returns the edited docx.
			var result = manager.InsertParticipantTable(request.Document);
			return File(result, "application/octet-stream", "listpdf.docx");
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error inserting participant table", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("preview/createPdf")]
	public async Task<IActionResult> CreatePreviewPdf([FromBody] CreatePreviewRequest request)
	{
		try
		{
			byte[] pdfBytes;

			// Only the Doctors module uses the KIM document manager and its list-PDF and
			// per-doctor options; for every other module IsListPdf and CombinePerDoctor are
			// ignored.
			if (request.Module == ProgramModule.Doctors)
			{
				var manager = new KimDocumentManager(_logger, _appState);
				pdfBytes = await manager.CreatePreviewPdf(request.Document, request.IsListPdf, request.OutputMode, request.CombinePerDoctor);
			}
			else
			{
				var manager = new DocumentManager(_logger, _appState);
				pdfBytes = await manager.CreatePreviewPdf(request.Document, request.OutputMode);
			}

			return File(pdfBytes, "application/pdf", "vorschau.pdf");
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating preview PDF", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating preview PDF", ex);
			return StatusCode(500, new { error = "Bei der Erstellung der Vorschau ist ein Fehler aufgetreten." });
		}
	}

	[HttpPost("preview/createEml")]
	public async Task<IActionResult> CreatePreviewEml([FromBody] MailPreviewRequest request)
	{
		try
		{
			// The builder is static and gets the logger and state with each call; its result is
			// returned as JSON, not as a file.
			var result = await MailPreviewBuilder.CreateAsync(_logger, _appState, request);
			return Ok(result);
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating preview mail", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error creating preview mail", ex);
			return StatusCode(500, new { error = "Bei der Erstellung der Mailvorschau ist ein Fehler aufgetreten." });
		}
	}

	/// <summary>
	/// Starts the returned-mail check in the background. It uses the separate Imap state, so it can
	/// run while a mailing job is active.
	/// </summary>
	[HttpPost("checkReturnedMails")]
	public IActionResult CheckReturnedMails()
	{
		try
		{
			if (_appState.BackgroundStates.Imap.IsRunning)
			{
				return Ok(new { found = true, alreadyRunning = true });
			}

			_ = Task.Run(async () =>
			{
				try
				{
					var imapManager = new ImapManager(_logger, _appState);
					await imapManager.CheckReturnedMailsAsync();
				}
				catch (Exception ex)
				{
					_logger.Log(MMLogLevel.Error, "Error in background checkReturnedMails task", ex);
					_appState.BackgroundStates.Imap.AddError(ex.Message);
					// As with the mailing tasks, only a failure clears IsRunning here and records
					// the error for polling clients.
					_appState.BackgroundStates.Imap.IsRunning = false;
				}
			});

			return Ok(new { found = true, started = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error checking returned mails", ex);
			return StatusCode(500, new { error = "Beim Abrufen der Rückläufer-Mails ist ein Fehler aufgetreten." });
		}
	}

	[HttpGet("unreadMails")]
	public async Task<IActionResult> GetUnreadMails()
	{
		try
		{
			var imapManager = new ImapManager(_logger, _appState);
			// Runs on the request thread and returns the mails directly, unlike
			// checkReturnedMails.
			var mails = await imapManager.GetUnreadMailsAsync();
			return Ok(mails);
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting unread mails", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting unread mails", ex);
			return StatusCode(500, new { error = "Beim Abrufen der ungelesenen E-Mails ist ein Fehler aufgetreten." });
		}
	}

	[HttpPost("markMails")]
	public async Task<IActionResult> MarkMails([FromBody] MarkMailsRequest request)
	{
		try
		{
			// A null body, a null id array and an empty array are all rejected before any IMAP
			// connection is made.
			if (request == null || request.UniqueIds == null || request.UniqueIds.Length == 0)
			{
				return BadRequest(new { error = "UniqueIds are required" });
			}

			var imapManager = new ImapManager(_logger, _appState);
			// Flag and SetFlag are forwarded together, and the manager returns how many mails it
			// processed.
			var processed = await imapManager.MarkMailsAsync(request.UniqueIds, request.Flag, request.SetFlag);
			return Ok(new { processed });
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error marking mails", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error marking mails", ex);
			return StatusCode(500, new { error = "Beim Markieren der E-Mails ist ein Fehler aufgetreten." });
		}
	}

	[HttpPost("forwardMails")]
	public async Task<IActionResult> ForwardMails([FromBody] ForwardMailsRequest request)
	{
		try
		{
			// Same id check as markMails before forwarding to the practice address.
			if (request == null || request.UniqueIds == null || request.UniqueIds.Length == 0)
			{
				return BadRequest(new { error = "UniqueIds are required" });
			}

			var imapManager = new ImapManager(_logger, _appState);
			var result = await imapManager.ForwardMailsToPracticeAsync(request.UniqueIds);
			return Ok(result);
		}
		catch (InvalidOperationException ex)
		{
			_logger.Log(MMLogLevel.Error, "Error forwarding mails", ex);
			return StatusCode(500, new { error = ex.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error forwarding mails", ex);
			return StatusCode(500, new { error = "Beim Weiterleiten der E-Mails ist ein Fehler aufgetreten." });
		}
	}

	[HttpGet("contact")]
	public async Task<IActionResult> GetContactEmail([FromQuery] string screeningId)
	{
		try
		{
			var manager = new ContactManager(_logger, _appState);
			var email = await manager.GetEmailByScreeningIdAsync(screeningId);

			// Both a null and an empty address count as not found.
			if (string.IsNullOrEmpty(email))
			{
				return NotFound(new { error = "Keine E-Mail-Adresse gefunden" });
			}

			return Ok(new { email });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error getting contact email", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpPost("contact")]
	public async Task<IActionResult> SaveContact([FromBody] BO.Healthy.ContactData contact)
	{
		try
		{
			var manager = new ContactManager(_logger, _appState);
			var result = await manager.SaveContactAsync(contact);

			// The manager's status code is used only for failures with a status other than OK; a
			// failure with status OK falls through to 200 with success = false. Example: Success
			// false with 409 gives a 409 carrying the message and the existing email.
			if (!result.Success && result.StatusCode != HttpStatusCode.OK)
			{
				return StatusCode((int)result.StatusCode, new { error = result.Message, existingEmail = result.ExistingEmail });
			}

			return Ok(new { success = result.Success, message = result.Message });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error saving contact data", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	[HttpDelete("contact")]
	public async Task<IActionResult> DeleteContact([FromQuery] string screeningId)
	{
		try
		{
			var manager = new ContactManager(_logger, _appState);
			var result = await manager.DeleteContactAsync(screeningId);

			// A false result from the manager is reported as 404, with the same message as the GET
			// contact endpoint.
			if (!result)
			{
				return NotFound(new { error = "Keine E-Mail-Adresse gefunden" });
			}

			return Ok(new { success = true });
		}
		catch (Exception ex)
		{
			_logger.Log(MMLogLevel.Error, "Error deleting contact data", ex);
			return StatusCode(500, new { error = "Internal server error" });
		}
	}

	#endregion
}

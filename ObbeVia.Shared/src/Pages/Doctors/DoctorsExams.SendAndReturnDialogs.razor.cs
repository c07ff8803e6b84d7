/*
 * Drives the doctor grid's send-import and return dialogs, along with grid events, column-state
 * saving and a per-doctor exam search. Sending runs from OpenSendImportDialog to
 * OnSendImportDialogConfirm, which builds a plan in _sendImportPlan. If any planned doctor already
 * has an open send channel that differs from the target channel, a mixed-channel dialog
 * interrupts, and the user either confirms and ApplySendImportPlanAsync runs, or goes back to the
 * import choice. Applying writes import ids and send state to each doctor through Proxy, then
 * refreshes the grid. The return dialog offers only imports that were sent to every selected
 * doctor and marks KIM addresses invalid for the chosen ones.
 */
using System.Reflection;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;
using ToolbarItems = Syncfusion.Blazor.Grids.ToolbarItems;
using Action = Syncfusion.Blazor.Grids.Action;

namespace ObbeVia.Shared.Pages.Doctors
{
	public partial class DoctorsExams : ComponentBase, IAsyncDisposable
	{
		private void OpenSendImportDialog(List<Doctor> doctors, bool forcePrint)
		{
			// Builds the union of import ids over all passed doctors, each id once; GetImportIds
			// falls back to exams and send logs when a doctor's ImportIds array is empty.
			var ids = doctors.SelectMany(GetImportIds).Distinct().ToList();
			// No dialog opens when none of the doctors has any import.
			if (ids.Count == 0) { ShowNoImportToast(); return; }

			// These fields carry the selection into the confirm step; the mode always starts at
			// newest.
			_sendImportDoctors   = doctors;
			_sendImportForcePrint = forcePrint;
			_sendImportMode      = SendImportModeNewest;

			// Each item counts the passed doctors holding that import, e.g. doctors with {5,7} and
			// {7} give import 7 a count of 2 and import 5 a count of 1. Newest import comes first,
			// and ids missing from the lookup or without a date sort last through
			// DateTime.MinValue.
			_sendImportItems = ids
				.Select(id => new SendImportItem { CsvImportID = id, Label = BuildSendImportLabel(id), DoctorCount = doctors.Count(d => GetImportIds(d).Contains(id)) })
				.OrderByDescending(i => _csvImportsLookup.GetValueOrDefault(i.CsvImportID)?.ImportDateTime ?? DateTime.MinValue)
				.ToList();

			// StateHasChanged triggers a re-render so the dialog flag takes effect.
			_showSendImportDialog = true;
			StateHasChanged();
		}

		private void OnSendImportModeChanged(string mode)
		{
			_sendImportMode = mode;
			// Checkboxes only count in specific mode; leaving it unticks every item, so switching
			// back starts with nothing selected.
			if (mode != SendImportModeSpecific)
				foreach (var item in _sendImportItems)
					item.Selected = false;
		}

		private string BuildSendImportLabel(int csvImportId)
		{
			var import = _csvImportsLookup.GetValueOrDefault(csvImportId);
			var dt     = import?.ImportDateTime;
			// Yields date as dd.MM.yyyy and time as HH:mm; a missing lookup entry or missing date
			// gives the unknown-date text.
			var label  = dt.HasValue
				? $"Import vom {dt.Value:dd.MM.yyyy} um {dt.Value:HH:mm}"
				: "Import mit unbekanntem Datum";
			// The file name is appended only when it is non-empty.
			if (import?.FileName is { Length: > 0 } fn)
				label += $" – {import.FileName}";
			return label;
		}

		private async Task OnSendImportDialogConfirm()
		{
			var specificImports = _sendImportMode == SendImportModeSpecific;
			var selectedIds = _sendImportItems.Where(i => i.Selected).Select(i => i.CsvImportID).ToHashSet();

			// A selection is required only in specific mode; newest mode ignores the checkboxes.
			if (specificImports && selectedIds.Count == 0)
			{
				ToastService.ShowToast(new ToastOption { Type = ToastType.Warning, Title = "Kein Import ausgewählt", Content = "Bitte wählen Sie mindestens einen Import aus, der versendet werden soll." });
				return;
			}

			// Plan state is rebuilt on every confirm; the skipped flag is read later by
			// ApplySendImportPlanAsync to choose a toast.
			_sendImportPlanSpecific = specificImports;
			_sendImportPlanSkipped  = false;
			_sendImportPlan         = new();
			foreach (var doctor in _sendImportDoctors)
			{
				List<int> importIds;
				if (specificImports)
				{
					// Keeps only the doctor's own imports that were ticked, e.g. doctor imports
					// {3,4} with selection {4,9} give [4].
					importIds = GetImportIds(doctor).Where(selectedIds.Contains).ToList();
				}
				else
				{
					// Newest mode plans exactly one import per doctor, or none if the doctor has
					// no import at all.
					var newest = GetNewestImportId(doctor);
					importIds  = newest.HasValue ? [newest.Value] : [];
				}

				// A doctor with nothing to send is left out of the plan and gets no send state.
				if (importIds.Count == 0)
				{
					_sendImportPlanSkipped = true;
					continue;
				}

				_sendImportPlan.Add(new SendImportPlanEntry(doctor, importIds));
			}

			// A conflict is a doctor whose OpenSendChannel is set and differs from the channel
			// this action would set.
			var mixed = _sendImportPlan.Where(e => e.Doctor.OpenSendChannel is not null
			                                    && e.Doctor.OpenSendChannel != GetTargetSendChannel(e.Doctor)).ToList();
			if (mixed.Count > 0)
			{
				// Welcher Weg inzwischen alle bereits offenen Ärzte bedient
				var targets  = mixed.Select(e => GetTargetSendChannel(e.Doctor)).Distinct().ToList();
				// One distinct target yields wording for that channel; several targets yield a
				// generic phrase for the confirmation dialog.
				_sendImportMixedTarget   = targets.Count == 1
					? (targets[0] == SendStates.Printing ? "ebenfalls per Brief" : "ebenfalls per KIM-Mail")
					: "über den jetzt gewählten Weg";
				// The plan stays in the fields so OnSendImportMixedConfirm can apply it without
				// rebuilding.
				_showSendImportDialog      = false;
				_showSendImportMixedDialog = true;
				StateHasChanged();
				return;
			}

			// Without conflicts the plan is applied immediately.
			await ApplySendImportPlanAsync();
		}

		/// <summary>
		/// Versandart, die diese Aktion für einen Arzt setzt: Nur erzwungenen Druck
		/// (oder fehlende KIM-Adresse) per Brief, alles andere per KIM-Mail.
		/// </summary>
		private SendStates GetTargetSendChannel(Doctor doctor)
		{
			return _sendImportForcePrint || string.IsNullOrEmpty(doctor.KimAddress)
				? SendStates.Printing : SendStates.Mailing;
		}

		private async Task OnSendImportMixedConfirm()
		{
			_showSendImportMixedDialog = false;
			// Applies the stored plan unchanged.
			await ApplySendImportPlanAsync();
		}

		private void OnSendImportMixedCancel()
		{
			// Zurück zur Import-Auswahl, damit der Versender seine Auswahl anpassen kann
			_showSendImportMixedDialog = false;
			// The plan is kept, but a new confirm rebuilds it from the current selection.
			_showSendImportDialog      = true;
		}

		private async Task ApplySendImportPlanAsync()
		{
			var mailFallbackToPost = false;
			foreach (var entry in _sendImportPlan)
			{
				var doctor = entry.Doctor;
				foreach (var id in entry.ImportIds)
				{
					// Only missing ids are appended, so the array stays free of duplicates; a new
					// array is assigned instead of modifying the existing one.
					if (!doctor.SendCsvImportIds.Contains(id))
						doctor.SendCsvImportIds = doctor.SendCsvImportIds.Append(id).ToArray();
				}

				// The channel is computed again here with the same rule used for the conflict
				// check.
				var targetChannel = GetTargetSendChannel(doctor);
				doctor.SendState = targetChannel;

				// KIM ohne sonstige Ursache = keine KIM-Adresse hinterlegt:
				// der Druck wurde dann (im Gegensatz zum bewussten Postversand) automatisch zugewiesen
				if (!_sendImportForcePrint && targetChannel == SendStates.Printing)
					mailFallbackToPost = true;

				// force=true: Die Versandart-Abfrage (Warnung „Aktuell eingestellte Versandart“)
				// ist hier unerwünscht, da der Versand den Eintrag gezielt anhebt
				await Proxy.UpdateDoctorAsync(doctor, string.Empty, true);
			}

			// Hides the import dialog when applying directly; the selected doctor's hash is
			// captured before the grid refresh.
			_showSendImportDialog = false;
			_pendingSelectionHash = _selectedDoctor?.NormalizedHash;
			await _grid.Refresh(false);

			// Warns only when at least one doctor fell back to print because no print was forced.
			if (mailFallbackToPost)
			{
				ToastService.ShowToast(new ToastOption
				{
					Type    = ToastType.Warning,
					Title   = "Postversand statt KIM",
					Content = "Für mindestens einen Arzt ist keine KIM-Adresse hinterlegt. Der Mailversand konnte nicht gesetzt werden;"
							+ "<br/>die betroffenen Benachrichtigungen wurden zum Postversand vorgemerkt."
				});
			}

			// In specific mode a skip means the chosen imports were missing; in newest mode it
			// means the doctor had no import.
			if (_sendImportPlanSkipped)
			{
				if (_sendImportPlanSpecific)
					ToastService.ShowToast(new ToastOption
					{
						Type    = ToastType.Info,
						Title   = "Importe nicht bei allen Ärzten vorhanden",
						Content = "Für mindestens einen ausgewählten Arzt existiert keiner der gewählten Importe –"
								+ "<br/>dieser Arzt wurde übergangen."
					});
				else
					ShowNoImportToast();
			}
		}

		private void ShowNoImportToast()
		{
			ToastService.ShowToast(new ToastOption
			{
				Type    = ToastType.Info,
				Title   = "Kein Import vorhanden",
				Content = "Für mindestens einen ausgewählten Arzt liegt kein Import vor, der versendet werden könnte –"
						+ "<br/>für diesen Arzt wurde keine Versandart gesetzt."
			});
		}

		// ---- Rücklauf-Dialog ----

		private void OpenReturnDialog(List<Doctor> doctors)
		{
			_returnDoctors = doctors;
			// Each opening resets the reason to soft bounce.
			_returnReason  = "SoftBounce";

			// The reason choice is shown only when at least one doctor has a non-blank KIM
			// address.
			_returnRadioVisible = doctors.Any(d => !string.IsNullOrWhiteSpace(d.KimAddress));

			// Nur Importe, die an alle ausgewählten Ärzte gesendet wurden (SendLog.CsvImportID gesetzt)
			var importSets = doctors.Select(d => d.SendLogs.Where(l => l.CsvImportID.HasValue).Select(l => l.CsvImportID!.Value).ToHashSet()).ToList();
			// Aggregate uses the first set as accumulator and intersects it in place, e.g.
			// {1,2,3}, {2,3}, {3,4} give {3}. The guard avoids Aggregate on an empty sequence,
			// which would throw.
			var commonIds  = importSets.Count == 0 ? new HashSet<int>() : importSets.Aggregate((acc, next) => { acc.IntersectWith(next); return acc; });

			// LastSendDate is the latest send of that import across all selected doctors; the most
			// recently sent import comes first and is preselected below.
			_returnDialogImports = commonIds
				.Select(id => new ReturnImportItem
				{
					CsvImportID  = id,
					Label        = BuildImportLabel(id),
					LastSendDate = doctors.SelectMany(d => d.SendLogs).Where(l => l.CsvImportID == id).Max(l => l.SendDateTime)
				})
				.OrderByDescending(i => i.LastSendDate ?? DateTime.MinValue)
				.ToList();

			// Vorauswahl: neuester Import
			if (_returnDialogImports.Count > 0)
				_returnDialogImports[0].Selected = true;

			_showReturnDialog = true;
			StateHasChanged();
		}

		private string BuildImportLabel(int csvImportId)
		{
			var import  = _csvImportsLookup.GetValueOrDefault(csvImportId);
			// Shows only the date, no time, and "unbekannt" when the import or its date is
			// missing.
			var dateStr = import?.ImportDateTime?.ToString("dd.MM.yyyy") ?? "unbekannt";
			var label   = $"Import vom {dateStr}";
			if (import?.FileName is { Length: > 0 } fn)
				label += $" – {fn}";
			return label;
		}

		private async Task OnReturnDialogConfirm()
		{
			var selectedIds = _returnDialogImports.Where(i => i.Selected).Select(i => i.CsvImportID).ToList();
			if (selectedIds.Count == 0)
			{
				ToastService.ShowToast(new ToastOption { Type = ToastType.Warning, Title = "Kein Import ausgewählt", Content = "Bitte wählen Sie mindestens einen Import aus, der als unzustellbar markiert werden soll." });
				return;
			}

			// Any value other than "HardBounce" maps to SoftBounce.
			var reason = _returnReason == "HardBounce" ? KimInvalidReason.HardBounce : KimInvalidReason.SoftBounce;

			// One call per doctor, awaited in turn, each passing every selected import id.
			foreach (var doctor in _returnDoctors)
				await Proxy.MarkKimAddressInvalidAsync(doctor.NormalizedHash, doctor.KimAddress, reason, selectedIds, null, string.Empty);

			_showReturnDialog     = false;
			_pendingSelectionHash = _selectedDoctor?.NormalizedHash;
			await _grid.Refresh(false);
		}

		private void OnRowSelected(RowSelectEventArgs<Doctor> args)
		{
			_selectedDoctor = args.Data;
			StateHasChanged();
		}

		private void OnActionBegin(ActionEventArgs<Doctor> args)
		{
			// _isEditing is set here and cleared in OnActionComplete on save, delete or cancel.
			if (args.RequestType == Action.BeginEdit) _isEditing = true;

			if (args.RequestType == Action.Save)
			{
				var doctor = args.Data;
				// Cancelling stops the grid save; an empty address passes because the validator
				// treats it as optional.
				if (doctor is not null && !IsValidKimAddress(doctor.KimAddress))
				{
					args.Cancel = true;
					ToastService.ShowToast(new ToastOption
					{
						Type    = ToastType.Warning,
						Title   = "Ungültige KIM-Adresse",
						Content = "Die eingegebene KIM-Adresse ist ungültig. Eine gültige KIM-Adresse muss '@' enthalten und auf '.kim.telematik' enden."
					});
				}
			}
		}

		private async Task OnActionComplete(ActionEventArgs<Doctor> args)
		{
			// Column changes are persisted through GridColumnStateStore together with width
			// changes in OnResizeStopped.
			if (args.RequestType is Action.Save or Action.Delete or Action.Cancel) _isEditing = false;
			// Spalten-Aktionen: neuer Zustand (Breiten/Reihenfolge/Sichtbarkeit) wird gemerkt
			if (args.RequestType == Action.ColumnState)
				await GridColumnStateStore.SaveAsync(JSRuntime, GridId, _grid);
		}

		/// <summary>
		/// Breite wurde per Auto-Fit oder manuell angepasst.
		/// </summary>
		private async Task OnResizeStopped(ResizeArgs args)
			=> await GridColumnStateStore.SaveAsync(JSRuntime, GridId, _grid);

		/// <summary>
		/// Löscht die gemerkten Spaltenanordnungen (Browser) und setzt den Grid auf den Initialzustand zurück.
		/// </summary>
		private async Task ResetColumnsAsync()
		{
			// Stored state is cleared first; defaults are applied only if _defaultColumns was
			// captured, otherwise the grid keeps its current layout.
			await GridColumnStateStore.ClearAsync(JSRuntime, GridId);
			if (_defaultColumns is not null)
				await GridColumnStateStore.ApplyAsync(_grid, _defaultColumns);
			ToastService.ShowToast(new ToastOption
			{
				Type    = ToastType.Info,
				Title   = "Spalten zurückgesetzt",
				Content = "Spaltenauswahl und -breiten wurden auf die Standardeinstellungen zurückgesetzt."
			});
		}

		private async Task OnToolbarClick(Syncfusion.Blazor.Navigations.ClickEventArgs args)
		{
			// Toolbar items are matched by their Id strings.
			if (args.Item.Id == "Refresh") await _grid.Refresh(false);
			if (args.Item.Id == "ResetColumns") await ResetColumnsAsync();
		}

		private async Task OnQuickSearch(string text) => await _grid.SearchAsync(text);

		private void OnExamTabSelected(SelectEventArgs args)
		{
			_examTabIndex = args.SelectedIndex;
			StateHasChanged();
		}

		private void OnExamSearch(Doctor? doctor, string text)
		{
			// The reset always runs first, so a null doctor or blank term clears any earlier
			// search.
			ResetExamSearch();
			if (doctor is null || string.IsNullOrWhiteSpace(text))
			{
				StateHasChanged();
				return;
			}

			// The search is tied to one doctor through its hash; GetImportGroups filters only that
			// doctor's groups.
			_examSearchHash = doctor.NormalizedHash;

			foreach (var exam in doctor.Exams)
			{
				if (!ExamMatches(exam, text)) continue;
				_matchedExamIds.Add(exam.ExamID);
				_matchedImportIds.Add(exam.CsvImportID);
			}

			// Alles einklappen, dann den (bzw. die) jüngsten Treffer-Import aufklappen
			_expandedImports.Clear();
			// Only the newest matching import stays expanded; Cast<int?> makes an empty set yield
			// null rather than 0.
			var newestMatched = _matchedImportIds
				.OrderByDescending(id => _csvImportsLookup.GetValueOrDefault(id)?.ImportDateTime ?? DateTime.MinValue)
				.Cast<int?>().FirstOrDefault();
			if (newestMatched is not null) _expandedImports.Add(newestMatched.Value);
			// A doctor with no matching exam sets the no-results flag.
			_examNoResults = _matchedImportIds.Count == 0;
			StateHasChanged();
		}

		private void ResetExamSearch()
		{
			_examSearchHash = null;
			_matchedExamIds.Clear();
			_matchedImportIds.Clear();
			_examNoResults = false;
		}

		/// <summary>
		/// Prüft, ob der Suchbegriff in einem der einfachen Felder des Exams vorkommt
		/// (Text, Zahlen, Enums, Datum, Guid). Andere Objekte werden nicht geprüft.
		/// </summary>
		private static bool ExamMatches(BaseExam exam, string term)
		{
			var type  = exam.GetType();
			// The property list is cached per runtime exam type in a static dictionary, so
			// reflection runs once per type.
			if (!_examSearchProps.TryGetValue(type, out var props))
			{
				props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(p => p.CanRead && IsSearchableType(p.PropertyType)).ToArray();
				_examSearchProps[type] = props;
			}

			foreach (var prop in props)
			{
				var value = prop.GetValue(exam);
				if (value is null) continue;
				var text = value.ToString();
				// ToString uses the current culture, so dates are also checked below in dd.MM.yyyy
				// form.
				if (text?.Contains(term, StringComparison.OrdinalIgnoreCase) == true) return true;

				// Datum ggf. auch im deutschen Format prüfen, z. B. "06.07.2025"
				if (value is DateOnly d && d.ToString("dd.MM.yyyy").Contains(term, StringComparison.OrdinalIgnoreCase)) return true;
				if (value is DateTime dt && dt.ToString("dd.MM.yyyy").Contains(term, StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		private static bool IsSearchableType(Type type)
		{
			// Nullable types are unwrapped, so for example int? and DateTime? properties are
			// searchable too.
			var t = Nullable.GetUnderlyingType(type) ?? type;
			return t == typeof(string) || t.IsPrimitive || t.IsEnum || t == typeof(decimal) || t == typeof(DateOnly) || t == typeof(DateTime) || t == typeof(Guid);
		}

		private static bool IsValidKimAddress(string? address)
		{
			// Blank addresses count as valid.
			if (string.IsNullOrWhiteSpace(address)) return true; // Optional, keine Prüfung nötig
			if (!address.Contains('@')) return false;
			// A valid address contains '@' and ends with ".kim.telematik", ignoring case.
			return new[] { ".kim.telematik" }.Any(suffix => address.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Imports eines Arztes: aus dem beim Abruf geliefertem Feld, Fallback: aus
		/// den Exams und dem Versandjournal.
		/// </summary>
		private static IEnumerable<int> GetImportIds(Doctor doctor)
		{
			// A non-empty ImportIds array wins; the fallback combines exam and send-log ids
			// without duplicates.
			if (doctor.ImportIds.Length > 0) return doctor.ImportIds;
			return doctor.Exams.Select(e => e.CsvImportID)
				.Concat(doctor.SendLogs.Where(l => l.CsvImportID.HasValue).Select(l => l.CsvImportID!.Value))
				.Distinct();
		}

		/// <summary>
		/// Neuester Import des Arztes nach Importdatum.
		/// </summary>
		private int? GetNewestImportId(Doctor doctor)
		{
			// Newest by import date; ids without a lookup date sort last, and no imports returns
			// null.
			return GetImportIds(doctor)
				.OrderByDescending(id => _csvImportsLookup.GetValueOrDefault(id)?.ImportDateTime ?? DateTime.MinValue)
				.Cast<int?>().FirstOrDefault();
		}

		private List<ImportGroup> GetImportGroups(Doctor doctor)
		{
			// Unlike GetImportIds, this ignores doctor.ImportIds and uses only exams and send
			// logs.
			var importIds  = doctor.Exams.Select(e => e.CsvImportID)
				.Concat(doctor.SendLogs.Where(l => l.CsvImportID.HasValue).Select(l => l.CsvImportID!.Value))
				.Distinct();
			// Filtering applies only to the doctor that was searched, and only when something
			// matched.
			var searchActive = _examSearchHash == doctor.NormalizedHash && _matchedImportIds.Count > 0;
			if (searchActive) importIds = importIds.Where(_matchedImportIds.Contains);

			// Exams is reduced to matching exams during a search while TotalExamsCount counts
			// every exam of the import, e.g. 2 shown of 5.
			return importIds.Select(id => new ImportGroup
			{
				CsvImportID     = id,
				Import          = _csvImportsLookup.GetValueOrDefault(id),
				Exams           = doctor.Exams.Where(e => e.CsvImportID == id).Where(e => !searchActive || _matchedExamIds.Contains(e.ExamID)).ToList(),
				TotalExamsCount = doctor.Exams.Count(e => e.CsvImportID == id),
				SendLogs        = doctor.SendLogs.Where(l => l.CsvImportID == id).ToList()
			}).OrderByDescending(g => g.Import?.ImportDateTime ?? DateTime.MinValue).ToList();
		}

		private void ToggleImport(int csvImportId)
		{
			// Clicking an expanded import collapses it; otherwise it becomes the only expanded
			// one.
			if (_expandedImports.Remove(csvImportId)) return;
			_expandedImports.Clear();
			_expandedImports.Add(csvImportId);
		}
	}
}

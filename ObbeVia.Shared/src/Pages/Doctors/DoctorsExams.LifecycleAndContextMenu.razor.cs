/*
 * Runs the doctors grid page's lifecycle and its context menus. On initialization it subscribes to
 * a background state event and builds the toolbar, the row context menu and the alias context
 * menu. After the first render it focuses the grid and loads a JS module that intercepts
 * select-all and calls OnSelectAllShortcut. Detail rows are kept to one open at a time, and each
 * loads its alias addresses and exams through Proxy only when needed. Context-menu actions set
 * _pendingSelectionHash before refreshing the grid, so DataBoundHandler can select the same doctor
 * again; DisposeAsync undoes the event subscription and the JS registration.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using ObbeVia.BO;
using ObbeVia.BO.Common;
using ObbeVia.BO.Doctors;
using ObbeVia.Proxy.Extentions;
using ObbeVia.Shared.Pages.Components;
using ObbeVia.Shared.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DocumentEditor;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;

namespace ObbeVia.Shared.Pages.Doctors
{
    public partial class DoctorsExams : IAsyncDisposable
    {
        #region Properties
        /// <summary>
        /// True whenever the configured screening system is any value other than the compared
        /// string; when AppState is null the null result also compares unequal, so the property is
        /// true.
        /// </summary>
        private bool IsQuadeNo
        {
            get
            {
                return AppState?.Settings.DatabaseSettings.ScreeningSystem != "MammaSoft";
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            AppState.HelpURL = "Help/Doctors/Exams";
            // This subscription is paired with the unsubscription in DisposeAsync; without that,
            // the shared background state would keep calling into this page after it is gone.
            AppState.BackgroundStates.Kim.StateChanged += OnKimStateChanged;
            // The plain string "ColumnChooser" selects the grid's built-in column chooser, while
            // the ItemModel entries are custom items identified by their Id values.
            ToolbarItems =
            [
                new ItemModel { Id = "Refresh", Text = "Aktualisieren", TooltipText = "Daten neu laden", PrefixIcon = "fa-sharp-duotone fa-light fa-arrows-rotate" },
                new ToolbarItem
                {
                    Template = builder =>
                    {
                        // The quick search renders a GridQuickSearch component inside the toolbar;
                        // the sequence numbers 0 and 1 stay fixed per position, as render tree
                        // diffing requires, and the callback is created with this as receiver so a
                        // search re-renders this page.
                        builder.OpenComponent<GridQuickSearch>(0);
                        builder.AddComponentParameter(1, "OnSearch", EventCallback.Factory.Create<string>(this, OnQuickSearch));
                        builder.CloseComponent();
                    },
                    Id = "quickSearch", Type = ItemType.Input
                },
                "ColumnChooser",
                new ItemModel { Id = "ResetColumns", PrefixIcon = "fa-sharp-duotone fa-light fa-arrow-rotate-left", TooltipText = "Spaltenauswahl und -breiten auf Standard zurücksetzen", CssClass = "reset-columns-item" }
            ];
            // OnContextMenuClick switches on these Id values and OnContextMenuOpen looks up
            // "Edit", "ShippingMode" and "MailModeSingleMailListPdf" by Id, so renaming an Id here
            // without changing those handlers silently disables that item's behaviour.
            contextMenu =
            [
                "Edit",
                new ContextMenuItemModel { Text = "KIM-Adresse kopieren", IconCss = "fa-sharp-duotone fa-light fa-copy grey", Target = ".e-content", Id = "CopyKim" },
                new ContextMenuItemModel { Separator = true },
                new ContextMenuItemModel { Text = "nicht verschicken", IconCss = "fa-sharp-duotone fa-light fa-ban", Target = ".e-content", Id = "NotSending" },
                new ContextMenuItemModel { Text = "Importe (erneut) per KIM versenden", IconCss = "fa-sharp-duotone fa-light fa-envelope grey", Target = ".e-content", Id = "SendMail" },
                new ContextMenuItemModel { Text = "Importe (erneut) per Brief versenden", IconCss = "fa-sharp-duotone fa-light fa-print grey", Target = ".e-content", Id = "PrintDoc" },
                new ContextMenuItemModel { Separator = true },
                new ContextMenuItemModel { Text = "Aussendung als unzustellbar zurückgekommen", IconCss = "fa-sharp-duotone fa-light fa-triangle-exclamation grey", Target = ".e-content", Id = "KimInvalid" },
                new ContextMenuItemModel { Separator = true },
                new ContextMenuItemModel
                {
                    Text = "Versandmodus für künftige Aussendungen", IconCss = "fa-sharp-duotone fa-light fa-paper-plane grey", Target = ".e-content", Id = "ShippingMode",
                    Items =
                    [
                        new MenuItem { Text = "Standard", IconCss = "fa-sharp-duotone fa-light fa-sliders grey", Id = "MailModeDefault" },
                        new MenuItem { Text = "eine Mail pro Arzt mit allen Untersuchungen in einem PDF", IconCss = "fa-sharp-duotone fa-light fa-file-pdf grey", Id = "MailModeSingleMailSinglePdf" },
                        new MenuItem { Text = "eine Mail pro Arzt mit jeder Untersuchung in einem separaten PDF", IconCss = "fa-sharp-duotone fa-light fa-files grey", Id = "MailModeSingleMailMultiplePdfs" },
                        new MenuItem { Text = "eine eigene Mail für jede Untersuchung", IconCss = "fa-sharp-duotone fa-light fa-envelopes-bulk grey", Id = "MailModeMultipleMails" },
                        new MenuItem { Text = "eine Liste aller Teilnehmerinnen in einer PDF", IconCss = "fa-sharp-duotone fa-light fa-table-list grey", Id = "MailModeSingleMailListPdf" },
                        new MenuItem { Separator = true },
                        new MenuItem { Text = "Arzt möchte keine KIM-Mails erhalten", IconCss = "fa-sharp-duotone fa-light fa-user-slash grey", Id = "KimExclude" }
                    ]
                }
            ];
            // Alias rows get a separate menu with a single entry, and OnAliasContextMenuClick
            // ignores any Id other than "RemoveAlias".
            _aliasContextMenu =
            [
                new ContextMenuItemModel { Text = "Alias-Adresse trennen", IconCss = "fa-sharp-duotone fa-light fa-link-slash", Target = ".e-content", Id = "RemoveAlias" }
            ];
        }
        #endregion

        #region Events
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The grid focus and JS registration happen on the first render only, so the module is
            // imported and registered exactly once per page instance.
            if (firstRender)
            {
                if (_grid != null)
                {
                    await _grid.FocusAsync();
                }

                // The module and the DotNetObjectReference are stored in fields so DisposeAsync
                // can unregister and release them; the reference is what lets the script call
                // OnSelectAllShortcut on this instance.
                _selectAllModule = await JSRuntime.InvokeAsync<IJSObjectReference>("import", SelectAllModulePath);
                _selectAllRef = DotNetObjectReference.Create(this);
                await _selectAllModule.InvokeVoidAsync("registerSelectAll", GridId, _selectAllRef);
            }
        }

        /// <summary>Ctrl+A wurde abgefangen: die aktuelle Ansicht ist ggf. paginiert – umfasst sie nicht alle Aerzte,
        /// wird ein Hinweis angezeigt.</summary>
        [JSInvokable]
        public async Task OnSelectAllShortcut()
        {
            if (_grid == null)
            {
                return;
            }

            // Compares the rows in the current view with _totalRecordCount: for example, with 50
            // rows shown out of 350 in total the dialog opens, and when every record is already in
            // view no dialog is shown.
            var currentRecords = await _grid.GetCurrentViewRecordsAsync();
            // A null view counts as 0 rows, so any positive total opens the dialog.
            var currentCount = currentRecords?.Count ?? 0;
            if (_totalRecordCount > currentCount)
            {
                _showSelectAllInfoDialog = true;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Keeps at most one detail row expanded and lazily fills it. It collapses every other row,
        /// clears the lists of the row opened before, resets the search and tab state, then loads
        /// aliases and exams for the new doctor while the loading hashes drive the row's progress
        /// display.
        /// </summary>
        private async Task OnDetailDataBound(DetailDataBoundEventArgs<Doctor> args)
        {
            if (args.Data is not Doctor doctor)
            {
                return;
            }

            // Erneuten Aufruf durch das eigene Expand/Collapse unten ignorieren
            if (_singleDetailRowUpdateInProgress)
            {
                return;
            }

            var hash = doctor.NormalizedHash;

            // The flag is cleared in finally so that an exception during collapse or expand cannot
            // leave the guard set, which would ignore every later detail bind.
            _singleDetailRowUpdateInProgress = true;
            try
            {
                // Zuerst alle aktuell expandierten Detail-Rows kollabieren, dann nur die gewünschte expandieren
                await _grid!.CollapseAllDetailRowAsync();
                // Expanding this doctor raises the detail bind event again; the guard above makes
                // that nested call return at once.
                await _grid!.ExpandCollapseDetailRowAsync(doctor);
            }
            finally
            {
                _singleDetailRowUpdateInProgress = false;
            }

            // Exam- und Alias-Liste einer vorher geoeffneten Detail-Row leeren
            if (_currentDetailHash != null && _currentDetailHash != hash)
            {
                // The previous doctor is looked up in the current view by hash, and if it is no
                // longer shown (for example after paging or filtering) nothing is cleared.
                // Emptying its lists makes the load conditions below fetch them again when that
                // row is reopened.
                var previous = (await _grid!.GetCurrentViewRecordsAsync())?.FirstOrDefault(d => d.NormalizedHash == _currentDetailHash);
                if (previous != null)
                {
                    previous.Exams = [];
                    previous.AliasAddresses = [];
                }
            }

            // Neuer Detail-Row: Tab und Suchtext zurücksetzen
            ResetExamSearch();
            // Each newly opened detail row starts on the first tab.
            _examTabIndex = 0;
            _currentDetailHash = hash;

            // Alias-Adressen nachladen falls noch nicht geladen
            if (doctor.AliasCount > 0 && doctor.AliasAddresses.Count == 0)
            {
                // Setting the hash and calling StateHasChanged before the await lets the markup
                // show a loading state for this row. Doctors with AliasCount 0 never call the
                // proxy, and a list emptied earlier is reloaded here.
                _loadingAliasesForHash = hash;
                StateHasChanged();

                try
                {
                    doctor.AliasAddresses = await Proxy.GetDoctorAliasAddressesAsync(hash);
                }
                catch (Exception)
                {
                    // Alias-Adressen bleiben leer, die Untersuchungen werden trotzdem geladen
                    doctor.AliasAddresses = [];
                }

                _loadingAliasesForHash = null;
                StateHasChanged();
            }

            // Exams nachladen falls noch nicht geladen
            if (doctor.Exams is { Count: > 0 })
            {
                // Only a non-empty exam list counts as loaded, so an empty result, including one
                // set after a failed load, is requested again the next time the row opens.
                return;
            }

            _loadingExamsForHash = hash;
            StateHasChanged();

            try
            {
                doctor.Exams = await Proxy.GetDoctorExamsAsync(hash);
            }
            catch (Exception)
            {
                // Untersuchungen bleiben leer, der Fehler wird gemeldet
                doctor.Exams = [];
                // The exam failure is reported to the user, while a failure to load aliases above
                // is silent.
                ToastService.ShowToast(new()
                {
                    Type = ToastType.Error,
                    Title = "Untersuchungen konnten nicht geladen werden",
                    Content = "Die Untersuchungen dieses Arztes konnten nicht geladen werden. Bitte prüfen Sie das Datenbankschema.",
                });
            }

            _loadingExamsForHash = null;
            StateHasChanged();
        }

        /// <summary>
        /// Runs after each data bind of the grid. It restores column layout once, updates the
        /// empty-grid text, lazily loads the CSV import lookup, and applies any selection pending
        /// from a refresh.
        /// </summary>
        private async Task DataBoundHandler(object args)
        {
            // The default columns are captured before the stored layout is restored; in the
            // reverse order the captured "defaults" would equal the stored layout and resetting
            // would change nothing.
            if (!_columnStateRestored)
            {
                _columnStateRestored = true;
                _defaultColumns = await GridColumnStateStore.CaptureAsync(_grid);
                await GridColumnStateStore.RestoreAsync(JSRuntime, GridId, _grid);
            }

            // The empty-grid text is recomputed on every bind, so a failed load and a genuinely
            // empty result show different messages.
            _emptyRecordString = _loadFailed
                ? "Die Ärzte konnten nicht geladen werden."
                : "Es wurden keine Ärzte gefunden."; 

            // CSV-Importe einmalig nachladen – Lookup der Importzeitpunkte
            if (_csvImports.Count == 0)
            {
                try
                {
                    _csvImports = await Proxy.GetAllCsvImportsAsync();
                    // If the imports cannot be loaded, or if two share a CsvImportID and
                    // ToDictionary throws, both fields are set to empty. Because the check uses
                    // Count, an empty result means the request is repeated on the next bind.
                    _csvImportsLookup = _csvImports.ToDictionary(c => c.CsvImportID);
                }
                catch (Exception)
                {
                    _csvImports = [];
                    _csvImportsLookup = [];
                }
            }

            if (_pendingSelectionHash != null)
            {
                // The hash is copied and the field cleared before awaiting, so the pending
                // selection is used by exactly one bind; if that doctor is not in the current view
                // (index -1) nothing is selected.
                var hash = _pendingSelectionHash;
                _pendingSelectionHash = null;
                var currentData = await _grid!.GetCurrentViewRecordsAsync();
                var index = currentData?.FindIndex(d => d.NormalizedHash == hash) ?? -1;
                if (index >= 0)
                {
                    await _grid.SelectRowAsync(index);
                }
            }
        }

        /// <summary>
        /// Undoes the event subscription and the JS registration. The unregister call may fail when
        /// the module is already gone during navigation; it is caught so the module and the object
        /// reference are still disposed.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            AppState.BackgroundStates.Kim.StateChanged -= OnKimStateChanged;
            if (_selectAllModule != null)
            {
                try { await _selectAllModule.InvokeVoidAsync("unregisterSelectAll", GridId); }
                catch { /* Page-Transition – Module evtl. bereits disposed */ }
                await _selectAllModule.DisposeAsync();
            }
            _selectAllRef?.Dispose();
        }

        /// <summary>
        /// Adjusts the row menu before it shows: opening on anything but a data row is cancelled,
        /// Edit is hidden when more than one record is selected, and the list-PDF mail mode is
        /// shown only when DoctorsListPdfConfigured is true.
        /// </summary>
        private void OnContextMenuOpen(ContextMenuOpenEventArgs<Doctor> args)
        {
            if (args.RowInfo?.RowData == null)
            {
                args.Cancel = true;
                return;
            }

            var multiSelect = _grid!.SelectedRecords.Count > 1;

            if (args.ContextMenu.Items.FirstOrDefault(i => i.Id == "Edit") is { } editItem)
            {
                editItem.Hidden = multiSelect;
            }

            // Der Versandmodus "Liste aller Teilnehmerinnen als PDF" wird nur angeboten, wenn er konfiguriert ist.
            if (args.ContextMenu.Items.FirstOrDefault(i => i.Id == "ShippingMode")?.Items is { } shippingItems
                && shippingItems.FirstOrDefault(i => i.Id == "MailModeSingleMailListPdf") is { } listPdfItem)
            {
                listPdfItem.Hidden = !DoctorsListPdfConfigured;
            }
        }

        /// <summary>Ist der Versandmodus "Liste aller Teilnehmerinnen als PDF" einsetzbar? Entweder als
        /// vorgegebener Versandmodus oder als Ausgabemodus des Dokuments.</summary>
        private bool DoctorsListPdfConfigured
        {
            get
            {
                // Uses the first mailing and document settings entries for the Doctors module;
                // missing settings give null on both sides, so the property is false.
                var mailing = AppState?.Settings?.MailingSettingsList?.FirstOrDefault(m =>
                    m.SettingsType == ProgramModule.Doctors);
                var document = AppState?.Settings?.DocumentSettingsList?.FirstOrDefault(d =>
                    d.SettingsType == ProgramModule.Doctors);
                return (mailing?.MailSendingMode == MailSendingMode.SingleMailListPdf)
                    || (document?.OutputMode == DocumentOutputMode.ListExams);
            }
        }

        /// <summary>
        /// Applies the chosen action to the selected records, or to the right-clicked row only when
        /// nothing is selected. Actions that open a dialog return at once, while the others write
        /// through Proxy, refresh the grid while keeping the selection, and report per-doctor
        /// outcomes as toasts afterwards.
        /// </summary>
        private async Task OnContextMenuClick(ContextMenuClickEventArgs<Doctor> args)
        {
            var shouldRefresh = false;
            var notSendingNoOpenImport = false;
            var notSendingKeptLastState = false;

            var selectedItems = _grid!.SelectedRecords?.ToList() ?? [];
            if (selectedItems.Count == 0)
            {
                if (args.RowInfo?.RowData != null)
                {
                    selectedItems.Add(args.RowInfo.RowData);
                }
            }

            switch (args.Item.Id)
            {
                case "CopyKim":
                    // Addresses are joined one per line; string.Join writes a null address as an
                    // empty line.
                    var kimAddresses = string.Join("\n", selectedItems.Select(x => x.KimAddress));
                    await JSRuntime.InvokeVoidAsync("navigator.clipboard.writeText", kimAddresses);
                    break;
                case "NotSending":
                    foreach (var doctor in selectedItems)
                    {
                        // TryMarkNotSending is given a lookup from import id to ImportDateTime
                        // that yields null for unknown ids. A false result only sets the toast
                        // flag and skips the save; a true result with SendState other than
                        // NotSending still saves the doctor but raises the second toast.
                        if (!doctor.TryMarkNotSending(id => _csvImportsLookup.GetValueOrDefault(id)?.ImportDateTime))
                        {
                            notSendingNoOpenImport = true;
                        }
                        else
                        {
                            if (doctor.SendState != SendStates.NotSending)
                            {
                                notSendingKeptLastState = true;
                            }
                            await Proxy.UpdateDoctorAsync(doctor, "", true);
                        }
                    }

                    shouldRefresh = true;
                    break;
                case "SendMail":
                    // The send, print and return actions hand the selection to dialogs and return,
                    // so no refresh or toast happens here for them.
                    OpenSendImportDialog(selectedItems, forcePrint: false);
                    return;
                case "PrintDoc":
                    OpenSendImportDialog(selectedItems, forcePrint: true);
                    return;
                case "MailModeDefault":
                    foreach (var doctor in selectedItems)
                    {
                        // Passing null as the mode is what the "Standard" entry sends for each
                        // selected doctor.
                        await Proxy.SetMailSendingModeAsync(doctor.NormalizedHash, mode: null);
                    }
                    shouldRefresh = true;
                    break;
                case "MailModeSingleMailSinglePdf":
                    foreach (var doctor in selectedItems)
                    {
                        await Proxy.SetMailSendingModeAsync(doctor.NormalizedHash, MailSendingMode.SingleMailSinglePdf);
                    }
                    shouldRefresh = true;
                    break;
                case "MailModeSingleMailMultiplePdfs":
                    foreach (var doctor in selectedItems)
                    {
                        await Proxy.SetMailSendingModeAsync(doctor.NormalizedHash, MailSendingMode.SingleMailMultiplePdfs);
                    }
                    shouldRefresh = true;
                    break;
                case "MailModeMultipleMails":
                    foreach (var doctor in selectedItems)
                    {
                        await Proxy.SetMailSendingModeAsync(doctor.NormalizedHash, MailSendingMode.MultipleMails);
                    }
                    shouldRefresh = true;
                    break;
                case "MailModeSingleMailListPdf":
                    foreach (var doctor in selectedItems)
                    {
                        await Proxy.SetMailSendingModeAsync(doctor.NormalizedHash, MailSendingMode.SingleMailListPdf);
                    }
                    shouldRefresh = true;
                    break;
                case "KimInvalid":
                    OpenReturnDialog(selectedItems);
                    return;
                case "KimExclude":
                    foreach (var doctor in selectedItems)
                    {
                        var kimAddress = doctor.KimAddress;
                        if (string.IsNullOrEmpty(kimAddress))
                        {
                            // When the doctor has no current KIM address, the last recorded
                            // invalid address is used instead. Only when neither exists is the
                            // doctor flagged with ExcludeFromKim and saved directly; otherwise the
                            // address is marked ManuallyInvalidated.
                            kimAddress = doctor.InvalidKimAddresses?.LastOrDefault()?.KimAddress ?? string.Empty;
                        }
                        if (!string.IsNullOrEmpty(kimAddress))
                        {
                            await Proxy.MarkKimAddressInvalidAsync(doctor.NormalizedHash, kimAddress, KimInvalidReason.ManuallyInvalidated, []);
                        }
                        else
                        {
                            doctor.ExcludeFromKim = true;
                            await Proxy.UpdateDoctorAsync(doctor, "", false);
                        }
                    }
                    shouldRefresh = true;
                    break;
            }

            if (shouldRefresh)
            {
                // The hash of _selectedDoctor is passed to DataBoundHandler so the same doctor is
                // selected again after the refresh; with no selected doctor it is null and no row
                // is selected.
                _pendingSelectionHash = _selectedDoctor?.NormalizedHash;
                await _grid!.Refresh();
            }

            // Both toasts can appear together when the selected doctors had different outcomes.
            if (notSendingNoOpenImport)
            {
                ToastService.ShowToast(new()
                {
                    Type = ToastType.Info,
                    Title = "Kein offener Versand",
                    Content = "Für mindestens einen Arzt liegt kein zu versendender Import vor –<br/>der Status wurde nicht auf \"nicht versenden\" geändert."
                });
            }

            if (notSendingKeptLastState)
            {
                ToastService.ShowToast(new()
                {
                    Type = ToastType.Info,
                    Title = "Versand bereits dokumentiert",
                    Content = "Für mindestens einen Arzt sind alle vorgemerkten Importe bereits verschickt –<br/>es gilt weiterhin der zuletzt dokumentierte Versandstatus."
                });
            }
        }

        /// <summary>Kontextmenü einer Alias-Zeile: Trennen der Alias-Adresse vom primären Arzt nach Rückfrage.</summary>
        private void OnAliasContextMenuClick(Doctor? primary, ContextMenuClickEventArgs<Doctor> args)
        {
            // Only records the alias and its primary doctor and opens the confirmation dialog; the
            // removal itself happens in OnRemoveAliasConfirm.
            if (args.Item.Id != "RemoveAlias")
            {
                return;
            }

            if (args.RowInfo?.RowData is not { } alias || primary == null)
            {
                return;
            }

            _aliasToRemove = alias;
            _aliasRemovePrimary = primary;
            _showRemoveAliasDialog = true;
            StateHasChanged();
        }

        private async Task OnRemoveAliasConfirm()
        {
            // The dialog is closed first, and the stored alias and primary are cleared in finally
            // whether removal succeeds, fails or finds nothing to remove.
            _showRemoveAliasDialog = false;
            if (_aliasToRemove is not { } alias)
            {
                return;
            }

            var primary = _aliasRemovePrimary;

            try
            {
                var restored = await Proxy.RemoveDoctorAliasAsync(alias.NormalizedHash);

                // Cache der Detail-Row invalidieren (Alias-Anzeige neu laden)
                if (primary != null)
                {
                    // Emptying the primary's aliases and clearing _currentDetailHash make the next
                    // detail bind reload the alias list rather than reuse the cached one or try to
                    // clear a stale row.
                    primary.AliasAddresses = [];
                }
                _currentDetailHash = null;

                _pendingSelectionHash = primary?.NormalizedHash;
                await _grid!.Refresh();

                ToastService.ShowToast(new()
                {
                    Type = ToastType.Success,
                    Title = "Alias-Adresse getrennt",
                    Content = restored == 1
                        ? "Die Adresse wird wieder als eigenständiger Arzt geführt. Eine Untersuchung wurde zurückgeführt."
                        : $"Die Adresse wird wieder als eigenständiger Arzt geführt. {restored} Untersuchungen wurden zurückgeführt."
                });
            }
            catch (Exception ex)
            {
                ToastService.ShowToast(new()
                {
                    Type = ToastType.Error,
                    Title = "Trennen fehlgeschlagen",
                    Content = "Die Alias-Zuordnung konnte nicht aufgehoben werden: " + ex.Message
                });
            }
            finally
            {
                _aliasToRemove = null;
                _aliasRemovePrimary = null;
            }
        }
        #endregion

        #region Helpers
        /// <summary>Anzeigename eines Arztes: Name und, falls vorhanden, Adresse in Klammern.</summary>
        private static string GetDoctorLabel(Doctor? doctor)
        {
            if (doctor == null)
            {
                return string.Empty;
            }

            // Title, first and last name are joined with single spaces and blank parts are
            // skipped. The postcode and town are joined and trimmed, so both missing gives an
            // empty string that is dropped; for example, street "Main St 1", PLZ "12345" and Ort
            // "Town" give "(Main St 1, 12345 Town)" after the name, and with no address parts the
            // name stands alone.
            var namePart = string.Join(" ", new[] { doctor.Address.Titel, doctor.Address.Vorname, doctor.Address.Nachname }.Where(s => !string.IsNullOrWhiteSpace(s)));
            var addressPart = string.Join(", ", new[] { doctor.Address.StrasseHnr, (doctor.Address.PLZ + " " + doctor.Address.Ort).Trim() }.Where(s => !string.IsNullOrWhiteSpace(s)));
            return addressPart.Length > 0 ? $"{namePart} ({addressPart})" : namePart;
        }
        #endregion
    }
}

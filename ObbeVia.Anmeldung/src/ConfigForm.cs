/*
 * A settings dialog that copies values from AppConfig into its controls, lets the user edit them,
 * and writes them back to AppConfig only after ValidateForm passes on OK. The shortcut box is
 * read-only and captures key presses instead of text. KeyDown stores the pressed key and modifier
 * flags in fields shared with the display and validation helpers, and keeps a combination only
 * when it validates. KeyUp restores the last valid text after a press of modifiers alone. Clicking
 * the config path label picks a storage location, which changes AppConfig.ConfigDirectory at once;
 * Cancel restores the directory held before the first switch.
 */
using System;
using System.Windows.Forms;

namespace ObbeVia.Anmeldung
{
    public class ConfigForm : Form
    {
        /// <summary>
        /// The combination that OK saves, as KeyData with modifier flags included. It is set from
        /// AppConfig on load, replaced only by a key press that validates, and reset to Keys.None
        /// by Backspace.
        /// </summary>
        private Keys _currentShortcutKeys = Keys.None;
        /// <summary>
        /// These flags and _shortcutKey reflect the latest KeyDown even when that combination fails
        /// validation; the display, validation and KeyUp logic read them rather than
        /// _currentShortcutKeys.
        /// </summary>
        private bool _shortcutHasControl;
        private bool _shortcutHasAlt;
        private bool _shortcutHasShift;
        private Keys _shortcutKey = Keys.None;
        /// <summary>
        /// Text put back on KeyUp when only modifiers were pressed; empty means there is nothing to
        /// restore.
        /// </summary>
        private string _lastValidShortcutText = string.Empty;
        /// <summary>
        /// Directory in effect before the first location switch; null means no switch happened, so
        /// Cancel leaves ConfigDirectory alone.
        /// </summary>
        private string? _originalConfigDirectory;
        private const string IniPathPrefix = "Konfiguration: ";

        public ConfigForm()
        {
            // Must run before LoadConfigValues, which writes into the controls created here.
            InitializeComponent();
            LoadConfigValues();
            btnCancel.Click += btnCancel_Click;
            
            // Read-only so key presses never insert characters; the box only shows text set by the
            // key handlers.
            txtShortcut.ReadOnly = true;
            txtShortcut.KeyDown += TxtShortcut_KeyDown;
            txtShortcut.KeyUp += TxtShortcut_KeyUp;
            txtShortcut.GotFocus += TxtShortcut_GotFocus;

            // The path label and its arrow open the same location menu.
            lblIniPath.Click += (s, e) => ShowLocationMenu();
            lblIniPathArrow.Click += (s, e) => ShowLocationMenu();
        }

        private void TxtShortcut_GotFocus(object? sender, EventArgs e)
        {
            // A placeholder only when the box is empty; a loaded shortcut is left visible.
            if (string.IsNullOrEmpty(txtShortcut.Text))
            {
                txtShortcut.Text = "Tastenkombination drücken...";
            }
        }

        private void TxtShortcut_KeyDown(object? sender, KeyEventArgs e)
        {
            // Handle Backspace: clear shortcut
            if (e.KeyCode == Keys.Back)
            {
                // Backspace clears the stored combination as well, so a later OK sees the
                // placeholder and saves Keys.None.
                _currentShortcutKeys = Keys.None;
                _shortcutHasControl = false;
                _shortcutHasAlt = false;
                _shortcutHasShift = false;
                _shortcutKey = Keys.None;
                _lastValidShortcutText = string.Empty;
                txtShortcut.Text = "Tastenkombination drücken...";
                txtShortcut.ErrorText = string.Empty;
                // SuppressKeyPress stops the following KeyPress, so the key produces no character.
                e.SuppressKeyPress = true;
                e.Handled = true;
                return;
            }

            // Overwritten on every key, valid or not, because KeyUp decides what to do from
            // _shortcutKey.
            _shortcutKey = e.KeyCode;
            _shortcutHasControl = e.Control;
            _shortcutHasAlt = e.Alt;
            _shortcutHasShift = e.Shift;

            // A modifier on its own yields partial text; pressing Ctrl and then Shift gives
            // KeyCode ShiftKey with Control and Shift set, shown as "Strg + Shift + ...".
            if (IsModifierKey(_shortcutKey))
            {
                UpdateTemporaryShortcutText();
            }
            else
            {
                // KeyData holds the key code together with the modifier flags, for example
                // Ctrl+Shift+K. Once valid, this is the value that gets saved.
                UpdateShortcutText();
                // For Alt+K without Ctrl the box shows "Alt + K" with an error, and
                // _currentShortcutKeys keeps its earlier value.
                ValidateShortcut();
                // Only a combination that passes validation is kept, and becomes the fallback text
                // restored on KeyUp.
                if (string.IsNullOrEmpty(txtShortcut.ErrorText))
                {
                    _currentShortcutKeys = e.KeyData;
                    _lastValidShortcutText = txtShortcut.Text;
                }
            }

            e.SuppressKeyPress = true;
            e.Handled = true;
        }

        private void TxtShortcut_KeyUp(object? sender, KeyEventArgs e)
        {
            // After a regular key the text stays and is only revalidated. After a modifier press
            // or Backspace (which leaves _shortcutKey at None), the last valid text is restored;
            // when none exists, partial text such as "Strg + ..." stays in the box.
            if (_shortcutKey != Keys.None && !IsModifierKey(_shortcutKey))
            {
                ValidateShortcut();
            }
            else if (!string.IsNullOrEmpty(_lastValidShortcutText))
            {
                txtShortcut.Text = _lastValidShortcutText;
            }
            e.SuppressKeyPress = true;
            e.Handled = true;
        }

        /// <summary>
        /// Keys.None counts as a modifier, so callers treat "no key" and "only a modifier" alike as
        /// lacking a regular key. Keys.Menu and its left and right forms are Alt.
        /// </summary>
        private bool IsModifierKey(Keys key)
        {
            return key == Keys.ControlKey || key == Keys.ShiftKey || key == Keys.Menu ||
                   key == Keys.LControlKey || key == Keys.RControlKey ||
                   key == Keys.LShiftKey || key == Keys.RShiftKey ||
                   key == Keys.LMenu || key == Keys.RMenu ||  // Alt keys
                   key == Keys.None;
        }

        /// <summary>
        /// Built from the modifier flags alone. The error is cleared so a partial entry shows no
        /// stale message; OK still refuses to save text ending in "+ ...".
        /// </summary>
        private void UpdateTemporaryShortcutText()
        {
            var parts = new System.Collections.Generic.List<string>();
            if (_shortcutHasControl) parts.Add("Strg");
            if (_shortcutHasAlt) parts.Add("Alt");
            if (_shortcutHasShift) parts.Add("Shift");

            // Don't add the modifier key itself here since we're waiting for the main key

            if (parts.Count > 0)
            {
                txtShortcut.Text = string.Join(" + ", parts) + " + ...";
            }
            else
            {
                txtShortcut.Text = "Tastenkombination drücken...";
            }
            txtShortcut.ErrorText = string.Empty;
        }

        private void UpdateShortcutText()
        {
            var parts = new System.Collections.Generic.List<string>();
            if (_shortcutHasControl) parts.Add("Strg");
            if (_shortcutHasAlt) parts.Add("Alt");
            if (_shortcutHasShift) parts.Add("Shift");

            // With no modifiers and no regular key there is nothing to show, so the placeholder is
            // used.
            if (parts.Count == 0 && (_shortcutKey == Keys.None || IsModifierKey(_shortcutKey)))
            {
                 txtShortcut.Text = "Tastenkombination drücken...";
                 return;
            }

            if (!IsModifierKey(_shortcutKey))
            {
                parts.Add(GetKeyDisplayName(_shortcutKey));
            }
            
            txtShortcut.Text = string.Join(" + ", parts);
        }

        /// <summary>
        /// Ctrl is checked first, so Shift+F5 reports the missing Ctrl rather than anything else.
        /// Ctrl with only a modifier reports the missing regular key.
        /// </summary>
        private void ValidateShortcut()
        {
            if (!_shortcutHasControl)
            {
                txtShortcut.ErrorText = "Die Strg-Taste muss Teil der Tastenkombination sein.";
            }
            else if (_shortcutKey == Keys.None || IsModifierKey(_shortcutKey))
            {
                txtShortcut.ErrorText = "Bitte wählen Sie eine Tastenkombination mit einer regulären Taste.";
            }
            else
            {
                txtShortcut.ErrorText = string.Empty;
            }
        }

        /// <summary>
        /// Builds text from a stored Keys value instead of the live fields; Control|Shift|K gives
        /// "Strg + Shift + K", and Keys.None gives an empty string.
        /// </summary>
        private string GenerateShortcutDisplayText(Keys shortcutKeys)
        {
            if (shortcutKeys == Keys.None) return string.Empty;

            var parts = new System.Collections.Generic.List<string>();
            if ((shortcutKeys & Keys.Control) == Keys.Control) parts.Add("Strg");
            if ((shortcutKeys & Keys.Alt) == Keys.Alt) parts.Add("Alt");
            if ((shortcutKeys & Keys.Shift) == Keys.Shift) parts.Add("Shift");

            // Masking off the three modifier flags leaves only the key code, e.g. K from
            // Ctrl+Shift+K.
            Keys keyCode = shortcutKeys & ~(Keys.Control | Keys.Alt | Keys.Shift);

            if (keyCode != Keys.None && !IsModifierKey(keyCode))
            {
                parts.Add(GetKeyDisplayName(keyCode));
            }
            
            return string.Join(" + ", parts);
        }

        private string GetKeyDisplayName(Keys key)
        {
            // Handle numeric keys 0-9
            if (key >= Keys.D0 && key <= Keys.D9)
            {
                // D0–D9 print as "D0" to "D9"; dropping the D turns Keys.D5 into "5".
                return key.ToString().Replace("D", "");
            }
            
            // Handle numpad operators
            switch (key)
            {
                case Keys.Add:
                    return "+";
                case Keys.Subtract:
                    return "-";
                case Keys.Multiply:
                    return "*";
                case Keys.Divide:
                    return "/";
                case Keys.Decimal:
                    return ".";
            }
            
            // Handle special keys
            switch (key)
            {
                case Keys.Oemplus:
                    return "+";
                case Keys.OemMinus:
                    return "-";
                case Keys.OemOpenBrackets:
                    return "[";
                case Keys.OemCloseBrackets:
                    return "]";
                case Keys.OemSemicolon:
                    return ";";
                case Keys.OemQuotes:
                    return "'";
                case Keys.Oemcomma:
                    return ",";
                case Keys.OemPeriod:
                    return ".";
                case Keys.OemQuestion:
                    return "?";
                case Keys.Oemtilde:
                    return "~";
                case Keys.OemBackslash:
                    return "\\";
                default:
                    // Other keys use their enum name, e.g. "F5" or "K".
                    return key.ToString();
            }
        }

        private void LoadConfigValues()
        {
            txtHost.Text = AppConfig.Host;
            // Set dropdown selection based on stored value
            dropSystem.SelectByText(AppConfig.ScreeningSystem);
            if (dropSystem.SelectedIndex == -1)
            {
                dropSystem.SelectedIndex = 0; // Default to "-- Bitte wählen --"
            }
            chkAutorun.Checked = AppConfig.Autorun;
            chkClipboard.Checked = AppConfig.ClipboardMonitoring;
            chkCopyEmail.Checked = AppConfig.CopyEmailToClipboard;
            chkOcr.Checked = AppConfig.Ocr;
            chkEmailRecognition.Checked = AppConfig.EmailRecognition;
            // An empty host gets the scheme prefilled; ValidateForm still requires a port on OK.
            if (string.IsNullOrEmpty(txtHost.Text))
            {
                txtHost.Text = "https://";
            }
            // The stored value is split back into the flags and key so that KeyUp and validation
            // act on the same combination that is shown.
            if (AppConfig.ShortcutKeys != Keys.None)
            {
                _currentShortcutKeys = AppConfig.ShortcutKeys;
                _shortcutHasControl = (_currentShortcutKeys & Keys.Control) == Keys.Control;
                _shortcutHasAlt = (_currentShortcutKeys & Keys.Alt) == Keys.Alt;
                _shortcutHasShift = (_currentShortcutKeys & Keys.Shift) == Keys.Shift;
                _shortcutKey = _currentShortcutKeys & ~(Keys.Control | Keys.Alt | Keys.Shift);

                string loadedShortcutText = GenerateShortcutDisplayText(_currentShortcutKeys);
                txtShortcut.Text = loadedShortcutText;
                _lastValidShortcutText = loadedShortcutText;
            }
            // Runs after the dropdown is set so OCR visibility and the email switch position match
            // the loaded system.
            UpdateSystemDependentOptions();
            RefreshIniPathLabel();
        }

        /// <summary>
        /// The tooltips carry the full path; the label shows a version shortened to fit.
        /// </summary>
        private void RefreshIniPathLabel()
        {
            string path = AppConfig.ConfigFilePath;
            iniPathToolTip.SetToolTip(lblIniPath, path);
            iniPathToolTip.SetToolTip(lblIniPathArrow, path);
            lblIniPath.Text = FitPathToWidth(IniPathPrefix, path, lblIniPath.Width, lblIniPath.Font);
        }

        /// <summary>
        /// Tries the full text first, then keeps fewer path characters one at a time. Each step
        /// measures the text again, so cost grows with path length. For a 10-character path, keep 9
        /// gives start 5 and end 4: the first five characters, "…", then the last four. If even one
        /// kept character does not fit, only the prefix and "…" remain.
        /// </summary>
        private string FitPathToWidth(string prefix, string path, int width, System.Drawing.Font font)
        {
            // Show the full path if it fits on one line
            string full = prefix + path;
            if (System.Windows.Forms.TextRenderer.MeasureText(full, font).Width <= width)
                return full;

            // Otherwise truncate the middle with "…" so the start and the filename fit
            for (int keep = path.Length - 1; keep > 0; keep--)
            {
                int start = (keep + 1) / 2;
                int end = keep / 2;
                string candidate = prefix + path.Substring(0, start) + "…" + path.Substring(path.Length - end);
                if (System.Windows.Forms.TextRenderer.MeasureText(candidate, font).Width <= width)
                    return candidate;
            }

            return prefix + "…";
        }

        /// <summary>
        /// A new menu is built on every click, so its check mark and enabled states always reflect
        /// the current location and network availability. It opens just below the label.
        /// </summary>
        private void ShowLocationMenu()
        {
            ConfigLocation? active = AppConfig.GetActiveConfigLocation();

            var menu = new System.Windows.Forms.ContextMenuStrip();
            AddLocationMenuItem(menu, "Netzweite Konfigurationsdatei", ConfigLocation.Network, active, AppConfig.IsNetworkLocationAvailable());
            AddLocationMenuItem(menu, "Computerabhängige Konfigurationsdatei", ConfigLocation.Computer, active, true);
            AddLocationMenuItem(menu, "Benutzerabhängige Konfigurationsdatei", ConfigLocation.User, active, true);
            AddLocationMenuItem(menu, "Benutzerabhängige Konfigurationsdatei (nur dieser PC)", ConfigLocation.LocalUser, active, true);

            menu.Show(lblIniPath, new System.Drawing.Point(0, lblIniPath.Height));
        }

        private void AddLocationMenuItem(System.Windows.Forms.ContextMenuStrip menu, string text,
            ConfigLocation loc, ConfigLocation? active, bool enabled)
        {
            // Each call captures its own loc, so every item selects the location it was built for.
            var item = new System.Windows.Forms.ToolStripMenuItem(text, null, (s, e) => SelectLocation(loc));
            // When there is no active location, active is null and no item is checked.
            item.Checked = active == loc;
            item.Enabled = enabled;
            menu.Items.Add(item);
        }

        /// <summary>
        /// Picking the active location does nothing. The loop treats each enum value numerically
        /// below loc as higher priority; casting 0 to loc-1 relies on the values being contiguous
        /// from zero.
        /// </summary>
        private void SelectLocation(ConfigLocation loc)
        {
            if (AppConfig.GetActiveConfigLocation() == loc)
                return;

            // Check whether any higher-priority config files already exist. They would
            // shadow this location until they are removed, so ask the user first.
            var shadowing = new System.Collections.Generic.List<string>();
            for (int i = 0; i < (int)loc; i++)
            {
                ConfigLocation higher = (ConfigLocation)i;
                if (AppConfig.ConfigFileExistsAt(higher))
                    shadowing.Add(AppConfig.GetConfigLocationFilePath(higher));
            }

            if (shadowing.Count > 0)
            {
                string fileList = string.Join(Environment.NewLine, shadowing);
                string message = shadowing.Count == 1
                    ? "Am gewählten Speicherort wird die Konfiguration erst wirksam, wenn die folgende vorhandene, höher priorisierte Konfigurationsdatei gelöscht wird:"
                    : "Am gewählten Speicherort wird die Konfiguration erst wirksam, wenn die folgenden vorhandenen, höher priorisierten Konfigurationsdateien gelöscht werden:";
                string question = shadowing.Count == 1
                    ? "Soll diese Datei beim Speichern (OK) gelöscht werden?"
                    : "Sollen diese Dateien beim Speichern (OK) gelöscht werden?";

                var result = MessageBox.Show($"{message}\n\n{fileList}\n\n{question}",
                    "Speicherort wechseln", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                // Declining leaves the location and the label unchanged.
                if (result != DialogResult.Yes)
                    return;
            }

            // ??= records the directory only on the first switch, so Cancel returns to it after
            // any number of switches.
            _originalConfigDirectory ??= AppConfig.ConfigDirectory;
            // Takes effect at once, before OK; only Cancel puts it back.
            AppConfig.ConfigDirectory = AppConfig.GetConfigLocationDirectory(loc);
            RefreshIniPathLabel();
        }

        /// <summary>
        /// Nothing is written unless every field validates. For the shortcut, complete text saves
        /// _currentShortcutKeys, while the placeholder, empty text or partial "+ ..." text saves
        /// Keys.None. Complete text with an error never gets here, because ValidateForm rejects it.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (ValidateForm())
            {
                AppConfig.Host = txtHost.Text;
                AppConfig.ScreeningSystem = dropSystem.Text;
                AppConfig.Autorun = chkAutorun.Checked;
                AppConfig.ClipboardMonitoring = chkClipboard.Checked;
                AppConfig.CopyEmailToClipboard = chkCopyEmail.Checked;
                AppConfig.Ocr = chkOcr.Checked;
                AppConfig.EmailRecognition = chkEmailRecognition.Checked;
                
                // Save shortcut if valid
                if (string.IsNullOrEmpty(txtShortcut.ErrorText) && 
                    !string.IsNullOrEmpty(txtShortcut.Text) && 
                    txtShortcut.Text != "Tastenkombination drücken..." &&
                    !txtShortcut.Text.EndsWith("+ ..."))
                {
                    AppConfig.ShortcutKeys = _currentShortcutKeys;
                }
                else if (txtShortcut.Text == "Tastenkombination drücken..." || string.IsNullOrEmpty(txtShortcut.Text) || txtShortcut.Text.EndsWith("+ ...")) {
                    AppConfig.ShortcutKeys = Keys.None; // Clear shortcut if not fully set
                }

                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Undoes a location switch made from the menu; Escape also ends up here, since the form's
        /// CancelButton is btnCancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (_originalConfigDirectory != null)
            {
                AppConfig.ConfigDirectory = _originalConfigDirectory;
            }
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Every field is checked without stopping at the first failure, so all errors show at
        /// once.
        /// </summary>
        private bool ValidateForm()
        {
            bool isValid = true;

            // Validate hostname and port
            if (string.IsNullOrWhiteSpace(txtHost.Text))
            {
                txtHost.ErrorText = "Bitte geben Sie den Hostnamen des ObbeVia-Servers ein.";
                isValid = false;
            }
            else if (!txtHost.Text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                txtHost.ErrorText = "Der Hostname muss mit 'https://' beginnen.";
                isValid = false;
            }
            else
            {
                // Try to parse the complete URI to validate the port
                try
                {
                    var uri = new Uri(txtHost.Text);
                    if (uri.Port == -1)
                    {
                        txtHost.ErrorText = "Bitte geben Sie einen Port an (z.B. https://example.com:8109).";
                        isValid = false;
                    }
                    else if (uri.Port < 1024 || uri.Port > 65535)
                    {
                        txtHost.ErrorText = "Der Port muss zwischen 1024 und 65535 liegen.";
                        isValid = false;
                    }
                    else if (!Uri.IsWellFormedUriString(txtHost.Text, UriKind.Absolute))
                    {
                        txtHost.ErrorText = "Der Hostname ist ungültig.";
                        isValid = false;
                    }
                    else
                    {
                        txtHost.ErrorText = string.Empty; // Clear error if valid
                    }
                }
                catch (UriFormatException)
                {
                    txtHost.ErrorText = "Die eingegebene Adresse hat ein ungültiges Format.";
                    isValid = false;
                }
            }

            // Validate screening system
            if (dropSystem.Text == "-- Bitte wählen --")
            {
                dropSystem.ErrorText = "Bitte wählen Sie ein System aus.";
                isValid = false;
            }
            else if (dropSystem.Text != "MammaSoft" && dropSystem.Text != "QuadeNo")
            {
                dropSystem.ErrorText = "Das System muss entweder 'MammaSoft' oder 'QuadeNo' sein.";
                isValid = false;
            }

            // Validate shortcut if provided
            if (!string.IsNullOrEmpty(txtShortcut.Text) && 
                txtShortcut.Text != "Tastenkombination drücken..." && 
                !txtShortcut.Text.EndsWith("+ ..."))
            {
                if (!string.IsNullOrEmpty(txtShortcut.ErrorText))
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// OCR is switched on at every change of system, overriding the loaded value even when the
        /// switch stays hidden.
        /// </summary>
        private void dropSystem_SelectedIndexChanged(object? sender, EventArgs e)
        {
            UpdateSystemDependentOptions();

            // Switch OCR on whenever the selected system changes
            if (!chkOcr.Checked)
            {
                chkOcr.Checked = true;
            }
        }

        private void UpdateSystemDependentOptions()
        {
            // Relies on the item order set in InitializeComponent ("-- Bitte wählen --",
            // "MammaSoft", "QuadeNo"). Inserting or reordering items breaks this index check.
            bool showOcr = dropSystem.SelectedIndex == 2; // Index 2 = QuadeNo

            chkOcr.Visible = showOcr;
            // With OCR shown, the email switch sits below it: chkOcr.Top 191 plus height 30 gives
            // Bottom 221, plus 6 gives 227. With OCR hidden it moves up into OCR's slot at 191.
            chkEmailRecognition.Location = new System.Drawing.Point(
                chkEmailRecognition.Location.X,
                showOcr ? chkOcr.Bottom + 6 : chkOcr.Top);
        }

        /// <summary>
        /// Holds the tooltip, which is passed this container in InitializeComponent and disposed
        /// along with it.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private MMDropDown dropSystem;
        private System.Windows.Forms.Label lblHost;
        private MMTextBox txtHost;
        private System.Windows.Forms.Label lblSystem;
        private MMButton btnCancel;
        private MMButton btnOK;
        private MMSwitch chkAutorun;
        private MMSwitch chkClipboard;
        private System.Windows.Forms.Label lblShortcut;
        private MMTextBox txtShortcut;
        private MMSwitch chkCopyEmail;
        private MMSwitch chkOcr;
        private MMSwitch chkEmailRecognition;
        private System.Windows.Forms.Label lblIniPath;
        private System.Windows.Forms.Label lblIniPathArrow;
        private System.Windows.Forms.ToolTip iniPathToolTip;

        /// <summary>
        /// Disposes the container (and so the tooltip) before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls. The dropdown item order set here is the one
        /// UpdateSystemDependentOptions depends on, and btnOK's Click handler is wired here, not in
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigForm));
            dropSystem = new MMDropDown();
            lblHost = new System.Windows.Forms.Label();
            txtHost = new MMTextBox();
            lblSystem = new System.Windows.Forms.Label();
            btnCancel = new MMButton();
            btnOK = new MMButton();
            chkAutorun = new MMSwitch();
            chkClipboard = new MMSwitch();
            lblShortcut = new System.Windows.Forms.Label();
            txtShortcut = new MMTextBox();
            chkCopyEmail = new MMSwitch();
            chkOcr = new MMSwitch();
            chkEmailRecognition = new MMSwitch();
            lblIniPath = new System.Windows.Forms.Label();
            lblIniPathArrow = new System.Windows.Forms.Label();
            iniPathToolTip = new System.Windows.Forms.ToolTip(components);
            SuspendLayout();
            // 
            // dropSystem
            // 
            dropSystem.BackColor = System.Drawing.Color.White;
            dropSystem.BorderColor = System.Drawing.Color.FromArgb(200, 200, 200);
            dropSystem.Font = new System.Drawing.Font("Segoe UI", 10F);
            dropSystem.ForeColor = System.Drawing.SystemColors.ControlText;
            dropSystem.ItemsSource.AddRange(new string[] { "-- Bitte wählen --", "MammaSoft", "QuadeNo" });
            dropSystem.Location = new System.Drawing.Point(12, 105);
            dropSystem.Name = "dropSystem";
            dropSystem.SelectedIndex = 0;
            dropSystem.Size = new System.Drawing.Size(197, 50);
            dropSystem.TabIndex = 18;
            dropSystem.SelectedIndexChanged += dropSystem_SelectedIndexChanged;
            // 
            // lblHost
            // 
            lblHost.AutoSize = true;
            lblHost.Location = new System.Drawing.Point(12, 10);
            lblHost.Name = "lblHost";
            lblHost.Size = new System.Drawing.Size(310, 19);
            lblHost.TabIndex = 13;
            lblHost.Text = "Hostadresse und Port des ObbeVia-Servers";
            // 
            // txtHost
            // 
            txtHost.BackColor = System.Drawing.Color.White;
            txtHost.BorderColor = System.Drawing.Color.FromArgb(200, 200, 200);
            txtHost.Location = new System.Drawing.Point(12, 29);
            txtHost.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            txtHost.Name = "txtHost";
            txtHost.Size = new System.Drawing.Size(404, 43);
            txtHost.TabIndex = 14;
            // 
            // lblSystem
            // 
            lblSystem.AutoSize = true;
            lblSystem.Location = new System.Drawing.Point(12, 83);
            lblSystem.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            lblSystem.Name = "lblSystem";
            lblSystem.Size = new System.Drawing.Size(139, 19);
            lblSystem.TabIndex = 17;
            lblSystem.Text = "Ihr Screening-System";
            // 
            // btnCancel
            // 
            btnCancel.BackColor = System.Drawing.Color.White;
            btnCancel.Font = new System.Drawing.Font("Segoe UI", 9F);
            btnCancel.Location = new System.Drawing.Point(12, 263);
            btnCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(120, 40);
            btnCancel.TabIndex = 21;
            btnCancel.Text = "Abbrechen";
            // 
            // btnOK
            // 
            btnOK.BackColor = System.Drawing.Color.FromArgb(255, 185, 223);
            btnOK.BackColorHover = System.Drawing.Color.FromArgb(255, 115, 191);
            btnOK.Font = new System.Drawing.Font("Segoe UI", 9F);
            btnOK.Location = new System.Drawing.Point(418, 263);
            btnOK.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(120, 40);
            btnOK.TabIndex = 22;
            btnOK.Text = "OK";
            btnOK.Click += btnOK_Click;
            // 
            // chkAutorun
            // 
            chkAutorun.BackColor = System.Drawing.Color.Transparent;
            chkAutorun.ForeColorOff = System.Drawing.Color.FromArgb(128, 128, 128);
            chkAutorun.Location = new System.Drawing.Point(236, 83);
            chkAutorun.Name = "chkAutorun";
            chkAutorun.Padding = new System.Windows.Forms.Padding(3);
            chkAutorun.Size = new System.Drawing.Size(197, 30);
            chkAutorun.TabIndex = 19;
            chkAutorun.Text = "Autostart mit Windows";
            // 
            // chkClipboard
            // 
            chkClipboard.BackColor = System.Drawing.Color.Transparent;
            chkClipboard.ForeColorOff = System.Drawing.Color.FromArgb(128, 128, 128);
            chkClipboard.Location = new System.Drawing.Point(236, 119);
            chkClipboard.Name = "chkClipboard";
            chkClipboard.Padding = new System.Windows.Forms.Padding(3);
            chkClipboard.Size = new System.Drawing.Size(229, 30);
            chkClipboard.TabIndex = 20;
            chkClipboard.Text = "Zwischenablage überwachen";
            // 
            // lblShortcut
            // 
            lblShortcut.AutoSize = true;
            lblShortcut.Location = new System.Drawing.Point(12, 164);
            lblShortcut.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            lblShortcut.Name = "lblShortcut";
            lblShortcut.Size = new System.Drawing.Size(115, 19);
            lblShortcut.TabIndex = 23;
            lblShortcut.Text = "Tastatur-Shortcut";
            // 
            // txtShortcut
            // 
            txtShortcut.BackColor = System.Drawing.Color.White;
            txtShortcut.BorderColor = System.Drawing.Color.FromArgb(200, 200, 200);
            txtShortcut.Location = new System.Drawing.Point(12, 185);
            txtShortcut.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            txtShortcut.Name = "txtShortcut";
            txtShortcut.Size = new System.Drawing.Size(197, 43);
            txtShortcut.TabIndex = 24;
            // 
            // chkCopyEmail
            // 
            chkCopyEmail.BackColor = System.Drawing.Color.Transparent;
            chkCopyEmail.ForeColorOff = System.Drawing.Color.FromArgb(128, 128, 128);
            chkCopyEmail.Location = new System.Drawing.Point(236, 155);
            chkCopyEmail.Name = "chkCopyEmail";
            chkCopyEmail.Padding = new System.Windows.Forms.Padding(3);
            chkCopyEmail.Size = new System.Drawing.Size(300, 30);
            chkCopyEmail.TabIndex = 25;
            chkCopyEmail.Text = "E-Mail in Zwischenablage kopieren";
            // 
            // chkOcr
            // 
            chkOcr.BackColor = System.Drawing.Color.Transparent;
            chkOcr.ForeColorOff = System.Drawing.Color.FromArgb(128, 128, 128);
            chkOcr.Location = new System.Drawing.Point(236, 191);
            chkOcr.Name = "chkOcr";
            chkOcr.Padding = new System.Windows.Forms.Padding(3);
            chkOcr.Size = new System.Drawing.Size(237, 30);
            chkOcr.TabIndex = 26;
            chkOcr.Text = "Texterkennung für Fallnummer";
            chkOcr.Visible = false;
            // 
            // chkEmailRecognition
            // 
            chkEmailRecognition.BackColor = System.Drawing.Color.Transparent;
            chkEmailRecognition.ForeColorOff = System.Drawing.Color.FromArgb(128, 128, 128);
            chkEmailRecognition.Location = new System.Drawing.Point(236, 227);
            chkEmailRecognition.Name = "chkEmailRecognition";
            chkEmailRecognition.Padding = new System.Windows.Forms.Padding(3);
            chkEmailRecognition.Size = new System.Drawing.Size(280, 30);
            chkEmailRecognition.TabIndex = 27;
            chkEmailRecognition.Text = "E-Mail-Adresse mitlesen";
            // 
            // lblIniPath
            // 
            lblIniPath.AutoEllipsis = false;
            lblIniPath.AutoSize = false;
            lblIniPath.BackColor = System.Drawing.Color.Transparent;
            lblIniPath.Cursor = System.Windows.Forms.Cursors.Hand;
            lblIniPath.Font = new System.Drawing.Font("Segoe UI", 8F);
            lblIniPath.ForeColor = System.Drawing.Color.FromArgb(128, 128, 128);
            lblIniPath.Location = new System.Drawing.Point(12, 312);
            lblIniPath.Name = "lblIniPath";
            lblIniPath.Size = new System.Drawing.Size(506, 18);
            lblIniPath.TabIndex = 28;
            // 
            // lblIniPathArrow
            // 
            lblIniPathArrow.AutoSize = false;
            lblIniPathArrow.BackColor = System.Drawing.Color.Transparent;
            lblIniPathArrow.Cursor = System.Windows.Forms.Cursors.Hand;
            lblIniPathArrow.Font = new System.Drawing.Font("Segoe UI", 8F);
            lblIniPathArrow.ForeColor = System.Drawing.Color.FromArgb(128, 128, 128);
            lblIniPathArrow.Location = new System.Drawing.Point(518, 312);
            lblIniPathArrow.Name = "lblIniPathArrow";
            lblIniPathArrow.Size = new System.Drawing.Size(20, 18);
            lblIniPathArrow.TabIndex = 29;
            lblIniPathArrow.Text = "▾";
            lblIniPathArrow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ConfigForm
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(550, 338);
            Controls.Add(lblIniPathArrow);
            Controls.Add(lblIniPath);
            Controls.Add(chkEmailRecognition);
            Controls.Add(chkOcr);
            Controls.Add(chkCopyEmail);
            Controls.Add(txtShortcut);
            Controls.Add(lblShortcut);
            Controls.Add(chkClipboard);
            Controls.Add(chkAutorun);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Controls.Add(lblSystem);
            Controls.Add(txtHost);
            Controls.Add(lblHost);
            Controls.Add(dropSystem);
            Font = new System.Drawing.Font("Segoe UI", 10F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConfigForm";
            Text = "ObbeVia Konfiguration";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

namespace ObbeVia.Shared.SettingsComponents.Common;

/// <summary>
/// Wahl des Nutzers im <see cref="SettingsConflictDialog"/>, wenn die Einstellungen zwischenzeitlich
/// auf einem anderen PC gespeichert wurden.
/// </summary>
public enum SettingsConflictChoice
{
    /// <summary>"Trotzdem speichern": die fremden Änderungen überschreiben.</summary>
    Overwrite,

    /// <summary>"Neu laden": den Stand vom Server übernehmen, eigene Änderungen verwerfen.</summary>
    Reload,

    /// <summary>"Abbrechen": nichts speichern, nichts laden.</summary>
    Cancel
}

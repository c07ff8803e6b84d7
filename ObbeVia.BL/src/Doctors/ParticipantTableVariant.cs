using ObbeVia.BL.Common;

namespace ObbeVia.BL.Doctors
{
    /// <summary>
    /// Tabellenvariante der Teilnehmerliste.
    /// </summary>
    public enum ParticipantTableVariant
    {
        /// <summary>MammaSoft.</summary>
        MammaSoft,

        /// <summary>QuadeNo.</summary>
        QuadeNo,

        /// <summary>QuadeNo mit Gewebedichte.</summary>
        QuadeNoMitGewebedichte
    }
}

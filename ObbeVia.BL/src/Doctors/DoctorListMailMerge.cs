using ObbeVia.BL.Common;
using Syncfusion.DocIO.DLS;

namespace ObbeVia.BL.Doctors
{
    /// <summary>
    /// Mail merge orchestration for doctor list templates (per-Arzt PDF).
    /// </summary>
    public static class DoctorListMailMerge
    {
        public const string ParticipantsGroupName = "Teilnehmerinnen";

        /// <summary>Document-order start field of the Teilnehmerinnen table region.</summary>
        public const string ParticipantsRegionStart = "TableStart:Teilnehmerinnen";

        public const string BrokenRegionMessage =
            "Die Teilnehmerinnen-Tabelle der Listen-PDF-Vorlage ist unvollständig: Zum Seriendruckfeld «TableStart:Teilnehmerinnen» " +
            "fehlt das passende «TableEnd:Teilnehmerinnen». Bitte öffnen Sie die Vorlage im Editor und fügen Sie die Teilnehmerinnen-Tabelle neu ein.";

        /// <summary>
        /// True for a doctor-list template. Detection: the document contains the
        /// list-specific Teilnehmerinnen TableStart field.
        /// </summary>
        public static bool IsListTemplate(WordDocument doc)
        {
            return doc != null
                   && AerzteGroupMarkers.FindMergeField(doc, ParticipantsRegionStart) != null;
        }

        /// <summary>
        /// Validates that a list template's Teilnehmerinnen region is registered
        /// as a merge group. Returns a German error message, or null when the
        /// region is intact or when the document is not a list template.
        /// </summary>
        public static string? ValidateParticipantRegion(WordDocument? doc)
        {
            if (doc == null || !IsListTemplate(doc))
                return null;

            // The table region counts as intact only when DocIO reports a merge group by this
            // name; a TableStart without its TableEnd is not registered as a group.
            var groupNames = doc.MailMerge.GetMergeGroupNames();
            bool nestedGroupMerge =
                groupNames.Any(name => string.Equals(name, ParticipantsGroupName, StringComparison.OrdinalIgnoreCase));

            return nestedGroupMerge ? null : BrokenRegionMessage;
        }

        /// <summary>
        /// Renders the participant group and conditional lines for one doctor.
        /// </summary>
        public static void MergeSingleDoctor<TDoctor, TParticipant>(
            WordDocument doc,
            TDoctor doctor,
            IEnumerable<TParticipant> participants)
        {
            ArgumentNullException.ThrowIfNull(doc);

            var failure = ValidateParticipantRegion(doc);
            if (failure != null)
                throw new InvalidOperationException(failure);

            // Group markers are stripped before merging, after validation has passed.
            AerzteGroupMarkers.Remove(doc);

            // A List argument is used as given, any other sequence is copied once, and null
            // becomes an empty list, so the participant table is merged with no rows.
            var rows = participants as List<TParticipant> ?? participants?.ToList() ?? new List<TParticipant>();

            MailMergeGuard.Run(() =>
            {
                // Only list templates get the group merge; other templates receive just the
                // single-doctor field merge.
                if (IsListTemplate(doc))
                {
                    // The participant group is merged before the doctor fields.
                    doc.MailMerge.ExecuteGroup(
                        new MailMergeDataTable(ParticipantsGroupName, rows));
                }
                // The doctor is wrapped in a one-element list so the plain merge runs exactly once
                // for this doctor.
                doc.MailMerge.Execute(new List<TDoctor> { doctor });
            });

            // Conditional fields are updated only after both merges, so they see the merged
            // values.
            ConditionalFields.UpdateAfterMerge(doc);
        }
    }
}

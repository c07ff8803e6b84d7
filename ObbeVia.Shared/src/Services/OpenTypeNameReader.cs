using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ObbeVia.Shared.Services
{
    /// <summary>
    /// Names read from one font face's name table.
    /// </summary>
    internal sealed class FaceNames
    {
        /// <summary>
        /// English Typographic Family (ID 16) else English Font Family (ID 1)
        /// else the first Font Family record. <see cref="LookupNames"/>
        /// keeps every name, so specific weights still select specific files.
        /// </summary>
        public string DisplayFamily { get; set; }

        /// <summary>
        /// Holds name IDs 1 and 16. Non-regular faces combine these with their subfamily to build
        /// extra lookup names.
        /// </summary>
        public HashSet<string> FamilyNames { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Family, Typographic family and full names, plus family + style combinations of non-regular faces: all resolve to this file.</summary>
        public HashSet<string> LookupNames { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public bool IsRegular { get; set; }
    }

    /// <summary>
    /// Reads the name table (Unicode and Windows / UTF-16BE, falling back to
    /// Mac Roman) from TrueType, OpenType-CFF and collection (TTC) files.
    /// 
    /// Font families win over font file names on the dropdown: the list shows what
    /// the user expects, and the same mapping is used when embedding a chosen
    /// family, so the picked weight matches the label. Files without a name table
    /// are skipped by the catalog.
    /// </summary>
    internal static class OpenTypeNameReader
    {
        private const uint TagTtcf = 0x74746366; // 'ttcf'
        private const uint TagOtto = 0x4F54544F; // 'OTTO'
        private const uint TagTrue = 0x00010000; // TrueType sfnt version 1.0
        private const uint TagName = 0x6E616D65; // 'name'

        private const ushort PlatformUnicode = 0;
        private const ushort PlatformMac = 1;
        private const ushort PlatformWindows = 3;

        // Windows language id for en-US.
        private const ushort LanguageEnUs = 0x0409;

        // Guards against a hostile offset turning one read into a 2 GB allocation.
        private const int MaxNameTableSize = 256 * 1024;

        private static readonly string[] RegularStyleNames = { "Regular", "Normal", "Standard", "Book" };

        public static List<FaceNames> ReadFaces(string path)
        {
            var faces = new List<FaceNames>();

            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            // The first 12 bytes cover both headers: a TTC header (tag, version, numFonts) or an
            // sfnt directory header.
            var header = ReadAt(stream, 0, 12);
            if (header is null)
            {
                return faces;
            }

            var tag = ReadUInt32(header, 0);

            if (tag == TagTtcf)
            {
                uint fontCount = ReadUInt32(header, 8);
                // A count of 256 is the limit, so the offset read is at most 1024 bytes. Anything
                // larger is treated as corrupt.
                if (fontCount > 256 || fontCount == 0)
                {
                    return faces;
                }

                var offsets = ReadAt(stream, 12, (int)fontCount * 4);
                if (offsets is null)
                {
                    return faces;
                }

                for (int i = 0; i < (int)fontCount; i++)
                {
                    // Faces that fail to parse are skipped, so a collection can yield fewer faces
                    // than fontCount.
                    var face = ReadFace(stream, ReadUInt32(offsets, i * 4));
                    if (face is not null)
                    {
                        faces.Add(face);
                    }
                }
            }
            else if (tag == TagTrue || tag == TagOtto)
            {
                var face = ReadFace(stream, 0);
                if (face is not null)
                {
                    faces.Add(face);
                }
            }

            return faces;
        }

        /// <param name="faceOffset">Offset of this font's table directory within the file (0 for non-collection files).</param>
        private static FaceNames ReadFace(FileStream stream, uint faceOffset)
        {
            // Table directory: sfnt version (4) + numTables (2) + searchRange..rangeShift (6)
            var directoryHeader = ReadAt(stream, faceOffset, 12);
            if (directoryHeader is null || (ReadUInt32(directoryHeader, 0) != TagTrue && ReadUInt32(directoryHeader, 0) != TagOtto))
            {
                return null;
            }

            int tableCount = ReadUInt16(directoryHeader, 4);
            // Each table record takes 16 bytes: tag, checksum, offset, length. tableCount is a
            // 16-bit value, so the read is at most about 1 MB.
            var records = ReadAt(stream, faceOffset + 12, tableCount * 16);
            if (records is null)
            {
                return null;
            }

            for (int i = 0; i < tableCount; i++)
            {
                int baseIndex = i * 16;
                if (ReadUInt32(records, baseIndex) != TagName)
                {
                    continue;
                }

                uint tableOffset = ReadUInt32(records, baseIndex + 8);
                uint tableLength = ReadUInt32(records, baseIndex + 12);

                // 6 bytes is the minimum name table header: format, count and stringOffset.
                if (tableLength < 6 || tableLength > (uint)MaxNameTableSize)
                {
                    return null;
                }

                var table = ReadAt(stream, (long)tableOffset, (int)tableLength);
                // Only the first 'name' record is used, and a table that cannot be read returns
                // null without looking at the other records.
                return table is null ? null : ReadNameTable(table);
            }

            return null;
        }

        private static FaceNames ReadNameTable(byte[] table)
        {
            int recordCount = ReadUInt16(table, 2);
            int stringsOffset = ReadUInt16(table, 4);

            // The check covers only the record array; each string's bounds are checked later in
            // ReadNameString.
            if (6 + recordCount * 12 > table.Length)
            {
                return null;
            }

            var names = new FaceNames();

            string familyEnglish = null;      // ID 1, English record
            string typographicEnglish = null; // ID 16, English record
            string familyFirst = null;        // ID 1, first record of any language
            string subfamilyEnglish = null;   // ID 2, English record
            string typographicSubfamilyEnglish = null;  // ID 17, English record
            string subfamilyFirst = null;     // ID 2, first record of any language

            // Mac records are only read when the font has no Unicode or Windows
            // family record.
            var hasUnicodeFamily = false;
            // This pre-scan stops at the first Unicode or Windows record with ID 1 or 16. That
            // decides up front whether Mac records are ignored.
            for (int i = 0; i < recordCount && !hasUnicodeFamily; i++)
            {
                int recordOffset = 6 + i * 12;
                int platform = ReadUInt16(table, recordOffset);
                int nameId = ReadUInt16(table, recordOffset + 6);
                hasUnicodeFamily = (platform == PlatformUnicode || platform == PlatformWindows)
                                   && (nameId == 1 || nameId == 16);
            }

            for (int i = 0; i < recordCount; i++)
            {
                int recordOffset = 6 + i * 12;

                int nameId = ReadUInt16(table, recordOffset + 6);
                if (nameId != 1 && nameId != 2 && nameId != 4 && nameId != 16 && nameId != 17)
                {
                    continue;
                }

                int platform = ReadUInt16(table, recordOffset);
                if (platform == PlatformMac && hasUnicodeFamily)
                {
                    continue;
                }

                int encoding = ReadUInt16(table, recordOffset + 2);
                int language = ReadUInt16(table, recordOffset + 4);
                int length = ReadUInt16(table, recordOffset + 8);
                // stringsOffset is relative to the table start, and each record's offset is
                // relative to stringsOffset.
                int offset = stringsOffset + ReadUInt16(table, recordOffset + 10);
                var value = ReadNameString(table, offset, length, platform, encoding);
                if (string.IsNullOrWhiteSpace(value))
                {
                    continue;
                }

                value = value.Trim();

                // English: en-US on Windows, language 0 on the other platforms.
                var isEnglish = platform == PlatformWindows ? language == LanguageEnUs : language == 0;

                switch (nameId)
                {
                    case 1:
                        names.FamilyNames.Add(value);
                        names.LookupNames.Add(value);
                        if (isEnglish && familyEnglish is null)
                        {
                            familyEnglish = value;
                        }
                        familyFirst ??= value;
                        break;
                    case 2:
                        if (isEnglish && subfamilyEnglish is null)
                        {
                            subfamilyEnglish = value;
                        }
                        subfamilyFirst ??= value;
                        break;
                    case 4:
                        // Full name (e.g. "Source Sans Variable Light").
                        names.LookupNames.Add(value);
                        break;
                    case 16:
                        names.FamilyNames.Add(value);
                        names.LookupNames.Add(value);
                        if (isEnglish && typographicEnglish is null)
                        {
                            typographicEnglish = value;
                        }
                        break;
                    case 17:
                        // Typographic Subfamily.
                        if (isEnglish && typographicSubfamilyEnglish is null)
                        {
                            typographicSubfamilyEnglish = value;
                        }
                        break;
                }
            }

            if (names.FamilyNames.Count == 0)
            {
                return null;
            }

            // ID 16 is preferred so that weights split into separate families share one dropdown
            // entry.
            names.DisplayFamily = typographicEnglish ?? familyEnglish ?? familyFirst;

            // ID 17 takes priority over ID 2; for fonts without it, ID 2 remains
            // the source.
            var subfamily = typographicSubfamilyEnglish ?? subfamilyEnglish ?? subfamilyFirst;
            // A missing subfamily counts as regular, so such faces can claim names over
            // non-regular files.
            names.IsRegular = string.IsNullOrEmpty(subfamily)
                              || Array.Exists(RegularStyleNames, s => s.Equals(subfamily, StringComparison.OrdinalIgnoreCase));

            if (!names.IsRegular && !string.IsNullOrEmpty(subfamily))
            {
                // "Source Sans Variable Light": family + subfamily combinations resolve too.
                foreach (var family in new List<string>(names.FamilyNames))
                {
                    names.LookupNames.Add(family + " " + subfamily);
                }
            }

            return names;
        }

        /// <summary>
        /// Decodes a name record: UTF-16BE for Unicode records and Windows
        /// symbol, BMP and full-repertoire records, Latin-1 for Mac Roman;
        /// null for other encodings or a record outside the table.
        /// </summary>
        private static string ReadNameString(byte[] table, int offset, int length, int platform, int encoding)
        {
            if (length <= 0 || offset < 0 || offset + length > table.Length)
            {
                return null;
            }

            return platform switch
            {
                PlatformWindows when encoding is 0 or 1 or 10 => Encoding.BigEndianUnicode.GetString(table, offset, length),
                PlatformMac when encoding == 0 => Encoding.Latin1.GetString(table, offset, length),
                PlatformUnicode => Encoding.BigEndianUnicode.GetString(table, offset, length),
                _ => null,
            };
        }

        private static byte[] ReadAt(FileStream stream, long offset, int count)
        {
            // The bounds check runs before any allocation, so an offset from the file can never
            // read past its end.
            if (count <= 0 || offset < 0 || offset + count > stream.Length)
            {
                return null;
            }

            stream.Position = offset;
            var buffer = new byte[count];
            int read = stream.ReadAtLeast(buffer, count, throwOnEndOfStream: false);
            // ReadAtLeast may return fewer bytes if the file shrinks after the length check; that
            // case is then treated as unreadable.
            return read >= count ? buffer : null;
        }

        private static uint ReadUInt32(byte[] data, int offset) =>
            (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);

        private static ushort ReadUInt16(byte[] data, int offset) =>
            (ushort)(data[offset] << 8 | data[offset + 1]);
    }
}

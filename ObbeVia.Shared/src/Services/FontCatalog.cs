using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ObbeVia.Shared.Services
{
    /// <summary>
    /// Font catalog for the document editor.
    /// 
    /// System fonts: installed font files are scanned once; Typographic family
    /// names (per the OpenType name table) label the dropdown,
    /// so "Myriad Pro" is listed instead of "Myriad Pro Light Condensed".
    /// 
    /// Font sources: a chosen font's file is embedded whole as a data: URI CSS
    /// source. Collections (.ttc) and files beyond MaxCustomFontFileSize are
    /// not embedded.
    /// Index and CSS are cached statically, so the cache spans every component
    /// that reads it.
    /// </summary>
    public static class FontCatalog
    {
        // Files larger than this (8 MB in base64 is ~11 MB in a CSS string) are
        // not embedded.
        private const long MaxCustomFontFileSize = 8L * 1024 * 1024;

        // Font families always offered in the dropdown, installed or not.
        private static readonly string[] SyncfusionDefaultFonts =
        {
            "Algerian", "Arial", "Calibri", "Cambria", "Cambria Math", "Candara",
            "Courier New", "Georgia", "Impact", "Segoe Print", "Segoe Script",
            "Segoe UI", "Symbol", "Times New Roman", "Verdana", "Wingdings"
        };

        /// <summary>
        /// The font scan runs exactly once, the first time any caller touches the index. If
        /// BuildIndex throws, Lazy caches that exception and rethrows it on every later access.
        /// </summary>
        private static readonly Lazy<FontIndex> _index =
            new Lazy<FontIndex>(BuildIndex, LazyThreadSafetyMode.ExecutionAndPublication);

        /// <summary>
        /// Built CSS data-URIs per font file. The index maps several names to one
        /// file, and the source is requested per family on every re-render, so
        /// caching avoids re-reading and re-encoding a font on each dropdown open.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _sourceCache =
            new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Dropdown list: system font families, the editor's own defaults and any
        /// extra names (e.g. already registered fonts) merged and sorted.
        /// </summary>
        public static string[] GetFontFamilies(IEnumerable<string> additionalNames = null)
        {
            // This set uses a current-culture, case-insensitive comparer, so entries that differ
            // only in case collapse into one.
            var names = new SortedSet<string>(_index.Value.DisplayFamilies, StringComparer.CurrentCultureIgnoreCase);

            foreach (var name in SyncfusionDefaultFonts)
            {
                names.Add(name);
            }

            if (additionalNames is not null)
            {
                foreach (var name in additionalNames)
                {
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        names.Add(name.Trim());
                    }
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Builds the CSS font source (a data: URI) for one font name from the
        /// index. False when the name is unknown, not embeddable or unreadable.
        /// </summary>
        public static bool TryGetFontSource(string fontName, out string cssSource)
        {
            cssSource = null;
            if (string.IsNullOrWhiteSpace(fontName))
            {
                return false;
            }

            var key = fontName.Trim();
            // Names are resolved through ByName, which is case-insensitive. A family that only
            // appears in the dropdown, such as a .ttc or an oversized file, is not found here.
            if (!_index.Value.ByName.TryGetValue(key, out var file))
            {
                return false;
            }

            // The cache is keyed by file path, so all names pointing to one file share one encoded
            // string. GetOrAdd may run the factory more than once when called concurrently, but
            // only one result is stored.
            var built = _sourceCache.GetOrAdd(file.Path, path =>
            {
                try
                {
                    return BuildCssSource(File.ReadAllBytes(path), path.EndsWith(".otf", StringComparison.OrdinalIgnoreCase));
                }
                catch (IOException)
                {
                    // A read failure is cached as an empty string, so the file is not retried for
                    // the rest of the process.
                    return string.Empty;
                }
                catch (UnauthorizedAccessException)
                {
                    return string.Empty;
                }
            });

            if (built.Length == 0)
            {
                return false;
            }

            cssSource = built;
            return true;
        }

        /// <summary>
        /// data:-URI source for a font file's bytes; the format hint comes from the
        /// file's own magic bytes (OTTO = CFF glyph data) or the .otf extension,
        /// otherwise TrueType.
        /// </summary>
        internal static string BuildCssSource(byte[] fontData, bool isOpenType)
        {
            // The bytes decide the format if they start with OTTO; otherwise the .otf extension
            // does. For example, a .ttf file whose first bytes are OTTO is labelled opentype.
            var isOtto = fontData.Length >= 4
                         && fontData[0] == (byte)'O' && fontData[1] == (byte)'T'
                         && fontData[2] == (byte)'T' && fontData[3] == (byte)'O';

            var format = isOtto || isOpenType ? "opentype" : "truetype";
            var mime = isOtto || isOpenType ? "font/otf" : "font/ttf";

            return $"url('data:{mime};base64,{Convert.ToBase64String(fontData)}') format('{format}')";
        }

        // ------------------------------------------------------------------
        // Font index
        // ------------------------------------------------------------------

        private static FontIndex BuildIndex()
        {
            var index = new FontIndex();

            // Parallel: the per-file parsing is independent.
            Parallel.ForEach(GetFontFiles(), file =>
            {
                try { AddFontFile(index, file); }
                catch { /* unreadable or corrupt font: skip */ }
            });

            return index;
        }

        /// <summary>
        /// Files in every system font directory, matching by extension only.
        /// </summary>
        private static IEnumerable<FileInfo> GetFontFiles()
        {
            foreach (var directory in GetFontDirectories())
            {
                FileInfo[] files;
                try
                {
                    // GetFiles is not recursive: only files directly in each font folder are
                    // found.
                    files = new DirectoryInfo(directory).GetFiles();
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }

                foreach (var file in files)
                {
                    if (file.Extension.Equals(".ttf", StringComparison.OrdinalIgnoreCase)
                        || file.Extension.Equals(".otf", StringComparison.OrdinalIgnoreCase)
                        || file.Extension.Equals(".ttc", StringComparison.OrdinalIgnoreCase))
                    {
                        yield return file;
                    }
                }
            }
        }

        private static IEnumerable<string> GetFontDirectories()
        {
            // The second folder holds fonts installed for the current user only.
            var candidates = new List<string>
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts")
            };

            return candidates
                .Where(d => !string.IsNullOrEmpty(d) && Directory.Exists(d))
                .Distinct();
        }

        private static void AddFontFile(FontIndex index, FileInfo fontFile)
        {
            var faces = OpenTypeNameReader.ReadFaces(fontFile.FullName);
            if (faces.Count == 0)
            {
                return;
            }

            // Collections (.ttc) and files over the size limit are listed in the
            // dropdown but not embedded.
            var embeddable = !fontFile.Extension.Equals(".ttc", StringComparison.OrdinalIgnoreCase)
                             && fontFile.Length <= MaxCustomFontFileSize;

            // Shared across worker threads; only the font-file open/parse is worth
            // parallelising to begin with, so the lock is uncontended in practice.
            lock (index)
            {
                foreach (var face in faces)
                {
                    // Names beginning with '@' are skipped; these are vertical-writing variants of
                    // a family.
                    if (!string.IsNullOrEmpty(face.DisplayFamily) && !face.DisplayFamily.StartsWith('@'))
                    {
                        index.DisplayFamilies.Add(face.DisplayFamily);
                    }

                    if (!embeddable)
                    {
                        continue;
                    }

                    // One FontFile instance is created per face, but Path is the same for every
                    // face in a file.
                    var file = new FontFile { Path = fontFile.FullName, IsRegular = face.IsRegular };
                    foreach (var name in face.LookupNames)
                    {
                        // The first file wins a name, unless a regular face claims
                        // it from a non-regular one, so the regular weight is the default.
                        if (!index.ByName.TryGetValue(name, out var existing) || (face.IsRegular && !existing.IsRegular))
                        {
                            index.ByName[name] = file;
                        }
                    }
                }
            }
        }

        private sealed class FontIndex
        {
            /// <summary>Display family names for the dropdown (Typographic family preferred).</summary>
            public SortedSet<string> DisplayFamilies { get; } = new SortedSet<string>(StringComparer.CurrentCultureIgnoreCase);

            /// <summary>Lookup names (family, Typographic family, full name, family + style) -> font file.</summary>
            public Dictionary<string, FontFile> ByName { get; } = new Dictionary<string, FontFile>(StringComparer.OrdinalIgnoreCase);
        }

        private sealed class FontFile
        {
            public required string Path { get; init; }

            public required bool IsRegular { get; init; }
        }
    }
}

using System.Text;

namespace ObbeVia.BO
{
    // A CSV file as plain string grids. The first record becomes the header, every following record becomes a row.
    // MaxColumnCount is the width of the widest record. Encoding is the encoding the file was decoded with.
    public sealed class RawCsvDocument
    {
        /// <summary>
        /// Empty when the file holds no record. Rows may be shorter or longer than the header.
        /// </summary>
        public string[] Header { get; init; } = Array.Empty<string>();
        public List<string[]> Rows { get; init; } = new List<string[]>();
        public int MaxColumnCount { get; init; }
        public Encoding Encoding { get; init; } = Encoding.UTF8;
    }
}

namespace ObbeVia.BO.Validators.Csv;

/// <summary>
/// Simple <see cref="ICsvRow"/> over an already parsed array of field values.
/// Missing columns are returned as empty strings.
/// </summary>
public sealed class StringArrayCsvRow : ICsvRow
{
	private readonly IReadOnlyList<string> _fields;

	public StringArrayCsvRow(IReadOnlyList<string> fields)
	{
		// Null input is treated as a row with zero columns.
		_fields = fields ?? Array.Empty<string>();
	}

	/// <summary>
	/// Out-of-range indexes, including negative ones, and null fields read as empty, so validators
	/// never need bounds checks.
	/// </summary>
	public string Get(int col) =>
		col < 0 || col >= _fields.Count ? string.Empty : _fields[col] ?? string.Empty;

	public int ColumnCount => _fields.Count;
}

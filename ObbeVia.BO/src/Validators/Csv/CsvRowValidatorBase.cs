/*
 * Base FluentValidation validator that checks one CSV row, together with its header, held in a
 * CsvRowValidationContext. Subclass constructors call the protected helpers to register rules.
 * Each helper adds a Custom rule on the whole context and reports failures under the file, row or
 * per-column cell keys of CsvRowValidationContext. Columns are found by header name, ignoring
 * case, and cell rules for an absent column add nothing, so a missing column is reported only
 * where RequireColumns is registered. The base constructor registers the numeric-entity scan
 * before any subclass rule.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using FluentValidation.Results;
using ObbeVia.BO.Common;

namespace ObbeVia.BO.Validators.Csv;

/// <summary>
/// Validator for rows of a CSV file.
/// </summary>
public abstract class CsvRowValidatorBase : AbstractValidator<CsvRowValidationContext>
{
	/// <summary>
	/// Exactly five digits and nothing else: 01234 passes, while 1234 and 12345-6 fail.
	/// </summary>
	protected const string Plz5DigitsPattern = @"^\d{5}$";
	protected const string DateDdMmYyyyPattern = @"^\d{2}\.\d{2}\.\d{4}$";
	/// <summary>
	/// Checks date shape only, with optional H:MM or HH:MM:SS after whitespace: 01.02.2024 9:05
	/// passes. The calendar value is not checked, so 31.02.2024 passes too.
	/// </summary>
	protected const string DateDdMmYyyyOptionalTimePattern = @"^\d{2}\.\d{2}\.\d{4}(\s+\d{1,2}:\d{2}(:\d{2})?)?$";

	protected static readonly string[] BiradsValues = ["1", "2", "3", "4a", "4b", "5"];

	protected CsvRowValidatorBase()
	{
		ForbidNumericEntities();
	}

	/// <summary>
	/// Linear scan using OrdinalIgnoreCase; with duplicate header names the first index wins, and
	/// -1 means the column was not found.
	/// </summary>
	protected static int IndexOf(IReadOnlyList<string> header, string columnName)
	{
		for (var c = 0; c < header.Count; c++)
		{
			if (string.Equals(header[c], columnName, StringComparison.OrdinalIgnoreCase))
			{
				return c;
			}
		}
		return -1;
	}

	protected void RequireColumns(IEnumerable<string> requiredColumns)
	{
		var required = requiredColumns.ToList();
		RuleFor(ctx => ctx).Custom((ctx, context) =>
		{
			foreach (var name in required.Where(name => IndexOf(ctx.Header, name) < 0))
			{
				context.AddFailure(new ValidationFailure(
					CsvRowValidationContext.FileErrorKey,
					$"Erwartete Spalte \"{name}\" fehlt oder ist anders benannt."));
			}
		});
	}

	protected void ColumnCountMatchesHeader()
	{
		RuleFor(ctx => ctx).Custom((ctx, context) =>
		{
			// An empty header turns this check off, so rows are compared only when a header
			// exists.
			if (ctx.Header.Count > 0 && ctx.Row.ColumnCount != ctx.Header.Count)
			{
				context.AddFailure(new ValidationFailure(
					CsvRowValidationContext.RowErrorKey,
					$"Die Zeile hat {ctx.Row.ColumnCount} Spalten, erwartet werden {ctx.Header.Count}."));
			}
		});
	}

	protected void RuleForCell(string columnName, Func<string, bool> isValid, string message)
	{
		RuleFor(ctx => ctx).Custom((ctx, context) =>
		{
			var columnIndex = IndexOf(ctx.Header, columnName);
			// For an absent column the rule passes silently.
			if (columnIndex < 0)
			{
				return;
			}
			var value = ctx.Row.Get(columnIndex);
			if (!isValid(value))
			{
				context.AddFailure(new ValidationFailure(CsvRowValidationContext.CellErrorKey(columnIndex), message)
				{
					AttemptedValue = value
				});
			}
		});
	}

	protected void NotEmpty(string columnName, string? message = null)
	{
		RuleForCell(columnName, v => !string.IsNullOrWhiteSpace(v), message ?? $"Das Feld \"{columnName}\" darf nicht leer sein.");
	}

	protected void Plz5Digits(string columnName, string? message = null)
	{
		// Empty or whitespace passes; other values are not trimmed, so " 12345" fails.
		RuleForCell(columnName, v => string.IsNullOrWhiteSpace(v) || Regex.IsMatch(v, Plz5DigitsPattern),
			message ?? $"\"{columnName}\" muss eine 5-stellige Postleitzahl sein.");
	}

	protected void DateDdMmYyyy(string columnName, string? message = null)
	{
		RuleForCell(columnName, v => string.IsNullOrWhiteSpace(v) || Regex.IsMatch(v, DateDdMmYyyyPattern),
			message ?? $"\"{columnName}\" muss ein Datum im Format TT.MM.JJJJ sein.");
	}

	protected void DateDdMmYyyyOptionalTime(string columnName, string? message = null)
	{
		RuleForCell(columnName, v => string.IsNullOrWhiteSpace(v) || Regex.IsMatch(v, DateDdMmYyyyOptionalTimePattern),
			message ?? $"\"{columnName}\" muss ein Datum im Format TT.MM.JJJJ (optional mit Uhrzeit) sein.");
	}

	protected void BiradsOrEmpty(string columnName, string? message = null)
	{
		// Trimmed and case-insensitive, so " 4A " is accepted.
		RuleForCell(columnName, v => string.IsNullOrWhiteSpace(v) || BiradsValues.Contains(v.Trim(), StringComparer.OrdinalIgnoreCase),
			message ?? $"\"{columnName}\" muss leer sein oder einen BI-RADS-Wert (1, 2, 3, 4a, 4b, 5) enthalten.");
	}

	protected void OneOfOrEmpty(string columnName, string[] allowed, string? message = null)
	{
		RuleForCell(columnName, v => string.IsNullOrWhiteSpace(v) || allowed.Contains(v.Trim(), StringComparer.OrdinalIgnoreCase),
			message ?? $"\"{columnName}\" muss leer sein oder einen der Werte {string.Join(", ", allowed)} enthalten.");
	}

	protected void ForbidNumericEntities()
	{
		RuleFor(ctx => ctx).Custom((ctx, context) =>
		{
			// Taking the larger count also scans surplus cells of long rows; for example, header
			// 10 and row 12 checks 12 cells, with one failure per matching cell.
			var columnCount = Math.Max(ctx.Header.Count, ctx.Row.ColumnCount);
			for (var i = 0; i < columnCount; i++)
			{
				var value = ctx.Row.Get(i);
				if (CsvNumericEntity.Contains(value))
				{
					context.AddFailure(new ValidationFailure(CsvRowValidationContext.CellErrorKey(i),
						"Ungültiges Sonderzeichen im Format &#0000; gefunden. Bitte ersetzen (z. B. über Suchen/Ersetzen).")
					{
						AttemptedValue = value
					});
				}
			}
		});
	}

	protected void OptionalRegex(string columnName, string pattern, string message)
	{
		RuleForCell(columnName, v =>
		{
			// Only null or empty values skip the check; whitespace-only text is still matched
			// against the pattern.
			if (string.IsNullOrEmpty(v))
			{
				return true;
			}
			// Any exception from Regex, such as one from an unparsable pattern, makes the cell
			// count as valid.
			try
			{
				return Regex.IsMatch(v, pattern);
			}
			catch
			{
				return true;
			}
		}, message);
	}
}

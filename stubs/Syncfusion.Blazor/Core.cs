// Stand-in for Syncfusion Blazor (core and data types), written for this project: service
// registration, localizer interface, DataManager/DataAdaptor and in-memory data operations.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Syncfusion.Blazor.Data;

namespace Syncfusion.Blazor
{
    public static class SyncfusionBlazorServiceExtensions
    {
        /// <summary>Registers the services of the components (the dialog service).</summary>
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
        {
            services.TryAddScoped<Popups.SfDialogService>();
            return services;
        }
    }

    /// <summary>Gives the components their texts; the stand-ins use their own German texts and do not ask it.</summary>
    public interface ISyncfusionStringLocalizer
    {
        string GetText(string key);
        ResourceManager ResourceManager { get; }
    }

    /// <summary>
    /// This stub has only two adaptors. Syncfusion's Adaptors enum also lists URL, OData and Web
    /// API adaptors, among others.
    /// </summary>
    public enum Adaptors { BlazorAdaptor, CustomAdaptor }

    /// <summary>Base of the data manager component; handed to <see cref="DataAdaptor.UpdateAsync"/>.</summary>
    public abstract class DataManager : ComponentBase
    {
        /// <summary>
        /// Adaptor is never read in this stub: GetAdaptor uses AdaptorInstance whatever this holds.
        /// In Syncfusion it chooses how the data manager reaches its data.
        /// </summary>
        [Parameter] public Adaptors Adaptor { get; set; }
        /// <summary>The adaptor: a <see cref="DataAdaptor"/> instance or its type (created from DI).</summary>
        [Parameter] public object? AdaptorInstance { get; set; }
        [Inject] private IServiceProvider Services { get; set; } = default!;
        private DataAdaptor? _adaptor;
        private object? _adaptorSource;

        public DataAdaptor? GetAdaptor()
        {
            if (!ReferenceEquals(_adaptorSource, AdaptorInstance))
            {
                _adaptorSource = AdaptorInstance;
                _adaptor = AdaptorInstance switch
                {
                    DataAdaptor a => a,
                    Type t => (DataAdaptor)ActivatorUtilities.GetServiceOrCreateInstance(Services, t),
                    _ => null,
                };
            }
            return _adaptor;
        }
    }

    /// <summary>Custom data source of a grid: ReadAsync answers every read, UpdateAsync every saved edit.</summary>
    public abstract class DataAdaptor
    {
        public virtual Task<object> ReadAsync(DataManagerRequest dataManagerRequest, string? key = null)
            => Task.FromResult<object>(Array.Empty<object>());

        public virtual Task<object> UpdateAsync(DataManager dataManager, object data, string keyField, string key)
            => Task.FromResult(data);
    }

    /// <summary>What the grid asks for: paging (Take 0 = all), sorting, searching, filtering.</summary>
    public class DataManagerRequest
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool RequiresCounts { get; set; }
        public List<Sort>? Sorted { get; set; }
        public List<SearchFilter>? Search { get; set; }
        public List<WhereFilter>? Where { get; set; }
    }

    /// <summary>In-memory searching, sorting, filtering and paging over property paths ("Address.City").</summary>
    public static class DataOperations
    {
        /// <summary>
        /// The search ignores SearchFilter.Operator and always tests for a substring, unlike
        /// Syncfusion, which applies the given operator, such as startswith.
        /// </summary>
        public static IEnumerable<T> PerformSearching<T>(IEnumerable<T> dataSource, List<SearchFilter> searchFilter)
        {
            foreach (var filter in searchFilter)
            {
                if (string.IsNullOrEmpty(filter.Key)) continue;
                var f = filter;
                dataSource = dataSource.Where(item => item is not null &&
                    (f.Fields is { Count: > 0 } ? f.Fields : PropertyPath.AllNames(item.GetType()))
                    .Any(field => PropertyPath.Text(item, field)?.Contains(f.Key, f.IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture) == true));
            }
            return dataSource.ToList();
        }

        public static IEnumerable<T> PerformSorting<T>(IEnumerable<T> dataSource, List<Sort> sortedColumns)
        {
            IOrderedEnumerable<T>? ordered = null;
            foreach (var sort in sortedColumns)
            {
                var s = sort;
                Func<T, object?> key = item => item is null ? null : PropertyPath.Get(item, s.Name);
                bool desc = string.Equals(s.Direction, "descending", StringComparison.OrdinalIgnoreCase);
                ordered = ordered is null
                    ? (desc ? dataSource.OrderByDescending(key, ValueComparer.Instance) : dataSource.OrderBy(key, ValueComparer.Instance))
                    : (desc ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }
            return ordered?.ToList() ?? dataSource;
        }

        /// <summary>Keeps the items matching the predicates; <paramref name="condition"/> "or" joins them with or, anything else with and.</summary>
        public static IEnumerable<T> PerformFiltering<T>(IEnumerable<T> dataSource, List<WhereFilter> whereFilter, string? condition)
        {
            bool any = string.Equals(condition, "or", StringComparison.OrdinalIgnoreCase);
            return dataSource.Where(item => item is not null &&
                (any ? whereFilter.Any(w => w.Matches(item)) : whereFilter.All(w => w.Matches(item)))).ToList();
        }

        public static IEnumerable<T> PerformSkip<T>(IEnumerable<T> dataSource, int skip) => dataSource.Skip(skip);

        public static IEnumerable<T> PerformTake<T>(IEnumerable<T> dataSource, int take) => dataSource.Take(take);
    }

    internal sealed class ValueComparer : IComparer<object?>
    {
        public static readonly ValueComparer Instance = new();
        public int Compare(object? x, object? y)
        {
            if (x is null || y is null) return x is null ? (y is null ? 0 : -1) : 1;
            if (x is string sx && y is string sy) return string.Compare(sx, sy, StringComparison.CurrentCultureIgnoreCase);
            if (x is IComparable cx && x.GetType() == y.GetType()) return cx.CompareTo(y);
            return string.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>Reads values over dotted property paths.</summary>
    internal static class PropertyPath
    {
        public static object? Get(object? item, string? path)
        {
            if (item is null || string.IsNullOrEmpty(path)) return null;
            foreach (var name in path.Split('.'))
            {
                if (item is null) return null;
                item = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
            }
            return item;
        }

        public static PropertyInfo? Property(Type type, string path)
        {
            PropertyInfo? p = null;
            foreach (var name in path.Split('.'))
            {
                p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (p is null) return null;
                type = p.PropertyType;
            }
            return p;
        }

        public static void Set(object item, string path, object? value)
        {
            var names = path.Split('.');
            object? target = item;
            for (int i = 0; i < names.Length - 1 && target is not null; i++)
                target = target.GetType().GetProperty(names[i])?.GetValue(target);
            var prop = target?.GetType().GetProperty(names[^1]);
            if (prop is { CanWrite: true }) prop.SetValue(target, value);
        }

        public static string? Text(object? item, string? path, string? format = null)
        {
            var value = Get(item, path);
            return value switch
            {
                null => null,
                IFormattable f when !string.IsNullOrEmpty(format) => f.ToString(format, CultureInfo.CurrentCulture),
                IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
                _ => value.ToString(),
            };
        }

        public static IEnumerable<string> AllNames(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType.IsValueType))
                .Select(p => p.Name);

        /// <summary>Converts user input or another value to the type of a property (nullable, enum, dates, numbers).</summary>
        public static bool TryConvert(object? value, Type type, out object? result)
        {
            result = null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value is null || value is string { Length: 0 } && target != typeof(string))
                return !type.IsValueType || Nullable.GetUnderlyingType(type) is not null;
            if (target.IsInstanceOfType(value)) { result = value; return true; }
            try
            {
                var text = value as string ?? Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
                if (target.IsEnum) { result = Enum.Parse(target, text, true); return true; }
                if (target == typeof(DateOnly))
                {
                    result = value is DateTime dt ? DateOnly.FromDateTime(dt)
                        : DateOnly.TryParse(text, CultureInfo.CurrentCulture, out var d) ? d : DateOnly.Parse(text, CultureInfo.InvariantCulture);
                    return true;
                }
                if (target == typeof(DateTime))
                {
                    result = value is DateOnly dOnly ? dOnly.ToDateTime(TimeOnly.MinValue)
                        : DateTime.TryParse(text, CultureInfo.CurrentCulture, out var t) ? t : DateTime.Parse(text, CultureInfo.InvariantCulture);
                    return true;
                }
                if (target == typeof(Guid)) { result = Guid.Parse(text); return true; }
                result = Convert.ChangeType(value is string ? text : value, target, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException)
            {
                return false;
            }
        }
    }

    /// <summary>Small helpers for the components' markup.</summary>
    internal static class Html
    {
        public static string? Css(params string?[] parts)
        {
            var s = string.Join(' ', parts.Where(p => !string.IsNullOrWhiteSpace(p)));
            return s.Length == 0 ? null : s;
        }

        public static void Icon(RenderTreeBuilder b, int seq, string? iconCss)
        {
            if (string.IsNullOrWhiteSpace(iconCss)) return;
            b.OpenRegion(seq);
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", iconCss + " e-icons");
            b.CloseElement();
            b.CloseRegion();
        }
    }
}

namespace Syncfusion.Blazor.Data
{
    /// <summary>Connects a grid to a <see cref="DataAdaptor"/>; renders nothing.</summary>
    public class SfDataManager : DataManager
    {
        [CascadingParameter] internal IDataBoundHost? Host { get; set; }
        protected override void OnInitialized() => Host?.SetDataManager(this);
    }

    internal interface IDataBoundHost
    {
        void SetDataManager(DataManager manager);
    }

    /// <summary>Result of a read that asked for counts.</summary>
    public class DataResult
    {
        public IEnumerable Result { get; set; } = Array.Empty<object>();
        public int Count { get; set; }
        public object? Aggregates { get; set; }
    }

    public class Sort
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>"ascending" or "descending".</summary>
        public string Direction { get; set; } = "ascending";
    }

    public class SearchFilter
    {
        public List<string> Fields { get; set; } = new();
        public string Key { get; set; } = string.Empty;
        public string Operator { get; set; } = "contains";
        public bool IgnoreCase { get; set; } = true;
    }

    /// <summary>A filter predicate, or (IsComplex) a group of predicates joined by Condition.</summary>
    public class WhereFilter
    {
        public string? Field { get; set; }
        public string? Operator { get; set; }
        public object? value { get; set; }
        public bool IgnoreCase { get; set; } = true;
        public bool IsComplex { get; set; }
        public string? Condition { get; set; }
        public List<WhereFilter> predicates { get; set; } = new();

        internal bool Matches(object item)
        {
            if (IsComplex)
                return string.Equals(Condition, "or", StringComparison.OrdinalIgnoreCase)
                    ? predicates.Any(p => p.Matches(item))
                    : predicates.All(p => p.Matches(item));
            var actual = PropertyPath.Get(item, Field);
            var a = actual is null ? null : Convert.ToString(actual, CultureInfo.CurrentCulture);
            var b = value is null ? null : Convert.ToString(value, CultureInfo.CurrentCulture);
            var cmp = IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            // Only equal, notequal, contains, startswith, endswith, greaterthan and lessthan are
            // handled here. Any other operator Syncfusion knows, such as greaterthanorequal or
            // lessthanorequal, falls through to the equality test in the last arm.
            return (Operator ?? "equal").ToLowerInvariant() switch
            {
                "notequal" => !string.Equals(a, b, cmp),
                "contains" => a is not null && b is not null && a.Contains(b, cmp),
                "startswith" => a is not null && b is not null && a.StartsWith(b, cmp),
                "endswith" => a is not null && b is not null && a.EndsWith(b, cmp),
                "greaterthan" => ValueComparer.Instance.Compare(actual, value) > 0,
                "lessthan" => ValueComparer.Instance.Compare(actual, value) < 0,
                _ => string.Equals(a ?? string.Empty, b ?? string.Empty, cmp),
            };
        }
    }
}

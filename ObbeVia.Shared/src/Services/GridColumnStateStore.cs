/*
 * Saves and restores the visibility and width of each column of a Syncfusion grid in browser
 * localStorage through JS interop. CaptureAsync reads the live columns into a dictionary keyed by
 * column Field. SaveAsync stores that dictionary as JSON under a key built from a prefix and the
 * page key. RestoreAsync reads the JSON back and passes it to ApplyAsync, which changes only the
 * columns whose saved state differs from the grid. ClearAsync deletes the stored entry, and
 * storage or parse failures just end the call.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;

namespace ObbeVia.Shared.Services
{
    /// <summary>
    /// Serialised shape of one column; the JSON property names follow these property names, so
    /// renaming them means stored entries no longer map onto them.
    /// </summary>
    public sealed class GridColumnState
    {
        public bool Visible { get; set; }

        /// <summary>CSS width value ("140px", "25%", "auto"), null = column default.</summary>
        public string Width { get; set; }
    }

    /// <summary>
    /// Persists user grid column state (show/hide and width) per page in
    /// localStorage. localStorage failures are swallowed - column state is cosmetic.
    /// </summary>
    public static class GridColumnStateStore
    {
        /// <summary>
        /// Full key is this prefix plus the page's gridKey, e.g. "orders" is stored under
        /// "mm.grid.columns.orders", so each gridKey gets its own entry.
        /// </summary>
        private const string KeyPrefix = "mm.grid.columns.";

        public static async Task<Dictionary<string, GridColumnState>> CaptureAsync<T>(SfGrid<T> grid)
        {
            var state = new Dictionary<string, GridColumnState>();
            if (grid is null)
            {
                return state;
            }

            var columns = await grid.GetColumnsAsync();
            if (columns is null)
            {
                return state;
            }

            foreach (var column in columns)
            {
                // Columns without a Field are skipped because Field is both the dictionary key and
                // the name the show/hide calls match on; a duplicate Field keeps the last column's
                // state.
                if (!string.IsNullOrEmpty(column.Field))
                {
                    state[column.Field] = new GridColumnState { Visible = column.Visible, Width = column.Width };
                }
            }

            return state;
        }

        public static async Task SaveAsync<T>(IJSRuntime js, string gridKey, SfGrid<T> grid)
        {
            if (grid is null)
            {
                return;
            }

            try
            {
                var state = await CaptureAsync(grid);
                // An empty capture is not written, so an earlier saved entry is kept instead of
                // being replaced by an empty object.
                if (state.Count == 0)
                {
                    return;
                }

                await js.InvokeVoidAsync("localStorage.setItem", KeyPrefix + gridKey, JsonSerializer.Serialize(state));
            }
            catch
            {
            }
        }

        public static async Task RestoreAsync<T>(IJSRuntime js, string gridKey, SfGrid<T> grid)
        {
            if (grid is null)
            {
                return;
            }

            Dictionary<string, GridColumnState> state;
            try
            {
                var json = await js.InvokeAsync<string>("localStorage.getItem", KeyPrefix + gridKey);
                // getItem returns null for a missing key, which ends here and leaves the
                // design-time layout.
                if (string.IsNullOrWhiteSpace(json))
                {
                    return;
                }

                state = JsonSerializer.Deserialize<Dictionary<string, GridColumnState>>(json);
            }
            catch
            {
                return;
            }

            // Deserialising the literal JSON "null" gives a null dictionary, handled here.
            if (state is not null && state.Count > 0)
            {
                await ApplyAsync(grid, state);
            }
        }

        /// <summary>
        /// Removes the saved state so the next load shows the grid's design-time
        /// column layout (the "reset" path).
        /// </summary>
        public static async Task ClearAsync(IJSRuntime js, string gridKey)
        {
            try
            {
                await js.InvokeVoidAsync("localStorage.removeItem", KeyPrefix + gridKey);
            }
            catch
            {
            }
        }

        public static async Task ApplyAsync<T>(SfGrid<T> grid, Dictionary<string, GridColumnState> state)
        {
            if (grid is null || state is null || state.Count == 0)
            {
                return;
            }

            var columns = await grid.GetColumnsAsync();
            if (columns is null)
            {
                return;
            }

            // Only real differences are collected: a non-empty saved width that differs, and a
            // visibility flip. Saved fields with no matching column are ignored. Example: saved
            // {Visible=false, Width="140px"} on a visible "auto" column adds one hide and one
            // width change.
            var show = new List<string>();
            var hide = new List<string>();
            var widths = new List<(GridColumn Column, string Width)>();

            foreach (var column in columns)
            {
                if (!string.IsNullOrEmpty(column.Field) && state.TryGetValue(column.Field, out var saved))
                {
                    if (!string.IsNullOrEmpty(saved.Width) && saved.Width != column.Width)
                    {
                        widths.Add((column, saved.Width));
                    }

                    if (saved.Visible && !column.Visible)
                    {
                        show.Add(column.Field);
                    }
                    else if (!saved.Visible && column.Visible)
                    {
                        hide.Add(column.Field);
                    }
                }
            }

            if (show.Count > 0)
            {
                // Show and hide each go to the grid as one batched call, matched by Field.
                await grid.ShowColumnsAsync(show.ToArray(), "Field");
            }

            if (hide.Count > 0)
            {
                await grid.HideColumnsAsync(hide.ToArray(), "Field");
            }

            // Widths are set after the visibility changes, which would otherwise
            // revert them.
            if (widths.Count > 0)
            {
                foreach (var (column, width) in widths)
                {
                    column.SetWidth(width);
                }

                // SetWidth only changes the column objects; the refresh redraws the grid with the
                // new widths.
                await grid.RefreshColumnsAsync();
            }
        }
    }
}

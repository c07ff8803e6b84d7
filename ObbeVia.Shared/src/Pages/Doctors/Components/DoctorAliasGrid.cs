/*
 * Renders a Syncfusion grid of Doctor rows from the Aliases list, built in code rather than in
 * markup. A static column table is turned into GridColumn components one by one. Paging at 20
 * rows, Excel-style filters, sorting and resizing are switched on. The grid's ID is derived from
 * the owning doctor's hash, so instances for different doctors get different ids.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ObbeVia.BO.Doctors;
using Syncfusion.Blazor.Grids;

namespace ObbeVia.Shared.Pages.Doctors.Components;

/// <summary>
/// Shows the alias addresses of a doctor (addresses recognised as variants of the same doctor and
/// merged into it) in one grid.
/// </summary>
public class DoctorAliasGrid : ComponentBase
{
    /// <summary>
    /// The primary doctor the aliases belong to.
    /// </summary>
    [Parameter]
    public Doctor? Doctor { get; set; }

    /// <summary>
    /// These are the grid's rows; an empty list renders an empty grid.
    /// </summary>
    [Parameter]
    public List<Doctor> Aliases { get; set; } = new();

    /// <summary>
    /// Field must match a (dotted) property path on Doctor, since the grid binds columns by name.
    /// </summary>
    private sealed record AliasColumn(string Field, string HeaderText, string Width, bool Visible, bool IsKey = false);

    /// <summary>
    /// Columns with Visible false are declared but not displayed; the hidden hash column is the one
    /// marked as primary key. Widths are passed to the grid as strings.
    /// </summary>
    private static readonly AliasColumn[] Columns =
    {
        new("NormalizedHash", "ID", "80", false, IsKey: true),
        new("Address.Titel", "Titel", "85", true),
        new("Address.Vorname", "Vorname", "120", true),
        new("Address.Nachname", "Nachname", "160", true),
        new("Address.StandortName", "Standort", "160", false),
        new("Address.StrasseHnr", "Straße/Hausnr.", "180", true),
        new("Address.PLZ", "PLZ", "80", true),
        new("Address.Ort", "Ort", "140", true),
        new("KimAddress", "KIM-Adresse", "200", true),
        new("Lanr", "LANR", "110", false),
        new("Bsnr", "BSNR", "110", false),
        new("ExamsCount", "Untersuchungen", "120", true),
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfGrid<Doctor>>(0);
        // With a null Doctor the ID is just the prefix, because concatenating null adds nothing.
        builder.AddComponentParameter(1, "ID", "aliasgrid-" + Doctor?.NormalizedHash);
        builder.AddComponentParameter(2, "DataSource", (IEnumerable<Doctor>)Aliases);
        builder.AddComponentParameter(3, "Height", "235px");
        builder.AddComponentParameter(4, "AllowFiltering", true);
        builder.AddComponentParameter(5, "AllowResizing", true);
        builder.AddComponentParameter(6, "AllowSorting", true);
        builder.AddComponentParameter(7, "AllowPaging", true);
        builder.AddComponentParameter(8, "ClipMode", ClipMode.EllipsisWithTooltip);
        // The page, filter and column settings are child components. They are supplied as a render
        // fragment whose sequence numbers restart at 0.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<GridPageSettings>(0);
            content.AddComponentParameter(1, "PageSize", 20);
            content.CloseComponent();

            content.OpenComponent<GridFilterSettings>(2);
            content.AddComponentParameter(3, "Type", FilterType.Excel);
            content.CloseComponent();

            content.OpenComponent<GridColumns>(4);
            // Column components must be nested inside GridColumns, so they get a further fragment
            // of their own.
            content.AddAttribute(5, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                foreach (var column in Columns)
                {
                    BuildColumn(columnBuilder, column);
                }
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void BuildColumn(RenderTreeBuilder builder, AliasColumn column)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", column.Field);
        // IsPrimaryKey is added only for the key column; every other column leaves that parameter
        // unset.
        if (column.IsKey)
        {
            builder.AddComponentParameter(2, "IsPrimaryKey", true);
        }
        builder.AddComponentParameter(3, "HeaderText", column.HeaderText);
        builder.AddComponentParameter(4, "Width", column.Width);
        builder.AddComponentParameter(5, "Visible", column.Visible);
        builder.CloseComponent();
    }
}

/*
 * Builds the doctor page by hand through RenderTreeBuilder calls: a heading, a notice while the
 * KIM background job runs, a Syncfusion grid of Doctor rows and a set of modal dialogs. The grid
 * gets its rows from a custom data adaptor, not from a list held here. Grid events, row templates
 * and dialog buttons call handler methods of this same partial class. Those handlers and this
 * method share private fields such as _selectedDoctor, _isEditing and the _show…Dialog flags: this
 * method only reads them on each render, and its inline lambdas write a few back. The grid
 * instance is captured into _grid during render, so code that uses it has to run after the first
 * render.
 */
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.Shared.Pages.Doctors.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.DocumentEditor;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using System;
using System.Linq;
using System.Linq.Expressions;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace ObbeVia.Shared.Pages.Doctors
{
    public partial class DoctorsExams : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Scope attribute for isolated CSS. It is added with no value to every element this method
        /// opens, and the same literal appears inside each markup string below. If the two ever
        /// differ, the component's scoped styles stop matching part of the page.
        /// </summary>
        private const string CssScopeAttribute = "b-jya0hbbvs6";

        /// <summary>
        /// Builds the doctor grid and its dialogs. The grid always renders. The KIM search dialog
        /// is in the tree only while it is open. The other dialogs stay mounted and are shown or
        /// hidden through their Visible flag.
        /// DoctorsExams.razor (which holds the templates) renders the page through this method, so
        /// the component has one BuildRenderTree, the one generated from the .razor file.
        /// </summary>
        private void BuildDoctorsExamsPage(RenderTreeBuilder builder)
        {
            // Each builder call has a fixed literal sequence number that the render-tree diff uses
            // to match frames between renders. When you add frames, use unused numbers that keep
            // increasing inside the block, and never compute them; otherwise the diff pairs the
            // wrong frames and rebuilds or mis-patches components.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "doctors");
            builder.AddAttribute(2, CssScopeAttribute);
            // AddMarkupContent inserts raw HTML. Every call to it in this method passes a constant
            // string. Values from data always go through AddContent, which renders them as encoded
            // text.
            builder.AddMarkupContent(3, "<h3 b-jya0hbbvs6>Ärzte</h3>");
            // If AppState, BackgroundStates or Kim is null, the chain yields null and ?? false
            // hides the notice. The flag is read only when the component renders, so the notice
            // appears or disappears on the next re-render after IsRunning changes.
            if (AppState?.BackgroundStates?.Kim?.IsRunning ?? false)
            {
                builder.AddMarkupContent(4, "<div class=\"kim-processing-notice\" b-jya0hbbvs6><span class=\"fa-sharp-duotone fa-light fa-hourglass me-2\" b-jya0hbbvs6></span>\r\n            <span b-jya0hbbvs6>Die KIM-Adressermittlung läuft. Die Daten sind möglicherweise noch nicht vollständig.</span></div>");
            }

            // The grid is the only child of the outer div. The dialogs are rendered as siblings
            // after the div closes, so they do not depend on the grid's layout.
            builder.OpenComponent<SfGrid<Doctor>>(5);
            builder.AddComponentParameter(6, "ID", GridId);
            builder.AddComponentParameter(7, "Height", "100%");
            // The chooser lists only columns whose ShowInColumnChooser is not false. The hash and
            // failure-reason columns turn it off, so users can never reveal them.
            builder.AddComponentParameter(8, "ShowColumnChooser", true);
            builder.AddComponentParameter(9, "Toolbar", ToolbarItems);
            builder.AddComponentParameter(10, "AllowFiltering", true);
            builder.AddComponentParameter(11, "AllowPaging", true);
            builder.AddComponentParameter(12, "AllowResizing", true);
            builder.AddComponentParameter(13, "AllowSorting", true);
            // With virtualization off, rows load one page at a time through the pager. The page
            // size chosen below decides how many rows exist in the grid at once, and that also
            // limits what a select-all can reach.
            builder.AddComponentParameter(14, "EnableVirtualization", false);
            // Text that is too long for its column is cut with an ellipsis, and the full value
            // appears as a tooltip. The widths set on the columns below decide where the cut
            // happens.
            builder.AddComponentParameter(15, "ClipMode", Syncfusion.Blazor.Grids.ClipMode.EllipsisWithTooltip);
            builder.AddComponentParameter(16, "ContextMenuItems", contextMenu);
            // The settings components inside ChildContent render inside the grid, and the grid
            // reads its data source, events, edit, filter, page and selection settings, templates
            // and columns from them. Leave them inside this fragment so the grid keeps finding
            // them.
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<SfDataManager>(18);
                // AdaptorInstance receives a Type, not an object, and the data manager creates the
                // adaptor itself. With Adaptor set to CustomAdaptor, every read, including paging,
                // sorting and filtering, goes through DoctorCustomAdaptor, so the rows shown
                // always come from that adaptor.
                gridBuilder.AddComponentParameter(19, "AdaptorInstance", typeof(DoctorCustomAdaptor));
                gridBuilder.AddComponentParameter(20, "Adaptor", Syncfusion.Blazor.Adaptors.CustomAdaptor);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridEvents<Doctor>>(22);
                // EventCallback.Factory.Create(this, …) binds each handler to this component, so
                // Blazor re-renders the page after the handler finishes. That re-render refreshes
                // the templates that read _selectedDoctor, _isEditing or the dialog flags.
                gridBuilder.AddComponentParameter(23, "ContextMenuOpen", EventCallback.Factory.Create<ContextMenuOpenEventArgs<Doctor>>(this, OnContextMenuOpen));
                gridBuilder.AddComponentParameter(24, "ContextMenuItemClicked", EventCallback.Factory.Create<ContextMenuClickEventArgs<Doctor>>(this, OnContextMenuClick));
                gridBuilder.AddComponentParameter(25, "DataBound", EventCallback.Factory.Create<object>(this, DataBoundHandler));
                gridBuilder.AddComponentParameter(26, "DetailDataBound", EventCallback.Factory.Create<DetailDataBoundEventArgs<Doctor>>(this, OnDetailDataBound));
                gridBuilder.AddComponentParameter(27, "RowSelected", EventCallback.Factory.Create<RowSelectEventArgs<Doctor>>(this, OnRowSelected));
                gridBuilder.AddComponentParameter(28, "OnActionBegin", EventCallback.Factory.Create<ActionEventArgs<Doctor>>(this, OnActionBegin));
                gridBuilder.AddComponentParameter(29, "OnActionComplete", EventCallback.Factory.Create<ActionEventArgs<Doctor>>(this, OnActionComplete));
                gridBuilder.AddComponentParameter(30, "OnToolbarClick", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.ClickEventArgs>(this, OnToolbarClick));
                gridBuilder.AddComponentParameter(31, "ResizeStopped", EventCallback.Factory.Create<ResizeArgs>(this, OnResizeStopped));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridEditSettings>(33);
                // Normal mode edits a row inline. Columns with AllowEditing false, such as Status,
                // stay read-only while the row is being edited.
                gridBuilder.AddComponentParameter(34, "AllowEditing", true);
                gridBuilder.AddComponentParameter(35, "Mode", Syncfusion.Blazor.Grids.EditMode.Normal);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridFilterSettings>(37);
                // The Excel-style menu is the default for every column. Status and Typ replace it
                // with a plain checkbox list through their own FilterSettings.
                gridBuilder.AddComponentParameter(38, "Type", Syncfusion.Blazor.Grids.FilterType.Excel);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridPageSettings>(40);
                // The "All" entry lets a user show every record on one page. The select-all info
                // dialog further down points users to this pager setting when they need to mark
                // more than one page. Each page starts with 100 rows.
                gridBuilder.AddComponentParameter(41, "PageSizes", new string[] { "25", "50", "100", "250", "All" });
                gridBuilder.AddComponentParameter(42, "PageSize", 100);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridSelectionSettings>(44);
                gridBuilder.AddComponentParameter(45, "Mode", Syncfusion.Blazor.Grids.SelectionMode.Row);
                // Row mode with Multiple type lets the user select several doctors. The return and
                // send-import dialogs below check the count of chosen doctors and show extra hints
                // when it is more than one.
                gridBuilder.AddComponentParameter(46, "Type", Syncfusion.Blazor.Grids.SelectionType.Multiple);
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridTemplates>(48);
                // The grid shows this template when the adaptor returns no rows. The template
                // ignores its context and only prints _emptyRecordString as encoded text inside a
                // scoped span.
                gridBuilder.AddAttribute(49, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => emptyBuilder =>
                {
                    emptyBuilder.OpenElement(50, "span");
                    emptyBuilder.AddAttribute(51, CssScopeAttribute);
                    emptyBuilder.AddContent(52, _emptyRecordString);
                    emptyBuilder.CloseElement();
                }));
                // Each row gets a detail area that can be expanded. The row's object goes through
                // unchanged as context to BuildDetailTemplate, which builds the content of that
                // area.
                gridBuilder.AddAttribute(53, "DetailTemplate", (RenderFragment<object>)(context => detailBuilder => BuildDetailTemplate(detailBuilder, context)));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<GridColumns>(301);
                gridBuilder.AddAttribute(302, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<GridColumn>(303);
                    // NormalizedHash is the grid's primary key, so the grid identifies rows by it
                    // when editing and selecting. The KIM template below also compares it with
                    // _selectedDoctor to find the selected row. The column is hidden and kept out
                    // of the chooser.
                    columnsBuilder.AddComponentParameter(304, "Field", "NormalizedHash");
                    columnsBuilder.AddComponentParameter(305, "IsPrimaryKey", true);
                    columnsBuilder.AddComponentParameter(306, "HeaderText", "Hash");
                    columnsBuilder.AddComponentParameter(307, "Width", "120");
                    columnsBuilder.AddComponentParameter(308, "Visible", false);
                    columnsBuilder.AddComponentParameter(309, "ShowInColumnChooser", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(311);
                    columnsBuilder.AddComponentParameter(312, "Field", "SendState");
                    columnsBuilder.AddComponentParameter(313, "HeaderText", "Status");
                    columnsBuilder.AddComponentParameter(314, "Width", "80");
                    columnsBuilder.AddComponentParameter(315, "Visible", true);
                    columnsBuilder.AddComponentParameter(316, "AllowEditing", false);
                    // The checkbox filter lists the distinct raw SendState values.
                    // FilterItemTemplate below turns each raw value into readable text for that
                    // list.
                    columnsBuilder.AddComponentParameter(317, "FilterSettings", new FilterSettings { Type = Syncfusion.Blazor.Grids.FilterType.CheckBox });
                    columnsBuilder.AddAttribute(318, "Template", (RenderFragment<object>)(context => statusBuilder =>
                    {
                        // The as-cast gives null when the context is not a Doctor, and that null
                        // goes on to GetDoctorStatusIcon. The icon class it returns is appended
                        // after a space to the fixed base classes, so an icon class "x" renders as
                        // "fa-sharp-duotone fa-light x".
                        var doctor = context as Doctor;
                        var (iconClass, title) = GetDoctorStatusIcon(doctor);
                        statusBuilder.OpenElement(319, "span");
                        statusBuilder.AddAttribute(320, "title", title);
                        statusBuilder.AddAttribute(321, "class", "fa-sharp-duotone fa-light " + iconClass);
                        statusBuilder.AddAttribute(322, CssScopeAttribute);
                        statusBuilder.CloseElement();
                    }));
                    columnsBuilder.AddAttribute(323, "FilterItemTemplate", (RenderFragment<object>)(context => filterBuilder =>
                    {
                        var filterContext = context as FilterItemTemplateContext;
                        // Precondition: the filter item's Value is a string that holds a
                        // SendStates member name. Enum.Parse turns it back into the enum, and
                        // ToDisplayString(null) gives the label shown beside the checkbox.
                        var text = ((SendStates)Enum.Parse(typeof(SendStates), (string)filterContext?.Value)).ToDisplayString(null);
                        filterBuilder.AddContent(324, text);
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(326);
                    columnsBuilder.AddComponentParameter(327, "Field", "KimAddress");
                    columnsBuilder.AddComponentParameter(328, "HeaderText", "KIM-Adresse");
                    columnsBuilder.AddComponentParameter(329, "Width", "200");
                    columnsBuilder.AddComponentParameter(330, "Visible", true);
                    columnsBuilder.AddAttribute(331, "Template", (RenderFragment<object>)(context => kimBuilder =>
                    {
                        var kimDoc = context as Doctor;
                        // Only one branch runs: a stored address shows as encoded text; with no
                        // address and ExcludeFromKim set, a badge shows; with neither, the
                        // selected row gets a search button while no edit is running. Any other
                        // row leaves the cell empty. Example: a selected row with no address and
                        // no exclusion, with _isEditing false, shows the button.
                        if (!string.IsNullOrEmpty(kimDoc?.KimAddress))
                        {
                            kimBuilder.AddContent(332, kimDoc.KimAddress);
                        }
                        else if (kimDoc?.ExcludeFromKim ?? false)
                        {
                            kimBuilder.AddMarkupContent(333, "<span class=\"badge badge-nokim\" b-jya0hbbvs6>kein Kim-Versand gewünscht</span>");
                        }
                        else if (kimDoc?.NormalizedHash == _selectedDoctor?.NormalizedHash && !_isEditing)
                        {
                            kimBuilder.OpenElement(334, "div");
                            kimBuilder.AddAttribute(335, "class", "action-buttons");
                            kimBuilder.AddAttribute(336, CssScopeAttribute);
                            kimBuilder.OpenElement(337, "button");
                            kimBuilder.AddAttribute(338, "class", "btn-action");
                            kimBuilder.AddAttribute(339, "title", "KIM-Suche");
                            // The lambda captures kimDoc for this cell, so each button passes its
                            // own row's Doctor to OnKimSearch.
                            kimBuilder.AddAttribute(340, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnKimSearch(kimDoc)));
                            kimBuilder.AddAttribute(341, CssScopeAttribute);
                            kimBuilder.AddMarkupContent(342, "<span class=\"fa-sharp-duotone fa-light fa-magnifying-glass\" b-jya0hbbvs6></span>");
                            kimBuilder.CloseElement();
                            kimBuilder.CloseElement();
                        }
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(344);
                    columnsBuilder.AddComponentParameter(345, "Field", "MailSendingMode");
                    columnsBuilder.AddComponentParameter(346, "HeaderText", "Versandart");
                    columnsBuilder.AddComponentParameter(347, "Width", "220");
                    columnsBuilder.AddComponentParameter(348, "Visible", false);
                    columnsBuilder.AddAttribute(349, "Template", (RenderFragment<object>)(context => shippingBuilder =>
                    {
                        var doctor = context as Doctor;
                        // The cell shows the text from GetShippingTypeText, but the column's Field
                        // stays MailSendingMode. The grid sorts and filters on that raw field,
                        // while the template only changes what the cell displays.
                        shippingBuilder.AddContent(350, GetShippingTypeText(doctor));
                    }));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(352);
                    // The column is bound but hidden and kept out of the chooser, so users cannot
                    // show it. It has no template and shows the raw field only if Visible is
                    // changed in this code.
                    columnsBuilder.AddComponentParameter(353, "Field", "KimAddressFailureReason");
                    columnsBuilder.AddComponentParameter(354, "HeaderText", "KIM-Fehlergrund");
                    columnsBuilder.AddComponentParameter(355, "Width", "200");
                    columnsBuilder.AddComponentParameter(356, "Visible", false);
                    columnsBuilder.AddComponentParameter(357, "ShowInColumnChooser", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(359);
                    // The three count columns start hidden but remain in the chooser, so users can
                    // add them. Their narrow width of 80 relies on the ellipsis and tooltip
                    // clipping set on the grid.
                    columnsBuilder.AddComponentParameter(360, "Field", "ImportsCount");
                    columnsBuilder.AddComponentParameter(361, "HeaderText", "Importe (Anzahl)");
                    columnsBuilder.AddComponentParameter(362, "Width", "80");
                    columnsBuilder.AddComponentParameter(363, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(365);
                    columnsBuilder.AddComponentParameter(366, "Field", "ExamsCount");
                    columnsBuilder.AddComponentParameter(367, "HeaderText", "Untersuchungen (Anzahl)");
                    columnsBuilder.AddComponentParameter(368, "Width", "80");
                    columnsBuilder.AddComponentParameter(369, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(371);
                    columnsBuilder.AddComponentParameter(372, "Field", "AliasCount");
                    columnsBuilder.AddComponentParameter(373, "HeaderText", "Alias-Adressen (Anzahl)");
                    columnsBuilder.AddComponentParameter(374, "Width", "80");
                    columnsBuilder.AddComponentParameter(375, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(377);
                    // A dotted Field reaches into the nested Address object of each row. Sorting,
                    // filtering and editing on these columns use that nested property.
                    columnsBuilder.AddComponentParameter(378, "Field", "Address.Titel");
                    columnsBuilder.AddComponentParameter(379, "HeaderText", "Titel");
                    columnsBuilder.AddComponentParameter(380, "Width", "85");
                    columnsBuilder.AddComponentParameter(381, "Visible", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(383);
                    columnsBuilder.AddComponentParameter(384, "Field", "Address.Vorname");
                    columnsBuilder.AddComponentParameter(385, "HeaderText", "Vorname");
                    columnsBuilder.AddComponentParameter(386, "Width", "120");
                    columnsBuilder.AddComponentParameter(387, "Visible", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(389);
                    columnsBuilder.AddComponentParameter(390, "Field", "Address.Nachname");
                    columnsBuilder.AddComponentParameter(391, "HeaderText", "Nachname");
                    columnsBuilder.AddComponentParameter(392, "Width", "200");
                    columnsBuilder.AddComponentParameter(393, "Visible", true);
                    columnsBuilder.CloseComponent();

                    // IsQuadeNo swaps between two column sets. Each branch has its own sequence
                    // numbers, so the diff treats the sets as different columns.
                    if (!IsQuadeNo)
                    {
                        columnsBuilder.OpenComponent<GridColumn>(394);
                        columnsBuilder.AddComponentParameter(395, "Field", "Address.Namenszusatz");
                        columnsBuilder.AddComponentParameter(396, "HeaderText", "Namenszusatz");
                        columnsBuilder.AddComponentParameter(397, "Width", "100");
                        columnsBuilder.AddComponentParameter(398, "Visible", false);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(400);
                        columnsBuilder.AddComponentParameter(401, "Field", "Address.StandortName");
                        columnsBuilder.AddComponentParameter(402, "HeaderText", "Standort");
                        columnsBuilder.AddComponentParameter(403, "Width", "200");
                        columnsBuilder.AddComponentParameter(404, "Visible", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(406);
                        columnsBuilder.AddComponentParameter(407, "Field", "Address.AnredeKollegial");
                        columnsBuilder.AddComponentParameter(408, "HeaderText", "Anrede kollegial");
                        columnsBuilder.AddComponentParameter(409, "Width", "120");
                        columnsBuilder.AddComponentParameter(410, "Visible", false);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(412);
                        columnsBuilder.AddComponentParameter(413, "Field", "Address.AnredeFoermlich");
                        columnsBuilder.AddComponentParameter(414, "HeaderText", "Anrede förmlich");
                        columnsBuilder.AddComponentParameter(415, "Width", "120");
                        columnsBuilder.AddComponentParameter(416, "Visible", false);
                        columnsBuilder.CloseComponent();
                    }

                    // The second check repeats the condition inverted, so exactly one of the two
                    // column sets renders on each pass. Each set keeps its own number range,
                    // 394–416 or 417–439.
                    if (IsQuadeNo)
                    {
                        columnsBuilder.OpenComponent<GridColumn>(417);
                        columnsBuilder.AddComponentParameter(418, "Field", "Address.ZwischenTitel");
                        columnsBuilder.AddComponentParameter(419, "HeaderText", "Zwischentitel");
                        columnsBuilder.AddComponentParameter(420, "Width", "120");
                        columnsBuilder.AddComponentParameter(421, "Visible", true);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(423);
                        columnsBuilder.AddComponentParameter(424, "Field", "Address.Anschriftenzeile1");
                        columnsBuilder.AddComponentParameter(425, "HeaderText", "Anschriftenzeile 1");
                        columnsBuilder.AddComponentParameter(426, "Width", "160");
                        columnsBuilder.AddComponentParameter(427, "Visible", false);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(429);
                        columnsBuilder.AddComponentParameter(430, "Field", "Address.Anschriftenzeile2");
                        columnsBuilder.AddComponentParameter(431, "HeaderText", "Anschriftenzeile 2");
                        columnsBuilder.AddComponentParameter(432, "Width", "200");
                        columnsBuilder.AddComponentParameter(433, "Visible", false);
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(435);
                        columnsBuilder.AddComponentParameter(436, "Field", "Address.Geschlecht");
                        columnsBuilder.AddComponentParameter(437, "HeaderText", "Geschlecht");
                        columnsBuilder.AddComponentParameter(438, "Width", "100");
                        columnsBuilder.AddComponentParameter(439, "Visible", false);
                        columnsBuilder.CloseComponent();
                    }

                    columnsBuilder.OpenComponent<GridColumn>(440);
                    columnsBuilder.AddComponentParameter(441, "Field", "Address.StrasseHnr");
                    columnsBuilder.AddComponentParameter(442, "HeaderText", "Straße/Hausnr.");
                    columnsBuilder.AddComponentParameter(443, "Width", "200");
                    columnsBuilder.AddComponentParameter(444, "Visible", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(446);
                    columnsBuilder.AddComponentParameter(447, "Field", "Address.PLZ");
                    columnsBuilder.AddComponentParameter(448, "HeaderText", "PLZ");
                    columnsBuilder.AddComponentParameter(449, "Width", "80");
                    columnsBuilder.AddComponentParameter(450, "Visible", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(452);
                    columnsBuilder.AddComponentParameter(453, "Field", "Address.Ort");
                    columnsBuilder.AddComponentParameter(454, "HeaderText", "Ort");
                    columnsBuilder.AddComponentParameter(455, "Width", "200");
                    columnsBuilder.AddComponentParameter(456, "Visible", true);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(458);
                    columnsBuilder.AddComponentParameter(459, "Field", "Address.Telefon");
                    columnsBuilder.AddComponentParameter(460, "HeaderText", "Telefon");
                    columnsBuilder.AddComponentParameter(461, "Width", "120");
                    columnsBuilder.AddComponentParameter(462, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(464);
                    columnsBuilder.AddComponentParameter(465, "Field", "Address.Fax");
                    columnsBuilder.AddComponentParameter(466, "HeaderText", "Fax");
                    columnsBuilder.AddComponentParameter(467, "Width", "120");
                    columnsBuilder.AddComponentParameter(468, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(470);
                    columnsBuilder.AddComponentParameter(471, "Field", "Address.Mail");
                    columnsBuilder.AddComponentParameter(472, "HeaderText", "E-Mail");
                    columnsBuilder.AddComponentParameter(473, "Width", "180");
                    columnsBuilder.AddComponentParameter(474, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(476);
                    columnsBuilder.AddComponentParameter(477, "Field", "Type");
                    columnsBuilder.AddComponentParameter(478, "HeaderText", "Typ");
                    columnsBuilder.AddComponentParameter(479, "Width", "100");
                    columnsBuilder.AddComponentParameter(480, "Visible", true);
                    columnsBuilder.AddComponentParameter(481, "FilterSettings", new FilterSettings { Type = Syncfusion.Blazor.Grids.FilterType.CheckBox });
                    // The Typ cell is built by BuildTypeTemplate from the row object. Filtering
                    // still uses the raw Type field through the checkbox list.
                    columnsBuilder.AddAttribute(482, "Template", (RenderFragment<object>)(context => typeBuilder => BuildTypeTemplate(typeBuilder, context)));
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(487);
                    columnsBuilder.AddComponentParameter(488, "Field", "Lanr");
                    columnsBuilder.AddComponentParameter(489, "HeaderText", "LANR");
                    columnsBuilder.AddComponentParameter(490, "Width", "120");
                    columnsBuilder.AddComponentParameter(491, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(493);
                    columnsBuilder.AddComponentParameter(494, "Field", "Bsnr");
                    columnsBuilder.AddComponentParameter(495, "HeaderText", "BSNR");
                    columnsBuilder.AddComponentParameter(496, "Width", "120");
                    columnsBuilder.AddComponentParameter(497, "Visible", false);
                    columnsBuilder.CloseComponent();

                    columnsBuilder.OpenComponent<GridColumn>(499);
                    columnsBuilder.AddComponentParameter(500, "Field", "LastUpdateDateTime");
                    columnsBuilder.AddComponentParameter(501, "HeaderText", "Letzte Aktualisierung");
                    // The format "g" together with the DateTime column type shows the short date
                    // followed by the short time in the current culture.
                    columnsBuilder.AddComponentParameter(502, "Format", "g");
                    columnsBuilder.AddComponentParameter(503, "Width", "160");
                    columnsBuilder.AddComponentParameter(504, "Type", Syncfusion.Blazor.Grids.ColumnType.DateTime);
                    columnsBuilder.AddComponentParameter(505, "Visible", false);
                    columnsBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();
            }));
            // The reference capture must come after the grid's last attribute, because Blazor
            // accepts attribute frames only directly after the open frame. _grid gets its value
            // only once this frame is rendered, so code that uses it must not run before the first
            // render.
            builder.AddComponentReferenceCapture(506, value => _grid = (SfGrid<Doctor>)value);
            builder.CloseComponent();
            builder.CloseElement();

            // The search dialog is in the tree only while _showKimSearchDialog is true. Closing it
            // removes the child and its state, so each opening starts fresh with the current
            // _kimSearchDoctor. Because of the surrounding if, IsVisible is always true while the
            // child exists.
            if (_showKimSearchDialog)
            {
                builder.OpenComponent<DoctorsKimSearch>(507);
                builder.AddComponentParameter(508, "IsVisible", _showKimSearchDialog);
                // Closing from inside the child goes through OnKimSearchVisibleChanged. The child
                // is removed only if that handler clears _showKimSearchDialog and the page renders
                // again.
                builder.AddComponentParameter(509, "IsVisibleChanged", EventCallback.Factory.Create<bool>(this, OnKimSearchVisibleChanged));
                builder.AddComponentParameter(510, "Doctor", _kimSearchDoctor);
                // A picked search result comes back as a DoctorsKimSearch.KimSearchResult to
                // OnKimSearchEntrySelected. This method does not store the result itself.
                builder.AddComponentParameter(511, "OnEntrySelected", EventCallback.Factory.Create<DoctorsKimSearch.KimSearchResult>(this, OnKimSearchEntrySelected));
                builder.CloseComponent();
            }

            // This dialog stays mounted; Visible follows _showSelectAllInfoDialog. VisibleChanged
            // writes the dialog's own closes back into the field, so the next re-render does not
            // open the dialog again from a stale true.
            builder.OpenComponent<SfDialog>(512);
            builder.AddComponentParameter(513, "Width", "480px");
            builder.AddComponentParameter(514, "IsModal", true);
            // There is no close icon, so the OK button, which clears the flag, is the visible way
            // out of this modal.
            builder.AddComponentParameter(515, "ShowCloseIcon", false);
            builder.AddComponentParameter(516, "Visible", _showSelectAllInfoDialog);
            builder.AddComponentParameter(517, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showSelectAllInfoDialog = value));
            builder.AddAttribute(518, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(519);
                dialogBuilder.AddAttribute(520, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(521, "Nur aktuelle Seite markiert");
                }));
                dialogBuilder.AddAttribute(522, "Content", (RenderFragment)(contentBuilder =>
                {
                    // The text tells the user that only the current page was marked and that a
                    // larger page size in the pager selects more at once. This matches the paged
                    // data source, which has no rows of other pages loaded.
                    contentBuilder.AddMarkupContent(523, "\r\n            Es wurden nur die Ärzte auf der aktuell angezeigten Seite markiert.\r\n            Um mehr auf einmal auszuwählen, können Sie unten in der Pager-Leiste die Anzahl\r\n            der angezeigten Datensätze pro Seite erhöhen. Bei sehr vielen Datensätzen kann\r\n            dies etwas länger dauern.\r\n        ");
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(525);
                dialogBuilder.AddAttribute(526, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(527);
                    buttonsBuilder.AddComponentParameter(528, "Content", "OK");
                    buttonsBuilder.AddComponentParameter(529, "IsPrimary", true);
                    buttonsBuilder.AddComponentParameter(530, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showSelectAllInfoDialog = false));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SfDialog>(532);
            builder.AddComponentParameter(533, "Width", "560px");
            builder.AddComponentParameter(534, "IsModal", true);
            builder.AddComponentParameter(535, "ShowCloseIcon", true);
            // The return dialog is bound two-way to _showReturnDialog in the same way. The close
            // icon and the Abbrechen button both only clear the flag and leave the chosen reason
            // and import ticks unchanged.
            builder.AddComponentParameter(536, "Visible", _showReturnDialog);
            builder.AddComponentParameter(537, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showReturnDialog = value));
            builder.AddAttribute(538, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(539);
                dialogBuilder.AddAttribute(540, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(541, "Aussendung als unzustellbar zurückgekommen");
                }));
                dialogBuilder.AddAttribute(542, "Content", (RenderFragment)(contentBuilder =>
                {
                    // _returnRadioVisible decides whether the reason choice appears at all.
                    // Without it, the dialog shows only the list of affected imports.
                    if (_returnRadioVisible)
                    {
                        // One expression serves both radios as CheckedExpression. Both radios use
                        // the name "returnReason" and read _returnReason, so choosing one stores
                        // its Value, "SoftBounce" or "HardBounce", and the next render shows the
                        // other one unchecked.
                        Expression<Func<string>> returnReasonExpression = () => _returnReason;

                        contentBuilder.OpenElement(543, "div");
                        contentBuilder.AddAttribute(544, "class", "return-dialog-section");
                        contentBuilder.AddAttribute(545, CssScopeAttribute);
                        contentBuilder.AddMarkupContent(546, "<div class=\"return-dialog-label\" b-jya0hbbvs6>Grund (betrifft die KIM-Adresse):</div>\r\n                    ");
                        contentBuilder.OpenElement(547, "div");
                        contentBuilder.AddAttribute(548, "class", "return-dialog-radios");
                        contentBuilder.AddAttribute(549, CssScopeAttribute);

                        contentBuilder.OpenComponent<SfRadioButton<string>>(550);
                        contentBuilder.AddComponentParameter(551, "Label", "Vorübergehend nicht erreichbar (Soft-Bounce)");
                        contentBuilder.AddComponentParameter(552, "Name", "returnReason");
                        contentBuilder.AddComponentParameter(553, "Value", "SoftBounce");
                        contentBuilder.AddComponentParameter(554, "Checked", _returnReason);
                        contentBuilder.AddComponentParameter(555, "CheckedChanged", EventCallback.Factory.Create<string>(this, value => _returnReason = value));
                        contentBuilder.AddComponentParameter(556, "CheckedExpression", returnReasonExpression);
                        contentBuilder.CloseComponent();

                        contentBuilder.OpenComponent<SfRadioButton<string>>(558);
                        contentBuilder.AddComponentParameter(559, "Label", "Dauerhaft nicht erreichbar (Hard-Bounce)");
                        contentBuilder.AddComponentParameter(560, "Name", "returnReason");
                        contentBuilder.AddComponentParameter(561, "Value", "HardBounce");
                        contentBuilder.AddComponentParameter(562, "Checked", _returnReason);
                        contentBuilder.AddComponentParameter(563, "CheckedChanged", EventCallback.Factory.Create<string>(this, value => _returnReason = value));
                        contentBuilder.AddComponentParameter(564, "CheckedExpression", returnReasonExpression);
                        contentBuilder.CloseComponent();

                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                    }

                    contentBuilder.OpenElement(565, "div");
                    contentBuilder.AddAttribute(566, "class", "return-dialog-section");
                    contentBuilder.AddAttribute(567, CssScopeAttribute);
                    contentBuilder.AddMarkupContent(568, "<div class=\"return-dialog-label\" b-jya0hbbvs6>Betroffene Importe:</div>");
                    // The hint appears only when more than one doctor is chosen. By its text, the
                    // import list then holds only imports that every chosen doctor has.
                    if (_returnDoctors.Count > 1)
                    {
                        contentBuilder.AddMarkupContent(569, "<div class=\"return-dialog-hint\" b-jya0hbbvs6><span class=\"fa-sharp-duotone fa-light fa-circle-info me-2\" b-jya0hbbvs6></span>\r\n                        Es werden nur Importe angezeigt, die für alle gewählten Ärzte existieren.\r\n                    </div>");
                    }
                    // An empty _returnDialogImports shows a message instead of an empty checkbox
                    // list. The OK button is still there and still calls its handler.
                    if (_returnDialogImports.Count == 0)
                    {
                        contentBuilder.AddMarkupContent(570, "<div class=\"return-dialog-empty\" b-jya0hbbvs6>Für die Auswahl liegen keine versendeten Importe vor.</div>");
                    }
                    else
                    {
                        contentBuilder.OpenElement(571, "div");
                        contentBuilder.AddAttribute(572, "class", "return-dialog-imports");
                        contentBuilder.AddAttribute(573, CssScopeAttribute);
                        // Every item reuses the same sequence numbers, 574–593, and no key is set.
                        // The diff therefore matches items by their position in
                        // _returnDialogImports: if the list is reordered between renders, the
                        // existing checkboxes are reused for whichever items now sit at their
                        // positions.
                        foreach (ReturnImportItem item in _returnDialogImports)
                        {
                            // Each foreach pass in C# has its own item variable, so each
                            // checkbox's lambda and expression capture their own item.
                            // CheckedChanged writes Selected straight onto that item object, so
                            // the list itself holds the user's choice.
                            Expression<Func<bool>> selectedExpression = () => item.Selected;

                            contentBuilder.OpenElement(574, "label");
                            contentBuilder.AddAttribute(575, "class", "return-dialog-import");
                            contentBuilder.AddAttribute(576, CssScopeAttribute);
                            contentBuilder.OpenComponent<SfCheckBox<bool>>(577);
                            contentBuilder.AddComponentParameter(578, "Checked", item.Selected);
                            contentBuilder.AddComponentParameter(579, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => item.Selected = value));
                            contentBuilder.AddComponentParameter(580, "CheckedExpression", selectedExpression);
                            contentBuilder.CloseComponent();
                            contentBuilder.AddMarkupContent(581, "\r\n                                ");
                            contentBuilder.OpenElement(582, "span");
                            contentBuilder.AddAttribute(583, "class", "return-dialog-import-text");
                            contentBuilder.AddAttribute(584, CssScopeAttribute);
                            contentBuilder.AddContent(585, item.Label);
                            contentBuilder.AddMarkupContent(586, "\r\n                                    ");
                            contentBuilder.OpenElement(587, "span");
                            contentBuilder.AddAttribute(588, "class", "return-dialog-import-date");
                            contentBuilder.AddAttribute(589, CssScopeAttribute);
                            contentBuilder.AddContent(590, "zuletzt versendet am ");
                            // If LastSendDate is null, the ?. operators give null, and the date
                            // and time render as empty text around the fixed words. Otherwise the
                            // date uses day.month.year and the time a 24-hour clock.
                            contentBuilder.AddContent(591, item.LastSendDate?.ToString("dd.MM.yyyy"));
                            contentBuilder.AddContent(592, " um ");
                            contentBuilder.AddContent(593, item.LastSendDate?.ToString("HH:mm"));
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                            contentBuilder.CloseElement();
                        }
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(595);
                dialogBuilder.AddAttribute(596, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(597);
                    buttonsBuilder.AddComponentParameter(598, "Content", "Abbrechen");
                    buttonsBuilder.AddComponentParameter(599, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showReturnDialog = false));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(601);
                    buttonsBuilder.AddComponentParameter(602, "Content", "OK");
                    buttonsBuilder.AddComponentParameter(603, "IsPrimary", true);
                    // OK only calls OnReturnDialogConfirm. Nothing here clears _showReturnDialog,
                    // so the dialog stays open until that handler closes it.
                    buttonsBuilder.AddComponentParameter(604, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReturnDialogConfirm));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SfDialog>(606);
            builder.AddComponentParameter(607, "Width", "560px");
            builder.AddComponentParameter(608, "IsModal", true);
            builder.AddComponentParameter(609, "ShowCloseIcon", true);
            builder.AddComponentParameter(610, "Visible", _showSendImportDialog);
            builder.AddComponentParameter(611, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showSendImportDialog = value));
            builder.AddAttribute(612, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(613);
                dialogBuilder.AddAttribute(614, "Header", (RenderFragment)(headerBuilder =>
                {
                    // The header follows _sendImportForcePrint: when it is true, the wording names
                    // sending by letter; when it is false, it names KIM.
                    headerBuilder.AddContent(615, _sendImportForcePrint ? "Importe (erneut) per Brief versenden" : "Importe (erneut) per KIM versenden");
                }));
                dialogBuilder.AddAttribute(616, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(617, "div");
                    contentBuilder.AddAttribute(618, "class", "return-dialog-section");
                    contentBuilder.AddAttribute(619, CssScopeAttribute);
                    contentBuilder.OpenElement(620, "div");
                    contentBuilder.AddAttribute(621, "class", "return-dialog-radios");
                    contentBuilder.AddAttribute(622, CssScopeAttribute);

                    contentBuilder.OpenComponent<SfRadioButton<string>>(623);
                    contentBuilder.AddComponentParameter(624, "Label", "Jeweils neuesten Import eines jeden ausgewählten Arztes");
                    contentBuilder.AddComponentParameter(625, "Name", "sendImportMode");
                    // Both radios use the name "sendImportMode" and read _sendImportMode, so the
                    // one whose constant equals the field shows as checked. Changes go through
                    // OnSendImportModeChanged, not through a plain assignment.
                    contentBuilder.AddComponentParameter(626, "Value", SendImportModeNewest);
                    contentBuilder.AddComponentParameter(627, "Checked", _sendImportMode);
                    contentBuilder.AddComponentParameter(628, "CheckedChanged", EventCallback.Factory.Create<string>(this, OnSendImportModeChanged));
                    contentBuilder.CloseComponent();

                    contentBuilder.OpenComponent<SfRadioButton<string>>(630);
                    contentBuilder.AddComponentParameter(631, "Label", "Bestimmte Importe auswählen");
                    contentBuilder.AddComponentParameter(632, "Name", "sendImportMode");
                    contentBuilder.AddComponentParameter(633, "Value", SendImportModeSpecific);
                    contentBuilder.AddComponentParameter(634, "Checked", _sendImportMode);
                    contentBuilder.AddComponentParameter(635, "CheckedChanged", EventCallback.Factory.Create<string>(this, OnSendImportModeChanged));
                    contentBuilder.CloseComponent();

                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(637, "div");
                    contentBuilder.AddAttribute(638, "class", "return-dialog-section");
                    contentBuilder.AddAttribute(639, CssScopeAttribute);
                    contentBuilder.AddMarkupContent(640, "<div class=\"return-dialog-label\" b-jya0hbbvs6>Importe der ausgewählten Ärzte:</div>");
                    if (_sendImportDoctors.Count > 1)
                    {
                        contentBuilder.AddMarkupContent(641, "<div class=\"return-dialog-hint\" b-jya0hbbvs6><span class=\"fa-sharp-duotone fa-light fa-circle-info me-2\" b-jya0hbbvs6></span>\r\n                        Importe, die ein Arzt nicht hat, werden bei ihm übergangen.\r\n                    </div>");
                    }
                    contentBuilder.OpenElement(642, "div");
                    // In specific mode the class is "return-dialog-imports " with a trailing
                    // space; in the other mode "send-import-inactive" is appended. A click
                    // anywhere in the list sets _sendImportMode to the specific mode by assigning
                    // the field directly, not through OnSendImportModeChanged. Example: ticking a
                    // box in newest mode also switches the mode, and the inactive class drops on
                    // re-render.
                    contentBuilder.AddAttribute(643, "class", "return-dialog-imports " + (_sendImportMode == SendImportModeSpecific ? "" : "send-import-inactive"));
                    contentBuilder.AddAttribute(644, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _sendImportMode = SendImportModeSpecific));
                    contentBuilder.AddAttribute(645, CssScopeAttribute);
                    foreach (SendImportItem item in _sendImportItems)
                    {
                        // As in the return dialog, each item's checkbox captures its own item and
                        // writes Selected back onto it. Items are matched by position because no
                        // key is set.
                        Expression<Func<bool>> selectedExpression = () => item.Selected;

                        contentBuilder.OpenElement(646, "label");
                        contentBuilder.AddAttribute(647, "class", "return-dialog-import");
                        contentBuilder.AddAttribute(648, CssScopeAttribute);
                        contentBuilder.OpenComponent<SfCheckBox<bool>>(649);
                        contentBuilder.AddComponentParameter(650, "Checked", item.Selected);
                        contentBuilder.AddComponentParameter(651, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => item.Selected = value));
                        contentBuilder.AddComponentParameter(652, "CheckedExpression", selectedExpression);
                        contentBuilder.CloseComponent();
                        contentBuilder.AddMarkupContent(653, "\r\n                            ");
                        contentBuilder.OpenElement(654, "span");
                        contentBuilder.AddAttribute(655, "class", "return-dialog-import-text");
                        contentBuilder.AddAttribute(656, CssScopeAttribute);
                        contentBuilder.AddContent(657, item.Label);
                        // The per-import count shows only when more than one doctor is chosen.
                        // Example: DoctorCount 2 with three chosen doctors renders "bei 2 von 3
                        // Ärzten vorhanden". AddContent turns both numbers into text.
                        if (_sendImportDoctors.Count > 1)
                        {
                            contentBuilder.OpenElement(658, "span");
                            contentBuilder.AddAttribute(659, "class", "return-dialog-import-date");
                            contentBuilder.AddAttribute(660, CssScopeAttribute);
                            contentBuilder.AddContent(661, "bei ");
                            contentBuilder.AddContent(662, item.DoctorCount);
                            contentBuilder.AddContent(663, " von ");
                            contentBuilder.AddContent(664, _sendImportDoctors.Count);
                            contentBuilder.AddMarkupContent(665, " Ärzten vorhanden");
                            contentBuilder.CloseElement();
                        }
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(667);
                dialogBuilder.AddAttribute(668, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(669);
                    buttonsBuilder.AddComponentParameter(670, "Content", "Abbrechen");
                    buttonsBuilder.AddComponentParameter(671, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showSendImportDialog = false));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(673);
                    buttonsBuilder.AddComponentParameter(674, "Content", "OK");
                    buttonsBuilder.AddComponentParameter(675, "IsPrimary", true);
                    // OK hands off to OnSendImportDialogConfirm and does not close the dialog
                    // here. Abbrechen only clears _showSendImportDialog and keeps the mode and
                    // ticks as they are.
                    buttonsBuilder.AddComponentParameter(676, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSendImportDialogConfirm));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SfDialog>(678);
            builder.AddComponentParameter(679, "Width", "560px");
            builder.AddComponentParameter(680, "IsModal", true);
            builder.AddComponentParameter(681, "ShowCloseIcon", false);
            // The mixed-send warning has no close icon. Its two buttons call
            // OnSendImportMixedCancel or OnSendImportMixedConfirm instead of setting the flag, so
            // those handlers decide how the dialog closes and what happens next.
            builder.AddComponentParameter(682, "Visible", _showSendImportMixedDialog);
            builder.AddComponentParameter(683, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showSendImportMixedDialog = value));
            builder.AddAttribute(684, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(685);
                dialogBuilder.AddAttribute(686, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(687, "Gemischter Versand nicht möglich");
                }));
                dialogBuilder.AddAttribute(688, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.AddMarkupContent(689, "<div class=\"return-dialog-section\" b-jya0hbbvs6>\r\n                Für mindestens einen ausgewählten Arzt steht bereits ein Versand über den jeweils anderen\r\n                Weg aus. Ein gemischter Versand per KIM-Mail und per Brief ist nicht möglich – alle offenen\r\n                Aussendungen eines Arztes gehen immer über einen Weg hinaus.\r\n            </div>\r\n            ");
                    contentBuilder.OpenElement(690, "div");
                    contentBuilder.AddAttribute(691, "class", "return-dialog-section");
                    contentBuilder.AddAttribute(692, CssScopeAttribute);
                    contentBuilder.AddMarkupContent(693, "\r\n                Die bereits vorgemerkten Benachrichtigungen dieser Ärzte werden daher\r\n                ");
                    contentBuilder.OpenElement(694, "strong");
                    contentBuilder.AddAttribute(695, CssScopeAttribute);
                    // _sendImportMixedTarget goes into the fixed sentence in bold, between "werden
                    // daher" and "verschickt". It is rendered as encoded text.
                    contentBuilder.AddContent(696, _sendImportMixedTarget);
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(697, " verschickt.\r\n            ");
                    contentBuilder.CloseElement();
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(699);
                dialogBuilder.AddAttribute(700, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(701);
                    buttonsBuilder.AddComponentParameter(702, "Content", "Abbrechen");
                    buttonsBuilder.AddComponentParameter(703, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSendImportMixedCancel));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(705);
                    buttonsBuilder.AddComponentParameter(706, "Content", "Fortfahren");
                    buttonsBuilder.AddComponentParameter(707, "IsPrimary", true);
                    buttonsBuilder.AddComponentParameter(708, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSendImportMixedConfirm));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<SfDialog>(710);
            builder.AddComponentParameter(711, "Width", "520px");
            builder.AddComponentParameter(712, "IsModal", true);
            builder.AddComponentParameter(713, "ShowCloseIcon", true);
            // The alias dialog is bound two-way to _showRemoveAliasDialog. Its text names
            // _aliasToRemove and _aliasRemovePrimary through GetDoctorLabel, so both fields have
            // to be set before the flag is raised.
            builder.AddComponentParameter(714, "Visible", _showRemoveAliasDialog);
            builder.AddComponentParameter(715, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => _showRemoveAliasDialog = value));
            builder.AddAttribute(716, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<DialogTemplates>(717);
                dialogBuilder.AddAttribute(718, "Header", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddContent(719, "Alias-Adresse trennen");
                }));
                dialogBuilder.AddAttribute(720, "Content", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(721, "div");
                    contentBuilder.AddAttribute(722, "class", "return-dialog-section");
                    contentBuilder.AddAttribute(723, CssScopeAttribute);
                    contentBuilder.AddMarkupContent(724, "\r\n                Soll die Adresse\r\n                ");
                    contentBuilder.OpenElement(725, "strong");
                    contentBuilder.AddAttribute(726, CssScopeAttribute);
                    contentBuilder.AddContent(727, GetDoctorLabel(_aliasToRemove));
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(728, "\r\n                wieder als eigenständiger Arzt geführt und von\r\n                ");
                    contentBuilder.OpenElement(729, "strong");
                    contentBuilder.AddAttribute(730, CssScopeAttribute);
                    contentBuilder.AddContent(731, GetDoctorLabel(_aliasRemovePrimary));
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(732, "\r\n                getrennt werden?\r\n            ");
                    contentBuilder.CloseElement();
                    contentBuilder.AddMarkupContent(734, "<div class=\"return-dialog-section\" b-jya0hbbvs6>\r\n                Die über die Alias-Zuordnung übertragenen Untersuchungen und Versandprotokolle werden\r\n                auf die getrennte Adresse zurückgeschrieben; ihr Versandstatus wird neu berechnet.\r\n            </div>");
                }));
                dialogBuilder.CloseComponent();

                dialogBuilder.OpenComponent<DialogButtons>(736);
                dialogBuilder.AddAttribute(737, "ChildContent", (RenderFragment)(buttonsBuilder =>
                {
                    buttonsBuilder.OpenComponent<DialogButton>(738);
                    buttonsBuilder.AddComponentParameter(739, "Content", "Abbrechen");
                    buttonsBuilder.AddComponentParameter(740, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showRemoveAliasDialog = false));
                    buttonsBuilder.CloseComponent();

                    buttonsBuilder.OpenComponent<DialogButton>(742);
                    buttonsBuilder.AddComponentParameter(743, "Content", "Trennen");
                    buttonsBuilder.AddComponentParameter(744, "IsPrimary", true);
                    // Trennen only calls OnRemoveAliasConfirm and does not close the dialog
                    // itself. Abbrechen and the close icon clear the flag and leave the two alias
                    // fields as they are.
                    buttonsBuilder.AddComponentParameter(745, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnRemoveAliasConfirm));
                    buttonsBuilder.CloseComponent();
                }));
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}

using FluentValidation;
using ObbeVia.BO.Doctors;
using ObbeVia.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Mail;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Notifications;
using static Microsoft.AspNetCore.Components.Web.RenderMode;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using ContextMenuItem = Syncfusion.Blazor.Navigations.ContextMenuItem;
using Syncfusion.Blazor.RichTextEditor;
using System.Linq.Expressions;
using Syncfusion.Blazor.DocumentEditor;

namespace ObbeVia.Shared.Pages.Doctors
{
    // The route "/doctors/exams" is declared once, by @page in DoctorsExams.razor.
    public partial class DoctorsExams : ComponentBase, IAsyncDisposable
    {
        private RenderFragment AliasAddressesDetail(Doctor doctor) => builder =>
        {
            // While this doctor's aliases are loading, only the waiting notice is rendered, so no
            // grid is built over a list that is still being filled. A null doctor matches only
            // when the loading hash is also null.
            if (_loadingAliasesForHash == doctor?.NormalizedHash)
            {
                builder.AddMarkupContent(0, "<div class=\"detail-view\">Bitte warten... Alias-Adressen werden geladen...</div>");
                return;
            }

            List<Doctor> aliases = doctor?.AliasAddresses;
            if (aliases != null && aliases.Count > 0)
            {
                builder.OpenComponent<SfGrid<Doctor>>(1);
                // Passes the same list instance checked above, so an empty or null list never
                // reaches the grid and falls through to the notice instead.
                builder.AddComponentParameter(2, "DataSource", (IEnumerable<Doctor>)doctor.AliasAddresses);
                builder.AddComponentParameter(3, "Height", "300px");
                builder.AddComponentParameter(4, "AllowFiltering", true);
                builder.AddComponentParameter(5, "AllowResizing", true);
                builder.AddComponentParameter(6, "AllowSorting", true);
                builder.AddComponentParameter(7, "AllowPaging", true);
                builder.AddComponentParameter(8, "ClipMode", ClipMode.EllipsisWithTooltip);
                builder.AddComponentParameter(9, "ContextMenuItems", _aliasContextMenu);
                builder.AddComponentParameter(10, "ChildContent", AliasGridContent(doctor));
                builder.CloseComponent();
                return;
            }

            builder.AddMarkupContent(11, "<div class=\"detail-view\">Für diesen Arzt sind keine Alias-Adressen hinterlegt.</div>");
        };

        private RenderFragment AliasGridContent(Doctor doctor) => builder =>
        {
            builder.OpenComponent<GridEvents<Doctor>>(0);
            // The doctor is captured per detail row, so a menu click is handled for the parent
            // doctor whose aliases are shown.
            builder.AddComponentParameter(1, "ContextMenuItemClicked",
                EventCallback.Factory.Create<ContextMenuClickEventArgs<Doctor>>(this, args => OnAliasContextMenuClick(doctor, args)));
            builder.CloseComponent();

            builder.OpenComponent<GridPageSettings>(2);
            builder.AddComponentParameter(3, "PageSize", 20);
            builder.CloseComponent();

            builder.OpenComponent<GridFilterSettings>(4);
            builder.AddComponentParameter(5, "Type", Syncfusion.Blazor.Grids.FilterType.Excel);
            builder.CloseComponent();

            builder.OpenComponent<GridColumns>(6);
            // The method group is cast to RenderFragment so it is passed as the child content
            // delegate rather than being invoked.
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)AliasColumns);
            builder.CloseComponent();
        };

        private RenderFragment<object> DoctorTypeTemplate => context => builder =>
        {
            // The template receives an untyped row. A missing or non-Doctor row is labelled
            // "Facharzt", as is every type other than Hausarzt.
            var doctor = context as Doctor;
            builder.OpenElement(0, "span");
            builder.AddContent(1, doctor != null && doctor.Type == DoctorType.Hausarzt ? "Hausarzt" : "Facharzt");
            builder.CloseElement();
        };

        /// <summary>
        /// Detail row of the doctor grid (DoctorsExams.PageMarkup): the imports and alias tabs of
        /// normalGridTemplate in DoctorsExams.razor.
        /// </summary>
        private void BuildDetailTemplate(RenderTreeBuilder builder, object context)
        {
            builder.AddContent(0, normalGridTemplate(context));
        }

        /// <summary>
        /// Cell of the "Typ" column (DoctorsExams.PageMarkup): Hausarzt or Facharzt, as DoctorTypeTemplate renders it.
        /// </summary>
        private void BuildTypeTemplate(RenderTreeBuilder builder, object context)
        {
            builder.AddContent(0, DoctorTypeTemplate(context));
        }

        /// <summary>
        /// Columns of the alias grid in AliasGridContent: the address and identifier columns of the doctor grid.
        /// </summary>
        private void AliasColumns(RenderTreeBuilder builder)
        {
            BuildDoctorAddressColumns(builder);
        }

        /// <summary>
        /// "Nicht verschicken" (datanormalGridTemplate): wie der Kontextmenüpunkt "nicht verschicken",
        /// für den ausgewählten Arzt.
        /// </summary>
        private async Task OnCancelDoctorSend(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            if (_selectedDoctor is not { } doctor)
            {
                return;
            }

            if (!doctor.TryMarkNotSending(id => _csvImportsLookup.GetValueOrDefault(id)?.ImportDateTime))
            {
                ToastService.ShowToast(new ToastOption
                {
                    Type = ToastType.Info,
                    Title = "Kein offener Versand",
                    Content = "Für diesen Arzt liegt kein zu versendender Import vor –<br/>der Status wurde nicht auf \"nicht versenden\" geändert."
                });
                return;
            }

            await Proxy.UpdateDoctorAsync(doctor, "", true);
            _pendingSelectionHash = doctor.NormalizedHash;
            await _grid!.Refresh(false);
        }

        /// <summary>
        /// "Erneut versenden" (datanormalGridTemplate): merkt den neuesten Import des ausgewählten
        /// Arztes zum erneuten Versand vor (KIM- oder Druck-/Postlauf), wie OnResendImport.
        /// </summary>
        private async Task OnResendDoctor(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            if (_selectedDoctor is not { } doctor)
            {
                return;
            }

            if (GetNewestImportId(doctor) is not int csvImportId)
            {
                ShowNoImportToast();
                return;
            }

            await OnResendImport(doctor, csvImportId);
        }

        /// <summary>
        /// "Brief" (datanormalGridTemplate): öffnet für den ausgewählten Arzt den Dialog
        /// "Importe (erneut) per Brief versenden".
        /// </summary>
        private void OnOpenCorrespondence(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        {
            if (_selectedDoctor is not { } doctor)
            {
                return;
            }

            OpenSendImportDialog([doctor], forcePrint: true);
        }
    }
}

using Blazilla;
using FluentValidation;
using ObbeVia.BO.Doctors;
using ObbeVia.BO.Docuware;
using ObbeVia.BO.Process;
using ObbeVia.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using ObbeVia.Shared.Forms.Process;
using ObbeVia.Shared.Services.UserSettingsState;
using System.Net.Mail;
using Syncfusion.Blazor.Data;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Notifications;
using static Microsoft.AspNetCore.Components.Web.RenderMode;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Calendars;
using static ObbeVia.BO.Overview.Config;
using static ObbeVia.BO.Overview.FilterOptions;
using Syncfusion.Blazor.DropDowns;
using ContextMenuItem = Syncfusion.Blazor.Navigations.ContextMenuItem;
using Syncfusion.Blazor.RichTextEditor;
using System.Linq.Expressions;
using Syncfusion.Blazor.DocumentEditor;
using static ObbeVia.BO.ApplicationUserPublic;

namespace ObbeVia.Shared.Pages.Doctors
{
    [Route("/doctors/exams")]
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
                // Cast to object so the parameter is passed as a plain value rather than being
                // picked by a typed overload.
                builder.AddComponentParameter(9, "ContextMenuItems", (object)_aliasContextMenu);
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
            // "Facharzt", as is every type other than GeneralPractitioner.
            var doctor = context as Doctor;
            builder.OpenElement(0, "span");
            builder.AddContent(1, doctor != null && doctor.Type == DoctorType.GeneralPractitioner ? "Hausarzt" : "Facharzt");
            builder.CloseElement();
        };
    }
}

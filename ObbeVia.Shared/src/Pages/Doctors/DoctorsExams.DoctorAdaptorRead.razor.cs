/*
 * Supplies the doctors grid with data through a Syncfusion custom data adaptor nested in the
 * DoctorsExams page. ReadAsync loads every doctor through the proxy, then applies the grid's
 * search, sort and filter requests in that order. It stores the matching total in
 * _totalRecordCount before paging. A load failure shows an error toast and returns an empty
 * result.
 */
using ObbeVia.BO;
using ObbeVia.BO.Doctors;
using ObbeVia.Proxy;
using ObbeVia.Shared.Pages.Components;
using ObbeVia.Shared.Pages.Doctors.Components;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;

namespace ObbeVia.Shared.Pages.Doctors;

public partial class DoctorsExams : ComponentBase, IAsyncDisposable
{
    public partial class DoctorCustomAdaptor : DataAdaptor
    {
        public override async Task<object> ReadAsync(Syncfusion.Blazor.DataManagerRequest dm, string? key = null)
        {
            List<Doctor> doctors;
            try
            {
                // The whole list is fetched on every read, and all later steps run in memory.
                doctors = await Proxy.GetDoctorsAsync("");
                _loadFailed = false;
            }
            catch (Exception)
            {
                _loadFailed = true;
                ToastService.ShowToast(new()
                {
                    Type = ToastType.Error,
                    Title = "Ärzte konnten nicht geladen werden",
                    Content = "Die Ärzte konnten aus der Datenbank nicht geladen werden. Bitte prüfen Sie das Datenbankschema.",
                });
                // The empty result keeps the shape the grid asked for, so the grid renders no rows
                // instead of failing.
                IEnumerable<Doctor> empty = Enumerable.Empty<Doctor>();
                return dm.RequiresCounts
                    ? new Syncfusion.Blazor.Data.DataResult { Result = empty, Count = 0 }
                    : (object)empty;
            }
            IEnumerable<Doctor> DataSource = doctors;

            if (dm.Search != null && dm.Search.Count > 0)
                DataSource = Syncfusion.Blazor.DataOperations.PerformSearching(DataSource, dm.Search);
            if (dm.Sorted != null && dm.Sorted.Count > 0)
                DataSource = Syncfusion.Blazor.DataOperations.PerformSorting(DataSource, dm.Sorted);
            if (dm.Where != null && dm.Where.Count > 0)
                DataSource = Syncfusion.Blazor.DataOperations.PerformFiltering(DataSource, dm.Where, dm.Where[0].Operator);

            // The count is taken after filtering but before paging: 40 matches with Skip 20 and
            // Take 10 return 10 rows with Count 40.
            int count = DataSource.Count();

            _totalRecordCount = count;

            // A Skip or Take of 0 skips that paging step.
            if (dm.Skip != 0)
                DataSource = Syncfusion.Blazor.DataOperations.PerformSkip(DataSource, dm.Skip);
            if (dm.Take != 0)
                DataSource = Syncfusion.Blazor.DataOperations.PerformTake(DataSource, dm.Take);
            return dm.RequiresCounts ? new Syncfusion.Blazor.Data.DataResult { Result = DataSource, Count = count } : (object)DataSource;
        }
    }
}

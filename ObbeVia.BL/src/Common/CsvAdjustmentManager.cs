/*
 * Loads, saves and deletes CSV adjustment sets and their ordered steps, with each call opening and
 * disposing its own ConfigDbContext. Reading returns untracked sets filtered by screening system
 * and module, and steps are sorted by Order. On save, steps are renumbered from their list
 * position. An existing set gets its fields copied and its steps replaced wholesale. Deleting logs
 * any exception and returns false instead of throwing.
 */
using Microsoft.EntityFrameworkCore;
using ObbeVia.BO.Common;
using ObbeVia.Interfaces;
using ObbeVia.BO;
using ObbeVia.DA;

namespace ObbeVia.BL.Common;

public class CsvAdjustmentManager
{
    private readonly ILogService _logger;
    private readonly IAppState _appState;

    public CsvAdjustmentManager(ILogService logger, IAppState appState)
    {
        _logger = logger;
        _appState = appState;
    }


    /// <summary>
    /// A null or whitespace screeningSystem, or a null module, skips filtering on that field;
    /// results are sorted by Name.
    /// </summary>
    public async Task<List<CsvAdjustmentSet>> GetAdjustmentSetsAsync(string? screeningSystem, ProgramModule? module)
    {
        await using var ctx = new ConfigDbContext();
        var query = ctx.CsvAdjustmentSetSet.AsNoTracking().Include(s => s.Steps).AsQueryable();

        if (!string.IsNullOrWhiteSpace(screeningSystem))
        {
            // Sets with an empty ScreeningSystem match every requested system, so filter "A"
            // returns sets with "A" and "".
            query = query.Where(s => s.ScreeningSystem == screeningSystem || s.ScreeningSystem == "");
        }

        if (module.HasValue)
        {
            query = query.Where(s => s.ProgramModule == module || s.ProgramModule == null);
        }

        var list = await query.OrderBy(s => s.Name).ToListAsync();

        foreach (var set in list)
        {
            // Steps are sorted in memory after loading; since the query used AsNoTracking, this
            // reassignment is never saved.
            set.Steps = set.Steps.OrderBy(st => st.Order).ToList();
        }
        return list;
    }

    public async Task<int> SaveAdjustmentSetAsync(CsvAdjustmentSet set)
    {
        await using var ctx = new ConfigDbContext();

        // Update order indices based on the list order
        for (int i = 0; i < set.Steps.Count; i++)
        {
            // Callers reorder steps by reordering the list, e.g. steps [x, y, z] get Order 0, 1,
            // 2.
            set.Steps[i].Order = i;
        }

        if (set.Id == 0)
        {
            set.CreatedAt = DateTime.Now;
            ctx.CsvAdjustmentSetSet.Add(set);
        }
        else
        {
            var existing = await ctx.CsvAdjustmentSetSet.Include(s => s.Steps).FirstOrDefaultAsync(s => s.Id == set.Id);
            if (existing == null)
            {
                 // An Id missing from the database is reset to 0 so the set is inserted as new.
                 set.Id = 0;
                 set.CreatedAt = DateTime.Now;
                 ctx.CsvAdjustmentSetSet.Add(set);
            }
            else
            {
                existing.Name = set.Name;
                existing.ScreeningSystem = set.ScreeningSystem;
                existing.ProgramModule = set.ProgramModule;
                existing.Variant = set.Variant;

                // Alte Steps löschen und wieder hinzufügen für einen schnellen Ersatz
                ctx.CsvAdjustmentStepSet.RemoveRange(existing.Steps);
                // The new step objects copy only the listed fields, and the removed rows are
                // deleted on SaveChangesAsync.
                existing.Steps = set.Steps.Select(st => new CsvAdjustmentStep
                {
                    Order = st.Order,
                    Scope = st.Scope,
                    ColumnName = st.ColumnName,
                    IsRegex = st.IsRegex,
                    SearchPattern = st.SearchPattern,
                    ReplaceValue = st.ReplaceValue,
                }).ToList();

                // Reassigned so the returned Id comes from the tracked entity.
                set = existing;
            }
        }

        await ctx.SaveChangesAsync();
        return set.Id;
    }

    public async Task<bool> DeleteAdjustmentSetAsync(int id)
    {
        try
        {
            await using var ctx = new ConfigDbContext();
            var set = await ctx.CsvAdjustmentSetSet.FirstOrDefaultAsync(s => s.Id == id);
            // A missing id and a failure both return false.
            if (set == null) return false;

            ctx.CsvAdjustmentSetSet.Remove(set);
            await ctx.SaveChangesAsync();
            return true;
        }
        catch (Exception ex)
        {
            _logger.Log(MMLogLevel.Error, $"Fehler beim Löschen des CSV-Anpassungs-Sets {id}: {ex.Message}", ex);
            return false;
        }
    }
}

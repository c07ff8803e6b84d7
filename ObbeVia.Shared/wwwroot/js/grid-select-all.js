// ES module of the exams grids (Pages/Healthy/HealthyExams, Pages/Doctors/DoctorsExams), loaded with
// JS import "./_content/ObbeVia.Shared/js/grid-select-all.js".
// Strg+A inside the grid with the given element id marks the rows of the page the grid shows; the page
// component is told through its [JSInvokable] OnSelectAllShortcut, so it can point out that only the
// current page was marked when the grid holds more records.

const handlers = new Map();

export function registerSelectAll(gridId, dotNetRef) {
    unregisterSelectAll(gridId);

    const handler = function (e) {
        if (!(e.ctrlKey || e.metaKey) || e.altKey || (e.key !== 'a' && e.key !== 'A')) {
            return;
        }

        const grid = document.getElementById(gridId);
        if (!grid || !grid.contains(e.target)) {
            return;
        }

        // Text fields in the grid (search box, filter, edit row) keep their own Strg+A.
        const target = e.target;
        if (target && (target.tagName === 'INPUT' || target.tagName === 'TEXTAREA' || target.isContentEditable)) {
            return;
        }

        dotNetRef.invokeMethodAsync('OnSelectAllShortcut');
    };

    // Capture phase, so the shortcut is seen before the grid handles the key itself.
    document.addEventListener('keydown', handler, true);
    handlers.set(gridId, handler);
}

export function unregisterSelectAll(gridId) {
    const handler = handlers.get(gridId);
    if (handler) {
        document.removeEventListener('keydown', handler, true);
        handlers.delete(gridId);
    }
}

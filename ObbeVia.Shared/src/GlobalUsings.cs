// ToastService, ToastOption und ToastType werden von fast allen Seiten verwendet (auch von solchen ohne
// eigenes using auf ObbeVia.Shared.Services).
global using ObbeVia.Shared.Services;

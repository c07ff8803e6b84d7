/*
 * Settings objects that report which program module they belong to.
 */
namespace ObbeVia.BO.Common
{
    public interface ITypedSettings
    {
        ProgramModule SettingsType { get; }
    }
}

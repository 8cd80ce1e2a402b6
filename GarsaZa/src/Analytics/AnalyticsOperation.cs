/*
 * Lists the three setup actions that an analytics operation can name.
 */
namespace GarsaZa.Analytics {
    public enum AnalyticsOperation {
        Install,
        Uninstall,
        Reinstall
    };
}

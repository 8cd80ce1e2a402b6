/*
 * Outcome values for an operation; None is the enum's default, zero value.
 */
namespace GarsaZa.Models {
    public enum OperationResult {
        None,
        Success,
        Error,
        Reboot,
        Cancelled
    };
}

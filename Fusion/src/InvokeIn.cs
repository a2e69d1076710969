/*
 * Four targets for invoking work; Default is zero, hence the default value.
 */
namespace Fusion {
    public enum InvokeIn {
        Default,
        Background,
        DomainLogic,
        UI,
    }
}

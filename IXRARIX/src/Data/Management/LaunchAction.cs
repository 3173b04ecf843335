/*
 * Launch choice: run normally or exit.
 */
namespace IXRARIX.Data.Management {
    public enum LaunchAction {
        Normal,
        Exit
    }
}

/*
 * Change result carrying a settable error message, an error flag and warning text.
 */
namespace IXRARIX.Data.Management {
    public interface IChange {
        string ErrorMsg { get; set; }

        bool HasError { get; }

        string Warning { get; }
    }
}

/*
 * Undo and redo levels Analysis, Design and Reporting, with implicit values 0, 1 and 2.
 */
namespace IXRARIX.Data.Management {
    public enum UndoRedoLevel {
        Analysis,
        Design,
        Reporting
    };
}

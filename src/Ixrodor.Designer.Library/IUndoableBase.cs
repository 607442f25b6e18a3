/*
 * Undo contract: apply changes, undo or redo them, or undo all of them.
 */
namespace Ixrodor.Designer.Library
{
    public interface IUndoableBase
    {
        void ApplyChanges();
        void UndoChanges();
        void RedoChanges();
        void UndoAll();
    }
}

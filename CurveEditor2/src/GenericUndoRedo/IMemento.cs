/*
 * Memento contract: Restore applies state to a target and returns a memento.
 */
namespace GenericUndoRedo
{
    internal interface IMemento<T>
    {
        IMemento<T> Restore(T target);

        bool IsSupported
        {
            get;
        }
    }
}

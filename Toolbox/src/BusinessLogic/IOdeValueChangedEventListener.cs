/*
 * Receives value updates; the generic method accepts entries of any value type.
 */
namespace Dorrevia.Toolbox.BusinessLogic
{
    public interface IOdeValueChangedEventListener
    {
        void OnValueUpdated<T>(object sender, ODEventArgs<T> e);
    }
}

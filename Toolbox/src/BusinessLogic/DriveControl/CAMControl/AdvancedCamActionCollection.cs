using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Implements a <see cref="KeyedCollection{TKey,TItem}"/> with <see cref="ushort"/> keys and <see cref="AdvancedCamAction"/> implementations for handling a deterministic binary advanced action marker table
    /// </summary>
    internal class AdvancedCamActionCollection : KeyedCollection<ushort, AdvancedCamAction>
    {
        /// <summary>
        /// Returns the <see cref="ushort"/> key of an <see cref="AdvancedCamAction"/> item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override ushort GetKeyForItem(AdvancedCamAction item)
        {
            // The key is read from ActionId. If the Id changes after the action has been stored,
            // the collection keeps the old key until the profile re-keys the entry.
            return item.ActionId;
        }
    }
}

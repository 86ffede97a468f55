using System.Collections.ObjectModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Implements a <see cref="KeyedCollection{TKey,TItem}"/> with <see cref="ushort"/> keys and <see cref="AdvancedCamExitCondition"/> implementations for handling a deterministic binary advanced exit condition table
    /// </summary>
    internal class AdvancedCamExitConditionCollection : KeyedCollection<ushort, AdvancedCamExitCondition>
    {
        /// <summary>
        /// Returns the <see cref="ushort"/> key of an <see cref="AdvancedCamExitCondition"/> item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override ushort GetKeyForItem(AdvancedCamExitCondition item)
        {
            // The key is read from ExitId. An exit condition whose Id changes stays stored under
            // its old key until the profile updates it.
            return item.ExitId;
        }
    }
}

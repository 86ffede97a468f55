/*
 * Orders blocks by their start guide value, lowest first.
 */
using System.Collections;
using System.Collections.Generic;
using Dorrevia.Toolbox.CurveEditor2.Elements;
namespace Dorrevia.Toolbox.CurveEditor2
{
    class BlockComparer : IComparer<Block>
    {
        #region IComparer<Block> Members

        int IComparer<Block>.Compare(Block blk1, Block blk2)
        {
            // Equal start values return 1, never 0.
            return blk1.StartGuideValue < blk2.StartGuideValue ? -1 : 1;
        }

        #endregion
    }
}

using System;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Block that moves the axis at constant speed (a ConstantSpeedBlock of the toolbox); the
    /// sensor alignment blocks build on it.
    /// </summary>
    [Serializable]
    public class ConstantSpeedBlock : Block
    {
        public ConstantSpeedBlock(CurveEditor2 editor, Curve relatedCurve, string blockName, ushort blockId)
            : base(editor, relatedCurve, enumBlockType.ConstantSpeedBlock, blockName, blockId)
        {
        }

        public ConstantSpeedBlock(CurveEditor2 editor, Curve relatedCurve, string blockName, ushort blockId, IConstantSpeedBlock toolboxBlock)
            : base(editor, relatedCurve, enumBlockType.ConstantSpeedBlock, blockName, blockId, toolboxBlock)
        {
        }
    }
}

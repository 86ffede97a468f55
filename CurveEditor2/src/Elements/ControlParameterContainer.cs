/*
 * Exposes a cam profile's two control parameter sets to a property grid, each wrapped once in a
 * ControlParametersGuiWrapper when the container is built.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
	[TypeConverter(typeof(Dorrevia.Toolbox.Util.ComponentModel.PropertySorter))]
    public class ControlParameterContainer : IControlParameterContainer
	{
        /// <summary>
        /// camProfile must not be null. Both sets are read from it only here, and the private
        /// setters mean the wrappers are never replaced afterwards.
        /// </summary>
        public ControlParameterContainer(CamProfile camProfile)
		{
            this.ControlParameterSet1 = new ControlParametersGuiWrapper(camProfile.ControlParameterSet1);
            this.ControlParameterSet2 = new ControlParametersGuiWrapper(camProfile.ControlParameterSet2);
		}

        [Browsable(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Control parameter set 1; If this set should not be exported to the CAM profile, leave one field blank.")]
        [DisplayName("Control set 1")]
        [PropertyOrder(1)]
        public IControlParametersGuiWrapper ControlParameterSet1 { get; private set; }

        [Browsable(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Control parameter set 2; If this set should not be exported to the CAM profile, leave one field blank.")]
        [DisplayName("Control set 2")]
        [PropertyOrder(2)]
        public IControlParametersGuiWrapper ControlParameterSet2 { get; private set; }        

        /// <summary>
        /// Returning an empty string replaces the default type-name text wherever this object is
        /// shown as a string, such as its row in a property grid.
        /// </summary>
        public override string ToString()
        {
            return string.Empty;
        }
	}
}

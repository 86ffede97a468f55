/*
 * Settings of one cam switch: Position mode uses OnPosition and OffPosition, Time mode uses
 * OnPosition and OffTime.
 */
#region Using directives
#endregion

namespace Dorrevia.Toolbox.DigitalCamSwitch
{
	internal class SwitchInstance
	{
		public eDcsAxisDirection AxisDirection { get; set; }

		public eDcsCamSwitchMode SwitchType { get; set; } // Time or position

		public float OnPosition { get; set; }

		public float OffPosition { get; set; }

		public int OffTime { get; set; }
	}
}

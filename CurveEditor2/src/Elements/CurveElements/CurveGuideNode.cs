/*
 * A plain curve guide node that backs itself with a CAMControl.GuideNode under a free id from the
 * curve. It shows its name in the property grid, hides its id, and labels itself from that id.
 */
using System.Windows;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;

namespace Dorrevia.Toolbox.CurveEditor2.Elements.CurveElements
{
	internal class CurveGuideNode : GuideNode
	{
		#region constructor

		public CurveGuideNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point, double speed)
			: base(editor, relatedCurve, nodeName, point, speed)
		{
		}
		
		#endregion constructor
		#region toolbox relation
		protected override void CreateToolboxNode()
		{
			ushort nr = RelatedCurve.GetFreeNodeId();
			// The full namespace separates the toolbox GuideNode from the editor base class of the
			// same name. The empty ushort array starts the node with no entries.
			ToolboxGuideNode = new BusinessLogic.DriveControl.CAMControl.GuideNode(nr,
				new ushort[]{});
		}
		#endregion toolbox relation

		#region Properties

		[System.ComponentModel.Browsable(true)]
		public override string Name
		{
			get
			{
				return base.Name;
			}

			set { base.Name = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public override ushort Id
		{
			get
			{
				return base.Id;
			}

			set { base.Id = value; }
		}
		#endregion Properties
		#region updater

			protected override void UpdateName()
			{
				// For example, Id 3 produces "[3]: Guide Node".
				Name = string.Format ("[{0}]: Guide Node", Id);
			}
		#endregion updater


	}
}

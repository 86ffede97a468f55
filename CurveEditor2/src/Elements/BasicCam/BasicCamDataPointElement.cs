/*
 * Wraps a BasicCamDataPoint, held as the base ToolboxGuideNode, as an editable curve node exposing
 * master position, slave position, velocity and acceleration in a property grid. The slave
 * position is stored either in Udu or in degrees, chosen by the curve's ProfileSubType. The degree
 * and Udu setters hand off to each other when the subtype does not match, so only the matching
 * branch writes storage. That branch writes the data point and the base node, then pushes the
 * value onto the neighbouring GuidePoly segments so their end and start positions match this node.
 * ToGuideNode converts the element into an AdvancedCamGuideNode.
 */
using Dorrevia.Toolbox.CurveEditor2.Elements.CurveElements;
using System.Windows;
using System.ComponentModel;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;


namespace Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam
{
	public class BasicCamDataPointElement: GuideNode
	{
		#region constructors

		/// <summary>
		/// The "as" cast yields null when ToolboxGuideNode holds any other node type, and every
		/// member that reads DataPoint depends on it.
		/// </summary>
		private BasicCamDataPoint DataPoint
		{
			get { return ToolboxGuideNode as BasicCamDataPoint; }
		}
		
		public BasicCamDataPointElement(CurveEditor2 editor, Curve relatedCurve, string nodeName, BasicCamDataPoint dataPoint)
			: base(editor, relatedCurve, nodeName, dataPoint)
		{}

		/// <summary>
		/// Speed and Acceleration go through this class's overriding setters, which write into
		/// DataPoint, so the toolbox node must already exist when they run. The float default
		/// widens to the double property.
		/// </summary>
		public BasicCamDataPointElement(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point, double speed, float acceleration = 0f)
			: base(editor, relatedCurve, nodeName, point)
		{
			Speed = speed;
			Acceleration = acceleration;
		}

		#endregion constructors
		#region toolbox relation

		/// <summary>
		/// Each element gets its own BasicCamDataPoint, numbered with an id the curve reports as
		/// free.
		/// </summary>
		protected override void CreateToolboxNode()
		{
			ushort nr = RelatedCurve.GetFreeNodeId();
			ToolboxGuideNode = new BasicCamDataPoint(nr);
		}

		#endregion toolbox relation
		#region Properties

		[System.ComponentModel.Browsable(false)]
		public override ushort Id
		{
			get
			{
				return base.Id;
			}

			set { base.Id = value; }
		}

		//positionX property

		[System.ComponentModel.Browsable(true)]
		[Dorrevia.Toolbox.Util.ComponentModel.PropertyOrderAttribute(2)]
		[DisplayName("Master position")]
		[Description("Master position for this data point.")]
		public override double PositionX
		{
			get
			{
				return base.PositionX;
			}

			set { base.PositionX = value; }
		}

		//PositionY property

		[DisplayName("Slave position")]
		[Description("Axis position for this data point.")]
		public override double PositionY
		{
			get
			{
				return base.PositionY;
			}

			set { base.PositionY = value; }
		}

		[Dorrevia.Toolbox.Util.ComponentModel.PropertyOrderAttribute(3)]
		public override double PositionYDeg
		{
			get
			{
				// Only the representation matching the subtype is stored, so the other unit is
				// derived by conversion.
				if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
				{
					return Helper.ConvertUduToDeg(DataPoint.SlavePosUdu);
				}
				else
				{
					return DataPoint.SlavePosDeg;
				}
			}

			set
			{
				// Routing through the Udu setter keeps clamping and segment updates in that single
				// branch.
				if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
				{
					PositionYUdu = Helper.ConvertDegToUdu(value);
				}
				else
				{
					DataPoint.SlavePosDeg = value;
					base.PositionYDeg = value;

					// Preceding segments end at this node and succeeding segments start here, so
					// both must follow the new position. Each segment is cast to GuidePoly.
					foreach (GuideSegment segment in this.PrecedingSegments)
					{
						(segment as GuidePoly).EndRotorAngleDeg = value;
					}

					foreach (GuideSegment segment in this.SucceedingSegments)
					{
						(segment as GuidePoly).StartPosDeg = value;
					}

				}
			}
		}

		[Dorrevia.Toolbox.Util.ComponentModel.PropertyOrderAttribute(3)]
		public override int PositionYUdu
		{
			get
			{
				if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
				{
					return DataPoint.SlavePosUdu;
				}
				else
				{
					return Helper.ConvertDegToUdu(DataPoint.SlavePosDeg);
				}
			}

			set
			{
				if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
				{
					// ClampPositionY bounds the value before it is truncated to int. The same
					// clamped value is stored, mirrored to the base and sent to the segments.
					var final = (int)ClampPositionY(value);
					DataPoint.SlavePosUdu = final;
					base.PositionYUdu = final;

					foreach (GuideSegment segment in this.PrecedingSegments)
					{
						(segment as GuidePoly).EndRotorAngleUdu = final;
					}

					foreach (GuideSegment segment in this.SucceedingSegments)
					{
						(segment as GuidePoly).StartPosUdu = final;
					}

				}
				else
				{
					// In degree mode the Udu value is converted and written through the
					// PositionYDeg setter. No clamp is applied on that path in this class.
					PositionYDeg = Helper.ConvertUduToDeg(value);
				}
			}
		}

		//Speed property

		[DisplayName("Velocity")]
		[Description("Velocity of the axis in this data point. Given as a factor between the velocity of the axis in relation to the velocity of the guide value (= 1 revolution of the axis per one round of guide value). Note that it is not possible to have “jumps” in the velocity.")]
		[Dorrevia.Toolbox.Util.ComponentModel.PropertyOrderAttribute(4)]
		public override double Speed
		{
			get { return DataPoint.Velocity; }
			// Velocity is kept on the data point and mirrored to the base. This setter itself does
			// not touch the neighbouring segments.
			set
			{
				DataPoint.Velocity = value;
				base.Speed = value;
			}
		}

		[Category("\u200B\u200B\u200BParameters")]
		[DisplayName("Acceleration")]
		[Description("Acceleration of the axis in this data point. The acceleration has to be given as a factor between the acceleration of the axis in relation to the velocity of the guide value (= 1 revolution of axis per square of round of guide value). Note that it is not possible to have “jumps” in the acceleration.")]
		[DefaultValue(0.0f)]
		[Dorrevia.Toolbox.Util.ComponentModel.PropertyOrderAttribute(5)]
		public double Acceleration
		{
			get
			{
				return DataPoint.Acceleration;
			}
			// Unlike the position setters, this does not write to the base node. Each neighbouring
			// segment gets the value as its end or start acceleration and is marked dirty.
			set
			{
				DataPoint.Acceleration = value;
				foreach (GuideSegment segment in this.PrecedingSegments)
				{
					(segment as GuidePoly).EndAcceleration = value;
					segment.SetDirty();
				}

				foreach (GuideSegment segment in this.SucceedingSegments)
				{
					(segment as GuidePoly).StartAcceleration = value;
					segment.SetDirty();
				}
			}
		}

		[System.ComponentModel.Browsable(false)]
		public override bool IsSilent
		{
			get
			{
				return base.IsSilent;
			}

			set { base.IsSilent = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public override bool IsVisible
		{
			get
			{
				return base.IsVisible;
			}

			set { base.IsVisible = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public override GuideSegment DefaultSegment
		{
			get
			{
				return base.DefaultSegment;
			}

			set { base.DefaultSegment = value; }
		}

		[System.ComponentModel.Browsable(false)]
		public override GuideSegmentList PrecedingSegments
		{
			get
			{
				return base.PrecedingSegments;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public override GuideSegmentList SucceedingSegments
		{
			get
			{
				return base.SucceedingSegments;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public override enumNodeType NodeType
		{
			get
			{
				return base.NodeType;
			}
		}

		/// <summary>
		/// Data points report themselves as free unconditionally.
		/// </summary>
		protected override bool IsFree()
		{
			return true;
		}

		//Name property

		[System.ComponentModel.Browsable(false)]
		public override string Name
		{
			get
			{
				return base.Name;
			}

			set { base.Name = value; }
		}


		#endregion Properties

		#region updater

		/// <summary>
		/// For example, Id 7 produces "Data Point 7".
		/// </summary>
		protected override void UpdateName()
		{
			Name = string.Format("Data Point {0}", Id);
		}

		#endregion updater


		#region transformation

		[System.ComponentModel.Browsable(false)]
		public override string ActionIdsOverview
		{
			get
			{
				return base.ActionIdsOverview;
			}

			set { base.ActionIdsOverview = value; }
		}

		/// <summary>
		/// The new node shares this element's editor, curve and name, and its toolbox node comes
		/// from DataPoint.ToAdvancedCamGuideNode. Speed is copied in the initializer, which runs
		/// after the constructor.
		/// </summary>
		public AdvancedCamGuideNode ToGuideNode()
		{
			var node = new AdvancedCamGuideNode(Editor,
				RelatedCurve,
				Name,
				DataPoint.ToAdvancedCamGuideNode())
			{
				Speed = Speed,
			};
			return node;
		}

		#endregion transformation

	}
}

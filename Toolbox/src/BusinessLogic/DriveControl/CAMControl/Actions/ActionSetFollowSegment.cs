using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Manages the follow segment ID as a profile
    /// </summary>
    public sealed class ActionSetFollowSegment : AdvancedCamAction
    {
        /// <summary>
        /// ActionSetFollowSegment Constructor
        /// </summary>
        /// <param name="actionId">Action ID for sorting out new Exit action.</param>
        public ActionSetFollowSegment(ushort actionId) : base(AdvancedCamActionType.SetFollowSegment, actionId, new Parameters())
        {
        }

        /// <summary>
        /// Parameters for SetFollowSegment action.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// Neither ID has a range check here; every ushort value, 0 included, is stored as
            /// given.
            /// </summary>
            private ushort m_nodeId;
            private ushort m_segmentId;

            #region Public Interface

            /// <summary>
            /// Node ID: Specify another node ID than the profile's should follow.
            /// </summary>
            [PropertyOrder(1)]
            [DisplayName("Node ID")]
            [Description("Node ID to get another following segment. When using a non-existing node ID, a notification from the axis is sent.")]
            public ushort NodeId
            {
                get { return m_nodeId; }
                // Unlike most action setters, this one raises no OnParameterChanged.
                set { m_nodeId = value; }
            }

            /// <summary>
            /// Segment ID: Specify the segment ID that will be processed after the segment on the axe specified by the Node ID.
            /// </summary>
            [PropertyOrder(2)]
            [DisplayName("Segment ID")]
            [Description("Segment ID that will be processed after the specified node. When using a non-existing segment ID, a notification from the axis is sent.")]
            public ushort SegmentId
            {
                get { return m_segmentId; }
                set { m_segmentId = value; }
            }

            /// <summary>
            /// Names of the member variables
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Node ID";
                    yield return "Segment ID";
                }
            }

            /// <summary>
            /// Values of the member variables
            /// </summary>
            public override IEnumerable<object> Values
            {
                get
                {
                    yield return NodeId;
                    yield return SegmentId;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Both IDs reset to 0.
                NodeId = 0x0000;
                SegmentId = 0x0000;
            }
            #endregion
        }

    }
}

/*
 * Wraps the items of an advanced CAM profile for the editor: guide and time nodes, and the actions
 * and exit conditions shown in the project tree and property grid. A guide node shows the action
 * IDs of its toolbox node as one comma separated string. Setting that string parses it into ushort
 * IDs and writes them back as the node's whole action list. A guide node can also be turned into a
 * basic CAM data point with the same position and speed. CamAction and CamExit read their name,
 * ID, type and parameters from the toolbox object they hold. Removing either one goes through the
 * advanced CAM profile of the related curve.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam;
using Dorrevia.Toolbox.Util.ComponentModel;
using ProfileGuideNode = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.GuideNode;
using ProfileTimeNode = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.TimeNode;

namespace Dorrevia.Toolbox.CurveEditor2.Elements.CamElements
{
    /// <summary>
    /// Guide node of an advanced CAM profile; the actions it starts are kept in its toolbox node.
    /// </summary>
    [Serializable]
    public class AdvancedCamGuideNode : GuideNode
    {
        public AdvancedCamGuideNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, ProfileGuideNode toolboxNode)
            : base(editor, relatedCurve, nodeName, toolboxNode)
        {
        }

        public AdvancedCamGuideNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point, double speed)
            : base(editor, relatedCurve, nodeName, point, speed)
        {
        }

        protected override void CreateToolboxNode()
        {
            // The new toolbox node takes the ID the related curve hands out and starts with an
            // empty action list.
            ToolboxGuideNode = new ProfileGuideNode(RelatedCurve.GetOrCreateNodeId(), new ushort[0]);
        }

        /// <summary>
        /// IDs of the actions started at this node, comma separated.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Actions")]
        [Description("IDs of the actions started at this node, separated by commas.")]
        [PropertyOrder(6)]
        public override string ActionIdsOverview
        {
            // The toolbox node must be an Isd510Node, or the cast throws. For example, action IDs
            // 3 and 7 read as "3, 7".
            get { return string.Join(", ", ((Isd510Node)ToolboxGuideNode).actionIds.Select(id => id.ToString()).ToArray()); }
            set
            {
                List<ushort> ids = new List<ushort>();
                // Null reads as empty, and empty entries are dropped. So "3,,7" gives 3 and 7,
                // while null or "" leaves the node with no actions.
                foreach (string token in (value ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Every token is parsed before the node is cleared. A token that is not a
                    // number, or is above 65535, makes ushort.Parse throw and leaves the existing
                    // actions unchanged.
                    ids.Add(ushort.Parse(token.Trim()));
                }
                Isd510Node node = (Isd510Node)ToolboxGuideNode;
                // The list is replaced, not merged: after clearing, the parsed IDs are added in
                // the order they were typed.
                node.ClearActions();
                foreach (ushort id in ids)
                {
                    node.AddAction(id);
                }
            }
        }

        /// <summary>
        /// A data point of a basic CAM profile at the same place.
        /// </summary>
        public BasicCamDataPointElement ToBasicDataPoint()
        {
            // The data point gets the same editor, curve and name, and its toolbox point is
            // converted from this node's toolbox guide node. The Y position and speed are then
            // copied from this element.
            BasicCamDataPointElement point = new BasicCamDataPointElement(Editor, RelatedCurve, Name,
                ((ProfileGuideNode)ToolboxGuideNode).ToBasicCamDataPoint());
            point.PositionYDeg = PositionYDeg;
            point.Speed = Speed;
            return point;
        }
    }

    /// <summary>
    /// Event (time) node of an advanced CAM profile.
    /// </summary>
    [Serializable]
    public class AdvancedCamTimeNode : TimeNode
    {
        public AdvancedCamTimeNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, ProfileTimeNode toolboxNode)
            : base(editor, relatedCurve, nodeName, toolboxNode)
        {
        }

        public AdvancedCamTimeNode(CurveEditor2 editor, Curve relatedCurve, string nodeName, Point point, double speed)
            : base(editor, relatedCurve, nodeName, point, speed)
        {
        }
    }

    /// <summary>
    /// An action of an advanced CAM profile as the project tree and property grid show it.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class CamAction : Element
    {
        /// <summary>
        /// The toolbox action this element shows. Parameters returns the action's own parameter
        /// object, so edits made in the grid change the action directly.
        /// </summary>
        private readonly AdvancedCamAction m_action;
        private Curve m_relatedCurve;

        public CamAction(AdvancedCamAction action, CurveEditor2 editor, Curve relatedCurve)
            : base(enumElementType.Action, editor, relatedCurve)
        {
            m_action = action;
        }

        /// <summary>
        /// The name the tree shows for an action: its type and ID.
        /// </summary>
        public static string GetActionName(AdvancedCamActionType type, ushort actionId)
        {
            // For example, an action of some type with ID 4 is shown as "<type> [4]".
            return string.Format("{0} [{1}]", type, actionId);
        }

        [Category("\u200B\u200B\u200BParameters")]
        [PropertyOrder(1)]
        public override string Name
        {
            // The name is always derived from the action, and the setter discards its input, so
            // renaming in the tree changes nothing.
            get { return GetActionName(m_action.Type, m_action.ActionId); }
            set { }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("ID")]
        [ReadOnly(true)]
        [PropertyOrder(2)]
        public override ushort Id
        {
            get { return m_action.ActionId; }
            // The ID belongs to the action, so writes are ignored.
            set { }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Type")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public AdvancedCamActionType Type
        {
            get { return m_action.Type; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Parameters")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyOrder(4)]
        public AdvancedCamParameters Parameters
        {
            get { return m_action.ActionParameters; }
        }

        [Browsable(false)]
        public override Curve RelatedCurve
        {
            get { return m_relatedCurve; }
            protected set { m_relatedCurve = value; }
        }

        public override bool Remove()
        {
            // RelatedCurve.IsdCurve must be an AdvancedCamProfile, or the cast throws. The result
            // is whatever the profile's RemoveAction returns.
            return ((AdvancedCamProfile)RelatedCurve.IsdCurve).RemoveAction(m_action);
        }
    }

    /// <summary>
    /// An exit condition of an advanced CAM profile as the project tree and property grid show it.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class CamExit : Element
    {
        /// <summary>
        /// The toolbox exit condition this element shows. Its parameter object is returned as is,
        /// so grid edits change it directly.
        /// </summary>
        private readonly AdvancedCamExitCondition m_exit;
        private Curve m_relatedCurve;

        public CamExit(AdvancedCamExitCondition exit, CurveEditor2 editor, Curve relatedCurve)
            : base(enumElementType.ExitCondition, editor, relatedCurve)
        {
            m_exit = exit;
        }

        /// <summary>
        /// The name the tree shows for an exit condition: its type and ID.
        /// </summary>
        public static string GetExitName(AdvancedCamExitType type, ushort exitId)
        {
            return string.Format("{0} [{1}]", type, exitId);
        }

        [Category("\u200B\u200B\u200BParameters")]
        [PropertyOrder(1)]
        public override string Name
        {
            // The name is derived from the exit's type and ID; writes are discarded.
            get { return GetExitName(m_exit.Type, m_exit.ExitId); }
            set { }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("ID")]
        [ReadOnly(true)]
        [PropertyOrder(2)]
        public override ushort Id
        {
            get { return m_exit.ExitId; }
            set { }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Type")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public AdvancedCamExitType Type
        {
            get { return m_exit.Type; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Parameters")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [PropertyOrder(4)]
        public AdvancedCamParameters Parameters
        {
            get { return m_exit.ExitParameters; }
        }

        [Browsable(false)]
        public override Curve RelatedCurve
        {
            get { return m_relatedCurve; }
            protected set { m_relatedCurve = value; }
        }

        public override bool Remove()
        {
            // RelatedCurve.IsdCurve must be an AdvancedCamProfile, or the cast throws. The result
            // is the profile's RemoveExit result.
            return ((AdvancedCamProfile)RelatedCurve.IsdCurve).RemoveExit(m_exit);
        }
    }
}

/*
 * Keeps a node's slave position in two stored forms, degrees and UDU, plus its velocity. Each
 * public position setter funnels into PositionYDeg or PositionYUdu, which update both fields
 * together and then call OnPositionChanged. Speed calls the same hook. The revolution form is
 * derived from degrees and is not stored. SetPositionYFromSegment does the same unit conversion
 * but writes the fields directly and skips the hook. The shown display unit comes from
 * RelatedCurve and falls back to degrees when there is no curve.
 */
using System;
using System.ComponentModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// A node of a curve: a named point wrapping the toolbox node that carries its ID. The slave
    /// position and velocity are kept here, since the toolbox nodes do not hold them.
    /// </summary>
    [Serializable]
    public abstract class Node : Element
    {
        /// <summary>
        /// Name is never null here: the constructor maps null to empty, and the setter ignores null
        /// or empty values.
        /// </summary>
        private string m_name = string.Empty;
        private Curve m_relatedCurve;
        /// <summary>
        /// m_positionYDeg and m_positionYUdu must always describe the same position; every writer
        /// sets one and derives the other through Helper.
        /// </summary>
        private double m_positionYDeg;
        private int m_positionYUdu;
        private double m_speed;
        private bool m_isSilent;
        private bool m_isVisible = true;

        /// <summary>
        /// Raised after the ID changed, so segments can update the IDs they refer to.
        /// </summary>
        public event EventHandler RaiseChangedNodeIdEvent;

        protected Node(CurveEditor2 editor, Curve relatedCurve, string nodeName)
            : base(enumElementType.Node, editor, relatedCurve)
        {
            m_name = nodeName ?? string.Empty;
        }

        [Browsable(false)]
        public abstract enumNodeType NodeType { get; }

        /// <summary>
        /// The toolbox node this element wraps.
        /// </summary>
        [Browsable(false)]
        public abstract INode ToolboxNode { get; }

        [Category("\u200B\u200B\u200BParameters")]
        [Description("Name of the element.")]
        [PropertyOrder(1)]
        public override string Name
        {
            get { return m_name; }
            set
            {
                // Empty or unchanged names are ignored, so OnNameChanged runs only on a real
                // rename and gets the previous name.
                if (!string.IsNullOrEmpty(value) && value != m_name)
                {
                    string oldName = m_name;
                    m_name = value;
                    OnNameChanged(oldName);
                }
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("ID")]
        [Description("ID of the node.")]
        [PropertyOrder(2)]
        public override ushort Id
        {
            // Without a wrapped toolbox node the ID reads 0 and setting it does nothing.
            get { return ToolboxNode == null ? (ushort)0 : ToolboxNode.Id; }
            set
            {
                if (ToolboxNode != null && ToolboxNode.Id != value)
                {
                    // The toolbox node takes the new ID before the event is raised, so handlers
                    // that read Id already see the new value; an unchanged ID raises nothing.
                    ToolboxNode.ChangeId(value);
                    RaiseChangedNodeIdEvent?.Invoke(this, EventArgs.Empty);
                    UpdateName();
                }
            }
        }

        [Browsable(false)]
        public override Curve RelatedCurve
        {
            get { return m_relatedCurve; }
            protected set { m_relatedCurve = value; }
        }

        [Browsable(false)]
        public abstract double PositionX { get; set; }

        /// <summary>
        /// Slave position in the curve's position unit.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Slave position of this node.")]
        [PropertyOrder(3)]
        public virtual double PositionY
        {
            get
            {
                // With no related curve the value is read and written in degrees. For example,
                // with unit rev, a PositionYDeg of 180 reads as 0.5.
                switch (RelatedCurve == null ? PositionDisplay.deg : RelatedCurve.PositionUnit)
                {
                    case PositionDisplay.rev:
                        return PositionYRev;
                    case PositionDisplay.udu:
                        return PositionYUdu;
                    default:
                        return PositionYDeg;
                }
            }
            set
            {
                switch (RelatedCurve == null ? PositionDisplay.deg : RelatedCurve.PositionUnit)
                {
                    case PositionDisplay.rev:
                        PositionYRev = value;
                        break;
                    case PositionDisplay.udu:
                        // UDU is an integer, so the value is rounded with Math.Round's default
                        // to-even rule: 12.5 becomes 12 and 13.5 becomes 14.
                        PositionYUdu = (int)Math.Round(value);
                        break;
                    default:
                        PositionYDeg = value;
                        break;
                }
            }
        }

        [Browsable(false)]
        public virtual double PositionYDeg
        {
            get { return m_positionYDeg; }
            set
            {
                m_positionYDeg = value;
                // The UDU copy is recomputed before OnPositionChanged runs, so overrides of the
                // hook see both forms already consistent.
                m_positionYUdu = Helper.ConvertDegToUdu(value);
                OnPositionChanged();
            }
        }

        [Browsable(false)]
        public double PositionYRev
        {
            // The revolution value is computed on each read, e.g. 90 degrees reads as 0.25 and
            // setting 2 stores 720 degrees.
            get { return PositionYDeg / 360.0; }
            set { PositionYDeg = value * 360.0; }
        }

        [Browsable(false)]
        public virtual int PositionYUdu
        {
            get { return m_positionYUdu; }
            set
            {
                m_positionYUdu = value;
                // Setting UDU recomputes degrees from the rounded integer, so a degree value
                // entered earlier may not be recovered exactly.
                m_positionYDeg = Helper.ConvertUduToDeg(value);
                OnPositionChanged();
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [Description("Velocity of the axis at this node.")]
        [PropertyOrder(4)]
        public virtual double Speed
        {
            get { return m_speed; }
            set
            {
                // A velocity change uses the same hook as a position change, because connected
                // segments depend on both.
                m_speed = value;
                OnPositionChanged();
            }
        }

        [Browsable(false)]
        public virtual bool IsSilent
        {
            get { return m_isSilent; }
            set { m_isSilent = value; }
        }

        [Browsable(false)]
        public virtual bool IsVisible
        {
            get { return m_isVisible; }
            set { m_isVisible = value; }
        }

        /// <summary>
        /// Sets the slave position from the end of the segment that leads to this node, without
        /// touching the segments again.
        /// </summary>
        internal void SetPositionYFromSegment(double positionY)
        {
            // The fields are written without the PositionYDeg or PositionYUdu setters, so
            // OnPositionChanged does not run. The unit handling and default match the PositionY
            // setter.
            switch (RelatedCurve == null ? PositionDisplay.deg : RelatedCurve.PositionUnit)
            {
                case PositionDisplay.rev:
                    m_positionYDeg = positionY * 360.0;
                    m_positionYUdu = Helper.ConvertDegToUdu(m_positionYDeg);
                    break;
                case PositionDisplay.udu:
                    // Rounded the same way as the PositionY setter, so a UDU value passed in from
                    // a segment ends up stored exactly as an edit in the grid would store it.
                    m_positionYUdu = (int)Math.Round(positionY);
                    m_positionYDeg = Helper.ConvertUduToDeg(m_positionYUdu);
                    break;
                default:
                    m_positionYDeg = positionY;
                    m_positionYUdu = Helper.ConvertDegToUdu(positionY);
                    break;
            }
        }

        /// <summary>
        /// Called after a position or the velocity changed; marks the connected segments dirty.
        /// </summary>
        protected virtual void OnPositionChanged()
        {
        }

        /// <summary>
        /// Called after the name changed, so the owner can key the node under its new name.
        /// </summary>
        protected virtual void OnNameChanged(string oldName)
        {
        }
    }
}

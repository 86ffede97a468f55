/*
 * Presents a ControlParameters set to a property grid as nullable values, using two separate
 * flags. The gains go through Get and Set, which use the set's IsDefined flag as one switch shared
 * by all of them. The following error window and time instead share IsLagErrorDefined, so they can
 * show values while the gains read null. FollowingErrorContainer forwards to the wrapper in
 * ControlParameterSet1, so the lag limits it edits live in the first set. Both reset methods copy
 * values from a freshly constructed ControlParameters.
 */
using System.ComponentModel;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Edits one ControlParameters set of a cam profile. The gains read null while the set is
    /// undefined; writing null to any gain marks the whole set undefined, writing a value defines
    /// it again (the other gains then keep what they hold).
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class ControlParametersGuiWrapper : IControlParametersGuiWrapper
    {
        private readonly ControlParameters m_Parameters;

        public ControlParametersGuiWrapper(ControlParameters parameters)
        {
            m_Parameters = parameters;
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Position P")]
        [PropertyOrder(1)]
        public float? PositionP
        {
            get { return Get(m_Parameters.PositionP); }
            // On null, Set clears IsDefined and the stored gain keeps its old number. A non-null
            // value is stored as given.
            set { if (Set(value)) m_Parameters.PositionP = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Position I")]
        [PropertyOrder(2)]
        public float? PositionI
        {
            get { return Get(m_Parameters.PositionI); }
            set { if (Set(value)) m_Parameters.PositionI = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Position D")]
        [PropertyOrder(3)]
        public float? PositionD
        {
            get { return Get(m_Parameters.PositionD); }
            set { if (Set(value)) m_Parameters.PositionD = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Position feed forward")]
        [PropertyOrder(4)]
        public float? SpeedFFW
        {
            get { return Get(m_Parameters.PositionFeedForward); }
            set { if (Set(value)) m_Parameters.PositionFeedForward = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Speed P")]
        [PropertyOrder(5)]
        public float? SpeedP
        {
            get { return Get(m_Parameters.SpeedP); }
            set { if (Set(value)) m_Parameters.SpeedP = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Speed I")]
        [PropertyOrder(6)]
        public float? SpeedI
        {
            get { return Get(m_Parameters.SpeedI); }
            set { if (Set(value)) m_Parameters.SpeedI = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Speed D")]
        [PropertyOrder(7)]
        public float? SpeedD
        {
            get { return Get(m_Parameters.SpeedD); }
            set { if (Set(value)) m_Parameters.SpeedD = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Inertia")]
        [PropertyOrder(8)]
        public float? Inertia
        {
            get { return Get(m_Parameters.Inertia); }
            set { if (Set(value)) m_Parameters.Inertia = value.Value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Following error window")]
        [PropertyOrder(9)]
        public float? MaxLagError
        {
            // This reads IsLagErrorDefined, not IsDefined, so the window can show a value while
            // the gains read null.
            get { return m_Parameters.IsLagErrorDefined ? (float?)m_Parameters.LagError : null; }
            set
            {
                if (value == null)
                {
                    // Null on either the window or the time clears the shared flag, so both read
                    // null afterwards.
                    m_Parameters.IsLagErrorDefined = false;
                }
                else
                {
                    m_Parameters.LagError = value.Value;
                    // The flag is set after the value is stored. The time then shows whatever
                    // LagErrorTime already held.
                    m_Parameters.IsLagErrorDefined = true;
                }
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Following error time")]
        [PropertyOrder(10)]
        public ushort? MaxLagTime
        {
            get { return m_Parameters.IsLagErrorDefined ? (ushort?)m_Parameters.LagErrorTime : null; }
            set
            {
                if (value == null)
                {
                    // This clears the same flag as the window, so both limits read null.
                    m_Parameters.IsLagErrorDefined = false;
                }
                else
                {
                    m_Parameters.LagErrorTime = value.Value;
                    // Setting the flag also makes the window visible again with its stored value.
                    m_Parameters.IsLagErrorDefined = true;
                }
            }
        }

        [Browsable(false)]
        public bool IsDefined
        {
            // Hidden from the grid. A caller switches the whole gain set on or off here.
            get { return m_Parameters.IsDefined; }
            set { m_Parameters.IsDefined = value; }
        }

        /// <summary>
        /// Puts the gains back to the defaults of a new parameter set; the lag limits stay.
        /// </summary>
        public void ResetToDefaultValues()
        {
            // Only the eight gains are copied. IsDefined is not touched, so an undefined set still
            // reads null for every gain after a reset.
            ControlParameters defaults = new ControlParameters();
            m_Parameters.PositionP = defaults.PositionP;
            m_Parameters.PositionI = defaults.PositionI;
            m_Parameters.PositionD = defaults.PositionD;
            m_Parameters.PositionFeedForward = defaults.PositionFeedForward;
            m_Parameters.SpeedP = defaults.SpeedP;
            m_Parameters.SpeedI = defaults.SpeedI;
            m_Parameters.SpeedD = defaults.SpeedD;
            m_Parameters.Inertia = defaults.Inertia;
        }

        public override string ToString()
        {
            // The grid shows this text beside the collapsed set: "(not defined)" while the set is
            // off, nothing otherwise.
            return IsDefined ? string.Empty : "(not defined)";
        }

        private float? Get(float value)
        {
            // All gains read null while the set is undefined, whatever numbers they hold.
            return m_Parameters.IsDefined ? (float?)value : null;
        }

        /// <summary>
        /// True when value is to be written; null marks the set undefined instead.
        /// </summary>
        private bool Set(float? value)
        {
            // Only null changes state here. It clears IsDefined for all gains and returns false,
            // so the caller writes nothing. A non-null value returns true and leaves IsDefined as
            // it is.
            if (value == null)
            {
                m_Parameters.IsDefined = false;
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The following error limits of a CAM profile, kept in its first control parameter set.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class FollowingErrorContainer
    {
        /// <summary>
        /// Holds the sets of a profile; only ControlParameterSet1 is used here.
        /// </summary>
        private readonly ControlParameterContainer m_ControlParameters;

        public FollowingErrorContainer(ControlParameterContainer controlParameters)
        {
            m_ControlParameters = controlParameters;
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Window")]
        [Description("Following error window. Leave blank if no following error is to be defined.")]
        [PropertyOrder(1)]
        public float? LagError
        {
            // This reads through the set's wrapper, so it is null while that set's
            // IsLagErrorDefined is false.
            get { return m_ControlParameters.ControlParameterSet1.MaxLagError; }
            set { m_ControlParameters.ControlParameterSet1.MaxLagError = value; }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Time")]
        [Description("Following error time. Leave blank if no following error is to be defined.")]
        [PropertyOrder(2)]
        public ushort? LagErrorTime
        {
            get { return m_ControlParameters.ControlParameterSet1.MaxLagTime; }
            set { m_ControlParameters.ControlParameterSet1.MaxLagTime = value; }
        }

        /// <summary>
        /// Defines the limits with the defaults of a new parameter set.
        /// </summary>
        public void ResetToDefaultValues()
        {
            // Both defaults are written through the properties above. Each non-null write sets
            // IsLagErrorDefined, which is how a reset defines the limits.
            ControlParameters defaults = new ControlParameters();
            LagError = defaults.LagError;
            LagErrorTime = defaults.LagErrorTime;
        }

        public override string ToString()
        {
            // Empty, so the grid shows no summary text beside the expandable entry.
            return string.Empty;
        }
    }
}

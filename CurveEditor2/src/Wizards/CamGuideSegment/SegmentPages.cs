/*
 * Wizard pages that create a guide segment and then set the parameters for its kind. Every page
 * holds the same SegmentWrapper. SubTypePage.Run puts a segment of the chosen kind into the
 * wrapper. Each parameter page casts the wrapper's segment to its own kind, copies the segment's
 * values into its controls in Load, and writes them back in Run. A parameter page's Load needs the
 * wrapper to already hold a segment of that page's kind.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Helper_Classes.Precondition;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamGuideSegment
{
    /// <summary>
    /// Layout shared by the guide segment pages: labelled rows of input controls.
    /// </summary>
    internal abstract class SegmentPageBase : UserControl
    {
        private const int ROW_HEIGHT = 28;
        /// <summary>
        /// Counts the rows added so far; each new row is placed ROW_HEIGHT pixels below the
        /// previous one.
        /// </summary>
        private int m_rows;

        protected SegmentPageBase()
        {
            Size = new Size(357, 260);
        }

        protected T AddRow<T>(string label, T control) where T : Control
        {
            Label text = new Label();
            text.Text = label;
            text.AutoSize = false;
            // The third row (m_rows = 2) puts its label at y = 14 + 56 = 70 and its control at y =
            // 66. The label sits 4 pixels lower so its text lines up with the control.
            text.Location = new System.Drawing.Point(10, 14 + m_rows * ROW_HEIGHT);
            text.Size = new Size(150, 20);
            control.Location = new System.Drawing.Point(170, 10 + m_rows * ROW_HEIGHT);
            control.Size = new Size(170, 20);
            Controls.Add(text);
            Controls.Add(control);
            m_rows++;
            return control;
        }

        /// <summary>
        /// The Load methods assign Value directly, and NumericUpDown throws
        /// ArgumentOutOfRangeException for a value outside Minimum..Maximum. So segment values must
        /// lie within the limits given here.
        /// </summary>
        protected static NumericUpDown NewNumber(int decimals, decimal minimum, decimal maximum)
        {
            return new NumericUpDown { DecimalPlaces = decimals, Minimum = minimum, Maximum = maximum };
        }
    }

    /// <summary>
    /// First page of the guide segment wizard: the kind of segment, the two guide nodes it joins
    /// and its ID. Run creates the segment in the shared wrapper (or keeps one of the same kind).
    /// </summary>
    internal class SubTypePage : SegmentPageBase, IWizardPage
    {
        /// <summary>
        /// Raised on every change of the kind selection, including the first selection that Load
        /// makes.
        /// </summary>
        public event EventHandler<GuideSegmentTypeArgs> GuideSegmentTypeChanged;

        private readonly Curve m_Curve;
        private readonly AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;
        private readonly ComboBox cB_SubType;
        private readonly ComboBox cB_PrecNode;
        private readonly ComboBox cB_SuccNode;
        private readonly NumericUpDown nu_id;
        /// <summary>
        /// Set by PageValid just before it returns false; the wizard reads it only after that.
        /// </summary>
        private string m_ValidationMessage = string.Empty;

        public SubTypePage(Curve curve, AddCamGuideSegmentWiz.SegmentWrapper segment)
        {
            m_Curve = curve;
            m_SegmentWrapper = segment;
            cB_SubType = AddRow("Segment type", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cB_PrecNode = AddRow("Preceding node", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            cB_SuccNode = AddRow("Succeeding node", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            // Limited to the ushort range because Run casts the value to ushort.
            nu_id = AddRow("ID", NewNumber(0, 0, ushort.MaxValue));
            cB_SubType.SelectedIndexChanged += (s, e) => GuideSegmentTypeChanged?.Invoke(this, new GuideSegmentTypeArgs(SelectedType));
        }

        private enumGuideSegmentType SelectedType
        {
            // Only enumGuideSegmentType values are added to this combo box, and Load selects one,
            // so the unboxing cast has an item to convert.
            get { return (enumGuideSegmentType)cB_SubType.SelectedItem; }
        }

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            get
            {
                if (cB_PrecNode.SelectedItem == null || cB_SuccNode.SelectedItem == null)
                {
                    m_ValidationMessage = "Please, choose a preceding and succeeding node.";
                    return false;
                }
                // An ID the curve already holds is accepted only if it equals the ID of the
                // wrapper's own segment. So coming back to this page and leaving the ID unchanged
                // still passes.
                if (m_Curve.ContainsSegmentId((ushort)nu_id.Value)
                    && (m_SegmentWrapper.Segment == null || m_SegmentWrapper.Segment.Id != (ushort)nu_id.Value))
                {
                    m_ValidationMessage = "Id already used.";
                    return false;
                }
                // Checks that the kind can join the two chosen nodes. The precondition's message
                // is copied only when the check fails.
                GuideSegmentTransformPrecond precondition = PreconditionCheck.CheckGuideSegmentPrecondition(
                    m_Curve.GetGuideNode(cB_PrecNode.SelectedItem.ToString()), m_Curve.GetGuideNode(cB_SuccNode.SelectedItem.ToString()), SelectedType);
                if (!precondition.IsMet)
                {
                    m_ValidationMessage = precondition.FalseMessage;
                }
                return precondition.IsMet;
            }
        }

        string IWizardPage.ValidationMessage
        {
            get { return m_ValidationMessage; }
        }

        string IWizardPage.Title
        {
            get { return "Create a GuideSegment"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // Load runs each time the page is shown. Filling the lists only once keeps the user's
            // choices when they come back with Back.
            if (cB_SubType.Items.Count == 0)
            {
                cB_SubType.Items.AddRange(new object[] { enumGuideSegmentType.GuidePoly, enumGuideSegmentType.AngleSegment,
                    enumGuideSegmentType.FlyingStopSegment, enumGuideSegmentType.ReturnSegment });
                // Names are sorted by PositionX, so the default preceding and succeeding nodes are
                // the two leftmost ones.
                string[] names = m_Curve.GuideNodeValues.OrderBy(n => n.PositionX).Select(n => n.Name).ToArray();
                cB_PrecNode.Items.AddRange(names);
                cB_SuccNode.Items.AddRange(names);
                // With fewer than two nodes, nothing is selected and PageValid asks the user to
                // choose nodes.
                if (names.Length > 1)
                {
                    cB_PrecNode.SelectedIndex = 0;
                    cB_SuccNode.SelectedIndex = 1;
                }
                nu_id.Value = m_Curve.GetFreeSegmentId();
                cB_SubType.SelectedIndex = 0;
            }
        }

        bool IWizardPage.Run()
        {
            GuideNode prec = m_Curve.GetGuideNode(cB_PrecNode.SelectedItem.ToString());
            GuideNode succ = m_Curve.GetGuideNode(cB_SuccNode.SelectedItem.ToString());
            GuideSegment current = m_SegmentWrapper.Segment;
            // A new segment is built only when there is none yet, or when the kind or either node
            // changed. Otherwise the existing object is kept, along with any values entered on
            // later pages; for example, changing only the ID keeps the same segment.
            if (current == null || current.GuideSegmentType != SelectedType || current.PrecedingNode != prec || current.SucceedingNode != succ)
            {
                string name = m_Curve.GetFreeSegmentName("SEGMENT_000");
                switch (SelectedType)
                {
                    case enumGuideSegmentType.AngleSegment:
                        m_SegmentWrapper.Segment = MoveDistanceSegmentBase.Create(m_Curve.Editor, m_Curve, name, prec, succ);
                        break;
                    case enumGuideSegmentType.FlyingStopSegment:
                        m_SegmentWrapper.Segment = new FlyingStopSegment(m_Curve.Editor, m_Curve, name, prec, succ, 0.0, null);
                        break;
                    case enumGuideSegmentType.ReturnSegment:
                        m_SegmentWrapper.Segment = new ReturnSegment(m_Curve.Editor, m_Curve, name, prec, succ, null);
                        break;
                    // GuidePoly, and any other kind, is built as a GuidePoly.
                    default:
                        m_SegmentWrapper.Segment = new GuidePoly(m_Curve.Editor, m_Curve, name, prec, succ);
                        break;
                }
            }
            // The ID is applied both to a newly built segment and to a kept one.
            m_SegmentWrapper.Segment.Id = (ushort)nu_id.Value;
            return true;
        }

        void IWizardPage.Save()
        {
        }
    }

    /// <summary>
    /// Parameters of a move distance (angle) segment: the accelerations at its ends.
    /// </summary>
    internal class MoveDistanceSegmentPage : SegmentPageBase, IWizardPage
    {
        private readonly AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;
        private readonly NumericUpDown nu_StartAcc;
        private readonly NumericUpDown nu_EndAcc;

        public MoveDistanceSegmentPage(AddCamGuideSegmentWiz.SegmentWrapper segment)
        {
            m_SegmentWrapper = segment;
            nu_StartAcc = AddRow("Start acceleration", NewNumber(4, -100000, 100000));
            nu_EndAcc = AddRow("End acceleration", NewNumber(4, -100000, 100000));
        }

        private MoveDistanceSegmentBase Segment
        {
            // The as-cast gives null when the wrapper holds another kind; PageValid then fails
            // with this page's message.
            get { return m_SegmentWrapper.Segment as MoveDistanceSegmentBase; }
        }

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            get { return Segment != null; }
        }

        string IWizardPage.ValidationMessage
        {
            get { return "The segment is no move distance segment."; }
        }

        string IWizardPage.Title
        {
            get { return "Move distance segment"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // Reads the segment without a null check, so AngleSegment must have been chosen and
            // run on the first page. A value outside ±100000 makes the Value assignment throw.
            nu_StartAcc.Value = (decimal)Segment.StartAcceleration;
            nu_EndAcc.Value = (decimal)Segment.EndAcceleration;
        }

        bool IWizardPage.Run()
        {
            // Writes go straight to the segment in the wrapper; Save does nothing, so these values
            // count once Run returns true.
            Segment.StartAcceleration = (double)nu_StartAcc.Value;
            Segment.EndAcceleration = (double)nu_EndAcc.Value;
            return true;
        }

        void IWizardPage.Save()
        {
        }
    }

    /// <summary>
    /// Parameters of a flying stop segment: start velocity, constant run and brake distance.
    /// </summary>
    internal class FlyingStopSegmentPage : SegmentPageBase, IWizardPage
    {
        private readonly AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;
        private readonly NumericUpDown nu_StartVel;
        private readonly NumericUpDown nu_MaxConstDist;
        private readonly NumericUpDown nu_BrakeDist;

        public FlyingStopSegmentPage(AddCamGuideSegmentWiz.SegmentWrapper segment)
        {
            m_SegmentWrapper = segment;
            nu_StartVel = AddRow("Start velocity", NewNumber(4, -1000, 1000));
            nu_MaxConstDist = AddRow("Max. constant distance [rev]", NewNumber(4, 0, 100000));
            nu_BrakeDist = AddRow("Brake distance [deg]", NewNumber(3, -1000000, 1000000));
        }

        private FlyingStopSegment Segment
        {
            get { return m_SegmentWrapper.Segment as FlyingStopSegment; }
        }

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            // A flying stop with a start velocity of 0 is refused. If the preceding node's speed
            // is 0, Load shows 0 and the user has to change it.
            get { return Segment != null && nu_StartVel.Value != 0; }
        }

        string IWizardPage.ValidationMessage
        {
            get { return "A flying stop needs a start velocity other than 0."; }
        }

        string IWizardPage.Title
        {
            get { return "Flying stop segment"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // The start velocity is filled in from the preceding node's Speed, but Run writes it
            // to the segment's StartVelocity.
            nu_StartVel.Value = (decimal)Segment.PrecedingNode.Speed;
            nu_MaxConstDist.Value = (decimal)Segment.MaxConstDist;
            nu_BrakeDist.Value = (decimal)Segment.BrakeDist;
        }

        bool IWizardPage.Run()
        {
            Segment.StartVelocity = (double)nu_StartVel.Value;
            Segment.MaxConstDist = (double)nu_MaxConstDist.Value;
            Segment.BrakeDist = (double)nu_BrakeDist.Value;
            return true;
        }

        void IWizardPage.Save()
        {
        }
    }

    /// <summary>
    /// Parameters of a return segment: partition and partitions per turn.
    /// </summary>
    internal class ReturnSegmentPage : SegmentPageBase, IWizardPage
    {
        private readonly AddCamGuideSegmentWiz.SegmentWrapper m_SegmentWrapper;
        private readonly NumericUpDown nu_Partition;
        private readonly NumericUpDown nu_Revolutions;

        public ReturnSegmentPage(AddCamGuideSegmentWiz.SegmentWrapper segment)
        {
            m_SegmentWrapper = segment;
            nu_Partition = AddRow("Partition", NewNumber(0, 0, ushort.MaxValue));
            // The minimum of 1 means partitions per turn can never be 0.
            nu_Revolutions = AddRow("Partitions per turn", NewNumber(0, 1, uint.MaxValue));
        }

        private ReturnSegment Segment
        {
            get { return m_SegmentWrapper.Segment as ReturnSegment; }
        }

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            get { return Segment != null; }
        }

        string IWizardPage.ValidationMessage
        {
            get { return "The segment is no return segment."; }
        }

        string IWizardPage.Title
        {
            get { return "Return segment"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            // Partition (ushort) and Revolutions (uint) convert to decimal without loss. A
            // Revolutions of 0 is below the minimum of 1 and would throw.
            nu_Partition.Value = Segment.Partition;
            nu_Revolutions.Value = Segment.Revolutions;
        }

        bool IWizardPage.Run()
        {
            // The limits of both controls match the target types, so these casts always stay in
            // range.
            Segment.Partition = (ushort)nu_Partition.Value;
            Segment.Revolutions = (uint)nu_Revolutions.Value;
            return true;
        }

        void IWizardPage.Save()
        {
        }
    }
}

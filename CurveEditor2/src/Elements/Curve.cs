using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam;
using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [Serializable]
    public class Curve : Element
    {
        /// <summary>
        /// Resolution of plot.
        /// </summary>
        private const int RESOLUTION = 1000;

        /// <summary>
        /// Raised when the Subtype of the curve changed.
        /// </summary>
        public event EventHandler SubTypeChanged;

        /// <summary>
        /// Type of the curves.
        /// </summary>
        private CurveSpecificData m_curveData;

        /// <summary>
        /// Unit of position value.
        /// </summary>
        private PositionDisplay m_positionUnit;

        /// <summary>
        /// Unit of velocity value.
        /// </summary>
        private VelocityDisplay m_velocityUnit = VelocityDisplay.rpm;

        /// <summary>
        /// Unit of acceleration value.
        /// </summary>
        private AccelerationDisplay m_accelerationUnit;

        /// <summary>
        /// Unit of jerk value.
        /// </summary>
        private JerkDisplay m_jerkUnit;

        /// <summary>
        /// Curve project this curve belongs to.
        /// </summary>
        private CurveEditorProject proj;

        /// <summary>
        /// The underlying isdCurve.
        /// </summary>
        [Browsable(false)]
        public IsdCurve IsdCurve
        {
            get
            {
                if (m_curveData == null)
                {
                    return null;
                }
                else
                {
                    return m_curveData.Curve;
                }
            }
        }

        /// <summary>
        /// Id of the curve.
        /// </summary>
        [Browsable(false)]
        public override ushort Id
        {
            // Curves report id 0 and ignore assignment, so curve ids cannot be used to tell curves
            // apart.
            get { return 0; }
            set { }
        }

        [Browsable(true)]
        public uint ProfileId
        {
            // This throws if the wrapped curve is not a CamProfile, or if no curve data exists.
            get { return ((this.IsdCurve as CamProfile).ProfileId); }
            set { (this.IsdCurve as CamProfile).ProfileId = value; }
        }

        [Browsable(false)]
        public UDUMasterFactor UduMasterFactor
        {
            get { return (this.IsdCurve as CamProfile).UduMasterFactor; }
        }

        [Browsable(false)]
        public bool IsUDUModActive
        {
            // UDU modulo counts as active when either MMin or MMax is non-zero. Only then do the
            // range properties use the M limits instead of the G limits.
            get { return ((UduMasterFactor.MMin != 0) || (UduMasterFactor.MMax != 0)); }
        }

        [Browsable(false)]
        /// <summary>
        /// the miniumum of the range settings.
        /// </summary>
        public int UDUMinRange
        {
            get
            {
                if (IsUDUModActive == false)
                    return UduMasterFactor.GMin;
                else
                    return UduMasterFactor.MMin;
            }
        }
        
        [Browsable(false)]
        /// <summary>
        /// the maximum of the range settings.
        /// </summary>
        public int UDUMaxRange
        {
            get
            {
                if (IsUDUModActive == false)
                    return UduMasterFactor.GMax;
                else
                    return UduMasterFactor.MMax;
            }
        }

        [Browsable(false)]
        /// <summary>
        /// determine size of one (smallest) inner position unit.
        /// This is used for refreshing gui when mouse is moved.
        /// </summary>
        public double DataValueDiff
        {
            get
            {
                // Setting default value.
                double divisor = 360; // a degree value -> for CamProfile and its subtypes (rotating sys.)

                // to be very precise for UDU profiles.
                if (this.ProfileSubType == Isd510CamProfileSubType.Udu)
                    divisor = ((double)this.UduMasterFactor.GMax - (double)this.UduMasterFactor.GMin);
                
                double dataValueDiff = divisor / RESOLUTION;
                return dataValueDiff;
            }
        }

        [Browsable(false)]
        public PositionDisplay PositionUnit
        {
            get
            {
                return m_positionUnit;
            }
            set
            {
                // The new unit is pushed to every segment before the field is stored, so the
                // segments and the curve stay in the same unit.
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.PositionUnit = value;
                }
                
                foreach (TimeSegment TimeSegment in this.TimeSegmentValues)
                {
                    TimeSegment.PositionUnit = value;
                }

                m_positionUnit = value;
            }
        }

        [Browsable(false)]
        public VelocityDisplay VelocityUnit
        {
            get
            {
                return m_velocityUnit;
            }
            set
            {
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.VelocityUnit = value;
                }
                
                foreach (TimeSegment TimeSegment in this.TimeSegmentValues)
                {
                    TimeSegment.VelocityUnit = value;
                }

                m_velocityUnit = value;
            }
        }

        [Browsable(false)]
        public AccelerationDisplay AccelerationUnit
        {
            get
            {
                return m_accelerationUnit;
            }
            set
            {
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.AccelerationUnit = value;
                }
                
                foreach (TimeSegment TimeSegment in this.TimeSegmentValues)
                {
                    TimeSegment.AccelerationUnit = value;
                }

                m_accelerationUnit = value;
            }
        }

        [Browsable(false)]
        public JerkDisplay JerkUnit
        {
            get
            {
                return m_jerkUnit;
            }
            set
            {
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.JerkUnit = value;
                }
                
                foreach (TimeSegment TimeSegment in this.TimeSegmentValues)
                {
                    TimeSegment.JerkUnit = value;
                }

                m_jerkUnit = value;
            }
        }
        
        /// <summary>
        /// Creates a curve from the given ISD curve.
        /// </summary>
        /// <param name="editor">Reference to the corresponding curve editor 2. This can be null.</param>
        /// <param name="curve">The ISD curve this wrapper is based on. This cannot be null.</param>
        public Curve(CurveEditor2 editor, IsdCurve curve) : base(enumElementType.Curve,editor, null)
        {
            if (curve == null)
            {
                throw new System.ArgumentException();
            }
            // A curve type not listed here leaves m_curveData null. IsdCurve then returns null,
            // and most members will fail when they use it.
            switch (curve.CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                {
                    m_curveData = new Isd510AdvancedCamSpecificData(editor, this, curve as AdvancedCamProfile);
                    (m_curveData as Isd510AdvancedCamSpecificData).Initialize();
                    // Advanced nodes store no slave position: it follows from the segments.
                    m_curveData.ConnectSucceedingGuideNodes(false);
                    // The curve data must exist before joining the project, because Add reads Name
                    // through IsdCurve, and IsdCurve is null while m_curveData is null.
                    this.Add(StaticManagement.GetManager(editor).project);
                    break;
                }
                case IsdCurveType.Isd510BasicCamProfile:
                {
                    m_curveData = new Isd510BasicCamSpecificData(editor, this, curve as BasicCamProfile);
                    (m_curveData as Isd510BasicCamSpecificData).Initialize();
                    this.Add(StaticManagement.GetManager(editor).project);

                    // migrate subtype data (rasterData =>UDUMasterFactor) & define the PositionUnit in consequence.
                    if (curve.CurveSubType == IsdCurveSubType.Udu)
                    {
                        // The setter pushes the unit to every guide and time segment that already
                        // exists. For this reason it runs after Initialize has built them.
                        PositionUnit = PositionDisplay.udu;
                    }

                    // This runs after PositionUnit is set for UDU curves, so the guide nodes are
                    // connected with the final position unit in place.
                    m_curveData.ConnectSucceedingGuideNodes(true);

                    break;
                }
                case IsdCurveType.Isd510LabelingCamProfile:
                {
                    m_curveData = new Isd510LabelingCamSpecificData(editor, this, curve as LabelingCamProfile);
                    (m_curveData as Isd510LabelingCamSpecificData).Initialize();
                    this.Add(StaticManagement.GetManager(editor).project);

                    break;
                }
            }
        }

        /// <summary>
        /// Creates a curve from the given ISD curve. No editor is connected.
        /// </summary>
        /// <param name="curve">The ISD curve this wrapper is based on. This cannot be null.</param>
        public Curve(IsdCurve curve) : base(enumElementType.Curve,null, null)
        {
            // This constructor never joins a project. The Name setter therefore applies names
            // unchanged until Add is called.
            if (curve == null)
            {
                throw new System.ArgumentException();
            }

            switch (curve.CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                
                        m_curveData = new Isd510AdvancedCamSpecificData(null, this, curve as AdvancedCamProfile);
                        (m_curveData as Isd510AdvancedCamSpecificData).Initialize();
                        m_curveData.ConnectSucceedingGuideNodes(false);
                        break;
                
                
                case IsdCurveType.Isd510BasicCamProfile:
                
                        m_curveData = new Isd510BasicCamSpecificData(null, this, curve as BasicCamProfile);
                        (m_curveData as Isd510BasicCamSpecificData).Initialize();
                        
                        // migrate subtype data (rasterData =>UDUMasterFactor) & define the PositionUnit in consequence.
                        if (curve.CurveSubType == IsdCurveSubType.Udu)
                        {
                            PositionUnit = PositionDisplay.udu;
                        }
                        break;
                
                
                case IsdCurveType.Isd510LabelingCamProfile:
                
                        m_curveData = new Isd510LabelingCamSpecificData(null, this, curve as LabelingCamProfile);
                        (m_curveData as Isd510LabelingCamSpecificData).Initialize();
                        break;
                
            }
        }

        /// <summary>
        /// Initialises a new curve.
        /// </summary>
        /// <param name="editor">Reference to the corresponding curve editor 2. This can be null.</param>
        public Curve(CurveEditor2 editor) : base(enumElementType.Curve,editor, null)
        {
            // The editor must not be null here, despite the parameter note, because Device is read
            // from it.
            IsdCurveType curveType = editor.Device.GetCurveType();
            switch (curveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    {
                        AdvancedCamProfile profile = new AdvancedCamProfile(string.Empty, IsdCurveSubType.Standard);
                        m_curveData = new Isd510AdvancedCamSpecificData(this.Editor, this, profile);
                        (m_curveData as Isd510AdvancedCamSpecificData).Initialize();
                        // New curves always start with this name. Add later makes it unique within
                        // the project.
                        Name = "CAM_000";
                        break;
                    }
                case IsdCurveType.Isd510BasicCamProfile:
                    {
                        BasicCamProfile profile = new BasicCamProfile(string.Empty, IsdCurveSubType.Standard);
                        m_curveData = new Isd510BasicCamSpecificData(this.Editor, this, profile);
                        (m_curveData as Isd510BasicCamSpecificData).Initialize();
                        Name = "CAM_000";
                        break;
                    }
                // Only advanced and basic curves can be created empty. A labeling device type
                // throws.
                default:
                    throw new ArgumentException();
            }
        }
        
        //  Curve specific attributes.
        //  ==========================
        /// <summary>
        /// Returns this curve.
        /// </summary>
        [Browsable(false)]
        public override Curve RelatedCurve
        {
            get
            {
                return this;
            }
            protected set
            {
                //  The related curve of a curve cannot be changed.
            }
        }

        /// <summary>
        /// Type of the curve.
        /// </summary>
        [Browsable(false)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Type of the curve.")]
        [PropertyOrder(1)]
        public IsdCurveType CurveType
        {
            get
            {
                return IsdCurve.CurveType;
            }
            set
            {
                // Setting the type to its current value does nothing, so the existing data is
                // kept.
                if (this.CurveType != value)
                {
                    // The name and file path are captured before m_curveData is replaced. Only the
                    // fallback branches, which build a fresh empty profile, reapply them.
                    string name = this.Name; // deprecated , save the name ..
                    string filepath = this.IsdCurve.Filename;


                    switch (value)
                    {
                        case IsdCurveType.Isd510AdvancedCamProfile:
                            // When the sanity check passes, the existing data is converted into
                            // the target type. Otherwise the curve is reset to an empty profile of
                            // that type, and its nodes and segments are discarded.
                            if ((m_curveData != null) && (CamDataConverter.ConversionSanityCheck(m_curveData, value)))
                            {
                                if (m_curveData is Isd510LabelingCamSpecificData)
                                {
                                    m_curveData = CamDataConverter.Convert(this.Editor, (m_curveData as Isd510LabelingCamSpecificData));
                                    (m_curveData as Isd510AdvancedCamSpecificData).Initialize();
                                }
                                else if (m_curveData is Isd510BasicCamSpecificData)
                                {
                                    // A basic-to-advanced conversion calls no Initialize here,
                                    // unlike the labeling path above.
                                    m_curveData = CamDataConverter.Convert(this.Editor, (m_curveData as Isd510BasicCamSpecificData), true);
                                }
                                // The tree view is flagged only after a successful conversion. The
                                // reset branches leave it alone.
                                StaticManagement.GetManager(this.Editor).TreeViewNeedsUpdate = true;
                                break;
                            }
                            else
                            {
                                AdvancedCamProfile profile = new AdvancedCamProfile(string.Empty, IsdCurveSubType.Standard);
                                profile.Name = name;
                                profile.Filename = filepath;
                                m_curveData = new Isd510AdvancedCamSpecificData(this.Editor, this, profile);
                                (m_curveData as Isd510AdvancedCamSpecificData).Initialize();
                                break;
                            }
                        case IsdCurveType.Isd510BasicCamProfile:
                            if ((m_curveData != null) && (CamDataConverter.ConversionSanityCheck(m_curveData, value)))
                            {
                                if (m_curveData is Isd510AdvancedCamSpecificData)
                                {
                                    m_curveData = CamDataConverter.Convert(this.Editor, (m_curveData as Isd510AdvancedCamSpecificData));
                                    // Guide nodes must be reconnected after the conversion to
                                    // basic. The basic constructor does the same for loaded
                                    // curves.
                                    m_curveData.ConnectSucceedingGuideNodes(true);
                                }
                                StaticManagement.GetManager(this.Editor).TreeViewNeedsUpdate = true;
                                break;
                            }
                            else
                            {
                                Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.BasicCamProfile profile = new Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.BasicCamProfile(string.Empty, IsdCurveSubType.Standard);
                                profile.Name = name;
                                profile.Filename = filepath;
                                m_curveData = new Isd510BasicCamSpecificData(this.Editor, this, profile);
                                (m_curveData as Isd510BasicCamSpecificData).Initialize();
                                break;
                            }
                        case IsdCurveType.Isd510LabelingCamProfile:
                            if ((m_curveData != null) && (CamDataConverter.ConversionSanityCheck(m_curveData, value)))
                            {
                                if (m_curveData is Isd510AdvancedCamSpecificData)
                                {
                                    m_curveData = CamDataConverter.Convert(this.Editor, (m_curveData as Isd510AdvancedCamSpecificData));
                                    (m_curveData as Isd510BasicCamSpecificData).Initialize();
                                }
                                StaticManagement.GetManager(this.Editor).TreeViewNeedsUpdate = true;
                                break;
                            }
                            else
                            {
                                LabelingCamProfile profile = new LabelingCamProfile(string.Empty);
                                profile.Name = name;
                                profile.Filename = filepath;
                                m_curveData = new Isd510LabelingCamSpecificData(this.Editor, this, profile);
                                (m_curveData as Isd510LabelingCamSpecificData).Initialize();
                                break;
                            }
                        default:
                            throw new ArgumentException();
                    }
                }
            }
        }

        /// <summary>
        /// Subtype of the curve.
        /// </summary>
        [Browsable(false)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Subtype of the curve.")]
        [PropertyOrder(1)]
        public IsdCurveSubType CurveSubType
        {
            get
            {
                return IsdCurve.CurveSubType;
            }
            set
            {
                // The subtype is written straight to the profile. Nothing converts units or raster
                // data here; listeners to SubTypeChanged must react to it.
                IsdCurve.CurveSubType = value;
                if (SubTypeChanged != null) SubTypeChanged(this, new EventArgs());
            }
        }

        [Browsable(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Profile type")]
        [Description("Profile type. Applies to DDS CAM Profiles only.")]
        [PropertyOrder(4)]
        public Isd510CamProfileType ProfileType
        {
            get
            {
                switch (this.CurveType)
                {
                    case IsdCurveType.Isd510AdvancedCamProfile:
                        return Isd510CamProfileType.Advanced;
                    case IsdCurveType.Isd510BasicCamProfile:
                        return Isd510CamProfileType.Basic;
                    case IsdCurveType.Isd510LabelingCamProfile:
                        return Isd510CamProfileType.Labeling;
                    default:
                        return Isd510CamProfileType.None;
                }
            }
            set
            {
                //The profile type cannot be adjusted it's firmly defined by the type derivation.
            }
        }

        [Browsable(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Profile sub-type")]
        [Description("Profile sub-type. Applies to DDS CAM Profiles only.")]
        [PropertyOrder(5)]
        public Isd510CamProfileSubType ProfileSubType
        {
            get
            {
                switch (this.IsdCurve.CurveSubType)
                {
                    case IsdCurveSubType.Standard:
                        return Isd510CamProfileSubType.Standard;
                    case IsdCurveSubType.Udu:
                        return Isd510CamProfileSubType.Udu;
                    default:
                        return Isd510CamProfileSubType.None;
                }
            }
            set
            {
                // The profile sub-type cannot be adjusted it's firmly defined by the subtype derivation.
            }
        }

        [Browsable(true)]
        [DisplayName("Data")]
        [Category("\u200B\u200B\u200BParameters")]
        [PropertyOrder(6)]
        public CurveSpecificData CurveData
        {
            get
            {
                return m_curveData;
            }
            set
            {
                m_curveData = value;
            }
        }


        //  Non-specific attributes.
        //  ========================
        /// <summary>
        /// Name of the element.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Name of the element.")]
        [Browsable(true)]
        [PropertyOrder(1)]
        public override string Name
        {
            get
            {
                return this.IsdCurve.Name;
            }
            set
            {
                // Null or empty names are ignored, so the existing name is kept.
                if (!string.IsNullOrEmpty(value))
                {
                    if (proj != null)
                    {
                        // Renaming re-keys the container entry: the old key is removed, a
                        // project-unique name is stored, and the entry is added under that new
                        // name. If the container does not hold the current name, the rename is
                        // ignored entirely.
                        if (proj.CurveContainer.ContainsKey(this.Name))
                        {
                            proj.CurveContainer.Remove(this.Name);
                            // GetFreeCurveName may amend the requested value, so the resulting
                            // Name can differ from what the caller assigned.
                            this.IsdCurve.Name = proj.GetFreeCurveName(value);
                            proj.CurveContainer.Add(this.Name, this);
                            StaticManagement.GetManager(this.Editor).TreeViewNeedsUpdate = true;
                        }
                    }
                    else
                    {
                        // A curve that is not yet in a project takes the name unchanged.
                        // Uniqueness is applied only when Add is called.
                        IsdCurve.Name = value;
                    }
                }
            }
        }

        /// <summary>
        /// Velocity of the guide value (given in rpm). It is used for scaling.
        /// </summary>
        [Browsable(false)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Velocity of the guide value (given in rpm). It is used for scaling.")]
        [DisplayName("Guide value velocity")]
        [PropertyOrder(4)]
        public double EncoderSpeedRpm
        {
            get
            {
                // This throws if no curve data exists.
                return CurveData.Display.EncoderSpeedRpm;
            }
            set
            {
                // Segments cache values that are derived from the guide speed. Each one is marked
                // dirty so it recomputes with the new scale.
                CurveData.Display.EncoderSpeedRpm = value;
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.SetDirty();
                }
                
                foreach (TimeSegment timeSegment in this.TimeSegments.Values)
                {
                    timeSegment.SetDirty();
                }
            }
        }

        /// <summary>
        /// Velocity of the guide value (given in udu/s). It is used for scaling.
        /// </summary>
        [Browsable(false)]
        public double EncoderSpeedUdus
        {
            get
            {
                return CurveData.Display.EncoderSpeedUdus;
            }
            set
            {
                CurveData.Display.EncoderSpeedUdus = value;
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.SetDirty();
                }
                
                foreach (TimeSegment timeSegment in this.TimeSegments.Values)
                {
                    timeSegment.SetDirty();
                }
            }
        }

        /// <summary>
        /// Velocity of the guide value (in velocity unit). It is used for scaling.
        /// </summary>
        [Browsable(false)]
        public double EncoderSpeed
        {
            get
            {
                return CurveData.Display.EncoderSpeed;
            }
            set
            {
                CurveData.Display.EncoderSpeed = value;
                foreach (GuideSegment segment in this.GuideSegmentValues)
                {
                    segment.SetDirty();
                }
                
                foreach (TimeSegment timeSegment in this.TimeSegments.Values)
                {
                    timeSegment.SetDirty();
                }
            }
        }

        /// <summary>
        /// Maximum velocity of the guide value (given in rpm). This value is used for sanity check only.
        /// </summary>
        [Browsable(false)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Maximum velocity of the guide value (given in rpm). This value is used for sanity check only.")]
        [DisplayName("Max guide value velocity")]
        [DefaultValue(60f)]
        [PropertyOrder(4)]
        public double MaxEncoderSpeedRpm
        {
            get
            {
                return CurveData.Display.MaxEncoderSpeedRpm;
            }
            set
            {
                CurveData.Display.MaxEncoderSpeedRpm = value;
            }
        }

        /// <summary>
        /// Maximum velocity of the guide value (given in udu/s). This value is used for sanity check only.
        /// </summary>
        [Browsable(false)]
        public double MaxEncoderSpeedUdus
        {
            get
            {
                return CurveData.Display.MaxEncoderSpeedUdus;
            }
            set
            {
                CurveData.Display.MaxEncoderSpeedUdus = value;
            }
        }

        /// <summary>
        /// Maximum velocity of the guide value (given in velocity unit). This value is used for sanity check only.
        /// </summary>
        [Browsable(false)]
        public double MaxEncoderSpeed
        {
            get
            {
                return CurveData.Display.MaxEncoderSpeed;
            }
            set
            {
                CurveData.Display.MaxEncoderSpeed = value;
            }
        }
        
        //  GuideNodes.
        //  ===========
        /// <summary>
        /// List of GuideNodes belonging to this curve.
        /// </summary>
        [Browsable(false)]
        [Category("Contained elements")]
        [Description("List of GuideNodes belonging to this curve.")]
        [ReadOnly(true)]
        private SortedList<string, GuideNode> GuideNodes
        {
            get
            {
                if (CurveData is AdvancedCurveSpecificData)
                {
                    return (CurveData as AdvancedCurveSpecificData).GuideNodes;
                }
                else if (CurveData is Isd510BasicCamSpecificData)
                {
                    // For basic curves a new list is built on each call. Adding to or removing
                    // from the result does not change the curve, and data points that are not
                    // GuideNodes are stored as null.
                    SortedList<string, GuideNode> list = new SortedList<string, GuideNode>();
                    foreach (KeyValuePair<string, Elements.BasicCam.BasicCamDataPointElement> item in (CurveData as Isd510BasicCamSpecificData).DataPointElements)
                    {
                        list.Add(item.Key, item.Value as GuideNode);
                    }
                    return list;
                }
                else
                {
                    // Curves with neither advanced nor basic data expose an empty list, so queries
                    // return false or null rather than throwing.
                    return new SortedList<string, GuideNode>();
                }
            }
        }

        internal double ClampPositionX(double val)
        {
            double min = 0;
            double max = 0;

            // Standard profiles wrap over 0 to 360 degrees. Every other subtype wraps over the UDU
            // range, whose limits depend on whether modulo is active.
            if (this.RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Standard)
            {
                min = 0;
                max = 360;
                 
            }
            else
            {
                min = this.RelatedCurve.UDUMinRange;
                max = this.RelatedCurve.UDUMaxRange;
            }

            return ClampPosition(val, min, max);
        }

        private double ClampPosition(double val, double min, double max)
        {
            // The period is the span from min to max, so for a standard curve it is 360. With min 0
            // and max 360, an input of 361 maps to 1 and an input of -1 maps to 359.
            double range = max - min;
            // The C# % operator keeps the sign of the dividend, so a negative offset yields a
            // negative remainder. The next step shifts it back into range.
            double result = (val - min) % range;
            // A remainder such as -1 with a range of 360 becomes 359, which keeps the result at or
            // above min.
            if (result < 0)
                result += range;
            return min + result;
        }

        /// <summary>
        /// Adds a new GuideNode to the array of GuideNodes.
        /// </summary>
        /// <param name="nodeName">Name of the new GuideNode.</param>
        /// <param name="nodeValue">GuideNode to add.</param>
        public void AddGuideNode(String nodeName, GuideNode nodeValue)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    CurveData.AddGuideNode(nodeName, nodeValue);
                    break;

                case IsdCurveType.Isd510BasicCamProfile:
                    {
                        // For basic curves, only data point elements are accepted. Any other
                        // GuideNode is dropped without an error.
                        if (nodeValue is BasicCamDataPointElement)
                        {
                            CurveData.AddGuideNode(nodeName, nodeValue);
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the specified GuideNode from the array of GuideNodes.
        /// </summary>
        /// <param name="nodeName">Name of the GuideNode to remove</param>
        public void RemoveGuideNode(string nodeName, bool retainSegments)
        {
            // Names that match only through a node's Name property, not a list key, are not
            // removed here.
            if (GuideNodes.ContainsKey(nodeName))
            {
                GuideNode guideNode = this.GetGuideNode(nodeName);

                // Without retainSegments, only the first preceding and the first succeeding
                // segment are removed before the node goes.
                if (!retainSegments)
                {
                    if (guideNode.PrecedingSegments.Count > 0)
                        this.RemoveGuideSegment(guideNode.PrecedingSegments[0].Name);

                    if (guideNode.SucceedingSegments.Count > 0)
                        this.RemoveGuideSegment(guideNode.SucceedingSegments[0].Name);
                }

                //  Remove the GuideNode
                CurveData.RemoveGuideNode(nodeName);
            }
        }

        /// <summary>
        /// Checks whether the specified GuideNode belongs to this curve.
        /// </summary>
        /// <param name="nodeName">Name of the GuideNode in question.</param>
        /// <returns>True - if GuideNode belongs to this curve; False - otherwise.</returns>
        public bool ContainsGuideNode(String nodeName)
        {
            if (String.IsNullOrEmpty(nodeName))
            {
                return false;
            }
            else
            {
                //  Check existence of named GuideNode.
                if (GuideNodes.ContainsKey(nodeName))
                {
                    return true;
                }
                else
                {
                    //  Even if the name is not in the list there might be another GuideNode that has the passed name.
                    foreach (GuideNode node in this.GuideNodeValues)
                    {
                        if (node.Name.Equals(nodeName))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Checks whether the specified GuideNode belongs to this curve.
        /// </summary>
        /// <param name="nodeValue">The GuideNode in question.</param>
        /// <returns>True - if GuideNode belongs to this curve; False - otherwise.</returns>
        public bool ContainsGuideNode(GuideNode nodeValue)
        {
            return GuideNodes.ContainsValue(nodeValue);
        }

        /// <summary>
        /// Returns a GuideNode by its name.
        /// </summary>
        /// <param name="nodeName">Name of the GuideNode in question.</param>
        /// <returns>The requested GuideNode if it exists; Null - otherwise.</returns>
        public GuideNode GetGuideNode(string nodeName)
        {
            if (GuideNodes.ContainsKey(nodeName))
            {
                return GuideNodes[nodeName];
            }
            else
            {
                //  Even if the name is not in the list there might be another GuideNode that has the passed name.
                foreach (GuideNode node in this.GuideNodeValues)
                {
                    if (node.Name.Equals(nodeName))
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns a list with GuideNodes.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<GuideNode> GuideNodeValues
        {
            get
            {
                return GuideNodes.Values;
            }
        }

        /// <summary>
        /// Returns a list with the names of GuideNodes.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> GuideNodeNames
        {
            get
            {
                return GuideNodes.Keys;
            }
        }

        /// <summary>
        /// Returns the number of GuideNodes.
        /// </summary>
        [Browsable(false)]
        public int GuideNodeCount
        {
            get
            {
                return GuideNodes.Count;
            }
        }

        //  TimeNodes.
        //  ==========
        /// <summary>
        /// List of TimeNodes belonging to this curve.
        /// </summary>
        [Browsable(false)]
        [Category("Contained elements")]
        [Description("List of TimeNodes belonging to this curve.")]
        [ReadOnly(true)]
        private SortedList<string, TimeNode> TimeNodes
        {
            get
            {
                if (CurveData is AdvancedCurveSpecificData)
                {
                    return (CurveData as AdvancedCurveSpecificData).TimeNodes;
                }
                else
                {
                    return new SortedList<string, TimeNode>();
                }
            }
        }

        /// <summary>
        /// Adds a new TimeNode to the array of TimeNodes.
        /// </summary>
        /// <param name="nodeName">Name of the new TimeNode.</param>
        /// <param name="nodeValue">TimeNode to add.</param>
        public void AddTimeNode(String nodeName, TimeNode nodeValue)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    (CurveData as AdvancedCurveSpecificData).AddEventNode(nodeName, nodeValue);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the specified TimeNode to from the array of TimeNodes.
        /// </summary>
        /// <param name="nodeName">Name of the TimeNode to remove.</param>
        public void RemoveTimeNode(string nodeName)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    {
                        AdvancedCurveSpecificData acsData = CurveData as AdvancedCurveSpecificData;
                        // An unknown name is ignored, and so is any curve type other than
                        // advanced.
                        if (TimeNodes.ContainsKey(nodeName))
                        {
                            acsData.RemoveEventNode(nodeName);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Checks whether the specified TimeNode belongs to this curve.
        /// </summary>
        /// <param name="nodeName">Name of the TimeNode in question.</param>
        /// <returns>True if TimeNode belongs to this curve; False otherwise.</returns>
        public bool ContainsTimeNode(String nodeName)
        {
            if (String.IsNullOrEmpty(nodeName))
            {
                return false;
            }
            else
            {
                return TimeNodes.ContainsKey(nodeName);
            }
        }

        /// <summary>
        /// Checks whether the specified TimeNode belongs to this curve.
        /// </summary>
        /// <param name="nodeValue">The TimeNode in question.</param>
        /// <returns>True if TimeNode belongs to this curve; False otherwise.</returns>
        public bool ContainsTimeNode(TimeNode nodeValue)
        {
            return TimeNodes.ContainsValue(nodeValue);
        }

        /// <summary>
        /// Returns a TimeNode by its name.
        /// </summary>
        /// <param name="nodeName">Name of the TimeNode in question.</param>
        /// <returns>The requested TimeNode if it exists; Null - otherwise.</returns>
        public TimeNode GetTimeNode(string nodeName)
        {
            if (TimeNodes.ContainsKey(nodeName))
            {
                return TimeNodes[nodeName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a TimeNode by its index in the container.
        /// </summary>
        /// <param name="index">Index of the TimeNode in question.</param>
        /// <returns>The requested TimeNode if it exists; Null - otherwise.</returns>
        public TimeNode GetTimeNodeAt(int index)
        {
            // A negative index is not caught here. It reaches the list indexer, which throws.
            if (TimeNodes.Count > index)
            {
                return TimeNodes.Values[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a TimeNode if its underlying toolbox curve equals with the given toolboxTimeNode by reference.
        /// </summary>
        /// <param name="toolboxTimeNode">The ITimeNode in question.</param>
        /// <returns>The requested TimeNode if it exists; Null - otherwise.</returns>
        public TimeNode GetTimeNode(ITimeNode toolboxTimeNode)
        {
            foreach (var item in TimeNodes.Values)
            {
                if (item.ToolboxTimeNode == toolboxTimeNode)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a TimeNode if its underlying toolbox curve equals with the given Id.
        /// </summary>
        /// <param name="timeNodeId">The Id of the TimeNode in question.</param>
        /// <returns>The requested TimeNode if it exists; Null - otherwise.</returns>
        public TimeNode GetTimeNode(ushort timeNodeId)
        {
            foreach (var item in TimeNodes.Values)
            {
                // This assumes every TimeNode has a ToolboxTimeNode. A null one throws.
                if (item.ToolboxTimeNode.Id == timeNodeId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks whether the specified TimeNode belongs to this curve (by reference).
        /// </summary>
        /// <param name="toolboxTimeNode">The ITimeNode in question.</param>
        /// <returns>True if the underlying Toolbox curve is found in the list of nodes.</returns>
        public bool ContainsTimeNode(ITimeNode toolboxTimeNode)
        {
            return GetTimeNode(toolboxTimeNode) != null;
        }

        /// <summary>
        /// Returns a TimeNode if its underlying toolbox curve equals with the given toolboxTimeNode by reference.
        /// If the Node does not exist a new TimeNode will be created and return.
        /// </summary>
        /// <param name="toolboxTimeNode">The ITimeNode in question.</param>
        /// <returns>The requested or created TimeNode.</returns>
        public TimeNode GetOrCreateTimeNode(ITimeNode toolboxTimeNode)
        {
            var node = GetTimeNode(toolboxTimeNode);
            if (node == null)
            {
                // The new node is only created and returned. Nothing here adds it to the curve's
                // TimeNodes.
                node = new TimeNode(Editor, this, "NODE_000", toolboxTimeNode);
            }
            return node;
        }

        /// <summary>
        /// Returns a list with TimeNodes.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<TimeNode> TimeNodeValues
        {
            get
            {
                return TimeNodes.Values;
            }
        }

        /// <summary>
        /// Returns a list with the names of TimeNodes.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> TimeNodeNames
        {
            get
            {
                return TimeNodes.Keys;
            }
        }

        /// <summary>
        /// Returns the number of TimeNodes.
        /// </summary>
        [Browsable(false)]
        public int TimeNodeCount
        {
            get
            {
                return TimeNodes.Count;
            }
        }

        /// <summary>
        /// Checks whether a Node with the given Id belongs to this curve. (Could be a GuideNode or TimeNode)
        /// </summary>
        /// <param name="nodeId">Id of the Node in question.</param>
        /// <returns>True - if Node belongs to this curve; False - otherwise.</returns>
        public bool ContainsNodeId(ushort nodeId)
        {
            foreach (GuideNode item in this.GuideNodeValues)
            {
                if (item.Id==nodeId)
                {
                    return true;
                }
            }
            foreach (TimeNode item in this.TimeNodeValues)
            {
                if (item.Id == nodeId)
                {
                    return true;
                }
            }
            //No match - return false
            return false;
        }

        /// <summary>
        /// Returns the lowest free NodeId amongst all GuideNodes and TimenNodes.
        /// </summary>
        /// <returns>A free NodeId.</returns>
        public ushort GetFreeNodeId()
        {
            return CurveData.Curve.GetFreeNodeId();
        }

        /// <summary>
        /// Returns the lowest free exit NodeId.
        /// </summary>
        /// <returns>A free exit NodeId.</returns>
        public ushort GetFreeExitId()
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    return (CurveData.Curve as AdvancedCamProfile).GetFreeExitId();
                default:
                    throw new NotSupportedException();
            }
        }


        //  Segments.
        //  =========
        /// <summary>
        /// List of GuideSegments belonging to this curve.
        /// </summary>
        [Browsable(false)]
        [Category("Contained elements")]
        [Description("List of GuideSegments belonging to this curve.")]
        [ReadOnly(true)]
        private SortedList<string, GuideSegment> GuideSegmentList
        {
            get
            {
                if (CurveData is AdvancedCurveSpecificData)
                {
                    return (CurveData as AdvancedCurveSpecificData).GuideSegments;
                }
                else if (CurveData is Isd510BasicCamSpecificData)
                {
                    return (CurveData as Isd510BasicCamSpecificData).GuideSegments;
                }
                else
                {
                    return new SortedList<string, GuideSegment>();
                }
            }
        }

        /// <summary>
        /// Adds a new GuideSegment to the array of GuideSegments.
        /// </summary>
        /// <param name="segmentName">Name of the new GuideSegment.</param>
        /// <param name="segmentValue">GuideSegment to add.</param>
        public void AddGuideSegment(String segmentName, GuideSegment segmentValue)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    (CurveData as AdvancedCurveSpecificData).AddGuideSegment(segmentName, segmentValue);
                    break;

                case IsdCurveType.Isd510BasicCamProfile:
                    // For basic curves the segment is added straight to the data's list. A
                    // duplicate name throws from SortedList.
                    GuideSegmentList.Add(segmentName, segmentValue);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the specified GuideSegment from the array of GuideSegments.
        /// </summary>
        /// <param name="segmentName">Name of the GuideSegment to remove.</param>
        public void RemoveGuideSegment(string segmentName)
        {
            if (CurveData is AdvancedCurveSpecificData)
            {
                (CurveData as AdvancedCurveSpecificData).RemoveGuideSegment(segmentName);
            }
            else
            {
                // Basic and other non-advanced data remove by key, and an unknown name is ignored.
                // Labeling data yields a throwaway empty list.
                if (GuideSegmentList.ContainsKey(segmentName))
                {
                    GuideSegmentList.Remove(segmentName);
                }
            }
        }

        /// <summary>
        /// Checks whether the specified GuideSegment belongs to this curve.
        /// </summary>
        /// <param name="segmentName">Name of the GuideSegment in question.</param>
        /// <returns>True - if GuideSegment belongs to this curve; False - otherwise.</returns>
        public bool ContainsGuideSegment(String segmentName)
        {
            return GuideSegmentList.ContainsKey(segmentName);
        }

        /// <summary>
        /// Checks whether the specified GuideSegment belongs to this curve.
        /// </summary>
        /// <param name="segmentValue">The GuideSegment in question.</param>
        /// <returns>True - if GuideSegment belongs to this curve; False - otherwise.</returns>
        public bool ContainsGuideSegment(GuideSegment segmentValue)
        {
            return GuideSegmentList.ContainsValue(segmentValue);
        }

        /// <summary>
        /// Checks whether a Segment with the given Id belongs to this curve. (Could be a GuideSegment or TimeSegment)
        /// </summary>
        /// <param name="segmentId">Id of the Segment in question.</param>
        /// <returns>True - if Segment belongs to this curve; False - otherwise.</returns>
        public bool ContainsSegmentId(ushort segmentId)
        {
            foreach (GuideSegment item in this.GuideSegmentValues)
            {
                if (item.Id == segmentId)
                {
                    return true;
                }
            }
            foreach (TimeSegment item in this.TimeSegmentValues)
            {
                if (item.Id == segmentId)
                {
                    return true;
                }
            }
            //No match - return false
            return false;
        }

        /// <summary>
        /// Returns a GuideSegment by its name.
        /// </summary>
        /// <param name="segmentName">Name of the GuideSegment in question.</param>
        /// <returns>The requested GuideSegment it exists; Null - otherwise.</returns>
        public GuideSegment GetGuideSegment(string segmentName)
        {
            if (GuideSegmentList.ContainsKey(segmentName))
            {
                return GuideSegmentList[segmentName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a list with GuideSegments.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<GuideSegment> GuideSegmentValues
        {
            get
            {
                return GuideSegmentList.Values;
            }
        }

        /// <summary>
        /// Returns a list with the names of GuideSegments.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> GuideSegmentNames
        {
            get
            {
                return GuideSegmentList.Keys;
            }
        }

        /// <summary>
        /// Returns the number of GuideSegments.
        /// </summary>
        [Browsable(false)]
        public int GuideSegmentCount
        {
            get
            {
                return GuideSegmentList.Count;
            }
        }

        /// <summary>
        /// List of TimeSegments belonging to this curve.
        /// </summary>
        [Browsable(false)]
        [Category("Contained elements")]
        [Description("List of TimeSegments belonging to this curve.")]
        [ReadOnly(true)]
        private SortedList<string, TimeSegment> TimeSegments
        {
            get
            {
                if (CurveData is AdvancedCurveSpecificData)
                {
                    return (CurveData as AdvancedCurveSpecificData).TimeSegments;
                }
                else
                {
                    return new SortedList<string, TimeSegment>();
                }
            }
        }

        /// <summary>
        /// Adds a new TimeSegment to the array of TimeSegments.
        /// </summary>
        /// <param name="segmentName">Name of the new TimeSegment.</param>
        /// <param name="segmentValue">TimeSegment to add.</param>
        public void AddTimeSegment(String segmentName, TimeSegment segmentValue)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    (CurveData as AdvancedCurveSpecificData).AddTimeSegment(segmentName, segmentValue);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the specified TimeSegment from the array of TimeSegments.
        /// </summary>
        /// <param name="segmentName">Name of the TimeSegment to remove.</param>
        public void RemoveTimeSegment(string segmentName)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510AdvancedCamProfile:
                    (CurveData as AdvancedCurveSpecificData).RemoveTimeSegment(segmentName);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Checks whether the specified TimeSegment belongs to this curve.
        /// </summary>
        /// <param name="segmentName">Name of the TimeSegment in question.</param>
        /// <returns>True - if TimeSegment belongs to this curve; False - otherwise.</returns>
        public bool ContainsTimeSegment(String segmentName)
        {
            return TimeSegments.ContainsKey(segmentName);
        }

        /// <summary>
        /// Checks whether the specified TimeSegment belongs to this curve.
        /// </summary>
        /// <param name="segmentValue">The TimeSegment in question.</param>
        /// <returns>True - if TimeSegment belongs to this curve; False - otherwise.</returns>
        public bool ContainsTimeSegment(TimeSegment segmentValue)
        {
            return TimeSegments.ContainsValue(segmentValue);
        }

        /// <summary>
        /// Returns a TimeSegment if it contains the corresponding toolboxTimeSegment curve by reference.
        /// </summary>
        /// <param name="toolboxTimeSegment">Related ToolboxTimeSegment.</param>
        /// <returns>The requested TimeSegment if it exists; Null - otherwise.</returns>
        public TimeSegment GetTimeSegment(ITimeSegment toolboxTimeSegment)
        {
            foreach (var item in TimeSegments.Values)
            {
                if (item.ToolboxTimeSegment == toolboxTimeSegment)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks whether the specified TimeSegment belongs to this curve (by reference).
        /// </summary>
        /// <param name="toolboxTimeSegment">The ITimeSegment in question.</param>
        /// <returns>True if the underlying Toolbox curve is found in the list of segments.</returns>
        public bool ContainsTimeSegment(ITimeSegment toolboxTimeSegment)
        {
            return GetTimeSegment(toolboxTimeSegment) != null;
        }

        /// <summary>
        /// Returns a TimeSegment by its name.
        /// </summary>
        /// <param name="segmentName">Name of the TimeSegment in question.</param>
        /// <returns>The requested TimeSegment if it exists; Null - otherwise.</returns>
        public TimeSegment GetTimeSegment(string segmentName)
        {
            if (TimeSegments.ContainsKey(segmentName))
            {
                return TimeSegments[segmentName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a TimeSegment by its index in the container.
        /// </summary>
        /// <param name="index">Index of the TimeSegment int the list.</param>
        /// <returns>The requested TimeSegment if it exists; Null - otherwise.</returns>
        public TimeSegment GetTimeSegmentAt(int index)
        {
            if (TimeSegments.Count > index)
            {
                return TimeSegments.Values[index];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a list with TimeSegments.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<TimeSegment> TimeSegmentValues
        {
            get
            {
                return TimeSegments.Values;
            }
        }

        /// <summary>
        /// Returns a list with the names of TimeSegments.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> TimeSegmentNames
        {
            get
            {
                return TimeSegments.Keys;
            }
        }

        /// <summary>
        /// Returns the number of TimeSegments.
        /// </summary>
        [Browsable(false)]
        public int TimeSegmentCount
        {
            get
            {
                return TimeSegments.Count;
            }
        }

        //  Blocks.
        //  =======
        /// <summary>
        /// List of Blocks belonging to this curve.
        /// </summary>
        [Browsable(false)]
        [Category("Contained elements")]
        [Description("List of Blocks belonging to this curve.")]
        [ReadOnly(true)]
        private SortedList<string, Block> BlockList
        {
            get
            {
                if (CurveData is LabelingCurveSpecificData)
                {
                    return (CurveData as LabelingCurveSpecificData).Blocks;
                }
                else
                {
                    // Non-labeling curves expose an empty block list, so lookups return false or
                    // null.
                    return new SortedList<string, Block>();
                }
            }
        }

        /// <summary>
        /// Adds a new Block to the array of Blocks.
        /// </summary>
        /// <param name="blockName">Name of the new Block.</param>
        /// <param name="block">Block to add.</param>
        public void AddBlock(String blockName, Block block)
        {
            switch (CurveType)
            {
                case IsdCurveType.Isd510LabelingCamProfile:
                    (CurveData as Isd510LabelingCamSpecificData).AddBlock(blockName, block);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Removes the specified Block from the array of Blocks.
        /// </summary>
        /// <param name="blockName">Name of the Block to remove.</param>
        public void RemoveBlock(string blockName)
        {
            if (CurveData is LabelingCurveSpecificData)
            {
                (CurveData as LabelingCurveSpecificData).RemoveBlock(blockName);
            }
        }

        /// <summary>
        /// Checks whether the specified Block belongs to this curve.
        /// </summary>
        /// <param name="blockName">Name of the Block in question.</param>
        /// <returns>True - if Block belongs to this curve; False - otherwise.</returns>
        public bool ContainsBlock(String blockName)
        {
            return BlockList.ContainsKey(blockName);
        }

        /// <summary>
        /// Checks whether the specified Block belongs to this curve.
        /// </summary>
        /// <param name="blockValue">The Block in question.</param>
        /// <returns>True - if Block belongs to this curve; False - otherwise.</returns>
        public bool ContainsBlock(Block blockValue)
        {
            return BlockList.ContainsValue(blockValue);
        }

        public bool ContainsBlockId(ushort blockId)
        {
            foreach (Block item in this.BlockValues)
            {
                if (item.Id == blockId)
                {
                    return true;
                }
            }
            //No match - return false
            return false;
        }

        /// <summary>
        /// Returns a Block by its name.
        /// </summary>
        /// <param name="blockName">Name of the Block in question.</param>
        /// <returns>The requested Block if it exists; Null - otherwise.</returns>
        public Block GetBlock(string blockName)
        {
            if (BlockList.ContainsKey(blockName))
            {
                return BlockList[blockName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a list with Blocks.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<Block> BlockValues
        {
            get
            {
                return BlockList.Values;
            }
        }

        /// <summary>
        /// Returns a list with the names of Blocks.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> BlockNames
        {
            get
            {
                return BlockList.Keys;
            }
        }

        /// <summary>
        /// Returns the number of Blocks.
        /// </summary>
        [Browsable(false)]
        public int BlockCount
        {
            get
            {
                return BlockList.Count;
            }
        }

        /// <summary>
        /// First node of the curve. The curve will activate when passing the guide value of this node.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("First node of the curve. The curve will activate when passing the guide value of this node.")]
        [TypeConverter(typeof(FirstNodeOfCurveConverter))]
        [PropertyOrder(2)]
        public GuideNode FirstNode
        {
            get
            {
                return CurveData.FirstNode;
            }
            set
            {
                // Only nodes of this curve, or null to clear the value, are accepted. Other values
                // are ignored without an error.
                if ((value == null) || (value.RelatedCurve == this))
                {
                    CurveData.FirstNode = value;
                }
            }
        }


        /// <summary>
        /// Checks whether the curve has segments.
        /// </summary>
        /// <returns>True - if the curve has GuideSegments or TimeSegments; False - otherwise.</returns>
        public Boolean HasSegments()
        {
            return GuideSegmentCount + TimeSegmentCount > 0;
        }

        /// <summary>
        /// Checks whether the curve has nodes.
        /// </summary>
        /// <returns>True - if the curve has GuideNodes or TimeNodes; False - otherwise.</returns>
        public Boolean HasNodes()
        {
            return GuideNodeCount + TimeNodeCount > 0;
        }

        /// <summary>
        /// Checks whether the curve has BasicCamDataPoints
        /// </summary>
        /// <returns>True - if the curve has BasicCamDataPoints; False - otherwise.</returns>
        public Boolean HasBasicCamDataPoints()
        {
            // Always false, so IsEmpty depends only on nodes and segments.
            return false;
        }

        /// <summary>
        /// Checks whether the curve has nodes or segments.
        /// </summary>
        /// <returns>True - if the empty; False - otherwise.</returns>
        public Boolean IsEmpty()
        {
            return !this.HasNodes() && !this.HasSegments() && !this.HasBasicCamDataPoints();
        }

        /// <summary>
        /// Tests whether a proposed name is free within this curve. That means it must be unused by GuideNodes and TimeNodes.
        /// </summary>
        /// <param name="name">Proposed name.</param>
        /// <returns>True - if free; False - otherwise.</returns>
        private bool IsFreeNodeName(String name)
        {
            return !ContainsGuideNode(name) && !ContainsTimeNode(name);
        }

        /// <summary>
        /// Tests whether a proposed name is free within this curve. That means it must be unused by GuideSegments and TimeSegments.
        /// </summary>
        /// <param name="name">Proposed name.</param>
        /// <returns>True - if free; False - otherwise.</returns>
        private bool IsFreeSegmentName(String name)
        {
            return !ContainsGuideSegment(name) && !ContainsTimeSegment(name);
        }

        /// <summary>
        /// Tests whether a proposed name is free within this curve. If not the name is amended to make it unique.
        /// </summary>
        /// <param name="name">Proposed name.</param>
        /// <returns>Name that is unused by GuideNodes and TimeNodes.</returns>
        public String GetFreeNodeName(String name)
        {
            // A null name throws here, since Trim is called before any check.
            String result = name.Trim();

            //  Is the name empty?
            if (String.IsNullOrEmpty(result))
            {
                result = "NODE_000";
            }

            //  The name must not be longer than 20 chars.
            result = result.Substring(0, Math.Min(20, result.Length));

            // Replace path-seperators
            result = result.Replace(Global.TreeViewPathSeparator, "/");

            //  If not we search for another number combination.
            while (!IsFreeNodeName(result))
            {
                Helper.Rename(ref result);
            }

            return result;
        }

        /// <summary>
        /// Tests whether a proposed name is free within this curve. If not the name is amended to make it unique.
        /// </summary>
        /// <param name="name">Proposed name.</param>
        /// <returns>Name that is unused by GuideSegments and TimeSegments.</returns>
        public String GetFreeSegmentName(String name)
        {
            // Advanced curves return the name unchanged, without trimming, truncation or any
            // uniqueness check. Only empty input falls back to the default.
            if (CurveType == IsdCurveType.Isd510AdvancedCamProfile)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return "SEGMENT_000";
                }
                    
                return name;
            }

            String result = name.Trim();

            if (string.IsNullOrEmpty(result))
            {
                result = "SEGMENT_000";
            }

            result = result.Substring(0, Math.Min(20, result.Length));

            // Replace path-seperators
            result = result.Replace(Global.TreeViewPathSeparator, "/");
            while (!IsFreeSegmentName(result))
            {
                Helper.Rename(ref result);
            }

            return result;
        }

        /// <summary>
        /// Returns a name for a block. Only labeling curves hold blocks.
        /// </summary>
        /// <param name="name">Proposed name.</param>
        /// <returns>The proposed name, a default name if it is empty, or an empty string if the curve holds no blocks.</returns>
        public String GetFreeBlockName(String name)
        {
            if (CurveData is LabelingCurveSpecificData)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return "BLOCK_000";
                }

                return name;
            }

            return String.Empty;
        }

        /// <summary>
        /// Get or create a new BlockId
        /// Is only supported for Isd510LabelingCams
        /// </summary>
        /// <returns></returns>
        public ushort GetOrCreateBlockId()
        {
            if (CurveData is LabelingCurveSpecificData)
            {
                return (CurveData as LabelingCurveSpecificData).GetOrCreateBlockId();
            }
            else
            {
                // Curves that are not labeling curves have no block ids, and ushort.MaxValue marks
                // that none is available.
                return ushort.MaxValue;
            }
        }
		
		/// <summary>
        /// Add existing block lookup ids.
        /// Is only supported for Isd510LabelingCams
        /// </summary>
        /// <param name="blockId"></param>
		public void AddExistingBlockId(ushort blockId)
        {
            if (CurveData is LabelingCurveSpecificData)
            {
                (CurveData as LabelingCurveSpecificData).AddExistingBlockId(blockId);
            }
        }

        /// <summary>
        /// Returns the current GuideNodeId from the curve data. 
        /// If the GuideNodeId reaches MaxValue it will first be reseted to 0.
        /// </summary>
        public ushort GetOrCreateNodeId()
        {
            return CurveData.Curve.GetOrCreateNodeId();
        }

        /// <summary>
        /// Returns the current GuideSegmentId from the curve data. 
        /// If the GuideSegment reaches MaxValue it will first be reseted to 0.
        /// </summary>
        public ushort GetOrCreateSegmentId()
        {
            return CurveData.Curve.GetOrCreateSegmentId();
        }

        /// <summary>
        /// Returns the lowest free SegmentId amongst all GuideSegments and TimeSegments.
        /// </summary>
        /// <returns>A free SegmentId.</returns>
        public ushort GetFreeSegmentId()
        {
            return CurveData.Curve.GetFreeSegmentId();
        }



        /// <summary>
        /// Adds this curve to the list of curves of the specified curve project.
        /// </summary>
        /// <param name="project">Curve project the curve shall join.</param>
        public void Add(CurveEditorProject project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("Curve has to be assigned to an existing curve container");
            }
            // A curve can belong to a project only once. A second Add would also fail on the
            // duplicate key in CurveContainer.
            if (project.CurveContainer.ContainsValue(this))
            {
                throw new System.ApplicationException("Attempt to add the same object twice");
            }

            // The name must be made unique before proj is assigned. The Name setter only renames
            // directly while proj is null, so this assignment stores the free name straight on the
            // IsdCurve.
            this.Name = project.GetFreeCurveName(Name);
            // Once proj is set, any later Name assignment re-keys the entry in CurveContainer. The
            // container must therefore already hold this curve under its current Name, which the
            // next line ensures.
            proj = project;
            proj.CurveContainer.Add(Name, this);
        }

        /// <summary>
        /// Removes this curve from the list of curves of its curve project.
        /// </summary>
        public override bool Remove()
        {
            if (proj == null)
            {
                throw new NullReferenceException("Curve is not assigned to a curve project");
            }
            // The container is keyed by Name, so a curve whose name changed outside the setter may
            // not be found. proj is kept after removal.
            proj.CurveContainer.Remove(this.Name);
            return true;
        }
    }
}

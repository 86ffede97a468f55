/*
 * Holds the guide-value speed and its maximum for a cam profile and exposes them in whichever unit
 * the profile's curve subtype selects: rpm for Standard and any other subtype, and a Udu-based
 * unit for Udu. The rpm values are the stored source of truth, and the Udu speed is a cached
 * conversion of the rpm speed through the profile's UduMasterFactor GMin and GMax. The profile
 * must be an IsdCurve, since every subtype check casts it. Setting the maximum can pull the
 * current speed down, and setting the speed clamps it to the maximum.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [TypeConverter(typeof(PropertySorter))]
    public abstract class DisplayContainer
    {
        /// <summary>
        /// Cached Udu form of encoderSpeedRpm, refreshed whenever the rpm speed changes through the
        /// Udu setter, the maximum setter or the constructor.
        /// </summary>
        private double m_EncoderSpeedUdu;
        protected double encoderSpeedRpm;
        protected double maxEncoderSpeedRpm;
        protected CamProfile m_CamProfile;

        #region constructors
        public DisplayContainer(CamProfile profile)
        {
            this.m_CamProfile = profile;
            // Starting one above the global maximum guarantees that the MaxEncoderSpeedRpm setter
            // on the next line sees the speed as too high and replaces it with its halved default.
            this.encoderSpeedRpm = Global.MaxEncoderSpeedRpm + 1f;
            this.MaxEncoderSpeedRpm = Global.MaxEncoderSpeedRpm;
            
                // This runs after the maximum has settled the rpm speed, so the cached Udu speed
                // matches it.
                if (((IsdCurve)profile).CurveSubType == IsdCurveSubType.Udu)
                {
                    this.m_EncoderSpeedUdu = Helper.ConvertRpmToUdus(this.EncoderSpeedRpm, this.m_CamProfile.UduMasterFactor.GMin, this.m_CamProfile.UduMasterFactor.GMax);
                }           
        }


        #endregion

        /// <summary>
        /// An empty virtual hook with an event-handler signature that derived containers can
        /// override when the curve subtype changes.
        /// </summary>
        public virtual void Curve_SubTypeChanged(object sender, EventArgs e)
        {
        }

        #region Properties

        [Browsable(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Velocity of the guide value (given in rpm). It is used for scaling.")]
        [DisplayName("Guide value velocity")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [DefaultValue(5f)]
        [PropertyOrder(0)]
        public virtual double EncoderSpeed
        {
            // Dispatches on the profile's subtype on each access, so the same property shows rpm
            // or Udu values without storing which unit is active.
            get
            {
                switch (((IsdCurve)m_CamProfile).CurveSubType)
                {
                    case IsdCurveSubType.Standard:
                        return EncoderSpeedRpm;
                    case IsdCurveSubType.Udu:
                        return EncoderSpeedUdus;
                    default:
                        return EncoderSpeedRpm;
                }
            }
            set
            {
                switch (((IsdCurve)m_CamProfile).CurveSubType)
                {
                    case IsdCurveSubType.Standard:
                        EncoderSpeedRpm = value;
                        break;
                    case IsdCurveSubType.Udu:
                        EncoderSpeedUdus = value;
                        break;
                    default:
                        EncoderSpeedRpm = value;
                        break;
                }
            }
        }


        [Browsable(true)]
        [Category("\u200B\u200B\u200BParameters")]
        [Description("Maximum velocity of the guide value (given in rpm). This value is used for sanity check only.")]
        [DisplayName("Max guide value velocity")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [DefaultValue(10f)]
        [PropertyOrder(1)]
        public virtual double MaxEncoderSpeed
        {
            get
            {
                switch (((IsdCurve)m_CamProfile).CurveSubType)
                {
                    case IsdCurveSubType.Standard:
                        return MaxEncoderSpeedRpm;
                    case IsdCurveSubType.Udu:
                        return MaxEncoderSpeedUdus;
                    default:
                        return MaxEncoderSpeedRpm;
                }
            }
            set
            {
                switch (((IsdCurve)m_CamProfile).CurveSubType)
                {
                    case IsdCurveSubType.Standard:
                        MaxEncoderSpeedRpm = value;
                        break;
                    case IsdCurveSubType.Udu:
                        MaxEncoderSpeedUdus =  value;
                        break;
                    default:
                        MaxEncoderSpeedRpm = value;
                        break;
                }

            }
        }

        [Browsable(false)]
        public double EncoderSpeedRpm
        {
            get
            {
                return (this.encoderSpeedRpm);
            }
            set
            {
                // Clamps to the range from 0.06 to the current maximum; for example, with a
                // maximum of 10, a value of 0 is stored as 0.06 and a value of 20 is stored as 10.
                this.encoderSpeedRpm = Math.Min(Math.Max(0.06f, value), maxEncoderSpeedRpm);
            }
        }

        [Browsable(false)]
        public double MaxEncoderSpeedRpm
        {
            get
            {
                return (this.maxEncoderSpeedRpm);
            }
            set
            {
                // The maximum has a floor of 0.06, so the speed clamp above always has a range
                // that is not empty.
                this.maxEncoderSpeedRpm = Math.Max(0.06f, value);
                if (EncoderSpeedRpm > value)
                {
                    // Resets the speed to about half the new maximum, minus 0.005, rounded to two
                    // decimals; for a maximum of 10 the value before rounding is 4.995.
                    this.EncoderSpeedRpm = (double)System.Math.Round(maxEncoderSpeedRpm / 2.0 - 0.5 / System.Math.Pow(10.0, 2.0), 2);
                    // The Udu cache is refreshed here because this path changes the rpm speed
                    // without going through EncoderSpeedUdus.
                    if (((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu)
                        this.m_EncoderSpeedUdu = Helper.ConvertRpmToUdus(this.EncoderSpeedRpm, this.m_CamProfile.UduMasterFactor.GMin, this.m_CamProfile.UduMasterFactor.GMax);
                }
            }
        }

        [Browsable(false)]
        public virtual double EncoderSpeedUdus
        {
            get
            {
                return (this.m_EncoderSpeedUdu);
            }
            set
            {
                // The value is converted to rpm first so that the rpm clamp applies to Udu input
                // as well.
                EncoderSpeedRpm = Helper.ConvertUdusToRpm(value, this.m_CamProfile.UduMasterFactor.GMin, this.m_CamProfile.UduMasterFactor.GMax);
                // Converting the clamped rpm speed back means that the cached Udu value reflects
                // any clamping instead of the raw input.
                m_EncoderSpeedUdu = Helper.ConvertRpmToUdus(this.EncoderSpeedRpm, this.m_CamProfile.UduMasterFactor.GMin, this.m_CamProfile.UduMasterFactor.GMax);
            }
        }

        [Browsable(false)]
        public virtual double MaxEncoderSpeedUdus
        {
            get
            {
                // Not cached; the value is recomputed from the rpm maximum on every read, so it
                // follows later changes to that maximum.
                return (Helper.ConvertRpmToUdus(this.MaxEncoderSpeedRpm, this.m_CamProfile.UduMasterFactor.GMin, this.m_CamProfile.UduMasterFactor.GMax));
            }
            set
            {
                MaxEncoderSpeedRpm = Helper.ConvertUdusToRpm(value, this.m_CamProfile.UduMasterFactor.GMin, this.m_CamProfile.UduMasterFactor.GMax);
            }
        }
        #endregion

        public override string ToString()
        {
            // Returns no text, so the container converts to an empty string wherever it is shown
            // as text.
            return string.Empty;
        }

    }
}

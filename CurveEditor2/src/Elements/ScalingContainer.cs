/*
 * Presents a cam profile's master and slave scaling as numerator/denominator pairs, with null
 * standing for no scaling defined. The container builds one object for each scaling around the
 * same profile. Every property reads and writes that profile directly, and DefineMasterScaling or
 * DefineSlaveScaling decides whether a pair returns values at all. Setting either part to a
 * positive value defines the scaling and replaces a stored 0 in the other part with 1. Values of 0
 * or below throw ArgumentException, and null undefines the scaling. Nothing here raises change
 * events; the profile holds all state.
 */
using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// container for mastr and slave scaling of a cam profile.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class ScalingContainer : IScalingContainer
    {
        /// <summary>
        /// Scaling defining the relationship between the logical position of the master and
        /// the application units before scaling (UDU) corresponding to a particular application (mm or °)
        /// </summary>
        [Browsable(true)]
        [DisplayName("Master scaling")]
        [Description("Defines the master scaling for the CAM profile.")]
        public IMasterScaling MasterScaling { get; private set; }


        /// <summary>
        /// Scaling defining the relationship between the drive speed reference or position reference and the 
        /// application units before scaling (UDU) corresponding to a particular application (mm or °)
        /// </summary>
        [Browsable(true)]
        [DisplayName("Slave scaling")]
        [Description("Defines the slave scaling for the CAM profile.")]
        public ISlaveScaling SlaveScaling { get; private set; }


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="camProfile">related cam profile</param>
        public ScalingContainer(Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile camProfile)
        {
            // Both nested objects wrap the same profile instance and keep no values of their own.
            MasterScaling = new MasterScalingNumDenom(camProfile);
            SlaveScaling = new SlaveScalingNumDenom(camProfile);
        }


        public override string ToString()
        {
            // The container shows no summary text of its own; the nested objects supply "n/d" text
            // instead.
            return string.Empty;
        }


        /// <summary>
        /// Master scaling using numerator and denominator
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public class MasterScalingNumDenom : IMasterScaling
        {
            /// <summary>
            /// The profile is the only store; nothing is cached here, so each read reflects the
            /// profile's current values.
            /// </summary>
            private Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile CamProfile { get; set; }


            public MasterScalingNumDenom(Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile camProfile)
            {
                CamProfile = camProfile;
            }


            public void ResetToDefaultValues()
            {
                // Both writes go through the setters, so a reset also defines master scaling;
                // afterwards ToString gives "1/1".
                MasterScalingDenominator = 1;
                MasterScalingNumerator = 1;
            }


            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Numerator")]
            [Description("Master Scaling Numerator. If no master scaling should be defined for the CAM profile, leave this field blank.")]
            [DefaultValue(1)]
            [PropertyOrder(6)]
            public int? MasterScalingNumerator
            {
                get
                {
                    // Numerator and denominator depend on the same flag, so they are null
                    // together.
                    if(CamProfile.DefineMasterScaling)
                    {
                        return CamProfile.MasterScalingNumerator;
                    }
                    else
                    {
                        return null;
                    }
                } 
                set
                {
                    if (value == null)      //if a null-value is set, the master scaling shall be undefined
                    {
                        // Only the flag is cleared; the stored numerator and denominator remain in
                        // the profile. Example: with 3/4 stored, setting null and then setting the
                        // numerator to 5 shows 5/4.
                        CamProfile.DefineMasterScaling = false;
                    }
                    else
                    {
                        if (value! <= 0) //param is of type System.Nullable<System.Int32>
                        {
                            // Thrown before any write, so a rejected value leaves the profile
                            // unchanged.
                            throw new ArgumentException();
                        }
                        CamProfile.DefineMasterScaling = true;
                        CamProfile.MasterScalingNumerator = (int)value!;        //value! doesn't work -> cast necessary
                        // Defining the scaling through the numerator alone never leaves a zero
                        // denominator. Example: a stored denominator of 0 and a new numerator of 2
                        // give 2/1.
                        if (CamProfile.MasterScalingDenominator == 0)
                        {
                            CamProfile.MasterScalingDenominator = 1;
                        }
                    }
                }
            }


            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Denominator")]
            [Description("Master Scaling Denominator. If no master scaling should be defined for the CAM profile, leave this field blank.")]
            [DefaultValue(1)]
            [PropertyOrder(7)]
            public int? MasterScalingDenominator
            {
                get
                {
                    if (CamProfile.DefineMasterScaling)
                    {
                        return CamProfile.MasterScalingDenominator;
                    }
                    else
                    {
                        return null;
                    }
                }
                set
                {
                    if (value == null)      //if a null-value is set, the master scaling shall be undefined
                    {
                        CamProfile.DefineMasterScaling = false;

                    }
                    else
                    {
                        // Same rule as the numerator: a non-positive denominator throws before
                        // anything is written.
                        if (value! <= 0)
                        {
                            throw new ArgumentException();
                        }
                        CamProfile.DefineMasterScaling = true;
                        CamProfile.MasterScalingDenominator = (int)value!;
                        // Mirror of the numerator rule. Example: a new denominator of 5 with a
                        // stored numerator of 0 gives 1/5.
                        if (CamProfile.MasterScalingNumerator == 0)
                        {
                            CamProfile.MasterScalingNumerator = 1;
                        }
                    }
                }
            }


            public override string ToString()
            {
                // Null only arises when DefineMasterScaling is false, which yields the
                // not-exported text.
                if (MasterScalingNumerator != null && MasterScalingDenominator != null)
                {
                    return string.Format("{0}/{1}", MasterScalingNumerator, MasterScalingDenominator);
                }
                return "[will not be exported]";
            }

        }


        /// <summary>
        /// Slave counterpart of MasterScalingNumDenom, driven by DefineSlaveScaling and its own
        /// numerator and denominator.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public class SlaveScalingNumDenom : ISlaveScaling
        {
            private Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile CamProfile { get; set; }


            public SlaveScalingNumDenom(Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile camProfile)
            {
                CamProfile = camProfile;
            }


            public void ResetToDefaultValues()
            {
                // Like the master reset, this goes through the setters and therefore defines slave
                // scaling as 1/1.
                SlaveScalingDenominator = 1;
                SlaveScalingNumerator = 1;
            }


            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Numerator")]
            [Description("Slave Scaling Numerator. If no slave scaling should be defined for the CAM profile, leave this field blank.")]
            [DefaultValue(1)]
            [PropertyOrder(9)]
            public int? SlaveScalingNumerator
            {
                get
                {
                    if (CamProfile.DefineSlaveScaling)
                    {
                        return CamProfile.SlaveScalingNumerator;
                    }
                    else
                    {
                        return null;
                    }
                }
                set
                {
                    if (value == null)      //if a null-value is set, the slave scaling shall be undefined
                    {
                        CamProfile.DefineSlaveScaling = false;
                        // Unlike the master scaling, undefining also resets both parts to 1, so a
                        // later definition starts from 1/1. Example: setting the numerator to 4
                        // after null gives 4/1.
                        CamProfile.SlaveScalingDenominator = 1;
                        CamProfile.SlaveScalingNumerator = 1;

                    }
                    else
                    {
                        if (value! <= 0) //param is of type System.Nullable<System.Int32>
                        {
                            // Thrown before any write, so a rejected value leaves the profile
                            // unchanged.
                            throw new ArgumentException();
                        }
                        CamProfile.DefineSlaveScaling = true;
                        CamProfile.SlaveScalingNumerator = (int)value!;        //value! doesn't work -> cast necessary
                        // Example: a stored denominator of 0 and a new numerator of 3 give 3/1.
                        if (CamProfile.SlaveScalingDenominator == 0)
                        {
                            CamProfile.SlaveScalingDenominator = 1;
                        }
                    }
                }
            }


            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Denominator")]
            [Description("Slave Scaling Denominator. If no slave scaling should be defined for the CAM profile, leave this field blank.")]
            [DefaultValue(1)]
            [PropertyOrder(10)]
            public int? SlaveScalingDenominator
            {
                get
                {
                    if (CamProfile.DefineSlaveScaling)
                    {
                        return CamProfile.SlaveScalingDenominator;
                    }
                    else
                    {
                        return null;
                    }
                }
                set
                {
                    if (value == null)      //if a null-value is set, the slave scaling shall be undefined
                    {
                        CamProfile.DefineSlaveScaling = false;
                        // Same reset as in the numerator setter, so clearing either part leaves
                        // 1/1 stored behind the cleared flag.
                        CamProfile.SlaveScalingDenominator = 1;
                        CamProfile.SlaveScalingNumerator = 1;
                    }
                    else
                    {
                        if (value! <= 0)
                        {
                            throw new ArgumentException();
                        }
                        CamProfile.DefineSlaveScaling = true;
                        CamProfile.SlaveScalingDenominator = (int)value!;
                        if (CamProfile.SlaveScalingNumerator == 0)
                        {
                            // Example: a new denominator of 8 with a stored numerator of 0 gives
                            // 1/8.
                            CamProfile.SlaveScalingNumerator = 1;
                        }
                    }
                }
            }


            public override string ToString()
            {
                // Both getters share DefineSlaveScaling, so either both values are present or the
                // not-exported text is returned.
                if (SlaveScalingNumerator != null && SlaveScalingDenominator != null)
                {
                    return string.Format("{0}/{1}", SlaveScalingNumerator, SlaveScalingDenominator);
                }
                return "[will not be exported]";
            }

        }
    }
}

/*
 * Exposes a cam profile's UDU master factor for editing as two nested range objects: the guide
 * value range (GMin/GMax) and the modulo range (MMin/MMax). Both objects read and write the
 * profile's UduMasterFactor directly. Each setter checks the new value against the other range,
 * against the curve's sorted guide nodes and against Global.MinUDUWidth, and drops invalid input
 * without an error. The container subscribes to both nested change events and re-raises them as
 * MasterFactorGroupChanged. Its EnableUDUModuloRange switch toggles the read-only state of the
 * modulo limits and fills or clears the modulo range. Values apply only when the IsdCurve subtype
 * is Udu; for any other subtype, getters return null or false and setters do nothing.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [TypeConverter(typeof(PropertySorter))]
    public class MasterFactorGroupContainer : IMasterFactorGroupContainer
    {
        /// <summary>
        /// Shared with both nested range objects. Every subtype check casts it to IsdCurve, so the
        /// profile passed in must be one or the cast throws.
        /// </summary>
        private Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile m_CamProfile;
        /// <summary>
        /// Backing value for EnableUDUModuloRange; it starts false and is consulted only while the
        /// subtype is Udu.
        /// </summary>
        private bool m_EnableUDUModuloRange;

        /// <summary>
        /// Raised after each accepted change to either range or to the modulo switch, including
        /// changes forwarded from the nested objects.
        /// </summary>
        public event EventHandler? MasterFactorGroupChanged;


        [Browsable(true)]
        [DisplayName("Guide value range")]
        [Description("Defines the default range used for scaling.")]
        public IGuideValueRange GuideValueRange { get; private set; }


        [Browsable(true)]
        [DisplayName("Modulo range")]
        [Description("Defines the range over which the system shall wrap the UDU Guide Value and thus also the scaling.")]
        public IModuloRange ModuloRange { get; private set; }


        public MasterFactorGroupContainer(CurveSpecificData data, Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile camProfile)
        {
            m_CamProfile = camProfile;
            // Both nested objects get the same data and profile as this container, so their writes
            // land in the same UduMasterFactor that the switch below reads and writes.
            GuideValueRange = new GuideValueMinMax(data, camProfile);
            ModuloRange = new ModuloRangeMinMax(data, camProfile);

            // These subscriptions let a single listener on this container follow edits made inside
            // the nested objects.
            GuideValueRange.GuideValueRangeChanged += GuideValueRange_GuideValueRangeChanged;
            ModuloRange.ModuloRangeChanged += ModuloRange_ModuloRangeChanged;
        }


        private void ModuloRange_ModuloRangeChanged(object? sender, EventArgs e)
        {
            // Both limits at 0 is the undefined modulo range, so the switch is turned off to
            // match. That setter writes 0 to both limits again and raises MasterFactorGroupChanged
            // itself before the call below.
            if (ModuloRange.Mmin == 0 && ModuloRange.Mmax == 0)
            {
                EnableUDUModuloRange = false;
            }
            MasterFactorGroupChanged?.Invoke(this, new EventArgs());
        }


        private void GuideValueRange_GuideValueRangeChanged(object? sender, EventArgs e)
        {
            // Guide range changes need no extra handling here; they are only passed on to
            // container listeners.
            MasterFactorGroupChanged?.Invoke(this, new EventArgs());
        }


        [Category("\u200B\u200B\u200BParameters")]
        [Description("Determines if the basic CAM profile should use the Modulo range for the UDU guide value.")]
        [DisplayName("Enable modulo range")]
        [PropertyOrder(8)]
        [RefreshProperties(RefreshProperties.All)]
        public bool EnableUDUModuloRange
        {
            get
            {
                // Outside the Udu subtype the stored flag is ignored and false is reported.
                return (((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu ? m_EnableUDUModuloRange : false);
            }
            set
            {
                // For other subtypes the assignment is ignored entirely, including the read-only
                // update and the event.
                if (((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu)
                {
                    m_EnableUDUModuloRange = value;

                    //Not editable in case EnableUDUModuloRange == false.
                    SetReadOnlyAttribute("Mmin", !value);
                    SetReadOnlyAttribute("Mmax", !value);

                    if (value)  //enabled ModuloRange
                    {
                        // Example: with GMin 0, GMax 360 and an undefined modulo range, enabling
                        // sets MMin 0 and MMax 360. These writes go straight to the profile, so
                        // they bypass the Mmin/Mmax setter checks and raise no ModuloRangeChanged.
                        if (m_CamProfile.UduMasterFactor.MMin == 0 && m_CamProfile.UduMasterFactor.MMax == 0)
                        {
                            //When the Guide Value range is changed then take over the guide value range to the undefined modulo range.
                            //Note: The fact that both MMin and MMax are 0 means the modulo range is undefined
                            m_CamProfile.UduMasterFactor.MMin = m_CamProfile.UduMasterFactor.GMin;
                            m_CamProfile.UduMasterFactor.MMax = m_CamProfile.UduMasterFactor.GMax;
                        }
                    }
                    else   //disable ModuloRange
                    {
                        // Writing 0 directly skips the Mmin setter, which would drop 0 whenever
                        // GMin is above 0.
                        m_CamProfile.UduMasterFactor.MMin = 0;
                        m_CamProfile.UduMasterFactor.MMax = 0;          //both MMin and MMax must be 0 to reset the modulo range
                    }

                    // Raised only on the Udu path, after the profile and the read-only attributes
                    // have been updated.
                    MasterFactorGroupChanged?.Invoke(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Sets/unsets the read-only attribute for a certain variable. This enables/disables editing for the property grid
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="readOnly"></param>
        private void SetReadOnlyAttribute(string propertyName, bool readOnly) 
        {
            // Looks up the attribute on the ModuloRange type's property descriptor by name. The
            // named property must exist on that type, or the indexer yields null and this line
            // throws.
            ReadOnlyAttribute attribute = (ReadOnlyAttribute)TypeDescriptor.GetProperties(ModuloRange.GetType())[propertyName].Attributes[typeof(ReadOnlyAttribute)];
            // ReadOnlyAttribute.IsReadOnly has no setter, so its private isReadOnly field is
            // written through reflection. RefreshProperties.All on EnableUDUModuloRange makes the
            // grid re-read the properties and pick up the new state.
            attribute.GetType().GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(attribute, readOnly);
        }


        public override string ToString()
        {
            // Gives empty text for Udu curves; for any other subtype the group is labelled as not
            // exported.
            return (((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu ? string.Empty : "[will not be exported]");
        }


        /// <summary>
        /// Guide value limits of the UDU master factor. A setter writes to the profile only after
        /// the value passes every check, and then raises GuideValueRangeChanged.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public class GuideValueMinMax : IGuideValueRange
        {
            private Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile m_CamProfile { get; set; }
            private CurveSpecificData m_Data;


            public event EventHandler? GuideValueRangeChanged;


            public GuideValueMinMax(CurveSpecificData data, Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile camProfile)
            {
                m_CamProfile = camProfile;
                m_Data = data;
            }


            public void ResetToDefaultValues()
            {
                // Gmin is set before Gmax, so 0 is checked against the current Gmax, and 360 is
                // then checked against the new Gmin. Either write is dropped silently if guide
                // nodes or an active modulo range forbid it.
                Gmin = 0;
                Gmax = 360;
            }


            [Browsable(true)]
            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Min")]
            [Description("Minimum guide value (given in udu).")]
            [DefaultValue(1)]
            [PropertyOrder(1)]
            public int? Gmin
            {
                get
                {
                    return ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu ? m_CamProfile.UduMasterFactor.GMin : null;
                }
                set
                {
                    // A null value is ignored; it does not clear the limit.
                    if (value != null && ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu)
                    {
                        // While the modulo range is active, the guide minimum may not rise above
                        // MMin, which keeps the modulo range inside the guide range.
                        if (m_Data.RelatedCurve.IsUDUModActive && value! > m_CamProfile.UduMasterFactor.MMin) return;
                        List<GuideNode> sortedGuideNodes = m_Data.GetSortedGuideNodes();
                        // The first sorted node has the smallest X. The minimum may not pass it,
                        // so every guide node stays inside the range.
                        if (sortedGuideNodes.Count > 0 && value! > sortedGuideNodes.First().PositionX) return;
                        // Keeps at least Global.MinUDUWidth between the limits. For example, with
                        // a width of w and Gmax 360, values of Gmin up to 360 - w are stored and
                        // anything higher is dropped.
                        if (value! <= Gmax - Global.MinUDUWidth)
                        {
                            m_CamProfile.UduMasterFactor.GMin = (int)value! ;
                            GuideValueRangeChanged?.Invoke(this, new EventArgs());
                        }
                    }
                }
            }

            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Max")]
            [Description("Maximum guide value (given in udu).")]
            [DefaultValue(1)]
            [PropertyOrder(2)]
            public int? Gmax
            {
                get
                {
                    return ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu ? m_CamProfile.UduMasterFactor.GMax : null;
                }
                set
                {
                    if (value != null && ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu)
                    {
                        // Mirrors Gmin: while the modulo range is active, the maximum may not drop
                        // below MMax, nor below the X of the last (largest) guide node.
                        if (m_Data.RelatedCurve.IsUDUModActive && value! < m_CamProfile.UduMasterFactor.MMax) return;
                        List<GuideNode> sortedGuideNodes = m_Data.GetSortedGuideNodes();
                        if (sortedGuideNodes.Count > 0 && value! < sortedGuideNodes.Last().PositionX) return;
                        // Example: with Gmin 0 and a width of w, values of Gmax from w upward are
                        // stored.
                        if (value! >= Gmin + Global.MinUDUWidth)
                        {
                            m_CamProfile.UduMasterFactor.GMax = (int)value!;
                            GuideValueRangeChanged?.Invoke(this, new EventArgs());
                        }
                    }
                }
            }


            public override string ToString()
            {
                // Both getters return null together for non-Udu subtypes, which produces the
                // not-exported text.
                if (Gmin != null && Gmax != null)
                {
                    return string.Format("[{0},{1}]", Gmin, Gmax);
                }
                return "[will not be exported]";
            }

        }


        /// <summary>
        /// Modulo limits of the UDU master factor, where both limits at 0 means undefined. These
        /// setters do not consult IsUDUModActive, but they keep both limits inside the current
        /// guide range.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public class ModuloRangeMinMax : IModuloRange
        {
            private Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile m_CamProfile { get; set; }
            private CurveSpecificData m_Data;


            public event EventHandler? ModuloRangeChanged;


            public ModuloRangeMinMax(CurveSpecificData data, Toolbox.BusinessLogic.DriveControl.CAMControl.CamProfile camProfile)
            {
                m_CamProfile = camProfile;
                m_Data = data;
            }


            public void ResetToDefaultValues()
            {
                // Mmin is written first and must still pass the guide range check, so 0 is dropped
                // when GMin is above 0.
                Mmin = 0;
                Mmax = 0;
            }


            /// <summary>
            /// The container's SetReadOnlyAttribute finds this ReadOnly attribute by property name
            /// and toggles it, so the attribute must stay on both Mmin and Mmax.
            /// </summary>
            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Min")]
            [Description("Minimum modulo guide value (given in udu).")]
            [DefaultValue(1)]
            [PropertyOrder(1)]
            [ReadOnly(false)]
            public int? Mmin
            {
                get
                {
                    return ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu ? m_CamProfile.UduMasterFactor.MMin : null;
                }
                set
                {
                    if (value != null && ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu)
                    {
                        // The minimum must lie within [GMin, GMax] and must not exceed the current
                        // Mmax.
                        if (value! < m_CamProfile.UduMasterFactor.GMin || (value! > m_CamProfile.UduMasterFactor.GMax) || (value! > Mmax)) return;
                        List<GuideNode> sortedGuideNodes = m_Data.GetSortedGuideNodes();
                        // As with Gmin, the modulo minimum may not pass the first guide node's X.
                        if (sortedGuideNodes.Count > 0 && value! > sortedGuideNodes.First().PositionX) return;
                        // 0 is exempt from the width check, which lets the limits reach the
                        // undefined 0/0 state. For other values, with Mmax 360 and a width of w,
                        // Mmin is accepted only up to 360 - w.
                        if (value! != 0 && value! > Mmax - Global.MinUDUWidth) return;
                        m_CamProfile.UduMasterFactor.MMin = (int)value!;
                        ModuloRangeChanged?.Invoke(this, new EventArgs());
                    }
                }
            }

            [Category("\u200B\u200B\u200BParameters")]
            [DisplayName("Max")]
            [Description("Maximum modulo guide value (given in udu).")]
            [DefaultValue(1)]
            [PropertyOrder(2)]
            [ReadOnly(false)]
            public int? Mmax
            {
                get 
                {
                    return ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu ? m_CamProfile.UduMasterFactor.MMax : null;
                }
                set
                {
                    if (value != null && ((IsdCurve)m_CamProfile).CurveSubType == IsdCurveSubType.Udu)
                    {
                        // The maximum must lie within [GMin, GMax] and must not fall below the
                        // current Mmin.
                        if (value! < m_CamProfile.UduMasterFactor.GMin || (value! > m_CamProfile.UduMasterFactor.GMax) || (value! < Mmin)) return;
                        List<GuideNode> sortedGuideNodes = m_Data.GetSortedGuideNodes();
                        if (sortedGuideNodes.Count > 0 && value! < sortedGuideNodes.Last().PositionX) return;
                        // 0 is exempt here as well, so once Mmin is 0, Mmax can also be set to 0.
                        if (value! != 0 && value! < Mmin + Global.MinUDUWidth) return;
                        m_CamProfile.UduMasterFactor.MMax = (int)value!;
                        // The container re-raises this event and turns the modulo switch off when
                        // both limits are 0.
                        ModuloRangeChanged?.Invoke(this, new EventArgs());
                    }
                }
            }


            public override string ToString()
            {
                if (Mmin != null && Mmax != null)
                {
                    return string.Format("[{0},{1}]", Mmin, Mmax);
                }
                return "[will not be exported]";
            }
        }
    }
}

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Provides support for including cam engine and associated features in the <see cref="CurveEditor2"/>.
    /// </summary>
    internal static class DeviceExtensions
    {
        /// <summary>
        /// Queries the <paramref name="device"/> for cam engine related curve support.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>Returns <see cref="IsdCurveType.IsdCurveTypeCamprof"/> or <see cref="IsdCurveType.Isd510AdvancedCamProfile"/> for <see cref="Device.FirmwareVersion"/> related devices of family <see cref="ProductFamilies.ISD"/>; otherwise <see cref="IsdCurveType.Unknown"/>.</returns>
        public static IsdCurveType GetCurveType(this Device device)
        {
            if (device.DeviceType == enumDeviceType.Drive)
            {
                // The ISD check uses >= and runs first, so any family at or above ISD gets the
                // cycloidal kind even if it also matched a later test.
                if (ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) >= (byte)ProductFamilies.ISD)
                    return IsdCurveType.Isd510AdvancedCamProfile;
                else if (ApplicationTypes.ProductFamily(device.FirmwareVersion.ApplicationTypeCode) == (byte)ProductFamilies.iPOS)
                    return IsdCurveType.Isd410Curve;
            }
            // Non-drive devices and drive families that are neither ISD-or-above nor iPOS get
            // None.
            return IsdCurveType.Unknown;
        }

        /// <summary>
        /// Determines whether <paramref name="device"/> supports cam engine features.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="curve">The curve to indicate of which type.</param>
        /// <returns>&lt;c&gt;true&lt;/c&gt; if the specified device supports curve; otherwise, &lt;c&gt;false&lt;/c&gt;.</returns>
        public static bool SupportsCurve(this Device device, IsdCurve curve)
        {
            if (device.DeviceType != enumDeviceType.Drive)
                return false;

            IsdCurveType vType = device.GetCurveType();
            IsdCurveType cType = curve.CurveType;
            // CAM and VCAM curves count as the cycloidal kind, so they match only devices for
            // which GetCurveType returns the cycloidal kind.
            if (cType == IsdCurveType.Isd510BasicCamProfile || cType == IsdCurveType.Isd510LabelingCamProfile)
                cType = IsdCurveType.Isd510AdvancedCamProfile;
            // A None device type never equals a concrete curve type, so unsupported drives return
            // false.
            return vType == cType;
        }
    }
}

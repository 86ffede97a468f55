/*
 * Checks a basic CAM profile: at least two data points, at most 1024 of them, and for UDU profiles
 * a valid UDU range with every data point inside it. Having fewer than two points or an invalid
 * range ends the check with an Error in both modes. Points outside the range are removed from the
 * profile before strict mode chooses between an Error and a Warning.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck
{
    internal class Isd510BasicCamSanityCheck : SanityCheck
    {
        public Isd510BasicCamSanityCheck(CamProfile profile)
            : base(profile)
        {
        }

        protected override void PerformSpecific(bool strict)
        {
            // Perform low level sanity check
            BasicCamProfile profile = this.m_curve as BasicCamProfile;
            string message = string.Empty;
            this.AddEntry(SanityCheckEntryType.Information, string.Format("Low level sanity check for basic CAM profile <{0}>.", profile.Filename));

            // Check number of data points
            if (profile.dataPoints.Count() < 2)
            {
                this.AddEntry(SanityCheckEntryType.Error, "The CAM profile contains less than two data points.");
                return;
            }
            // More than 1024 points fails a strict check; otherwise a warning is added and the
            // points stay in the profile.
            if (profile.dataPoints.Count > 1024)
            {
                message = "The number of data points exceeds the maximum allowed value [1024].";
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, message);
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message + " Only the first 1024 data points will be displayed by the editor.");
            }

            if (profile.CurveSubType == IsdCurveSubType.Udu)
            {
                int gmin = profile.UduMasterFactor.GMin;
                int gmax = profile.UduMasterFactor.GMax;
                int mmin = profile.UduMasterFactor.MMin;
                int mmax = profile.UduMasterFactor.MMax;
                // The master range applies when MMin or MMax is nonzero; when both are zero, only
                // the guide range is used.
                bool useMasterRange = mmax != 0 || mmin != 0;

                // Check for invalid UDU range
                message = string.Format("The CAM profile contains an invalid UDU range: [GMin: {0}, GMax: {1}, MMin: {2}, MMax: {3}].", gmin, gmax, mmin, mmax);
                // The range is invalid when the guide range is empty or reversed, or when a master
                // range in use is reversed or reaches outside the guide range. For example, GMin
                // 0, GMax 360, MMin 10 and MMax 400 fails because MMax exceeds GMax.
                if (gmin >= gmax || (useMasterRange && (mmin > mmax || mmin < gmin || mmax > gmax)))
                {
                    this.AddEntry(SanityCheckEntryType.Error, message);
                    return;
                }
                else if ((gmax - gmin) < 6 || (useMasterRange && (mmax - mmin) < 6))
                {
                    this.AddEntry(SanityCheckEntryType.Error, message);
                    return;
                }

                // Data points are tested against the master range when it is used, and against the
                // guide range otherwise.
                int rangeMin = useMasterRange ? mmin : gmin;
                int rangeMax = useMasterRange ? mmax : gmax;

                // Remove data points that fall outside the guide value range
                message = string.Format("The following data points fall outside the configured UDU guide value range [{0},{1}] and won't be shown by the editor:\n", rangeMin, rangeMax);
                int beforeCount = message.Length;
                BasicCamDataPoint datapoint = null;
                // Walking backwards keeps the unvisited indices valid while points are removed.
                // Both bounds are inclusive, so a point exactly at rangeMax is kept.
                for (int i = profile.dataPoints.Count - 1; i >= 0; i--)
                {
                    datapoint = profile.dataPoints[i];
                    if (datapoint.MasterPosUdu < rangeMin || datapoint.MasterPosUdu > rangeMax)
                    {
                        profile.RemoveNode(datapoint, null);
                        message += string.Format("Data point: [masterPos={0}] \n", datapoint.MasterPosUdu);
                    }
                }
                if (message.Length > beforeCount)
                {
                    if (strict)
                    {
                        this.AddEntry(SanityCheckEntryType.Error, string.Format("The CAM profile contains data points that fall outside the configured UDU guide value range [{0},{1}].", rangeMin, rangeMax));
                        return;
                    }
                    this.AddEntry(SanityCheckEntryType.Warning, message);
                }

            }
            // Non-UDU profiles reach this line right after the count checks.
            this.AddEntry(SanityCheckEntryType.SanityCheckSuccessful, "Low level sanity check successful.");
        }
    }
}

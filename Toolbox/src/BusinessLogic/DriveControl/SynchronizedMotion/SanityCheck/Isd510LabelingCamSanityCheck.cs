/*
 * Checks a labeling CAM profile block by block. An empty block list ends the check with an Error
 * in both modes. Blocks rejected by Isd510Block.SanityCheck are removed from the profile and
 * listed; strict mode then reports an Error and returns, and otherwise a Warning is added.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.SanityCheck
{
    internal class Isd510LabelingCamSanityCheck : SanityCheck
    {
        public Isd510LabelingCamSanityCheck(CamProfile profile)
            : base(profile)
        {
        }

        protected override void PerformSpecific(bool strict)
        {
            // Perform low level sanity check
            LabelingCamProfile profile = m_curve as LabelingCamProfile;
            this.AddEntry(SanityCheckEntryType.Information, string.Format("Low level sanity check for labeling CAM profile <{0}>.", profile.Filename));

            string message = string.Empty;
            int beforeCount = 0;

            // Check number of blocks
            if (profile.BlockList.Count() < 1)
            {
                this.AddEntry(SanityCheckEntryType.Error, "The CAM profile is empty (no block defined). Sanity check failed.");
                return;
            }

            // Check each block for valid guide value range
            message = "The following blocks failed sanity check and won't be shown by the editor:\n";
            beforeCount = message.Length;
            Isd510Block blck;
            // Walking backwards keeps the unvisited indices valid while RemoveBlock shrinks the
            // list.
            for (int i = profile.BlockList.Count - 1; i >= 0; i--)
            {
                blck = profile.BlockList[i];
                if (!Isd510Block.SanityCheck(blck))
                {
                    profile.RemoveBlock(blck);
                    message += blck.ToString();
                }
            }
            // The message grows past its header only when at least one block was removed.
            if (message.Length > beforeCount)
            {
                if (strict)
                {
                    this.AddEntry(SanityCheckEntryType.Error, "Some blocks fall outside the allowed guide value range [0,360]. Sanity check failed.");
                    return;
                }
                this.AddEntry(SanityCheckEntryType.Warning, message);
            }

            // Reached when no block failed, or when the check is not strict.
            this.AddEntry(SanityCheckEntryType.SanityCheckSuccessful, "Low level sanity check successful.");
        }
    }
}

/*
 * Checks the shape of a curve as the editor draws it and returns numbered messages along with
 * whether any error was found. If the curve has no profile data, that single error is reported and
 * nothing else is checked. Otherwise the checks run in this order: a non-Labeling profile with no
 * nodes, duplicate master positions in Basic profiles, velocity jumps at nodes, and an encoder
 * speed above its maximum. Only Error entries make the result false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.SanityCheck
{
    /// <summary>
    /// The editor's own checks of a curve, beside the drive's checks of its profile: the shape the
    /// editor draws (node order, velocity jumps between segments, guide value velocity).
    /// </summary>
    public static class SanityCheck
    {
        private const double VELOCITY_TOLERANCE = 1e-6;

        /// <summary>
        /// True when no error was found. With strict, a velocity jump at a node is an error,
        /// otherwise a warning.
        /// </summary>
        public static bool PerformSanityCheck(Curve curve, bool strict, out ReadOnlyCollection<SanityCheckEntry> messages)
        {
            List<SanityCheckEntry> entries = new List<SanityCheckEntry>();
            // Entries are numbered from 1 in the order they are added, across all checks.
            int id = 1;

            if (curve.CurveData == null)
            {
                entries.Add(new SanityCheckEntry(id++, SanityCheckEntryType.Error, "The curve holds no CAM profile data."));
            }
            else
            {
                // The nodes are copied into a list once, because the pairwise loop below indexes
                // them repeatedly.
                List<GuideNode> nodes = curve.GuideNodeValues.ToList();
                if (curve.ProfileType != Isd510CamProfileType.Labeling && nodes.Count == 0)
                {
                    entries.Add(new SanityCheckEntry(id++, SanityCheckEntryType.Error,
                        string.Format("{0}: the profile has no nodes.", curve.Name)));
                }

                // Each unordered pair is compared once, so three nodes at one position give three
                // errors: 1-2, 1-3 and 2-3.
                for (int i = 0; i < nodes.Count; i++)
                {
                    for (int j = i + 1; j < nodes.Count; j++)
                    {
                        // Only Basic profiles are checked here, and the tolerance passed to
                        // AlmostEquals is half of DataValueDiff.
                        if (curve.ProfileType == Isd510CamProfileType.Basic
                            && nodes[i].PositionX.AlmostEquals(nodes[j].PositionX, curve.DataValueDiff / 2.0))
                        {
                            entries.Add(new SanityCheckEntry(id++, SanityCheckEntryType.Error,
                                string.Format("{0}: data points {1} and {2} have the same master position.", curve.Name, nodes[i].Name, nodes[j].Name)));
                        }
                    }
                }

                foreach (GuideNode node in nodes)
                {
                    // Every incoming segment is paired with every outgoing segment, so a node with
                    // two of each gives four comparisons.
                    foreach (GuideSegment incoming in node.PrecedingSegments)
                    {
                        foreach (GuideSegment outgoing in node.SucceedingSegments)
                        {
                            if (!incoming.EndVelocity.AlmostEquals(outgoing.StartVelocity, VELOCITY_TOLERANCE))
                            {
                                entries.Add(new SanityCheckEntry(id++, strict ? SanityCheckEntryType.Error : SanityCheckEntryType.Warning,
                                    string.Format("{0}: velocity jump at node {1} from {2} ({3}) to {4} ({5}).", curve.Name, node.Name,
                                        incoming.Name, incoming.EndVelocity, outgoing.Name, outgoing.StartVelocity)));
                            }
                        }
                    }
                }

                // This is always a warning, whatever the strict flag is.
                if (curve.EncoderSpeedRpm > curve.MaxEncoderSpeedRpm)
                {
                    entries.Add(new SanityCheckEntry(id++, SanityCheckEntryType.Warning,
                        string.Format("{0}: the guide value velocity exceeds its maximum.", curve.Name)));
                }
            }

            messages = entries.AsReadOnly();
            // Warnings alone still return true.
            return !entries.Any(e => e.EntryType == SanityCheckEntryType.Error);
        }
    }
}

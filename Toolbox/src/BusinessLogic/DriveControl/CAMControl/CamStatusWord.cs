/*
 * Decodes a 64-bit CAM Control status word into a status code and three 16-bit parameters, with
 * labels and display text that depend on the code. Every getter re-derives its field from the
 * single stored ulong by slicing its bytes, so nothing is cached and a new word from Parse or
 * Value is seen at once. For some codes the upper four bytes are read as one float instead of two
 * ushorts. ToString joins the code's description with a code-specific summary of the parameters.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Holds no state except the raw word. Instances can be reused for each incoming status by
    /// calling Parse.
    /// </summary>
    public class CamStatusWord : IStatusData<CamStatusCode>
    {
        /// <summary>
        /// Raw word that all the getters decode. It is replaced by the constructor, by Parse and
        /// through Value, and is never changed in place.
        /// </summary>
        private ulong m_value;

        /// <summary>
        /// Only code in the same assembly can replace the word through this setter. Public callers
        /// use Parse.
        /// </summary>
        public ulong Value
        {
            get { return this.m_value; }
            internal set { this.m_value = value; }
        }

        public CamStatusWord(ulong value)
        {
            this.m_value = value;
        }

        /// <summary>
        /// Replaces the word without any validation. Any 64-bit value is accepted, and unknown
        /// codes fall to the default branches below.
        /// </summary>
        public void Parse(ulong value)
        {
            this.m_value = value;
        }

        public CamStatusCode StatusCode
        {
            get
            {
                // Takes bytes 0–1 of the word in machine byte order. On a little-endian machine,
                // 0x0000_0001_0005_0003 has bytes 03 00 05 00 01 00 00 00, so the code is 3,
                // Parameter1 is 5, Parameter2 is 1 and Parameter3 is 0.
                return (CamStatusCode)BitConverter.ToUInt16(BitConverter.GetBytes(this.m_value), 0);
            }
        }

        public ushort Parameter1Value
        {
            get
            {
                // Bytes 2–3, the second-lowest 16 bits on a little-endian machine.
                return BitConverter.ToUInt16(BitConverter.GetBytes(this.m_value), 2);
            }
        }

        public String Parameter1ValueDescription
        {
            get
            {
                return this.Parameter1Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public String Parameter1Description
        {
            get
            {
                // Gives only the label for Parameter1. Codes without a case, including unknown
                // casts, yield "N/A".
                switch (this.StatusCode)
                {
                    case CamStatusCode.None: return "reserved";
                    case CamStatusCode.ResultOfDynamicAlignment: return "SegmentID of alignment segment (Pattern or Mark)";
                    case CamStatusCode.FollowingError: return "SegmentID of the segment the following error occured";
                    case CamStatusCode.NodePassed: return "NodeID that was passed";
                    case CamStatusCode.BadParameterSegment: return "Sent SegmentID";
                    case CamStatusCode.BadParameterFollowingNode: return "Sent SegmentID";
                    case CamStatusCode.BadParameterNode: return "Sent NodeID";
                    case CamStatusCode.CorrectionAngleIndication: return "ID of MoveDistanceSegment";
                    case CamStatusCode.FlyingStopAngleIndication: return "ID of FlyingStopSegment";
                    case CamStatusCode.ForcedTimeExit: return "ID of ContainerSegment";
                    default: return "N/A";
                }
            }
        }

        public ushort Parameter2Value
        {
            get
            {
                // Bytes 4–5. These are also the first two of the four bytes that Parameter2_32bit
                // reads.
                return BitConverter.ToUInt16(BitConverter.GetBytes(this.m_value), 4);
            }
        }

        public float Parameter2_32bit
        {
            get
            {
                // Reads bytes 4–7 as one IEEE single. It therefore spans both Parameter2Value and
                // Parameter3Value and is only meaningful for the float-carrying codes listed
                // below.
                return BitConverter.ToSingle(BitConverter.GetBytes(this.m_value), 4);
            }
        }

        public String Parameter2ValueDescription
        {
            get
            {
                // For the four float codes, the value shown is the 32-bit float. Every other code
                // shows the plain 16-bit Parameter2Value.
                switch (this.StatusCode)
                {
                    case CamStatusCode.ResultOfDynamicAlignment:
                    case CamStatusCode.BadParameterSegment:
                    case CamStatusCode.CorrectionAngleIndication:
                    case CamStatusCode.FlyingStopAngleIndication: return this.Parameter2_32bit.ToString(CultureInfo.InvariantCulture);
                    default: return this.Parameter2Value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public String Parameter2Description
        {
            get
            {
                switch (this.StatusCode)
                {
                    case CamStatusCode.ResultOfDynamicAlignment: return "1: Success, 0: Failure";
                    case CamStatusCode.NodePassed: return "Segment ID of the current segment";
                    case CamStatusCode.BadParameterSegment: return "Sent parameter [float]";
                    case CamStatusCode.CorrectionAngleIndication:
                    case CamStatusCode.FlyingStopAngleIndication: return "Logical rotor angle [float; given in revolutions]";
                    default: return "reserved";
                }
            }
        }

        public ushort Parameter3Value
        {
            get
            {
                // Bytes 6–7, the top 16 bits on a little-endian machine.
                return BitConverter.ToUInt16(BitConverter.GetBytes(this.m_value), 6);
            }
        }

        public String Parameter3ValueDescription
        {
            get
            {
                // For the same four float codes, this returns the float that starts at byte 4, the
                // same text as Parameter2ValueDescription. It does not return a value of its own.
                switch (this.StatusCode)
                {
                    case CamStatusCode.ResultOfDynamicAlignment:
                    case CamStatusCode.BadParameterSegment:
                    case CamStatusCode.CorrectionAngleIndication:
                    case CamStatusCode.FlyingStopAngleIndication: return this.Parameter2_32bit.ToString(CultureInfo.InvariantCulture);
                    default: return this.Parameter3Value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        public String Parameter3Description
        {
            get
            {
                switch (this.StatusCode)
                {
                    case CamStatusCode.BadParameterSegment: return "Sent parameter [float]";
                    case CamStatusCode.CorrectionAngleIndication:
                    case CamStatusCode.FlyingStopAngleIndication: return "Logical rotor angle [float; given in revolutions]";
                    default: return "reserved";
                }
            }
        }

        public override string ToString()
        {
            // Relies on EnumHelper.GetDescription for the code text. For codes that reach the
            // default branch of StatusParametersDescription, the result ends with ": " and nothing
            // after it.
            return EnumHelper.GetDescription(this.StatusCode) + ": " + this.StatusParametersDescription;
        }

        private String StatusParametersDescription
        {
            get
            {
                // Picks how many parameters to show per code. The first group shows two
                // 16-bit-based pairs, the second shows only Parameter1, and the third formats the
                // float directly instead of going through Parameter2ValueDescription.
                switch (this.StatusCode)
                {
                    case CamStatusCode.ResultOfDynamicAlignment:
                    case CamStatusCode.NodePassed:
                    case CamStatusCode.BadParameterFollowingNode:
                        return String.Format("{0}: {1}, {2}: {3}", this.Parameter1Description, this.Parameter1ValueDescription, this.Parameter2Description, this.Parameter2ValueDescription);
                    case CamStatusCode.FollowingError:
                    case CamStatusCode.BadParameterNode:
                    case CamStatusCode.ForcedTimeExit:
                        return String.Format("{0}: {1}", this.Parameter1Description, this.Parameter1ValueDescription);
                    case CamStatusCode.BadParameterSegment:
                    case CamStatusCode.CorrectionAngleIndication:
                    case CamStatusCode.FlyingStopAngleIndication:
                        return String.Format("{0}: {1}, {2}: {3}", this.Parameter1Description, this.Parameter1ValueDescription, this.Parameter2Description, this.Parameter2_32bit.ToString(CultureInfo.InvariantCulture));
                    default: return string.Empty;
                }
            }
        }
    }
}

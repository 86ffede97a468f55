/*
 * Decodes one 64-bit curve status value from a drive into a status code and three 16-bit
 * parameters, and turns them into text. Parse fills all four properties. The label properties name
 * what each parameter means for the current status code, the value properties format the numbers,
 * and ToString joins the code's description with a per-code summary. All of the text depends on
 * StatusCode, so Parse must run before any of it is read; the constructor does this with zero.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    using System;
    using System.Globalization;
    using SynchronizedMotion;
    using Toolbox.Util;

    public class CurveStatusData : IStatusData<CurveStatusCode>
    {
        /// <summary>
        /// Cast from 16 bits without a range check, so it may hold a value that no CurveStatusCode
        /// member names.
        /// </summary>
        public CurveStatusCode StatusCode { get; private set; }

        public ushort Parameter1Value { get; private set; }

        public ushort Parameter2Value { get; private set; }

        public ushort Parameter3Value { get; private set; }

        /// <summary>
        /// Label of parameter 1 for the current code; codes that leave it unused give "N/A".
        /// </summary>
        public string Parameter1Description
        {
            get
            {
                switch (StatusCode)
                {
                    case CurveStatusCode.CurveActivated:
                        return "TransferId used in curve download protocol";
                    case CurveStatusCode.ResultOfDynamicAlignment:
                        return "Success = 1, Failure = 0";
                    case CurveStatusCode.ResultOfCurveDownload:
                        return "Result of curve load";
                    case CurveStatusCode.NewSegmentActivated:
                        return "ID of node that led to current segment";
                    case CurveStatusCode.BadParameterSent:
                        return "Bad parameter sent code";
                    case CurveStatusCode.CorrectionAngleIndication:
                        return "Logical rotor angle";
                    case CurveStatusCode.FlyingStopAngle:
                        return "Logical rotor angle";
                    default:
                        return "N/A";
                }
            }
        }

        /// <summary>
        /// Parameter 2 is labelled for most codes. CurveActivated and ResultOfCurveDownload are not
        /// among them and give "N/A".
        /// </summary>
        public string Parameter2Description
        {
            get
            {
                switch (StatusCode)
                {
                    case CurveStatusCode.ResultOfDynamicAlignment:
                        return "SegmentID of alignment segment";
                    case CurveStatusCode.LagErrorOccured:
                        return "ID of offending segment";
                    case CurveStatusCode.NewSegmentActivated:
                        return "ID of current segment";
                    case CurveStatusCode.TimeSyncAchieved:
                        return "Remaining time offset";
                    case CurveStatusCode.NoMoreTimeSync:
                        return "Time offset";
                    case CurveStatusCode.CorrectionAngleIndication:
                        return "ID of angle segment";
                    case CurveStatusCode.FlyingStopAngle:
                        return "ID of Flying stop segment";
                    case CurveStatusCode.TimeSegAborted:
                        return "ID of aborted segment";
                    case CurveStatusCode.BadParameterSent:
                        return "Segment ID sent";
                    default:
                        return "N/A";
                }
            }
        }

        /// <summary>
        /// Only BadParameterSent and NoMoreTimeSync use parameter 3.
        /// </summary>
        public string Parameter3Description
        {
            get
            {
                switch (StatusCode)
                {
                    case CurveStatusCode.BadParameterSent:
                        return "Node ID sent";
                    case CurveStatusCode.NoMoreTimeSync:
                        return "Average offset";

                    default:
                        return "N/A";
                }
            }
        }

        /// <summary>
        /// Turns parameter 1 into text. Alignment and result codes get a word or an enum
        /// description, and all other codes fall back to the plain number.
        /// </summary>
        public string Parameter1ValueDescription
        {
            get
            {
                switch (StatusCode)
                {
                    case CurveStatusCode.ResultOfDynamicAlignment:
                        // Any nonzero value counts as SUCCESS here, so 2 gives SUCCESS.
                        return Parameter1Value != 0 ? "SUCCESS" : "FAILURE";
                    case CurveStatusCode.ResultOfCurveDownload:
                        // The raw ushort is cast to the enum without validation before its
                        // description is looked up.
                        return EnumHelper.GetDescription((ResultOfCurveLoadCode)Parameter1Value);
                    case CurveStatusCode.BadParameterSent:
                        return EnumHelper.GetDescription((BadParameterSentCode)Parameter1Value);

                    default:
                        return Parameter1Value.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Parameters 2 and 3 are always shown as plain numbers in invariant culture, whatever the
        /// status code.
        /// </summary>
        public string Parameter2ValueDescription
        {
            get
            {
                return Parameter2Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string Parameter3ValueDescription
        {
            get
            {
                return Parameter3Value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Parse(0) sets the status code to the enum's zero value and all three parameters to 0.
        /// </summary>
        public CurveStatusData()
        {
            Parse(0);
        }

        /// <summary>
        /// BitConverter uses host byte order. On a little-endian host the fields are the 16-bit
        /// slices from the least significant end upward. For example, 0x0004000300020001 gives
        /// StatusCode 1, Parameter1Value 2, Parameter2Value 3 and Parameter3Value 4.
        /// </summary>
        public void Parse(ulong data)
        {
            var bytes = BitConverter.GetBytes(data);
            StatusCode = (CurveStatusCode)BitConverter.ToUInt16(bytes, 0);
            Parameter1Value = BitConverter.ToUInt16(bytes, 2);
            Parameter2Value = BitConverter.ToUInt16(bytes, 4);
            Parameter3Value = BitConverter.ToUInt16(bytes, 6);
        }

        /// <summary>
        /// For example, CurveActivated with Parameter1Value 7 yields the code's description
        /// followed by ": Transfer ID: 7". Codes without a summary end in ": ".
        /// </summary>
        public override string ToString()
        {
            return EnumHelper.GetDescription(StatusCode) + ": " + StatusParametersDescription;
        }

        /// <summary>
        /// Summarises only the parameters that matter for the current code. Codes not listed in the
        /// switch leave the text empty.
        /// </summary>
        private string StatusParametersDescription
        {
            get
            {
                string description = String.Empty;

                switch (StatusCode)
                {
                    case CurveStatusCode.CurveActivated:
                        description = String.Format("Transfer ID: {0}", Parameter1Value);
                        break;
                    case CurveStatusCode.ResultOfDynamicAlignment:
                        // Only exactly 1 reads as SUCCESS here, so 2 gives FAILURE.
                        var result = Parameter1Value == 1 ? "SUCCESS" : "FAILURE";
                        description = String.Format("{0}, Segment ID: {1}", result, Parameter2Value);
                        break;
                    case CurveStatusCode.ResultOfCurveDownload:
                        description = EnumHelper.GetDescription((ResultOfCurveLoadCode)Parameter1Value);
                        break;
                    case CurveStatusCode.LagErrorOccured:
                        description = String.Format("Offending segment ID: {0}", Parameter2Value);
                        break;
                    case CurveStatusCode.NewSegmentActivated:
                        // Parameter 1 carries the node that led into the segment, and parameter 2
                        // carries the segment now active.
                        description = String.Format("Previous node: {0}, current segment: {1}", Parameter1Value, Parameter2Value);
                        break;
                    case CurveStatusCode.BadParameterSent:
                        // The code in parameter 1 is cast unchecked, as above, and its description
                        // leads the summary.
                        var sopName = EnumHelper.GetDescription((BadParameterSentCode)Parameter1Value);
                        description = String.Format("{0}, segment ID sent: {1}, node ID sent: {2}",
                            sopName, Parameter2Value, Parameter3Value);
                        break;
                    case CurveStatusCode.TimeSyncAchieved:
                        description = String.Format("Remaining time offset: {0}", Parameter2Value);
                        break;
                    case CurveStatusCode.NoMoreTimeSync:
                        // Parameter 1 is left out here; only the two offsets are shown.
                        description = String.Format("time offset: {0}, average offset: {1}", Parameter2Value, Parameter3Value);
                        break;
                    case CurveStatusCode.CorrectionAngleIndication:
                        description = String.Format("logical rotor angle: {0}, ID of angle segment: {1}", Parameter1Value, Parameter2Value);
                        break;
                    case CurveStatusCode.FlyingStopAngle:
                        description = String.Format("logical rotor angle: {0}, ID of flying stop segment: {1}", Parameter1Value, Parameter2Value);
                        break;
                    case CurveStatusCode.TimeSegAborted:
                        description = String.Format("Forced exit. TimeSegment did not finish. ID of aborted segment: {0}", Parameter2Value);
                        break;
                }

                return description;
            }
        }
    }
}

/*
 * Wraps a cam parsing status code in a read-only object that only code in the same assembly can
 * create.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class CamProfileParsingState
    {
        private CamParsingStateCode m_statusCode;

        public CamParsingStateCode StatusCode { get { return m_statusCode; } }

        internal CamProfileParsingState(CamParsingStateCode statusCode)
        {
            m_statusCode = statusCode;
        }
    }
}

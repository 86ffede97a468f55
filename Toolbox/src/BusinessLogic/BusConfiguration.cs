/*
 * Builds the EC and EPL configuration objects into two read-only fields. Each construction has its
 * own try block, so an exception leaves that field null while the other is still attempted.
 */
using Dorrevia.Toolbox.BusinessLogic.EC;
using Dorrevia.Toolbox.BusinessLogic.EPL;
using Dorrevia.Toolbox.OutputWindow;


namespace Dorrevia.Toolbox.BusinessLogic
{
    public class BusConfiguration
    {
        public readonly EC.EC EtherCatConfig;
        public readonly EPL.EPL PowerlinkConfig;

        public BusConfiguration()
        {
            try
            {
                EtherCatConfig = new EC.EC();
            }
            catch {}

            try
            {
                PowerlinkConfig = new EPL.EPL();
            }
            catch { }
        }
    }
}

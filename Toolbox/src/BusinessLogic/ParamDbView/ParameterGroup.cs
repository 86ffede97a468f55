/*
 * Named parameter group and subgroup, each identified by a ParameterNumber whose unused parts are
 * -1.
 */
namespace Dorrevia.Toolbox.BusinessLogic.ParamDbView
{
    public class ParameterGroup
    {
        public string Name { get; internal set; }
        public override string ToString()
        {
            // e.g. group 5 named Motor prints as "[05-**] Motor".
            return string.Format("[{0}] {1}", this.GroupNumber.ToString(), this.Name);
        }
        public ParameterNumber GroupNumber { get; internal set; }
    }

    public class ParameterSubgroup
    {
        public string Name { get; internal set; }
        public override string ToString()
        {
            return string.Format("[{0}] {1}", this.SubgroupNumber.ToString(), this.Name);
        }

        public ParameterNumber SubgroupNumber { get; internal set; }
    }
}

/*
 * A value type that identifies a parameter by group, subgroup and number, with -1 standing for an
 * unset part. It parses and prints the text form "GG-SN", where '*' replaces an unset subgroup or
 * number. It also supplies equality and hashing so it can serve as a dictionary key.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic.ParamDbView
{
    public struct ParameterNumber
    {
        /// <summary>
        /// All parts are -1 here, unlike default(ParameterNumber), which is all zeros.
        /// </summary>
        public static readonly ParameterNumber Default = new ParameterNumber() { Group = -1, Subgroup = -1, Number = -1 };

        public int Group { get; set; }

        public int Subgroup { get; set; }

        public int Number { get; set; }

        /// <summary>
        /// Expects a group, one dash, then exactly two characters: "12-34" gives 12/3/4, "12-3*"
        /// gives 12/3/-1 and "12-**" gives 12/-1/-1. After a failure output may still hold the
        /// group already parsed.
        /// </summary>
        public static bool ParseString(string paramNrString, out ParameterNumber output)
        {
            output = new ParameterNumber();
            if (string.IsNullOrEmpty(paramNrString))
                return false;

            string[] temp = paramNrString.Split('-');
            if (temp.Length != 2)
                return false;

            int groupNum;
            if (!int.TryParse(temp[0], out groupNum))
                return false;
            else
                output.Group = groupNum;

            if (temp[1].Length != 2)
                return false;

            if (temp[1][1] == '*')
            {
                output.Number = -1;
                if (temp[1][0] == '*')
                {
                    output.Subgroup = -1;
                }
                else
                {
                    int subgrpNum;
                    if (!int.TryParse(temp[1].Substring(0, 1), out subgrpNum))
                        return false;
                    else
                        output.Subgroup = subgrpNum;
                }
            }
            else
            {
                int subNum;
                // Here the second character is not '*', so a form like "12-*3" fails to parse and
                // returns false.
                if (!int.TryParse(temp[1], out subNum))
                    return false;
                else
                {
                    output.Subgroup = subNum / 10;
                    output.Number = subNum % 10;
                }
            }


            return true;
        }

        public override string ToString()
        {
            // Group is padded to two digits, while subgroup and number print unpadded, so values
            // above 9 produce text that ParseString rejects.
            return string.Format("{0}-{1}{2}", Group.ToString("00"), Subgroup == -1 ? "*" : Subgroup.ToString("0"), Number == -1 ? "*" : Number.ToString("0"));
        }
        public override bool Equals(object obj)
        {
            if (obj is ParameterNumber)
            {
                ParameterNumber rhs = (ParameterNumber)obj;
                return this.Group == rhs.Group && this.Subgroup == rhs.Subgroup && this.Number == rhs.Number;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // e.g. 12-34 gives 4 + 30 + 1200 = 1234, the same combined form TryGetGroup and
            // TryGetSubgroup take; 12-** gives -1 - 10 + 1200 = 1189.
            return this.Number + 10 * this.Subgroup + 100 * this.Group;
        }

        public bool IsDefault()
        {
            return this.Group == -1 && this.Subgroup == -1 && this.Number == -1;
        }
    }
}

/*
 * Event data carrying a new value and the previous one as strings, both fixed at construction and
 * exposed read-only.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public class ODEventArgs : System.EventArgs
    {
        private string m_value;
        private string m_oldValue;

        public ODEventArgs(string value, string oldValue)
        {
            this.m_value = value;
            this.m_oldValue = oldValue;
        }

        public string Value
        {
            get { return this.m_value; }
        }

        public string OldValue
        {
            get { return this.m_oldValue; }
        }
    }
}

using System.Globalization;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamProfile
{
    /// <summary>
    /// A NumericUpDown that shows its value with a .NET numeric format string (for example "G4");
    /// without a format it shows the value as NumericUpDown does.
    /// </summary>
    public class CustomFormatNumericUpDown : NumericUpDown
    {
        private string m_Format;

        public string Format
        {
            get { return m_Format; }
            set
            {
                m_Format = value;
                UpdateEditText();
            }
        }

        protected override void UpdateEditText()
        {
            if (string.IsNullOrEmpty(m_Format))
            {
                base.UpdateEditText();
            }
            else
            {
                Text = Value.ToString(m_Format, CultureInfo.CurrentCulture);
            }
        }
    }
}

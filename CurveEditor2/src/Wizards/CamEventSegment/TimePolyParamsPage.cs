/*
 * Edits a TimePoly's duration, distance in degrees, and start and end accelerations through four
 * numeric boxes. The wrapper constructor sets their ranges, and Load copies the segment's values
 * in and clears any red marking. PageValid colours each bad box and chooses a message. Unlike the
 * text-box pages, edits reach the segment only when Run calls ConfigureSegment, which copies each
 * box whose text still parses.
 */
using System.Windows.Forms;
using System.Drawing;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards.CamEventSegment
{
    internal partial class TimePolyParamsPage : UserControl, IWizardPage
    {
        AddCamEventSegmentWiz.SegmentWrapper m_SegmentWrapper;
        /// <summary>
        /// Light red background for a box that fails validation. Boxes turn white again once they
        /// pass, or on Load.
        /// </summary>
        Color COLOR_RED = Color.FromArgb(0xFF, 0xAA, 0xAA);

        /// <summary>
        /// Set only when PageValid finds a problem, so it keeps the last failure's text until
        /// another failure replaces it.
        /// </summary>
        private string m_ValidationMessage;

        public TimePolyParamsPage()
        {
            InitializeComponent();
        }

        public TimePolyParamsPage(AddCamEventSegmentWiz.SegmentWrapper segment)
            : this()
        {
            m_SegmentWrapper = segment;
            // Setting a Value below Minimum throws ArgumentOutOfRangeException, so Load fails for
            // a stored Duration under 4.
            nu_Duration.Minimum = 4;
            nu_Duration.Maximum = int.MaxValue;
            // With all three 32-bit parts at -1 and scale 0, these are decimal.MinValue and
            // decimal.MaxValue, so angle and accelerations are in effect unbounded.
            nu_DeltaRotorAngle.Minimum = new decimal(-1, -1, -1, true, 0);
            nu_DeltaRotorAngle.Maximum = new decimal(-1, -1, -1, false, 0);
            nu_StartAcc.Minimum = new decimal(-1, -1, -1, true, 0);
            nu_StartAcc.Maximum = new decimal(-1, -1, -1, false, 0);
            nu_EndAcc.Minimum = new decimal(-1, -1, -1, true, 0);
            nu_EndAcc.Maximum = new decimal(-1, -1, -1, false, 0);
        }

        #region IWizardPage Members

        UserControl IWizardPage.Content
        {
            get { return this; }
        }

        bool IWizardPage.IsBusy
        {
            get { return false; }
        }

        bool IWizardPage.PageValid
        {
            get 
            {
                int tmp;
                // The box shows four significant digits, so 10000 ms and more read as "1E+04".
                bool durationValid = int.TryParse(nu_Duration.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out tmp);
                if (!durationValid || tmp <= 0)
                {
                    nu_Duration.BackColor = COLOR_RED;
                    m_ValidationMessage = "Insert a positive value as duration.";
                    durationValid = false;
                }
                else
                {
                    nu_Duration.BackColor = System.Drawing.Color.White;
                }

                // Uses & rather than && so every box is checked and coloured, even after one has
                // failed.
                var resultats = CheckValidity(nu_DeltaRotorAngle)
                                & CheckValidity(nu_StartAcc)
                                & CheckValidity(nu_EndAcc);
                // A duration error takes priority. For example, with a bad duration and a bad
                // start acceleration, the message stays the duration one.
                if (durationValid && !resultats)
                    m_ValidationMessage = "Wrong value detected.";

                return durationValid && resultats;
            }
        }

        private bool CheckValidity(NumericUpDown param)
        {
            float tmp;
            bool b = float.TryParse(param.Text, out tmp);
            // Colours the box as well as returning the result, so the marking on screen matches
            // what PageValid reports.
            param.BackColor = b ? System.Drawing.Color.White : COLOR_RED;
            return b;
        }

        string IWizardPage.ValidationMessage
        {
            get { return m_ValidationMessage; }
        }

        string IWizardPage.Title
        {
            get { return "Create a TimePoly"; }
        }

        void IWizardPage.Cancel()
        {
        }

        void IWizardPage.Load()
        {
            TimePoly p = m_SegmentWrapper.Segment as TimePoly;
            // If the segment is not a TimePoly, the as-cast gives null and this line throws
            // NullReferenceException.
            nu_Duration.Value = p.Duration;
            nu_DeltaRotorAngle.Value = (decimal)p.DeltaRotorAngleDeg;
            nu_StartAcc.Value = (decimal)p.StartAcceleration;
            nu_EndAcc.Value = (decimal)p.EndAcceleration;

            // Clears red marking left by an earlier PageValid call, since the boxes now hold the
            // segment's values.
            nu_Duration.BackColor = System.Drawing.Color.White;
            nu_DeltaRotorAngle.BackColor = System.Drawing.Color.White;
            nu_StartAcc.BackColor = System.Drawing.Color.White;
            nu_EndAcc.BackColor = System.Drawing.Color.White;
        }

        bool IWizardPage.Run()
        {
            return this.ConfigureSegment();
        }

        void IWizardPage.Save()
        {
        }
        #endregion

        /// <summary>
        /// Copies the entered parameters into the segment.
        /// </summary>
        /// <returns>Always true.</returns>
        private bool ConfigureSegment()
        {
            float tmp;
            // Requires Segment to be a TimePoly, otherwise s is null and the first assignment
            // throws. Text is checked before Value is read; a field whose text fails to parse keeps the segment's
            // previous value.
            TimePoly s = m_SegmentWrapper.Segment as TimePoly;

            int int_tmp;
            if (int.TryParse(this.nu_Duration.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out int_tmp))
            {
                // int_tmp only tests the text; the stored value comes from Value. The cast
                // truncates toward zero, and the int.MaxValue Maximum keeps it in range.
                s.Duration = (int)this.nu_Duration.Value;
            }
            if (float.TryParse(this.nu_DeltaRotorAngle.Text, out tmp))
            {
                // The decimal-to-float cast rounds to the nearest float, so a value such as 0.1 is
                // stored only approximately.
                s.DeltaRotorAngleDeg = (float)this.nu_DeltaRotorAngle.Value;
            }
            if (float.TryParse(this.nu_StartAcc.Text, out tmp))
            {
                s.StartAcceleration = (float)this.nu_StartAcc.Value;
            }
            if (float.TryParse(this.nu_EndAcc.Text, out tmp))
            {
                s.EndAcceleration = (float)this.nu_EndAcc.Value;
            }

            return true;
        }
    }
}

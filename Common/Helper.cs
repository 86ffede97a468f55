using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Dorrevia.Common
{
    /// <summary>
    /// Basic helper functions.
    /// </summary>
    static class Helper
    {
        /// <summary>
        /// Converts a numeric string using the current culture's decimal separator to 
        /// a numeric string using the invariant culture's decimal separator.
        /// </summary>
        /// <param name="s">A string of numeric digits.</param>
        /// <returns></returns>
        public static string ConvertToInvariantString(string s)
        {
            char currCult = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            char invCult = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];

            // Only the first character of each separator is used, and every occurrence is
            // replaced. With a comma culture, "1,5" becomes "1.5". Under a culture whose separator
            // is already '.', the string is unchanged.
            return s.Replace(currCult, invCult);
        }

        /// <summary>
        /// Converts a string representation of a number into its Int-repensentation, where the string is
        /// parsed using the invariant culture's decimal separator.
        /// </summary>
        /// <param name="param">A string of numeric digits</param>
        /// <returns></returns>
        public static ushort ParseUshortValue(string param)
        {
            // Because NumberStyles.Integer is used, a value containing a decimal point after
            // conversion fails to parse instead of being rounded.
            return UInt16.Parse(Helper.ConvertToInvariantString(param), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a string representation of a number into its Float-repensentation, where the string is
        /// parsed using the invariant culture's decimal separator.
        /// </summary>
        /// <param name="param">A string of numeric digits</param>
        /// <returns></returns>
        public static float ParseFloatValue(string param)
        {
            return Single.Parse(Helper.ConvertToInvariantString(param), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a string representation of a number into its Decimal-repensentation, where the string is
        /// parsed using the invariant culture's decimal separator.
        /// </summary>
        /// <param name="param">A string of numeric digits</param>
        /// <returns></returns>
        public static decimal ParseDecimalValue(string param)
        {
            return Decimal.Parse(Helper.ConvertToInvariantString(param), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a transmitted modbus IP address into a dotted notation.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="dottedAddress"></param>
        public static bool TryParseIpAddress(string ipAddress, out string dottedAddress)
        {
            dottedAddress = "0.0.0.0";
            uint ip;

            if (!UInt32.TryParse(ipAddress, out ip))
            {
                return false;
            }

            byte[] inBytes = BitConverter.GetBytes(ip);

            // The parsed value has the first octet in its high byte, so on little-endian machines
            // the bytes are reversed to print it first. For example, 3232235777 gives 192.168.1.1.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(inBytes);

            dottedAddress = String.Join(".", inBytes.Select(n => n.ToString()));

            return true;
        }

        /// <summary>
        /// Converts a transmitted modbus MAC address into a hyphen-separated hexadecimal notation.
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="result"></param>
        public static bool TryParseMACAddress(string macAddress, out string result)
        {
            result = string.Empty;

            try
            {
                // Each character of the reported text becomes one byte, so the output shows
                // character codes, not parsed hex digits. For example, "AB" gives "41-42". A null
                // input throws inside the try block and returns false.
                byte[] inBytes = Encoding.ASCII.GetBytes(macAddress);
                result = BitConverter.ToString(inBytes);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }


    public class SplitButton : Button
    {
        private Bitmap m_ArrowBmp;
        public ContextMenuStrip m_MenuStrip = new ContextMenuStrip();
        private string[] m_MenuItems = new string[10];

        public SplitButton()
            : base()
        {
        }

        public string[] MenuItems
        {
            get { return m_MenuItems; }
            set { m_MenuItems = value; }
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            DrawSplitArrow();

            // Entries are added every time InitLayout runs, so a repeated layout init would add
            // them again. Any null entries in the default 10-slot array are added as they are.
            for (int i = 0; i < m_MenuItems.Length; i++)
            {
                m_MenuStrip.Items.Add(m_MenuItems[i]);
            }

        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            if (IsArrowPosition())
            {
                // The menu is placed at the button's bottom-left corner, directly under the
                // button.
                m_MenuStrip.Show(this, 0, this.Height);
            }
        }

        public bool IsArrowPosition()
        {
            bool isArrowPosition = false;
            int _x = this.PointToClient(Control.MousePosition).X;
            int _y = this.PointToClient(Control.MousePosition).Y;

            // Counts as the arrow area only when the cursor is inside the button and within the
            // rightmost m_ArrowBmp.Width pixels; the bitmap is 20 wide, so on a 100-wide button
            // the hit range is x 81 to 99. Needs DrawSplitArrow to have run first, so m_ArrowBmp
            // is set.
            if ((_x > (this.Width - m_ArrowBmp.Width)) && (_x < this.Width) && _y > 0 && _y < this.Height)
            {
                isArrowPosition = true;
            }

            return isArrowPosition;
        }

        private void DrawSplitArrow()
        {
            // The bitmap height follows the button height at layout time, so resizing later leaves
            // the arrow at its old size.
            m_ArrowBmp = new Bitmap(20, this.Height);
            Graphics gg = Graphics.FromImage(m_ArrowBmp);
            gg.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

            Point[] ptArray = new Point[3];

            ptArray[0] = new Point(15, m_ArrowBmp.Height / 2 - 5);
            ptArray[1] = new Point(5, m_ArrowBmp.Height / 2 - 5);
            ptArray[2] = new Point(10, m_ArrowBmp.Height / 2);

            gg.FillPolygon(new SolidBrush(Color.Black), ptArray);
            // This thin silver line at the bitmap's left edge separates the arrow area from the
            // text, and it spans the middle half of the height.
            gg.DrawLine(new Pen(Color.Silver), new Point(0, m_ArrowBmp.Height / 4), new Point(0, m_ArrowBmp.Height - (m_ArrowBmp.Height / 4)));

            this.ImageAlign = ContentAlignment.MiddleRight;
            this.TextImageRelation = TextImageRelation.TextBeforeImage;
            this.Image = m_ArrowBmp;
        }
    }

}

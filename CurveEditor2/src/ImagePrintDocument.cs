using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Prints each image on its own page under a headline and rule, scaled to the margin width when
    /// too wide.
    /// </summary>
    public class ImagePrintDocument : PrintDocument
    {
        List<Image> images;
        private int pageNumber;
        public ImagePrintDocument(List<Image> imgs)
        {   
           images = new List<Image>();
            images = imgs;
            pageNumber = 0;
        }
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // The modulo restarts at page 0 when a document is printed again; an empty list throws
            // a division by zero here.
            pageNumber %= images.Count;
            Image image = images[pageNumber];

            // Print the headline of the document.
            int topMarginLastH = e.MarginBounds.Y;
            SizeF sf = e.Graphics.MeasureString("Das ist ein Test", new Font("Times New Roman", 12), e.MarginBounds.Width);
            topMarginLastH += (int)sf.Height;
            e.Graphics.DrawString("Das ist ein Test", new Font("Times New Roman", 12), new SolidBrush(Color.Blue),
               new RectangleF(e.MarginBounds.X, e.MarginBounds.Y, sf.Width, sf.Height));
            e.Graphics.DrawLine(new Pen(new SolidBrush(Color.Black)), e.MarginBounds.X, topMarginLastH + 5, e.MarginBounds.Width + e.MarginBounds.X, topMarginLastH + 5);

            Rectangle renderPosition = new Rectangle(0, 0, 0, 0);
            int scaledHeight = image.Height;

            // If we exceed the page width, we cap it to the width of the page
            if (image.Width >= e.MarginBounds.Width)
            {
               renderPosition.X = e.MarginBounds.X;
               renderPosition.Width = e.MarginBounds.Width;
               scaledHeight = (int)((long)image.Height * e.MarginBounds.Width / image.Width);
            }
            // Otherwise, we center it in the x axis
            else
            {
               renderPosition.X = e.MarginBounds.Width / 2 - image.Width / 2 + e.MarginBounds.X;
               renderPosition.Width = image.Width;
            }

            // Tall images are clipped to the height left below the headline. Smaller images are
            // centred in the space between the headline and the bottom margin.
            if (scaledHeight >= e.MarginBounds.Height - topMarginLastH)
            {
               renderPosition.Y = (int)(e.MarginBounds.Y + sf.Height + 20);
               renderPosition.Height = e.MarginBounds.Height - topMarginLastH;
            }
            else
            {
               renderPosition.Y = (topMarginLastH + 20 + e.MarginBounds.Bottom) / 2 - scaledHeight / 2;
               renderPosition.Height = scaledHeight;
            }
            e.Graphics.DrawImage(image, renderPosition, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);

            // We update the process of printing
            pageNumber++;
            // More pages until every image has been printed once.
            e.HasMorePages = !(pageNumber == images.Count);
        }
    }
}

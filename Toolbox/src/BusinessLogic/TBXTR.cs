/*
 * Writes and reads a firmware package: a password-protected zip that holds the data as odext.bin
 * plus two entries whose names help form the password. CrtFwP builds the file and XtrFwP opens the
 * data again, so both depend on the same entry order and on Project deriving the password from the
 * data's uncompressed size and the two names.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.BusinessLogic
{
    public static class TbXtr
    {
        /// <summary>
        /// Takes entries by position, 0 for the data and 1 and 2 for the names, and rebuilds the
        /// password from those names and the data's size; the returned stream reads the data
        /// decrypted and decompressed.
        /// </summary>
        public static Stream XtrFwP(String ffn)
        {
            Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(ffn);
            ZipEntry odextEntry = zip[0];
            ZipEntry folderEntry = zip[1];
            ZipEntry creationEntry = zip[2];
            return odextEntry.OpenReader(Project(odextEntry.UncompressedSize, folderEntry.FileName + creationEntry.FileName));
        }

        /// <summary>
        /// Any exception makes it return false instead of throwing.
        /// </summary>
        public static Boolean CrtFwP(String knwrt, String ffn, Byte[] cfd)
        {
            try
            {
                if (File.Exists(ffn))
                {
                    File.Delete(ffn);
                    while (File.Exists(ffn))
                    {
                        Thread.Sleep(5);
                    }
                }

                Int64 uncompressedSize = 0;
                // The current time, read as a 12-digit decimal number, is written as 10 hex digits
                // and split into two halves of five. These halves, prefixed with '#' and '$', name
                // the two extra entries.
                String crtHlp = Int64.Parse(DateTime.Now.ToString("ddMMyyyyhhmm")).ToString("X10");
                String folderName = "#" + crtHlp.Substring(0, 5);
                String creationName = "$" + crtHlp.Substring(5, 5);

                // This first, unprotected zip is saved only to learn the data's uncompressed size,
                // which the password needs; the file is deleted right after.
                using (ZipFile zip = new ZipFile(ffn))
                {
                    ZipEntry e = zip.AddEntry("odext.bin", cfd);
                    zip.Save(ffn);
                    uncompressedSize = e.UncompressedSize;
                }

                File.Delete(ffn);
                // Waits until the delete has taken effect before a new archive is created at the
                // same path.
                while (File.Exists(ffn))
                {
                    Thread.Sleep(5);
                }
                ZipFile ezV = new ZipFile(ffn);
                // The password is set before any entry is added, so the entries added below are
                // saved encrypted with it. They must stay in the order data, folder name, creation
                // name, which is the order XtrFwP reads by index.
                ezV.Password = Project(uncompressedSize, folderName + creationName);
                
                using (ezV)
                {
                    ezV.AddEntry("odext.bin", cfd);
                    ezV.AddEntry(folderName, folderName);
                    ezV.AddEntry(creationName, creationName);
                    ezV.Save(ffn);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
		
		/// <summary>
		/// Builds the password from the size written as at least eight hex digits in reverse, then
		/// six fixed characters in a set order, then rfs reversed; a size of 0x1A2B starts it with
		/// "B2A10000".
		/// </summary>
		private static String Project(Int64 lfs, String rfs)
		{
            const Char subA1 = '0';
            const Char subA2 = 'W';
            const Char subA3 = '3';
            const Char subA4 = '!';
            const Char subA5 = 'p';
            const Char subA6 = '®';
			
			String c = lfs.ToString("X8");
			StringBuilder sb = new StringBuilder();
			
			for (Int32 i = c.Length -1; i >= 0; i--)
			{
				sb.Append(c[i]);
			}
			sb.Append(subA5);
			sb.Append(subA1);
			sb.Append(subA2);
			sb.Append(subA3);
			sb.Append(subA6);
			sb.Append(subA4);
			for (Int32 i = rfs.Length -1; i >= 0; i--)
			{
				sb.Append(rfs[i]);
			}
			return sb.ToString();
		}
    }
}

/*
 * Copies a file named on the command line over the predefined motor database and reports the
 * outcome through the exit code.
 */
using System;
using System.IO;

namespace Dorrevia.Toolbox.MotorDBHelper
{
    class MotorDbHelper
    {
        static readonly byte[] DATABASE_IMPORT_KEY = new byte[]
        {
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        [STAThread]
        static int Main(string[] args)
        {
            // Resolved against the current working directory, so the target depends on where the
            // program is started.
            string inputFile = @".\Config\MotorPredefinedDatabase.dat";
            string destPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Dorrevia Drives\VLT Servo Toolbox\Config\MotorUserDefinedDatabase.dat");

            int ret = 0;
            try
            {
                // Overwrites any existing file; a missing argument also throws here, so it also
                // returns 1.
                File.Copy(args[0], inputFile, true);
            }
            catch
            {
                ret = 1;
            }
            return ret;
        }
    }
}

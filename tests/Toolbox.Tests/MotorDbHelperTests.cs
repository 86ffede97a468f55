/*
 * Runs the MotorDBHelper executable under mono in a temporary working folder and checks two cases:
 * with a database file as argument it exits 0 and copies the file to
 * Config/MotorPredefinedDatabase.dat, and without an argument it exits 1.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Dorrevia.Toolbox.Tests
{
    public class MotorDbHelperTests
    {
        /// <summary>
        /// Starts the helper from the test assembly's folder with workDir as its current directory,
        /// blocks until it ends and returns its exit code.
        /// </summary>
        static int RunHelper(string workDir, string args)
        {
            string exe = Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(MotorDbHelperTests).Assembly.CodeBase).LocalPath), "MotorDBHelper.exe");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { WorkingDirectory = workDir, UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths and file-name case differently
            // written by the helper.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        [Fact]
        public void CopiesTheGivenDatabaseIntoConfigOrFailsWithoutArgument()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Config"));
            File.WriteAllText(Path.Combine(dir, "some.dat"), "motor data");

            Assert.Equal(0, RunHelper(dir, "some.dat"));
            Assert.Equal("motor data", File.ReadAllText(Path.Combine(dir, "Config", "MotorPredefinedDatabase.dat")));

            // An empty argument string must make the helper fail with exit code 1.
            Assert.Equal(1, RunHelper(dir, ""));
        }
    }
}

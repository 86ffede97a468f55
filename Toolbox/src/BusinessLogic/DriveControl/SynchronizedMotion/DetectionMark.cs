/*
 * Loads a detection mark from a tab-separated text file and exposes its rows of coefficients.
 * Parse is the only way to build an instance, because the constructor is private, and it returns
 * null when the file is missing, empty or does not parse. DetectionCoeffs flattens the first two
 * values of each row in file order, and DetectionCoeffCount gives how many values that yields.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.OutputWindow;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public class DetectionMark
    {
        public int CoeffCount { get; private set; }

        public int DetectionDataCount { get; private set; }

        /// <summary>
        /// Each array holds CoeffCount values from one data row of the file; only Parse sets this.
        /// </summary>
        public IEnumerable<float[]> DetectionData { get; private set; }

        public int DetectionCoeffCount
        {
            // Two values per row, so 5 rows give 10 coefficients, matching what DetectionCoeffs
            // yields.
            get { return DetectionDataCount * 2; }
        }

        public IEnumerable<float> DetectionCoeffs
        {
            get
            {
                foreach (float[] coeffs in this.DetectionData)
                {
                    yield return coeffs[0];
                    yield return coeffs[1];
                }
            }
        }

        private DetectionMark()
        {
        }

        public static DetectionMark Parse(string fullPath)
        {
            if (File.Exists(fullPath))
            {
                StreamReader reader = null;
                try
                {
                    reader = new StreamReader(fullPath);
                    var lines = reader.ReadToEnd().Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines.Length > 0)
                    {
                        // The header holds CoeffCount and then DetectionDataCount, separated by a
                        // tab; for example "3\t2" means two rows of three values follow.
                        var counts = lines[0].Trim().Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
                        var detectionMark = new DetectionMark()
                        {
                            CoeffCount = int.Parse(counts[0]),
                            DetectionDataCount = int.Parse(counts[1]),
                        };

                        var detectionData = new List<float[]>();
                        // Starting at 1 skips the header. If the file has fewer rows than the
                        // header declares, the index goes out of range and the catch returns null.
                        for (int i = 1; i <= detectionMark.DetectionDataCount; i++)
                        {
                            var coeffs = new float[detectionMark.CoeffCount];
                            var columns = lines[i].Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
                            for (int j = 0; j < detectionMark.CoeffCount; j++)
                            {
                                // Invariant culture makes '.' the decimal separator whatever the
                                // machine locale is. Columns beyond CoeffCount are ignored, and
                                // too few columns throw, which the catch turns into null.
                                coeffs[j] = float.Parse(columns[j], CultureInfo.InvariantCulture);
                            }
                            detectionData.Add(coeffs);
                        }
                        detectionMark.DetectionData = detectionData;
                        return detectionMark;
                    }
                    return null;
                }
                catch
                {
                    // Any read or parse failure yields null rather than a partly filled mark.
                    return null;
                }
                finally
                {
                    // The finally block disposes the reader on every path, including the returns
                    // inside the try.
                    if (reader != null)
                        reader.Dispose();
                }
            }
            return null;
        }

        public byte[] GetBytes()
        {
            return new byte[0];
        }
    }
}

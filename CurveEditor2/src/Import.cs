using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using Chart2DLib;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.CurveElements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Static readers that turn text files into curve nodes and segments or chart grid points. Each
    /// returns false on failure and reports the reason through errorMessage where one is set.
    /// </summary>
    public static class Import
    {
        /// <summary>
        /// Opens a Nolte file and fills the curve object with content.
        /// </summary>
        /// <param name="editor"> Editor instance to set new curve as current. </param>
        /// <param name="fileName"> The file to open. </param>
        /// <param name="curve"> A new empty curve. </param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool Nolte( CurveEditor2 editor, string fileName, Curve curve, out string errorMessage )
        {
            // Stays true unless an exception escapes the try block, so the caller gets false for
            // any parse, file or index failure.
            bool success = true;
            FileStream fileStream = null;
            StreamReader streamReader = null;
            errorMessage = "";

            // Every failure, including the parse errors thrown below, ends in the catch, so the
            // finally block always closes the streams.
            try
            {
                // Open the files for reading
                fileStream = new FileStream( fileName, FileMode.Open );
                streamReader = new StreamReader( fileStream );

                // Note: A StreamReader constructor shares this file mode 
                // with any other processes
                string line;
                // Tabs and single spaces both separate fields, and Split keeps empty entries, so
                // two spaces in a row produce an empty field that then fails to parse.
                char[] delimiterChars = { '\t', ' ' };
                string[] tempVal = new string[ 5 ];
                float[] splitFloat = new float[ 4 ];
                List<GuideNode> nodes = new List<GuideNode>();
                List<float> accelerations = new List<float>();
                // A fixed culture makes '.' the decimal separator regardless of the machine's
                // regional settings.
                CultureInfo cultureInfo = new CultureInfo( "en-US" );

                int lineNum = 0;
                while( ( line = streamReader.ReadLine() ) != null )
                {
                    // Counted from 1 so the line number in the error message matches the file.
                    lineNum++;
                    line = line.Trim(); // removes leading and trailing whitespace

                    // Try to split the line, and convert the strings to Single
                    // expect that the first three value are position and speed 
                    // and not bigger than 360
                    tempVal = line.Split( delimiterChars, 5 ); // split into max 5 entries, others are left out.
                    // Needs at least four fields per line; a shorter line, including an empty one,
                    // throws IndexOutOfRangeException, which the catch turns into false with no
                    // error message.
                    for( int i = 0; i < 4; i++ )
                    {
                        if( !Single.TryParse( tempVal[ i ], NumberStyles.Any, cultureInfo,
                                              out splitFloat[ i ] ) )
                        {
                            errorMessage = string.Format(
                                                         "There is an error when trying to parse {0} in line {1}",
                                                         tempVal[ i ],
                                                         lineNum );
                            // Only used to jump to the catch; errorMessage has already been set
                            // above and is not overwritten there.
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    // if it is not the 360 values, skip
                    if( splitFloat[ 0 ] != 360 )
                    {
                        // Create guide node and add it to a (temporary) list
                        GuideNode node = new CurveGuideNode(
                                                            editor, curve, "NOLTE_000",
                                                            new Point( splitFloat[ 0 ], splitFloat[ 1 ] ),
                                                            splitFloat[ 2 ] );
                        // The node is placed on the curve as soon as its line parses, so nodes
                        // from earlier lines stay on the curve if a later line fails.
                        node.Add( curve );
                        nodes.Add( node );
                        // Kept in a list parallel to nodes so index i holds the acceleration of
                        // nodes[i]; segments read accelerations from it in step with the nodes.
                        accelerations.Add( splitFloat[ 3 ] ); // the node has no acceleration parameters
                    }
                }

                // create guide segments from nodes in list
                for( int i = 1; i < nodes.Count; i++ )
                {
                    // Segment i joins node i-1 to node i, taking the start acceleration from the
                    // earlier node and the end acceleration from the later one.
                    GuidePoly seg = new GuidePoly( editor, curve, "NOLTE_000", nodes[ i - 1 ], nodes[ i ],
                                                   0, 0 ); // the last two values are not used
                    seg.Add( true );
                    seg.StartAcceleration = accelerations[ i - 1 ];
                    seg.EndAcceleration = accelerations[ i ];
                }

                // create last guide segment
                GuidePoly lastSeg = new GuidePoly( editor, curve, "NOLTE_000", nodes[ nodes.Count - 1 ],
                                                   nodes[ 0 ], 0, 0 ); // the last two values are not used
                lastSeg.Add( true );
                lastSeg.StartAcceleration = accelerations[ accelerations.Count - 1 ];
                lastSeg.EndAcceleration = accelerations[ 0 ];
            }
            catch( Exception )
            {
                // The original exception is dropped; only a parse error sets a message.
                success = false;
            }
            finally
            {
                // Close file streams
                if( streamReader != null )
                {
                    // Closing the reader also closes the underlying stream; the second Close has
                    // no further effect.
                    streamReader.Close();
                }
                if( fileStream != null )
                {
                    fileStream.Close();
                }
            }

            return success;
        }

        /// <summary>
        /// Open a csv file and create a list of grid points
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="gridPointList"></param>
        /// <returns></returns>
        public static bool GridPoints( string fileName, ref DataSeries gridPointList, out string errorMessage )
        {
            // Set to false in the catch; the message written there replaces any earlier warning.
            bool success = true;
            FileStream fileStream = null;
            StreamReader streamReader = null;

            try
            {
                // Open the files for reading
                fileStream = new FileStream( fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
                streamReader = new StreamReader( fileStream );

                // Note: A StreamReader constructor shares this file mode 
                // with any other processes 
                string line;
                char[] delimiterChars = { ';' }; // used to split the input line 
                string[] tempVal = new string[ 3 ];
                // Holds the x and y fraction of each row, both parsed as float despite the name.
                float[] splitDouble = new float[ 2 ];
                CultureInfo cultureInfo = new CultureInfo( "en-US" );

                int iLine = 0;
                bool separatorFound = false;

                // empty return string
                errorMessage = "";

                // skip header 
                streamReader.ReadLine();
                streamReader.ReadLine();
                streamReader.ReadLine();

                while( ( line = streamReader.ReadLine() ) != null )
                {
                    // Counts data rows only, so reported line numbers leave out the three header
                    // lines.
                    iLine++;

                    // Comparison of "." and "," to determine the decimal seperator
                    if( !separatorFound && ( line.Contains( "." ) || line.Contains( "," ) ) )
                    {
                        separatorFound = true;
                        // It is not possible to use a losse comparison with `else if` 
                        // which means we have to check for culture info by first 
                        // checking for the false state of '.' and then for ','
                        if( line.Contains( "." ) == true )
                        {
                            // A first row with a separator that has both '.' and ',' is rejected
                            // because the separator cannot be decided; a row with only '.' keeps en-US.
                            if( line.Contains( "," ) == true )
                            {
                                success = false;
                                errorMessage =
                                    "The file contains '.' and ','\n It is not possible to determine which should be the decimal seperator!";
                                throw new ArgumentOutOfRangeException();
                            }
                        }
                        else if( line.Contains( "," ) == true )
                        {
                            // Decided once from the first data row that has a separator and then
                            // applied to every later row, so a file must use one separator throughout.
                            cultureInfo = new CultureInfo( "de-DE" );
                        }

                        // there are no other options left at this time, but should 
                        // this ever change, we have to throw a new exception
                    }

                    // use trim to remove leading and trailing whitespace
                    line = line.Trim();

                    // Try to split the line, and convert the strings to Double
                    // expect that the first three value are position and speed 
                    // and not bigger than 360 
                    tempVal = line.Split( delimiterChars, 3 ); // split into max 3 entries, others are left out. 
                    // Only the first two fields are parsed; a row with fewer than two fields
                    // throws an index exception, which the catch reports as its message.
                    for( int i = 0; i < 2; i++ )
                    {
                        if( !Single.TryParse( tempVal[ i ], NumberStyles.Any, cultureInfo,
                                              out splitDouble[ i ] ) )
                        {
                            errorMessage = string.Format(
                                                         "There is an error when trying to parse {0} in line {1}",
                                                         tempVal[ i ],
                                                         iLine );
                            throw new ArgumentOutOfRangeException();
                        }
                    }

                    // if the values are smaller or equal to 360 degrees add them to the list
                    if( 0 <= splitDouble[ 0 ] && splitDouble[ 0 ] <= 1 )
                    {
                        // File values are fractions of a full turn, so x = 0.25 and y = 0.5 become
                        // the point (90, 180) in degrees.
                        gridPointList.AddPoint( new Point( splitDouble[ 0 ] * 360, splitDouble[ 1 ] * 360 ) );
                    }

                    // if the values are bigger than 360 degrees return a proper error message
                    if( splitDouble[ 0 ] > 1 )
                    {
                        // Rows above 1 are left out but loading continues; this warning is
                        // returned with success true. Negative x is left out without any message.
                        errorMessage =
                            "There is at least one value bigger than 360 degrees.\n These values will not be shown.";
                    }
                }
            }
            catch( Exception ex )
            {
                success = false;
                // Replaces any message set before the throw with the exception's own text.
                errorMessage = ex.Message;
            }
            finally
            {
                // Close file streams
                if( streamReader != null )
                {
                    streamReader.Close();
                }
                if( fileStream != null )
                {
                    fileStream.Close();
                }

                // remove the line, so the lines between the points can't be seen
                gridPointList.LineStyle.IsVisible = false;

                // set symbol type to cross
                gridPointList.SymbolStyle.SymbolType = enumSymbolStyle.SymbolTypeEnum.Cross;
            }

            // gridPointList is passed by ref, yet only points are added to it; the style settings
            // in finally apply even when loading fails.
            return success;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Dorrevia.Toolbox.CurveEditor2.Elements.CurveElements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    // class to hold type information for import process
    public class ISDCurveImport
    {
        /// <summary>
        /// Raw records, one string array each. Field 0 is the record type and field 1 the name;
        /// these are filled from outside before the parse methods run.
        /// </summary>
        public List<string[]> segmentList;
        /// <summary>
        /// Node records: field 2 is the X position, and fields from 3 on name the segments that
        /// start at this node.
        /// </summary>
        public List<string[]> nodeList;

        private Curve curve;
        private CurveEditor2 editor
        {
            // Taken from the curve on every access, so it follows the curve's current editor.
            get { return curve.Editor; }
        }
        private CultureInfo provider;

        /// <summary>
        /// Instantiate a new instance and initializes all lists.
        /// </summary>
        /// <param name="c"></param>
        public ISDCurveImport(Curve c)
        {
            // Only this curve type is accepted; any other type fails here, before the lists are
            // created.
            if( c.CurveType != BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd410Curve )
            {
                throw new NotSupportedException( "Only ISD 410 curves are supported" );
            }

            segmentList = new List<string[]>();
            nodeList = new List<string[]>();

            curve = c;
            // Used by ParseFloat so file numbers always use '.' as the decimal separator.
            provider = new CultureInfo( "en-US" );
        }

        /// <summary>
        /// Each parse method skips a record whose segment name already exists, so parsing the same
        /// record twice adds nothing.
        /// </summary>
        private void parseContainer( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsGuideSegment( s[ 1 ] ) ) 
                return;

            // find the two corresponding nodes
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            var nextNodeName = s[ 2 ];
            // A container only links nodes that already exist; if either one is missing the record
            // is skipped without error.
            if( !curve.ContainsGuideNode( precNodeName ) || !curve.ContainsGuideNode( nextNodeName ) )
            {
                return;
            }

            // get nodes
            GuideNode precNode = curve.GetGuideNode( precNodeName );
            GuideNode nextNode = curve.GetGuideNode( nextNodeName );
            // Both ends are set to standstill before the container segment is built between them.
            precNode.Speed = 0.0;
            nextNode.Speed = 0.0;

            // Create container segment
            ContainerSegment seg = new ContainerSegment( editor, curve, s[ 1 ], precNode, nextNode );
            seg.Add( true );
            // The name comes from the file, so later time records can find this node by name.
            seg.FirstTimeNode.Name = s[ 3 ]; // set name of first node according to file.
        }

        private void parseFlyingStop( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsGuideSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsGuideNode( precNodeName ) )
            {
                // Fields 6 and 7 become the new node's Y position and speed; here they are named
                // ny and nx.
                var ny = ParseFloat( s[ 6 ] );
                var nx = ParseFloat( s[ 7 ] );
                createGuideNode( precNodeName, ny, nx );
            }
            GuideNode precNode = curve.GetGuideNode( precNodeName );

            var nextNodeName = s[ 2 ];
            var bPart = ParseFloat( s[ 4 ] );
            var aPart = ParseFloat( s[ 3 ] );
            if( !curve.ContainsGuideNode( nextNodeName ) )
            {
                // calc nextNode
                // there is no poly segment involved in this curve
                // so it is enough to get the function values at b and use that as the nodes y-pos
                var values = new float[ 6 ];
                // Reads up to six coefficients starting at field 6 and ignores the last field.
                // Slots with no field stay 0, and more than six coefficients would overrun the
                // array.
                for( int i = 6; i < s.Length - 1; i++ )
                {
                    values[ i - 6 ] = ParseFloat( s[ i ] );
                }
                double yx = values[ 5 ];
                // Horner evaluation of c0 + c1*b + ... + c5*b^5 at b = bPart; for c = {1, 2, 0, 0,
                // 0, 0} and b = 3 this gives 7, and aPart is added to that.
                for( int i = 4; i >= 0; i-- )
                {
                    yx = yx * bPart + values[ i ];
                }
                yx += aPart;
                createGuideNode( nextNodeName, yx, 0 );
            }
            GuideNode nextNode = curve.GetGuideNode( nextNodeName );
            nextNode.Speed = 0;

            // Create flying stop segment
            double bx = nextNode.PositionX - bPart;
            // Wraps into one turn; for example, PositionX 10 with bPart 30 gives -20 and then 340.
            while( bx < 0 )
                bx += 360;

            // Y reached at bx when the previous node's speed is held constant from its own X
            // position.
            double yb = Helper.xValueDifference( precNode.PositionX, bx ) * precNode.Speed + precNode.PositionYDeg;

            var maxDist = ParseFloat( s[ 5 ] );
            double brakeDist;
            // The sign of the travel direction decides whether the constant-run distance is added
            // to or taken off the braking distance.
            if( precNode.Speed > 0 )
            {
                brakeDist = nextNode.PositionYDeg - aPart - yb + maxDist;
            }
            else
            {
                brakeDist = nextNode.PositionYDeg - aPart - yb - maxDist;
            }
            new FlyingStopSegment( editor, curve, s[ 1 ], precNode, nextNode, brakeDist, null ) { MaxConstDistDeg = maxDist, BrakeDist = brakeDist }.Add( true );
        }

        private void parseAngleSeg( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsGuideSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var nextNodeName = s[ 2 ];
            if( !curve.ContainsGuideNode( nextNodeName ) )
            {
                // A new end node sits at Y = A-part and is at rest.
                var aPart = ParseFloat( s[ 3 ] );
                createGuideNode( nextNodeName, aPart, 0 );
            }
            GuideNode nextNode = curve.GetGuideNode( nextNodeName );
            nextNode.Speed = 0;


            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsGuideNode( precNodeName ) )
            {
                // Returns after the end node may already have been created, so a missing start
                // node can still leave that end node on the curve.
                return;
            }
            GuideNode precNode = curve.GetGuideNode( precNodeName );
            precNode.Speed = 0;

            // create segment
            MoveDistanceSegmentBase.Create(curve.Editor, curve, s[ 1 ], precNode, nextNode, null).Add( true );
        }

        private void parseReturnSeg( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsGuideSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsGuideNode( precNodeName ) )
            {
                return;
            }
            GuideNode precNode = curve.GetGuideNode( precNodeName );
            GuideNode nextNode;

            var nextNodeName = s[ 2 ];
            var aPart = ParseFloat( s[ 4 ] ); // A-part
            var b2 = ParseFloat( s[ 5 ] ); // B2
            if( !curve.ContainsGuideNode( nextNodeName ) )
            {
                // The start node is set to rest only when the end node is new.
                precNode.Speed = 0;
                var yx2 = b2 + aPart;
                createGuideNode( nextNodeName, yx2, 0 );
            }
            nextNode = curve.GetGuideNode( nextNodeName );
            nextNode.Speed = 0;


            new ReturnSegment( curve.Editor, curve, s[ 1 ], precNode, nextNode, null )
            {
                               // The float is cast straight to ushort, so any fraction is dropped.
                               Partition = (ushort)ParseFloat( s[ 3 ] ),
                               EndRotorAngleDeg = aPart // A-part
            }.Add( true );
        }


        private void parseGuidePoly( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsGuideSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsGuideNode( precNodeName ) )
            {
                var ny = ParseFloat( s[ 4 ] );
                var nspeed = ParseFloat( s[ 5 ] );
                createGuideNode( precNodeName, ny, nspeed );
            }
            GuideNode precNode = curve.GetGuideNode( precNodeName );

            var nextNodeName = s[ 2 ];
            if( !curve.ContainsGuideNode( nextNodeName ) )
            {
                // calc nextNode
                var nextX = Helper.xValueDifference( precNode.PositionX, GetPosX( nextNodeName ) );
                var values = new float[ 6 ];
                for( int i = 4; i < s.Length - 1; i++ )
                {
                    values[ i - 4 ] = ParseFloat( s[ i ] );
                }
                // y = a + bx + cx² + dx³ + ex4
                double yx = values[ 5 ];
                for( int i = 4; i >= 0; i-- )
                {
                    yx = yx * nextX + values[ i ];
                }
                yx += ParseFloat( s[ 3 ] ); // Y-part
                // b + 2cx + 3dx² + 4ex³
                double nSpeed = 5 * values[ 5 ];
                for( int i = 4; i >= 1; i-- )
                {
                    nSpeed = nSpeed * nextX + i * values[ i ];
                }
                createGuideNode( nextNodeName, yx, nSpeed );
            }
            GuideNode nextNode = curve.GetGuideNode( nextNodeName );

            // Create GuidePoly segment
            GuidePoly seg = new GuidePoly( curve.Editor, curve, s[ 1 ], precNode, nextNode, 0, 0 );
            // The Y-part offset is taken off the end angle so it is not counted twice.
            seg.EndRotorAngleDeg -= ParseFloat( s[ 3 ] ); // Y-part
            seg.Add( true );
        }

        private void parsePatternSeg( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsTimeSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsTimeNode( precNodeName ) )
            {
                return;
            }
            TimeNode precNode = curve.GetTimeNode( precNodeName );

            var nextNodeName = s[ 2 ];
            var speed = ParseFloat( s[ 5 ] ); // Speed
            if( !curve.ContainsTimeNode( nextNodeName ) )
            {
                // The scale factor 0.006 turns X times speed into the Y distance; the Y-part is
                // then added.
                var pos = GetPosX( nextNodeName ) * speed * 0.006 +
                    precNode.PositionYDeg;
                pos += ParseFloat( s[ 3 ] ); // Y-Part

                // A time node's X is counted from the previous node's X; see createTimeNode.
                createTimeNode( nextNodeName, precNode.RelatedContainer, precNode.PositionX, pos, speed );
            }
            TimeNode nextNode = curve.GetTimeNode( nextNodeName );

            precNode.Speed = speed;
            nextNode.Speed = speed;

            new PatternSearchSegment( curve.Editor, curve, s[ 1 ], precNode, nextNode )
            {
                // Convert.ToInt16 rounds the parsed float to the nearest whole number before the
                // enum cast.
                SourceID = (enumSourceType)Convert.ToInt16( ParseFloat( s[ 4 ] ) ),
                Threshold = ParseFloat( s[ 6 ] ),
                SubSample = (ushort)ParseFloat( s[ 7 ] ),
                CheckLength = (ushort)ParseFloat( s[ 8 ] ),
                FilterFile = s[ 10 ] // Filter attribute 
            }.Add( true );
        }

        private void parseRectMark( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsTimeSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsTimeNode( precNodeName ) )
            {
                return;
            }
            TimeNode precNode = curve.GetTimeNode( precNodeName );

            var nextNodeName = s[ 2 ];
            var speed = ParseFloat( s[ 5 ] ); // Speed
            if( !curve.ContainsTimeNode( nextNodeName ) )
            {
                var pos = GetPosX( nextNodeName ) * speed * 0.006 +
                    precNode.PositionYDeg;
                pos += ParseFloat( s[ 3 ] ); // Y-Part

                createTimeNode( nextNodeName, precNode.RelatedContainer, precNode.PositionX, pos, speed );
            }
            TimeNode nextNode = curve.GetTimeNode( nextNodeName );

            precNode.Speed = speed;
            nextNode.Speed = speed;

            new RectangleMarkSegment( curve.Editor, curve, s[ 1 ], precNode, nextNode )
            {
                SourceID = (enumSourceType)Convert.ToInt16( ParseFloat( s[ 4 ] ) ),
                Threshold = ParseFloat( s[ 6 ] ),
                MinLength = (ushort)ParseFloat( s[ 7 ] ),
                MaxLength = (ushort)ParseFloat( s[ 8 ] ),
            }.Add( true );
        }

        private void parseTimePoly( string[] s )
        {
            // if a segment with this name exists in the curve, skip.
            if( curve.ContainsTimeSegment( s[ 1 ] ) )
                return;

            // find the two corresponding nodes or create new ones
            var precNodeName = GetPrecNodeName( s[ 1 ] );
            if( !curve.ContainsTimeNode( precNodeName ) )
            {
                return;
            }
            TimeNode precNode = curve.GetTimeNode( precNodeName );

            var nextNodeName = s[ 2 ];
            bool loadingISD = false;
            if( !curve.ContainsTimeNode( nextNodeName ) )
            {
                // Divides the node's file X by 1000 to get the polynomial variable. With X 0 the
                // node is placed at the start node's position with speed 0, and the Y-part is not
                // applied later.
                var precNodeX = GetPosX( nextNodeName ) / 1000; // precise X value is in file
                if( precNodeX == 0 )
                {
                    loadingISD = true; // there is a bug with loading the ISD, so we need a special case to overcome it
                    createTimeNode( nextNodeName, precNode.RelatedContainer, precNode.PositionX, precNode.PositionYDeg, 0 );
                }
                else
                {
                    // calc nextNode
                    var values = new float[ 6 ];
                    for( int i = 4; i < s.Length - 1; i++ )
                    {
                        values[ i - 4 ] = ParseFloat( s[ i ] );
                    }
                    // y = a + bx + cx² + dx³ + ex4
                    double yx = values[ 5 ];
                    for( int i = 4; i >= 0; i-- )
                    {
                        yx = yx * precNodeX + values[ i ];
                    }
                    yx += ParseFloat( s[ 3 ] ); // Y-part
                    // b + 2cx + 3dx² + 4ex³
                    double nSpeed = 5 * values[ 5 ];
                    for( int i = 4; i >= 1; i-- )
                    {
                        nSpeed = nSpeed * precNodeX + i * values[ i ];
                    }
                    // The derivative is scaled by 6 to give the node's speed.
                    nSpeed *= 6;
                    createTimeNode( nextNodeName, precNode.RelatedContainer, precNode.PositionX, yx, nSpeed );

                }
            }
            TimeNode nextNode = curve.GetTimeNode( nextNodeName );

            // Create TimeNode segment
            TimePoly seg = new TimePoly( curve.Editor, curve, s[ 1 ], precNode, nextNode, 0, 0 );
            if( !loadingISD ) // special case again
            {
                seg.EndRotorAngle -= ParseFloat( s[ 3 ] ); // Y-part
            }
            seg.Add( true );
        }

        /// <summary>
        /// Any failure, whether a missing node or a parse error, is reported as "node not found".
        /// </summary>
        private float GetPosX( string nodeName )
        {
            try
            {
                var node = nodeList.Find( nl => nl[ 1 ] == nodeName );
                return ParseFloat( node[ 2 ] );
            }
            catch( Exception )
            {
                // Find returns null for an unknown name, so node[2] throws and ends up here.
                throw new FormatException( string.Format( "No node name {0} found.", nodeName ) );
            }
        }

        private void createGuideNode( string nodeName, double posY, double speed )
        {
            // A name missing from nodeList leaves X at 0 and the node silent.
            double posX = 0;
            bool silent = true;
            foreach( var nl in nodeList )
            {
                if( nl[ 1 ] == nodeName )
                {
                    posX = ParseFloat( nl[ 2 ] );
                    // Only this exact type string makes the node not silent.
                    silent = ( nl[ 0 ] == "GUIDENODESILENT" );
                    break;
                }
            }
            var newNode = new CurveGuideNode(
                                             curve.Editor, curve, nodeName,
                                             new Point( posX, posY ),
                                             speed ) { IsSilent = silent };
            newNode.Add( curve );
        }

        private void createTimeNode( string nodeName, ContainerSegment container, double precPosX, double posY, double speed )
        {
            double posX = 0;
            bool silent = true;
            foreach( var nl in nodeList )
            {
                if( nl[ 1 ] == nodeName )
                {
                    posX = ParseFloat( nl[ 2 ] );
                    if( posX == 0 )
                    {
                        // A file X of 0 becomes 200 before the previous node's X is added.
                        posX = 200; // dirty hack
                    }
                    posX += precPosX;
                    silent = ( nl[ 0 ] == "TIMENODESILENT" );
                    break;
                }
            }
            var newNode = new TimeNode(
                                             curve.Editor, curve, nodeName,
                                             new Point( posX, posY ),
                                             speed ) { IsSilent = silent };
            newNode.Add( container );
        }

        private string GetPrecNodeName( string segmentName )
        {
            // Parse nodelist to find matching node for given segment
            foreach( var nl in nodeList )
            {
                // Fields from 3 on list the segments that leave this node; the first node listing
                // the segment wins.
                for( int i = 3 ; i < nl.Length; i++ )
                {
                    if( nl[ i ] == segmentName )
                    {
                        return nl[ 1 ];
                    }
                }
            }
            throw new FormatException(
                                      string.Format( "No preceding node found for segment {0}", segmentName ) );
        }

        private GuideNode GetGuideNode( string name )
        {
            // Parse nodelist to find corresponding node name
            foreach( var nl in nodeList )
            {
                // we only need GuideNodes here, so skip otherwise
                if( nl[ 0 ] == "GUIDENODE" )
                {
                    for( int i = 3 ; i < nl.Length; i++ )
                    {
                        if( nl[ i ] == name )
                        {
                            return curve.GetGuideNode( nl[ 1 ] );
                        }
                    }
                }
            }
            // NullReferenceException is thrown on purpose to report a missing GuideNode record.
            throw new NullReferenceException( string.Format( "Could not find GuideNode {0}.", name ) );
        }

        private float ParseFloat( string s )
        {
            // If the file does not contain this parameter (i.e. speed at an end node)
            // we just return 0.
            if( s == string.Empty ) return 0;

            float res;
            if( Single.TryParse( s, NumberStyles.Any, provider, out res ) )
            {
                return res;
            }
            // Anything else that does not parse throws, and the exception ends the import.
            throw new InvalidCastException( string.Format( "Could not parse {0} to float.", s ) );
        }

        private static string GetNewLine( StreamReader streamReader )
        {
            string line = streamReader.ReadLine();
            if( line == null )
            {
                // Throws instead of returning null, so callers can expect every line to be
                // present.
                throw new FormatException( "Unexpected end of file." );
            }
            // remove whitespace & tabs
            line = line.Trim( '\t', ' ' );

            return line;
        }
    }
}

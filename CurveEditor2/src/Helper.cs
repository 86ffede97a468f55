using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Dorrevia.Toolbox.CurveEditor2.Elements;
using Chart2DLib;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.CurveEditor2
{
   /// <summary>
   /// Static helpers for the curve editor: 360-degree X differences, fifth-order segment
   /// polynomials, name numbering, hit tests, drawing points per segment type, unit conversion and
   /// culture-independent parsing.
   /// </summary>
   public static class Helper
   {
      #region constans

      /// <summary>
      /// Tolerance for GuideValueDiff; two values closer than 0.001 count as equal and their
      /// difference is reported as exactly 0.
      /// </summary>
      private const double DELTA = 0.001f;
      private const double TWO_PI = 2 * Math.PI;
      private const double RPM_TO_RADS_FACTOR = 2.0 * Math.PI / 60;
      #endregion

      #region Double & values deltas methods

      /// <summary>
      /// Returns the 360 deg. difference between the X-Value of two GuideNodes taking the direction
      /// into account.
      /// 
      /// requirement: INT_MIN <= angle <= INT_MAX
      /// </summary>
      /// <param name="precedingNode"></param>
      /// <param name="succeedingNode"></param>
      /// <returns></returns>
      public static double xValueDifference(GuideNode precedingNode, GuideNode succeedingNode)
      {
          return xValueDifference(precedingNode.PositionX, succeedingNode.PositionX);
      }

      /// <summary>
      /// Wraps a backward difference once into the next turn: 350 to 10 gives 10 - 350 + 360 = 20.
      /// Inputs are expected within one turn, so a single +360 is enough; equal positions give 0,
      /// not 360.
      /// </summary>
      internal static double xValueDifference(double precNodePosX, double succNodePosX)
      {
         var result = succNodePosX - precNodePosX;

         if (result < 0.0)
         {
            result += 360.0;
         }

         return result;
      }

      public static double GuideValueDiff(double f1, double f2)
      {
         return (f1.AlmostEquals(f2, DELTA)) ? 0 : f1 - f2;
      }

      /// <summary>
      /// Calculates the next Y Position for a given starting node Y position
      /// and a given deltaX.
      /// </summary>
      /// <param name="startingNode">node where the calculation starts</param>
      /// <param name="deltaX">distance between the start Y position and the Y position wanted</param>
      /// <returns></returns>
      public static double GetP1PosDeltaY(GuideNode startingNode, double deltaX)
      {
         // Linear step from the node: y = y0 + speed * deltaX, with speed in Y units per X degree.
         return startingNode.PositionYDeg + startingNode.Speed * deltaX;
      }

      public static float GetP1PosDeltaY(float startY, float speed, float deltaX)
      {
         return startY + speed * deltaX;
      }

      public static double GetP1PosDeltaX(GuideNode startingNode, float deltaY)
      {
         // Inverse of the linear step: deltaX = deltaY / speed, wrapped into one turn. A speed of
         // 0 yields an infinite or NaN X.
         return (startingNode.PositionX + deltaY / startingNode.Speed) % 360;
      }

      public static double GetP1PosDeltaY(TimeNode startingNode, double deltaX)
      {
          // Time nodes scale speed by 0.006 before the linear step, unlike the guide-node
          // overload.
          return startingNode.PositionYDeg + startingNode.Speed * deltaX * 0.006f;
      }

      /// <summary>
      /// Calulate the cubic polynoml coefficients of the funtion y = y(x) including the boundary conditions for the function and
      /// its 2 first derivates.The x-distance between startPos and endPos must be 360°,
      /// </summary>
      /// <param name="startPos">(x1,y1)</param>
      /// <param name="startSpeed">(v1)</param>
      /// <param name="startAcc">(a1)</param>
      /// <param name="endPos">(x2,y2), the distance x2-x1 must be 360°</param>
      /// <param name="endSpeed">(v2)</param>
      /// <param name="endAcc">(a2)</param>
      /// <returns>(A0,A1,A2,A3,A4,A5)</returns>
      public static double[] CalcP5Coeffs2(Point startPos, double startSpeed, double startAcc, Point endPos, double endSpeed, double endAcc)
      {
          // A holds A0..A5 of p(x) = A0 + A1*x + ... + A5*x^5 with x measured from startPos.X, not
          // absolute X.
          double[] A = new double[6];
          Point p2 = endPos;

          // A positive distance in x-Direction is required
          if (startPos.X >= p2.X)
          {
              // An end at or left of the start lies in the next turn: start 300, end 20 is treated
              // as end 380, so diffX = 80. Equal X therefore gives a full 360-degree segment, not
              // zero.
              p2.X += 360.0;
          }

          // calculation of the coefficients of polynom p(x)
          double diffX = p2.X - startPos.X;   // distance between the 2 nodes in X-Direction


          // if the distance X is 0, the 2 nodes are "above" each other. In this case, all polynoms
          // must be 0, because we do not want to have something between the 2 nodes.
          if (diffX == 0.0)
          {
              // Zero coefficients draw a flat line at 0 instead of dividing by diffX^3..diffX^5 =
              // 0.
              for (int i = 0; i < A.Length; i++)
              {
                  A[i] = 0.0;
              }
              return A.Select(f => (double)f).ToArray();
          }

          double diffX2 = diffX * diffX;  // diffX^2
          double diffX3 = diffX2 * diffX; // diffX^3
          double diffX4 = diffX3 * diffX; // diffX^4
          double diffX5 = diffX4 * diffX; // diffX^5    

          // A0..A2 fix p(0) = y1, p'(0) = v1, p''(0) = a1; A3..A5 then satisfy p, p' and p'' at
          // diffX, matching y2, v2, a2.
          A[0] = startPos.Y;
          A[1] = startSpeed;
          A[2] = startAcc / 2.0;
          // With all speeds and accelerations 0, diffX = 1 and rise h, this gives A3 = 10h, A4 =
          // -15h, A5 = 6h, the usual smooth step.
          A[3] = ((endAcc - 3.0 * startAcc) * diffX2 - (8.0 * endSpeed + 12.0 * startSpeed) * diffX + 20.0 * (p2.Y - startPos.Y)) / (2.0 * diffX3);
          A[4] = -((2.0 * endAcc - 3.0 * startAcc) * diffX2 - (14.0 * endSpeed + 16.0 * startSpeed) * diffX + 30.0 * (p2.Y - startPos.Y)) / (2.0 * diffX4);
          A[5] = ((endAcc - startAcc) * diffX2 - 6.0 * (endSpeed + startSpeed) * diffX + 12.0 * (p2.Y - startPos.Y)) / (2.0 * diffX5);

          // debug output
          StandardOutput.WriteLine(OutputType.Debug, LoggingLevel.Verbose, "({0},  {1}) - ({2},  {3}):", startPos.X, startPos.Y, p2.X, p2.Y);
          StandardOutput.WriteLine(OutputType.Debug, LoggingLevel.Verbose, "({0},\t{1},\t{2},\t{3},\t{4},\t{5}):", A[0], A[1], A[2], A[3], A[4], A[5]);
          // convert all values to double -> return
          return A.Select(f => (double)f).ToArray();
      }

      /// <summary>
      /// Same coefficients as CalcP5Coeffs2; the drawing code uses this one.
      /// </summary>
      public static double[] CalcP5Coeffs(Point startPos, double startSpeed, double startAcc, Point endPos, double endSpeed, double endAcc)
      {
         double[] A = new double[6];
         Point p2 = endPos;

         // A positive distance in x-Direction is required
         if (startPos.X >= p2.X)
         {
            p2.X += 360.0;
         }

         // calculation of the coefficients of polynom p(x)
         double diffX = p2.X - startPos.X;   // distance between the 2 nodes in X-Direction


         // if the distance X is 0, the 2 nodes are "above" each other. In this case, all polynoms
         // must be 0, because we do not want to have something between the 2 nodes.
         if (diffX == 0.0)
         {
            for (int i = 0; i < A.Length; i++)
            {
               A[i] = 0.0;
            }
            return A;
         }

         double diffX2 = diffX * diffX;   // diffX^2
         double diffX3 = diffX2 * diffX; // diffX^3
         double diffX4 = diffX3 * diffX; // diffX^4
         double diffX5 = diffX4 * diffX; // diffX^5    

         A[0] = startPos.Y;
         A[1] = startSpeed;
         A[2] = startAcc / 2.0;
         A[3] = ((endAcc - 3.0 * startAcc) * diffX2 - (8.0 * endSpeed + 12.0 * startSpeed) * diffX + 20.0 * (p2.Y - startPos.Y)) / (2.0 * diffX3);
         A[4] = -((2.0 * endAcc - 3.0 * startAcc) * diffX2 - (14.0 * endSpeed + 16.0 * startSpeed) * diffX + 30.0 * (p2.Y - startPos.Y)) / (2.0 * diffX4);
         A[5] = ((endAcc - startAcc) * diffX2 - 6.0 * (endSpeed + startSpeed) * diffX + 12.0 * (p2.Y - startPos.Y)) / (2.0 * diffX5);

         // debug output
         StandardOutput.WriteLine(OutputType.Debug, LoggingLevel.Verbose, "({0},  {1}) - ({2},  {3}):", startPos.X, startPos.Y, p2.X, p2.Y);
         StandardOutput.WriteLine(OutputType.Debug, LoggingLevel.Verbose, "({0},\t{1},\t{2},\t{3},\t{4},\t{5}):", A[0], A[1], A[2], A[3], A[4], A[5]);
         return A;
      }
      #endregion

      #region Rename methods

      /// <summary>
      /// Produces the next name in a numbered series: "abc" becomes "abc_000", "abc_007" becomes
      /// "abc_008". The prefix is cut to at most 16 characters.
      /// </summary>
      public static void Rename(ref string name)
      {
         string strPrefix;
         string strPostfix = "";


         int startPosOfLastUnderscore = name.LastIndexOf("_");
         if (startPosOfLastUnderscore == -1)
         {
            name = name.Substring(0, Math.Min(name.Length, 16));
            name = name + "_000";
            return;
         }

         // Only the text after the last underscore is treated as the counter, so "a_b_12" keeps
         // "a_b" and yields "a_b_013".
         strPrefix = name.Substring(0, Math.Min(startPosOfLastUnderscore, 16));
         strPostfix = name.Substring(startPosOfLastUnderscore + 1);

         Int32 postfix;
         // underscore exists -> is the postfix a valid number?
         if (Int32.TryParse(strPostfix, out postfix))
         {
            postfix++;
            // is the new number smaller than 1000? Than return a string like this  xxx_001
            if (postfix < 1000)
            {
               // Three-digit padding keeps "_001" style suffixes up to 999.
               strPostfix = postfix.ToString("d3");
               name = strPrefix + "_" + strPostfix;
               return;
            }

            // the int is too long -> just use the valid characters of the prefix and put
            // in front an additional character of the postfix. The complete string will be
            // compared to other identifier if they are unique. ("xxxxxxxxxxxxxxx_100" => "xxxxxxxxxxxxxx1_100")
            strPrefix = name.Substring(0, Math.Min(startPosOfLastUnderscore, 15));
            strPostfix = postfix.ToString("d4");
            name = strPrefix + "_" + strPostfix;
            return;
         }

         // no int as postfix -> append _000 at the name (maybe longer than 16 chars)
         name = name.Substring(0, Math.Min(name.Length, 16));
         name = name + "_000";
      }

      #endregion

      #region Precondition methods

      /// <summary>
      /// Checks whether a guide segment of the given type may join these two nodes. Only the node
      /// speeds matter; GuidePoly accepts any pair, and unknown types are rejected.
      /// </summary>
      public static bool ArePrecondTrue(GuideNode precNode, GuideNode succNode, enumGuideSegmentType type)
      {
         switch (type)
         {
            case enumGuideSegmentType.AngleSegment:
            case enumGuideSegmentType.ContainerSegment:
            case enumGuideSegmentType.ReturnSegment:
               return precNode.Speed == 0 && succNode.Speed == 0;
            case enumGuideSegmentType.FlyingStopSegment:
               return precNode.Speed != 0.0 && succNode.Speed == 0;
            case enumGuideSegmentType.GuidePoly:
               return true;
            default:
               return false;
         }
      }

      /// <summary>
      /// Time segments require the succeeding node to lie strictly to the right. Run and stop
      /// segments additionally require a non-zero speed that is equal at both ends.
      /// </summary>
      public static bool ArePrecondTrue(TimeNode precNode, TimeNode succNode, enumTimeSegmentType type)
      {
         switch (type)
         {
            case enumTimeSegmentType.TimePoly:
               return succNode.PositionX > precNode.PositionX;
            case enumTimeSegmentType.VelocitySegment:
            case enumTimeSegmentType.SyncSegment:
               double dSpeed = precNode.Speed;
                if ((dSpeed != 0.0) &&
                    (precNode.Speed == succNode.Speed) &&
                    ((succNode.PositionX - precNode.PositionX) > 0.0))
                {
                    return true;
                }
                return false;
            default:
               return false;
         }
      }
      #endregion

      #region Element hit and select methods

      /// <summary>
      /// A HashSet removes duplicates when several series resolve to the same element.
      /// </summary>
      public static List<Element> GetHitElements(Curve curve, List<DataSeries> dataSeriesList, Point pt, double hitWidth, double hitHeight)
      {
         HashSet<Element> elements = new HashSet<Element>();

         foreach (DataSeries ds in dataSeriesList)
         {
             // is the mouse point within the rectangle caused by the mouse point and 
             // and the double mouse width and height?
             if (ds.HitTest(pt, hitWidth, hitHeight))
             {
               // Node symbols are resolved first; continue skips the segment lookup for the same
               // series.
               if (ds.SymbolStyle.SymbolType == enumSymbolStyle.SymbolTypeEnum.GuideNode || ds.SymbolStyle.SymbolType == enumSymbolStyle.SymbolTypeEnum.CamGuideNode)
                {
                  if (curve.ContainsGuideNode(ds.SeriesName))
                  {
                     elements.Add(curve.GetGuideNode(ds.SeriesName));
                     continue;
                  }
               }

               if (ds.SymbolStyle.SymbolType == enumSymbolStyle.SymbolTypeEnum.TimeNode || ds.SymbolStyle.SymbolType == enumSymbolStyle.SymbolTypeEnum.CamTimeNode)
               {
                  if (curve.ContainsTimeNode(ds.SeriesName))
                  {
                     elements.Add(curve.GetTimeNode(ds.SeriesName));
                     continue;
                  }
               }

               if (curve.ContainsGuideSegment(ds.SeriesName))
               {
                  elements.Add(curve.GetGuideSegment(ds.SeriesName));
               }
               else if (curve.ContainsTimeSegment(ds.SeriesName))
               {
                  var timeSegment = curve.GetTimeSegment(ds.SeriesName);

                  // For a time segment, a hit near its first or last drawn point selects that node
                  // instead of the segment. Coordinates are truncated to int for the rectangle
                  // test.
                  System.Drawing.Point precedingNodePos = new System.Drawing.Point((int)ds.PointList[0].X, (int)ds.PointList[0].Y);
                  System.Drawing.Rectangle precedingNodeHitRect = new System.Drawing.Rectangle((int)(pt.X - hitWidth / 2.0), (int)(pt.Y - hitHeight / 2.0), (int)hitWidth, (int)hitHeight);


                  //test if the mouse pt is in the rect of the preceding node
                  if (precedingNodeHitRect.Contains(precedingNodePos))
                  {
                     elements.Add(timeSegment.PrecedingNode);
                  }
                  else
                  {
                     System.Drawing.Point succeedingNodePos = new System.Drawing.Point((int)ds.PointList[ds.PointList.Count - 1].X, (int)ds.PointList[ds.PointList.Count - 1].Y);
                     System.Drawing.Rectangle succeedingNodeHitRect = new System.Drawing.Rectangle((int)(pt.X - hitWidth / 2.0), (int)(pt.Y - hitHeight / 2.0), (int)hitWidth, (int)hitHeight);

                     if (succeedingNodeHitRect.Contains(succeedingNodePos))
                     {
                        elements.Add(timeSegment.SucceedingNode);
                     }
                     else
                     {
                        elements.Add(timeSegment);
                     }
                  }
               }
            }
         }

         return elements.ToList();
      }

     /// <summary>
     /// A rubber-band selection may return a time segment together with both of its nodes. The list
     /// keeps duplicates when several series map to one element.
     /// </summary>
     internal static List<Element> GetHitElements(Curve curve, List<DataSeries> dataSeriesList, System.Drawing.RectangleF selRect)
      {
         List<Element> elements = new List<Element>();
         foreach (DataSeries ds in dataSeriesList)
         {
            // is the mouse point within the rectangle caused by the mouse point and 
            // and the double mouse width and height?
            if (ds.HitTest(selRect))
            {
               if (ds.SymbolStyle.SymbolType == enumSymbolStyle.SymbolTypeEnum.GuideNode && curve.ContainsGuideNode(ds.SeriesName))
               {
                  elements.Add(curve.GetGuideNode(ds.SeriesName));
               }
               else if (ds.SymbolStyle.SymbolType == enumSymbolStyle.SymbolTypeEnum.TimeNode && curve.ContainsTimeNode(ds.SeriesName))
               {
                  elements.Add(curve.GetTimeNode(ds.SeriesName));
               }
               else if (curve.ContainsGuideSegment(ds.SeriesName))
               {
                  elements.Add(curve.GetGuideSegment(ds.SeriesName));
               }
               else if (curve.ContainsTimeSegment(ds.SeriesName))
               {
                  var timeSegment = curve.GetTimeSegment(ds.SeriesName);

                  Point precedingNodePos = new Point((int)ds.PointList[0].X, (int)ds.PointList[0].Y);
                  Point succeedingNodePos = new Point((int)ds.PointList[ds.PointList.Count - 1].X, (int)ds.PointList[ds.PointList.Count - 1].Y);


                  //test if the mouse pt is in the rect of the preceding node
                  if (selRect.Contains(precedingNodePos.ToPointF()))
                  {
                     elements.Add(timeSegment.PrecedingNode);
                  }
                  if (selRect.Contains(succeedingNodePos.ToPointF()))
                  {
                     elements.Add(timeSegment.SucceedingNode);
                  }
                  elements.Add(timeSegment);
               }
            }
         }
         return elements;
      }

      #endregion

      #region calc internal curve values for drawing

      /// <summary>
      /// Appends the drawing points for one guide segment to ds. xDiff is the step in degrees and
      /// also the vertical step for the vertical parts. Types not listed add nothing.
      /// </summary>
      internal static void CalcRotorAngle(ref DataSeries ds, enumGuideSegmentType type, double encoderSpeed, double xDiff,
         double startX, double startY, double startSpeed, double startAcc, double endX, double endY, double endSpeed, double endAcc,
         double maxAngleParam, double deltaYBrake)
      {
         switch (type)
         {
            case enumGuideSegmentType.AngleSegment:
               CalcAngleSegmentRotor(ref ds, xDiff, startX, startY, endX);
               break;
            case enumGuideSegmentType.ContainerSegment:
               CalcContainerSegmentRotor(ref ds, xDiff, startX, startY, endX, endY);
               break;
            case enumGuideSegmentType.FlyingStopSegment:
               CalcFlyingStopRotor(ref ds, xDiff, startX, startY, startSpeed, endX, maxAngleParam, deltaYBrake);
               break;
            case enumGuideSegmentType.GuidePoly:
               CalcGuidePolyRotor(ref ds, xDiff, startX, startY, startSpeed, startAcc, endX, endY, endSpeed, endAcc);
               break;
            case enumGuideSegmentType.ReturnSegment:
               CalcReturnSegmentRotor(ref ds, xDiff, startX, startY, endX, endY);
               break;
         }
      }

      private static void CalcReturnSegmentRotor(ref DataSeries ds, double xDiff, double startX, double startY, double endX, double endY)
      {
         // return with the distance endX-startX
         ds.LineStyle.Pattern = System.Drawing.Drawing2D.DashStyle.Dash;
         // realEndX unwraps the end into the next turn, so loops can run monotonically and take %
         // 360 only when adding points.
         double realEndX = endX;

         if (startX > endX)
         {
            realEndX += 360.0;
         }

         // calculate the middle (returnMoveX)
         double returnDistanceX = xValueDifference(startX, endX);
         // The vertical jump is drawn at the middle of the X span: start 350, end 30 gives
         // distance 40 and middle 370, which is drawn at 10.
         double returnMoveX = returnDistanceX / 2.0 + startX;

         // add values until the middle
         for (double x = startX; x < returnMoveX; x += xDiff)
         {
            ds.AddPoint(new Point(x % 360.0, startY));
         }


         // endY is a relative rise here; the final level is startY + endY, and the jump drawn at
         // the middle reaches half of that rise.
         double returnMoveY = endY / 2.0 + startY;

         double ydelta = xDiff;
         // end Y is 0 or above 0
         if (endY >= 0)
         {
            for (double yval = startY; yval < returnMoveY; yval += ydelta)
            {
               ds.AddPoint(new Point(returnMoveX % 360.0, yval));
            }

            // shift the current y position 1 step up and continue adding points
            // with this new y position
            double curYPos = returnMoveY + xDiff;
            for (double yval = curYPos; yval < startY + endY; yval += ydelta)
            {
               ds.AddPoint(new Point(returnMoveX % 360.0, yval));
            }
         }
         else
         {
            // end Y is below 0
            for (double yval = startY; yval > returnMoveY; yval -= ydelta)
            {
               ds.AddPoint(new Point(returnMoveX % 360.0, yval));
            }

            // shift the current y position 1 step down and continue adding points
            // with this new y position
            double curYPos = returnMoveY - xDiff;
            for (double yval = curYPos; yval > startY + endY; yval -= ydelta)
            {
               ds.AddPoint(new Point(returnMoveX % 360.0, yval));
            }
         }

         // Exact point at the new level, so float stepping cannot leave a gap before the second
         // horizontal part.
         ds.AddPoint(new Point(returnMoveX % 360.0, startY + endY));

         for (double x = returnMoveX + xDiff; x < realEndX; x += xDiff)
         {
            ds.AddPoint(new Point(x % 360.0, startY + endY));
         }

         ds.AddPoint(new Point(endX, startY + endY));
      }

      private static void CalcGuidePolyRotor(ref DataSeries ds, double xDiff, double startX, double startY,
         double startSpeed, double startAcc, double endX, double endY, double endSpeed, double endAcc)
      {
         // P5 Polynom
         double[] coeffs = new double[6];

         // The polynomial takes x relative to startX, so the loop runs from 0 and adds startX back
         // when adding points.
         coeffs = CalcP5Coeffs(new Point(startX, startY), startSpeed, startAcc,
            new Point(endX, endY), endSpeed, endAcc);

         double distanceX = Helper.xValueDifference(startX, endX);
         for (double x = 0; x < distanceX; x += xDiff)
         {
            // Calculate the value for this x position
            double value = coeffs[5];
            // Horner evaluation, from A5 down to A0.
            for (int i = 4; i >= 0; i--)
            {
               value = value * x + coeffs[i];
            }

            ds.AddPoint(new Point((x + startX) % 360, value));
         }
         // Adds the exact end point, since the loop stops before distanceX.
         ds.AddPoint(new Point(endX, endY));
      }
      private static void CalcFlyingStopRotor(ref DataSeries ds, double xDiff, double startX, double startY, double startSpeed,
         double endX, double maxAngleParam, double deltaYBrake)
      {
         // calculate the position and speed values of the "virtual" node
         Point virtNodePos;
         virtNodePos = new Point();
         // The linear run lasts until the drive has moved maxAngleParam in Y, which takes
         // maxAngleParam / startSpeed degrees of X. startSpeed must be non-zero.
         virtNodePos.X = (startX + maxAngleParam / startSpeed) % 360;
         virtNodePos.Y = startY + maxAngleParam;

         // Braking adds deltaYBrake after the linear run and ends with speed 0 and acceleration 0.
         double endY = virtNodePos.Y + deltaYBrake;

         // P5 Polynom
         double[] coeffs = new double[6];
         coeffs = CalcP5Coeffs(virtNodePos, startSpeed, 0, new Point(endX, endY), 0, 0);

         // if the virtual node is further "right" than the start position, a full rotation was made
         // in this case, we have to add 360° for drawing
         double realVirtNodePosX = virtNodePos.X;
         if (virtNodePos.X < startX)
         {
            realVirtNodePosX += 360.0;
         }

         // draw the first linear segment 
         for (double x = startX; x < realVirtNodePosX; x += xDiff)
         {
            ds.AddPoint(new Point(x % 360, startY + (x - startX) * startSpeed));  // y = m*(x-x0)+y0
         }

         // calculate the x-difference between the virtual node and the end position
         // based on that calculate the points for the second curve
         double virtScNodePosX = virtNodePos.X;
         {
            // The braking polynomial starts at the virtual node, so x counts from virtNodePos.X.
            double distanceXVirtToEnd = Helper.xValueDifference(virtNodePos.X, endX);
            for (double x = 0; x < distanceXVirtToEnd; x += xDiff)
            {
               // Calculate the value for this x position
               double value = coeffs[5];
               for (int i = 4; i >= 0; i--)
               {
                  value = value * x + coeffs[i];
               }

               ds.AddPoint(new Point((x + virtScNodePosX) % 360, value));
            }
         }

         ds.AddPoint(new Point(endX, endY));
      }
      private static void CalcContainerSegmentRotor(ref DataSeries ds, double xDiff, double startX, double startY,
         double endX, double endY)
      {
         // Draws a closed outline: up or down at startX, across at endY, back at endX, then across
         // at startY.
         double ydelta = xDiff;

         // from start Y to end Y
         if (endY >= startY)
         {
            // endY is above or equal to startY
            for (double yval = startY; yval < endY; yval += ydelta)
            {
               ds.AddPoint(new Point(startX % 360.0, yval));
            }
         }
         else
         {
            // endY is below startY
            for (double yval = startY; yval > endY; yval -= ydelta)
            {
               ds.AddPoint(new Point(startX % 360.0, yval));
            }
         }


         double distanceX = xValueDifference(startX, endX);
         // from startX to endX at endY
         for (double x = 0; x < distanceX; x += xDiff)
         {
            ds.AddPoint(new Point((x + startX) % 360.0, endY));
         }

         // from endY back to startY
         if (endY >= startY)
         {
            // endY is above or equal to startY
            for (double yval = endY; yval > startY; yval -= ydelta)
            {
               ds.AddPoint(new Point(endX % 360.0, yval));
            }
         }
         else
         {
            // endY is below startY
            for (double yval = endY; yval < startY; yval += ydelta)
            {
               ds.AddPoint(new Point(endX % 360.0, yval));
            }
         }

         ds.AddPoint(new Point(endX, startY));

         // When the segment wraps past 360, a NaN point breaks the line so no stroke is drawn
         // across the chart from endX back to startX.
         if (endX < startX)
         {
            // insert a new series with NaN values for X and Y
            ds.AddPoint(new Point(double.NaN, double.NaN));
         }

         // from startX to endX at startY
         for (double x = 0; x < distanceX; x += xDiff)
         {
            ds.AddPoint(new Point((x + startX) % 360.0, startY));
         }

         ds.AddPoint(new Point(endX, startY));
      }
      private static void CalcAngleSegmentRotor(ref DataSeries ds, double xDiff, double startX, double startY, double endX)
      {
         ds.LineStyle.Pattern = System.Drawing.Drawing2D.DashStyle.Dash;
         double xDist = xValueDifference(startX, endX);
         for (double x = 0.0; x < xDist; x += xDiff)
         {
            ds.AddPoint(new Point((x + startX) % 360.0, startY));
         }

         ds.AddPoint(new Point(endX, startY));
      }

      #endregion

      #region unit conversation

      #region velocity
      /// <summary>
      /// One UDU span per revolution: UDU/s divided by the span gives rev/s, then times 60 gives
      /// rpm.
      /// </summary>
      public static double ConvertUdusToRpm(double value, int uduMinValue, int uduMaxValue)
      {
         return value / ((double)uduMaxValue - uduMinValue) * 60.0;
      }

      public static double ConvertRpmToUdus(double value, int uduMinValue, int uduMaxValue)
      {
         return value * ((double)uduMaxValue - uduMinValue) / 60.0;
      }
      #endregion

      #region position

      public static double ConvertUduToDeg(int value, int uduMinValue, int uduMaxValue)
      {
         return ConvertUduToDeg(value, uduMinValue, uduMaxValue, 0, 360.0);
      }

      public static Int32 ConvertDegToUdu(double value, int uduMinValue, int uduMaxValue)
      {
         return ConvertDegToUdu(value, uduMinValue, uduMaxValue, 0, 360.0);
      }

      public static double ConvertUduToDeg(int value)
      {
         // Maps the whole int range linearly onto the float range, not onto one turn.
         return ConvertUduToDeg(value, int.MinValue, int.MaxValue, float.MinValue, float.MaxValue);
      }

      public static Int32 ConvertDegToUdu(double value)
      {
         return ConvertDegToUdu(value, int.MinValue, int.MaxValue, float.MinValue, float.MaxValue);
      }

      /// <summary>
      /// After conversion, value is within [uduMinValue,uduMaxValue].
      /// </summary>
      /// <param name="value"></param>
      /// <param name="uduMinValue"></param>
      /// <param name="uduMaxValue"></param>
      /// <returns></returns>
      private static Int32 ConvertDegToUdu(double value, int uduMinValue, int uduMaxValue, double degMinValue, double degMaxValue)
      {
         // Linear map from degrees to UDU, rounded. Values outside the degree range land outside
         // the UDU range, and the int cast does not clamp.
         return (Int32)Math.Round((value - degMinValue) / (degMaxValue - degMinValue) * ((double)uduMaxValue - uduMinValue) + uduMinValue);
      }

      /// <summary>
      /// After conversion, value is within [0.0, 360.0]
      /// </summary>
      /// <param name="value"></param>
      /// <param name="uduMinValue"></param>
      /// <param name="uduMaxValue"></param>
      /// <returns></returns>
      private static double ConvertUduToDeg(int value, int uduMinValue, int uduMaxValue, double degMinValue, double degMaxValue)
      {
         return ((double)value - uduMinValue) / ((double)uduMaxValue - uduMinValue) * (degMaxValue - degMinValue) + degMinValue;
      }

      public static void ConvertPosition(ref DataSeries rotorAngle, PositionDisplay rotorAnglePositionUnit, PositionDisplay positionUnit)
      {
         // Only deg and rev are converted here; other unit pairs leave the points unchanged except
         // for the min/max update.
         if (rotorAngle == null || rotorAngle.PointList.Count == 0 || (rotorAnglePositionUnit == positionUnit))
         {
            return;
         }

         if (positionUnit == PositionDisplay.deg)
         {
            if (rotorAnglePositionUnit == PositionDisplay.rev)
            {
               for (int i = 0; i < rotorAngle.PointList.Count; i++)
               {
                  rotorAngle.PointList[i] = new Point(rotorAngle.PointList[i].X, rotorAngle.PointList[i].Y * 360.0);
               }
            }
         }
         else
         {
            if (positionUnit == PositionDisplay.rev)
            {
               if (rotorAnglePositionUnit == PositionDisplay.deg)
               {
                  for (int i = 0; i < rotorAngle.PointList.Count; i++)
                  {
                     rotorAngle.PointList[i] = new Point(rotorAngle.PointList[i].X, rotorAngle.PointList[i].Y / 360.0);
                  }
               }
            }
         }
         rotorAngle.CalcMinMax();
      }

      #endregion

      #region dynamic values

      public static void ConvertVelocity(ref DataSeries velocityRpm, VelocityDisplay velocityUnit)
      {
         // Input is rpm, so rpm and None need no work. rps is rpm / 60; rad/s is rpm * 2π / 60 ≈
         // rpm * 0.1047.
         if (velocityUnit == VelocityDisplay.none || velocityUnit == VelocityDisplay.rpm)
         {
            return;
         }

         if (velocityRpm == null || velocityRpm.PointList.Count == 0)
         {
            return;
         }

         if (velocityUnit == VelocityDisplay.rps)
         {
            for (int i = 0; i < velocityRpm.PointList.Count; i++)
            {
               velocityRpm.PointList[i] = new Point(velocityRpm.PointList[i].X, velocityRpm.PointList[i].Y / 60.0);
            }
            velocityRpm.CalcMinMax();
         }
         else if (velocityUnit == VelocityDisplay.rads)
         {
            for (int i = 0; i < velocityRpm.PointList.Count; i++)
            {
               velocityRpm.PointList[i] = new Point(velocityRpm.PointList[i].X, velocityRpm.PointList[i].Y * RPM_TO_RADS_FACTOR);
            }
            velocityRpm.CalcMinMax();
         }
      }

      public static void ConvertAcceleration(ref DataSeries accelerationRpss, AccelerationDisplay accelerationUnit)
      {
      }

      public static void ConvertJerk(ref DataSeries jerkRpsss, JerkDisplay jerkUnit)
      {
         if (jerkUnit == JerkDisplay.none)
         {
            return;
         }
      }

      #endregion      

      #endregion

      #region parsing

      /// <summary>
      /// Replaces only the first character of the current decimal separator. A thousands separator
      /// equal to '.' stays unchanged and may fail the parse.
      /// </summary>
      public static string ConvertToInvariantString(string s)
      {
         char separatorCurrentCulture, separatorInvariantCulture;
         separatorCurrentCulture = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
         separatorInvariantCulture = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator[0];

         // in the Configuration file, always the invariant culture is used
         // Therefore, the decimal separation sign has to be converted to the invariant culture sign
         return s.Replace(separatorCurrentCulture, separatorInvariantCulture);
      }

      public static UInt16 ParseUshortParam(string param)
      {
         return UInt16.Parse(ConvertToInvariantString(param), NumberStyles.Integer, CultureInfo.InvariantCulture);
      }

      public static float ParseFloatParam(string param)
      {
         return float.Parse(ConvertToInvariantString(param), NumberStyles.Float, CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// Any parse exception, including overflow or null input, gives false and 0.
      /// </summary>
      public static Boolean TryParseFloatParam(string param, out float floatParam)
      {
          try
          {
              floatParam = ParseFloatParam(param);
              return true;
          }
          catch
          {
              floatParam = 0;
              return false;
          }
      }

      #endregion
   }
}

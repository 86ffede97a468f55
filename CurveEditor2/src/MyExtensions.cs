/*
 * Compares doubles within a tolerance; Helper.GuideValueDiff uses it to treat nearly equal guide
 * values as zero.
 */
using System;
using System.Windows;


namespace Dorrevia.Toolbox.CurveEditor2
{
   public static class MyExtensions
   {
      public static bool AlmostEquals(this double double1, double double2, double delta)
      {
         // The bound is inclusive: 2.0 and 2.5 with delta 0.5 count as equal.
         return Math.Abs(double2 - double1) <= delta;
      }
   }
}

/*
 * Finds which cam switch an axis move crosses. BinarySearch picks the switch table for the
 * direction of travel, adjusts the move's ends and offsets, and passes them to BinarySearchImpl.
 * BinarySearchImpl runs a lower-bound binary search over switches in rising OnPosition order. A
 * hit comes back as an index into the table returned through relevantSwitches, and -1 means no
 * crossing. Test builds both tables and then runs one negative-direction search, so the tables
 * must be filled before any search.
 */
namespace Dorrevia.Toolbox.DigitalCamSwitch
{
    class DcsTest
    {
        /// <summary>
        /// Switch tables for each direction, which the search needs sorted by rising OnPosition;
        /// they stay null until Test assigns them.
        /// </summary>
        SwitchInstance[] mPositiveSwitches;
        SwitchInstance[] mNegativeSwitches;
        /// <summary>
        /// Test passes these to BinarySearch as arguments, and the search methods read only their
        /// parameters.
        /// </summary>
        public int Hysteresis { get; set; }
        public int AxisModuloMax { get; set; }

        public int BinarySearch(eDcsAxisDirection direction, int firstPos, int secondPos, int onCompensationDist, int offCompensationDist, int hysteresis, int axisModuloMax, int imin, int imax, out SwitchInstance[] relevantSwitches)
        {
            //On compensation distance is only relevant when driving in the direction given.
            if(onCompensationDist > 0)
                onCompensationDist = 0;

            // Both distances are clamped to zero or less, so a positive value acts the same as
            // zero.
            if(offCompensationDist > 0)
                offCompensationDist = 0;

            if(direction == eDcsAxisDirection.eDcsAxisDirection_positive )
            {
                relevantSwitches = mPositiveSwitches;
                return BinarySearchImpl(mPositiveSwitches, firstPos, secondPos, onCompensationDist, offCompensationDist, hysteresis, axisModuloMax, imin, imax);
            }
            else if(direction == eDcsAxisDirection.eDcsAxisDirection_negative )
            {
                relevantSwitches = mNegativeSwitches;
                // Negative travel swaps the ends and negates the offsets so the same ascending
                // search applies; for example, an on distance of -3 becomes +3 added to each
                // OnPosition.
                return BinarySearchImpl(mNegativeSwitches, secondPos, firstPos, -1 * onCompensationDist,  -1 * offCompensationDist,  -1 * hysteresis, axisModuloMax, imin, imax);
            }

            // Any other direction, such as both, gets no table and a result of -1.
            relevantSwitches = null;
            return -1;
        }
        private int BinarySearchImpl(SwitchInstance[] switches, float firstPos, float secondPos, float onCompensationDist, float offCompensationDist, float hysteresis, int axisModuloMax, int imin, int imax)
        {
            // imax is exclusive (the number of switches searched), so a search that ends past the
            // last switch is caught below.
            int binaryLength = imax - imin;
            // This single shift is added to every OnPosition before it is compared with the move's
            // ends.
            float onCompensatedHysteresisDist = onCompensationDist + hysteresis;
            while (imin < imax)
            {
              int imid = (imax + imin) / 2;
              float normalizedOverloadPosition = onCompensatedHysteresisDist + switches[imid].OnPosition;
              bool result = false;
              if (firstPos <= secondPos)
              {
                  // Without wrap, a switch below firstPos is also below secondPos, so the search
                  // settles on the first switch at or above firstPos.
                  result = normalizedOverloadPosition < firstPos && normalizedOverloadPosition < secondPos;
              }
              else
              {
                // When firstPos is greater than secondPos the move wraps past the modulo, so the
                // end is lifted by axisModuloMax.
                result = (normalizedOverloadPosition < firstPos) && (normalizedOverloadPosition < axisModuloMax + secondPos);
              }

              if (result)
              {
                  // repeat search in top half. 
                  // Do not compute middle over and over.
                  imin = imid + 1;
              }
              else
              {
                  // repeat search in bottom half.
                  imax = imid;
              }

            }
            // at exit of loop pos1 and pos2 are on either side of the switch position or they overlap it.
            if (binaryLength <= imin)
            {
                // outside the switch position => isnear = false
                return -1;
            }
            // The loop always ends with imin equal to imax. The switch there counts only if its
            // shifted position lies after firstPos and at or before the end, so a switch exactly
            // at firstPos is not reported.
            if (imax == imin)
            {
              // At exit of loop imin == imax.
              int penetrationIndex = -1;
              if (firstPos <= secondPos)
              {
                  if ( (firstPos < (switches[imin].OnPosition + onCompensatedHysteresisDist)) &&
                       (secondPos >= (switches[imin].OnPosition + onCompensatedHysteresisDist))
                     )
                  {
                      penetrationIndex = imin;
                  }
              }
              else
              {
                  //Take care of modulo in this case:
                  if ((firstPos < (switches[imin].OnPosition + onCompensatedHysteresisDist)) &&
                      ( secondPos + axisModuloMax >= (switches[imin].OnPosition + onCompensatedHysteresisDist))
                     )
                  {
                      penetrationIndex = imin;
                  }
              }
              return penetrationIndex;
             }
             return -1;
        }
        public void Test()
        {
            mPositiveSwitches = new SwitchInstance[]
            {
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both, OnPosition = 10},
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_positive, OnPosition = 20},
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both, OnPosition = 40},
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both, OnPosition = 50}
            };

            mNegativeSwitches = new SwitchInstance[]
            {
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both, OnPosition = 10},
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_negative, OnPosition = 30},
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both, OnPosition = 40},
                new SwitchInstance(){ AxisDirection = eDcsAxisDirection.eDcsAxisDirection_both, OnPosition = 50}
            };

            AxisModuloMax = 55;
            Hysteresis = 0;

            SwitchInstance[] relevantSwitches;
            // Trace: the ends are swapped to 45 then 5, giving a wrapped end of 60. The midpoints
            // are 2 (position 40, search goes up) and 3 (position 50, search goes down), so the
            // search stops at 3. Because 45 < 50 ≤ 60, it returns 3.
            int switchIndex = BinarySearch(eDcsAxisDirection.eDcsAxisDirection_negative, 5, 45, 0, 0, Hysteresis, AxisModuloMax, 0, 4, out relevantSwitches);
            if (switchIndex >= 0)
            {
                // relevantSwitches is the negative table here, so this is the switch at position
                // 50.
                SwitchInstance currentSwitch = relevantSwitches[switchIndex];
            }

        }
    }
}

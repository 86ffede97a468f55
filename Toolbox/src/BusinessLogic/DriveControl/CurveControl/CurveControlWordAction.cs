namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CurveControl
{
    /// <summary>
    /// Defines possible Control Word actions
    /// </summary>
    public enum CurveControlWordAction : ushort
    {
        /// <summary>
        /// The underlying values are the action codes written with the control word, so renumbering
        /// any member changes what the drive is told to do.
        /// </summary>
        SetStartupMode = 0,

        /// <summary>
        /// A turn stop takes the drive to a standstill for a given time, expressed in number of drive cycles.
        /// </summary>
        TurnStop = 1,

        /// <summary>
        /// Set origin sets the edges, e.g. the internal representation of the follow encoder position to the
        /// desired value. If both params are zero origin is set to zero at the current lead angle, if Param1 is
        /// non-zero the unit value for the edges in Param1.
        /// The control word may be used e.g. if the traverse is in a defined position, to synchronize lead table
        /// position and electrical edges. It does not perform a relative correction.
        /// </summary>
        SetOrigin = 2,

        /// <summary>
        /// Reads the current position of the drive on leading encoder. The value read is the edge position in [Inc] and will
        /// be written to Status Word ID 21.
        /// Note: If the curve has been activated by the Sync Word the value will be 0 for the position on lead in the first packet.
        /// The intention for this control word is to find a position with a well known mark on the paper.
        /// Then the curve movement might get stopped by the origin control word (e.g. when Mark got found), so you can read back what
        /// the current position was. This usually is the distance from origin to this mark and can be use then for the origin
        /// adjustment in the curve header or to adjust EEprom values for the cutlength.
        /// </summary>
        savePosition = 20,

        /// <summary>
        /// Set segment param sets additional parameters to the FBI segments and to the time segments.
        /// In the control word Param1 contains a value, that will be copied into the additional parameter table.
        /// On segment level the segment id must be adjusted in Param2.
        /// ScaleFactor: 0 - Velo1 ; 1 - Velo2 ; 2 - Velo3 ; 3 - Velo4 ; 4 - MaxVelocity ; 5 - Acceleration ;
        /// 6 - Accel-Jump-Level; 7 - Jerk-Level; 100 - Tdiv (1 by default);
        /// 101 - LowerLimit; 102 - UpperLimit; 103 - DetectionTimer
        /// On node level the index in the follow segment list has to be adjusted in the Param2.
        /// ScaleFactor: 0 - (Float) Cut-Length; 1 - (Float) Angle-Correction Factor;
        /// 2 - Stop or Continue - should not be changed on node level; 3 - Continue Mode; 4 - Wait Timer;
        /// 5 - (Float) Origin Position (for the flying stop nodes that stops flying); 6 - Flying stop;
        /// </summary>
        SetSegmentParam = 3,

        /// <summary>
        /// Names are kept in their existing casing; lowercase members still carry fixed wire values
        /// and must not be renumbered.
        /// </summary>
        setTalking = 4,

        /// <summary>
        /// Values jump from 4 to 16 and then run 16 to 21, so the enum is sparse and a plain range
        /// check on the number does not validate an action.
        /// </summary>
        setFollowSegment = 16,

        setCurrentSegment = 17,

        turnDelta = 18,

        /// <summary>
        /// The value 20 between presetMode and SetCurveDebug is taken by savePosition, declared
        /// higher up; a new action needs a value not already used here.
        /// </summary>
        presetMode = 19,

        /// <summary>
        /// Set debug level for curve control to control verbosity of the debug messages.
        /// </summary>
        SetCurveDebug = 21
    }
}

/*
 * Numeric constants for the CiA 402 drive state machine and for SDO command specifiers; they are
 * compile-time constants with no behaviour.
 */
using System;

namespace CANopen
{        
    public static class DS402Constants
    {
        /// <summary>
        /// Every state value lies within STAT_MASK (0x006F); for example 0x0027 &amp; 0x006F is
        /// still 0x0027, so a status word masked with STAT_MASK compares directly against these
        /// values.
        /// </summary>
        public const UInt32 STAT_NOT_READY_SWITCH_ON        = 0x0000;
        public const UInt32 STAT_SWITCH_ON_DISABLED         = 0x0040;
        public const UInt32 STAT_READY_SWITCH_ON            = 0x0021;
        public const UInt32 STAT_SWITCHED_ON                = 0x0023;
        public const UInt32 STAT_OPERATION_ENABLED          = 0x0027;
        public const UInt32 STAT_FAULT                      = 0x0008;
        public const UInt32 STAT_QUICK_STOP_ACTIVE          = 0x0007;
        public const UInt32 STAT_MASK                       = 0x006F;
        /// <summary>
        /// These flags are single bits outside STAT_MASK (0x006F has bits 0x0010 and 0x0080 clear),
        /// so they can be tested apart from the state value.
        /// </summary>
        public const UInt32 STAT_VOLTAGE_DISABLED           = 0x0010;
        public const UInt32 STAT_WARNING                    = 0x0080;
        public const UInt32 STAT_REMOTE                     = 0x0200;
        public const UInt32 STAT_TARGET_REACHED             = 0x0400;
        public const UInt32 STAT_LIMIT_ACTIVE               = 0x0800;
        public const UInt32 STAT_OPMODE_SPEC1               = 0x1000;
        public const UInt32 STAT_OPMODE_SPEC2               = 0x2000;
        public const UInt32 STAT_WARNING_MOTORTEMP          = 0x4000;
        public const UInt32 STAT_WARNING_MODULETEMP         = 0x8000;

        /// <summary>
        /// Each command pairs with a mask of the bits it decides; CMD_SHUTDOWN 0x0006 under mask
        /// 0x0087 sets bits 0x0006 and requires 0x0081 clear.
        /// </summary>
        public const UInt32 CMD_SHUTDOWN                = 0x0006;
        public const UInt32 CMD_SHUTDOWN_MASK           = 0x0087;
        public const UInt32 CMD_SWITCH_ON               = 0x0007;
        public const UInt32 CMD_SWITCH_ON_MASK          = 0x0087;
        public const UInt32 CMD_DISABLE_VOLTAGE         = 0x0000;
        public const UInt32 CMD_DISABLE_VOLTAGE_MASK    = 0x0082;
        public const UInt32 CMD_QUICK_STOP              = 0x0002;
        public const UInt32 CMD_QUICK_STOP_MASK         = 0x0086;
        /// <summary>
        /// Shares the value 0x0007 with CMD_SWITCH_ON; the operation mask 0x008F adds bit 0x0008,
        /// which is clear here and set in CMD_ENABLE_OPERATION 0x000F.
        /// </summary>
        public const UInt32 CMD_DISABLE_OPERATION       = 0x0007;
        public const UInt32 CMD_ENABLE_OPERATION        = 0x000F;
        public const UInt32 CMD_OPERATION_MASK          = 0x008F;
        public const UInt32 CMD_RESET_FAULT             = 0x0080;
        public const UInt32 CMD_RESET_FAULT_MASK        = 0x0080;
    }

    /// <summary>
    /// Values repeat across requests and responses, e.g. 0x03 is both INIT_DN_RESP and SEG_UP_REQ,
    /// so a specifier is read only together with its direction and phase.
    /// </summary>
    public static class SDOConstants
    {
        public const byte INIT_DN_REQ   = 0x01;
        public const byte INIT_DN_RESP  = 0x03;
        public const byte SEG_DN_REQ    = 0x00;
        public const byte SEG_DN_RESP   = 0x01;
        public const byte INIT_UP_REQ   = 0x02;
        public const byte INIT_UP_RESP  = 0x02;
        public const byte SEG_UP_REQ    = 0x03;
        public const byte SEG_UP_RESP   = 0x00;

        /// <summary>
        /// Block values swap between client and server: 6 is client download and server upload, 5
        /// the reverse.
        /// </summary>
        public const byte BLOCK_CLIENT_CMD_DOWN = 6;
        public const byte BLOCK_SERVER_CMD_DOWN = 5;
        public const byte BLOCK_CLIENT_CMD_UP   = 5;
        public const byte BLOCK_SERVER_CMD_UP   = 6;

        public const byte ABORT_DOM             = 4;
    }
}

using System;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System.Xml.XPath;
using Dorrevia.Toolbox.Util;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// Object containing the control parameters for a device.
    /// </summary>
    public class ControlParameters
    {
        /// <summary>
        /// The speed control setting
        /// </summary>
        public float SpeedP { get; set; }
        /// <summary>
        /// The speed control integral setting
        /// </summary>
        public float SpeedI { get; set; }
        /// <summary>
        /// The spped control damping factor setting
        /// </summary>
        public float SpeedD { get; set; }

        /// <summary>
        /// The inertia rate bias setting
        /// </summary>
        public float Inertia { get; set; }

        /// <summary>
        /// The position control setting
        /// </summary>
        public float PositionP { get; set; }
        /// <summary>
        /// The position control integral setting
        /// </summary>
        public float PositionI { get; set; }
        /// <summary>
        /// The position control damping factor setting
        /// </summary>
        public float PositionD { get; set; }

        /// <summary>
        /// The motion profile feedforward setting
        /// </summary>
        public float PositionFeedForward { get; set; }

        /// <summary>
        /// The laging error threshold setting
        /// </summary>
        public float LagError { get { return m_lagError; } set { if (value < 0) { throw new ArgumentOutOfRangeException("value must be greater than 0."); } m_lagError = value; } }
        private float m_lagError;

        /// <summary>
        /// Lag error time
        /// </summary>
        public ushort LagErrorTime { get; set; }

        /// <summary>
        /// Returns a new object with identical fields as this one.
        /// </summary>
        /// <returns></returns>
        public ControlParameters Copy()
        {
            // All fields are value types, so the shallow clone is a full independent copy.
            return (ControlParameters)this.MemberwiseClone();
        }

        /// <summary>
        /// Copies the contents of this ControlParameters to the target.
        /// Returns false if the target is null.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public bool CopyTo(ControlParameters target)
        {
            if (target == null)
            {
                return false;
            }

            target.SpeedP = this.SpeedP;
            target.SpeedI = this.SpeedI;
            target.SpeedD = this.SpeedD;
            target.Inertia = this.Inertia;
            target.PositionP = this.PositionP;
            target.PositionI = this.PositionI;
            target.PositionD = this.PositionD;
            target.PositionFeedForward = this.PositionFeedForward;
            // Going through the setter means a negative LagError would throw. A source built
            // through this class can never hold one, because of the same check.
            target.LagError = this.LagError;
            target.LagErrorTime = this.LagErrorTime;

            return true;
        }

        /// <summary>
        /// Initializes the Control Parameters with the "default" values.
        /// </summary>
        public ControlParameters()
        {
            this.SpeedP = 0.02F;
            this.SpeedI = 0.05F;
            this.SpeedD = 0;
            this.Inertia = 0F;
            this.PositionP = 10F;
            this.PositionI = 0;
            this.PositionD = 0;
            this.PositionFeedForward = 100;
            // LagError is set through its validating setter, so the default must be non-negative.
            this.LagError = 5;
            this.LagErrorTime = 5;
        }


        public bool IsDefined
        {
            get
            {
                // The parameters count as undefined only when all eight gains equal exactly -1.
                // LagError and LagErrorTime are not part of this test; they are tracked by
                // IsLagErrorDefined.
                return !(SpeedP == -1F && SpeedI == -1F && SpeedD == -1F && Inertia == -1F &&
                    PositionP == -1F && PositionD == -1F && PositionI == -1F && PositionFeedForward == -1F);
            }
            set
            {
                if (!value)
                {
                    // Setting this to true does nothing; only false writes the -1 marker to every
                    // gain. LagError is left alone because its setter rejects negatives.
                    SpeedP = SpeedI = SpeedD = Inertia = PositionP = PositionD =
                        PositionI = PositionFeedForward = -1F;
                }
            }
        }

        /// <summary>
        /// This flag starts as false regardless of the LagError defaults, and CopyTo does not copy
        /// it.
        /// </summary>
        public bool IsLagErrorDefined { get; set; }

        /// <summary>
        /// Curve download layout (SD-410): identifier 0x8000 (CONTROLPARAMETERS), length in words
        /// including these two header words, then the six values of the curve header as
        /// little-endian floats in header order: SpeedP, SpeedI, Inertia, PositionP, PositionD,
        /// LagError.
        /// </summary>
        public byte[] GetBytes()
        {
            float[] values = { SpeedP, SpeedI, Inertia, PositionP, PositionD, LagError };
            byte[] result = new byte[4 + values.Length * 4];
            BitConverter.GetBytes((ushort)0x8000).CopyTo(result, 0);
            BitConverter.GetBytes((ushort)(result.Length / 2)).CopyTo(result, 2);
            for (int i = 0; i < values.Length; i++)
            {
                BitConverter.GetBytes(values[i]).CopyTo(result, 4 + i * 4);
            }
            return result;
        }
    }
}

/*
 * Declares a disposable source of guide position and velocity that is started, paused and stopped,
 * and that pushes updates to registered position and velocity handlers. It lists the drives it
 * targets and is configured by source and shift, plus optional external encoder or encoder
 * simulation settings. The delegates carry position both in degrees and as a raw uint, and
 * velocity as a float.
 */
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{


    public delegate void PositionUpdatedEventHandler(
        object sender,
        double positionDeg,
        uint positionRaw);


    public delegate void VelocityUpdatedEventHandler(
        object sender,
        float velocityRps);


    public interface IGuideValueProvider : IDisposable
    {
        #region Properties
        uint PositionRaw { get; }
        double PositionDeg { get; }

        double Velocity { get; }

        double CycleTime_us { get; }
        GuideValueProviderState State { get; }
        #endregion


        #region Methods
        /// <summary>
        /// Start returns a bool, so it can report that it did not start; Stop returns nothing.
        /// </summary>
        bool Start();
        void Stop();
        #endregion

        bool Pause { get; set; }

        bool DirectTransmission { get; }

        /// <summary>
        /// Bus support can be queried by bus type alone or for a specific bus instance.
        /// </summary>
        bool SupportsBusType(enumBusType busType);
        bool SupportsBus(IDeviceBus bus);

        #region Events
        void RegisterPositionEventHandler(PositionUpdatedEventHandler handler);
        void UnregisterPositionEventHandler(PositionUpdatedEventHandler handler);

        void RegisterVelocityEventHandler(VelocityUpdatedEventHandler handler);
        void UnregisterVelocityEventHandler(VelocityUpdatedEventHandler handler);
        #endregion

        IEnumerable<Dorrevia.Toolbox.BusinessLogic.DeviceImplementation.DriveDevice> TargetDrives { get; set;}


        #region Configuration
        GuideValueSourceType Source { get; set; }
        byte Shift { get; set; }

        bool ExternalEncoderIsSupported { get;  }
        ExternalEncoderSettings ExternalEncoderSettings { get; }

        bool EncoderSimulationIsSupported { get; }
        DeviceEncoderSimulationSettings EncoderSimulationSettings { get; }
        
        #endregion
    }
}

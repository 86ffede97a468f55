using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CANopen;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.Util;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders {
    /// <summary>
    /// This is a wrapper for the EBox class.
    /// </summary>
    public class EBoxGuideValueProvider : IGuideValueProvider, IDisposable {
        /// <summary>The target drives.</summary>
        private static IEnumerable<DriveDevice> empty = new DriveDevice[0];

        /// <summary>The position event delegate (for non interface methodology).</summary>
        private PositionUpdatedEventHandler positionUpdated;

        /// <summary>The velocity event delegate (for non interface methodology).</summary>
        private VelocityUpdatedEventHandler velocityUpdated;

        #region IGuideValueProvider Members

        /// <summary>Gets the associated device.</summary>
        /// <value>The device associated with this encoder.</value>
        public EBoxDevice Device { get; private set; }

        /// <summary>Gets or sets the position.</summary>
        /// <value>The position.</value>
        public uint PositionRaw {
            // Every member that is not backed by a field throws NotImplementedException, so
            // callers must not read or write any of them on this provider.
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>Gets or sets the position in degrees.</summary>
        /// <value>The position in degrees.</value>
        public double PositionDeg {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>Gets the relative velocity.</summary>
        /// <value>The relative velocity.</value>
        public double Velocity {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Gets the encoder cycle time in microseconds.</summary>
        /// <value>The cycle time.</value>
        public double CycleTime_us {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Starts this instance.</summary>
        /// <returns>True when the start was successful, else false.</returns>
        public bool Start() {
            throw new NotImplementedException();
        }

        /// <summary>Stops this instance.</summary>
        public void Stop() {
            throw new NotImplementedException();
        }

        /// <summary>Gets or sets a value indicating whether this instance is paused.</summary>
        /// <value><c>true</c> if paused; otherwise, <c>false</c> .</value>
        public bool Pause {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>Gets the state.</summary>
        /// <value>The state.</value>
        public GuideValueProviderState State {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Gets a value indicating whether direct transmission is enabled (i.e., is this provider sending guidevalues).</summary>
        /// <value><c>true</c> if is on-line; otherwise, <c>false</c> .</value>
        public bool DirectTransmission {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Supports this bus type? Not implemented.</summary>
        /// <param name="busType">Type of the bus.</param>
        public bool SupportsBusType(enumBusType busType) {
            throw new NotImplementedException();
        }

        /// <summary>Supports this bus? Not implemented.</summary>
        /// <param name="bus">The bus.</param>
        public bool SupportsBus(IDeviceBus bus) {
            throw new NotImplementedException();
        }

        /// <summary>Gets the target drives; setting them has no effect.</summary>
        /// <value>The target drives.</value>
        public IEnumerable<DriveDevice> TargetDrives {
            // The same shared empty array is returned every time, whatever was assigned, so
            // callers always see zero target drives.
            get { return empty; }
            // Assignments are discarded on purpose; the getter keeps returning the empty array.
            set { }
        }

        /// <summary>Occurs when a position value is updated by the provider.</summary>
        public event PositionUpdatedEventHandler PositionUpdated {
            // Synchronized locks on this instance, so adding and removing handlers through the
            // event cannot interleave. The Register and Unregister methods below take no lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { positionUpdated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { positionUpdated -= value; }
        }

        /// <summary>Occurs when velocity is updated by the provider.</summary>
        public event VelocityUpdatedEventHandler VelocityUpdated {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { velocityUpdated += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { velocityUpdated -= value; }
        }

        /// <summary>Register a handler for the <see cref="PositionUpdated" /> event.</summary>
        /// <param name="handler">The handler.</param>
        public void RegisterPositionEventHandler(PositionUpdatedEventHandler handler) {
            // This bypasses the synchronized accessor, so it is not serialized against a
            // concurrent add or remove through the event.
            positionUpdated += handler;
        }

        /// <summary>Unregister a handler for the <see cref="PositionUpdated" /> event.</summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterPositionEventHandler(PositionUpdatedEventHandler handler) {
            positionUpdated -= handler;
        }

        /// <summary>Register a handler for the <see cref="VelocityUpdated" /> event.</summary>
        /// <param name="handler">The handler.</param>
        public void RegisterVelocityEventHandler(VelocityUpdatedEventHandler handler) {
            velocityUpdated += handler;
        }

        /// <summary>Unregister a handler for the <see cref="VelocityUpdated" /> event.</summary>
        /// <param name="handler">The handler.</param>
        public void UnregisterVelocityEventHandler(VelocityUpdatedEventHandler handler) {
            velocityUpdated -= handler;
        }

        /// <summary>Gets or sets the guide value source.</summary>
        /// <value>The guide value source.</value>
        public GuideValueSourceType Source {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>Gets or sets the resolution shift. A postive value results in a division, a negative one results in multiplication.</summary>
        public byte Shift {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>Gets a value indicating whether using an external encoder is supported.</summary>
        public bool ExternalEncoderIsSupported {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Gets the external encoder settings.</summary>
        public ExternalEncoderSettings ExternalEncoderSettings {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Gets a value indicating whether using the encoder simulator is supported.</summary>
        public bool EncoderSimulationIsSupported {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Gets the encoder simulator settings.</summary>
        public DeviceEncoderSimulationSettings EncoderSimulationSettings {
            get { throw new NotImplementedException(); }
        }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose() {
            // Dispose throws as well, so a using block or an explicit Dispose call on this
            // provider ends in an exception.
            throw new NotImplementedException();
        }

        #endregion
    }
}

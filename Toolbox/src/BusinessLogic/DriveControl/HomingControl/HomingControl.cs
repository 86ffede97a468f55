/*
 * Keeps at most one homing controller per drive control in a static registry guarded by a lock,
 * and lets callers select a homing method and start homing. GetHomingControl creates the instance
 * on first request, together with its HomingConfiguration, and refreshes the list of available
 * methods on every call. The homing method is read and written through that configuration, while
 * StartOrContinueHoming sets the start bit of the control word directly over a PDO. Dispose
 * removes the instance from the registry and disposes its configuration.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.HomingControl
{
    public class HomingControl : IDisposable
    {
        /// <summary>
        /// Guards currentControls; every access to the dictionary in this class takes this lock.
        /// </summary>
        private static object staticSyncLock = new object();
        private static Dictionary<DriveControlDs402, HomingControl> currentControls = new Dictionary<DriveControlDs402, HomingControl>();
        private DriveControlDs402 m_driveControl;

        /// <summary>
        /// Private, so instances are created only by GetHomingControl and stay unique per drive
        /// control.
        /// </summary>
        private HomingControl(DriveControlDs402 driveControl)
        {
            this.m_driveControl = driveControl;
            this.HomingConfiguration = new HomingConfiguration(driveControl);
        }

        public static bool IsHomingControlInitialized(DriveControlDs402 control)
        {
            lock (staticSyncLock)
            {
                return currentControls.ContainsKey(control);
            }
        }

        public static HomingControl GetHomingControl(DriveControlDs402 driveControl)
        {
            lock (staticSyncLock)
            {
                if (!currentControls.ContainsKey(driveControl))
                {
                    // Disposing an instance removes it from this registry, so a later call
                    // for the same control creates a new instance.
                    currentControls.Add(driveControl, new HomingControl(driveControl));
                }
                var control = currentControls[driveControl];
                // Reassigned on every call, not only on creation, so the list is rebuilt from the
                // control's current device.
                control.AllHomingMethods = HomingMethod.HomingMethods.AllHomingMethods(driveControl.Device);
                return control;
            }
        }

        public DriveControlDs402 DriveControl
        {
            get { return this.m_driveControl; }
        }
        public DriveDevice Device
        {
            get { return this.m_driveControl.Device; }
        }

        public HomingConfiguration HomingConfiguration { get; private set; }

        public HomingMethod CurrentHomingMethod
        {
            get
            {
                return this.HomingConfiguration.CurrentHomingMethod;
            }
            set
            {
                this.HomingConfiguration.CurrentHomingMethod = value;
            }
        }
        public IEnumerable<HomingMethod> AllHomingMethods { get; private set; }

        public void StartOrContinueHoming()
        {
            // In DS402 homing mode, bit 4 of the control word starts homing on a rising edge.
            var cw = this.m_driveControl.CurrentControlWord;
            IWord word = cw;
            // If bit 4 is already set, it is cleared and sent first, so the second PDO produces a
            // new 0-to-1 transition.
            if (cw[4] == true)
            {
                word[4] = false;
                Message msg = word.ToMessage();
                this.Device.SendPdo(msg);
                // The 200 ms pause keeps the cleared word apart from the set word that follows,
                // and it blocks the calling thread.
                System.Threading.Thread.Sleep(200);
            }
            word[4] = true;
            this.Device.SendPdo(word.ToMessage());
        }

        #region "Disposable"
        public void Dispose()
        {
            lock (staticSyncLock)
            {
                HomingControl registered;
                // The entry is removed only if it is this instance, so disposing a stale instance
                // does not unregister a newer one for the same control.
                if (this.m_driveControl != null
                    && currentControls.TryGetValue(this.m_driveControl, out registered)
                    && registered == this)
                {
                    currentControls.Remove(this.m_driveControl);
                }
            }
            // Disposing the configuration detaches its device listeners and its NMT state handler.
            this.HomingConfiguration.Dispose();
            this.HomingConfiguration = null;
            this.m_driveControl = null;
        }
        #endregion "Disposable"
    }
}

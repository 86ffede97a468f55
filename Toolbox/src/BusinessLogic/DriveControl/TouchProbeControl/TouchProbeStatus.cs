/*
 * Watches a drive's digital input status word and, when one of two input bits changes, fetches the
 * touch probe positions, timestamps and counters and passes each new value to its own event. A
 * timer calls InputStatusPolling, which asks the device to read object 0x2006 while the device is
 * online and polling is not paused. Values reported for the registered multiplexers arrive at
 * OnValueUpdated, which queues them to the thread pool. The status word goes to
 * OnInputStatusUpdated, which compares bits 9 and 10 with the previous word and, on a change,
 * requests all twelve probe objects, whose values return the same way and raise the matching
 * events. Start, Stop and Pause drive the timer and the state, and Dispose unregisters the
 * listeners, clears the device under the status lock and disposes the timer.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System;
using System.Threading;
using System.Collections;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    #region class TouchProbeState

    public class TouchProbeStatus : IOdeValueChangedEventListener
    {
        #region Construction and member variables

        /// <summary>
        /// This is the default gap between status reads; Start uses 600 ms instead on a POWERLINK
        /// bus with cyclic communication.
        /// </summary>
        private const int POLLING_INTERVALL_MS = 300;

        /// <summary>
        /// The timer is created in the constructor without a due time, so no poll runs until Start
        /// calls Change.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Read and written only under m_stateLock; Pause moves it between started and paused,
        /// while Start and Stop set it directly.
        /// </summary>
        private TouchProbeState m_state;

        private DriveDevice m_device;

        /// <summary>
        /// Guards only Dispose and its disposed flag.
        /// </summary>
        private object m_syncLock = new object();

        /// <summary>
        /// Separate locks let status handling and each kind of event proceed independently.
        /// m_InputStatusLock covers m_status and the m_device check in OnInputStatusUpdated, and
        /// the other three serialize the position, timestamp and counter events of both probes.
        /// </summary>
        private object m_stateLock = new object();
        private object m_InputStatusLock = new object();
        private object m_touchProbePositionLock = new object();
        private object m_touchProbeTimestampLock = new object();
        private object m_touchProbeCounterLock = new object();



        /// <summary>
        /// Object 0x2006 holds the input status word that the timer polls.
        /// </summary>
        private ODMultiplexer inputStatusMux = new ODMultiplexer(0x2006);

        /// <summary>
        /// These are the positions of the four probe edges in the order probe 1 positive, probe 1
        /// negative, probe 2 positive, probe 2 negative; the timestamp and counter groups below
        /// follow the same order.
        /// </summary>
        private ODMultiplexer touchProbe1PositiveEdgePositionMux = new ODMultiplexer(0x60BA);
        private ODMultiplexer touchProbe1NegativeEdgePositionMux = new ODMultiplexer(0x60BB);
        private ODMultiplexer touchProbe2PositiveEdgePositionMux = new ODMultiplexer(0x60BC);
        private ODMultiplexer touchProbe2NegativeEdgePositionMux = new ODMultiplexer(0x60BD);

        private ODMultiplexer touchProbe1PositiveEdgeTimestampMux = new ODMultiplexer(0x60D1);
        private ODMultiplexer touchProbe1NegativeEdgeTimestampMux = new ODMultiplexer(0x60D2);
        private ODMultiplexer touchProbe2PositiveEdgeTimestampMux = new ODMultiplexer(0x60D3);
        private ODMultiplexer touchProbe2NegativeEdgeTimestampMux = new ODMultiplexer(0x60D4);

        private ODMultiplexer touchProbe1PositiveEdgeCounterMux = new ODMultiplexer(0x60D5);
        private ODMultiplexer touchProbe1NegativeEdgeCounterMux = new ODMultiplexer(0x60D6);
        private ODMultiplexer touchProbe2PositiveEdgeCounterMux = new ODMultiplexer(0x60D7);
        private ODMultiplexer touchProbe2NegativeEdgeCounterMux = new ODMultiplexer(0x60D8);

        // status array to store previous input status for triggering callback
        private bool[] m_status;

        /// <summary>
        /// These are bit positions in the status word whose changes trigger a probe read: 9 is
        /// 0x0200 and 10 is 0x0400.
        /// </summary>
        private readonly byte DIGITAL_INPUT_1_STATE = 9;
        private readonly byte DIGITAL_INPUT_2_STATE = 10;

        internal TouchProbeStatus(DriveDevice device)
        {
            m_device = device;
            // Starts all false, so the first status word with bit 9 or 10 set already counts as a
            // change.
            m_status = new bool[16];

            // Listeners are registered before the timer exists, and registration does not depend
            // on Start being called.
            this.RegisterEventHandlers();

            timer = new Timer(this.InputStatusPolling);
        }

        private void RegisterEventHandlers()
        {
            // The same object is registered for all thirteen multiplexers, and OnValueUpdated
            // tells them apart by e.Multiplexer.
            m_device.AddEventListener(this.inputStatusMux, this);

            // Generate events for changes in value for the multiplexers below
            m_device.AddEventListener(this.touchProbe1PositiveEdgePositionMux, this);
            m_device.AddEventListener(this.touchProbe1NegativeEdgePositionMux, this);
            m_device.AddEventListener(this.touchProbe2PositiveEdgePositionMux, this);
            m_device.AddEventListener(this.touchProbe2NegativeEdgePositionMux, this);

            m_device.AddEventListener(this.touchProbe1PositiveEdgeTimestampMux, this);
            m_device.AddEventListener(this.touchProbe1NegativeEdgeTimestampMux, this);
            m_device.AddEventListener(this.touchProbe2PositiveEdgeTimestampMux, this);
            m_device.AddEventListener(this.touchProbe2NegativeEdgeTimestampMux, this);

            m_device.AddEventListener(this.touchProbe1PositiveEdgeCounterMux, this);
            m_device.AddEventListener(this.touchProbe1NegativeEdgeCounterMux, this);
            m_device.AddEventListener(this.touchProbe2PositiveEdgeCounterMux, this);
            m_device.AddEventListener(this.touchProbe2NegativeEdgeCounterMux, this);
        }

        /// <summary>
        /// Removes the thirteen registrations made in RegisterEventHandlers; it uses m_device, so
        /// Dispose calls it before clearing that field.
        /// </summary>
        private void UnregisterEventHandlers()
        {
            m_device.RemoveEventListener(this.inputStatusMux, this);

            m_device.RemoveEventListener(this.touchProbe1PositiveEdgePositionMux, this);
            m_device.RemoveEventListener(this.touchProbe1NegativeEdgePositionMux, this);
            m_device.RemoveEventListener(this.touchProbe2PositiveEdgePositionMux, this);
            m_device.RemoveEventListener(this.touchProbe2NegativeEdgePositionMux, this);

            m_device.RemoveEventListener(this.touchProbe1PositiveEdgeTimestampMux, this);
            m_device.RemoveEventListener(this.touchProbe1NegativeEdgeTimestampMux, this);
            m_device.RemoveEventListener(this.touchProbe2PositiveEdgeTimestampMux, this);
            m_device.RemoveEventListener(this.touchProbe2NegativeEdgeTimestampMux, this);

            m_device.RemoveEventListener(this.touchProbe1PositiveEdgeCounterMux, this);
            m_device.RemoveEventListener(this.touchProbe1NegativeEdgeCounterMux, this);
            m_device.RemoveEventListener(this.touchProbe2PositiveEdgeCounterMux, this);
            m_device.RemoveEventListener(this.touchProbe2NegativeEdgeCounterMux, this);
        }

       
        // Callback method to get the input status from drive device
        private void InputStatusPolling(Object sender)
        {
            // The field is copied once, so a Dispose that clears m_device between the null test
            // and the read cannot cause a null dereference here.
            DriveDevice device = m_device;
            // Only the paused state skips the read here; a callback that runs while stopped, such
            // as the one Stop's timer change causes, still reads when the device is online.
            if (device == null || Pause)
                return;
            // Reads are requested only while DeviceManager reports the device online; otherwise
            // this tick does nothing.
            if (DeviceManager.Instance.DeviceOnlineState(device) == OnlineState.online)
            device.Read(inputStatusMux);
        }
        #endregion

        #region Methods

        #region TouchProbe control
        public bool Start()
        {
            // Start always returns true.
            int polling_intervall_ms = POLLING_INTERVALL_MS;

            // For POWERLINK, increase polling interval if cyclic comms used to avoid too many messages per cycle
            if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
                polling_intervall_ms = 600;

            lock (m_stateLock)
            {
                // A due time of 0 runs the first poll at once and then every interval; calling
                // Start again restarts the timer with the newly chosen interval.
                timer.Change(0, polling_intervall_ms);
                m_state = TouchProbeState.started;
            }

            return true;
        }

        public void Stop()
        {
            lock (m_stateLock)
            {
                // A due time of 0 with an infinite period runs the callback once more right away
                // and then ends the periodic polling.
                timer.Change(0, Timeout.Infinite);
                m_state = TouchProbeState.stopped;
            }
        }

        /// <summary>
        /// Setting Pause to true pauses a started poller and false resumes a paused one; the timer
        /// keeps running but status reads are skipped while paused.
        /// </summary>
        public bool Pause
        {
            get
            {
                lock (m_stateLock)
                {
                    return (m_state == TouchProbeState.paused);
                }
            }
            set
            {
                lock (m_stateLock)
                {
                    // Pause only moves between started and paused: setting true while stopped, or
                    // false while started, changes nothing.
                    if (value && m_state == TouchProbeState.started)
                    {
                        m_state = TouchProbeState.paused;
                    }
                    else if (!value && m_state == TouchProbeState.paused)
                    {
                        m_state = TouchProbeState.started;
                    }
                }
            }
        }

        public TouchProbeState State
        {
            get
            {
                lock (m_stateLock)
                {
                    return m_state;
                }
            }
        }
        #endregion

        #region Disposal

        private bool disposed = false;

        /// <summary>
        /// The timer may still be running a callback when m_device is set to null, so late polls
        /// and status updates check for a null device and do nothing.
        /// </summary>
        public void Dispose()
        {
            lock (m_syncLock)
            {
                if (!disposed)
                {
                    UnregisterEventHandlers();

                    // Taking m_InputStatusLock waits for any OnInputStatusUpdated in progress, so
                    // that method issues no probe reads once m_device is cleared.
                    lock (m_InputStatusLock)
                    {
                        m_device = null;
                    }
                    timer.Dispose();
                }

                // The flag is set on every call, so the second and later calls skip the teardown.
                disposed = true;
            }
        }
        #endregion

        #endregion

        #region Event registration, handling, and firing

        /// <summary>
        /// Position events carry ScaledValue converted to double, while the timestamp events
        /// (UInt32) and counter events (UInt16) below carry the raw Value.
        /// </summary>
        public delegate void TouchProbe1PositiveEdgePositionUpdatedEventHandler(object sender, double position);
        public event TouchProbe1PositiveEdgePositionUpdatedEventHandler TouchProbe1PositiveEdgePositionUpdated;

        public delegate void TouchProbe1NegativeEdgePositionUpdatedEventHandler(object sender, double position);
        public event TouchProbe1NegativeEdgePositionUpdatedEventHandler TouchProbe1NegativeEdgePositionUpdated;

        public delegate void TouchProbe2PositiveEdgePositionUpdatedEventHandler(object sender, double position);
        public event TouchProbe2PositiveEdgePositionUpdatedEventHandler TouchProbe2PositiveEdgePositionUpdated;

        public delegate void TouchProbe2NegativeEdgePositionUpdatedEventHandler(object sender, double position);
        public event TouchProbe2NegativeEdgePositionUpdatedEventHandler TouchProbe2NegativeEdgePositionUpdated;


        public delegate void TouchProbe1PositiveEdgeTimestampUpdatedEventHandler(object sender, UInt32 timestamp);
        public event TouchProbe1PositiveEdgeTimestampUpdatedEventHandler TouchProbe1PositiveEdgeTimestampUpdated;

        public delegate void TouchProbe1NegativeEdgeTimestampUpdatedEventHandler(object sender, UInt32 timestamp);
        public event TouchProbe1NegativeEdgeTimestampUpdatedEventHandler TouchProbe1NegativeEdgeTimestampUpdated;

        public delegate void TouchProbe2PositiveEdgeTimestampUpdatedEventHandler(object sender, UInt32 timestamp);
        public event TouchProbe2PositiveEdgeTimestampUpdatedEventHandler TouchProbe2PositiveEdgeTimestampUpdated;

        public delegate void TouchProbe2NegativeEdgeTimestampUpdatedEventHandler(object sender, UInt32 timestamp);
        public event TouchProbe2NegativeEdgeTimestampUpdatedEventHandler TouchProbe2NegativeEdgeTimestampUpdated;


        public delegate void TouchProbe1PositiveEdgeCounterUpdatedEventHandler(object sender, UInt16 counter);
        public event TouchProbe1PositiveEdgeCounterUpdatedEventHandler TouchProbe1PositiveEdgeCounterUpdated;

        public delegate void TouchProbe1NegativeEdgeCounterUpdatedEventHandler(object sender, UInt16 counter);
        public event TouchProbe1NegativeEdgeCounterUpdatedEventHandler TouchProbe1NegativeEdgeCounterUpdated;

        public delegate void TouchProbe2PositiveEdgeCounterUpdatedEventHandler(object sender, UInt16 counter);
        public event TouchProbe2PositiveEdgeCounterUpdatedEventHandler TouchProbe2PositiveEdgeCounterUpdated;

        public delegate void TouchProbe2NegativeEdgeCounterUpdatedEventHandler(object sender, UInt16 counter);
        public event TouchProbe2NegativeEdgeCounterUpdatedEventHandler TouchProbe2NegativeEdgeCounterUpdated;


        //
        // Value handling
        //
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            // The first chain handles the status word and probe 1; the probe 2 chain below starts
            // with a separate if, so every value is checked against both chains.
            if (e.Multiplexer == inputStatusMux)
            {
                // Work is queued to the thread pool so the notifying thread returns at once;
                // queued items can run in any order, so events may be raised in a different order
                // from the one the device reported. The lambda keeps e, and the as cast expects
                // ODEventArgs<UInt16> for this multiplexer.
                ThreadPool.QueueUserWorkItem(o => OnInputStatusUpdated((e as ODEventArgs<UInt16>).Value));
            }
            else if (e.Multiplexer == this.touchProbe1PositiveEdgePositionMux)
            {
                // Position values are taken from ScaledValue and converted to double before any
                // subscriber sees them.
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe1PositiveEdgePositionUpdated(Convert.ToDouble((e as ODEventArgs<Int32>).ScaledValue)));
            }
            else if (e.Multiplexer == this.touchProbe1NegativeEdgePositionMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe1NegativeEdgePositionUpdated(Convert.ToDouble((e as ODEventArgs<Int32>).ScaledValue)));
            }
            else if (e.Multiplexer == this.touchProbe1PositiveEdgeTimestampMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe1PositiveEdgeTimestampUpdated((e as ODEventArgs<UInt32>).Value));
            }
            else if (e.Multiplexer == this.touchProbe1NegativeEdgeTimestampMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe1NegativeEdgeTimestampUpdated((e as ODEventArgs<UInt32>).Value));
            }
            else if (e.Multiplexer == this.touchProbe1PositiveEdgeCounterMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe1PositiveEdgeCounterUpdated((e as ODEventArgs<UInt16>).Value));
            }
            else if (e.Multiplexer == this.touchProbe1NegativeEdgeCounterMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe1NegativeEdgeCounterUpdated((e as ODEventArgs<UInt16>).Value));
            }
            if (e.Multiplexer == this.touchProbe2PositiveEdgePositionMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe2PositiveEdgePositionUpdated(Convert.ToDouble((e as ODEventArgs<Int32>).ScaledValue)));
            }
            else if (e.Multiplexer == this.touchProbe2NegativeEdgePositionMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe2NegativeEdgePositionUpdated(Convert.ToDouble((e as ODEventArgs<Int32>).ScaledValue)));
            }
            else if (e.Multiplexer == this.touchProbe2PositiveEdgeTimestampMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe2PositiveEdgeTimestampUpdated((e as ODEventArgs<UInt32>).Value));
            }
            else if (e.Multiplexer == this.touchProbe2NegativeEdgeTimestampMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe2NegativeEdgeTimestampUpdated((e as ODEventArgs<UInt32>).Value));
            }
            else if (e.Multiplexer == this.touchProbe2PositiveEdgeCounterMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe2PositiveEdgeCounterUpdated((e as ODEventArgs<UInt16>).Value));
            }
            else if (e.Multiplexer == this.touchProbe2NegativeEdgeCounterMux)
            {
                ThreadPool.QueueUserWorkItem(o => OnTouchProbe2NegativeEdgeCounterUpdated((e as ODEventArgs<UInt16>).Value));
            }
        }

        protected void OnTouchProbe1PositiveEdgePositionUpdated(double position)
        {
            // All four position events share this lock, so position handlers of both probes run
            // one at a time and a slow subscriber delays the others.
            lock (m_touchProbePositionLock)
            {
                // Only execute if callback registered for notification
                TouchProbe1PositiveEdgePositionUpdatedEventHandler h = TouchProbe1PositiveEdgePositionUpdated;
                // The delegate is copied to h first, so an unsubscribe between the null test and
                // the call cannot leave a null delegate to invoke.
                if (h == null)
                    return;

                h(this, position);
            }
        }

        private void OnTouchProbe1NegativeEdgePositionUpdated(double position)
        {
            lock (m_touchProbePositionLock)
            {
                TouchProbe1NegativeEdgePositionUpdatedEventHandler h = TouchProbe1NegativeEdgePositionUpdated;
                if (h == null)
                    return;

                h(this, position);
            }
        }

        /// <summary>
        /// Timestamp events of both probes share m_touchProbeTimestampLock in the same way the
        /// position events share theirs.
        /// </summary>
        private void OnTouchProbe1PositiveEdgeTimestampUpdated(UInt32 timestamp)
        {
            lock (m_touchProbeTimestampLock)
            {
                TouchProbe1PositiveEdgeTimestampUpdatedEventHandler h = TouchProbe1PositiveEdgeTimestampUpdated;
                if (h == null)
                    return;

                h(this, timestamp);
            }
        }

        private void OnTouchProbe1NegativeEdgeTimestampUpdated(UInt32 timestamp)
        {
            lock (m_touchProbeTimestampLock)
            {
                TouchProbe1NegativeEdgeTimestampUpdatedEventHandler h = TouchProbe1NegativeEdgeTimestampUpdated;
                if (h == null)
                    return;

                h(this, timestamp);
            }
        }


        /// <summary>
        /// Counter events of both probes share m_touchProbeCounterLock, so counter handlers also
        /// run one at a time.
        /// </summary>
        private void OnTouchProbe1PositiveEdgeCounterUpdated(UInt16 counter)
        {
            lock (m_touchProbeCounterLock)
            {
                TouchProbe1PositiveEdgeCounterUpdatedEventHandler h = TouchProbe1PositiveEdgeCounterUpdated;
                if (h == null)
                    return;

                h(this, counter);
            }
        }

        private void OnTouchProbe1NegativeEdgeCounterUpdated(UInt16 counter)
        {
            lock (m_touchProbeCounterLock)
            {
                TouchProbe1NegativeEdgeCounterUpdatedEventHandler h = TouchProbe1NegativeEdgeCounterUpdated;
                if (h == null)
                    return;

                h(this, counter);
            }
        }

        protected void OnTouchProbe2PositiveEdgePositionUpdated(double position)
        {
            lock (m_touchProbePositionLock)
            {
                // Only execute if callback registered for notification
                TouchProbe2PositiveEdgePositionUpdatedEventHandler h = TouchProbe2PositiveEdgePositionUpdated;
                if (h == null)
                    return;

                h(this, position);
            }
        }

        private void OnTouchProbe2NegativeEdgePositionUpdated(double position)
        {
            lock (m_touchProbePositionLock)
            {
                TouchProbe2NegativeEdgePositionUpdatedEventHandler h = TouchProbe2NegativeEdgePositionUpdated;
                if (h == null)
                    return;

                h(this, position);
            }
        }

        private void OnTouchProbe2PositiveEdgeTimestampUpdated(UInt32 timestamp)
        {
            lock (m_touchProbeTimestampLock)
            {
                TouchProbe2PositiveEdgeTimestampUpdatedEventHandler h = TouchProbe2PositiveEdgeTimestampUpdated;
                if (h == null)
                    return;

                h(this, timestamp);
            }
        }

        private void OnTouchProbe2NegativeEdgeTimestampUpdated(UInt32 timestamp)
        {
            lock (m_touchProbeTimestampLock)
            {
                TouchProbe2NegativeEdgeTimestampUpdatedEventHandler h = TouchProbe2NegativeEdgeTimestampUpdated;
                if (h == null)
                    return;

                h(this, timestamp);
            }
        }


        private void OnTouchProbe2PositiveEdgeCounterUpdated(UInt16 counter)
        {
            lock (m_touchProbeCounterLock)
            {
                TouchProbe2PositiveEdgeCounterUpdatedEventHandler h = TouchProbe2PositiveEdgeCounterUpdated;
                if (h == null)
                    return;

                h(this, counter);
            }
        }

        private void OnTouchProbe2NegativeEdgeCounterUpdated(UInt16 counter)
        {
            lock (m_touchProbeCounterLock)
            {
                TouchProbe2NegativeEdgeCounterUpdatedEventHandler h = TouchProbe2NegativeEdgeCounterUpdated;
                if (h == null)
                    return;

                h(this, counter);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread for each status word received, with m_InputStatusLock
        /// keeping calls from overlapping.
        /// </summary>
        private void OnInputStatusUpdated(ushort status)
        {
            lock (m_InputStatusLock)
            {
                // Once Dispose has cleared m_device under this lock, a late status word is ignored
                // and m_status keeps its last value.
                if (m_device == null)
                    return;
                // The test below is true exactly when bit 9 or bit 10 differs from the previous
                // word; for example 0x0200 after 0x0000 flips bit 9 and triggers the reads, while
                // 0x0001 after 0x0000 does not.
                bool[] changedState = ConvertToBitArray(status);
                // If a digital input state changes, read the touch probe positions, timestamps and counters
                if ((m_status[DIGITAL_INPUT_1_STATE] == false && changedState[DIGITAL_INPUT_1_STATE] == true ||
                    m_status[DIGITAL_INPUT_1_STATE] == true && changedState[DIGITAL_INPUT_1_STATE] == false ||
                    m_status[DIGITAL_INPUT_2_STATE] == false && changedState[DIGITAL_INPUT_2_STATE] == true ||
                    m_status[DIGITAL_INPUT_2_STATE] == true && changedState[DIGITAL_INPUT_2_STATE] == false))
                {
                    // All twelve objects are requested whichever input changed; their values
                    // return through OnValueUpdated and raise the matching events.
                    m_device.Read(touchProbe1PositiveEdgePositionMux);
                    m_device.Read(touchProbe1PositiveEdgeTimestampMux);
                    m_device.Read(touchProbe1PositiveEdgeCounterMux);

                    m_device.Read(touchProbe1NegativeEdgePositionMux);
                    m_device.Read(touchProbe1NegativeEdgeTimestampMux);
                    m_device.Read(touchProbe1NegativeEdgeCounterMux);

                    m_device.Read(touchProbe2PositiveEdgePositionMux);
                    m_device.Read(touchProbe2PositiveEdgeTimestampMux);
                    m_device.Read(touchProbe2PositiveEdgeCounterMux);

                    m_device.Read(touchProbe2NegativeEdgePositionMux);
                    m_device.Read(touchProbe2NegativeEdgeTimestampMux);
                    m_device.Read(touchProbe2NegativeEdgeCounterMux);
                }

                // The new word replaces m_status on every call, changed or not, so the next
                // comparison is always against the latest word.
                m_status = changedState;
            }
        }

        /// <summary>
        /// Same unpacking as in TouchProbeControl: 16 bools with index 0 as the least significant
        /// bit of the first byte.
        /// </summary>
        private bool[] ConvertToBitArray(ushort status)
        {
            BitArray array = new BitArray(BitConverter.GetBytes(status));
            bool[] bits = new bool[16];
            array.CopyTo(bits, 0);
            return bits;
        }

        #endregion
    }

    #endregion
}

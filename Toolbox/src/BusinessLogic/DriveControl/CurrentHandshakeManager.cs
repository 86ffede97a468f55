using System;
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.Util;
using System.Threading;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    public class DriveControlHandshakeEventArgs : EventArgs
    {
        /// <summary>
        /// The associated DriveControlDs402.
        /// </summary>
        public DriveControlDs402 DriveControl { get; private set; }

        /// <summary>
        /// The transaction ID of the last PDO received from the DriveControlDs402's Device.
        /// </summary>
        public uint TxTransactionId { get; private set; }

        /// <summary>
        /// The transaction ID of the last PDO acknowledged by the DriveControlDs402.
        /// </summary>
        public uint RxTransactionId { get; private set; }

        public DriveControlHandshakeEventArgs(DriveControlDs402 driveControl, uint txTransactionId, uint rxTransactionId)
            : base()
        {
            this.DriveControl = driveControl;
            this.TxTransactionId = txTransactionId;
            this.RxTransactionId = rxTransactionId;
        }
    }

    /// <summary>
    /// Dedicated handler for a specific DriveControlDs402-object for handshake events.
    /// </summary>
    public class DriveControlHandshakeHandler
    {
        /// <summary>
        /// The buffer size for storing timestamps.
        /// </summary>
        private const int BUFFER_SIZE = 16;

        /// <summary>
        /// Delegate for handshake events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void DriveControlHandshakeEventHandler(object sender, DriveControlHandshakeEventArgs e);

        /// <summary>
        /// Fired when a transaction has been acknowledged by the device.
        /// </summary>
        public event DriveControlHandshakeEventHandler TransactionAcknowledged;

        /// <summary>
        /// Fired when a transaction has been initiated by the application.
        /// </summary>
        public event DriveControlHandshakeEventHandler TransactionInitiated;

        /// <summary>
        /// The Id used for the transmitted PDO.
        /// </summary>
        public uint TxTransactionId { get { return m_internalHandler.TxTransactionId; } }

        /// <summary>
        /// The Id used for the received PDO.
        /// </summary>
        public uint RxTransactionId { get { return m_internalHandler.RxTransactionId; } }

        /// <summary>
        /// The maximum id
        /// </summary>
        public uint MaxTransactionId { get { return m_internalHandler.MaxTransactionId; } }

        /// <summary>
        /// The full buffered list of transmitted Ids.
        /// </summary>
        public List<uint> TxIds { get { return m_internalHandler.TxIds; } }

        /// <summary>
        /// The full buffered list of received Ids.
        /// </summary>
        public List<uint> RxIds { get { return m_internalHandler.RxIds; } }

        /// <summary>
        /// This is true whenever the newest sent and received IDs are equal, which also includes
        /// both buffers being empty (0 == 0).
        /// </summary>
        public bool RxTxSync { get { return TxTransactionId == RxTransactionId; } }

        /// <summary>
        /// Gets whether or not a certain Id was acknowledged by the device within the buffer.
        /// Do note that this maybe incorrect but a best-bet guess given large transactions.
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public bool WasAcknowledged(uint msgId)
        {
            // Only the values 0 to 2 ever occur, so once a few sends are buffered, almost any
            // valid ID will be found. This looks in the received buffer.
            return RxIds.Contains(msgId);
        }

        /// <summary>
        /// A local lock for maintaining handler synchronization.
        /// </summary>
        private static object staticSyncLock = new object();
        
        /// <summary>
        /// The local and static repository of the current DriveControlHandshakeHandler
        /// objects.
        /// </summary>
        private static Dictionary<DriveControlDs402, DriveControlHandshakeHandler> currentHandlers = new Dictionary<DriveControlDs402, DriveControlHandshakeHandler>();

        /// <summary>
        /// Gets the DriveControlHandshakeHandler for the
        /// specified DriveControlDs402.
        /// </summary>
        /// <param name="driveControl"></param>
        /// <returns></returns>
        public static DriveControlHandshakeHandler GetHandler(DriveControlDs402 driveControl)
        {
            // The lock keeps two threads from each creating a handler for the same drive control.
            // Exactly one handler exists per instance, and entries are never removed.
            lock (staticSyncLock)
            {
                // If the handler for this driveControl isn't created yet...
                if (!currentHandlers.ContainsKey(driveControl))
                {
                    // Creates the handler within this lock.
                    var h = new DriveControlHandshakeHandler(driveControl);
                    currentHandlers.Add(driveControl, h);
                }

                // The same handler is returned on every later call, so event subscriptions made
                // through it persist for the life of the process.
                return currentHandlers[driveControl];
            }
        }

        /// <summary>
        /// Internally-implemented logic.
        /// </summary>
        private HandshakeHandlerInternal m_internalHandler;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="driveControl"></param>
        private DriveControlHandshakeHandler(DriveControlDs402 driveControl)
        {
            // The internal handler always has the 510 variant chosen by CreateHandler. The wrapper
            // only forwards the two callbacks to its own events.
            m_internalHandler = HandshakeHandlerInternal.CreateHandler(driveControl, Handler_TransactionInitiated, Handler_TransactionAcknowledged);
        }

        /// <summary>
        /// Event callback.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handler_TransactionAcknowledged(object sender, DriveControlHandshakeEventArgs e)
        {
            // The event is copied into no local before the null check. A subscriber removed
            // between the check and the call could leave a null delegate being invoked.
            if (TransactionAcknowledged != null)
            {
                TransactionAcknowledged(sender, e);
            }
        }

        /// <summary>
        /// Event callback.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Handler_TransactionInitiated(object sender, DriveControlHandshakeEventArgs e)
        {
            if (TransactionInitiated != null)
            {
                TransactionInitiated(sender, e);
            }
        }

        internal void OnSendPdo()
        {
            this.m_internalHandler.OnSendPdo();
        }

        /// <summary>
        /// Dedicated handler class to each specific implementation of the DriveControlDs402.
        /// </summary>
        private abstract class HandshakeHandlerInternal
        {
            /// <summary>
            /// Internal handler for initialization.
            /// </summary>
            private DriveControlHandshakeEventHandler transactionInit;

            /// <summary>
            /// Internal handler for acknowledgement.
            /// </summary>
            private DriveControlHandshakeEventHandler transactionAck;

            /// <summary>
            /// The drive control device for this handler.
            /// </summary>
            public DriveControlDs402 DriveControl { get; private set; }

            /// <summary>
            /// The device for this handshake handling.
            /// </summary>
            public DriveDevice Device { get { return this.DriveControl.Device; } }

            /// <summary>
            /// The Id of the PDO transmitted from the Application.
            /// </summary>
            public abstract uint TxTransactionId { get; }

            /// <summary>
            /// The Id of the PDO transmitted from the Device.
            /// </summary>
            public abstract uint RxTransactionId { get; }

            /// <summary>
            /// The maximum transaction ID.
            /// </summary>
            public abstract uint MaxTransactionId { get; }

            /// <summary>
            /// The full list of Ids sent from the PDO.
            /// </summary>
            public abstract List<uint> TxIds { get; }

            /// <summary>
            /// The full list of Ids received from the PDO.
            /// </summary>
            public abstract List<uint> RxIds { get; }

            /// <summary>
            /// Occurs upon transmission of the PDO object.
            /// </summary>
            public abstract void OnSendPdo();

            protected HandshakeHandlerInternal(DriveControlDs402 driveControl, DriveControlHandshakeEventHandler transactionInit, DriveControlHandshakeEventHandler transactionAck)
            {
                this.DriveControl = driveControl;

                this.transactionInit = transactionInit;
                this.transactionAck = transactionAck;
            }

            public static HandshakeHandlerInternal CreateHandler(DriveControlDs402 driveControl, DriveControlHandshakeEventHandler transactionInit, DriveControlHandshakeEventHandler transactionAck)
            {
                // The handler is always the 510 variant; the dummy class is never created here.
                return new HandshakeHandler510(driveControl, transactionInit, transactionAck);
            }

            /// <summary>
            /// Handler tracking the transaction IDs exchanged through the PDO.
            /// </summary>
            private class HandshakeHandler510 : HandshakeHandlerInternal, IOdeValueChangedEventListener
            {
                /// <summary>
                /// The ID of the PDO communication parameter.
                /// </summary>
                private const ushort PDO_TX_ID_INDEX = 0x5041;

                /// <summary>
                /// The device-controlled TX ID.
                /// </summary>
                private CircularBuffer<byte> m_txTransactionBuffer;

                /// <summary>
                /// The device-uncontrolled RX ID.
                /// </summary>
                private CircularBuffer<byte> m_rxTransactionBuffer;

                public HandshakeHandler510(DriveControlDs402 driveControl, DriveControlHandshakeEventHandler transactionInit, DriveControlHandshakeEventHandler transactionAck)
                    : base(driveControl, transactionInit, transactionAck)
                {
                    // Both buffers hold at most BUFFER_SIZE entries. The true flags are passed to
                    // the shown CircularBuffer constructor.
                    m_txTransactionBuffer = new CircularBuffer<byte>(BUFFER_SIZE, true, true);
                    m_rxTransactionBuffer = new CircularBuffer<byte>(BUFFER_SIZE, true, true);

                    // Listen for PDO modification events here.
                    this.Device.AddEventListener(new ODMultiplexer(PDO_TX_ID_INDEX, 0), this);
                }

                public override List<uint> TxIds
                {
                    get
                    {
                        // The array is sized from the current count and filled by Peek. The result
                        // holds at most BUFFER_SIZE (16) recent IDs.
                        byte[] ids = new byte[m_txTransactionBuffer.Size];
                        m_txTransactionBuffer.Peek(ids);

                        return new List<uint>(ids.Select(b => (uint)b).ToList());
                    }
                }

                public override List<uint> RxIds
                {
                    get
                    {
                        byte[] ids = new byte[m_rxTransactionBuffer.Size];
                        m_rxTransactionBuffer.Peek(ids);

                        return new List<uint>(ids.Select(b => (uint)b).ToList());
                    }
                }

                /// <summary>
                /// An empty buffer reports 0, which is also a valid rolling ID after the first
                /// wrap. A 0 here therefore does not always mean nothing was sent.
                /// </summary>
                public override uint TxTransactionId { get { return m_txTransactionBuffer.Size == 0 ? 0u : m_txTransactionBuffer.Peek(); } }

                public override uint RxTransactionId { get { return m_rxTransactionBuffer.Size == 0 ? 0u : m_rxTransactionBuffer.Peek(); } }

                /// <summary>
                /// This is the byte range, not the cycle limit. IDs actually sent only take the
                /// values 0 to 2.
                /// </summary>
                public override uint MaxTransactionId { get { return 255; } }

                private bool blockRecursion = false;

                public override void OnSendPdo()
                {
                    // Guards against recursive calls.
                    if (blockRecursion)
                    {
                        return;
                    }
                    blockRecursion = true;
                    try
                    {

                    byte txId = 0;

                    if (this.m_txTransactionBuffer.Size == 0)
                    {
                        // First TX PDO should always be 1.
                        txId = 1;
                    }
                    else
                    {
                        // Peek returns the newest ID. Adding 1 and taking the result modulo 3
                        // keeps the sequence in 1, 2, 0, 1, ... after the first send. For example,
                        // a last ID of 2 gives (2+1)%3 = 0. The byte cast happens before the
                        // modulo, so a stored 255 would wrap to 0 first.
                        txId = (byte)(this.m_txTransactionBuffer.Peek() + 1);
                        txId %= 3;
                    }

                    // The new ID is written to the device before it goes into the buffer. Until
                    // Put runs, TxTransactionId still reports the previous ID.
                    this.DriveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(
                        new ODMultiplexer(0x5040),
                        txId
                    ));
                    this.m_txTransactionBuffer.Put(txId);

                    // Events are raised on a pool thread, so subscribers run after this method
                    // returns and on another thread. The IDs are read when the work item runs, not
                    // when it is queued, so they may already reflect later sends or replies.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        // Fire the init event
                        if (transactionInit != null)
                        {
                            transactionInit(this, new DriveControlHandshakeEventArgs(this.DriveControl, this.TxTransactionId, this.RxTransactionId));
                        }

                        StandardOutput.WriteLine(LoggingLevel.Verbose, "Initiating PDO transaction: Rx=[{0}], Tx=[{1}]", this.RxTransactionId, this.TxTransactionId);
                    });
                    }
                    finally
                    {
                    blockRecursion = false;
                    }
                }

                public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
                {
                    if (e.Multiplexer.Index == PDO_TX_ID_INDEX)
                    {
                        // The "as" cast gives null if the entry was not raised as a byte, so the
                        // next line assumes the PDO value is always typed as byte.
                        ODEventArgs<byte> val = e as ODEventArgs<byte>;
                        // An unchanged value is not treated as a new acknowledgement. Nothing is
                        // buffered and no ack event fires.
                        if (val.Value == val.OldValue)
                        {
                            return;
                        }

                        // Only the top two bits of the received byte carry the acknowledged ID.
                        // For example, 0x80 >> 6 gives 2, which matches the three values produced
                        // on the send side.
                        byte rxId = (byte)(val.Value >> 6);
                        this.m_rxTransactionBuffer.Put(rxId);

                        StandardOutput.WriteLine(LoggingLevel.Verbose, "Updated PDO ID: RxID=[{0}]", val.Value);

                        // The ack event is deferred to the thread pool like the init event. The
                        // IDs it carries are read when it runs, not when the reply arrived.
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            // Fire the ack event
                            if (transactionAck != null)
                            {
                                transactionAck(this, new DriveControlHandshakeEventArgs(this.DriveControl, this.TxTransactionId, this.RxTransactionId));
                                StandardOutput.WriteLine(LoggingLevel.Verbose, "Acknowledged PDO transaction: Rx=[{0}], Tx=[{1}]", this.RxTransactionId, this.TxTransactionId);
                            }
                        });
                    }
                }
            }

            /// <summary>
            /// A dummy implementation of the HandshakeHandlerInternal that does nothing.
            /// </summary>
            private class HandshakeHandlerDummy : HandshakeHandlerInternal
            {
                /// <summary>
                /// Standard constructor.
                /// </summary>
                /// <param name="driveControl"></param>
                public HandshakeHandlerDummy(DriveControlDs402 driveControl)
                    : base(driveControl, null, null)
                {
                }

                /// <summary>
                /// No real receiving action.  Return an empty list.
                /// </summary>
                public override List<uint> RxIds { get { return new List<uint>(); } }

                /// <summary>
                /// No sending actions.  Return an empty list.
                /// </summary>
                public override List<uint> TxIds { get { return new List<uint>(); } }

                /// <summary>
                /// No sending IDs.  Stub to 0.
                /// </summary>
                public override uint TxTransactionId { get { return 0; } }

                /// <summary>
                /// No receiving IDs.  Stub to 0.
                /// </summary>
                public override uint RxTransactionId { get { return 0; } }

                /// <summary>
                /// Does nothing because the PDO is never iterated or update.  Nothing to do here.
                /// </summary>
                public override void OnSendPdo() { }

                /// <summary>
                /// The dummy reports 0 for every ID and limit.
                /// </summary>
                public override uint MaxTransactionId
                {
                    get { return 0; }
                }
            }
        }
    }
}

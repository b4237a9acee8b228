using System;
using System.Collections.Generic;

namespace ValbeLia.GalvoTor.PublicInterface
{
    /// <summary>
    /// Class type to hold ipc client information.
    /// </summary>
    internal class ClientInformation
    {
        #region Properties

        /// <summary>
        /// Client identifying data.
        /// </summary>
        public ClientIdentifyingData ClientData { get; set; }

        /// <summary>
        /// Subscriptions to instrument broadcasts.
        /// </summary>
        public List<int> InstrumentSubscriptions { get; private set; }

        /// <summary>
        /// Client only supports the legacy command interface.
        /// </summary>
        public bool Legacy { get; set; }

        /// <summary>
        /// Client is currently "blocked" requesting data from instruments.
        /// </summary>
        public bool IsRequestingData { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of client info.
        /// </summary>
        /// <param name="clientId">Client's Id guid.</param>
        /// <param name="instrument">Instrument handle.</param>
        public ClientInformation(Guid clientId, int instrument)
        {
            ClientData = new ClientIdentifyingData(clientId);
            // A client always starts out subscribed to the instrument it first connected with.
            InstrumentSubscriptions = new List<int>();
            InstrumentSubscriptions.Add(instrument);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Add a device (instrument) to the client subscription list.
        /// </summary>
        /// <param name="instrument">Instrumet handle.</param>
        public void AddInstrument(int instrument)
        {
            // Guarded so that subscribing twice to one instrument leaves a single entry.
            if (!InstrumentSubscriptions.Contains(instrument))
            {
                InstrumentSubscriptions.Add(instrument);
            }
        }

        /// <summary>
        /// Gets the Client data.
        /// </summary>
        /// <returns>Client data.</returns>
        public ClientIdentifyingData GetClientData()
        {
            return ClientData;
        }

        /// <summary>
        /// Clear the instrument subscription list.
        /// </summary>
        public void Dispose()
        {
            // Only empties the subscription list; nothing else is released, and the object can
            // still be used afterwards.
            InstrumentSubscriptions.Clear();
        }
        #endregion
    }
}

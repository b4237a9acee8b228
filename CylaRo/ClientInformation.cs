using System;
using System.Collections.Generic;
using System.ServiceModel;

using ValbeLia.ClientIdData;

using SyveVan;

using IInstrumentPublicInterfaceCallbacks = ValbeLia.PublicInterface.IInstrumentPublicInterfaceCallbacks;

namespace CylaRo
	{
	/// <summary>
	/// Per-client state: identity, mode flags, instrument list and callback channel.
	/// </summary>
	class ClientInformation
		{
		public ClientInformation() { }

		/// <summary>
		/// IXTADOR Client GUID, used to identify the client and associated client data stored in ClientIdentifyingData.cs
		/// </summary>
		static readonly Guid AmtasClientId = new Guid("ABE24F56-CB6F-4874-8975-C374F4C8213C");

		/// <summary>
		/// This field is separate from the NonSpiritClientInfo property below, which starts out
		/// null.
		/// </summary>
		readonly NonSpiritClientInfo nonSpiritClientInfo = new NonSpiritClientInfo();

		public bool AmtasMode { get; set; }
		public Guid ClientId { get; set; } = Guid.Empty;
		public string ClientIdentity { get; set; } = string.Empty;
		public List<int> Instruments { get; set; } = new List<int>();
		public IInstrumentPublicInterfaceCallbacks ClientCallback { get; set; }

		// support for legacy method WriteInstrumentPropertiesAsync(List<NameValuePair> properties)
		// do not move to a later spec, this is being deprecated!
		public bool Legacy { get; set; }

		public bool IsRequestingData { get; set; }

		public NonSpiritClientInfo NonSpiritClientInfo { get; set; }

		/// <summary>
		/// Builds a new object on each call, so later changes to AmtasMode are not seen by earlier
		/// results.
		/// </summary>
		public ClientIdentifyingData GetClientData() => new ClientIdentifyingData(ClientId) { AmtasMode = AmtasMode };
		}
	}

using System;

namespace ValbeLia.GalvoTor.PublicInterface
{
    /// <summary>
    /// Client identifying data class.
    /// </summary>
    public class ClientIdentifyingData
    {
        #region "Private attributes"

        /// <summary>
        /// A client whose id equals this fixed Guid is put in AmtasMode.
        /// </summary>
        private static Guid AmtasClientId = new Guid("ABE24F56-CB6F-4874-8975-C374F4C8213C");
   
        /// <summary>
        /// Set only here, from the id given to the constructor; the field stays public and
        /// writable.
        /// </summary>
        public bool AmtasMode;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the Client id.
        /// </summary>
        public Guid ClientId { get; private set; }
        #endregion

        #region "Constructor"

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientId">Client ID code.</param>
        public ClientIdentifyingData(Guid clientId)
        {
            this.ClientId = clientId;
            this.AmtasMode = clientId.Equals(AmtasClientId);
        }
        #endregion        
    }
}

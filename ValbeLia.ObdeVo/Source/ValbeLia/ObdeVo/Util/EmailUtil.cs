using System.Collections.Generic;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Source.ValbeLia.ObdeVo.Util
{
    public class EmailUtil
    {
        #region Constants
        private const string IxtadorSupportEmail = "service@vendor.example";

        private const string IxtadorLicensingEmail = "licensing@vendor.example";
        #endregion //Constants


        #region Operations

        /// <summary>
        /// This method attempts to open an e-mail client that has been setup on customer
        /// system to the support address, set the subject and attach all 
        /// log files that have been attached.
        /// </summary>
        /// <param name="attachedFiles">1 to many files to be attached and
        /// sent to support</param>
        public static void SendSupportWithAttachment(string subject, params string[] attachedFiles)
        {
            SendAttachments(IxtadorSupportEmail, subject, attachedFiles);
        }



        /// <summary>
        /// Sends to any recipient, not only support. A null or empty recipient adds no address, so
        /// the user picks one in their own mail program before sending.
        /// </summary>
        public static void SendAttachments(string recipient, string subject, params string[] attachedFiles)
        {
            MapiMailMessage emailMsg = new MapiMailMessage(subject);

            if (!string.IsNullOrEmpty(recipient))
            {
                emailMsg.Recipients.Add(recipient);
            }

            // AddRange throws on a null array, which happens if a caller passes null explicitly
            // instead of omitting the files.
            emailMsg.Files.AddRange(attachedFiles);

            // Opens the message for the user to review and send; nothing is sent from here.
            emailMsg.ShowDialog();
        }
        #endregion // Operations
    }
}

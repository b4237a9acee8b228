// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): the secure communication
// interface of an instrument. SpiritDevice implements the instrument's half (see SpiritDevice.SecureCommunication.cs).
using System;

namespace CommonInterfaceDefs.SpiritII
{
    public interface IIxtadorSecureCommunication
    {
        /// <summary>The PC's record of the instrument's secure communication setting.</summary>
        bool IsSecureCommEnabled { get; set; }

        /// <summary>The instrument reports its secure communication setting.</summary>
        event Action<bool> SecureCommStateChange;

        /// <summary>The PC hands over its RSA public key; the instrument makes a new AES key and IV.</summary>
        void InitSecureCommunications(byte[] modulus, byte[] exponent);

        /// <summary>The message, encrypted with the PC's public key (PKCS#1 v1.5).</summary>
        byte[] TestRsaEncryption(string message);

        /// <summary>The instrument's AES key, encrypted with the PC's public key.</summary>
        byte[] EncryptedMessageKey { get; }

        /// <summary>The instrument's AES IV, encrypted with the PC's public key.</summary>
        byte[] EncryptedMessageIV { get; }

        /// <summary>The message, AES encrypted, as base64.</summary>
        string TestAesEncryption(string message);

        /// <summary>The PC switches secure communication on or off.</summary>
        void SecureCommEnabled(bool enabled);
    }
}

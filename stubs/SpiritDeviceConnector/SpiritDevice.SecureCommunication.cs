// Stand-in for a Spirit USB instrument: its half of the RSA/AES secure communication. The instrument offers it
// when Device.txt has SecureCommunication=true or false (its own setting, reported to the PC on
// InitSecureCommunications); without that key GetInterface<IIxtadorSecureCommunication> returns null. Once the PC has
// switched it on, session requests must come AES encrypted and sessions leave AES encrypted (SpiritDevice.ReadSession).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CommonInterfaceDefs.SpiritII;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    public partial class SpiritDevice : IIxtadorSecureCommunication
    {
        private static readonly Encoding ByteConverter = Encoding.UTF8;
        private readonly object _cryptoLock = new object();
        private RSAParameters _pcPublicKey;
        private Aes _aes;

        public event Action<bool> SecureCommStateChange;

        /// <summary>True when Device.txt names the instrument's secure communication setting.</summary>
        public bool OffersSecureCommunication => Info.ContainsKey("SecureCommunication");

        /// <summary>True after the PC has switched secure communication on: sessions then leave the instrument AES encrypted.</summary>
        public bool SecureCommActive { get; private set; }

        public bool IsSecureCommEnabled { get; set; }

        public void InitSecureCommunications(byte[] modulus, byte[] exponent)
        {
            lock (_cryptoLock)
            {
                SecureCommActive = false;
                _pcPublicKey = new RSAParameters { Modulus = modulus, Exponent = exponent };
                _aes?.Dispose();
                _aes = Aes.Create();
                _aes.GenerateKey();
                _aes.GenerateIV();
            }

            SecureCommStateChange?.Invoke(bool.Parse(Info["SecureCommunication"]));
        }

        public byte[] TestRsaEncryption(string message)
        {
            return RsaEncrypt(ByteConverter.GetBytes(message));
        }

        public byte[] EncryptedMessageKey
        {
            get
            {
                lock (_cryptoLock)
                {
                    return RsaEncrypt(_aes.Key);
                }
            }
        }

        public byte[] EncryptedMessageIV
        {
            get
            {
                lock (_cryptoLock)
                {
                    return RsaEncrypt(_aes.IV);
                }
            }
        }

        public string TestAesEncryption(string message)
        {
            return AesEncryptToBase64(message);
        }

        public void SecureCommEnabled(bool enabled)
        {
            SecureCommActive = enabled;
        }

        private byte[] RsaEncrypt(byte[] data)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.ImportParameters(_pcPublicKey);
                return rsa.Encrypt(data, false);
            }
        }

        private string AesEncryptToBase64(string text)
        {
            var bytes = ByteConverter.GetBytes(text);
            lock (_cryptoLock)
            {
                using (var encryptor = _aes.CreateEncryptor())
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(bytes, 0, bytes.Length);
                    }

                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        private string AesDecryptFromBase64(string base64)
        {
            var bytes = Convert.FromBase64String(base64);
            lock (_cryptoLock)
            {
                using (var decryptor = _aes.CreateDecryptor())
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(bytes, 0, bytes.Length);
                    }

                    return ByteConverter.GetString(ms.ToArray());
                }
            }
        }

        private void ResetSecureCommunication()
        {
            lock (_cryptoLock)
            {
                SecureCommActive = false;
                _aes?.Dispose();
                _aes = null;
            }
        }
    }
}

// Stand-in for PCLCrypto: the WinRT-style HMAC API the app signs its requests with, done by
// System.Security.Cryptography (HMAC-SHA1, byte for byte the same as the library's).
using System;
using System.Security.Cryptography;
using System.Text;

namespace PCLCrypto
{
    public enum MacAlgorithm { HmacSha1 }

    public static class WinRTCrypto
    {
        public static MacAlgorithmProviderFactory MacAlgorithmProvider { get; } = new MacAlgorithmProviderFactory();
        public static Engine CryptographicEngine { get; } = new Engine();
        public static Buffer CryptographicBuffer { get; } = new Buffer();

        /// <summary>
        /// OpenAlgorithm does not read its argument: every call gives HMAC-SHA1, where PCLCrypto
        /// opens the algorithm it is asked for.
        /// </summary>
        public sealed class MacAlgorithmProviderFactory
        {
            /// <summary>HMAC-SHA1, the one algorithm the app asks for.</summary>
            public IMacAlgorithmProvider OpenAlgorithm(MacAlgorithm algorithm) => new HmacSha1Provider();
        }

        public sealed class Engine
        {
            public byte[] Sign(ICryptographicKey key, byte[] data) => HMACSHA1.HashData(((MacKey)key).Material, data);
        }

        public sealed class Buffer
        {
            public byte[] ConvertStringToBinary(string value, Encoding encoding) => encoding.GetBytes(value);
            public string EncodeToBase64String(byte[] buffer) => Convert.ToBase64String(buffer);
        }
    }

    public interface IMacAlgorithmProvider
    {
        CryptographicHash CreateHash(byte[] keyMaterial);
        ICryptographicKey CreateKey(byte[] keyMaterial);
    }

    public interface ICryptographicKey { }

    /// <summary>An HMAC computed over the data appended to it.</summary>
    public sealed class CryptographicHash
    {
        readonly IncrementalHash hash;

        internal CryptographicHash(byte[] key) { hash = IncrementalHash.CreateHMAC(HashAlgorithmName.SHA1, key); }

        public void Append(byte[] data) => hash.AppendData(data);
        public byte[] GetValueAndReset() => hash.GetHashAndReset();
    }

    sealed class HmacSha1Provider : IMacAlgorithmProvider
    {
        public CryptographicHash CreateHash(byte[] keyMaterial) => new CryptographicHash(keyMaterial);
        public ICryptographicKey CreateKey(byte[] keyMaterial) => new MacKey((byte[])keyMaterial.Clone());
    }

    sealed class MacKey : ICryptographicKey
    {
        public MacKey(byte[] material) { Material = material; }
        public byte[] Material { get; }
    }
}

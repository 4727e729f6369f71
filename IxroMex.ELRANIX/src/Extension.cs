using System;
using System.Text;

using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using PCLStorage;
using PCLCrypto;

namespace IxroMex.ELRANIX
{
	public static class BindableObjectExtensions
	{
        public static T GetValue<T>(this Xamarin.Forms.BindableObject bindableObject, Xamarin.Forms.BindableProperty property)
		{
			return (T)bindableObject.GetValue(property);
		}
	}

	/// <summary>
	/// Extensions for walking exception chains.
	/// </summary>
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Walks InnerException down to the innermost exception and returns it. Along the way it
		/// appends every message, outermost first, each on a new line, so the text starts with
		/// "\n".
		/// </summary>
		public static Exception GetOriginalException(this Exception ex,ref string AllMsg)
		{
			AllMsg = AllMsg + "\n" + ex.Message;
			if (ex.InnerException == null)
			{
				return ex;
			}
            else
            {
                return GetOriginalException(ex.InnerException, ref AllMsg);
            }
		}
	}

    public static class IsNullOrEmpty
    {
        /// <summary>
        /// Turns null into an empty string; any other string, including an empty one, is returned
        /// as is.
        /// </summary>
        public static string CheckString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            else {
                return s;
            }
        }
    }

    public static class Encode
    {
        /// <summary>
        /// Returns a lower-cased Base64 HMAC-SHA1 of UTF-8 data under a UTF-8 key. Lower-casing
        /// loses information, so it does not match GenerateHash's output for the same input.
        /// </summary>
        public static string hash_hmacSha1(string data, string key)
        {
            byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes(key);
            byte[] signBytes = System.Text.Encoding.UTF8.GetBytes(data);

            var provider = WinRTCrypto.MacAlgorithmProvider.OpenAlgorithm(MacAlgorithm.HmacSha1);
            var hash = provider.CreateHash(keyBytes);
            hash.Append(signBytes);
            return Convert.ToBase64String(hash.GetValueAndReset()).Replace("\n", "").Replace("\r", "").ToLower();
            
        }

        /// <summary>
        /// HMAC-SHA1 of UTF-8 input under a UTF-8 key, returned as Base64 in mixed case. This is
        /// the form used to sign every portal request.
        /// </summary>
        public static string GenerateHash(string input, string key)
        {

            IMacAlgorithmProvider p = global::PCLCrypto.WinRTCrypto.MacAlgorithmProvider.OpenAlgorithm(PCLCrypto.MacAlgorithm.HmacSha1);
            byte[] data = global::PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(key, System.Text.Encoding.UTF8);
            var ckey = p.CreateKey(data); 
            var sig = global::PCLCrypto.WinRTCrypto.CryptographicEngine.Sign(ckey, global::PCLCrypto.WinRTCrypto.CryptographicBuffer.ConvertStringToBinary(input, Encoding.UTF8));

            string output_signature = PCLCrypto.WinRTCrypto.CryptographicBuffer.EncodeToBase64String(sig);
            // Removes any line breaks so the signature stays on one line.
            return output_signature.Replace("\n", "").Replace("\r", "");          
            
        }
    }

    /// <summary>
    /// The out form of GetOriginalException, for callers that have no message yet. It sits in a
    /// class of its own, because an overload that differs from the ref one only by out is not
    /// allowed.
    /// </summary>
    public static class ExceptionExtensionsOut
    {
        /// <summary>
        /// Same as the ref form, with the text starting empty.
        /// </summary>
        public static Exception GetOriginalException(this Exception ex, out string AllMsg)
        {
            AllMsg = "";
            return ExceptionExtensions.GetOriginalException(ex, ref AllMsg);
        }
    }
}

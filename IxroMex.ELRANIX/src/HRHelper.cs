using System;

namespace IxroMex.ELRANIX
{
    public static class HRHelper
    {
        /// <summary>
        /// Writes a message to the debug output. It is called inside catch blocks, so it never
        /// throws.
        /// </summary>
        public static void printMsg(string msg)
        {
            try
            {
                System.Diagnostics.Debug.WriteLine(msg);
            }
            catch (Exception)
            {
            }
        }
    }
}

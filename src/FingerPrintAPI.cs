/*
 * Declares the native entry points of the reader library and the matching library, and wraps the
 * matching pair in MatchTemplate. Reader functions use the Cdecl convention and report status
 * through a trailing ref SDKError, while the matching functions return their status codes
 * directly. MatchTemplate initialises the matcher on every call and turns the returned score into
 * a yes-or-no result.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BririRo
{
    class FingerPrintAPI
    {
        #region SCBI Methods
        /// <summary>
        /// IsConnected and SDKError are written by the native side; initialize treats IsConnected 1
        /// with SDKError 0 as a connected device.
        /// </summary>
        [DllImport("FingerPrintAPI_TCS3M.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsDeviceConnected(ref Int32 IsConnected,ref  Int32 SDKError);

        [DllImport("FingerPrintAPI_TCS3M.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CaptureSample(int timeout, int index, byte[] freshnessFactor, int freshnessFactorlength, ref Int32 nfiq, ref Int32 SDKError);

        /// <summary>
        /// Image and Template are caller-allocated buffers filled by the native side, their used
        /// lengths come back through ImageLen and TemplateLen, and FLAGS is 1 for the image or 2
        /// for the template as getCatureImageOrTemplate uses it.
        /// </summary>
        [DllImport("FingerPrintAPI_TCS3M.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetCapturedImageandTemplateEx([MarshalAs(UnmanagedType.LPArray)]byte[] Image, ref Int32 ImageLen, [MarshalAs(UnmanagedType.LPArray)] byte[] Template, ref Int32 TemplateLen, int FLAGS, ref Int32 SDKError);

        [DllImport("FingerPrintAPI_TCS3M.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CloseDevice(ref Int32 SDKError);

        [DllImport("FingerPrintAPI_TCS3M.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int FreeMemory();
        /// <summary>
        /// A StringBuilder is marshalled as a writable ANSI buffer sized by its capacity, which the
        /// callers set to 64.
        /// </summary>
        [DllImport("FingerPrintAPI_TCS3M.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDeviceSerialNumber(StringBuilder DeviceSerialNumber, ref Int32 SDKError);

        [DllImport("FingerPrintAPI_TCS3M.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDeviceMake(StringBuilder DeviceMake, ref Int32 SDKError);
        [DllImport("FingerPrintAPI_TCS3M.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDeviceModel(StringBuilder DeviceModel, ref Int32 SDKError);
        [DllImport("FingerPrintAPI_TCS3M.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetDeviceVersion(StringBuilder DeviceVersion, ref Int32 SDKError);

        #endregion
        #region Matching Algorithm Method 
        /// <summary>
        /// No CallingConvention is set, so the platform default applies (StdCall on Windows x86),
        /// unlike the Cdecl reader functions.
        /// </summary>
        [DllImport("COGT_BIOSDK_7_10_DLL.dll", CharSet = CharSet.Auto)]
        public static extern int COGENT_BIOSDK710_INIT_MATCH(byte[] DataPath, byte[] Password, int[] Parameter, byte[] Message);

        [DllImport("COGT_BIOSDK_7_10_DLL.dll", CharSet = CharSet.Auto)]
        public static extern int COGENT_BIOSDK710_MATCH_TEMPLATE(byte[] ReferenceTemplateDataArray, byte[] ClaimedTemplateDataArray, int ReferenceTemplateSize, int ClaimedTemplateSize, ref double Score, byte[] Message);
        #endregion

        /// <summary>
        /// Returns 1 for a match, 0 for no match, the INIT error code (-1 for a code of 1) if
        /// initialisation fails, or 5 if an exception escapes the native calls.
        /// </summary>
        public static int MatchTemplate(byte[] refernceTemplate,byte[] claimedTemplate, int refernceTemplateLength ,int claimedTemplateLength)
        {
            string Password = "";
            byte[] PassWord = new byte[Password.Length * 2];
            Buffer.BlockCopy(Password.ToCharArray(), 0, PassWord, 0, PassWord.Length);
            int init;
            int cResult;
            int noError = 0;
            int errorFlag = 5;
            byte[] DataPath = new byte[2048];
            int[] Parameter = new int[64];
            // The native calls write their status text into Message.
            byte[] Message = new byte[2048];
            double Score = 0;
            int rtnValue = 0;

            // The passed reference length is replaced by the array length, so only
            // claimedTemplateLength from the caller reaches the native call as given.
            refernceTemplateLength = refernceTemplate.Length;

            try
            {
                init = FingerPrintAPI.COGENT_BIOSDK710_INIT_MATCH(DataPath, PassWord, Parameter, Message);

                if (init == noError)
                {
                    cResult = FingerPrintAPI.COGENT_BIOSDK710_MATCH_TEMPLATE(refernceTemplate, claimedTemplate, refernceTemplateLength, claimedTemplateLength, ref Score, Message);
                    // Score is truncated before the comparison, so 10000.9 becomes 10000 and is no
                    // match, while 10001.2 becomes 10001 and is a match.
                    if ((int)Score > 10000)
                    {
                        rtnValue = 1;
                    }
                    else
                    {
                        rtnValue = 0;
                    }
                }

                else
                {
                    // A failed INIT passes its own code through, but a code of 1 would read as a
                    // match, so it is given as -1.
                    rtnValue = init == 1 ? -1 : init;
                }
            }
            catch (Exception)
            {
                // Any exception from the calls, such as a missing DLL, becomes 5, which
                // matchFingerTemplate reports as an unhandled exception.
                rtnValue = errorFlag;
            }
            return rtnValue;
        }
    }
}

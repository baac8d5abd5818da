/*
 * Exposes a fingerprint reader to COM clients as a user control whose methods return text, with
 * failures given as strings starting with "Error" or as short numeric codes. Each capture method
 * first runs initialize, which must return "1", then asks the native library for a sample and
 * reads back either the image or the template as base64 with a fixed-size leading block removed.
 * captureNFIQ builds on this by prefixing the quality value and checking the new template against
 * a same-finger template and a list of other templates through matchFingerTemplate, which wraps
 * FingerPrintAPI.MatchTemplate. The device calls report failure through an SDKError value passed
 * by reference, which each method checks before using any output.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace BririRo
{
    /// <summary>
    /// With ClassInterfaceType.None and iBririRo as the default interface, COM clients reach only
    /// the members declared on iBririRo; the other public methods here are not part of the COM
    /// interface.
    /// </summary>
    [Guid("27570B7E-7842-48DD-992A-6D30AF50035B")]
    [ProgId("Gartano.BririRo")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(iBririRo))]
    [ComVisible(true)]
    public class BririRo : UserControl, iBririRo
    {
        /// <summary>
        /// Returns "1" only when the device reports connected with no error and its version text
        /// does not begin with '2'; every other outcome, including a failed version query, yields
        /// "0". The capture methods go ahead only on "1", so a version starting with '2' makes them
        /// report a connection error.
        /// </summary>
        public string initialize()
        {
            Int32 isConnected = 0;
            Int32 SDKError = 0;
            string sdkResult = "0";
            FingerPrintAPI.IsDeviceConnected(ref isConnected, ref SDKError);
            if (isConnected == 1 && SDKError == 0)
            {
                SDKError = 0;
                StringBuilder DeviceVersion = new StringBuilder(64);
                FingerPrintAPI.GetDeviceVersion(DeviceVersion, ref SDKError);
                if (SDKError == 0)
                {
                    if (DeviceVersion[0] == '2')
                        return "0";//return 0 as it is usb 2.0
                    else return "1";//return 1 as it is usb 3.0.
                }
                else return "0"; // return 0 as it is usb 2.0
            }
            return sdkResult;
        }
        public string getVersion()
        {
            return "1002";
        }
        /// <summary>
        /// The device information getters share one pattern: a 64-character StringBuilder is handed
        /// to the native call to fill, and its text is returned when SDKError is 0, otherwise the
        /// literal "1".
        /// </summary>
        public string getDeviceMake()
        {
            Int32 SDKError = 0;
            StringBuilder DeviceMake = new StringBuilder(64);
            FingerPrintAPI.GetDeviceMake(DeviceMake, ref SDKError);
            if (SDKError == 0)
                return DeviceMake.ToString();
            else return "1";
        }
        public string getDeviceModel()
        {
            Int32 SDKError = 0;
            StringBuilder DeviceModel = new StringBuilder(64);
            FingerPrintAPI.GetDeviceModel(DeviceModel, ref SDKError);
            if (SDKError == 0)
                return DeviceModel.ToString();
            else return "1";
        }
        public string getDeviceSerialNumber()
        {
            Int32 SDKError = 0;
            StringBuilder DeviceSerialNumber = new StringBuilder(64);
            FingerPrintAPI.GetDeviceSerialNumber(DeviceSerialNumber, ref SDKError);
            if (SDKError == 0)
                return DeviceSerialNumber.ToString();
            else return "1";
        }

        /// <summary>
        /// Runs the same query as getDeviceSerialNumber, but a failure yields a readable message
        /// instead of "1"; this is the serial-number method on the COM interface.
        /// </summary>
        public string GetSerialNumber()
        {
            Int32 SDKError = 0;
            StringBuilder DeviceSerialNumber = new StringBuilder(64);
            FingerPrintAPI.GetDeviceSerialNumber(DeviceSerialNumber, ref SDKError);
            if (SDKError == 0)
                return DeviceSerialNumber.ToString();
            else return "Error: Serial Number not available.";
        }

        /// <summary>
        /// Capture Image and template
        /// </summary>
        /// <returns>string starts with "Error or base64 string"</returns>
        public string capture()
        {
            Int32 SDKError = 0;
            string sdkInit;
            // The timeout of 30 and sample index 0 go straight to CaptureSample; captureCustom and
            // getNFIQTemplate repeat the same values, freshness bytes and starting quality.
            int time_out = 30;
            string image = "";
            byte[] freshnessFactor = Encoding.ASCII.GetBytes("123456");
            Int32 quality = 5;
            sdkInit = initialize();
            if (sdkInit == "1")
            {
                FingerPrintAPI.CaptureSample(time_out, 0, freshnessFactor, freshnessFactor.Length, ref quality, ref SDKError);
                // When CaptureSample sets a nonzero SDKError, image stays empty, so the method
                // returns an empty string and not an Error text.
                if (SDKError == 0)
                {
                    // Flag 1 requests the image; results of two characters or fewer are codes from
                    // getCatureImageOrTemplate, e.g. SDK error 7 comes back as "7" and becomes
                    // "Error:7".
                    image = getCatureImageOrTemplate(1);
                    if (image.Length <= 2) image = "Error:" + image;
                }
            }
            else
            {
                image = "Error:Check Device Connection";
            }
            return image;
        }

        /// <summary>
        /// Get already present capture image and template
        /// </summary>
        public string getTemplate()
        {
            // Unlike captureCustom, it runs neither initialize nor CaptureSample before requesting
            // the template with flag 2.
            string image = getCatureImageOrTemplate(2);
            if (image.Length <= 2) image = "Error:" + image;
            return image;
        }

        /// <summary>
        /// Matches capture step for step, except that it requests the template (flag 2) instead of
        /// the image.
        /// </summary>
        public string captureCustom()
        {
            Int32 SDKError = 0;
            string sdkInit;
            int time_out = 30;
            string image = "";
            byte[] freshnessFactor = Encoding.ASCII.GetBytes("123456");
            Int32 quality = 5;
            sdkInit = initialize();
            if (sdkInit == "1")
            {
                FingerPrintAPI.CaptureSample(time_out, 0, freshnessFactor, freshnessFactor.Length, ref quality, ref SDKError);
                if (SDKError == 0)
                {
                    image = getCatureImageOrTemplate(2);
                    if (image.Length <= 2) image = "Error:" + image;
                }
            }
            else
            {
                image = "Error:Check Device Connection";
            }
            return image;
        }

        /// <param name="iflagImgTemp">1-Get Image .2 for Get Template</param>
        /// <returns>string starts with "Error or base64 string"</returns>
        public string getCatureImageOrTemplate(int iflagImgTemp)
        {
            // Fixed buffers of 50000 and 500 bytes are handed to the native call, which writes the
            // data and reports the used lengths through ImageLength and TemplateLength.
            byte[] Image = new byte[50000];
            int ImageLength = 0;
            byte[] Template = new byte[500];
            Int32 TemplateLength = 0;
            Int32 SDKError = 0;

            FingerPrintAPI.GetCapturedImageandTemplateEx(Image, ref ImageLength, Template, ref TemplateLength, iflagImgTemp, ref SDKError);
            // On failure the SDK error number is returned as decimal text, and "2" marks a length
            // that fails the check below; callers prefix "Error:" to results of at most two
            // characters.
            if (SDKError == 0)
            {
                // The test counts the characters of the length as text, so a length of 9 falls
                // through to "2" while 10 or more passes.
                if (iflagImgTemp == 1 && ImageLength.ToString().Length > 1)
                {
                    byte[] captured = new byte[ImageLength];
                    Buffer.BlockCopy(Image, 0, captured, 0, ImageLength);
                    // The first 52 bytes of the image are dropped before encoding, so a 1052-byte
                    // image encodes 1000 bytes.
                    byte[] smallerArray = new byte[captured.Length - 52];
                    System.Array.Copy(captured, 52, smallerArray, 0, smallerArray.Length);
                    return Convert.ToBase64String(smallerArray);
                }
                else if (iflagImgTemp == 2 && TemplateLength.ToString().Length > 1)
                {
                    byte[] captured = new byte[TemplateLength];
                    Buffer.BlockCopy(Template, 0, captured, 0, TemplateLength);
                    // Likewise the first 6 template bytes are dropped, so a 400-byte template
                    // encodes 394 bytes; these trimmed bytes are what captureNFIQ later passes to
                    // matchFingerTemplate.
                    byte[] smallerArray = new byte[captured.Length - 6];
                    System.Array.Copy(captured, 6, smallerArray, 0, smallerArray.Length);
                    return Convert.ToBase64String(smallerArray);
                }
                else return "2";
            }
            else return SDKError.ToString();
        }

        /// <summary>
        /// Captures and fetches the template as captureCustom does, then prepends the value
        /// CaptureSample left in quality, e.g. quality 3 and template "QUJD" give "3QUJD".
        /// </summary>
        public string getNFIQTemplate()
        {
            Int32 SDKError = 0;
            string sdkInit;
            int time_out = 30;
            string image = "";
            byte[] freshnessFactor = Encoding.ASCII.GetBytes("123456");
            Int32 quality = 5;
            sdkInit = initialize();
            if (sdkInit == "1")
            {
                FingerPrintAPI.CaptureSample(time_out, 0, freshnessFactor, freshnessFactor.Length, ref quality, ref SDKError);
                if (SDKError == 0)
                {
                    image = getCatureImageOrTemplate(2);
                    if (image.Length <= 2) image = "Error:" + image;
                    else
                        image = quality + image;
                }
            }
            else
            {
                image = "Error:Check Device Connection";
            }
            return image;
        }

        /// <summary>
        /// Takes two fresh template captures and compares them directly with the matching library,
        /// returning the raw init code, match code and score as one line of text instead of a match
        /// decision.
        /// </summary>
        public string z_Match()
        {
            double Score = 0;
            string strTemplate = captureCustom();
            string strTemplate1 = captureCustom();
            string Password = "";
            byte[] PassWord = new byte[Password.Length * 2];
            Buffer.BlockCopy(Password.ToCharArray(), 0, PassWord, 0, PassWord.Length);
            byte[] DataPath = new byte[2048];
            int[] Parameter = new int[64];
            byte[] Message = new byte[2048];
            int init = FingerPrintAPI.COGENT_BIOSDK710_INIT_MATCH(DataPath, PassWord, Parameter, Message);
            int cResult = FingerPrintAPI.COGENT_BIOSDK710_MATCH_TEMPLATE(Convert.FromBase64String(strTemplate), Convert.FromBase64String(strTemplate1), Convert.FromBase64String(strTemplate).Length, Convert.FromBase64String(strTemplate1).Length, ref Score, Message);

            return "initresult=" + init + " , cResult=" + cResult + " , Score=" + Score.ToString();
        }
        /// <summary>
        /// A sameFingerTemplate of "#" means no same-finger check, and an OtherTemplates of "|"
        /// means no list; otherwise the list is split on '|' and index 0 is skipped, so "|T1|T2"
        /// checks T1 and T2.
        /// </summary>
        public string captureNFIQ(string sameFingerTemplate,string OtherTemplates)
        {
            string res = "";
            string strTemplate = getNFIQTemplate();
            // Results shorter than 5 characters or starting with "Error" are passed back
            // unchanged.
            if (strTemplate.Length >= 5 && strTemplate.Substring(0, 5) != "Error")
            {
                if (sameFingerTemplate == "#" && OtherTemplates == "|")
                {
                    res = strTemplate;
                }
                else if (sameFingerTemplate == "#" && OtherTemplates != "|")
                {
                    res = strTemplate;
                    // Removing one character strips the quality prefix when it is a single digit,
                    // e.g. "3QUJD" becomes "QUJD"; the returned res still carries the prefix.
                    string trimTemplate = strTemplate.Substring(1, strTemplate.Length - 1);
                    string[] templ = OtherTemplates.Split('|');
                    for (int i = 1; i < templ.Length; i++)
                    {
                        string res1 = matchFingerTemplate(trimTemplate, templ[i]);
                        if (res1 == "1")
                        {
                            // Error:-202 means the new capture matched one of the other templates;
                            // the loop stops at the first such match.
                            res = "Error:-202";
                            break;
                        }
                    }
                }
                else if (sameFingerTemplate != "#" && OtherTemplates == "|")
                {
                    res = strTemplate;
                    string trimTemplate = strTemplate.Substring(1, strTemplate.Length - 1);
                    string res1 = matchFingerTemplate(trimTemplate, sameFingerTemplate);
                    if (res1 != "1")
                    {
                        // Error:-201 means the capture did not match the same-finger template; any
                        // result other than "1", including an error text, counts as no match.
                        res = "Error:-201";
                    }
                }
                else if (sameFingerTemplate != "#" && OtherTemplates != "|")
                {
                    res = strTemplate;
                    string trimTemplate = strTemplate.Substring(1, strTemplate.Length - 1);
                    bool flag = true;
                    string res2 = matchFingerTemplate(trimTemplate, sameFingerTemplate);
                    if (res2 != "1")
                    {
                        res = "Error:-201";
                        flag = false;
                    }
                    // The list is checked only after the same-finger check passes, so -201 takes
                    // precedence over -202.
                    if (flag)
                    {
                        string[] templ = OtherTemplates.Split('|');
                        for (int i = 1; i < templ.Length; i++)
                        {
                            string res1 = matchFingerTemplate(trimTemplate, templ[i]);
                            if (res1 == "1")
                            {
                                res = "Error:-202";
                                break;
                            }
                        }
                    }
                }
            }
            else
                res = strTemplate;
            return res;
        }
        /// <summary>
        /// Maps the code from MatchTemplate to text: "1" for a match, "0" for no match, or an error
        /// message; codes with no branch here, such as -1 from a failed init, leave an empty
        /// string.
        /// </summary>
        public string matchFingerTemplate(string strEnrollTemplate, string strVerifytempalte)
        {
            Int32 matchResult = 0;
            string rtnStr = "";
            // Decoding happens before the try, so malformed base64 throws FormatException to the
            // caller, while any exception inside the try is swallowed and gives an empty string.
            byte[] strEnrollTemplateByte = Convert.FromBase64String(strEnrollTemplate);
            byte[] strVerifyTemplateByte = Convert.FromBase64String(strVerifytempalte);

            try
            {                 
                matchResult = FingerPrintAPI.MatchTemplate(strEnrollTemplateByte, strVerifyTemplateByte,strEnrollTemplateByte.Length, strVerifyTemplateByte.Length);

                if (matchResult == 1)
                {
                    rtnStr = "1";
                }
                else if (matchResult == 0)
                {
                    rtnStr = "0";
                }
                else if (matchResult == -2)
                {
                    rtnStr = "Error:-2";
                }
                else if (matchResult == -3)
                {
                    rtnStr = "Error : Invalid input function parameters";
                }
                else if (matchResult == 5)
                {
                    rtnStr = "Error : Unhandled Exception";
                }

               
            }
            catch { }
            return rtnStr;
        }
    }
    /// <summary>
    /// As a dual interface its members can be called through IDispatch or the vtable; the
    /// declaration order sets the vtable layout, so reordering members changes the binary contract
    /// for early-bound clients.
    /// </summary>
    [Guid("5D127FC4-EE21-415A-8363-45F8E5801B11")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface iBririRo
    {
        string getVersion();
        string initialize();
        string capture();
        string getTemplate();
        string captureCustom();
        string captureNFIQ(string sameFingerTemplate, string OtherTemplates);
        string GetSerialNumber();
    }
}

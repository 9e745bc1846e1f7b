/*
 * Holds static app-wide flags for edition and version, plus a few platform helpers.
 * DetermineAssemblyInfo and DetermineIsTrial fill the flags and version info. SendInfo later reads
 * IsTrial, IsLite and the assembly version to build a query string of device details, which
 * SendHTTP issues as an asynchronous GET whose response GetStatusesCallBack reads. SuggestBuy
 * shows a two-option message box whose answer MessageBoxEnd checks, and GotoApp hands a store URI
 * to AuroraApp.OpenWebBrowser.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Android.OS;
using Microsoft.Xna.Framework.GamerServices;

namespace Aurora
{
    public class AppLicense
    {
        /// <summary>
        /// Cleared by the first DetermineIsTrial call, so the simulated trial setting is applied
        /// once per process.
        /// </summary>
        static public bool mOneTimeInit = true;
        static public bool mWindowsSimulateBuy = false;

        // This class handle how the game react if set to trial or full game.
        static public bool IsTrial { get; private set; }

        public static bool IsLite { get; private set; }
        public static bool Is512MB { get; private set; }
        public static string AssemblyInfo { get; private set; }
        public static Version AssemblyVersion { get; private set; }

        /// <summary>
        /// Figures out whether we are running in trial mode as soon as the 
        /// game is loaded.
        /// </summary>
        static public void DetermineIsTrial()
        {
            if (mOneTimeInit)
            {
                mOneTimeInit = false;

                // Activate trial mode for debugging purpose.
                Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true;
            }

            IsTrial = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
            IsTrial = false;
            IsLite = true;
        }

        static private void MessageBoxEndNoAction(IAsyncResult result)
        {
            int? choice = Guide.EndShowMessageBox(result);
        }

        /// <summary>
        /// Hashes the ASCII bytes of input and returns the 16-byte digest as 32 uppercase hex
        /// characters; characters outside ASCII are encoded as '?' before hashing, so strings
        /// differing only there hash the same.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            MD5 md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(input);
            byte[] Data = md5.ComputeHash(inputBytes);

            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < Data.Length; i++)
            {
                // X2 pads each byte to two uppercase hex digits, e.g. 10 becomes 0A, which keeps
                // the output length fixed.
                sBuilder.Append(Data[i].ToString("X2"));
            }

            return sBuilder.ToString();
        }

        static public void SendInfo()
        {
            try {
                string model = Build.Model;
                string manu = Build.Manufacturer;
                // Only the MD5 of the build fingerprint is sent as the device identifier, not the
                // fingerprint text.
                string id = CalculateMD5Hash(Build.Fingerprint);
                string versionStr = "0";
                Assembly assembly = Assembly.GetExecutingAssembly();
                AssemblyName assemblyName = new AssemblyName(assembly.FullName);
                AssemblyVersion = assemblyName.Version;
                if (IsTrial)
                    versionStr = "1";
                // IsLite is checked after IsTrial, so when both are set the edition code sent is
                // 2.
                if (IsLite)
                    versionStr = "2";

                // Model and manufacturer are URL-encoded, so spaces or '&' in them keep the query
                // intact. The timestamp in "junk" makes each request URL distinct.
                string msg = "?di=" + id + "&dn=" + Uri.EscapeDataString(model) + "&manu=" + Uri.EscapeDataString(manu) + "&extra1=" + versionStr + "&extra2=" + AssemblyVersion.ToString() + "&junk=" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
                SendHTTP (msg);
            }
            catch (Exception e) {
            }
        }

        /// <summary>
        /// Appends msg, which carries its own leading '?', to the base address and starts the
        /// request without waiting; the request object is passed as the async state so the callback
        /// can end it.
        /// </summary>
        static public void SendHTTP (string msg)
        {
            try {
                string URL = "http://www.stats-host.example/appstats/devices_chk.php";
                string url = URL + msg;

                HttpWebRequest webRequest;

                webRequest = (HttpWebRequest)WebRequest.Create (url);
                webRequest.Method = "GET";
                webRequest.BeginGetResponse (new AsyncCallback(GetStatusesCallBack), webRequest);
            }
            catch (Exception e) {
            }
        }

        static public void GetStatusesCallBack(IAsyncResult result)
        {
            try {
                // The request comes back out of AsyncState because SendHTTP supplied it there;
                // exceptions from ending the request or reading the body stay inside this
                // callback.
                WebResponse webResponse = ((HttpWebRequest)result.AsyncState).EndGetResponse(result);
                StreamReader rdr = new StreamReader(webResponse.GetResponseStream());

                string doc = rdr.ReadToEnd();
                rdr.Close();
            }
            catch (Exception e) {
            }
        }

        /// <summary>
        /// Opens the store details page for appid through AuroraApp.OpenWebBrowser, which launches
        /// an Android view intent for the market: URI.
        /// </summary>
        public static void GotoApp (string appid) {
            AuroraApp.OpenWebBrowser("market://details?id=" + appid);
        }

        public static void GotoFullVersion () {
        }

        public static void Buy () {
        }

        static public void OpenMarketplaceReview()
        {
        }

        static public void OpenWebBrowser(String url)
        {
        }
    
        private static void MessageBoxEnd(IAsyncResult result)
        {
            int? choice = Guide.EndShowMessageBox(result);

            // Index 0 is "buy", the first entry of the options in SuggestBuy; a null choice
            // compares unequal to 0, so it never counts as buy.
            if ((choice == 0)  && (choice!=null) )
                GotoFullVersion();
        }

        public static void SuggestBuy ()
        {
            String title = "Lite version";
            String msg = "This feature is not available in lite version. Please buy the full version with all features";

            string[] options = { "buy", "cancel"};
            // The box opens asynchronously with button 0 as the default, and MessageBoxEnd handles
            // the answer.
            Guide.BeginShowMessageBox(title, msg, options, 0, MessageBoxIcon.None, new AsyncCallback(MessageBoxEnd), null);
        }

        public static void SendEmail ()
        {
        }

        static public void DetermineAssemblyInfo(){
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] attributes = assembly.GetCustomAttributes(false);
            string product = "undefined";

            // Query an AssemblyProductAttribute before reading its Product property.  
            foreach (object attribute in attributes)
            {
                if (attribute is AssemblyProductAttribute)
                    product = ((AssemblyProductAttribute)attribute).Product;

                if (attribute is AssemblyFileVersionAttribute)
                {
                    string version = ((AssemblyFileVersionAttribute)attribute).Version;
                }

            }

            // Set to true regardless of the device.
            Is512MB = true;

            AssemblyName assemblyName = new AssemblyName(assembly.FullName);
            AssemblyVersion = assemblyName.Version;
            product = assemblyName.Name;
            AssemblyInfo = product + " ( " + AssemblyVersion.ToString()+ " )";

        }

    }
}

namespace csgui
{
    /// <summary>
    /// This class will keep track of internal version strings, and such.  Users should never see anything defined herein.  This is put in place so versions and GUIDs are only in one place, but are still easy to find and update.
    /// </summary>
    public class VersionInfo
    {
        /// <summary>
        /// The version of the DSM (string 1.1.2, 2.1.1, etc)
        /// </summary>
        public static string SvpmVersionDsm = "n/a";

        /// <summary>
        /// The full version of the SVPM, as a string (0.9.7840.01, 1.0.7840.01, etc)
        /// </summary>
        public static string SvpmVersionFull = "7.06.5014.16";

        /// <summary>
        /// The name of the product as a string (StorView Path Manager, etc)
        /// </summary>
        public static string SvpmProductName = "StorView Path Manager";
        /// <summary>
        /// The GUID for each trace to enable
        /// </summary>
        public static string DsmTraceGuid = "B77D8337-9BD4-4B78-AB3A-16D27248A53C";

        /*
         * These version strings are used to verify attributes of the GUI match attributes of the driver.
         * This allows for safer mixing and matching of driver and GUI.
         */
        /// <summary>
        /// Logical Drive Information
        /// </summary>
        public static string VerSvpmLdInfo = "SVPM_LD_INFO7_06";
        /// <summary>
        /// Configuration Information
        /// </summary>
        public static string VerSvpmConfigInfo = "SVPM_CONFIG_INFO7_06";
        /// <summary>
        /// GetDataMethod Information
        /// </summary>
        public static string VerSvpmMethods = "SVPM_METHODS7_06";
        /// <summary>
        /// Path Information
        /// </summary>
        public static string VerSvpmPathInfo = "SVPM_PATH_INFO7_06";
        /// <summary>
        /// Logical Drive Information... as a string
        /// </summary>
        public static string VerSvpmLdInfoStr = "SVPM_LD_INFO7_06";

        /// <summary>
        /// Every member is static, so an instance carries no data.
        /// </summary>
        public VersionInfo()
        {
        }
    }
}

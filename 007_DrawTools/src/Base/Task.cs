/*
 * Lists the jobs that Platform.Execute hands to the platform's ExecuteTask, which returns a string
 * for each.
 */
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// The jobs Platform.Execute does for the caller; most return a path or a name.
    /// </summary>
    [ComVisible(false)]
    public enum Task
    {
        /// <summary>
        /// The members take implicit values counted from 0 in order, so inserting or reordering
        /// renumbers every later member wherever the numbers are stored or compared.
        /// </summary>
        UserAppDataPath,
        MyDocumentsPath,
        /// <summary>
        /// Platform.MyDocumentsAppPath uses this job with the product name as its target.
        /// </summary>
        MyDocumentsAppPath,
        ConfigFileName,
        StartupPath,
        LocalUserAppDataPath,
        ExecutablePath,
        CompanyName,
        ProductName,
        ProductNameUser,
        ProductNameBare,
        FullAppName,
        WebSiteRestPath,
        BuildMachine,
        ProductVersion,
        DoEvents,
        ResetAllFormLocations,
        ConfigFileXML,
        GetStartupDirectory,
        PlatformProgramPath,
        PlatformApplicationVersion,
        eSynchronous,
        GetLogDirectory,
        ProjectName,
        OpenFileDialog,
        MemoryReclaim,
        PlatformBaseRestartForm,
        GrabRegistyPrefixFromValroniaDLL,
        RegistrationServer,
        DeleteServerKey
    }
}

/*
 * Keeps file names, folder names, application names, contact text and message formats as
 * compile-time constants, so their values are copied into callers at build time and read the same
 * in every culture.
 */
namespace ResourcesBase
{
	/// <summary>
	/// A set of strings that must never be localized.
	/// </summary>
	public static class InvariantStrings
	{
		public const string FileNameConfigMCD = "valronia.config.xml";
		public const string FileNameConfigDGS = "meltadex.config.xml";

		/// <summary>
		/// Both application name constants hold the same value.
		/// </summary>
		public const string AppNameMCD = "valronia";
		public const string AppNameDGS = "valronia";

		public const string AppFolderHelp = "help";
		public const string AppFolderTemp = "temp";
		public const string AppFolderConfig = "config";
		public const string AppFolderData = "data";
		public const string AppFolderSupport = "support";
		public const string AppFolderViews = "views";
		public const string AppFolderLogs = "logs";

		public const string CrashFileName = "valroNia-Crash.log";
		public const string FileNameFieldCode = "valronia.cod";
		public const string FileNameToolLog = "toollog.xml";
		public const string FileNameDevices = "devices.config.xml";
        public const string FileNameJobName = "jobname.config.xml";

		/// <summary>
		/// {0} is a composite-format placeholder filled in by String.Format.
		/// </summary>
		public const string CopyrightFormat = "Copyright © 2017 Vendor and contributors. Portions Copyright © 2007 Microsoft Corporation. {0}";

		/// <summary>
		/// Both addresses carry a leading and a trailing space, which callers receive as is.
		/// </summary>
		public const string FeedbackEmail = " support@vendor.example ";
		public const string CrashLogEmail = " support@vendor.example ";
		
		public const string DllExtension = ".dll";

		/// <summary>
		/// In this format {0} takes an e-mail address; in the next one {0} takes a file name and
		/// {1} an e-mail address.
		/// </summary>
		public const string CrashLogHeaderTextFormatFallback = "This text file was created because the program crashed. Please e-mail this file to {0} so we can diagnose and fix the problem.";
		public const string StartupUnhandledErrorFormatFallback = "There was an unhandled error, and the application must be closed. Refer to the file '{0}', in your data folder, for more information. Email: {1}";
	}
}

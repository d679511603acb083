/*
 * Static helpers for the drawing tools. They cover file backup rotation and restore using numbered
 * "(n)" copies, cleanup of old job or config files by creation time, loading and saving of .sym
 * tool symbol files, and lookup of support files across configured folders in a fixed priority
 * order. They also build config, log and document paths, send HTTP requests with encrypted query
 * values, and parse or format strings, numbers and point ranges. No static state is kept: settings
 * come in through the DrawAreaControl or CurrentSettings passed to each call.
 * GetMatchingFilesAndFolders and GetBackupFolderFiles are shared by the backup, restore, cleanup
 * and support searches. A restore depends on BackupExistingFile having first renamed the live file
 * to name(1) with the "$" backup extension.
 */
using System;
using File_MCD;
using Base;
using Base.Drawing;
using Base.Images;
using JaltaRa;
using ResourcesBase;
using ControlBase;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SUtil = JaltaRa.SurveyMaths;
using System.Net;
using CommonSettings;

namespace DrawTools
{
	/// <summary>
	/// DRAWING TOOLS - UTILITY FUNCTIONS
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// Builds a thumbnail of fullSizeImage and redraws it into a new 24-bit bitmap. When
		/// txtText is not empty, it also stretches the embedded watermark across the bottom fifth
		/// and draws the text in white over the whole picture. The result replaces whatever
		/// newImage held on entry. fullSizeImage is disposed inside, so the caller must not use it
		/// after this call.
		/// </summary>
		public static void CreateThumbNailImage(BitmapObject fullSizeImage, ref BitmapObject newImage, int NewWidth, int NewHeight, string txtText, object transObject)
		{
			// The executing assembly is where the embedded watermark GIF resource is read from.
			Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();

			fullSizeImage.RotateFlip(180, false);
			fullSizeImage.RotateFlip(180, false);

			float ratio = fullSizeImage.Width / (float)fullSizeImage.Height;
			// newImage is overwritten here, so any bitmap the caller passed in through the ref
			// parameter is dropped.
			newImage = ImageTools.GetBitmapObject(fullSizeImage.GetThumbnailImage(NewWidth, NewHeight));

			// The source is no longer needed once the thumbnail exists. Disposing it here makes
			// the caller's object unusable afterwards.
			fullSizeImage.Dispose();

			int width = newImage.Width;
			int height = newImage.Height;
			// Drawing goes into a fresh 24bpp bitmap with the thumbnail's size and resolution, so
			// the output pixel format is fixed whatever the source format was.
			BitmapObject bitmapObject = ImageTools.GetBitmapObject(width, height, "Format24bppRgb");
			bitmapObject.SetResolution(newImage.HorizontalResolution, newImage.VerticalResolution);
			BitmapObject bitmapLogo = null;

			using (GraphicsObject gs = Platform.GetGraphics(bitmapObject, Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.job)))
			{
				// The watermark is loaded on every call but drawn only in the text branch. It is
				// disposed at the end in both cases.
				bitmapLogo = ImageTools.GetBitmapObject(assembly.GetManifestResourceStream("DrawTools.Resources.watermark.GIF"));
				int logoWidth = bitmapLogo.Width;
				int logoHeight = bitmapLogo.Height;

				// Copies the thumbnail into the 24bpp target so that the text pass below draws
				// onto the same surface that is returned.
				DrawingToolsEx.DrawImage(gs, newImage, width, height);
			}

			BitmapObject returnImage = bitmapObject;
			if (!String.IsNullOrEmpty(txtText))
			{
				using (GraphicsObject gs2 = Platform.GetGraphics(returnImage, Base.Drawing.GraphicsObject.StatisticsSubject(Base.Drawing.GraphicsObject.StatisticsSource.job)))
				{
					int x = 0;
					// The watermark band starts at 80% of the height, using integer maths. For a
					// 200-pixel-high thumbnail, y is 160 and height2 is 40, so the logo fills the
					// bottom 40 rows across the full width.
					int y = 80 * newImage.Height / 100;
					int imageWidth = newImage.Width;
					int height2 = newImage.Height - y;

					DrawingToolsEx.DrawImage(gs2, bitmapLogo, x, y, imageWidth, height2, transObject);

					using (PenManager pm = Platform.GetPenManager())
					{
						// A fully opaque white pen (ARGB 255,255,255,255) is set on the graphics
						// object before the text is drawn, so the text picks up this colour.
						pm.Set(new Pen(Base.Drawing.Color.FromArgb(255, 255, 255, 255)));
						gs2.SetPens(pm);

						// The text rectangle is the whole image, not just the watermark band. The
						// -1 size argument is passed through to DrawTextInRectangle as it stands.
						DrawingToolsEx.DrawTextInRectangle(gs2, txtText, "Comic Sans MS", -1, new Base.Drawing.Rectangle(0, 0, newImage.Width, newImage.Height), true);
					}
				}
			}

			// newImage ends up as the composed 24bpp bitmap whether or not text was drawn.
			newImage = returnImage;
			bitmapLogo.Dispose();
		}

		/// <summary>
		/// Opens a manifest resource of the executing assembly by its full dotted name and throws
		/// when it is absent. The caller owns the returned stream and must dispose it.
		/// </summary>
		public static Stream GetEmbeddedMenuXMLFile(string folderPath, string fileName)
		{
			Assembly assembly = System.Reflection.Assembly.Load(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
			// The name is plain concatenation, so folderPath must already end with the dot
			// separator used in manifest names. For example, "DrawTools.XML.DGS." plus
			// "Menus.x.svg" gives "DrawTools.XML.DGS.Menus.x.svg", which matches the prefixes
			// built by GetXMLFileSuffix.
			string name = folderPath + string.Format("{0}", fileName);
			Stream manifestResourceStream = assembly.GetManifestResourceStream(name);
			if (manifestResourceStream == null)
				throw new Exception("Could not locate the embedded resource. " + name);

			return manifestResourceStream;
		}

		public static string GetValidSendMessageString(string data)
		{
			//rest or PCAPI SendMessage() does not use validate XML, user may input ampersand, or other invalid XML characters, and need to be corrected
			if (string.IsNullOrEmpty(data))
				return "<null>";

			// Only angle brackets are changed, so the brackets added below are the only ones in
			// the result. For example, "a<b>" becomes "<a(b)>". Other characters, ampersands
			// included, pass through unchanged.
			data = data.Replace('<', '(');
			data = data.Replace('>', ')');

			return "<" + data + ">";
		}

		/// <summary>
		/// Keeps only the characters that Char.IsDigit accepts, so "12-3a4" becomes "1234". A
		/// string with no digits gives "", while null or "" is returned as it was passed in.
		/// </summary>
		public static string GetCleanNumber(string data)
		{
			if (string.IsNullOrEmpty(data))
				return data;

			StringBuilder sb = new StringBuilder();
			foreach (Char ch in data)
				if (Char.IsDigit(ch))
					sb.Append(ch);

			return sb.ToString();
		}

		/// <summary>
		/// Runs the data-file backup and writes one time-stamped line to the job log either way.
		/// BackupExistingFile returns false only for an empty file name, so the error line appears
		/// only in that case.
		/// </summary>
		public static bool BackupFile(string fileName, JobLogManager JobLogMng, bool saveAsDXF)
		{
			bool result = BackupExistingDataFile(fileName, saveAsDXF);
			if (result)
				JobLogMng.WriteLine(DateTime.Now.ToString() + " Bkp Saved. File: " + fileName);
			else
				JobLogMng.WriteLine(DateTime.Now.ToString() + " ERROR: NO Backup for " + fileName);
			return result;
		}

		/// <summary>
		/// Chooses the extension pair for the rotation. The second extension of each pair, with "$"
		/// appended, is what the renamed backups carry, and files with either extension count as
		/// existing backups.
		/// </summary>
		public static bool BackupExistingDataFile(string fileexisting, bool dxfFormat)
		{
			if (dxfFormat)
				return BackupExistingFile(fileexisting, ".DXF", ".DXF$");

			return BackupExistingFile(fileexisting, ".MCD", ".MCD$");
		}

		/// <summary>
		/// Mirrors BackupExistingDataFile, so a restore looks for the same extension pair that the
		/// backup wrote.
		/// </summary>
		public static bool RestoreBackupAfterError(string fileexisting, bool dxfFormat)
		{
			if (dxfFormat)
				return RestoreBackupAfterError(fileexisting, ".DXF", ".DXF$");

			return RestoreBackupAfterError(fileexisting, ".MCD", ".MCD$");
		}

		public static bool BackupExistingXMLFile(string fileexisting)
		{
			return BackupExistingXMLFile(fileexisting, false);
		}

		/// <summary>
		/// Rotates the XML file's backups, then optionally deletes the live file. The rotation
		/// normally copies and deletes the live file already, so the delete only matters when the
		/// file is still there afterwards.
		/// </summary>
		public static bool BackupExistingXMLFile(string fileexisting, bool andDelete)
		{
			bool backupResult = BackupExistingFile(fileexisting, ".XML", ".XML$");
			if (andDelete)
			{
				// Any delete failure is swallowed, so the return value reflects only the backup
				// step.
				try
				{
					if (File.Exists(fileexisting))
						File.Delete(fileexisting);
				}
				catch { }//just in case another process has hold of the file.
			}
			return backupResult;
		}
        // This is a major clean up routine for jobs
		public static void RemoveOldJobOrConfigFiles(string filePath, int keepOldest, bool digitPrefixOnly, string matchPrefix, string[] fileTypes)
		{
			string matchPath = Path.GetDirectoryName(filePath);
			string nameIn = Path.GetFileNameWithoutExtension(filePath);
			string errorMessage = "";
			if (! Directory.Exists(matchPath))
				return;

			// Folders are excluded. A null result means nothing matched, the folder could not be
			// read, or the error text went into errorMessage.
			string[] exts = GetMatchingFilesAndFolders(matchPath, fileTypes, ref errorMessage, false , false);
			if (exts == null)
				return;
			if (!string.IsNullOrEmpty(matchPrefix))
			{
				for (int i = 0; i < exts.Length; i++)
				{
					bool removeFile = false;
					string name = exts[i];
					if (!string.IsNullOrEmpty(name))
					{
						string nameOut = Path.GetFileNameWithoutExtension(name);
						// StartsWith here is case-sensitive, so a prefix "mc" does not match
						// "MC0001".
						if (!nameOut.StartsWith(matchPrefix))
							removeFile = true; //other file 
						
					}
					if (removeFile)
						exts[i] = ""; //other file 
				}
				
			}
			if (digitPrefixOnly)
			{
				for (int i = 0; i<exts.Length; i++)
				{
					bool removeFile = false;
					string name = exts[i];
					if (!string.IsNullOrEmpty(name))
					{
						string nameOut = Path.GetFileNameWithoutExtension(name);
						// IsValidFile has already dropped files with empty names, so nameOut[0] is
						// always present for listed entries.
						char ch = nameOut[0];
						if (!string.IsNullOrEmpty(matchPrefix))
						{
							// With a prefix, the character right after it is tested. With prefix
							// "mc", "mc0001" is kept because of '0', and "mcnotes" is blanked
							// because of 'n'. A name equal to the prefix tests ' ' and is blanked.
							ch = nameOut.Length > matchPrefix.Length ? nameOut[matchPrefix.Length] : ' ';
						}
						if (!string.IsNullOrEmpty(nameOut) && !Char.IsDigit(ch))
							removeFile = true;//remove it user created
						
					}
					if (removeFile)
						exts[i] = "";//remove it user created
				}
			}

			// Files are keyed by creation ticks. A second file with the same ticks is skipped, so
			// it is never a candidate for deletion.
			SortedList<long, string> filesByTimeCreated = new SortedList<long, string>();
			for (int i = 0; i < exts.Length; i++)
			{
				string file = exts[i];
				if (!string.IsNullOrEmpty(file))
				{
					DateTime fileTimeCreated = File.GetCreationTime(file);
					if (!filesByTimeCreated.ContainsKey(fileTimeCreated.Ticks))
						filesByTimeCreated.Add(fileTimeCreated.Ticks, file);
				}
			}
			ArrayList removeFiles = new ArrayList() ;
			ArrayList times = new ArrayList();
			foreach (long times1 in filesByTimeCreated.Keys)
			{
				times.Add(times1);
			}
			// The SortedList keys are already ascending. After sorting, index 0 is the oldest
			// file.
			times.Sort();
			int j = times.Count;
			// j counts down from the total. Entries are marked while more than keepOldest remain,
			// so the marked ones are always the oldest.
			for (int i = 0; i < times.Count; i++)
			{
				if (j > keepOldest)
					removeFiles.Add(filesByTimeCreated[(long)times[i]]);
				j--;
			}

			foreach (string rfile in removeFiles)
			{
				if (File.Exists(rfile))
					File.Delete(rfile);
			}
		}

		/// <summary>
		/// Finds a backup of fileexisting through GetBackupFolderFile, which prefers the "(1)"
		/// file, and copies it over the live file. It returns false when the name is empty, the
		/// folder is missing, or no backup name was found.
		/// </summary>
		public static bool RestoreBackupAfterError(string fileexisting, string ext1, string ext2)
		{
			if (string.IsNullOrEmpty(fileexisting))
				return false;

			string path = Path.GetDirectoryName(fileexisting);
			string name = Path.GetFileNameWithoutExtension(fileexisting);
			if (Directory.Exists(path))
			{
				// CopyFileAlways returns a non-empty string whenever it was given a source, so
				// success here means that a backup candidate existed.
				if (!string.IsNullOrEmpty(CopyFileAlways(GetBackupFolderFile(name, path, new string[] { ext1, ext2 }), fileexisting)))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Shifts existing name(n) backups up by one number, working from the highest sorted name
		/// downwards, then renames the live file to name(1) with the backup extension ext2. It
		/// returns false only for an empty name. It still returns true when the folder is missing,
		/// in which case nothing was renamed.
		/// </summary>
		public static bool BackupExistingFile(string fileexisting, string ext1, string ext2)
		{
			if (string.IsNullOrEmpty(fileexisting))
				return false;

			string path = Path.GetDirectoryName(fileexisting);
			string name = Path.GetFileNameWithoutExtension(fileexisting);
			if (Directory.Exists(path))
			{
				SortedList<string, bool> names = GetBackupFolderFiles(name, path, new string[] { ext1, ext2});
				// Rotation depth. backupNumber is the number the first renamed backup gets. With fewer
				// than 6 backups it is count + 1. For example, with 3 backups they become (4), (3)
				// and (2) in reverse sorted order, and the live file then becomes (1).
				int maxBackups = 6;
				int backupNumber = maxBackups - 1;
				if (names.Keys.Count < maxBackups)
					backupNumber = names.Keys.Count + 1;

				if (backupNumber < 1)
					backupNumber = 1;

				// Walking from the highest key down means each rename target has already been
				// moved out of the way. With five backups, backupNumber starts at 6, so the
				// highest-sorted one is deleted and (4)…(1) become (5)…(2).
				for (int j = names.Keys.Count - 1; j > -1; j--)
				{
					string backupFile = names.Keys[j];
					// The live file itself is skipped in case its own name happens to fit the
					// "(digit)" pattern.
					if (!string.Equals(backupFile, fileexisting, StringComparison.InvariantCultureIgnoreCase))
					{
						if (backupNumber == maxBackups)
						{
							if (File.Exists(backupFile))
								File.Delete(backupFile);
						}
						else
							RenameExistingFile(backupFile, name + "(" + backupNumber.ToString() + ")", ext2);

						System.Threading.Thread.Sleep(20);
						backupNumber--;
					}
				}
			}
			
			// The live file always goes to name(1). RenameExistingFile copies and deletes it, so
			// after this call the original path is free for the next save.
			RenameExistingFile(fileexisting, name+"(1)", ext2);
			return true;
		}

		/// <summary>
		/// Returns the full paths in folderPath whose extension is one of matchExts
		/// (case-insensitive) and whose name is fileName followed by "(digit)". The result is keyed
		/// by path and sorted, and holds single digits only, so the sort order follows the backup
		/// number.
		/// </summary>
		public static SortedList<string, bool> GetBackupFolderFiles(string fileName, string folderPath, string[] matchExts)
		{
			SortedList<string, bool> list = new SortedList<string, bool>();

			string errorMessage = "";
			string[] files = GetMatchingFilesAndFolders(folderPath, matchExts, ref errorMessage, false, false);
			if (files != null)
			{
				foreach (string file in files)
				{
					string fileNameOnly = Path.GetFileNameWithoutExtension(file);
					// A match needs the name to start with fileName and have exactly three
					// characters after it, a digit in parentheses. For fileName "job", "job(2)"
					// matches, but "jobabc" and "job(12)" do not.
					if(fileNameOnly.StartsWith(fileName) && fileNameOnly.Length > 3 && fileNameOnly[fileNameOnly.Length - 3] == '(' && Char.IsDigit(fileNameOnly[fileNameOnly.Length - 2]) && fileNameOnly[fileNameOnly.Length - 1] == ')')
					{
						// StartsWith above is case-sensitive and this check is not, so the name's
						// case must still match fileName for the file to be listed.
						if(string.Equals(fileName, fileNameOnly.Substring(0, fileNameOnly.Length - 3), StringComparison.InvariantCultureIgnoreCase))
							list.Add(file, true);
					}
				}
			}
			return list;
		}

		public static void DeleteBackups(string fileNameAndPath)
		{
			// By default only the "$" backup extensions are matched, so live files that happen to
			// be named "(n)" are not touched.
			DeleteBackups(fileNameAndPath, new string[] { ".MCD$", ".DXF$" });
		}

		/// <summary>
		/// Deletes up to five of fileNameAndPath's backups numbered (1) to (5), in sorted order.
		/// Backups numbered (0) or (6)–(9) are left alone.
		/// </summary>
		public static void DeleteBackups(string fileNameAndPath, string[] matchExts)
		{
			String path = Path.GetDirectoryName(fileNameAndPath);
			String name = Path.GetFileNameWithoutExtension(fileNameAndPath);
			SortedList<string, bool> backupFiles = GetBackupFolderFiles(name, path, matchExts);
			int count = 0;
			foreach (string fileName in backupFiles.Keys)
			{
				string fileNameOnly = Path.GetFileNameWithoutExtension(fileName);

				//count undo count from + 1, because this executes after the next save!
				if (fileNameOnly.Length > 3)
				{
					string strx = fileNameOnly.Substring(fileNameOnly.Length - 3);
					if (strx == "(1)" || strx == "(2)" || strx == "(3)" || strx == "(4)" || strx == "(5)")
					{
						File.Delete(fileName);
						count++;
					}
				}
				if (count > 4)
					break;
			}
		}

		/// <summary>
		/// Picks the backup to restore from. If a "(1)" file exists it is returned; otherwise the
		/// last path in sorted order, which is the highest number, is returned. It returns "" when
		/// there are no backups. When "(1)" files exist with both extensions, the later sorted one
		/// wins.
		/// </summary>
		public static string GetBackupFolderFile(string fileName, string folderPath, string[] matchExts)
		{
			string aFile = "";
			string oldestFile = "";
			SortedList<string, bool> files = GetBackupFolderFiles(fileName, folderPath, matchExts);
			foreach(string test in files.Keys)
			{
				string fileNameOnly = Path.GetFileNameWithoutExtension(test);
				if (fileNameOnly.Length > 3)
				{
					if (fileNameOnly.Substring(fileNameOnly.Length - 3) == "(1)")
						oldestFile = test;
					aFile = test;
				}
			}
			if (string.IsNullOrEmpty(oldestFile))
				return aFile;

			return oldestFile;
		}

		/// <summary>
		/// Directories are renamed without an added extension, because the three-argument overload
		/// then takes the directory's own extension. Files get GetActiveDocumentExtension, which
		/// turns ".mcd$" or ".dxf$" into ".mcd" or ".dxf", so renaming a backup gives it a live
		/// extension.
		/// </summary>
		public static string RenameExistingFile(string pathandfileexisting, string filetarget)
		{
			if (string.IsNullOrEmpty(pathandfileexisting))
				return "";

			if (Directory.Exists(pathandfileexisting))
				return RenameExistingFile(pathandfileexisting, filetarget, "");

			return RenameExistingFile(pathandfileexisting, filetarget, GetActiveDocumentExtension(pathandfileexisting));
		}

		/// <summary>
		/// Copies only when the target is absent. In both cases the target path is returned.
		/// </summary>
		public static string CopyFileIfNew(string testPathFR, string testPathTO)
		{
			if (!File.Exists(testPathTO))
				return CopyFileAlways(testPathFR, testPathTO);
			return testPathTO;
		}

		/// <summary>
		/// Copies the source over the target, deleting the target first so that File.Copy does not
		/// fail on an existing file. It returns the target path even when the source does not
		/// exist. A non-empty result therefore only shows that a source path was given, not that a
		/// copy happened.
		/// </summary>
		public static string CopyFileAlways(string pathandfileexisting, string pathandfiletarget)
		{
			if (string.IsNullOrEmpty(pathandfileexisting))
				return "";

			// CompareTo is case-sensitive, so the same file given with different letter case still
			// goes through the delete-then-copy path.
			if (pathandfileexisting.CompareTo(pathandfiletarget) == 0)
				return pathandfiletarget;

			if (File.Exists(pathandfileexisting))
			{
				if (File.Exists(pathandfiletarget))
					File.Delete(pathandfiletarget);
				File.Copy(pathandfileexisting, pathandfiletarget); 
			}
			return pathandfiletarget;
		}

		/// <summary>
		/// Moves pathandfileexisting to filetarget+ext in the same folder, with copy then delete
		/// for files and Directory.Move for folders. An empty ext means the source's own extension
		/// is kept. It returns the path actually used, which may carry a number suffix, or "" for
		/// empty input.
		/// </summary>
		public static string RenameExistingFile(string pathandfileexisting, string filetarget, string ext)
		{
			//checked existing file exists and rename it to target, old file is deleted.
			if (string.IsNullOrEmpty(pathandfileexisting))
				return "";

			if (string.IsNullOrEmpty(ext))
				ext = Path.GetExtension(pathandfileexisting);

			string path = Path.GetDirectoryName(pathandfileexisting);
			string targetFile = path + Path.DirectorySeparatorChar + filetarget + ext;

			if (pathandfileexisting.CompareTo(targetFile) == 0)
				return targetFile;

			// When neither a source file nor a target file exists, the source is treated as a
			// possible directory and moved if the target directory is free. The target path is
			// returned either way.
			if (File.Exists(pathandfileexisting) == false && File.Exists(targetFile) == false)
			{
				if(Directory.Exists(pathandfileexisting) && ! Directory.Exists(targetFile))
					Directory.Move(pathandfileexisting, targetFile);
				return targetFile;
			}

			//find first clear target file name.
			int suffixNumber = 1;
			// Taken names are skipped by appending a counter to the base name. If "job(1).MCD$"
			// exists, the next tries are "job(1)1.MCD$", then "job(1)2.MCD$". Those names no
			// longer fit the "(digit)" backup pattern.
			while (File.Exists(targetFile))
			{
				targetFile = path + Path.DirectorySeparatorChar + filetarget + suffixNumber + ext;
				suffixNumber++;
			}

			// The source is checked again because it may be absent while the target exists. In
			// that case the free name is returned without copying anything.
			if (File.Exists(pathandfileexisting))
			{
				File.Copy(pathandfileexisting, targetFile);
				File.Delete(pathandfileexisting);
			}

			return targetFile;
		}

		public static string CopyExistingFileWithSuffixAndVersion(string pathandfileexisting, string suffix)
		{
			string pathCopy = Path.GetDirectoryName(pathandfileexisting);
			return CopyExistingFileWithSuffixAndVersion(pathandfileexisting, pathCopy, suffix);
		}

		/// <summary>
		/// Copies a file or directory into pathCopy under the first free name. For a file "job.mcd"
		/// with suffix "-copy", it tries "job-copy.mcd", then "job-copy_1.mcd", "job-copy_2.mcd"
		/// and so on. Directories get "name", then "name_1" and so on, without the suffix. Any
		/// exception gives "".
		/// </summary>
		public static string CopyExistingFileWithSuffixAndVersion(string pathandfileexisting, string pathCopy, string suffix)
		{
			if (string.IsNullOrEmpty(pathandfileexisting))
				return "";

			bool dir = Directory.Exists(pathandfileexisting);
			string targetFile = pathandfileexisting;
			try
			{
				string ext = Path.GetExtension(pathandfileexisting);
				// For a directory, the text after its last dot counts as an extension and is left
				// out, so a folder "v1.2" is copied as "v1".
				string fileName = Path.GetFileNameWithoutExtension(pathandfileexisting);
				if (dir)
					targetFile = pathCopy + Path.DirectorySeparatorChar + fileName;
				else
					targetFile = pathCopy + Path.DirectorySeparatorChar + fileName + suffix + ext;

				//find first clear target file name.
				int suffixNumber = 1;
				while (true)
				{
					if (dir)
					{
						if (!Directory.Exists(targetFile))
							break;
						targetFile = pathCopy + Path.DirectorySeparatorChar + fileName + "_" + suffixNumber;
					}
					else
					{
						if (!File.Exists(targetFile))
							break;
						targetFile = pathCopy + Path.DirectorySeparatorChar + fileName + suffix + "_" + suffixNumber + ext;
					}
					suffixNumber++;
				}

				if (dir)
					CopyDirectory(pathandfileexisting, targetFile);
				else
					File.Copy(pathandfileexisting, targetFile);
			}
			catch
			{
				return "";
			}

			return targetFile;
		}
		/// <summary>
		/// Copy
		/// </summary>
		/// <param name="sourceDirectory">Source path</param>
		/// <param name="targetDirectory">Target path</param>
		public static void CopyDirectory(string sourceDirectory, string targetDirectory)
		{
			var diSource = new DirectoryInfo(sourceDirectory);
			var diTarget = new DirectoryInfo(targetDirectory);

			CopyAllInDirectory(diSource, diTarget);
		}
		/// <summary>
		/// Copy all 
		/// </summary>
		/// <param name="source">Source</param>
		/// <param name="target">Target</param>
		public static void CopyAllInDirectory(DirectoryInfo source, DirectoryInfo target)
		{
			// The target is created first, so copying into a path that does not exist works. Files
			// that are already there are overwritten through the true argument of CopyTo.
			Directory.CreateDirectory(target.FullName);

			// Copy each file into the new directory.
			foreach (FileInfo fi in source.GetFiles())
				fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
			

			// Copy each subdirectory using recursion.
			foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
			{
				// Each subdirectory is created under the target and filled recursively, which
				// keeps the source tree's full depth.
				var nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
				CopyAllInDirectory(diSourceSubDir, nextTargetSubDir);
			}
		}

		public static void RestoreFile(string fileName, JobLogManager JobLogMng)
		{
			// Uses the default "$" backup suffix with no version, so "job.mcd" is restored from
			// "job.mcd$".
			RestoreFile(fileName, JobLogMng, "$", null);
		}

		/// <summary>
		/// Replaces fileName with its backup and first copies the current file aside to
		/// fileName+suffix+"Error". With version "(2)", the backup is "job(2).mcd$", but the side
		/// copy is still "job.mcd$Error". It returns true only after a copy succeeded; a missing
		/// backup or any exception gives false, and an exception is logged when a log manager is
		/// supplied.
		/// </summary>
		public static bool RestoreFile(string fileName, JobLogManager JobLogMng, string suffix, string version)
		{
			string orig = fileName + suffix;
			string err = fileName + suffix + "Error";

			if (!string.IsNullOrEmpty(version))
			{
				orig = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + version + Path.GetExtension(fileName)+suffix);
			}

			try
			{
				if (File.Exists(orig))
				{
					// The failed current file is kept as the Error copy before deletion, replacing
					// any Error copy from an earlier restore.
					if (File.Exists(fileName))
					{
						if (File.Exists(err))
							File.Delete(err);
						File.Copy(fileName, err);
						File.Delete(fileName);
					}
					File.Copy(orig, fileName);
					if(JobLogMng != null)
						JobLogMng.WriteLine(DateTime.Now.ToString() + " File restored after Save FAILED " + fileName);
					return true;
				}
			}
			catch
			{
				if (JobLogMng != null)
					JobLogMng.WriteLine(DateTime.Now.ToString() + " ERROR: NO Restore from "+orig+" to " + fileName);
			}
			return false;
		}
        // GET & LOAD FILE SYSTEM USER SYMBOLS
		public static bool GetSymbolOffsetChanged(string sym1path, string sym2path)
		{
			SymbolLathe sym1 = GetSymbolLatheFromFileSystem(sym1path);
			SymbolLathe sym2 = GetSymbolLatheFromFileSystem(sym2path);
			if (sym1 == null || sym2 == null)
				return true;

			if (!sym1.IsSameOffset(sym2))
				return true;

			return false;
		}

		/// <summary>
		/// Falls back to the bare file name when the file is not a lathe symbol.
		/// </summary>
		public static string GetSymbolLatheDescription(string path, bool shortText, bool imperial)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			SymbolLathe sym = GetSymbolLatheFromFileSystem(path);
			if( sym != null )
				return sym.GetDescription(name, shortText, imperial);

			return name;
		}

		/// <summary>
		/// Writes a default tool file for each standard cut-station tool that has no file yet.
		/// Files are matched by name only, ignoring case and extension. The names and types arrays
		/// are used as parallel arrays, and the index is also passed on as the tool ID. Nothing
		/// happens when the folder does not exist.
		/// </summary>
		public static void CreateStandardCutStationTools(string folderpath)
		{
			string[] stds = SymbolCutStation.GetStandardToolNames();
			Symbols.CutStationToolType[] types = SymbolCutStation.GetStandardToolTypes();

			List<int> havealready = new List<int>();
			if (Directory.Exists(folderpath))
			{
				String[] filePaths = Directory.GetFiles(folderpath);
				
				foreach (String path in filePaths)
				{
					if (!String.IsNullOrEmpty(path) && File.Exists(path))
					{
						for(int i=0;i<stds.Length;i++)
						{
							if(string.Compare(Path.GetFileNameWithoutExtension(path), stds[i], StringComparison.OrdinalIgnoreCase) == 0)
							{
								havealready.Add(i);
								break;
							}
						}
					}
				}
				// Only indexes missing from havealready are created, so running this again leaves
				// existing tool files untouched.
				for (int i = 0; i < stds.Length; i++)
				{
					bool havealreadyFound = false;
					for (int j = 0; j < havealready.Count; j++)
					{
						if (havealready[j] == i)
						{
							havealreadyFound = true;
							break;
						}
					}
					if (! havealreadyFound)
					{
						CreateStandardCutStationTool(folderpath, stds[i], types[i], i);
					}
				}
			}
		}

		public static void CreateStandardCutStationTool(string folderpath, string name, Symbols.CutStationToolType type, int toolID)
		{
			// The path has no extension; FileManagerBase is given "sym" for that. The default
			// geometry and a SymbolLathe wrapping the cut-station symbol are saved together.
			SymbolCutStation symCS = new SymbolCutStation(type, name, SymbolCutStation.IsReferenceTool(toolID));
			SaveSymbolWorker(Path.Combine(folderpath, name), symCS.GetDefaultCutStationGeometry(), new SymbolLathe(symCS));
		}

		/// <summary>
		/// Serialises the symbol to XML and delegates to the string overload.
		/// </summary>
		public static string SaveSymbolWorker(string path, ArrayList geometry, SymbolBase symbol)
		{
			return SaveSymbolWorker(path, geometry, symbol.GetXMLString());
		}

		/// <summary>
		/// Returns "" on success or a message describing the failure; it never throws. A null or
		/// empty path, no geometry, and file I/O exceptions each give their own message.
		/// </summary>
		public static string SaveSymbolWorker(string path, ArrayList geometry, string symbolXmlString)
		{
			if (string.IsNullOrEmpty(path))
				return "SaveSymbolWorker: Path null!";

			if (geometry == null || geometry.Count == 0)
				return "SaveSymbolWorker: No Geometry!";

			try
			{
				using (FileManagerBase mgr = new FileManagerBase(path, "sym"))
					mgr.SymbolSave(geometry, symbolXmlString);
			}
			catch(Exception exc)
			{
				return "SaveSymbolWorker: File I/O Error: " + exc.Message;
			}
			return "";
		}

		/// <summary>
		/// Builds one XML log string for each symbol file in the folder. Only the exact extensions
		/// ".sym" and ".SYM" are picked, so a mixed-case ".Sym" is skipped.
		/// </summary>
		public static ArrayList GetToolsLogData(string folderpath, bool lathe)
		{
			ArrayList list = new ArrayList();
			
			if (Directory.Exists(folderpath))
			{
				String[] filePaths = Directory.GetFiles(folderpath);
				foreach (String path in filePaths)
				{
					if (!String.IsNullOrEmpty(path) && File.Exists(path))
					{
						string ext = Path.GetExtension(path);
						if (ext == ".sym" || ext == ".SYM")
							list.Add(GetToolLogData(path, lathe));
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Returns the lathe log entry XML when the file holds SymbolLathe control data. Otherwise
		/// it returns a small element with status "N/A" and the path, so each listed file still
		/// gives one entry.
		/// </summary>
		public static string GetToolLogData(string filepath, bool lathe)
		{
			System.Collections.ArrayList seg = new ArrayList();
			File_MCD.MCsymbolfile symbolFile = new File_MCD.MCsymbolfile(filepath, seg);
			if (symbolFile.HasControlData() && (symbolFile.ControlData is SymbolLathe))
			{
				return (new SymbolLatheLogEntry((SymbolLathe)symbolFile.ControlData, lathe, filepath)).GetXMLString();
			}
			return "<symbol status=\"N/A\"><path>" + filepath + "</path></symbol>";
		}

		/// <summary>
		/// Applies UpdateLatheReferenceTool to every file in the folder except skipPath (compared
		/// ignoring case), whatever its extension.
		/// </summary>
		public static void UpdateAllLatheReferenceTools(string folderpath, string skipPath, bool refOnly)
		{
			if (Directory.Exists(folderpath))
			{
				String[] filePaths = Directory.GetFiles(folderpath);
				foreach (String path in filePaths)
				{
					if (!String.IsNullOrEmpty(path) && File.Exists(path) && string.Compare(skipPath, path, StringComparison.OrdinalIgnoreCase) != 0)
					{
						UpdateLatheReferenceTool(path, refOnly);
					}
				}
			}
		}

		/// <summary>
		/// With refOnly true, only reference tools are cleared; with refOnly false, only
		/// non-reference tools are. A changed file is saved back with the same seg list that was
		/// passed to the reader. SaveSymbolWorker returns an error string and writes nothing if
		/// that list is empty.
		/// </summary>
		public static void UpdateLatheReferenceTool(string filepath, bool refOnly)
		{
			System.Collections.ArrayList seg = new ArrayList();
			File_MCD.MCsymbolfile symbolFile = new File_MCD.MCsymbolfile(filepath, seg);
			if (symbolFile.HasControlData() && (symbolFile.ControlData is SymbolLathe))
			{
				bool save = false;
				bool isRef = ((SymbolLathe)symbolFile.ControlData).IsReference;

				if (refOnly & isRef)
				{
					((SymbolLathe)symbolFile.ControlData).ClearReferenceAndOffset();
					save = true;
				}
				else if (!refOnly && !isRef)
				{
					((SymbolLathe)symbolFile.ControlData).ClearReferenceAndOffset();
					save = true;
				}
				if (save)
				{
					Utility.SaveSymbolWorker(filepath, seg, (SymbolLathe)symbolFile.ControlData);
				}
			}
		}

		/// <summary>
		/// Returns null when the file has no control data or the data is not a SymbolLathe.
		/// </summary>
		public static SymbolLathe GetSymbolLatheFromFileSystem(string path)
		{
			MCsymbolfile symbolFile = new File_MCD.MCsymbolfile(path);
			if (symbolFile.HasControlData() && (symbolFile.ControlData is SymbolLathe))
			{
				return (SymbolLathe)symbolFile.ControlData;
			}
			return null;
		}

		//LOAD AND SAVE SYSTEM USER SYMBOLS END

        // EXPORT FILES
		public static string GetExportFilePathAndName(string fileName, string extNoDot, bool addExt)
		{
			StringBuilder sb = new StringBuilder();
			// With no file name, exports go to "valronia" in the program folder.
			if (String.IsNullOrEmpty(fileName))
			{
				sb.Append(Platform.StartupPath);
				sb.Append(Path.DirectorySeparatorChar);
				sb.Append("valronia");
			}
			else
			{
				sb.Append(fileName);
			}
			
			// The dot is added here, so extNoDot must not start with one. For example, fileName
			// "out" with "dxf" gives "out.dxf".
			if (addExt)
			{
				sb.Append(".");
				sb.Append(extNoDot);
			}
			return sb.ToString();
		}
		/// <summary>
		/// The file's folder is kept and the name is replaced by nameOrSuffix. Without a file path,
		/// the fixed export name plus nameOrSuffix is placed in dataFilesPath. This overload
		/// differs from the one above only by the type of its third parameter.
		/// </summary>
		public static string GetExportFilePathAndName(string fileFolderPath, string nameOrSuffix, string dataFilesPath)
		{
			StringBuilder sb = new StringBuilder();
			if (String.IsNullOrEmpty(fileFolderPath))
			{
				sb.Append(dataFilesPath);
				sb.Append(Path.DirectorySeparatorChar);
				sb.Append("valronia" + nameOrSuffix);
			}
			else
			{
				sb.Append(Path.GetDirectoryName(fileFolderPath));
				sb.Append(Path.DirectorySeparatorChar);
				sb.Append(nameOrSuffix);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Drops everything from the last directory separator on, so "a\b\c.txt" gives "a\b" and
		/// "a\b\" gives "a\b". Paths of length 2 or less, or with no separator, are returned
		/// unchanged.
		/// </summary>
		public static string GetBasePath(string path)
		{
			string returnPath = path;
			if (!string.IsNullOrEmpty(path) && path.Length > 2 && path.IndexOf(Path.DirectorySeparatorChar) > -1)
			{
				int index = path.LastIndexOf(Path.DirectorySeparatorChar);
				if (index > -1 && index < path.Length )
				{
					returnPath=path.Substring(0, index);
				}
			}
			return returnPath;
		}

		public  static string GetCleanPath(string path)
		{
			string returnPath = path;
			if (!string.IsNullOrEmpty(path) && path.Length > 8 && path.Contains("file:") && path.StartsWith("file:///"))
			{
				returnPath = path.Substring(8);
			}
			return returnPath;
		}

		// Finding a file in search path
		public static string FindSupportPath(DrawAreaControl dac, string jobname)
		{
			bool found = false;
			string path = "";
			string datapath = dac.GetApp().PgmSet.GetGeneralSettings.DataFiles;
			string supportpath = dac.GetApp().PgmSet.GetGeneralSettings.SupportPath;
			bool searchcurrent = dac.GetApp().PgmSet.GetGeneralSettings.SearchCurrent;
			bool searchsupport = dac.GetApp().PgmSet.GetGeneralSettings.SearchSupport;
			bool searchdata = dac.GetApp().PgmSet.GetGeneralSettings.SearchDataFile;
			bool searchprogram = dac.GetApp().PgmSet.GetGeneralSettings.SearchProgram;
			
			if (!string.IsNullOrEmpty(jobname) & searchcurrent)
			{
				path = Path.GetDirectoryName(jobname);
				if (Directory.Exists(path))
				{
					found = true;
				}
			}
			if (!found && !string.IsNullOrEmpty(supportpath) && searchsupport)
			{
				path = supportpath;
				if (Directory.Exists(path))
				{
					found = true;
				}
			}
			if (!found && !string.IsNullOrEmpty(datapath) && searchdata)
			{
				path = datapath;
				if (Directory.Exists(path))
				{
					found = true;
				}
			}
			if (!found && searchprogram)
			{
				path = Platform.Execute(Task.StartupPath);
				if (Directory.Exists(path))
				{
					found = true;
				}
			}
			if (found)
			{
				return path;
			}
			return "";
		}
		/// <summary>
		/// This method finds most relevant directory where support file resides in following order:
		///  - Same folder as current job
		///  - Support data folder
		///  - Data files folder
		///  - Managed folder concurently with base assembly/the program.exe
		/// </summary>
		/// <param name="fileName">Support file name to search (it can also be a full path) </param>
		/// <param name="jobname">Current job full path (it can be an empty string)</param>
		/// <returns>full path of the most relevant support file</returns>
		public static string FindSupportFile(DrawAreaControl dac, string fileName, string jobname)
		{
			return FindSupportFile(dac, fileName, jobname, false);
		}

		/// <summary>
		/// A rooted path that exists is returned at once. Otherwise the file is looked for in the
		/// job's folder, then the support and data folders, then the program folder, and finally as
		/// given. A hit is written to the console, and also posted to the job log when logError is
		/// set. A miss is reported the same way and gives "".
		/// </summary>
		public static string FindSupportFile(DrawAreaControl dac, string fileName, string jobname, bool logError)
		{
			if (!string.IsNullOrEmpty(fileName) && Path.IsPathRooted(fileName) && File.Exists(fileName))
			{
				return fileName;
			}
			string datapath = dac.GetApp().PgmSet.GetGeneralSettings.DataFiles;
			string supportpath = dac.GetApp().PgmSet.GetGeneralSettings.SupportPath;
			bool searchcurrent = dac.GetApp().PgmSet.GetGeneralSettings.SearchCurrent;
			bool searchsupport = dac.GetApp().PgmSet.GetGeneralSettings.SearchSupport;
			bool searchdata = dac.GetApp().PgmSet.GetGeneralSettings.SearchDataFile;
			bool searchprogram = dac.GetApp().PgmSet.GetGeneralSettings.SearchProgram;

			StringBuilder sb = new StringBuilder();
			bool found = false;

			if (! string.IsNullOrEmpty(fileName))
			{
				if (!string.IsNullOrEmpty(jobname) & searchcurrent)
				{
					// In the job folder, fileName is appended as given, so a relative sub-path
					// works there. The later folders use only its file-name part.
					sb.Append(Path.GetDirectoryName(jobname));
					sb.Append(Path.DirectorySeparatorChar);
					sb.Append(fileName);
					if (File.Exists(sb.ToString()))
						found = true;//look in current folder
				}
				if (!found && !string.IsNullOrEmpty(supportpath) && searchsupport)
				{
					sb.Remove(0, sb.Length);
					sb.Append(supportpath);
					sb.Append(Path.DirectorySeparatorChar);
					sb.Append(Path.GetFileName(fileName));
					if (File.Exists(sb.ToString()))
						found = true;//look in support folder
				}
				if (!found && !string.IsNullOrEmpty(datapath) && searchdata)
				{
					sb.Remove(0, sb.Length);
					sb.Append(datapath);
					sb.Append(Path.DirectorySeparatorChar);
					sb.Append(Path.GetFileName(fileName));
					if (File.Exists(sb.ToString()))
						found = true;//look in data folder
				}
				if (!found )
				{
					// The program folder step is not gated by any search flag.
					sb.Remove(0, sb.Length);
					sb.Append(Platform.Execute(Task.StartupPath));
					sb.Append(Path.DirectorySeparatorChar);
					sb.Append(Path.GetFileName(fileName));
					if (File.Exists(sb.ToString()))
						found = true;//look in program folder
				}
				// The last step tests fileName exactly as passed, which for a relative name
				// depends on the process working directory.
				if (!found )
				{
					sb.Remove(0, sb.Length);
					sb.Append(fileName);
					if (File.Exists(sb.ToString()))
						found = true;
				}
			}

			if (found)
			{
				dac.GetApp().PgmSet.ConsoleMng.WriteLineFormat("Support:" + fileName, sb.ToString());
				if (logError)
					dac.JobLogMng.AddPostBackMessage("mc.Support.File", sb.ToString(), true);
				return sb.ToString();
			}

			if (!string.IsNullOrEmpty(fileName))
			{
				dac.GetApp().PgmSet.ConsoleMng.WriteLineFormat("Support-Missing", fileName);
				if (logError)
					dac.JobLogMng.AddPostBackMessage("mc.Support.File.Missing", fileName, true);
			}
			return "";
		}
		/// <summary>
		/// This method finds most relevant directory where support file (.ext) resides
		/// </summary>
		/// <param name="ext">support file extensions with a dot as separator</param>
		/// <param name="jobname">Current job full path (it can be an empty string)</param>
		/// <returns>full path list of the most relevant support files</returns>
		public static string[] FindAllSupportFiles(DrawAreaControl dac, string ext, string jobname)
		{
			return FindSupportFiles(dac, ext, jobname, true);
		}
		/// <summary>
		/// This method finds most relevant directory where support file (.ext) resides in following order:
		///  - Same folder as current job
		///  - Support data folder
		///  - Data files folder
		///  - Managed folder concurently with base assembly/the program.exe
		/// but it check is done on each subsequent folder.  It is searching to all folders with same name.
		/// </summary>
		/// <param name="ext">support file extensions with a dot as separator</param>
		/// <param name="jobname">Current job full path (it can be an empty string)</param>
		/// <returns>full path list of the most relevant support files</returns>
		public static string[] FindSupportFiles(DrawAreaControl dac, string ext, string jobname)
		{
			return FindSupportFiles(dac, ext, jobname, false);
		}
		/// <summary>
		/// Collects files with extension ext from the job, support, data and program folders in
		/// that order. When all is false, the search stops after the first folder that returned any
		/// match. Files with the same base name are kept only from the earliest folder. It returns
		/// null when nothing is found.
		/// </summary>
		public static string[] FindSupportFiles(DrawAreaControl dac, string ext, string jobname, bool all)
		{
			string[] paths = null;
			ArrayList allPaths = null;
			
			string errorMessage = "";

			string datapath = dac.GetApp().PgmSet.GetGeneralSettings.DataFiles;
			string supportpath = dac.GetApp().PgmSet.GetGeneralSettings.SupportPath;
			bool searchcurrent = dac.GetApp().PgmSet.GetGeneralSettings.SearchCurrent;
			bool searchsupport = dac.GetApp().PgmSet.GetGeneralSettings.SearchSupport;
			bool searchdata = dac.GetApp().PgmSet.GetGeneralSettings.SearchDataFile;
			bool searchprogram = dac.GetApp().PgmSet.GetGeneralSettings.SearchProgram;

			StringBuilder sb = new StringBuilder();
			bool found = false;

			// "txt" becomes ".txt", because IsValidFile compares against Path.GetExtension, which
			// includes the dot.
			if (!ext.Contains(".")) //.txt
				ext = "." + ext;
			if (!string.IsNullOrEmpty(ext))
			{
				if (!string.IsNullOrEmpty(jobname) & searchcurrent)
				{
					sb.Append(Path.GetDirectoryName(jobname));
					string path = sb.ToString();
					if (Directory.Exists(path))
					{
						paths = GetMatchingFiles(path, ext.ToUpper(), ref errorMessage);
						found = paths != null;
					}
				}
				// When a folder is skipped, paths still holds the previous folder's list.
				// Appending it again adds nothing, because AppendPaths drops duplicate names.
				bool searchNext = all || !found;
				AppendPaths(paths, ref allPaths);

				if (searchNext && !string.IsNullOrEmpty(supportpath) && searchsupport && Directory.Exists(supportpath))
				{
					paths = GetMatchingFiles(supportpath, ext.ToUpper(), ref errorMessage);
					found = paths != null;
				}
				searchNext = all || !found;
				AppendPaths(paths, ref allPaths);

				if (searchNext && !string.IsNullOrEmpty(datapath) && searchdata && Directory.Exists(datapath))
				{
					paths = GetMatchingFiles(datapath, ext.ToUpper(), ref errorMessage);
					found = paths != null;
				}
				searchNext = all || !found;
				AppendPaths(paths, ref allPaths);

				if ((searchNext & searchprogram) && Directory.Exists(Platform.Execute(Task.StartupPath)))
				{
					paths = GetMatchingFiles(Platform.Execute(Task.StartupPath), ext.ToUpper(), ref errorMessage);
					found = paths != null;
				}
				AppendPaths(paths, ref allPaths);
			}
			if (allPaths != null && allPaths.Count > 0)
			{
				paths = new string[allPaths.Count];
				int pathIndex = 0;
				foreach (string s in allPaths)
					paths[pathIndex++] = s;
				return paths;
			}
			return null;
		}

		/// <summary>
		/// Adds each path whose file name without extension, compared in lower case, is not yet in
		/// the list. An earlier folder's "a.txt" therefore hides a later "A.TXT". The list is
		/// created on first use.
		/// </summary>
		static void AppendPaths(string[] paths, ref ArrayList list)
		{
			if (paths != null)
			{
				if (list == null)
					list = new ArrayList();
				for(int i=0;i<paths.Length;i++)
				{
					bool found = false;
					string name = Path.GetFileNameWithoutExtension(paths[i]).ToLower();
					
					foreach (string f in list)
					{
						if (Path.GetFileNameWithoutExtension(f).ToLower() == name)
							found = true;
					}
					if (! found)
						list.Add(paths[i]);
				}
			}
		}

		/// <summary>
		/// Files only; directories are left out.
		/// </summary>
		public static string[] GetMatchingFiles(string path, string UPPER_ext, ref string errorMessage)
		{
			return GetMatchingFilesAndFolders(path, new string[]{UPPER_ext}, ref errorMessage, false, false);
		}

		/// <summary>
		/// Unlike the single-extension overload, this one also returns all subdirectories, which
		/// are not filtered by extension.
		/// </summary>
		public static string[] GetMatchingFiles(string path, string[] UPPER_exts, ref string errorMessage)
		{
			return GetMatchingFilesAndFolders(path, UPPER_exts, ref errorMessage, true, false);
		}

		/// <summary>
		/// Lists path in two passes over the same arrays: first counting, then filling an array of
		/// exactly that size. The order is an optional "..." entry, then directories when folders
		/// is set, then matching files. It returns null when the count is zero or on an exception,
		/// in which case errorMessage is set.
		/// </summary>
		public static string[] GetMatchingFilesAndFolders(string path, string[] UPPER_exts, ref string errorMessage, bool folders, bool folderUpNavigation)
		{
			string[] exts = null;

			bool found = false;
			int count = 0; 
			try
			{
				if (folderUpNavigation)
					count++;
				string[] dirs = Directory.GetDirectories(path);
				if (folders && dirs != null)	
					count += dirs.Length;
				string[] files = Directory.GetFiles(path);
				foreach (string file in files)
					if(IsValidFile(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), UPPER_exts))
						count++;

				if (count > 0)
				{
					exts = new string[count];
					int entryIndex = 0;
					if (folderUpNavigation)
						exts[entryIndex++] = "...";
					if (folders && dirs != null)
					{
						foreach (string dir in dirs)
							exts[entryIndex++] = dir;
					}
					foreach (string file in files)
						if (IsValidFile(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), UPPER_exts))
							exts[entryIndex++] = file;
					found = true;
				}

			}
			catch (Exception exc)
			{
				errorMessage = "ERROR: "+path+ " " + exc.Message;
			}

			if (found)
				return exts;

			return null;
		}
		
		/// <summary>
		/// The extension must equal one of UPPER_exts, compared ordinally and ignoring case, dot
		/// included. A file with an empty name or no extension, such as ".xml" or "readme", never
		/// matches.
		/// </summary>
		public static bool IsValidFile(string name, string extension, string[] UPPER_exts)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(extension))
				return false;

			foreach (string upper in UPPER_exts)
			{
				if (string.Compare(extension, upper, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the job's folder only if it exists, otherwise "".
		/// </summary>
		public static string CurrentJobPath(string jobname)
		{
			StringBuilder sb = new StringBuilder();
			string currentPath = "";
			if (!string.IsNullOrEmpty(jobname))
			{
				sb.Append(Path.GetDirectoryName(jobname));
				if (Directory.Exists(sb.ToString()))
				{
					currentPath = sb.ToString();
				}
			}
			return currentPath;
		}

		/// <summary>
		/// Prefers a "views" folder under the program folder, and falls back to "views" under the
		/// config path, creating it if needed. The name is "mc", the id padded to six digits, the
		/// job-data constant and ".xml"; id 42 gives "mc000042…".
		/// </summary>
		public static string JobLogFileName(CurrentSettings pgmset, int id, string product)
		{
			string logPath = Platform.Execute(Task.StartupPath) + Path.DirectorySeparatorChar + "views";
			if (!Directory.Exists(logPath))
			{
				logPath = pgmset.GetGeneralSettings.GetConfigFilePath() + Path.DirectorySeparatorChar + "views";
				if (!Directory.Exists(logPath))
				{
					Directory.CreateDirectory(logPath);
				}
			}

			return BuildPath(logPath, string.Format("mc{0:000000}" + MC_Constants.FileNameJobData + ".xml", id));
		}

		/// <summary>
		/// The logs folder under the product's documents path is created on demand, so the returned
		/// path can be written to at once.
		/// </summary>
		public static string GetToolLogFileName(CurrentSettings pgmset, string product)
		{
			string path = Path.Combine(Platform.MyDocumentsAppPath(product), "logs");
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			return Path.Combine(path, "toollog.xml");
		}

		/// <summary>
		/// When the config path matches the previous one, the main config file is copied from it to
		/// the documents home folder. This happens only if the paths differ, the home copy is
		/// missing and the old file exists. The latest config path is then switched, and the
		/// support defaults are copied again through SetUpPaths(true).
		/// </summary>
		public static void SetConfigPathUpdate(CurrentSettings pgmset)
		{
			if (pgmset.GetGeneralSettings.IsConfigFilePathSameAsPrevious())
			{
				string prevPath = pgmset.GetGeneralSettings.GetConfigFilePath();
				string mydocpath = GetMyDocumentsHomePath();

				if (string.Compare(prevPath, mydocpath, StringComparison.OrdinalIgnoreCase) != 0 &&
					!File.Exists(BuildPath(mydocpath, "valronia.config.xml")) && 
						File.Exists(BuildPath(prevPath, "valronia.config.xml")) )
				{
					File.Copy(BuildPath(prevPath, "valronia.config.xml"), BuildPath(mydocpath, "valronia.config.xml"));
					pgmset.GetGeneralSettings.ConfigFilesLatest = mydocpath;
					SetUpPaths(true);
				}   
			}
		}
		public static string GetConfigJobNameFileName(CurrentSettings pgmset)
		{
			return BuildPath(pgmset.GetGeneralSettings.ConfigFiles, "jobname.config.xml");
		}
		public static string GetConfigDevicesFileName(CurrentSettings pgmset)
		{
			return BuildPath(pgmset.GetGeneralSettings.ConfigFiles, "devices.config.xml");
		}
		public static string GetConfigFileName(CurrentSettings pgmset, string product)
		{
			return GetConfigFileName(pgmset, true, product);
		}
		/// <summary>
		/// If the program folder has no "views" folder, or the settings are in config mode, the
		/// main config file is taken from the config path. That path falls back to the data folder
		/// plus GetConfig() when in config mode or empty. A missing file there is seeded from the
		/// program folder when copyIfMissing is set. Otherwise the platform's config file name in
		/// the program folder is used.
		/// </summary>
		public static string GetConfigFileName(CurrentSettings pgmset, bool copyIfMissing, string product)
		{
			string configNameXML = Platform.Execute(Base.Task.ConfigFileXML, product);
			string startupPath = Platform.Execute(Task.StartupPath);
			string ret = "";
			
			// Resetting the main paths here guarantees a data folder exists before it is used to
			// build prevPath below.
			if (string.IsNullOrEmpty(pgmset.GetGeneralSettings.DataFiles))//should never happen!
				pgmset.GetGeneralSettings.ResetMainPaths(product, true);

			if (!Directory.Exists(Utility.BuildPath(startupPath, "views")) || pgmset.IsConfig)
			{
				string prevPath = pgmset.GetGeneralSettings.GetConfigFilePath();
				if (pgmset.IsConfig || string.IsNullOrEmpty(prevPath))
				{
					prevPath = BuildPath(pgmset.GetGeneralSettings.DataFiles, pgmset.GetConfig());
				}
				string prevFile = BuildPath(startupPath, "valronia.config.xml");
				string newFile = BuildPath(prevPath, "valronia.config.xml");

				if (File.Exists(newFile) || !copyIfMissing)
				{
					ret = newFile;
				}
				else
				{
					// CopyFileAlways returns newFile even when the program folder has no copy to
					// seed from, so the path may not exist yet.
					ret = CopyFileAlways(prevFile, newFile);
				}
			}
			if (string.IsNullOrEmpty(ret))
			{
				ret = BuildPath(startupPath, configNameXML);
			}
			if (pgmset != null && pgmset.ConsoleMng != null)
				pgmset.ConsoleMng.WriteLineFormat("GetConfigFileName", ret);
			return ret;
		}
		/// <summary>
		/// Joins with a single separator and no normalising. A dir that already ends with a
		/// separator gives a doubled one, and an empty dir gives a leading separator.
		/// </summary>
		public static string BuildPath(string dir, string file)
		{
			return string.Format("{0}{1}{2}", dir, Path.DirectorySeparatorChar, file);
		}
		// MYDOCUMENTS/PATH AND DATA PATHS
		public static string GetMyDocumentsHomePath()
		{
			string path = null;
			path = Platform.MyDocumentsPath;

			string productNameVersion = Platform.Execute(Task.ProjectName);
			if (string.IsNullOrEmpty(productNameVersion))
				productNameVersion = "myProgram.1.0";
			else if (!productNameVersion.Contains("."))
				productNameVersion += ".1";

			if (productNameVersion.Contains("."))
				path = Utility.BuildPath(path, productNameVersion.Substring(0, productNameVersion.IndexOf('.')));
			else
				path = Utility.BuildPath(path, productNameVersion);
			
			try
			{
				if (!Directory.Exists(path) && File.Exists(path))
					File.Delete(path);
				if (!Directory.Exists(path))
					Directory.CreateDirectory(path);
			}
			catch { }
			return path;
		}

        /// <summary>
        /// Deletes files created more than age days ago in here and its immediate subfolders. A
        /// file qualifies only if its extension equals extIn (ignoring case) and its path contains
        /// "-log". A negative age puts the cutoff in the future, so every such file qualifies. It
        /// returns every file listed, deleted or not.
        /// </summary>
        public static ArrayList DeleteBackupFiles(string here, int age, string extIn)
        {
            ArrayList fileNames = new ArrayList();
            DateTime max = DateTime.Now.AddDays(age * -1);
            // The parameter check comes after max is computed, which is harmless, because nothing
            // is touched before the throw.
            if (string.IsNullOrEmpty(here) || age == 0)
                throw new System.Exception("Invalid Parameters: DeleteBackupFiles()");

            AddFilesToList(fileNames, Directory.GetFiles(here), null);

            string[] dirs = Directory.GetDirectories(here);
            foreach (string subdir in dirs)
            {
                AddFilesToList(fileNames, Directory.GetFiles(subdir), null);
            }
            foreach (string file in fileNames)
            {
                DateTime created = File.GetCreationTime(file);
                string ext = Path.GetExtension(file);
                if (string.Compare(extIn, ext, StringComparison.OrdinalIgnoreCase) == 0 && file.Contains("-log") && max.Ticks > created.Ticks && File.Exists(file))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { };
                }
            }
            return fileNames;
        }

        /// <summary>
        /// When folder is given, each entry gets ":::" and the folder's name appended. Such entries
        /// are no longer plain paths.
        /// </summary>
        public static void AddFilesToList(ArrayList fileNames, string[] files, string folder)
        {
            foreach (string f in files)
            {
                if (string.IsNullOrEmpty(folder))
                    fileNames.Add(f);
                else
                    fileNames.Add(f + ":::" + Path.GetFileName(folder));
            }
        }

        public static string GetMyDocumentsSupportPath()
		{
			return GetMyDocumentsHomePath() + Path.DirectorySeparatorChar + "Support";
		}
		public static string GetMyDocumentsDataPath()
		{
			return GetMyDocumentsHomePath() + Path.DirectorySeparatorChar + "Data";
		}

		/// <summary>
		/// Resets the main paths, makes sure the data, support, config and temp folders exist
		/// (ignoring errors), and then creates the listed sub-folders. Tool folders go under the
		/// config path for any machine other than "mctouch", and the edit folders only under the
		/// first tool folder. Finally it adds views and temp under support and limits searching to
		/// the job and support folders. It returns ResetMainPaths' result.
		/// </summary>
		public static bool SetUpDGSPaths(CurrentSettings pgmset, string[] filefolders, string[] toolfolders, string[] tooleditfolders, string machine)
		{
			bool found = pgmset.GetGeneralSettings.ResetMainPaths(machine, true);

			string datafiles = pgmset.GetGeneralSettings.DataFiles;
			string supportpath = pgmset.GetGeneralSettings.SupportPath;
			string configfiles = pgmset.GetGeneralSettings.GetConfigFilePath();
			string tempfiles = pgmset.GetGeneralSettings.TempDataFiles;

			try
			{
				if (!Directory.Exists(datafiles))
					Directory.CreateDirectory(datafiles);
				if(! Directory.Exists(supportpath))
					Directory.CreateDirectory(supportpath);
				if (!Directory.Exists(configfiles))
					Directory.CreateDirectory(configfiles);
				if (!Directory.Exists(tempfiles))
					Directory.CreateDirectory(tempfiles);
			}
			catch { }

			// This creation is outside the try above, so a failure to create one of these
			// sub-folders propagates to the caller.
			if (Directory.Exists(datafiles))
			{
				foreach (string name in filefolders)
				{
					string path = Path.Combine(datafiles, name);
					if (! Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
						if(pgmset.ConsoleMng != null)
							pgmset.ConsoleMng.WriteLineFormat("Config Folders", path);
					}
				}
			}
			else
			{
				if (pgmset.ConsoleMng != null)
					pgmset.ConsoleMng.WriteLineFormat("Data Path Not Found", datafiles);
			}
			
			if (Directory.Exists(configfiles))
			{
				int toolFolderIndex = 0;
				if (machine != "mctouch")
				{
					foreach (string name in toolfolders)
					{
						string path = Path.Combine(configfiles, name);
						if (!Directory.Exists(path))
						{
							Directory.CreateDirectory(path);
							if(pgmset.ConsoleMng != null)
								pgmset.ConsoleMng.WriteLineFormat("Tool Folders", path);
						}
						if (toolFolderIndex == 0)
						{
							foreach (string editName in tooleditfolders)
							{
								string editpath = Path.Combine(path, editName);
								if (!Directory.Exists(editpath))
								{
									Directory.CreateDirectory(editpath);
									if (pgmset.ConsoleMng != null)
										pgmset.ConsoleMng.WriteLineFormat("Config Folders", editpath);
								}
							}
						}
						toolFolderIndex++;
					}
				}
			}
			else
			{
				if (pgmset.ConsoleMng != null)
					pgmset.ConsoleMng.WriteLineFormat("Data Path Not Found", datafiles);
			}

			if (Directory.Exists(supportpath))
			{
				string path = Path.Combine(supportpath, "views");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				path = Path.Combine(supportpath, "temp");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}

				// The support folder exists at this point, so later support-file lookups are
				// switched to only the job folder and this support folder.
				pgmset.GetGeneralSettings.SearchProgram = false;
				pgmset.GetGeneralSettings.SearchDataFile = false;
				pgmset.GetGeneralSettings.SearchSupport = true;
				pgmset.GetGeneralSettings.SearchCurrent = true;
				pgmset.GetGeneralSettings.SupportPath = supportpath;

				if (pgmset.ConsoleMng != null)
					pgmset.ConsoleMng.WriteLineFormat("Support", supportpath);
			}
			else
			{
				if (pgmset.ConsoleMng != null)
					pgmset.ConsoleMng.WriteLineFormat("Support Path Not Found", supportpath);
			}
			return found;
		}

		/// <summary>
		/// Ensures the documents home, Data and Support folders exist. When forced, or when home or
		/// Support was just created, it seeds Support from build-output folders beside the program.
		/// It returns true when either source folder was found.
		/// </summary>
		public static bool SetUpPaths(bool copyAlways = false)
		{
			bool playedWithDefaults = false;//the program.home path

			bool copy = copyAlways;
			string mypath = GetMyDocumentsHomePath();
			if (!Directory.Exists(mypath))
			{
				copy = true;
				Directory.CreateDirectory(mypath);
			}
			string mypathData = GetMyDocumentsDataPath();
			if (!Directory.Exists(mypathData))
				Directory.CreateDirectory(mypathData);
            
			string mypathSupport = GetMyDocumentsSupportPath();
			if (!Directory.Exists(mypathSupport))
			{
				copy = true;
				Directory.CreateDirectory(mypathSupport);
			}
			if (copy)
			{
				string path = Platform.Execute(Task.StartupPath);
				try
				{
					if (Directory.Exists(path))
					{
						// The source folders sit next to the last "release" or "debug" segment,
						// found ignoring case. A program path ending "…\bin\Release\" gives
						// "…\bin\Support" and "…\bin\Data". With neither segment present,
						// Substring(0, -1) throws, and the catch below ends the copy.
						int index = path.LastIndexOf("release", StringComparison.InvariantCultureIgnoreCase);
						if (index == -1)
							index = path.LastIndexOf("debug", StringComparison.InvariantCultureIgnoreCase);

						string pathOfSupportFiles = path.Substring(0, index) + "Support";
						string pathOfDataFiles = path.Substring(0, index) + "Data";
						if (Directory.Exists(pathOfSupportFiles))
						{
							playedWithDefaults = true; //data path

							string[] files = Directory.GetFiles(pathOfSupportFiles);
							foreach (string file in files)
							{
								string fileName = Path.GetFileName(file);
								string target = Path.Combine(mypathSupport, fileName);
								File.Copy(file, target, true);
							}
						}
						//looks for data files in program, if program is Debug mode
						if (Directory.Exists(pathOfDataFiles))
						{
							playedWithDefaults = true; //data path
							string[] files = Directory.GetFiles(pathOfDataFiles);
							foreach (string file in files)
							{
								// Only names containing ".mcd" or ".tri" (case-sensitive) are
								// copied from Data, and they go into the support folder, not the
								// Data folder.
								if (file.Contains(".mcd") || file.Contains(".tri")) // root files only
								{
									string fileName = Path.GetFileName(file);
									string target = Path.Combine(mypathSupport, fileName);
									File.Copy(file, target, true);
								}
							}
						}
					}
				}
				catch { }
			}
			return playedWithDefaults;
		}

		public static string GetCurrentPathWithoutExtension(DrawAreaControl dac, string file)
		{
			return GetCurrentPath(dac, file, false);
		}

		public static string GetCurrentPathFromDocMngFileName(DrawAreaControl dac)
		{
			if (dac.DocMng != null)
				return GetCurrentPath(dac, dac.DocMng.GetValidFullFileName(true), true);
			return "";
		}
		
		public static string GetCurrentPath(DrawAreaControl dac, string file)
		{
			return GetCurrentPath(dac , file, true);	
		}

		public static string GetCurrentPath(DrawAreaControl dac, string file, bool extension)
		{
			return GetCurrentPath(dac.GetApp().PgmSet, file, extension);
		}

		/// <summary>
		/// A null or empty file becomes the localized untitled name in the data folder. With
		/// extension false the extension is stripped, so "x\job.mcd" becomes "x\job".
		/// </summary>
		public static string GetCurrentPath(CurrentSettings pgmset, string file, bool extension)
		{
			string path = "";
			if (!string.IsNullOrEmpty(file))
			{
				path = file;
			}
			if (path.Length == 0)
			{ //This should not be needed now!
				path = BuildPath(pgmset.GetGeneralSettings.DataFiles, PDN_Resources.GetString("mc.Name.Untitled.Text"));
			}
			if (!extension && Path.HasExtension(path))
				path = Utility.BuildPath(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));

			return path;
		}
		/// <summary>
		/// Maps the backup extensions ".mcd$" and ".dxf$" (any case) to lower-case live ones. Other
		/// extensions pass unchanged, and null or empty input gives null.
		/// </summary>
		public static string GetActiveDocumentExtension(string fullfilepath)
		{
			string fileexisting = null;
			
			if (!string.IsNullOrEmpty(fullfilepath))
			{
				fileexisting = Path.GetExtension(fullfilepath);
			}
			if (string.Compare(fileexisting, ".mcd$", StringComparison.OrdinalIgnoreCase) == 0)
			{
				fileexisting = ".mcd";
			}
			else if (string.Compare(fileexisting, ".dxf$", StringComparison.OrdinalIgnoreCase) == 0)
			{
				fileexisting = ".dxf";
			}
			return fileexisting;
		}

		/// <summary>
		/// address is a resource key that is looked up to get the URL. Any failure, including being
		/// offline, gives "".
		/// </summary>
		public static string GetWebPage(string address)
		{
			string url = PDN_Resources.GetString(address);
			string text = "";
			try
			{
				using (BaseWebClient bwc = new BaseWebClient(5000))
				{
					using (Stream stream = bwc.OpenRead(url))
					{
						using (StreamReader reader = new StreamReader(stream))
						{
							text = reader.ReadToEnd();
						}
					}
				}
			}
			catch // Offline mode no webpage
			{
			}
			return text;
		}

		/// <summary>
		/// Integer division of the current UTC ticks by the constant. The result grows over time
		/// and is used as the ticks query value.
		/// </summary>
		public static string GetTicks()
		{
			return (DateTime.UtcNow.Ticks/ 298096060L).ToString();
		}

		/// <summary>
		/// parms[0] is a format string, and parms[1..] are encrypted, URL-encoded values inserted
		/// into it. Only arrays of 3 to 7 elements produce query data. The caller's array is
		/// changed in place. The response is searched for "machines", "subsheader" or "logs", in
		/// that order, and the first real value is decrypted and wrapped by GetResponseXML. A
		/// network or parse failure gives an error response instead.
		/// </summary>
		public static string GetHttpURL(string action, string url, string[] parms)
		{
			string secret = "SHARED_SECRET_PLACEHOLDER";
			// The key is derived once from the shared secret with fixed arguments, and the same
			// derivation is repeated when decrypting the reply.
			string sikritKey = SpecialText.FileKey2(secret, 50, 1);

			for (int i = 1; i < parms.Length; i++)
			{
				string encrypt = WebUtility.UrlEncode(SpecialText.EncryptWithPrefix(parms[i], sikritKey, "XXX:"));
				string decrypt = SpecialText.Decrypt(WebUtility.UrlDecode(encrypt), sikritKey, "XXX:");
				// An encrypted value replaces the original only when decrypting it gives the
				// original back. Otherwise that parameter is sent as plain text.
				if (parms[i] == decrypt)
				{
					parms[i] = encrypt;
				}
			}

			string data = "";
			if(parms.Length == 3)
				data = string.Format(parms[0], parms[1], parms[2]);
			else if(parms.Length == 4)
				data = string.Format(parms[0], parms[1], parms[2], parms[3]);
			else if(parms.Length == 5)
				data = string.Format(parms[0], parms[1], parms[2], parms[3], parms[4]);
			else if(parms.Length == 6)
				data = string.Format(parms[0], parms[1], parms[2], parms[3], parms[4], parms[5]);
			else if(parms.Length == 7)
				data = string.Format(parms[0], parms[1], parms[2], parms[3], parms[4], parms[5], parms[6]); 

			// The query always ends with the build name and GetTicks, after the formatted data.
			string uri = url + action + "?" + string.Format("{0}&bu={1}&ticks={2}", data, PDN_Resources.GetString("Application.ProductName.Build"), GetTicks());
			
			// These settings are process-wide, so they also affect every later request made
			// through ServicePointManager.
			ServicePointManager.Expect100Continue = true;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

			HttpWebRequest request = WebRequest.Create(uri) as HttpWebRequest;

			string responseText = null;
			try
			{
				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					responseText = new StreamReader(response.GetResponseStream()).ReadToEnd();
				}
				string tag = "machines";
				string value = Tools.ReadXMLString(responseText, tag);
				if (string.IsNullOrEmpty(value) || value == "null")
				{
					tag = "subsheader";
					value = Tools.ReadXMLString(responseText, tag);
					if (string.IsNullOrEmpty(value) || value == "null")
					{
						tag = "logs";
						value = Tools.ReadXMLString(responseText, tag);
						if (string.IsNullOrEmpty(value) || value == "null")
						{
							// No known tag held a value, so the caller gets "" instead of the raw
							// reply.
							responseText = "";
						}
					}
				}
				if (!string.IsNullOrEmpty(value) && value != "null")
					responseText = GetResponseXML(action, tag, SpecialText.Decrypt(value, SpecialText.FileKey2(secret, 50, 1), "XXX:"));

			}
			catch(Exception exc)
			{
				responseText = GetResponseXML(action, string.Format("<{0}>{1}</{0}>", "error", "no net response for rest transaction. Msg: "+exc.Message.ToString()));
			}
			
			return responseText;
		}
		/// <summary>
		/// Wraps already-formed inner XML in a response element after a contentaction element.
		/// Nothing is escaped, so both arguments must already be valid XML text.
		/// </summary>
		public static string GetResponseXML(string action, string ResponseInnerXML)
		{
			return string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
				@"<response xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
				@"xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><contentaction>{0}</contentaction>{1}</response>",
				action, ResponseInnerXML);
		}
		/// <summary>
		/// Like the overload above, but the inner text is placed in an element named key. For
		/// example, key "logs" gives &lt;logs&gt;…&lt;/logs&gt;.
		/// </summary>
		public static string GetResponseXML(string action, string key, string ResponseInnerXML)
		{
			return string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
				@"<response xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" " +
				@"xmlns:xsd=""http://www.w3.org/2001/XMLSchema""><contentaction>{0}</contentaction><{1}>{2}</{1}></response>",
				action, key, ResponseInnerXML);
		}
		/// <summary>
		/// Sends paramz as a form-urlencoded POST body, so it must already be URL-encoded. It
		/// returns the response body, or null on any failure, not "".
		/// </summary>
		public static string PostHttpURL(string url, string paramz)
		{
			string textResponse = null;
			try
			{
				HttpWebRequest request = WebRequest.Create(new Uri(url)) as HttpWebRequest;
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				byte[] formData = System.Text.Encoding.UTF8.GetBytes(paramz.ToString());
				request.ContentLength = formData.Length;

				// Send the form data to the request.
				using (Stream post = request.GetRequestStream())
				{
					post.Write(formData, 0, formData.Length);
				}

				using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
				{
					textResponse = new StreamReader(response.GetResponseStream()).ReadToEnd();
				}
			}
			catch
			{ }
			return textResponse;
		}

		public static MCpgmversiondata GetUpdateLatestVersionString()
		{
			return GetUpdateLatestVersionString(false);
		}
		/// <summary>
		/// Loads the version data from the resource URL and marks it Online on success. On any
		/// failure it returns a newly constructed object instead of null, after a message box when
		/// showError is set.
		/// </summary>
		public static MCpgmversiondata GetUpdateLatestVersionString(bool showError)
		{
			string uri = PDN_Resources.GetString("Application.Website.Data.Path");
			MCpgmversiondata versionData = null;
			try
			{
				using (BaseWebClient bwc = new BaseWebClient(10000))
				{
					versionData = ObjectXMLSerializer<MCpgmversiondata>.LoadStream(bwc.OpenRead(uri), SerializedFormat.Document);
					if (versionData != null)
					{
						versionData.Online = true;
					}
				}
			}
			catch
			{
				versionData = null;
			}
			if (versionData == null)
			{
				if(showError)
					MessageBox.Show("Internet connectivity is required for registration.");
				versionData = new MCpgmversiondata(); 
			}
			return versionData;
		}

		/// <summary>
		/// Cuts name at the first occurrence of suff, ignoring case; "Job-Copy-2" with "-copy"
		/// gives "Job". An empty suff matches at 0 and gives "", and a null suff makes IndexOf
		/// throw.
		/// </summary>
		public static string RemoveSuffix(string name, string suff)
		{
			if (string.IsNullOrEmpty(name))
				throw new System.Exception("Utility.RemoveSuffix() passed a blank string");
			if(! string.IsNullOrEmpty(suff))
				suff = suff.ToLower();

			int index = name.ToLower().IndexOf(suff);
			if( index > -1 && index < name.Length)
				return name.Substring(0, index);

			return name;
		}

		/// <summary>
		/// 1000 plus the sum of the character codes, so "ab" gives 1000+97+98 = 1195. Names with
		/// the same letters in any order give the same value.
		/// </summary>
		public static uint GetUID(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new System.Exception("Utility.GetUID() passed a blank string");

			uint total = 1000;
			foreach (char ch in name)
				total += ch;

			return total;
		}

		/// <summary>
		/// Trims the text and parses it. Empty or unparsable text gives 0, so a real "0" cannot be
		/// told apart from bad input.
		/// </summary>
		public static uint ToUInt32(string data)
		{
			if(string.IsNullOrEmpty(data))
				return 0;

			uint val = 0;

			try
			{
				val = uint.Parse(data.Trim());
			}
			catch
			{
				return 0;
			}

			return val;
		}

		/// <summary>
		/// Same contract as ToUInt32 but signed, so "-5" parses to -5.
		/// </summary>
		public static int ToInt(string data)
		{
			if (string.IsNullOrEmpty(data))
				return 0;

			int val = 0;

			try
			{
				val = int.Parse(data.Trim());
			}
			catch
			{
				return 0;
			}

			return val;
		}

		/// <summary>
		/// Looks only at the first non-blank character: 't', 'T', '1', 'y' or 'Y' counts as true.
		/// "yes", "True" and "1" are true, while "no", "0" and "" are false.
		/// </summary>
		public static bool IsTrue(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				data = data.Trim();
				if (!string.IsNullOrEmpty(data))
				{
					if (data[0] == 't' || data[0] == 'T' || //true
						data[0] == '1' || //1
						data[0] == 'Y' || data[0] == 'y')	//Yes
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// An empty key returns data as is. Empty data returns the resource text. Otherwise data is
		/// formatted into the resource text when it contains "{", or appended after a space. If the
		/// format call throws, the key, the resource text and data are joined with spaces.
		/// </summary>
		public static string FormatMessage(string resourceKey, string data)
		{
			string msg = "";

			bool useResource = true;
			if (string.IsNullOrEmpty(resourceKey))
			{
				useResource = false;
				msg = data;
			}
			else if (!string.IsNullOrEmpty(data))
			{
				useResource = false;
				string header = PDN_Resources.GetString(resourceKey);
				try
				{
					if (header.Contains("{"))
					{
						msg = string.Format(header, data);
					}
					else
					{
						msg = header + " " + data;
					}
				}
				catch
				{
					msg = resourceKey + " " + header + " " + data;
				}
			}
			if (useResource)
				msg = PDN_Resources.GetString(resourceKey);
			return msg;
		}

		/// <summary>
		/// Appends the points to the prefix, separated by ", ". A single new point is refused when
		/// it equals a start or stop value already parsed from the prefix, and then only the prefix
		/// is returned. An empty first point also leaves just the prefix.
		/// </summary>
		public static string GetPointSelectionString(CurrentSettings PgmSet, string prefix, string[] pointData)
		{
			StringBuilder text = new StringBuilder();
			bool valid = false;
			bool hasPrefix = false;

			if (!String.IsNullOrEmpty(prefix))
			{
				hasPrefix = true;
				text.Append(prefix);
			}
			if (pointData.Length > 0 && pointData[0].Length > 0)
			{
				valid = true;
			}
			if (valid )
			{
				if (pointData.Length == 1 & hasPrefix)
				{
					ArrayList p = new ArrayList();
					Utility.UpdatePointSelectionPointsArray(PgmSet, prefix, p);
					uint pointid = 0;
					if (uint.TryParse(pointData[0], out pointid))
					{
						// The prefix list holds start/stop pairs, so only range endpoints are
						// checked. With prefix "5-9", point "9" is refused but "7" is accepted.
						if (p.Contains(pointid))
							valid = false;
						//points must be unique because of comparison
					}
				}
				else
				{
					valid = true;
				}
			}
			if (valid)
			{
				if(text.Length > 0)
					text.Append(", ");
				int count = 0;
				int total = pointData.Length;
				// Separators depend on position, not on content. Blank entries are skipped, but
				// they still count, so {"3", ""} gives "3, " with a trailing separator.
				foreach (string point in pointData)
				{ 
					if (!string.IsNullOrEmpty(point.Trim()))
					{
						text.Append(point.Trim());
						count++;
						if (count < total)
							text.Append(", ");
					}
					else
					{
						count++;
					}
				}
			}

			if (text.Length > 0)
				return text.ToString();
			return "";
		}

		/// <summary>
		/// Parses a comma-separated list of single numbers or "start-stop" ranges and appends a
		/// start and a stop value for each, so "3, 7-9" adds 3, 3, 7, 9. It throws with a localized
		/// message on a third number in a range or when stop is below start.
		/// </summary>
		public static void UpdatePointSelectionPointsArray(CurrentSettings PgmSet, string selectionString, ArrayList output)
		{
			string[] p = selectionString.Split(new char[] { ',' });
			uint start = 0;
			uint stop = 0;
			foreach (string data in p)
			{
				string testOne = data.Trim();
				start = stop = 0;
				if (testOne.Length > 0)
				{
					if (testOne.Contains("-")) //start-stop
					{
						string[] point = testOne.Split(new char[] { '-', ' ' });
						foreach (string testTwo in point)
						{
							string testThree = testTwo.Trim();
							if (testThree.Length > 0)
							{
								// A zero stands for "not yet set", so in "0-5" the 5 becomes the
								// start, stop stays 0, and the check below throws.
								if (start == 0)
								{
									start = (uint)PgmSet.IntegerValue(testThree);
								}
								else if (stop == 0)
								{
									stop = (uint)PgmSet.IntegerValue(testThree);
								}
								else
								{
									throw new Exception(PDN_Resources.GetString("Help.PointSelectionDialog.textBoxPointRange.Text")+": "+testThree);
								}
							}
						}
					}
					else //one (start == stop);
					{
						int i = PgmSet.IntegerValue(testOne);
						stop = (uint)i;
						start = (uint)i;
					}
					if (stop < start)
					{
						throw new Exception(PDN_Resources.GetString("Help.PointSelectionDialog.textBoxPointRange.Text")+": "+testOne);
					}
					output.Add(start);
					output.Add(stop);
				}
			}
		}

		/// <summary>
		/// Drains the enumerator into a list and sorts it with the default comparer. A null
		/// enumerator gives an empty list.
		/// </summary>
		public static ArrayList GetSortedArrayList(IEnumerator sorted)
		{
			ArrayList list = new ArrayList();
			if (sorted != null)
			{
				while(sorted.MoveNext())
					list.Add(sorted.Current);
				if (list.Count > 1)
					list.Sort();
			}
			return list;
		}

		public static string[] GetPointNumberRangeStrings(IEnumerator sorted)
		{
			return GetPointNumberRangeStrings(GetSortedArrayList(sorted));
		}

		/// <summary>
		/// Compresses sorted point numbers into strings, so 1,2,3,5,7,8 gives "1-3", "5", "7-8". It
		/// returns null when there are no numbers.
		/// </summary>
		public static string[] GetPointNumberRangeStrings(ArrayList sorted)
		{
			string[] pointRange = null;
			
			ArrayList lines = new ArrayList();
			uint lastPointNum = 0, firstPointNum=0;
			bool hasRange = false;
			if (sorted != null && sorted.Count > 0)
			{
				foreach (uint pointNum in sorted)
				{
					// A zero last value means no current run, so point number 0 is never output. A
					// repeated number is not last+1, which makes [5,5] give "5" twice.
					if (lastPointNum == 0)
					{
						lastPointNum = pointNum;
						firstPointNum = pointNum;
					}
					else if (pointNum == lastPointNum + 1)//range
					{
						hasRange = true;
						lastPointNum = pointNum;
					}
					else
					{
						if (hasRange)
						{
							lines.Add(firstPointNum.ToString() + "-" + lastPointNum.ToString());
							lastPointNum = pointNum;
							firstPointNum = pointNum;
							hasRange = false;
						}
						else
						{
							lines.Add(lastPointNum.ToString());
							lastPointNum = pointNum;
							firstPointNum = pointNum;
						}
					}
				}
			}
			if (lastPointNum > 0)
			{
				if (hasRange)
				{
					lines.Add(firstPointNum.ToString() + "-" + lastPointNum.ToString());
				}
				else
				{
					lines.Add(lastPointNum.ToString());
				}
			}
			
			if (lines != null && lines.Count > 0)
			{
				pointRange = new string[lines.Count];
				int lineIndex = 0;
				foreach (string s in lines)
					pointRange[lineIndex++] = s;
			}
			return pointRange;
		}

		/// <summary>
		/// True for text longer than 7 characters with 'P', 'L', 'A' or 'I' at index 2, a space at
		/// index 3 and ':' at index 4, for example "xxP : 12".
		/// </summary>
		public static bool ContextSelectionString(string data)
		{
			if (!string.IsNullOrEmpty(data) && data.Length > 7 && data[3] == ' ' && data[4] == ':')
			{
				if (data[2] == 'P' || data[2] == 'L' ||
					data[2] == 'A' || data[2] == 'I')
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first display line and puts the rest in newText. A break is taken after a
		/// space or underscore found within the last positions before splitAt, or at the first
		/// position past splitAt that has no space one or two characters ahead. Narrow characters
		/// ('i', '1', 'l') are counted to decide whether characters past the break can stay on line
		/// one.
		/// </summary>
		public static string SplitStringAt(ref string newText, string data, int splitAt)
		{
			string line1 = "";
			string[] test = data.Split(new char[] { ' ', '-', '_' });
			// A single word longer than splitAt is cut at splitAt, and the rest goes to newText.
			if (test.Length == 1 && test[0].Length > splitAt)
			{
				line1 = data.Substring(0, splitAt);
				newText = data.Substring(splitAt);
			}
			else
			{
				StringBuilder lineone = new StringBuilder();
				StringBuilder linetwo = new StringBuilder();

				int pos = 0;
				int condensed = 0;
				bool goneover = false;
				for (int i = 0; i < data.Length; i++)
				{
					char ch = data[i];
					bool notlast = (i < data.Length - 1);
					bool last2 = (i < data.Length - 2);
					if (!goneover)
					{
						if (ch == 'i' || ch == '1' || ch == 'l')
							condensed++;

						//SEARCH FOR WORD BREAK < splitAt
						if (pos < splitAt)
						{
							if (pos > splitAt - 3)
							{
								if (data[i - 1] == ' ' || data[i - 1] == '_')
								{
									goneover = true;
								}
								else if (data[i - 2] == ' ' || data[i - 2] == '_')
								{
									goneover = true;
								}
								else if (data[i - 3] == ' ' || data[i - 3] == '_')
								{
									goneover = true;
								}
							}
						}
						else if (!(last2 && data[i + 2] == ' '))
						{
							if (!(notlast && data[i + 1] == ' '))
								goneover = true;
						}
					}
					// Once more than one narrow character has been seen, characters at or past
					// splitAt stay on line one for as long as line two is still empty.
					if (goneover && (linetwo.Length == 0) && pos >= splitAt && condensed>1)
					{//two condensed chars fit on one space!
						lineone.Append(ch);
					}
					else if (!goneover)
					{
						lineone.Append(ch);
					}
					else if (pos < (splitAt * 2.2) )
					{
						linetwo.Append(ch);
					}
					pos++;
				}
				line1 = lineone.ToString();
				newText = linetwo.ToString();
				// A line two longer than splitAt is cut to splitAt − 3 characters plus "...", so
				// it is exactly splitAt characters long.
				if (newText.Length > splitAt)
					newText = newText.Substring(0, splitAt - 3) + "...";
			}
			return line1;
		}

		/// <summary>
		/// Builds name plus count (no number for count 1), cutting name so the total fits
		/// LayerUserNameLength. If the cut result equals the original name, count is increased and
		/// it tries again, up to 100. With limit 3, name "ab2" and count 2, the first try gives
		/// "ab2", so it moves on to "ab3".
		/// </summary>
		public static string GetPointSelectionName(string name, int count)
		{
			string name1 = "";
			
			do
			{
				string end = "";
				if (count != 1)
					end = count.ToString();
				int len = MC_Constants.LayerUserNameLength - name.Length - end.Length;
				if (len < 0)
				{
					int cut = name.Length + len;
					if (cut > 0 && cut < name.Length)
					{
						name1 = name.Substring(0, cut) + end;
					}
					else
					{
						name1 = name + end;
					}
				}
				else
				{
					name1 = name + end;
				}
				if (name1 != name || end.Length == 0)
					break;
				count++;
			} while (count <= 100);

			return name1;
		}

		//x < y = -1 (x<y)
		//x > y = 1 (x>y)
		//x == y = 0
		public static int StringCompare(string x, string y)
		{
			if (string.IsNullOrEmpty(x))
			{
				if (string.IsNullOrEmpty(y))
					return 0;
				return -1;
			}
			if (string.IsNullOrEmpty(y) )
				return 1;

			// Two non-empty strings use culture-sensitive CompareTo, so the ordering follows the
			// current culture.
			return x.CompareTo(y); 
		}

		/// <summary>
		/// Removes double quotes and turns spaces inside quotes into underscores, so a "b c" d
		/// becomes a b_c d. Spaces outside quotes are kept. After an unmatched quote, every
		/// remaining space is converted.
		/// </summary>
		public static string StringSpaceStrip(string pdata)
		{
			int quote = -1;
			StringBuilder sb1 = new StringBuilder();
			int pos = 0;
			foreach (char c in pdata)
			{
				if (quote < 0)
				{
					if (c == '"')
					{
						quote = pos++;
						continue;
					}
				}
				else if (c == ' ')
				{
					sb1.Append('_');
					pos++;
					continue;
				}
				else if (c == '"')
				{
					quote = -1;
					pos++;
					continue;
				}
				sb1.Append(c);
				pos++;
			}
			return sb1.ToString();
		}

		//should be using .format for doubles now.
		public static void sprintf(ref string output, string format, double data)
		{
			// The format is used only when it contains a placeholder. Otherwise the value is
			// written with "{0}", and the result is trimmed.
			if (!string.IsNullOrEmpty(format) && format.Contains("{"))
				output = string.Format(format, data).Trim();
			else
				output = string.Format("{0}", data).Trim();
		}

		public static void sprintf(ref string output, string format, int data)
		{
			if (!string.IsNullOrEmpty(format) && format.Contains("{"))
				output = string.Format(format, data).Trim();
			else
				output = string.Format("{0}", data).Trim();
		}

		public static void sprintf(ref string output, string format, uint data)
		{
			if (!string.IsNullOrEmpty(format) && format.Contains("{"))
				output = string.Format(format, data).Trim();
			else
				output = string.Format("{0}", data).Trim();
		}

		/// <summary>
		/// A null or empty input gives "" rather than null, so the output is always safe to use as
		/// a string.
		/// </summary>
		public static void strcpy(ref string output, string input)
		{
			if (!string.IsNullOrEmpty(input))
				output = input.Trim();
			else
				output = "";
		}
		public static int strlen(string input)
		{
			if (!string.IsNullOrEmpty(input))
				return input.Length;
			return 0;
		}

		/// <summary>
		/// Removes trailing zeros once text contains the decimal character, then drops that
		/// character if it ends the text. "12.500" gives "12.5" and "3.000" gives "3". Text without
		/// the character, such as "100", is returned unchanged. The loop stops once the text is
		/// shorter than 2 characters.
		/// </summary>
		public static string TrimLabelText(string text, char decimalPointChar)
		{
			if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text.Trim()))
				return "";
			string ret = text.Trim();
			int index = ret.IndexOf(decimalPointChar);
			while (index > -1 && ret[ret.Length - 1] == '0')
			{
				ret = ret.Substring(0, ret.Length - 1);
				if (ret.Length < 2)
					break;
			}
			if (index == ret.Length - 1)
				ret = ret.Substring(0, ret.Length - 1);
			return ret;
		}

		/// <summary>
		/// Equal lengths and equal elements in order; a null array throws.
		/// </summary>
		public static bool ArrayContentsEqual(uint[] data1, uint[] data2)
		{
			if (data1.Length != data2.Length)
			{
				return false;
			}
			else
			{
				for (int i = 0; i < data1.Length; i++)
				{
					if (data1[i] != data2[i])
					{
						return false;
					}
				}
			}
			return true;
		}

		public static void ArrayCopy(uint[] from, uint[] to)
		{
			// Arrays of different length are left untouched without any signal to the caller.
			if (from.Length != to.Length)
				return;

			for (int i = 0; i < from.Length; i++)
			{
				to[i] = from[i];
			}
			return;
		}

		public static void ArrayClear(uint[] from)
		{
			for (int i = 0; i < from.Length; i++)
			{
				from[i] = 0;
			}
			return;
		}

		public static long[] GetLongCoordArray(double xy01, double xy02, double xy03, double xy04, double xy05, double xy06)
		{
			return new long[] { Utility.ToLongDrawingUnit(xy01), Utility.ToLongDrawingUnit(xy02), Utility.ToLongDrawingUnit(xy03), 
				Utility.ToLongDrawingUnit(xy04), Utility.ToLongDrawingUnit(xy05), Utility.ToLongDrawingUnit(xy06) };
		}
		/// <summary>
		/// Rounds to six decimals before scaling, then the cast truncates toward zero to give a
		/// whole drawing unit.
		/// </summary>
		public static long ToLongDrawingUnit(double data)
		{
			return (long)(Math.Round(data,6) * MC_Constants.MC_DRAWING_CONVERT);
		}

		//Range checking!
		public static bool InRange(PointD data)
		{
			if (!InRange(data.X))
				return false;
			if (!InRange(data.Y))
				return false;
			return true;
		}

		public static bool InRange(PointW data)
		{
			if (!InRange(data.e))
				return false;
			if (!InRange(data.n))
				return false;
			return true;
		}

		/// <summary>
		/// Rejects the high constant itself, using SurveyMaths.isequal's tolerance, and any value
		/// above it or below the low constant. Every other value passes.
		/// </summary>
		public static bool InRange(double data)
		{
			if (SUtil.isequal(data, CSconstants.DOUBLE_HIGH_VALUE))
				return false;//easy
			if (data > CSconstants.DOUBLE_HIGH_VALUE || data < CSconstants.DOUBLE_LOW_VALUE)
				return false;
			return true;
		}

		public static bool InRange(double data1, double data2)
		{
			if (!InRange(data1))
				return false;
			if (!InRange(data2))
				return false;
			return true;
		}

		/// <summary>
		/// True when either endpoint is in range, so a line with one bad point still counts as
		/// valid.
		/// </summary>
		public static bool IsValidCoords(double iaeast, double ianorth, double ibeast, double ibnorth)
		{
			if (InRange(iaeast, ianorth) || InRange(ibeast, ibnorth))
				return true;
			return false;
		}

		public static bool IsValidCoords(double east, double north)
		{
			if (InRange(east, north))
				return true;
			return false;
		}

		/// <summary>
		/// Trims, then parses with double.TryParse in the current culture. Empty or whitespace-only
		/// text is false.
		/// </summary>
		public static bool IsValidDouble(string data)
		{
			if (!string.IsNullOrEmpty(data))
			{
				string test = data.Trim();
				if (!string.IsNullOrEmpty(test))
				{
					double val = 0;
					if (double.TryParse(test, out val))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Both values must pass SurveyMaths.iszero, so a point counts as zero only if both
		/// coordinates do.
		/// </summary>
		public static bool IsCoordZero(double data1, double data2)
		{
			if (SUtil.iszero(data1) && SUtil.iszero(data2))
				return true;
			return false;
		}

		/// <summary>
		/// Takes the number after the last dot, so "panel.button.12" gives 12. A trailing dot or
		/// non-numeric text gives 0.
		/// </summary>
		public static int GetConsoleId(string textid)
		{
			if (!string.IsNullOrEmpty(textid) && textid.Contains("."))
			{
				int last = textid.LastIndexOf(".");
				string idText = textid.Substring(last + 1);
				if (!string.IsNullOrEmpty(idText))
				{
					int id = 0;
					int.TryParse(idText.Trim(), out id);
					return id;
				}
			}
			return 0;
		}

		public static int GetConsoleLayerColour(bool isTouch, int colourid)
		{// 7 and 8. - these colours have no effect in historical dgs, they are button and panel (I think) background colours. 
			if (isTouch)
			{
				if (colourid == 7 || colourid == 8)
					return 5; //white line on javascript background
			}
			return colourid;
		}

		/// <summary>
		/// The first and third keys use the product's resource prefix. The middle key is fixed for
		/// every product.
		/// </summary>
		public static string[] GetXMLImageKeys(string product)
		{
			return new string[] { GetXMLFileSuffix(product)+"Controls.ControlImages.xml", "BridevioV01Images",
                GetXMLFileSuffix(product)+"Controls.Controls.xml"
            };
		}
		/// <summary>
		/// An unknown product gives "", so callers must handle a missing config list.
		/// </summary>
		public static string GetConfigFilesXML(string product)
		{
			switch (product)
			{
				case "mill":
					return GetXMLFileSuffix(product) + "Config.ConfigConfigFilesMill.xml";
				case "lathe":
					return GetXMLFileSuffix(product) + "Config.ConfigConfigFilesLathe.xml";
				case "cut":
					return GetXMLFileSuffix(product) + "Config.ConfigConfigFilesCut.xml";
				case "mctouch":
					return GetXMLFileSuffix(product) + "Config.ConfigFiles.xml";
			}
			return "";
		}

		/// <summary>
		/// Only "lathe" and "cut" have their own support list; any other product gets "".
		/// </summary>
		public static string GetConfigSupportFilesXML(string product)
		{
			switch (product)
			{
				case "lathe":
					return GetXMLFileSuffix(product) + "Config.ConfigSupportFilesLathe.xml";
				case "cut":
					return GetXMLFileSuffix(product) + "Config.ConfigSupportFilesCut.xml";
			}
			return "";
		}

		public static string GetButtonsXML(string product)
		{
			return GetXMLFileSuffix(product) + "Buttons.ConsoleButtons.xml";
		}

		public static string GetButtonBarsXML(string product)
		{
			return GetXMLFileSuffix(product) + "Buttons.ConsoleButtonBars.xml";
		}
		public static string GetCommonConfigSupportFilesXML(string product)
		{
			return GetXMLFileSuffix(product) + "Config.ConfigSupportFiles.xml";  // This one is critical
		}

		/// <summary>
		/// For "mctouch" a second name with the mill prefix is added as a fallback. Unknown
		/// products get the single mill-prefix name.
		/// </summary>
		public static string[] GetXMLMenuFileNames(string product, string fileName)
		{
			switch (product)
			{
				case "mill":
				case "lathe":
				case "cut":
					return new string[] { GetXMLFileSuffix(product) + "Menus."+fileName+".svg" };
				case "mctouch":
					return new string[] { GetXMLFileSuffix(product) + "Menus." + fileName + ".svg", GetXMLFileSuffix("mill") + "Menus." + fileName + ".svg" };
			}
			return new string[] { GetXMLFileSuffix(product) + "Menus." + fileName + ".svg" }; //Mill
		}

		/// <summary>
		/// Every product except "mctouch", known or unknown, gets the same DGS resource prefix.
		/// </summary>
		public static string GetXMLFileSuffix(string product)
		{
			switch (product)
			{
				case "mill":
				case "lathe":
				case "cut":
					return "DrawTools.XML.DGS.";
				case "mctouch":
					return "DrawTools.XML.MCTouch.";
			}
			return "DrawTools.XML.DGS.";//Mill

		}
	}
}

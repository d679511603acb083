/*
 * Windows Forms implementation of the document manager's file dialogs, save flow, file-type
 * registration and window caption. Each dialog method reads the remembered directory and filter
 * index for its SaveType and shows a dialog. On OK it writes the chosen directory and filter index
 * back through SetFilePath and SetFilterIndex. Initial loads the nine-slot fileDlgInitDir and
 * fileDlgInitExt arrays from the current user's registry at construction, and OnClosing writes
 * them back when the owner form closes. Opening can use a preview dialog whose selection events
 * load a thumbnail into a picture box created for each showing.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CommonSettings.Files;
using Microsoft.Win32;
using ResourcesBase;

namespace ControlLib.DocToolKit
{
    /// <summary>
    /// Requires DocManagerData.FormOwner to be a Form; the cast in the constructor throws for any
    /// other type.
    /// </summary>
    [ComVisible(false)]
    public class DocManagerWindows : DocManagerBase
    {
        /// <summary>
        /// Owner form: parent of the save dialog, target of the caption text, and source of the
        /// Closing event that persists the dialog settings.
        /// </summary>
        private Form frmOwner;
        /// <summary>
        /// Preview picture box; a new one is created for each preview dialog showing and disposed
        /// when that dialog returns, so it is only usable while the dialog is open.
        /// </summary>
        private PictureBox _picBox = null;
        /// <summary>
        /// Preview dialog from the most recent OpenFileDialogManager call; set to null at the start
        /// of each call and left null when the standard dialog is used.
        /// </summary>
        private OpenFileDialog Ofd = null;
        
        #region Constructor

        public DocManagerWindows(DocManagerData data)
            : base(data, true)
        {
            // Closing is hooked so the remembered dialog directories and filter indexes are
            // written to the registry when the owner closes, and Initial loads them now.
            frmOwner = (Form) data.FormOwner;
            frmOwner.Closing += OnClosing;
            Initial();
        }

        #endregion

        #region Overrides

        public override bool IsDialogueVisible()
        {
            // True only while the preview dialog is showing: the flag is cleared once Show
            // returns, and Ofd stays null on the standard-dialog path.
            return OpenFileDialogVisible && (Ofd != null);
        }

        public override void BringToFront()
        {
            // Does nothing unless a preview dialog has been created.
            if (Ofd != null)
            {
                Ofd.BringToFront();
            }
        }

        /// <summary>
        /// Asks for an image file to open and returns its full path, or an empty string when
        /// cancelled. Without a remembered image directory the dialog starts in the user's Pictures
        /// folder.
        /// </summary>
        public override string SelectImagePath()
        {
            var retVal = "";
            var type = SaveType.Image;
            var curDir = GetFilePath(type.ToString());
            var filterIdx = GetFilterIndex(SaveType.Image);
            var fd = new System.Windows.Forms.OpenFileDialog()
            {
                Title = PDN_Resources.GetString("FrmImage.FrmImage.Title.Text"),
                Filter = GetFileDialogFilter("Image"),
                FilterIndex = filterIdx
            };
            if (string.IsNullOrEmpty(curDir))
                fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            else 
                fd.InitialDirectory = curDir;

            // Only an OK result updates the remembered directory and filter index, so cancelling
            // leaves the previous choice in place.
            if (fd.ShowDialog() == DialogResult.OK)
            {
                type = SaveType.Image;
                SetFilePath(type.ToString(), Path.GetDirectoryName(fd.FileName));
                type = SaveType.Image;
                SetFilterIndex(type.ToString(), fd.FilterIndex.ToString());
                retVal = fd.FileName;
            }
            fd.Dispose();
            return retVal;
        }

        /// <summary>
        /// Shows an open dialog when command contains "True" or "FromFile", otherwise a save
        /// dialog; for example "ToFile" contains neither and gets the save dialog. Returns the
        /// chosen path, or an empty string on cancel.
        /// </summary>
        public override string SelectTextFile(string command)
        {
            var readOnly = command.Contains("True") || command.Contains("FromFile");
            var retVal = "";
            var type = SaveType.Text;
            // Both branches share the remembered Text directory and filter index, so opening and
            // saving text files start in the same folder.
            var curDir = GetFilePath(type.ToString());
            var filterIdx = GetFilterIndex(SaveType.Text);
            if (readOnly)
            {
                var fd = new System.Windows.Forms.OpenFileDialog()
                {
                    Title = PDN_Resources.GetString("mc.Text.File.Open.Text"),
                    Filter = GetFileDialogFilter("Text"),
                    FilterIndex = filterIdx,
                    InitialDirectory = curDir
                };
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    type = SaveType.Text;
                    SetFilePath(type.ToString(), Path.GetDirectoryName(fd.FileName));
                    type = SaveType.Text;
                    SetFilterIndex(type.ToString(), fd.FilterIndex.ToString());
                    retVal = fd.FileName;
                }
                fd.Dispose();
            }
            else
            {
                var fd = new SaveFileDialog()
                {
                    Title = PDN_Resources.GetString("mc.Text.File.Save.Text"),
                    Filter = GetFileDialogFilter("Text"),
                    FilterIndex = filterIdx,
                    InitialDirectory = curDir
                };
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    type = SaveType.Text;
                    SetFilePath(type.ToString(), Path.GetDirectoryName(fd.FileName));
                    type = SaveType.Text;
                    SetFilterIndex(type.ToString(), fd.FilterIndex.ToString());
                    retVal = fd.FileName;
                }
                fd.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// input true shows an open dialog, false a save dialog; both read and update the Config
        /// slot and return an empty string on cancel.
        /// </summary>
        public override string SelectConfigFile(bool input)
        {
            var retVal = "";
            var type = SaveType.Config;
            var curDir = GetFilePath(type.ToString());
            var filterIdx = GetFilterIndex(SaveType.Config);
            if (input)
            {
                var fd = new System.Windows.Forms.OpenFileDialog()
                {
                    Title = PDN_Resources.GetString("mc.Config.File.Open.Text"),
                    Filter = GetFileDialogFilter("Config"),
                    FilterIndex = filterIdx,
                    InitialDirectory = curDir
                };
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    type = SaveType.Config;
                    SetFilePath(type.ToString(), Path.GetDirectoryName(fd.FileName));
                    type = SaveType.Config;
                    SetFilterIndex(type.ToString(), fd.FilterIndex.ToString());
                    retVal = fd.FileName;
                }
                fd.Dispose();
            }
            else
            {
                var fd = new SaveFileDialog()
                {
                    Title = PDN_Resources.GetString("mc.Config.File.Save.Text"),
                    Filter = GetFileDialogFilter("Config"),
                    FilterIndex = filterIdx,
                    InitialDirectory = curDir
                };
                if (fd.ShowDialog() == DialogResult.OK)
                {
                    type = SaveType.Config;
                    SetFilePath(type.ToString(), Path.GetDirectoryName(fd.FileName));
                    type = SaveType.Config;
                    SetFilterIndex(type.ToString(), fd.FilterIndex.ToString());
                    retVal = fd.FileName;
                }
                fd.Dispose();
            }
            return retVal;
        }

        /// <summary>
        /// Loops until the user cancels, which returns false, or picks an existing file, which
        /// returns true with the path in newFileName. A name that does not exist on disk reopens
        /// the dialog. readOnly is only set on the preview path, from the dialog's read-only flag.
        /// </summary>
        public override bool OpenFileDialogManager(ref string newFileName, ref bool readOnly, SaveType opentype)
        {
            var retVal = true;
            Ofd = null;
            // Raised before showing; every exit from either dialog, including cancel, clears it
            // again.
            OpenFileDialogVisible = true;
            var filter = GetFileDialogFilter(opentype.ToString());
            var curDir = GetFilePath(opentype.ToString());
            var filterIdx = GetFilterIndex(opentype);
            var defaultExtension = "mcd";
            var ext = "";
            var selectedExtension = 0;
            var fileString = "";
            var pathString = "";
            for (; ; )
            {
                if (UsePreviewFileOpen)
                {
                    // The panel hosts a fresh PictureBox on each pass, and ofd_SelectionChanged
                    // fills it as the user moves through files.
                    var panInfo = new Panel {BorderStyle = BorderStyle.Fixed3D};

                    _picBox = new PictureBox();

                    panInfo.Controls.Add(_picBox);
                    _picBox.Dock = DockStyle.Fill;
                    _picBox.SizeMode = PictureBoxSizeMode.Zoom;
                    _picBox.Click += picBox_Click;
                    Ofd = new OpenFileDialog(defaultExtension, curDir, filter, filterIdx, panInfo)
                    {
                        OwnerForm = frmOwner
                    };
                    Ofd.SelectionChanged += ofd_SelectionChanged;

                    // Show blocks until the dialog closes. The visibility flag and picture box are
                    // cleaned up before the result is checked, so a cancel also releases the
                    // preview image.
                    var result = Ofd.Show();
                    OpenFileDialogVisible = false;
                    if (_picBox.Image != null) _picBox.Image.Dispose();
                    _picBox.Image = null;
                    _picBox.Dispose();
                    if (!result)
                    {
                        retVal = false;
                        break;
                    }
                    // When both the typed file and folder strings are non-empty they override
                    // SelectedPath below.
                    fileString = Ofd.LastFileString;
                    pathString = Ofd.LastPathString;
                    newFileName = Ofd.SelectedPath;
                    readOnly = Ofd.FlagReadOnly;
                    ext = Ofd.SelectedExt.ToString();
                    selectedExtension = Ofd.SelectedExt;
                }
                else
                {
                    // Standard WinForms dialog: it leaves fileString and pathString empty, so
                    // newFileName comes straight from FileName. Without a remembered directory it
                    // starts at the My Computer location.
                    var inqdlgFileDlg = new System.Windows.Forms.OpenFileDialog
                    {
                        Filter = filter,
                        FilterIndex = filterIdx
                    };
                    if (string.IsNullOrEmpty(curDir))
                        inqdlgFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                    else 
                        inqdlgFileDlg.InitialDirectory = curDir;

                    if (inqdlgFileDlg.ShowDialog() == DialogResult.OK)
                    {
                        newFileName = inqdlgFileDlg.FileName;
                        ext = inqdlgFileDlg.Filter;
                        selectedExtension = inqdlgFileDlg.FilterIndex;
                        inqdlgFileDlg.Dispose();
                        inqdlgFileDlg = null;
                        OpenFileDialogVisible = false;
                    }
                    else
                    {
                        inqdlgFileDlg.Dispose();
                        inqdlgFileDlg = null;
                        OpenFileDialogVisible = false;
                        retVal = false;
                        break;
                    }
                }
                // On the preview path the typed folder and file are joined; for example "C:\jobs"
                // and "plan.mcd" give "C:\jobs\plan.mcd".
                if (!string.IsNullOrEmpty(fileString) && !string.IsNullOrEmpty(pathString))
                {
                    if (UsePreviewFileOpen)
                    {
                        newFileName = pathString + Path.DirectorySeparatorChar + fileString;
                    }
                    else
                    {
                        newFileName = Path.GetDirectoryName(pathString) + Path.DirectorySeparatorChar + fileString;
                    }
                }
                if (!string.IsNullOrEmpty(newFileName))
                {
                    // The directory and filter index are remembered before the existence check. A
                    // reopened dialog still uses curDir and filterIdx as read before the loop.
                    SetFilePath(opentype.ToString(), new FileInfo(newFileName).DirectoryName);
                    SetFilterIndex(opentype.ToString(), selectedExtension.ToString());
                    // With the first filter selected, a name whose last three characters are not
                    // MCD in any case gets ".mcd" appended: "plan.txt" becomes "plan.txt.mcd",
                    // while "plan.MCD" is kept.
                    if ((newFileName.Length > 4) && (selectedExtension == 1))
                    {
                        var tb = new StringBuilder {Length = 0};

                        var ext1 = (newFileName.Substring(newFileName.Length - 3, 3)).ToUpper();
                        if (ext1 != "MCD")
                        {
                            tb.Append(newFileName);
                            tb.Append(".mcd");
                            newFileName = tb.ToString();
                        }
                    }
                    // Only an existing file ends the loop successfully; otherwise the dialog is
                    // shown again.
                    if (File.Exists(newFileName))
                    {
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Runs on each selection in the preview dialog. The old image is disposed first, then one
        /// of the five listed image types is loaded directly. For a .mcd file its sibling
        /// "&lt;name&gt;.preview.jpg" is loaded, for example "plan.mcd" shows "plan.preview.jpg"
        /// from the same folder. Any load error leaves the box empty.
        /// </summary>
        public override void ofd_SelectionChanged(string path)
        {
            var oldImage = _picBox.Image;
            _picBox.Image = null;
            if (oldImage != null) oldImage.Dispose();
            if (!File.Exists(path))
            {
                return;
            }
            if (!Path.HasExtension(path))
            {
                return;
            }
            try
            {
                var ext = (Path.GetExtension(path)).ToLower();
                // The extension is lower-cased first, so ".JPG" matches too.
                if ((ext == ".jpg") || (ext == ".gif") ||
                    (ext == ".png") || (ext == ".bmp") || (ext == ".tiff"))
                {
                    _picBox.Image = new Bitmap(path);
                    return;
                }
                if (ext == ".mcd")
                {
                    var fileName = Path.GetFileNameWithoutExtension(path);
                    var fileDir = Path.GetDirectoryName(path);
                    var fileName1 = fileDir + Path.DirectorySeparatorChar + fileName + ".preview.jpg";
                    if (File.Exists(fileName1))
                    {
                        _picBox.Image = new Bitmap(fileName1);
                        return;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows the pixel size of the current preview, or a notice when there is none, such as a
        /// .mcd file without a preview image.
        /// </summary>
        void picBox_Click(object sender, EventArgs e)
        {
            var img = _picBox.Image as Bitmap;
            if (img != null)
            {
                var str = string.Format("Image width: {0} pixels\nImage height: {1} pixels",
                    img.Width, img.Height);
                Base.MessageBox.Show(str);
            }
            else
            {
                var str = "Images are available after saving the job.";
                Base.MessageBox.Show(str);
            }
        }


        /// <summary>
        /// Shows a save dialog only for SaveAs or Export, for an untitled document, or when the
        /// file or file system is read-only; otherwise it saves straight to the current name.
        /// Returns false when the dialog is cancelled, else the result of SaveDocumentWorker.
        /// </summary>
        public override bool SaveDocument(SaveType type)
        {
            var originalFileName = fileName;
            SaveFileDialog sfd = null;
            var saveAs = false;
            var haveToSaveAs = false;
            // A read-only file, or a plain Save on a read-only file system, warns and then forces
            // the Save As path.
            if (ReadOnly || (ReadOnlyFileSystem && type == SaveType.Save))
            {
                Base.MessageBox.Show(PDN_Resources.GetString("mc.Error.File.Read.Only") + " " + originalFileName);
                saveAs = true;
                haveToSaveAs = true;
            }
            else
            {
                if (type == SaveType.SaveAs)
                {
                    haveToSaveAs = true;
                }
            }
            if ((type == SaveType.SaveAs || type == SaveType.Export || IsEmpty(originalFileName)) || saveAs)
            {
                originalFileName = CleanFileName(originalFileName);
                sfd = new SaveFileDialog
                {
                    Filter = fileDlgFilter[(int) type],
                    InitialDirectory = GetFilePath(type.ToString()),
                    FilterIndex = GetFilterIndex(type)
                };
                // Export proposes only the base name and lets the dialog add the filter's
                // extension, so "plan.mcd" is offered as "plan".
                if (type == SaveType.Export)
                {
                    if (IsEmpty(originalFileName))
                    {
                        sfd.FileName = Path.GetFileNameWithoutExtension(newDocName);
                    }
                    else
                    {
                        sfd.FileName = Path.GetFileNameWithoutExtension(originalFileName);
                    }
                    sfd.AddExtension = true;
                }
                else
                {
                    if (IsEmpty(originalFileName))
                    {
                        sfd.FileName = newDocName;
                    }
                    else
                    {
                        // When Save As is chosen or forced and the current name has a recognised
                        // extension, only the base name is proposed; otherwise the full file name
                        // is kept.
                        if (haveToSaveAs && ValidExtension(originalFileName))
                        {
                            sfd.FileName = Path.GetFileNameWithoutExtension(originalFileName);
                        }
                        else
                        {
                            sfd.FileName = Path.GetFileName(originalFileName);
                        }
                    }
                }
                var result = sfd.ShowDialog(frmOwner);
                // The preview stream is closed whether or not the dialog was accepted.
                if (PreviewMemory != null)
                {
                    PreviewMemory.Close();
                    PreviewMemory.Dispose();
                }
                if (result != DialogResult.OK)
                {
                    return false;
                }
                originalFileName = sfd.FileName;
                // A name without a recognised extension gets the extension of the filter the user
                // picked, taken from the same filter string indexed by SaveType.
                if (!ValidExtension(originalFileName))
                {
                    originalFileName += GetFileExtension(fileDlgFilter[(int) type], sfd.FilterIndex);
                }
                // The chosen directory and filter index are remembered before the save runs, so
                // they persist even if SaveDocumentWorker fails.
                SetFilePath(type.ToString(), new FileInfo(originalFileName).DirectoryName);
                SetFilterIndex(type.ToString(), sfd.FilterIndex.ToString());
            }
            return SaveDocumentWorker(type, originalFileName);
        }

        

        /// <summary>
        /// Associates the extension with progId in HKEY_CLASSES_ROOT so files open with this
        /// executable and show its first icon. The five listed registry exceptions are traced and
        /// return false; any other exception is swallowed and still returns true.
        /// </summary>
        public override bool RegisterFileType(string fileExtension, string progId, string typeDisplayName)
        {
            try
            {
                // Any existing Applications\<exe>\shell tree is removed first, so the open command
                // written below replaces older verbs.
                var pkname = "Applications\\" + new FileInfo(Application.ExecutablePath).Name + "\\shell";
                using (var key = Registry.ClassesRoot.OpenSubKey(pkname))
                {
                    if (key != null)
                    {
                        key.Close();
                        Registry.ClassesRoot.DeleteSubKeyTree(pkname);
                    }
                }

                var exefilename = Application.ExecutablePath;
                var exekey = Path.GetFileName(exefilename).ToLower();
                // For example fileExtension "mcd" gives the key ".mcd", whose default value
                // becomes progId.
                var extkey = string.Format(CultureInfo.InvariantCulture, ".{0}", fileExtension);
                using (var key = Registry.ClassesRoot.CreateSubKey(extkey))
                {
                    key.SetValue(null, progId);
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(extkey + "\\OpenWithList\\" + exekey))
                {
                    key.SetValue(null, "");
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(extkey + "\\OpenWithProgids"))
                {
                    key.SetValue(progId, "");
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(progId))
                {
                    key.SetValue(null, typeDisplayName);
                }
                var command = progId + "\\shell\\open\\command";
                using (var key = Registry.ClassesRoot.CreateSubKey(command))
                {
                    // The command line is the quoted executable path followed by "%1", the quoted
                    // path of the file being opened.
                    key.SetValue(null, '"' + Application.ExecutablePath + "\" \"%1\"");
                }
                pkname = "Applications\\" + exekey + "\\shell\\open\\command";
                using (var key = Registry.ClassesRoot.CreateSubKey(pkname))
                {
                    key.SetValue(null, '"' + Application.ExecutablePath + "\" \"%1\"");
                }
                using (var key = Registry.ClassesRoot.CreateSubKey(progId + "\\DefaultIcon"))
                {
                    // The ",0" suffix selects the first icon resource in the executable.
                    key.SetValue(null, Application.ExecutablePath + ",0");
                }
            }
            catch (ArgumentNullException ex)
            {
                return HandleRegistryException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                return HandleRegistryException(ex);
            }
            catch (ArgumentException ex)
            {
                return HandleRegistryException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                return HandleRegistryException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                return HandleRegistryException(ex);
            }
            catch
            {
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Traces the failure message and supplies RegisterFileType's false result.
        /// </summary>
        private bool HandleRegistryException(Exception ex)
        {
            Trace.WriteLine("Registry operation failed: " + ex.Message);
            return false;
        }

        #region Common Settings Manual Optional Overrides
        /// <summary>
        /// Loads nine directories and filter indexes from values named registryKeyDir or
        /// registryKeyExt plus a two-digit slot number, "01" to "09". Empty or missing values
        /// become "" and "0". If the key itself is missing, the arrays keep what base.Initial set.
        /// </summary>
        public override void Initial()
        {
            base.Initial();
            for (var i = 0; i < 9; i++)
            {
                var key = Registry.CurrentUser.OpenSubKey(registryPath);
                if (key != null)
                {
                    // For example slot i = 0 reads the value named registryKeyDir + "01", and the
                    // directory is trimmed before storing.
                    var keyString = (string)key.GetValue(registryKeyDir + String.Format("{0:00}", i + 1));
                    if (!IsEmpty(keyString))
                    {
                        fileDlgInitDir[i] = keyString.Trim();
                    }
                    else
                    {
                        fileDlgInitDir[i] = "";
                    }
                    keyString = (string)key.GetValue(registryKeyExt + String.Format("{0:00}", i + 1));
                    if (!IsEmpty(keyString))
                    {
                        fileDlgInitExt[i] = keyString.Trim();
                    }
                    else
                    {
                        fileDlgInitExt[i] = "0";
                    }
                }
            }
        }

        /// <summary>
        /// Writes all nine slots back under the same value names Initial reads, creating the key if
        /// needed. Null or empty entries are stored as "" and "0", so the next start sees defaults.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            var key = Registry.CurrentUser.CreateSubKey(registryPath);
            for (var i = 0; i < 9; i++)
            {
                if (String.IsNullOrEmpty(fileDlgInitDir[i]))
                {
                    fileDlgInitDir[i] = "";
                }
                if (String.IsNullOrEmpty(fileDlgInitExt[i]))
                {
                    fileDlgInitExt[i] = "0";
                }
                key.SetValue(registryKeyDir + "" + String.Format("{0:00}", (i + 1)), fileDlgInitDir[i]);
                key.SetValue(registryKeyExt + "" + String.Format("{0:00}", (i + 1)), fileDlgInitExt[i]);
            }
        }

        /// <summary>
        /// Builds the title as product name, document name, dirty and read-only markers, then the
        /// Student or Demo suffix, giving e.g. "App - plan.mcd* &lt;read-only text&gt;
        /// &lt;edition&gt;". Returns the name from base.SetCaption, or an empty string without
        /// touching the title when updateTitle is off.
        /// </summary>
        public override string SetCaption()
        {
            if (!updateTitle) return "";
            var RetVal = ""; // filename
            RetVal = base.SetCaption();

            var app = PDN_Resources.GetProductNameBare();

            var ext = "";
            if (Student)
                ext = PDN_Resources.GetProductStudentName();
            else if (Demo)
                ext = PDN_Resources.GetProductDemoName();

            // ReadOnly is refreshed from the file only on a writable file system; on a read-only
            // one the current value is kept.
            if (!ReadOnlyFileSystem)
                ReadOnly = IsReadOnly(RetVal); // let us check
            var dirtyStr = dirty ? "*" : "";
            if (ReadOnly)
            {
                var sReadOnly = PDN_Resources.GetString("mc.Read.Only");
                // A clean document shows a space and the read-only text; a dirty one keeps the
                // asterisk before it.
                if (string.IsNullOrEmpty(dirtyStr))
                {
                    dirtyStr = " " + sReadOnly;
                }
                else
                {
                    dirtyStr += " " + sReadOnly;
                }
            }

            // The title is only set from the owner's UI thread; from another thread it is skipped,
            // though the name is still returned.
            if (!frmOwner.InvokeRequired)
                frmOwner.Text = string.Format(CultureInfo.InvariantCulture, "{0} - {1}{2} {3}", app, RetVal,
                    dirtyStr, ext);

            return RetVal;
        }
        #endregion
    }
}

/*
 * Builds and runs the Windows main form of the drawing program. It creates the main menu, two
 * fixed side tool strips, the status strip, a point data entry panel and a container for user tool
 * bars. It then takes start-up through the machine key and licence checks, the path and school
 * settings, and reopening the last job. The Create and Load overrides are staged, and later stages
 * use what earlier ones made: ToolBarCustomMng comes from MainFormCreateMain, licenceMng from
 * MainFormLoadMain, and the menu items recorded by SetToolStripItem are needed before the recent
 * file lists are wired. At run time most requests arrive as string commands through the two
 * SendCommand overloads and the Get/Set data methods, which go to the managers or fall through to
 * the base form. SetStateOfControls and ResizeDrawArea keep the status strip, the data entry
 * panel, the draw area and the user bar container in step with the active tool and the window.
 */
namespace DrawToolsWindows
{
  using System;
  using System.Windows.Forms;
  using System.Drawing;
  using System.Drawing.Printing;

  using DrawTools;
  using ResourcesBase;
  using Base.Interfaces;
  using DrawTools.MenuSupport;
  using ControlLib.DocToolKit;
  
  /// <summary>
  /// drawArea, App, DocMng, CommandMng, StringMng, licenceMng, OpenLastJob and the other managers
  /// used throughout are not declared in this class, so they are inherited from MainFormBase and
  /// shared with its code.
  /// </summary>
  public class MainFormWindows : MainFormBase
  {
    /// <summary>
    /// Context menu that appears when right clicking form.
    /// </summary>
    public ControlLib.MenuStripEnhanced MenuStripRightClickMenu;

    /// <summary>
    /// Handles the fixed strips and the menu items. AddToolBarItem registers items into it,
    /// FindButtonHitFromMessage asks it which item a mouse message hit, and
    /// UpdateStatusBarAndOthers passes it the enable state for the active tool. It is created in
    /// MainFormCreateMain.
    /// </summary>
    public ToolBarMenuManager ToolBarMenuMng;
    /// <summary>
    /// Handles the user-defined tool bars. It is created in MainFormCreateMain, where its images
    /// are loaded, gets its bars in MainFormLoadMain, and is disposed and set to null in
    /// MainFormFinal.
    /// </summary>
    public ToolBarCustomManager ToolBarCustomMng;
    /// <summary>
    /// Made by the createWinFormMng command. It holds named extras such as lastfileopen, which
    /// formClosing writes and GetExtraData reads back on the next start.
    /// </summary>
    public ucFormManagement WinFormMngControl;

    /// <summary>
    /// tool strip dynamic menu user toolbars.
    /// </summary>
    public ControlLib.MenuStripEnhanced MenuStripRightClickUserToolBars;

    /// <summary>
    /// Point entry control hosted inside panelDataEntry. It stays null until MainFormLoadMain
    /// creates it, and every use outside that method checks for null first.
    /// </summary>
    PointEntryPanel PanelDataEntryControl = null;

    /// <summary>
    /// Set by the createDragDropManager command. Only the first file of a drop is opened.
    /// </summary>
    DragDropManager dragDropManager = null;
    /// <summary>
    /// Recent files list made by the createMru command. addMru and removeMru do nothing until it
    /// exists.
    /// </summary>
    MruManager mruManager = null;

    /// <summary>
    /// Holds the user tool bars in its top panel only. It is created in MainFormCreateFinal, and
    /// the ResizeToolStrip command lays it over the top edge of the draw area.
    /// </summary>
    private ToolStripContainer toolStripContainerUserToolBars;
    /// <summary>
    /// The status strip layout last applied by SetShowLayerButton. It starts true because
    /// InitializeComponentAll puts toolStripButtonLayerSet on the strip, so the first call that
    /// decides false rebuilds the strip without that button.
    /// </summary>
    private bool _lastShowLayerButton = true;

    /// <summary>
    /// This field, recentFilesToolStripMenuItem and viewToolStripMenuItem are filled by
    /// SetToolStripItem as menu items are registered. createMru and createToolBarMru only wire
    /// their lists when these items are set.
    /// </summary>
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem recentFilesToolStripMenuItem;
    private ToolStripMenuItem viewToolStripMenuItem;
    /// <summary>
    /// Right-click menu of the user tool bar container, built in MainFormLoadFinal from
    /// Menu_Context_52.xml.
    /// </summary>
    private ContextMenuStrip toolStripContextMenuUserToolBars;

    private ControlLib.MenuStripEnhanced menuStripMainProgramMenu;
    private System.Windows.Forms.ToolStrip toolStripStatus;
    private ControlLib.LayerToolStripButton tslCurrentLayer;
    private System.Windows.Forms.ToolStripLabel tslZoomLevel;
    private System.Windows.Forms.ToolStripLabel tslCurrentPoint01;
    private System.Windows.Forms.ColorDialog dlgColor;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
    private System.Windows.Forms.ToolStripLabel tslCurrentPoint02;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Panel panelRight;
    private System.Windows.Forms.Panel panelBottomInner;
    private System.Windows.Forms.ToolStrip toolStripA;
    private System.Windows.Forms.ToolStrip toolStripB;
    private System.Windows.Forms.ToolStripButton toolStripOpen;
    private System.Windows.Forms.ToolStripButton toolStripPrint;
    private System.Windows.Forms.ToolStripButton toolStripViewAll;
    private System.Windows.Forms.ToolStripButton toolStripPan;
    private System.Windows.Forms.ToolStripButton toolStripViewNumbers;
    private System.Windows.Forms.ToolStripButton toolStripViewLoad;
    private System.Windows.Forms.ToolStripButton toolStripDrawPoint;
    private System.Windows.Forms.ToolStripButton toolStripDrawTraverse;
    private System.Windows.Forms.ToolStripButton toolStripDrawAngleDistance;
    private System.Windows.Forms.ToolStripButton toolStripSegmentLine;
    private System.Windows.Forms.ToolStripButton toolStripNew;
    private System.Windows.Forms.ToolStripButton toolStripSave;
    private System.Windows.Forms.ToolStripButton toolStripRedraw;
    private System.Windows.Forms.ToolStripButton toolStripViewWindow;
    private System.Windows.Forms.ToolStripButton toolStripViewPrevious;
    private System.Windows.Forms.ToolStripButton toolStripViewScale;
    private System.Windows.Forms.ToolStripButton toolStripLayer;
    private System.Windows.Forms.ToolStripButton toolStripDrawLine;
    private System.Windows.Forms.ToolStripButton toolStripDrawOffset;
    private System.Windows.Forms.ToolStripButton toolStrip2LineIntersection;
    private System.Windows.Forms.ToolStripButton toolStrip2ArcIntersection;
    private System.Windows.Forms.ToolStripButton toolStripEraseObject;
    private System.Windows.Forms.ToolStripButton toolStripArcLineIntersection;
    private System.Windows.Forms.ToolStripButton toolStripQueryPoint;
    private System.Windows.Forms.ToolStripButton toolStripQueryArc;
    private System.Windows.Forms.ToolStripButton toolStripPointArcOffset;
    private System.Windows.Forms.ToolStripButton toolStripTransform;
    private System.Windows.Forms.ToolStripButton toolStripRedo;
    private System.Windows.Forms.ToolStripButton toolStripQueryLine;
    private System.Windows.Forms.ToolStripButton toolStripPointOffset;
    private System.Windows.Forms.ToolStripButton toolStripChangeLayer;
    private System.Windows.Forms.ToolStripButton toolStripUndo;
    private System.Windows.Forms.ToolStripButton tslStatus;
    private System.Windows.Forms.ToolStripButton toolStripButtonSelection;
    private System.Windows.Forms.ToolStripButton toolStripButtonLayerSet;
    private System.Windows.Forms.Button buttonStore;
    private System.Windows.Forms.ToolStripProgressBar progressBar1;
    private System.Windows.Forms.ToolStripButton toolStripButtonCancel;
    private System.Windows.Forms.Panel panelDataEntry;


    /// <summary>
    /// The body is empty: the arguments go to MainFormBase, and the form is assembled by the staged
    /// Create and Load overrides below.
    /// </summary>
    public MainFormWindows(string[] args)
      : base(args)
    {
    }

    /// <summary>
    /// Called from base constructor to create the basic form environment.
    /// </summary>
    protected override void MainFormCreateStart()
    {
      // The form is hidden and the splash is shown before the controls are built. resetProgressBar
      // has to follow InitializeComponentAll because it writes to progressBar1,
      // toolStripButtonCancel and tslStatus, which only exist after that call.
      SetSwitch("Form.Visible", false);
      SplashEvent("open");

      InitializeComponentAll();

      SendCommand("resetProgressBar");

      base.MainFormCreateStart();
    }

    protected override void MainFormCreateMain()
    {
      //Bring up the String Manager
      StringMng = new MainViewStringManagerWindows(App.PgmSet);

      // Both tool bar managers read App.PgmSet. They are made here so that the graphics steps
      // below can fill ToolBarCustomMng.ImageMng from the ToolBarImages.xml and
      // ToolBarControls.xml resources embedded in this assembly.
      ToolBarMenuMng = new ToolBarMenuManager(App.PgmSet);
      ToolBarCustomMng = new ToolBarCustomManager(App.PgmSet);

      bool largeIcons = false;
      // largeIcons is passed to Step2 by ref, and its value afterwards is handed to Step3, so
      // Step3 loads the icon size that Step2 settled on.
      ControlManagerConsole.Controls.LoadGraphicsStep2(
      ToolBarCustomMng.ImageMng,
        System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
        "",
        @"DrawToolsWindows.MenuXMLToolBars.ToolBarImages.xml",
        "ToolBarImages",
        @"DrawToolsWindows.MenuXMLToolBars.ToolBarControls.xml",
        ref largeIcons,
        App.Region,
        true);

      ControlManagerConsole.Controls.LoadGraphicsStep3(
        ToolBarCustomMng.ImageMng,
        System.Reflection.Assembly.GetExecutingAssembly().GetName().Name,
        "",
        @"DrawToolsWindows.MenuXMLToolBars.ToolBarImages.xml",
        "ToolBarImages",
        @"DrawToolsWindows.MenuXMLToolBars.ToolBarControls.xml",
        largeIcons,
        true);
    }

    protected override void MainFormCreateFinal()
    {
      // Only the top panel of the container is shown, so user bars can only sit in rows across the
      // top. The 700 by 700 size is only a first size: ResizeToolStrip later sets the width to the
      // draw area's view width and the height to the top panel's height.
      toolStripContainerUserToolBars = new ToolStripContainer();
      toolStripContainerUserToolBars.Dock = System.Windows.Forms.DockStyle.None;
      toolStripContainerUserToolBars.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      toolStripContainerUserToolBars.Size = new System.Drawing.Size(700, 700);
      toolStripContainerUserToolBars.TopToolStripPanel.AutoSize = false;
      // When bars wrap into more or fewer rows, the top panel changes size. The handler then
      // resizes the container and saves the bar locations.
      toolStripContainerUserToolBars.TopToolStripPanel.SizeChanged += new EventHandler(TopToolStripPanel_SizeChanged);

      toolStripContainerUserToolBars.RightToolStripPanelVisible = false;
      toolStripContainerUserToolBars.LeftToolStripPanelVisible = false;
      toolStripContainerUserToolBars.BottomToolStripPanelVisible = false;

      toolStripContainerUserToolBars.TopToolStripPanel.AutoSize = true;


      this.Controls.Add(toolStripContainerUserToolBars);
    }

    protected override void MainFormLoadStart()
    {
      //Call the base
      base.MainFormLoadStart();

      // Both right-click strips are hidden and parented to the form. LoadMenuStrip later loads
      // menu XML into them and localises the result into a ContextMenuStrip.
      MenuStripRightClickMenu = new ControlLib.MenuStripEnhanced();
      MenuStripRightClickMenu.Parent = this;
      MenuStripRightClickMenu.Visible = false;

      MenuStripRightClickMenu.SetSettings(App.PgmSet);

      MenuStripRightClickUserToolBars = new ControlLib.MenuStripEnhanced();
      MenuStripRightClickUserToolBars.Parent = this;
      MenuStripRightClickUserToolBars.Visible = false;

      // menuStripMainProgramMenu already exists from InitializeComponentAll, so it only needs the
      // settings here.
      menuStripMainProgramMenu.SetSettings(App.PgmSet);
      MenuStripRightClickUserToolBars.SetSettings(App.PgmSet);
    }

    protected override void MainFormLoadMain()
    {
      try
      {
        // The entry control is given the draw area and placed at the top left of panelDataEntry.
        // Adding it to components puts it in the same container that holds imageList1.
        PanelDataEntryControl = new PointEntryPanel(drawArea);
        PanelDataEntryControl.Location = new Point(0, 0);
        PanelDataEntryControl.Visible = true;

        panelDataEntry.TabStop = false;
        panelDataEntry.Controls.Add(PanelDataEntryControl);

        components.Add(PanelDataEntryControl);
        PanelDataEntryControl.BringToFront();

        //Now we can load the help XML file
        App.PgmSet.GetGeneralSettings.SetHelp();
        // Custom bars join the tool bar panel once it has been made, so that its rows place them.
        ToolBarCustomMng.InitializeToolBar(this, false);
        // ResizeDrawArea returns at once while IsValid() fails. Otherwise it fits the draw area
        // between the menu, the status strip and the side bars, then refits the user bar
        // container.
        ResizeDrawArea();

        // Student builds turn the school menu setting on before the licence logic below reads it.
        if (App.PgmSet.IsStudent)
        {
          App.PgmSet.GetGeneralSettings.SchoolMenu = true;
        }

        DocMng.SetDataFilePath(App.PgmSet.GetGeneralSettings.DataFiles, 1);

        // The licence manager needs DocMng and the draw area's ControlID, then loads its stored
        // data from the release settings DataStore. MainFormFinal writes that store back using
        // GetDataStore.
        licenceMng = new DrawTools.LicenceManager(DocMng, App.PgmSet, drawArea.ControlID);

        licenceMng.LoadData(App.PgmSet.GetReleaseSettings.DataStore);

        // The draw area receives both managers before any job is opened.
        drawArea.Initialize_PreOpen(DocMng, licenceMng);

        //Close the splash screen here
        SplashEvent("close");

      }
      catch (Exception ex)
      {
        // An error in the set-up above is reported, and start-up then carries on into the key
        // checks below instead of stopping.
        SplashEvent("close"); //make sure we close it
        Base.MessageBox.Show("MainFormLoad: " + ex.Message);
      }

      //Check the keys first
      if (string.IsNullOrEmpty(Base.Platform.GetMachineKey()))
      {
        // With no machine key, the build error text is shown and the Form.Close switch is set. The
        // method then returns before menus, recent file lists or jobs are loaded.
        Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("Build.Error.Text"));

        SetSwitch("Form.Close", true);

        return;
      }

      //Defaults for student or school
      bool schoolMenu = App.PgmSet.GetReleaseSettings.IsEducational() || App.PgmSet.GetGeneralSettings.SchoolMenu;
      // schoolMenu is true for educational releases or when the school menu setting is on.
      // schoolDefaults only becomes true once a licence dialog is about to be shown, and later
      // decides whether the school view defaults are applied. When makePath is true, standard data
      // and support paths are set after the form is shown.
      bool schoolDefaults = false;
      bool makePath = DrawTools.Utility.SetUpPaths(false);
      bool accept = true;

      // Trace for a key that is invalid or expired. If the key expired or school mode is on,
      // CheckMachineData runs. If it returns a message, accept becomes false and no licence dialog
      // follows. If it returns no message and the key is registered, the demo text is shown. The
      // acceptance dialog then runs only when accept still holds and school mode is off.
      if (!drawArea.ProfileMng.IsKeyValid || drawArea.ProfileMng.IsKeyExpired)
      {
        SplashEvent("close");
        //New time stamp
        if (drawArea.ProfileMng.IsKeyExpired || schoolMenu)
        {
          if (!CheckMachineData())
          {
            if (drawArea.ProfileMng.IsKeyRego)
            {
              Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString("mc.Demo.04.Text"));
            }
          }
          else
          {
            accept = false;
          }
        }

        //Make people agree to this
        if (accept && !schoolMenu)
        {
          // schoolDefaults is set to true before the dialog, and it keeps that value only if the
          // dialog returns Yes. SetLicenceShown records that the licence has been shown.
          schoolDefaults = true;
          makePath = DrawTools.Utility.SetUpPaths(false);
          App.PgmSet.GetReleaseSettings.SetLicenceShown();

          //We need syncronous acceptance - set defaults if accepting the educational conditions
          using (var frm = new FrmAcceptLicence(drawArea, ""))
          {
            frm.SetExtraData("", drawArea.ModalToolData);

            // ShowViewDialog is modal, so start-up waits for the answer. Cancel sets the close
            // switch and returns. Yes means the school terms were accepted: schoolMenu becomes
            // true and schoolDefaults stays true. Any other answer clears both.
            var result = frm.ShowViewDialog(this);

            if (result == Base.Messages.MessageResult.Cancel)
            {
              SetSwitch("Form.Close", true);

              return;
            }

            //Set this in the settings too so that the case of a close - reopen without starting a job
            //uses the correct settings
            schoolMenu = (result == Base.Messages.MessageResult.Yes);
            if (!schoolMenu)
            {
              schoolDefaults = false; //just to be safe
            }

            // The agreement is stored and the version is set from the choice, and a demo release
            // with a registered key is then switched by SetVersion2. The message shown next is the
            // student text for school use or a registered key, and the commercial text otherwise.
            App.PgmSet.GetReleaseSettings.LicenceAgree = true;

            //need this for the splash screen
            App.PgmSet.GetReleaseSettings.SetVersion(schoolMenu);
            if (App.PgmSet.GetReleaseSettings.IsDemo() && drawArea.ProfileMng.IsKeyRego)
            {
              App.PgmSet.GetReleaseSettings.SetVersion2();
            }

            Base.MessageBox.Show(ResourcesBase.PDN_Resources.GetString(schoolMenu ||
                                      drawArea.ProfileMng.IsKeyRego ? "FrmAcceptLicence.Student.Text": 
                                                                      "FrmAcceptLicence.Commercial.Text"));
          }

        }

      }
      else
      {
        //No record may exist if the first time dialog was skipped
        if (!schoolMenu)
        {
          CheckMachineData();
        }
        else
        {
          // For a valid key in school mode, the machine data check passes student true. Any
          // message it finds is then neither kept for start-up nor allowed to close the splash.
          CheckMachineData(true);

          //Even if the schoolMenu flag is set... Demo license really is for students no matter what
          //the user might have selected
          if (drawArea.ProfileMng.IsKeyRego)
          {
            // A registered key turns school mode off in the settings and in both local flags, so
            // the school defaults block further down is skipped.
            App.PgmSet.GetGeneralSettings.SchoolMenu = schoolMenu = schoolDefaults = false;
            App.PgmSet.GetReleaseSettings.SetVersion2();
          }
        }
      }

      SplashEvent("close");

      // LoadMenu runs first because the next two commands rely on the File, File.RecentFiles and
      // View.ToolBar.Show items that SetToolStripItem stores. Without those items, createMru makes
      // an unwired manager and createToolBarMru does nothing.
      SendCommand("LoadMenu");
      //Create the MRU after we have the app data
      SendCommand("createMru");

      SendCommand("createToolBarMru");

      // The form is only made visible after its menus and recent file lists exist.
      SetSwitch("Form.Visible", true);

      if (App.PgmSet.GetReleaseSettings.IsDemo() && drawArea.ProfileMng.IsKeyRego)
      {
        App.PgmSet.GetReleaseSettings.SetVersion2();
      }

      // The standard paths point at data and support folders under My Documents. They are set only
      // when SetUpPaths returned true.
      if (makePath)
      {
        App.PgmSet.GetGeneralSettings.SetStandardPaths(DrawTools.Utility.GetMyDocumentsDataPath(),
                                                       DrawTools.Utility.GetMyDocumentsSupportPath());

      }

      // The final school choice is written to the settings. When the licence dialog was answered
      // Yes, the school defaults are applied and point numbers and point symbols are switched on
      // in the view settings.
      App.PgmSet.GetGeneralSettings.SchoolMenu = schoolMenu;
      if (schoolDefaults)
      {
        App.PgmSet.GetGeneralSettings.SetSchoolDefaults();

        App.PgmSet.GetGeneralSettings.SchoolMenu = true;

        App.PgmSet.GetViewSettings.PointNo = true;
        App.PgmSet.GetViewSettings.PointSymbol = true;
      }

      DocMng.SetDefaultFolder(App.PgmSet.GetGeneralSettings.DataFiles);
      App.SetApp(ControlID, false, "");
      //Only open the last job if required otherwise start new with settings from last job
      if (App.PgmSet.GetReleaseSettings.IsFirstLicence)
      {
        // On a first licence, the sample job in the support path becomes the file to open and a
        // start message names it. OpenLastJob is forced true so the block below tries to open it.
        OpenLastJob = true;

        App.PgmSet.SetFilename(App.PgmSet.GetGeneralSettings.SupportPath + System.IO.Path.DirectorySeparatorChar + "4720.mcd");
        DrawTools.App.AppManager.StartMessage = "4720.mcd is a sample job.";
      }

      // Holding Shift while the program starts skips reopening any job. OpenLastJob is reset to
      // false before any open attempt, so it ends true only when OpenDocumentWorker reports
      // success. Every other path leaves it false, and a new job is made below.
      if (OpenLastJob &&
           (System.Windows.Forms.Control.ModifierKeys != Keys.Shift))
      {
        string LastJobFile = "";

        //FileName on startup
        if (App.PgmSet.IsFileName)
        {
          App.PgmSet.ConsoleMng.WriteLine(" Opening file from args...");

          LastJobFile = App.PgmSet.GetFileName();

          App.PgmSet.ConsoleMng.WriteLine(" Args File name... " + LastJobFile);
        }

        OpenLastJob = false;
        CommonSettings.Files.OpenFileRequestArgs args = new CommonSettings.Files.OpenFileRequestArgs(drawArea.IsDgs);

        // A file named by the arguments or the settings is opened only if it exists on disk. A
        // missing file falls through to a new job.
        if (!string.IsNullOrEmpty(LastJobFile))
        {
          args.SetOpenExisting(LastJobFile);

          bool exists = System.IO.File.Exists(LastJobFile);

          App.PgmSet.ConsoleMng.WriteLine(" Args File name exists... " + (exists ? "True" : "False"));

          if (exists)
          {
            //Important here not to use function as it will bring a message box if not found
            OpenLastJob = CommandMng.OpenDocumentWorker(args);
          }
        }
        else
        {
          // With no file from the arguments, the lastfileopen extra saved by formClosing is used.
          // It is empty when nothing was stored or the file has gone. When drawArea.IsDgs is true,
          // only the file name is set and nothing is opened. A path containing .xml in any letter
          // case is never opened as a job.
          LastJobFile = GetExtraData("lastfileopen");

          args.SetOpenExisting(LastJobFile);
          //It is possible that there is not one and it had never been opened
          if (!String.IsNullOrEmpty(LastJobFile))
          {
            if (drawArea.IsDgs)
            {
              DocMng.SetFileName(LastJobFile);
            }
            else if (!(LastJobFile.ToLower().Contains(".xml")))     //do not open xml file as job file
            {
              OpenLastJob = CommandMng.OpenDocumentWorker(args);    //quietly open the file - no message
            }
          }
        }
      }

      // The active tool is cancelled before the job is chosen. If no job was opened a new one is
      // made; otherwise the opened job is redrawn in full.
      ToolMng.ToolCancel(drawArea, false, null);

      if (!OpenLastJob)
      {
        CommandMng.CommandNew(true, false);
      }
      else
      {
        drawArea.ReDrawAll();
      }

    }

    /// <summary>
    /// Check the machine data and keep any message for the start up.
    /// </summary>
    private bool CheckMachineData(bool student = false)
    {
      // Returns true when ProfileMng reports a message. Outside student mode, the splash is also
      // closed and the message is kept in StartMessage for after start-up. With student true, the
      // message is dropped but true is still returned. An empty message returns false with no
      // other effect.
      string message = drawArea.ProfileMng.CheckMachineData();

      if (!string.IsNullOrEmpty(message))
      {
        if (!student)
        {
          SplashEvent("close");
          DrawTools.App.AppManager.StartMessage = message;
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Processed when the app is loaded.
    /// </summary>
    protected override void MainFormLoadFinal()
    {
      //Load the View | ToolBar context menu
      try
      {
        // The menu is loaded through LoadMenuStrip with the container as owner, and that choice of
        // owner makes it use MenuStripRightClickUserToolBars as the source.
        toolStripContextMenuUserToolBars = new ContextMenuStrip();
        LoadMenuStrip(toolStripContextMenuUserToolBars, "Menu_Context_52.xml", toolStripContainerUserToolBars);
        // The copied items send nothing themselves: a click on one without a sub menu sends its
        // command to this form.
        toolStripContextMenuUserToolBars.ItemClicked += (object sender, ToolStripItemClickedEventArgs e) =>
        {
          if (e.ClickedItem is ToolStripMenuItem && !((ToolStripMenuItem)e.ClickedItem).HasDropDownItems)
          {
            SendCommand(e.ClickedItem.Name);
          }
        };
        // ToolBarCustomMng.Initialize is given the context menu and the View.ToolBar.Show.Context
        // name. The strings of every user bar are then localised.
        if (ToolBarCustomMng != null)
        {
          ToolBarCustomMng.Initialize(this, toolStripContextMenuUserToolBars, "View.ToolBar.Show.Context");
          StringMng.UpdateToolStrip(ToolBarCustomMng.GetAllToolBarObjects(), this);
        }

        // Right-clicking anywhere on the container opens this menu. A failure anywhere in this
        // block only closes the splash, and the form goes on without the menu.
        toolStripContainerUserToolBars.ContextMenuStrip = toolStripContextMenuUserToolBars;
      }
      catch
      {
        SplashEvent("close");
      }


      try
      {
        ResourcesBase.SpecialText.Version = App.PgmSet.GetReleaseSettings.ValroniaLicenceVersion;
        //Get the license keys if they exist
        licenceMng.SetTheKeys1();

        // The licence keys are read and then applied in two steps, with SetDirtyAlways in between
        // passing the document's Dirty state to the draw area.
        drawArea.SetDirtyAlways(DocMng.Dirty);

        //And use them
        licenceMng.SetTheKeys2();

        //Check the machine key once at startup but don't show it again
        Base.Platform.GetMachineKey();

        //Display a tip of the day
        if (!App.PgmSet.GetGeneralSettings.SchoolMenu && licenceMng.GetIsDemo())
        {
          //Display a yours sincerely tip
          CommandMng.CommandHelpTipOfTheDay2();
        }
        else
        {
          // A demo licence outside school mode always gets the second tip form. Otherwise a tip is
          // shown only when the StartupTips setting is on.
          if (App.PgmSet.GetReleaseSettings.StartupTips)
          {
            CommandMng.CommandHelpTipOfTheDay();
          }
        }

        // SetSaveTimer has no case in this form's command switch, so it goes to base.SendCommand.
        SendCommand("SetSaveTimer");

        licenceMng.OpenUserStoreForRegisterData();

        licenceMng.IsTimerExpired();

        // When start-up made a new job rather than opening one, and the form is not closing, the
        // PointOnNew tool setting decides between two steps. If it is on, the point tool starts
        // with its defaults; if it is off, the status text is cleared.
        if (!OpenLastJob && !ClosingNow)
        {
          //Send a point command to setup
          if (App.PgmSet.GetToolSettings.PointOnNew)
          {
            CommandMng.CommandPoint("Defaults");
          }
          else
          {
            SendCommand("ClearStatusText");
          }
        }

        // Saved panel settings are loaded last, after the licence and tool set-up. formClosing
        // saves them again through SettingsSave.
        if (PanelDataEntryControl != null)
        {
          PanelDataEntryControl.SettingsLoad();
        }
      }
      catch (Exception ex)
      {
        SplashEvent("close");
        Base.MessageBox.Show("MainFormLoad Final: " + ex.Message);
      }

      drawArea.VersionCheck("6");
    }

    /// <summary>
    /// Handle final form events.
    /// </summary>
    public override void MainFormFinal()
    {
      //Do the final settings processing
      ClosingNow = true;

      try
      {
        // ClosingNow is set first, so code that checks it, such as the new-job step of
        // MainFormLoadFinal, sees that the form is closing. The licence store is copied back into
        // the release settings, the current file name is removed in lower case from the start-up
        // control list, and the user bar manager is disposed and cleared. Any exception in these
        // steps is swallowed, so base.MainFormFinal still runs.
        if (App != null && App.PgmSet != null && licenceMng != null)
        {
          App.PgmSet.GetReleaseSettings.DataStore = licenceMng.GetDataStore();
        }

        //Do the dispose here
        ClosingNow = true;

        string filename = "";
        if (DocMng != null)
        {
          filename = DocMng.FileName;
        }

        if (!string.IsNullOrEmpty(filename))
        {
          CommonSettings.CurrentSettingsStartup startup = new CommonSettings.CurrentSettingsStartup();

          startup.StartControl_Remove(filename.ToLower());
          startup.Final();
        }

        if (ToolBarCustomMng != null)
        {
          ToolBarCustomMng.Dispose();
          ToolBarCustomMng = null;
        }
      }
      catch (Exception)
      {
      }

      base.MainFormFinal();

    }

    /// <summary>
    /// Open splash screen.
    /// </summary>
    protected override void SplashEvent(string funct)
    {
      // funct picks the action: open, close, or any other text, which becomes the splash status
      // line. The splash runs on its own background thread, so it cannot keep the process alive on
      // its own. The one second sleep lets it appear before the controls are built.
      if (funct == "open")
      {
        System.Threading.Thread t =
          new System.Threading.Thread(new System.Threading.ThreadStart(ControlLib.SplashScreen.ShowSplashScreen));

        t.IsBackground = true;
        t.Start();

        System.Threading.Thread.Sleep(1 * 1000);
      }
      else if (funct == "close")
      {
        // Closing sleeps 200 ms before and after the splash is closed, then handles pending window
        // messages with Application.DoEvents. Start-up sends close several times.
        System.Threading.Thread.Sleep(200);
        ControlLib.SplashScreen.CloseSplashScreen();
        System.Threading.Thread.Sleep(200);
        
        Application.DoEvents();
      }
      else
      {
        // Any other text updates the splash status line and then waits half a second so the update
        // can be seen.
        ControlLib.SplashScreen.UdpateStatusText(funct);

        System.Threading.Thread.Sleep(500); //delay for update
      }
    }

    public override void CommandFullScreen(bool SetNormalView)
    {
      // SetNormalView true brings back the menu, the status strip, the data entry panel and the
      // caption buttons. False hides them and marks the view manager as full screen, which
      // ResizeDrawArea reads to size the draw area to the primary screen.
      drawArea.DcmMng.FullScreen = !SetNormalView;

      toolStripStatus.Visible = SetNormalView;
      menuStripMainProgramMenu.Visible = SetNormalView;

      // showHideMc4ToolBar only changes the side bars when their visibility setting differs from
      // panelBottomInner's current visibility.
      SendCommand("showHideMc4ToolBar");

      panelDataEntry.Visible = SetNormalView;

      //add the caption
      this.ControlBox = SetNormalView;
      this.MinimizeBox = SetNormalView;
      this.MaximizeBox = SetNormalView;
      base.CommandFullScreen(SetNormalView);
    }

    protected override bool FindButtonHitFromMessage(ref Message m)
    {
      // The message's window handle picks the target. For the two side strips and the status
      // strip, ToolBarMenuMng finds the hit item from lParam, and the item is run as a tool bar
      // command under a wait cursor. Every path in this method returns false.
      if (m.HWnd == toolStripA.Handle)
      {
        toolStripA.Cursor = Cursors.WaitCursor;

        CommandMng.ToolBarCommand(ToolBarMenuMng.FindButtonControlHit(m.LParam, toolStripA.Name, m.Msg), drawArea.ControlID);

        toolStripA.Cursor = Cursors.Arrow;
      }
      else if (m.HWnd == toolStripB.Handle)
      {
        toolStripB.Cursor = Cursors.WaitCursor;
        CommandMng.ToolBarCommand(ToolBarMenuMng.FindButtonControlHit(m.LParam, toolStripB.Name, m.Msg), drawArea.ControlID);
        toolStripB.Cursor = Cursors.Arrow;
      }
      else if (m.HWnd == toolStripStatus.Handle)
      {
        toolStripStatus.Cursor = Cursors.WaitCursor;
        CommandMng.ToolBarCommand(ToolBarMenuMng.FindButtonControlHit(m.LParam, toolStripStatus.Name, m.Msg), drawArea.ControlID);
        toolStripStatus.Cursor = Cursors.Arrow;
      }
      else if (m.HWnd == menuStripMainProgramMenu.Handle)
      {
        System.Console.WriteLine(" MENU HWND = {0}", m.HWnd);
        System.Console.WriteLine(" Form HWND = {0}", this.Handle);

        IntPtr lParam = m.LParam;
        // lParam holds the mouse position as two 16 bit halves: X in the low word and Y in the
        // high word. For example, 0x00140032 gives X 50 and Y 20. The masked high word is cast to
        // int before the shift, so a high word of 0xFFFF gives Y -1.
        int X = (unchecked((int)lParam.ToInt64()) & 0x0000FFFF);
        lParam = m.LParam;
        int Y = (int)(unchecked((int)lParam.ToInt64()) & 0xFFFF0000L) >> 16;

        // The menu strip point is turned into screen coordinates with the form's PointToScreen
        // before FindMenuHit is called.
        Point pnt = PointToScreen(new Point(X,Y)); //WINFORM
        System.Console.WriteLine(" pnt = {0}", pnt);

        ToolBarMenuMng.FindMenuHit(pnt, 0, m.Msg);
      }
      else 
      {
        System.Console.WriteLine(" Item HWND = {0}", m.HWnd);
        System.Console.WriteLine(" Form HWND = {0}", this.Handle);

        IntPtr lParam = m.LParam;
        int X = (unchecked((int)lParam.ToInt64()) & 0x0000FFFF);
        lParam = m.LParam;
        int Y = (int)(unchecked((int)lParam.ToInt64()) & 0xFFFF0000L) >> 16;

        // On a left button up over a custom bar, the hit item is run as a command. An item name
        // that cannot be found, or a button up on any window that no custom bar owns, returns at
        // once without reaching the active tool. All other messages go straight to the active tool
        // check below.
        if (m.Msg == 514) //WM_LBUTTONUP
        {
          if (ToolBarCustomMng.ContainsHandle(m.HWnd))
          {
            Control contChild = MainFormBase.FindControlAtCursor(this);
            Point cursorPt = this.PointToClient(Cursor.Position);
            string Control_Hit = ToolBarCustomMng.FindButtonHit(new Point(X, Y) , m.Msg, cursorPt, contChild);

            if (string.IsNullOrEmpty(Control_Hit))
            {
              return false;
            }

            CommandMng.ToolBarCommand(Control_Hit, drawArea.ControlID);
          }
          else
          {
            return false;
          }
        }

        // The active tool only sees the message when it owns the window handle. The char argument
        // is always passed as '0'.
        if (drawArea.ToolGetActive().ContainsHandle(m.HWnd))
        {
          drawArea.ToolGetActive().FindButtonHit(X, Y, '0', m.Msg);
        }
      }

      return false;
    }

    /// <summary>
    /// Adds or removes a user tool strip from the top panel of the user tool bar container.
    /// </summary>
    /// <param name="function"></param>
    /// <param name="control"></param>
    public override void CustomToolStripEvent(string function, object control)
    {
      ToolStrip stripControl = control as ToolStrip;

      if (stripControl == null)
      {
        return;
      }

      // Anything other than a ToolStrip is ignored. Remove first detaches the location handler, so
      // later moves of the bar no longer save locations, and then takes the bar out of the top
      // panel.
      if (function == "remove")
      {
          stripControl.LocationChanged -= new EventHandler(control_LocationChanged);
          toolStripContainerUserToolBars.TopToolStripPanel.Controls.Remove(stripControl);
      }
      else if (function == "add")
      {
          // The bar joins hidden and with its own width, so the panel row places it in one pass (a
          // row that places a shown bar while widening it leaves it at its old location under
          // Mono); the panel then lays out the rows again.
          bool visible = stripControl.Visible;
          stripControl.Visible = false;
          stripControl.Width = stripControl.GetPreferredSize(Size.Empty).Width;
          toolStripContainerUserToolBars.TopToolStripPanel.Controls.Add(stripControl);
          stripControl.Visible = visible;
          toolStripContainerUserToolBars.TopToolStripPanel.PerformLayout();
          stripControl.LocationChanged += new EventHandler(control_LocationChanged);
      }
    }

    public override string[] GetStringData(string func)
    {
      // Each func returns a string array. PanelAutoStore gives one element, Y or N, and N while
      // the panel does not exist yet. A known func whose manager or control is null, and any
      // unknown func, falls through to a one-element array holding an empty string.
      if (func == "PanelAutoStore")
      {
        string result = "N";
        if (PanelDataEntryControl != null)
        {
          result = (PanelDataEntryControl.AutoStore) ? "Y" : "N";
        }

        return new string[] { result };
      }
      else if (func == "GetCurrentToolBarDetails")
      {
        if (ToolBarCustomMng != null)
        {
          return ToolBarCustomMng.GetCurrentBarDetails();
        }
      }
      else if (func == "FormMngControl.GetExtra")
      {
        if (WinFormMngControl != null)
        {
          return WinFormMngControl.GetExtraStrings();
        }
      }
      else if (func == "Name")
      {
        return new string[] { this.Name };
      }

      return new string[] { "" };
    }

    public override void LoadToolBar(string func, string oldname, string newname, bool newlargeimage, bool newshowtext, System.Collections.ArrayList newTools)
    {
      // The new or changed bar definition goes to ToolBarCustomMng with this form as host. The
      // strings of every user bar, including that one, are then localised again.
      ToolBarCustomMng.LoadToolBar(func, this, oldname, newname, newlargeimage, newshowtext, newTools);
      
      StringMng.UpdateToolStrip(ToolBarCustomMng.GetAllToolBarObjects(), this);
    }

    public override void SetArrayData(string func, System.Collections.ArrayList data)
    {
      // ToolBarName reads data[1] as the last click point text, so data needs at least two
      // elements. Any other func is ignored.
      if (func == "FormMngControl.AddExtra")
      {
        if (WinFormMngControl != null)
        {
          WinFormMngControl.AddExtra(data);
        }
      }
      else if (func == "ToolBarName")
      {
        ToolBarCustomMng.SetLastClickPoint(data[1].ToString());
      }
    }

    public override System.Collections.ArrayList GetArrayData(string func)
    {
      //The data is to be used as soon as the function returns 
      if (func == "GetCurrentBarTools")
      {
        // Each func maps to one manager call. Small passes true and Large passes false to
        // GetStandardToolBarItems. An unknown func returns null.
        return ToolBarCustomMng.GetCurrentBarTools();
      }
      else if (func == "GetCustomToolBarTools")
      {
        return ToolBarCustomMng.GetCustomToolBarTools();
      }
      else if (func == "GetStandardToolBarItems.Small")
      {
        return ToolBarCustomMng.GetStandardToolBarItems(true);
      }
      else if (func == "GetStandardToolBarItems.Large")
      {
        return ToolBarCustomMng.GetStandardToolBarItems(false);
      }
      else if (func == "GetAllToolBars")
      {
        return ToolBarCustomMng.GetAllToolBars();
      }
      else if (func == "GetMRUList")
      {
        return mruManager.GetMRUList();
      }

      return null;
    }

    public override string GetExtraData(string func)
    {
      // Only lastfileopen is known. The stored extra is returned only when it names a file that
      // exists. A missing entry, a deleted file or any other func gives an empty string, which
      // MainFormLoadMain reads as no last job.
      if (func == "lastfileopen")
      {
        object lastfile = "";

        if (WinFormMngControl.getExtra("lastfileopen", ref lastfile))
        {
          string lastjob = (string)lastfile;
          if (System.IO.File.Exists(lastjob))
          {
            return lastjob;
          }
        }
      }

      return "";
    }

    /// <summary>
    /// Handle command strings with data sent from the app.
    /// </summary>
    /// <param name="command"></param>
    public override object SendCommand(string command, string data)
    {
      // Handles commands that carry data. Most cases return null. showOrHideProgressBar returns
      // the text left after its marker, and getImage returns the imageList1 image stored under the
      // given key.
      switch (command)
      {
        case "addMru":
          {
            if (mruManager != null)
            {
              mruManager.Add(data);
            }

            break;
          }

        case "removeMru":
          {
            if (mruManager != null)
            {
              mruManager.Remove(data);
            }

            break;
          }

        case "formClosing":
          {
            // The path in data is saved as the lastfileopen extra for the next start.
            // ToolBarMenuMng is closed and the panel settings are saved.
            ToolBarMenuMng.Close();

            WinFormMngControl.addExtra("lastfileopen", data);
            if (PanelDataEntryControl != null)
            {
              PanelDataEntryControl.SettingsSave();
            }

            break;
          }

        case "SetStatusText":
        case "setStatusText":
          {
            // The text is replaced only when it differs without regard to case. A repeated message
            // therefore does not invalidate the status strip, and neither does one that differs
            // only in letter case.
            if (string.Compare(tslStatus.Text, data, true) != 0)
            {
              tslStatus.Text = data;
              toolStripStatus.Invalidate();
            }

            break;
          }

        case "showOrHideProgressBar":
          {
            // data is a marker, __BUSY__ or __FREE__, optionally followed by one separator
            // character and the text to keep. For example, __BUSY__:Saving shows the bar and the
            // cancel button and returns Saving. __FREE__ alone resets the bar, stops the timer and
            // returns an empty string. Text with neither marker is returned unchanged.
            if (data.Contains("__BUSY__"))
            {
              if (data.Length > "__BUSY__".Length)
              {
                data = data.Substring("__BUSY__".Length + 1);
              }
              else
              {
                data = "";
              }

              progressBar1.Visible = true;
              toolStripButtonCancel.Visible = true;
            }
            else if (data.Contains("__FREE__"))
            {
              if (data.Length > "__FREE__".Length)
              {
                data = data.Substring("__FREE__".Length + 1);
              }
              else
              {
                data = "";
              }

              SendCommand("resetProgressBar");
              StopGPTimer(true);
            }

            return data;
          }

        case "getImage":
          {
            // Keys are the names set on imageList1 in InitializeComponentAll, such as Text.png. An
            // unknown key falls through and returns null.
            if (imageList1.Images.ContainsKey(data))
            {
              return imageList1.Images[data];
            }

            break;
          }
      }

      return null;
    }

    /// <summary>
    /// Handle command strings sent from the app.
    /// </summary>
    /// <param name="command"></param>
    public override object SendCommand(string command)
    {
      try
      {
        // Any response the draw area is waiting to send is moved to SendMessageResponseSaved and
        // cleared before the command runs.
        if (drawArea != null && drawArea.SendMessageResponse != null)
        {
          drawArea.SendMessageResponseSaved = drawArea.SendMessageResponse;
          drawArea.SendMessageResponse = null;
        }

        bool callBase = false;

        // A command containing DataEntryPanel anywhere in its text goes to the point entry
        // control, and only while that control is visible. Otherwise it is dropped and never
        // reaches the base.
        if (command.Contains("DataEntryPanel"))
        {
          if (PanelDataEntryControl != null && PanelDataEntryControl.Visible)
          {
            PanelDataEntryControl.SetSwitch(command);
          }
        }
        else
        {
          switch (command)
          {
            // Reloads the entry control's lists after the tool options change.
            case "SetToolsOptions":
              {
                if (PanelDataEntryControl != null)
                {
                  PanelDataEntryControl.LoadLists(true);
                }

                break;
              }

            case "createDocManager":
              {
                // The document manager uses the mcd extension and the registry path and registers
                // the file type. It then hooks its backup, save, load, open, change and clear
                // events to the docManager_ handlers.
                DocMng = new ControlLib.DocToolKit.DocManagerWindows(new CommonSettings.Files.DocManagerData(this, true, App.RegistryPath, "mcd"));
                DocMng.RegisterFileType(DocMng.CurrentFileExtension,
                                        "mcdfile",// Alias
                                        "valroNia Data File");

                DocMng.BackupEvent += new CommonSettings.Files.BackupEventHandler(docManager_BackupEvent);
                DocMng.SaveEvent += new CommonSettings.Files.SaveEventHandler(docManager_SaveEvent);
                DocMng.LoadEvent += new CommonSettings.Files.LoadEventHandler(docManager_LoadEvent);
                DocMng.OpenEvent += new CommonSettings.Files.OpenFileEventHandler(docManager_OpenEvent);
                DocMng.DocChangedEvent += new EventHandler(docManager_DocChangedEvent);
                DocMng.ClearEvent += new EventHandler(docManager_ClearEvent);
                break;
              }

            case "createDragDropManager":
              {
                // Only the first dropped file is opened, through CommandMng.OpenDocument, and the
                // active tool then reloads everything.
                dragDropManager = new DragDropManager(this);
                dragDropManager.FileDroppedEvent +=
                  (object sender, FileDroppedEventArgs e) =>
                  {

                    CommonSettings.Files.OpenFileRequestArgs args = new CommonSettings.Files.OpenFileRequestArgs(drawArea.IsDgs);
                    args.SetOpenExisting(e.FileArray.GetValue(0).ToString());

                    CommandMng.OpenDocument(args, true);


                    drawArea.ToolGetActive().SendCommand(drawArea, "ReloadAll");
                  };

                break;
              }

            case "createWinFormMng":
              {
                // A 1 by 1 control that holds the extras read by GetExtraData and written by
                // formClosing. It must exist before those run, because they use it without a null
                // check.
                WinFormMngControl = new ucFormManagement();
                WinFormMngControl.Extras = null;
                WinFormMngControl.Location = new System.Drawing.Point(0, 0);
                WinFormMngControl.Name = "ucFormManagement1";
                WinFormMngControl.NamePrepend = "";
                WinFormMngControl.Size = new System.Drawing.Size(1, 1);

                this.Controls.Add(WinFormMngControl);

                break;
              }

            case "saveMru":
              {
                mruManager.SaveMRU();
                break;
              }

            case "createToolBarMru":
              {
                // Needs viewToolStripMenuItem. Picking an entry in the list toggles that user bar
                // and posts a full redraw.
                if (viewToolStripMenuItem != null)
                {
                  ToolBarCustomMng.Initialize(viewToolStripMenuItem);

                  //Event to show or hide a tool bar
                  ToolBarCustomMng.MruOpenEvent +=
                    (object sender, ToolBarOpenEventArgs e) =>
                    {
                      ToolBarCustomMng.ToggleDisplay(e.FileName);
                      PostMng.PostCommand("Redraw.All");
                    };
                }

                break;
              }

            case "createMru":
              {
                // The manager is always created, but it is only tied to the File menu when both
                // the File and File.RecentFiles items were recorded. A picked file that no longer
                // exists is removed from the list and reported. Otherwise the file is opened and
                // the active tool reloads.
                mruManager = new MruManager();

                if (fileToolStripMenuItem != null && recentFilesToolStripMenuItem != null)
                {
                  mruManager.Initialize(this, recentFilesToolStripMenuItem, fileToolStripMenuItem, App.RegistryPath);

                  //Event to handle file open
                  mruManager.MruOpenEvent +=
                    (object sender, MRU_FileOpenEventArgs e) =>
                    {
                      if (!System.IO.File.Exists(e.FileName))
                      {
                        mruManager.Remove(e.FileName);

                        System.Windows.Forms.MessageBox.Show("File not found: " + e.FileName);

                        return;
                      }

                      CommonSettings.Files.OpenFileRequestArgs args = new CommonSettings.Files.OpenFileRequestArgs(drawArea.IsDgs);
                      args.SetOpenExisting(e.FileName);

                      CommandMng.OpenDocument(args, true);

                      drawArea.ToolGetActive().SendCommand(drawArea, "ReloadAll");
                    };
                }

                break;
              }

            case "FormMngControl.SaveSettings":
              {
                WinFormMngControl.SaveSettings();
                break;
              }

            case "ResizeToolStrip":
              {
                // The container takes the draw area's view width and the current height of its own
                // top panel, and is moved to the draw area's location so the user bars lie over
                // its top edge. For example, a 752 wide view with one 25 high row of bars gives a
                // 752 by 25 container.
                if (drawArea != null && toolStripContainerUserToolBars != null)
                {
                  Base.Drawing.Size size = drawArea.GetDeviceViewSize();
                  Base.Drawing.Point loc = drawArea.GetLocation();
                  
                  toolStripContainerUserToolBars.Size = new Size(size.Width, toolStripContainerUserToolBars.TopToolStripPanel.Size.Height);
                  toolStripContainerUserToolBars.Location = new Point(loc.X, loc.Y);
                  toolStripContainerUserToolBars.Invalidate();
                }

                break;
              }

            case "LoadMenu":
              {
                // The main menu is rebuilt from the embedded XML named by CurrentMenu, the fixed
                // bar manager's items are cleared, and the form's strings are localised.
                LoadEmbeddedMenu(menuStripMainProgramMenu, @"DrawToolsWindows.MenuXML.", App.PgmSet.GetGeneralSettings.CurrentMenu());
                ToolBarMenuMng.Clear();

                StringMng.UpdateCustomControl(this, this);
                break;
              }

            case "CommandFullScreen":
              {
                // The status strip's visibility stands for the current mode. When it is visible,
                // false is passed and the form goes full screen, so each call toggles the mode.
                CommandFullScreen(!toolStripStatus.Visible);
                break;
              }

            case "showHideMc4ToolBar":
              {
                //This must show the drawArea again because the new toolstrip may cover the top of the drawArea
                if (App.PgmSet.GetToolSettings.ToolBarMC4Visible != panelBottomInner.Visible)
                {
                  // Both side panels follow the setting, then the draw area is refitted.
                  // ResizeDrawArea only subtracts the widths of toolStripA and toolStripB while
                  // that setting is on.
                  bool Show = App.PgmSet.GetToolSettings.ToolBarMC4Visible;

                  panelRight.Visible = Show;
                  panelBottomInner.Visible = Show;
                  
                  ResizeDrawArea();
                }
                
                break;
              }

            case "resetProgressBar":
              {
                // Hides the progress bar and the cancel button, blanks the status text and sets
                // the bar back to 0.
                progressBar1.Visible = false;
                toolStripButtonCancel.Visible = false;
                
                tslStatus.Text = blankmessage;
                toolStripStatus.Invalidate();
                
                progressBar1.Value = 0;
                break;
              }

            case "PanelDataEntry_Focus":
              {
                // This command may arrive on another thread, so it is marshalled to the form's
                // thread with Invoke before the controls are touched. The auto variant is used.
                if (!this.InvokeRequired)
                {
                  PanelDataEntry_Focus_True();
                }
                else
                {
                  this.Invoke(new DrawTools.DelegateCrossThread(PanelDataEntry_Focus_True));
                }

                break;
              }

            case "ClearStatusText":
            {
              // Goes through the two-argument overload, so the blank text is only written when it
              // differs from the current text.
              SendCommand("setStatusText", blankmessage);
              break;
            }

            case "LoadTips":
              {
                drawArea.TipMng.LoadTips();
                break;
              }

            case "View.ToolBar.Add":
            case "New.Toolbar":
              {
                // Both names open the AddToolBar modal form. View.ToolBar.Update and
                // Change.Toolbar open the same form under the UpdateToolBar tool name.
                drawArea.ToolStartModalToolWithForm("AddToolBar", (int)ModalActiveData.ModalForms.AddToolBar);
                break;
              }

            case "View.ToolBar.Update":
            case "Change.Toolbar":
              {
                drawArea.ToolStartModalToolWithForm("UpdateToolBar", (int)ModalActiveData.ModalForms.AddToolBar);
                break;
              }

            case "View.ToolBar.Hide":
              {
                // Hide, Image and Text act on the user bar manager and then post a full redraw.
                // Hide.All posts no redraw.
                ToolBarCustomMng.HideToolBar();
                PostMng.PostCommand("Redraw.All");
                break;
              }

            case "View.ToolBar.Image":
              {
                ToolBarCustomMng.ToggleImage(this);
                
                PostMng.PostCommand("Redraw.All");
                break;
              }

            case "View.ToolBar.Text":
              {
                ToolBarCustomMng.ToggleText(this);
                
                PostMng.PostCommand("Redraw.All");
                break;
              }

            case "View.ToolBar.Hide.All":
              {
                ToolBarCustomMng.HideAll();
                break;
              }

            case "testPrinterFunction":
            {
                string print = null;
                try
                {
                  // A new PrinterSettings describes the default printer. An invalid printer or any
                  // exception leaves the name empty, and the finally block then shows the plot
                  // error message.
                  PrinterSettings PrinterSettings1 = new PrinterSettings();
                  print = PrinterSettings1.PrinterName;
                  if (!PrinterSettings1.IsValid)
                  {
                    print = "";
                  }
                }
                catch (Exception)
                {
                  print = "";
                }
                finally
                {
                  if (string.IsNullOrEmpty(print))
                  {
                    App.Show("mc.Plot.Error.1010");
                  }
                }
                break;
            }

            default:
              {
                // Commands not handled here go to base.SendCommand, and its result is returned.
                callBase = true;
                break;
              }
          }
        }

        if (callBase)
        {
          return base.SendCommand(command);
        }
      }
      catch (System.Threading.ThreadAbortException) { }
      catch (Exception ex)
      {
        // Thread aborts are swallowed and any other error is reported through UnhandledException.
        // Both cases return null.
        DrawTools.App.ProgramException.UnhandledException(ex, true);
      }

      return null;
    }

    public override bool IsValid(string func, string[] Data)
    {
      // Only the tool bar name check is known, and it reads Data[0] and Data[1]. Every other func
      // counts as valid.
      if (func == "ToolBarCustomMng.IsNewNameValid")
      {
        return ToolBarCustomMng.IsNewNameValid(Data[0], Data[1]);
      }
      return true;
    }

    // Return any data requested by the specified page in the data entry tool strip tabs
    public override string GetData(int index, int page)
    {
      // No page supplies data here, so every request gets null.
      return null;
    }

    /// <summary>
    /// Until drawArea.StartCount reaches 5, each call only increments it and returns. The same
    /// happens while the form is not valid or the view manager is missing. Starting from 0 with
    /// everything ready, the first five calls only count, and the sixth does the work.
    /// base.SetStateOfControls runs only after that point.
    /// </summary>
    public override void SetStateOfControls()
    {
      //Process only if this is a valid main form
      if (!IsValid() || drawArea == null || drawArea.StartCount < 5 || drawArea.DcmMng == null)
      {
        if (drawArea != null)
        {
          drawArea.StartCount++;
        }

        return;
      }

      try
      {
        //if this is the pictures window do not do anything
        if (!drawArea.DcmMng.FullScreen)
        {
          // In full screen nothing below is updated, but the base call still runs. The status bar
          // refresh only happens on the form's thread; a call from another thread skips it rather
          // than marshalling.
          if (!this.InvokeRequired)
          {
            UpdateStatusBarAndOthers();
          }

          if (!App.OpenJobInProgress)
          {
            // The job file name and count are refreshed unless a job is being opened.
            DocMng.SetOpenJobFileNameAndCount();
          }

          // The draw area sets FocusPointToolStrip to ask for the entry panel to take focus.
          // PanelDataEntry_Focus clears the flag, so each request is handled once.
          if (drawArea.FocusPointToolStrip)
          {
            if (!this.InvokeRequired)
            {
              PanelDataEntry_Focus();
            }
            else
            {
              this.Invoke(new DrawTools.DelegateCrossThread(this.PanelDataEntry_Focus));
            }
          }
        }
      }
      catch (System.Threading.ThreadAbortException) { }
      catch (Exception ex)
      {
        DrawTools.App.ProgramException.UnhandledException(ex, true);
      }

      base.SetStateOfControls();
    }

    private void UpdateStatusBarAndOthers()
    {
    // Update the state of controls based on the active tool
      Tool tool = drawArea.ToolGetActive(true);

      // The data entry panel follows the active tool first. When the build is not locked, five
      // state flags are collected, both bar managers set their items from the tool type, menu
      // names and flags, and the layer button and status layout are brought up to date.
      ShowHideDataEntryPanel(drawArea.ShowPointToolStrip, tool.UseExtendedDataEntry);

      long layerID = -1;
      int position = -1;

      if (!DrawTools.App.AppManager.IsBuildLocked())
      {
        stateOfControlsFlags[ControlStateFlags.MCDMngGetIsSurfaceActive] = drawArea.MCDMng.GetIsSurfaceActive();          //Is Active
        //Use this so we can show select layer button
        stateOfControlsFlags[ControlStateFlags.LayerMngIsSelected] = drawArea.LayerMng.IsSelected(ref layerID, ref position);
        stateOfControlsFlags[ControlStateFlags.TheLayersDirty] = drawArea.LayerMng.TheLayers.Dirty;
        stateOfControlsFlags[ControlStateFlags.IsPointerClass] = tool.PointerClass;
        stateOfControlsFlags[ControlStateFlags.IsClipString] = !string.IsNullOrEmpty(drawArea.ClipMng.GetClipString());

        ToolBarMenuMng.SetStateOfControls(tool.ToolType, tool.GetMenuNamesArray(), stateOfControlsFlags);
        ToolBarCustomMng.SetStateOfControls(tool.ToolType, tool.GetMenuNamesArray(), stateOfControlsFlags);

        // The selection button mirrors whether the active tool is a pointer class.
        if (stateOfControlsFlags[ControlStateFlags.IsPointerClass] !=
            toolStripButtonSelection.Checked)
        {
          toolStripButtonSelection.Checked = stateOfControlsFlags[ControlStateFlags.IsPointerClass];
        }

        //Update the Layer Button
        SetCurrentLayerProperties();

        SetShowLayerButton(position, layerID);
      }

      //Update the point and zoom level texts
      string[] data = drawArea.DcmMng.GetZoomAndCoordinatesText();

      // GetZoomAndCoordinatesText must return at least three strings. They fill the two point
      // labels, which start as E: and N:, and the zoom label, which starts as 1:100. These texts
      // are refreshed even when the build is locked.
      tslCurrentPoint01.Text = data[0];
      tslCurrentPoint02.Text = data[1];
      tslZoomLevel.Text = data[2];
    }

    public override Base.Drawing.Size GetViewSize(string control)
    {
      int width = 0;
      int height = 0;

      // An empty control name asks for the primary screen's full bounds, and other screens are
      // skipped. ToolStripContainer gives the size of the user bar container. Any other name, or a
      // missing container, gives 0 by 0.
      if (string.IsNullOrEmpty(control))
      {
        foreach (Screen screen in System.Windows.Forms.Screen.AllScreens)
        {
          if (screen.Primary)
          {
            int XMax = screen.Bounds.Width;

            if (XMax > width)
            {
              width = XMax;
            }

            int YMax = screen.Bounds.Height;
            if (YMax > height)
            {
              height = YMax;
            }
          }

        }

      }
      else if (control == "ToolStripContainer")
      {
        if (toolStripContainerUserToolBars != null)
        {
          width = toolStripContainerUserToolBars.Size.Width;
          height =  toolStripContainerUserToolBars.Size.Height;
        }
      }

      return new Base.Drawing.Size(width, height);
    }

    /// <summary>
    /// In normal view the draw area is placed below the menu strip. It fills the client area less
    /// the menu and status strip heights and, while the side bars are on, less their widths. With
    /// the initial sizes, an 810 by 468 client, a 24 menu, a 25 status strip and bars 28 and 30
    /// wide give 752 by 419, and the odd height then becomes 418.
    /// </summary>
    protected override void ResizeDrawArea()
    {
      if (!IsValid())
      {
        return;
      }

      bool viewNormal = !drawArea.DcmMng.FullScreen;

      //not exactly the client rectangle area
      System.Drawing.Rectangle r = this.ClientRectangle;

      if (viewNormal)
      {
        //View its normal size and in the center of the screen
        int w = r.Width;
        int h = r.Height;

        h -= menuStripMainProgramMenu.Size.Height;
        h -= toolStripStatus.Size.Height;

        if (App.PgmSet.GetToolSettings.ToolBarMC4Visible)
        {
          w -= toolStripA.Size.Width;
          w -= toolStripB.Size.Width;
        }

        //Set width as an even number if odd to avoid slight distortion of view (due to 1/2 pixel issues)
        if (w != w / 2 * 2)
        {
          w -= 1;
        }
        if (h != h / 2 * 2)
        {
          h -= 1;
        }

        drawArea.SetLocationAndSize(0,
                                    menuStripMainProgramMenu.Size.Height,
                                    w,
                                    h);

        menuStripMainProgramMenu.Invalidate();
        toolStripStatus.Invalidate();

        if (App.PgmSet.GetToolSettings.ToolBarMC4Visible)
        {
          toolStripA.Invalidate();
          toolStripB.Invalidate();
        }
      }
      else
      {
        SetDrawAreaPrimaryScreenFullSize();
      }

      // After the size changes, the user bar container is refitted and a full repaint is flagged.
      drawArea.SizeDrawArea();
      SendCommand("ResizeToolStrip");

      // Sets the flag that the whole drawing area needs to be repainted (with the new size).
      drawArea.DcmMng.PaintMng.SetReDrawAllNow(true);
    }

    protected override void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
      // With UserState null at 40 percent, the status reads Percentage Complete 40%. Any UserState
      // text is placed directly in front of that with no space. When the bar reaches its Maximum,
      // the timer is stopped with StopGPTimer(true), the same call that __FREE__ makes.
      progressBar1.Value = e.ProgressPercentage;
      DisplayStatusText(e.UserState?.ToString() + "Percentage Complete " + progressBar1.Value.ToString() + "%");

      //Reset it back
      if (progressBar1.Value >= progressBar1.Maximum)
      {
        StopGPTimer(true);
      }
    }

    /// <summary>
    /// Register a tool strip button or menu item with the tool bar menu manager.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="stripItem"></param>
    /// <param name="barUID"></param>
    public override void AddToolBarItem(string command, object stripItem, uint barUID)
    {
      //For small icons
      if (stripItem is ToolStripButton)
      {
        // Buttons and menu items are registered through different calls. Menu items are also
        // offered to SetToolStripItem, which keeps the File, File.RecentFiles and
        // View.ToolBar.Show items. Other item types are ignored.
        ToolBarMenuMng.AddButton(((ToolStripButton)stripItem), command, barUID);
      }
      else if (stripItem is ToolStripMenuItem)
      {
        ToolBarMenuMng.AddMenuItem(((ToolStripMenuItem)stripItem), barUID);

        SetToolStripItem(command, stripItem);
      }
    }

    public override void SetToolStripItem(string command, object stripItem)
    {
      if (stripItem is ToolStripMenuItem)
      {
        // Only these three command names are kept. A later registration under the same name
        // replaces the stored item.
        switch (command)
        {
          case "File":
            {
              fileToolStripMenuItem = (ToolStripMenuItem)stripItem;
              break;
            }

          case "File.RecentFiles":
            {
              recentFilesToolStripMenuItem = (ToolStripMenuItem)stripItem;
              break;
            }

          case "View.ToolBar.Show":
            {
              viewToolStripMenuItem = (ToolStripMenuItem)stripItem;
              break;
            }
        }
      }
    }

    public override void ShowBalloon(string caption, string text, int icon, int timeToShow, bool top, object[] messageData)
    {
      try
      {
        //Trim to reasonable lengths
        if (!string.IsNullOrEmpty(caption))
        {
          // Caption and text are trimmed. If the text is then empty nothing is shown, whatever the
          // caption holds.
          caption = caption.Trim();
        }

        if (!string.IsNullOrEmpty(text))
        {
          text = text.Trim();
        }

        if (string.IsNullOrEmpty(caption) && string.IsNullOrEmpty(text))
        {
          return;
        }

        if (string.IsNullOrEmpty(text))
        {
          return;
        }


        //Ignore the captions
        string message = ((text.StartsWith("mc.") ||
                           text.StartsWith("DGS."))) ? StringMng.GetStandardString(text, "") : text;
        // The values that come with a text fill its places, as the hours and minutes of
        // "DGS.Time.Running".
        if (messageData != null && !string.IsNullOrEmpty(message))
        {
          message = string.Format(message, messageData);
        }

        // A text starting with mc. or DGS. is treated as a key and looked up through StringMng;
        // any other text is shown as given. If the lookup gives an empty string, the raw text is
        // shown instead. The balloon is placed over the status strip, using its location converted
        // to screen coordinates.
        HelpMng.SetBalloonHelp(Base.Platform.GetNewBalloonHelp(this, false));
        HelpMng.PrepareBalloon(caption, icon, timeToShow);

        //Always set in screen coordinates for windows
        Point pnt = this.PointToScreen(toolStripStatus.Location);
        HelpMng.SetLocation(pnt.X, pnt.Y,
                            toolStripStatus.Size.Width,
                            toolStripStatus.Size.Height);

        //Show on top
        HelpMng.ShowBalloon(string.IsNullOrEmpty(message) ? text : message);
      }
      catch (Exception ex)
      {
        Base.MessageBox.Show("Show Balloon: " + ex.ToString());
      }
    }

    /// <summary>
    /// Save the last mouse down location on a custom tool bar.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public override void CustomToolBar_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // The event location is turned into screen coordinates with the form's PointToScreen. It is
      // stored with the owning strip's name and the item's name. A sender that is not a
      // ToolStripItem stores empty names.
      Point loc = this.PointToScreen(e.Location);

      string pName = "";
      string bName = "";
      ToolStripItem item = sender as ToolStripItem;

      if (item != null)
      {
        bName = item.Name;
        pName = item.Owner.Name;
      }

      ToolBarCustomMng.SetLastClickPoint(loc.X, loc.Y, pName, bName);
    }

    /// <summary>
    /// Load context menu strip and add the custom toolbar commands.
    /// </summary>
    /// <param name="theStripObject"></param>
    public override void LoadMenuStrip(object theStripObject, string theXML, object newowner)
    {
      // Nothing happens for an empty XML name or a target that is not a ContextMenuStrip. An
      // IViewForm owner loads into MenuStripRightClickMenu with that owner. A ToolStripContainer
      // owner loads into MenuStripRightClickUserToolBars with this form as owner. Localise then
      // receives StringMng and the target strip. Any failure is rethrown as one exception naming
      // the XML file.
      if (String.IsNullOrEmpty(theXML))
      {
        return;
      }

      try
      {
        ContextMenuStrip ContextStrip = theStripObject as ContextMenuStrip;
        if (ContextStrip != null)
        {
          if (newowner is IViewForm)
          {
            LoadEmbeddedMenu(MenuStripRightClickMenu,
                             @"DrawToolsWindows.MenuXML.",
                             theXML,
                             (IViewForm)newowner);

            MenuStripRightClickMenu.Localise(StringMng, ContextStrip);
          }
          else if (newowner is ToolStripContainer)
          {
            LoadEmbeddedMenu(MenuStripRightClickUserToolBars, @"DrawToolsWindows.MenuXML.", theXML);
            MenuStripRightClickUserToolBars.Localise(StringMng, ContextStrip);
          }

        }

      }
      catch (Exception)
      {
        throw new Exception("Menu load failed " + theXML);
      }
    }

    private bool LoadEmbeddedMenu(ControlLib.MenuStripEnhanced menuEnhanced,
                                  string folderPath,
                                  string embedded)
    {
      // Uses this form as the owner of the loaded menu.
      return LoadEmbeddedMenu(menuEnhanced, folderPath, embedded, this);
    }

    private bool LoadEmbeddedMenu(ControlLib.MenuStripEnhanced menuEnhanced,
                                  string folderPath,
                                  string embedded,
                                  IViewForm owner)
    {
      bool result = false;

      // The XML is read from an embedded resource found by folder prefix and name, and the stream
      // and the reader are both disposed on return. Setting XmlResolver to null stops the reader
      // from loading external resources that the XML refers to. The result is whatever
      // LoadDynamicMenu returns.
      using (var stream = GetEmbeddedMenuXMLFile(folderPath, embedded))
      {
        using (var reader = new System.Xml.XmlTextReader(stream))
        {
          reader.XmlResolver = null;

          result = menuEnhanced.LoadDynamicMenu(reader, owner);
        }
      }

      return result;
    }

    private void ShowHideDataEntryPanel(bool showStrip, bool useExtendedEntry)
    {
      // A tool without extended data entry always hides and disables the panel; otherwise the
      // panel follows showStrip. The properties are written only when they change.
      if (!useExtendedEntry)
      {
        if (panelDataEntry.Visible)
        {
          panelDataEntry.Visible = false;
          panelDataEntry.Enabled = false;
        }
      }
      else
      {
        if (panelDataEntry.Visible != showStrip)
        {
          panelDataEntry.Visible = showStrip;
          panelDataEntry.Enabled = showStrip;
        }
      }

      // Whenever the panel ends up hidden, the draw area's PointEntryToolBarHasFocus flag is
      // cleared.
      if (!panelDataEntry.Visible)
      {
        if (drawArea.PointEntryToolBarHasFocus)
        {
          drawArea.PointEntryToolBarHasFocus = false;
        }
      }
    }

    void control_LocationChanged(object sender, EventArgs e)
    {
      // Every move of an added user bar saves all bar locations.
      ToolBarCustomMng.SaveLocations();
    }

    void TopToolStripPanel_SizeChanged(object sender, EventArgs e)
    {
      // When the top panel grows or shrinks as bars wrap, the container is resized and locations
      // are saved. The resize is posted: the panel changes size while the container is being
      // sized, and a container sized again inside that is left at the first size under Mono.
      if (IsHandleCreated)
      {
        // BeginInvoke needs a window handle, so before the form's handle exists only the bar
        // locations are saved.
        BeginInvoke(new Action(() => SendCommand("ResizeToolStrip")));
      }

      ToolBarCustomMng.SaveLocations();
    }

    /// <summary>
    /// These need to be updated after a job is loaded.
    /// </summary>
    private void SetCurrentLayerProperties()
    {
      //Sets the button but will not paint it right away
      bool frozen = false;
      string Layer = "";
      Base.Drawing.Color color = Base.Drawing.Color.Black;
      bool visible = false;

      // GetCurrentLayerDetails returns the layer ID and fills the name, colour and frozen state by
      // ref. The base colour is converted before the button uses it, and the starting values
      // remain for anything it does not fill.
      tslCurrentLayer.layerID = drawArea.LayerMng.GetCurrentLayerDetails(ref Layer, ref color, ref visible, ref frozen);

      tslCurrentLayer.Text = Layer;
      tslCurrentLayer.LayerColor = Base.Drawing.ColorTools.FromBaseColor(color);
      tslCurrentLayer.frozen = frozen;
    }

    /// <summary>
    /// Setting the button region on the status bar - which has different widthds
    /// </summary>
    /// <param name="selectionCount"></param>
    /// <param name="selLayerID"></param>
    private void SetShowLayerButton(int selectionCount, long selLayerID)
    {
      //default this is false
      bool showLayerButton = false;

      //Do not show in these cases
      if (stateOfControlsFlags[ControlStateFlags.LayerMngIsSelected])
      {
        //Need to check that it is showing a selected layer
        if (drawArea.SelectionCount == 1 ||
            (drawArea.SelectionCount > 1 && drawArea.SelectionCount <= selectionCount))
        {
          // The set-layer button is shown only when a layer is selected, the selection count is 1
          // or lies between 2 and selectionCount, and the selected layer is not the current one.
          // For example, with selectionCount 3, two objects selected on layer 7 and current layer
          // 4, the button is shown. The same selection on layer 4 hides it.
          if (selLayerID != tslCurrentLayer.layerID)
          {
            showLayerButton = true;
          }
        }
      }


      //Allow store last setting
      if (showLayerButton == _lastShowLayerButton)
      {
        // An unchanged choice returns here, so the strip's items are only cleared and added again
        // when the layout switches.
        return;
      }

      //Store the last setting
      _lastShowLayerButton = showLayerButton;

      //Set the status trip items as per request
      toolStripStatus.Items.Clear();


      if (!showLayerButton)
      {
        // Without the 23 wide set button, the layer label widens from 103 to 125. Both item lists
        // have the same order apart from that button, which comes right after the layer label.
        tslCurrentLayer.Size = new Size(125, 22);
        toolStripStatus.Items.AddRange(new ToolStripItem[]  {this.tslCurrentLayer,
                                                             this.toolStripSeparator7,
                                                             this.tslCurrentPoint01,
                                                             this.toolStripSeparator9,
                                                             this.tslCurrentPoint02,
                                                             this.toolStripSeparator10,
                                                             this.tslZoomLevel,
                                                             this.toolStripSeparator8,
                                                             this.toolStripButtonSelection,
                                                             this.progressBar1,
                                                             this.toolStripButtonCancel,
                                                             this.tslStatus});
      }
      else
      {
        tslCurrentLayer.Size = new Size(103, 22);
        toolStripStatus.Items.AddRange(new ToolStripItem[]  { this.tslCurrentLayer,
                                                             this.toolStripButtonLayerSet,
                                                             this.toolStripSeparator7,
                                                             this.tslCurrentPoint01,//Text = "E:",
                                                             this.toolStripSeparator9,
                                                             this.tslCurrentPoint02,//Text = "N:",
                                                             this.toolStripSeparator10,
                                                             this.tslZoomLevel,//Text = "1:100",
                                                             this.toolStripSeparator8,
                                                             this.toolStripButtonSelection,
                                                             this.progressBar1,
                                                             this.toolStripButtonCancel,
                                                             this.tslStatus});

      }
    }

    /// <summary>
    /// Set focus back to the panelDataEntry control. This function is called after a tool has focus 
    /// EditTool box is a special case.
    /// </summary>
    private void PanelDataEntry_Focus()
    {
      // Called from SetStateOfControls when the draw area asks for focus. This variant also brings
      // the entry control to the front.
      PanelDataEntry_Focus(false);
    }

    private void PanelDataEntry_Focus_True()
    {
      // Called through the PanelDataEntry_Focus command. With auto true, the tool data is fetched
      // without bringing the control to the front.
      PanelDataEntry_Focus(true);
    }

    private void PanelDataEntry_Focus(bool auto)
    {
      if (PanelDataEntryControl == null)
      {
        return;
      }

      // The request flag is cleared first, so SetStateOfControls does not handle the same request
      // again.
      drawArea.FocusPointToolStrip = false;

      PanelDataEntryControl.GetToolData(auto);

      if (!auto)
      {
        panelDataEntry_Enter(this, new EventArgs());
      }
    }

    private void panelDataEntry_Enter(object sender, EventArgs e)
    {
      if (PanelDataEntryControl == null)
      {
        return;
      }

      // This handler is also hooked to panelDataEntry's Enter event in InitializeComponentAll, so
      // clicking into the panel brings the control forward when it has children.
      if (PanelDataEntryControl.HasChildren)
      {
        //in the event that the user has clicked inside the object
        PanelDataEntryControl.BringToFront();
      }
    }

    /// <summary>
    /// This store stuff is now part of the point toolbar strip
    /// </summary>
    private void buttonStore_Click(object sender, EventArgs e)
    {
      if (PanelDataEntryControl == null)
      {
        return;
      }

      // buttonStore is hidden and is the form's AcceptButton. A store only happens while the draw
      // area shows the point tool strip.
      if (drawArea.ShowPointToolStrip)
      {
        PanelDataEntryControl.Store();
      }
    }


    /// <summary>
    /// Create the controls of the form.
    /// </summary>
    protected override void InitializeComponentAll()
    {
      // The icon and button images come from MainFormBase's resource set. All controls are created
      // first and their layouts suspended; properties are then set, the controls are added to the
      // form, and the layouts are resumed together.
      this.components = new System.ComponentModel.Container();

      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFormBase));
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));

      this.menuStripMainProgramMenu = new ControlLib.MenuStripEnhanced();
      this.toolStripStatus = new System.Windows.Forms.ToolStrip();
      this.toolStripButtonLayerSet = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
      this.tslCurrentPoint01 = new System.Windows.Forms.ToolStripLabel();
      this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
      this.tslCurrentPoint02 = new System.Windows.Forms.ToolStripLabel();
      this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
      this.tslZoomLevel = new System.Windows.Forms.ToolStripLabel();
      this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
      this.toolStripButtonSelection = new System.Windows.Forms.ToolStripButton();
      this.progressBar1 = new System.Windows.Forms.ToolStripProgressBar();
      this.toolStripButtonCancel = new System.Windows.Forms.ToolStripButton();
      this.tslStatus = new System.Windows.Forms.ToolStripButton();
      this.dlgColor = new System.Windows.Forms.ColorDialog();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);

      this.panelRight = new System.Windows.Forms.Panel();
      this.panelBottomInner = new System.Windows.Forms.Panel();
      this.toolStripA = new System.Windows.Forms.ToolStrip();
      this.toolStripNew = new System.Windows.Forms.ToolStripButton();
      this.toolStripSave = new System.Windows.Forms.ToolStripButton();
      this.toolStripRedraw = new System.Windows.Forms.ToolStripButton();
      this.toolStripViewWindow = new System.Windows.Forms.ToolStripButton();
      this.toolStripViewPrevious = new System.Windows.Forms.ToolStripButton();
      this.toolStripViewScale = new System.Windows.Forms.ToolStripButton();
      this.toolStripLayer = new System.Windows.Forms.ToolStripButton();
      this.toolStripDrawLine = new System.Windows.Forms.ToolStripButton();
      this.toolStripDrawOffset = new System.Windows.Forms.ToolStripButton();
      this.toolStrip2LineIntersection = new System.Windows.Forms.ToolStripButton();
      this.toolStrip2ArcIntersection = new System.Windows.Forms.ToolStripButton();
      this.toolStripEraseObject = new System.Windows.Forms.ToolStripButton();
      this.toolStripQueryLine = new System.Windows.Forms.ToolStripButton();
      this.toolStripPointOffset = new System.Windows.Forms.ToolStripButton();
      this.toolStripChangeLayer = new System.Windows.Forms.ToolStripButton();
      this.toolStripUndo = new System.Windows.Forms.ToolStripButton();
      this.toolStripB = new System.Windows.Forms.ToolStrip();
      this.toolStripOpen = new System.Windows.Forms.ToolStripButton();
      this.toolStripPrint = new System.Windows.Forms.ToolStripButton();
      this.toolStripViewAll = new System.Windows.Forms.ToolStripButton();
      this.toolStripPan = new System.Windows.Forms.ToolStripButton();
      this.toolStripViewNumbers = new System.Windows.Forms.ToolStripButton();
      this.toolStripViewLoad = new System.Windows.Forms.ToolStripButton();
      this.toolStripDrawPoint = new System.Windows.Forms.ToolStripButton();
      this.toolStripDrawTraverse = new System.Windows.Forms.ToolStripButton();
      this.toolStripDrawAngleDistance = new System.Windows.Forms.ToolStripButton();
      this.toolStripSegmentLine = new System.Windows.Forms.ToolStripButton();
      this.toolStripArcLineIntersection = new System.Windows.Forms.ToolStripButton();
      this.toolStripQueryPoint = new System.Windows.Forms.ToolStripButton();
      this.toolStripQueryArc = new System.Windows.Forms.ToolStripButton();
      this.toolStripPointArcOffset = new System.Windows.Forms.ToolStripButton();
      this.toolStripTransform = new System.Windows.Forms.ToolStripButton();
      this.toolStripRedo = new System.Windows.Forms.ToolStripButton();
      this.tslCurrentLayer = new ControlLib.LayerToolStripButton();
      this.panelDataEntry = new System.Windows.Forms.Panel();
      this.buttonStore = new System.Windows.Forms.Button();
      this.toolStripStatus.SuspendLayout();
      this.panelRight.SuspendLayout();
      this.panelBottomInner.SuspendLayout();
      this.toolStripA.SuspendLayout();
      this.toolStripB.SuspendLayout();
      this.panelDataEntry.SuspendLayout();
      this.SuspendLayout();
      // 
      // menuStripMainProgramMenu
      // 
      this.menuStripMainProgramMenu.Location = new System.Drawing.Point(0, 0);
      this.menuStripMainProgramMenu.Name = "menuStripEnhanced1";
      this.menuStripMainProgramMenu.Size = new System.Drawing.Size(810, 24);
      this.menuStripMainProgramMenu.TabIndex = 2;
      this.menuStripMainProgramMenu.XmlPath = null;
      // 
      // toolStripStatus
      // 
      this.toolStripStatus.AutoSize = false;
      this.toolStripStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStripStatus.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      // This first list includes toolStripButtonLayerSet, which matches _lastShowLayerButton
      // starting true. SetShowLayerButton later rebuilds the list in one of two orders.
      this.toolStripStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslCurrentLayer,
            this.toolStripButtonLayerSet,
            this.toolStripSeparator7,
            this.tslCurrentPoint01,
            this.toolStripSeparator9,
            this.tslCurrentPoint02,
            this.toolStripSeparator10,
            this.tslZoomLevel,
            this.toolStripSeparator8,
            this.toolStripButtonSelection,
            this.progressBar1,
            this.toolStripButtonCancel,
            this.tslStatus});
      this.toolStripStatus.Location = new System.Drawing.Point(0, 443);
      this.toolStripStatus.Name = "toolStripStatus";
      this.toolStripStatus.Size = new System.Drawing.Size(810, 25);
      this.toolStripStatus.TabIndex = 1;
      // 
      // toolStripButtonLayerSet
      // 
      this.toolStripButtonLayerSet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonLayerSet.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonLayerSet.Image")));
      this.toolStripButtonLayerSet.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripButtonLayerSet.Name = "toolStripButtonLayerSet";
      this.toolStripButtonLayerSet.Size = new System.Drawing.Size(23, 22);
      // 
      // toolStripSeparator7
      // 
      this.toolStripSeparator7.Name = "toolStripSeparator7";
      this.toolStripSeparator7.Size = new System.Drawing.Size(6, 25);
      // 
      // tslCurrentPoint01
      // 
      this.tslCurrentPoint01.AutoSize = false;
      this.tslCurrentPoint01.Name = "tslCurrentPoint01";
      this.tslCurrentPoint01.Size = new System.Drawing.Size(100, 22);
      this.tslCurrentPoint01.Text = "E:";
      this.tslCurrentPoint01.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // toolStripSeparator9
      // 
      this.toolStripSeparator9.Name = "toolStripSeparator9";
      this.toolStripSeparator9.Size = new System.Drawing.Size(6, 25);
      // 
      // tslCurrentPoint02
      // 
      this.tslCurrentPoint02.AutoSize = false;
      this.tslCurrentPoint02.Name = "tslCurrentPoint02";
      this.tslCurrentPoint02.Size = new System.Drawing.Size(100, 22);
      this.tslCurrentPoint02.Text = "N:";
      this.tslCurrentPoint02.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // toolStripSeparator10
      // 
      this.toolStripSeparator10.Name = "toolStripSeparator10";
      this.toolStripSeparator10.Size = new System.Drawing.Size(6, 25);
      // 
      // tslZoomLevel
      // 
      this.tslZoomLevel.AutoSize = false;
      this.tslZoomLevel.Name = "tslZoomLevel";
      this.tslZoomLevel.Size = new System.Drawing.Size(50, 22);
      this.tslZoomLevel.Text = "1:100";
      // 
      // toolStripSeparator8
      // 
      this.toolStripSeparator8.Name = "toolStripSeparator8";
      this.toolStripSeparator8.Size = new System.Drawing.Size(6, 25);
      // 
      // toolStripButtonSelection
      // 
      this.toolStripButtonSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonSelection.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSelection.Image")));
      this.toolStripButtonSelection.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripButtonSelection.Name = "toolStripButtonSelection";
      this.toolStripButtonSelection.Size = new System.Drawing.Size(23, 22);
      // 
      // progressBar1
      // 
      this.progressBar1.AutoSize = false;
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new System.Drawing.Size(100, 16);
      this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.progressBar1.ToolTipText = "Operation pending...";
      // The bar starts hidden and is shown when showOrHideProgressBar receives __BUSY__.
      this.progressBar1.Visible = false;
      // 
      // toolStripButtonCancel
      // 
      this.toolStripButtonCancel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripButtonCancel.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButtonCancel.Image")));
      this.toolStripButtonCancel.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripButtonCancel.Name = "toolStripButtonCancel";
      this.toolStripButtonCancel.Size = new System.Drawing.Size(23, 22);
      // 
      // tslStatus
      // 
      this.tslStatus.Name = "tslStatus";
      this.tslStatus.Size = new System.Drawing.Size(41, 22);
      this.tslStatus.Text = "          ";
      this.tslStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.tslStatus.ToolTipText = "Click to display the message window HC";
      // 
      // imageList1
      // 
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "Text.png");
      this.imageList1.Images.SetKeyName(1, "surfboard_1.ico");
      this.imageList1.Images.SetKeyName(2, "CMLine.PNG");
      this.imageList1.Images.SetKeyName(3, "CMArc.PNG");
      this.imageList1.Images.SetKeyName(4, "CMCross.PNG");
      this.imageList1.Images.SetKeyName(5, "EARTH2.ICO");
      this.imageList1.Images.SetKeyName(6, "CMPolyLine.PNG");
      // 
      // panelRight
      // 
      this.panelRight.BackColor = System.Drawing.SystemColors.Control;
      // panelRight holds panelBottomInner, which holds the two fixed strips. showHideMc4ToolBar
      // shows or hides both panels together.
      this.panelRight.Controls.Add(this.panelBottomInner);
      this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.panelRight.Location = new System.Drawing.Point(746, 24);
      this.panelRight.Name = "panelRight";
      this.panelRight.Size = new System.Drawing.Size(64, 419);
      this.panelRight.TabIndex = 18;
      // 
      // panelBottomInner
      // 
      this.panelBottomInner.BackColor = System.Drawing.Color.PowderBlue;
      this.panelBottomInner.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
      this.panelBottomInner.Controls.Add(this.toolStripA);
      this.panelBottomInner.Controls.Add(this.toolStripB);
      this.panelBottomInner.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelBottomInner.ForeColor = System.Drawing.SystemColors.ControlText;
      this.panelBottomInner.Location = new System.Drawing.Point(0, 0);
      this.panelBottomInner.Name = "panelBottomInner";
      this.panelBottomInner.Size = new System.Drawing.Size(64, 419);
      this.panelBottomInner.TabIndex = 19;
      // 
      // toolStripA
      // 
      this.toolStripA.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.toolStripA.AutoSize = false;
      this.toolStripA.BackColor = System.Drawing.Color.PowderBlue;
      this.toolStripA.Dock = System.Windows.Forms.DockStyle.None;
      this.toolStripA.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripA.ImageScalingSize = new System.Drawing.Size(18, 18);
      this.toolStripA.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripNew,
            this.toolStripSave,
            this.toolStripRedraw,
            this.toolStripViewWindow,
            this.toolStripViewPrevious,
            this.toolStripViewScale,
            this.toolStripLayer,
            this.toolStripDrawLine,
            this.toolStripDrawOffset,
            this.toolStrip2LineIntersection,
            this.toolStrip2ArcIntersection,
            this.toolStripEraseObject,
            this.toolStripQueryLine,
            this.toolStripPointOffset,
            this.toolStripChangeLayer,
            this.toolStripUndo});
      this.toolStripA.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
      this.toolStripA.Location = new System.Drawing.Point(4, 3);
      this.toolStripA.Name = "toolStripA";
      this.toolStripA.Size = new System.Drawing.Size(28, 408);
      this.toolStripA.TabIndex = 0;
      this.toolStripA.Text = "toolStrip2";
      // 
      // toolStripNew
      // 
      this.toolStripNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripNew.Image = ((System.Drawing.Image)(resources.GetObject("toolStripNew.Image")));
      this.toolStripNew.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripNew.Name = "toolStripNew";
      this.toolStripNew.Size = new System.Drawing.Size(23, 22);
      this.toolStripNew.Text = "toolStripButton3";
      // 
      // toolStripSave
      // 
      this.toolStripSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripSave.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSave.Image")));
      this.toolStripSave.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripSave.Name = "toolStripSave";
      this.toolStripSave.Size = new System.Drawing.Size(23, 22);
      this.toolStripSave.Text = "toolStripButton4";
      // 
      // toolStripRedraw
      // 
      this.toolStripRedraw.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripRedraw.Image = ((System.Drawing.Image)(resources.GetObject("toolStripRedraw.Image")));
      this.toolStripRedraw.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripRedraw.Name = "toolStripRedraw";
      this.toolStripRedraw.Size = new System.Drawing.Size(23, 22);
      this.toolStripRedraw.Text = "toolStripButton5";
      // 
      // toolStripViewWindow
      // 
      this.toolStripViewWindow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripViewWindow.Image = ((System.Drawing.Image)(resources.GetObject("toolStripViewWindow.Image")));
      this.toolStripViewWindow.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripViewWindow.Name = "toolStripViewWindow";
      this.toolStripViewWindow.Size = new System.Drawing.Size(23, 22);
      this.toolStripViewWindow.Text = "toolStripButton6";
      // 
      // toolStripViewPrevious
      // 
      this.toolStripViewPrevious.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripViewPrevious.Image = ((System.Drawing.Image)(resources.GetObject("toolStripViewPrevious.Image")));
      this.toolStripViewPrevious.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripViewPrevious.Name = "toolStripViewPrevious";
      this.toolStripViewPrevious.Size = new System.Drawing.Size(23, 22);
      this.toolStripViewPrevious.Text = "toolStripButton7";
      // 
      // toolStripViewScale
      // 
      this.toolStripViewScale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripViewScale.Image = ((System.Drawing.Image)(resources.GetObject("toolStripViewScale.Image")));
      this.toolStripViewScale.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripViewScale.Name = "toolStripViewScale";
      this.toolStripViewScale.Size = new System.Drawing.Size(23, 22);
      this.toolStripViewScale.Text = "toolStripButton8";
      // 
      // toolStripLayer
      // 
      this.toolStripLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripLayer.Image = ((System.Drawing.Image)(resources.GetObject("toolStripLayer.Image")));
      this.toolStripLayer.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripLayer.Name = "toolStripLayer";
      this.toolStripLayer.Size = new System.Drawing.Size(23, 22);
      this.toolStripLayer.Text = "toolStripButton9";
      // 
      // toolStripDrawLine
      // 
      this.toolStripDrawLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripDrawLine.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDrawLine.Image")));
      this.toolStripDrawLine.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripDrawLine.Name = "toolStripDrawLine";
      this.toolStripDrawLine.Size = new System.Drawing.Size(23, 22);
      this.toolStripDrawLine.Text = "toolStripButton10";
      // 
      // toolStripDrawOffset
      // 
      this.toolStripDrawOffset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripDrawOffset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDrawOffset.Image")));
      this.toolStripDrawOffset.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripDrawOffset.Name = "toolStripDrawOffset";
      this.toolStripDrawOffset.Size = new System.Drawing.Size(23, 22);
      this.toolStripDrawOffset.Text = "toolStripButton11";
      // 
      // toolStrip2LineIntersection
      // 
      this.toolStrip2LineIntersection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStrip2LineIntersection.Image = ((System.Drawing.Image)(resources.GetObject("toolStrip2LineIntersection.Image")));
      this.toolStrip2LineIntersection.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStrip2LineIntersection.Name = "toolStrip2LineIntersection";
      this.toolStrip2LineIntersection.Size = new System.Drawing.Size(23, 22);
      this.toolStrip2LineIntersection.Text = "toolStripButton12";
      // 
      // toolStrip2ArcIntersection
      // 
      this.toolStrip2ArcIntersection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStrip2ArcIntersection.Image = ((System.Drawing.Image)(resources.GetObject("toolStrip2ArcIntersection.Image")));
      this.toolStrip2ArcIntersection.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStrip2ArcIntersection.Name = "toolStrip2ArcIntersection";
      this.toolStrip2ArcIntersection.Size = new System.Drawing.Size(23, 22);
      this.toolStrip2ArcIntersection.Text = "toolStripButton13";
      // 
      // toolStripEraseObject
      // 
      this.toolStripEraseObject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripEraseObject.Image = ((System.Drawing.Image)(resources.GetObject("toolStripEraseObject.Image")));
      this.toolStripEraseObject.ImageTransparentColor = System.Drawing.Color.Purple;
      this.toolStripEraseObject.Name = "toolStripEraseObject";
      this.toolStripEraseObject.Size = new System.Drawing.Size(23, 22);
      this.toolStripEraseObject.Text = "toolStripButton14";
      // 
      // toolStripQueryLine
      // 
      this.toolStripQueryLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripQueryLine.Image = ((System.Drawing.Image)(resources.GetObject("toolStripQueryLine.Image")));
      this.toolStripQueryLine.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripQueryLine.Name = "toolStripQueryLine";
      this.toolStripQueryLine.Size = new System.Drawing.Size(23, 22);
      this.toolStripQueryLine.Text = "toolStripButton3";
      // 
      // toolStripPointOffset
      // 
      this.toolStripPointOffset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripPointOffset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPointOffset.Image")));
      this.toolStripPointOffset.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripPointOffset.Name = "toolStripPointOffset";
      this.toolStripPointOffset.Size = new System.Drawing.Size(23, 22);
      this.toolStripPointOffset.Text = "toolStripButton4";
      // 
      // toolStripChangeLayer
      // 
      this.toolStripChangeLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripChangeLayer.Image = ((System.Drawing.Image)(resources.GetObject("toolStripChangeLayer.Image")));
      this.toolStripChangeLayer.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripChangeLayer.Name = "toolStripChangeLayer";
      this.toolStripChangeLayer.Size = new System.Drawing.Size(23, 22);
      this.toolStripChangeLayer.Text = "toolStripButton5";
      // 
      // toolStripUndo
      // 
      this.toolStripUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripUndo.Image = ((System.Drawing.Image)(resources.GetObject("toolStripUndo.Image")));
      this.toolStripUndo.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripUndo.Name = "toolStripUndo";
      this.toolStripUndo.Size = new System.Drawing.Size(23, 22);
      this.toolStripUndo.Text = "toolStripButton6";
      // 
      // toolStripB
      // 
      this.toolStripB.AutoSize = false;
      this.toolStripB.BackColor = System.Drawing.Color.PowderBlue;
      this.toolStripB.Dock = System.Windows.Forms.DockStyle.None;
      this.toolStripB.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripB.ImageScalingSize = new System.Drawing.Size(18, 18);
      this.toolStripB.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.toolStripB.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripOpen,
            this.toolStripPrint,
            this.toolStripViewAll,
            this.toolStripPan,
            this.toolStripViewNumbers,
            this.toolStripViewLoad,
            this.toolStripDrawPoint,
            this.toolStripDrawTraverse,
            this.toolStripDrawAngleDistance,
            this.toolStripSegmentLine,
            this.toolStripArcLineIntersection,
            this.toolStripQueryPoint,
            this.toolStripQueryArc,
            this.toolStripPointArcOffset,
            this.toolStripTransform,
            this.toolStripRedo});
      this.toolStripB.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Table;
      this.toolStripB.Location = new System.Drawing.Point(34, 3);
      this.toolStripB.Name = "toolStripB";
      this.toolStripB.Size = new System.Drawing.Size(30, 408);
      this.toolStripB.TabIndex = 1;
      this.toolStripB.Text = "toolStrip3";
      // 
      // toolStripOpen
      // 
      this.toolStripOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripOpen.Image = ((System.Drawing.Image)(resources.GetObject("toolStripOpen.Image")));
      this.toolStripOpen.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripOpen.Name = "toolStripOpen";
      this.toolStripOpen.Size = new System.Drawing.Size(23, 22);
      this.toolStripOpen.Text = "toolStripButton15";
      // 
      // toolStripPrint
      // 
      this.toolStripPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripPrint.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPrint.Image")));
      this.toolStripPrint.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripPrint.Name = "toolStripPrint";
      this.toolStripPrint.Size = new System.Drawing.Size(23, 22);
      this.toolStripPrint.Text = "toolStripButton16";
      // 
      // toolStripViewAll
      // 
      this.toolStripViewAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripViewAll.Image = ((System.Drawing.Image)(resources.GetObject("toolStripViewAll.Image")));
      this.toolStripViewAll.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripViewAll.Name = "toolStripViewAll";
      this.toolStripViewAll.Size = new System.Drawing.Size(23, 22);
      this.toolStripViewAll.Text = "toolStripButton17";
      // 
      // toolStripPan
      // 
      this.toolStripPan.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripPan.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPan.Image")));
      this.toolStripPan.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripPan.Name = "toolStripPan";
      this.toolStripPan.Size = new System.Drawing.Size(23, 22);
      this.toolStripPan.Text = "toolStripButton18";
      // 
      // toolStripViewNumbers
      // 
      this.toolStripViewNumbers.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripViewNumbers.Image = ((System.Drawing.Image)(resources.GetObject("toolStripViewNumbers.Image")));
      this.toolStripViewNumbers.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripViewNumbers.Name = "toolStripViewNumbers";
      this.toolStripViewNumbers.Size = new System.Drawing.Size(23, 22);
      this.toolStripViewNumbers.Text = "toolStripButton19";
      // 
      // toolStripViewLoad
      // 
      this.toolStripViewLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripViewLoad.Image = ((System.Drawing.Image)(resources.GetObject("toolStripViewLoad.Image")));
      this.toolStripViewLoad.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripViewLoad.Name = "toolStripViewLoad";
      this.toolStripViewLoad.Size = new System.Drawing.Size(23, 22);
      this.toolStripViewLoad.Text = "toolStripButton20";
      // 
      // toolStripDrawPoint
      // 
      this.toolStripDrawPoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripDrawPoint.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDrawPoint.Image")));
      this.toolStripDrawPoint.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripDrawPoint.Name = "toolStripDrawPoint";
      this.toolStripDrawPoint.Size = new System.Drawing.Size(23, 22);
      this.toolStripDrawPoint.Text = "toolStripButton21";
      // 
      // toolStripDrawTraverse
      // 
      this.toolStripDrawTraverse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripDrawTraverse.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDrawTraverse.Image")));
      this.toolStripDrawTraverse.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripDrawTraverse.Name = "toolStripDrawTraverse";
      this.toolStripDrawTraverse.Size = new System.Drawing.Size(23, 22);
      this.toolStripDrawTraverse.Text = "toolStripButton22";
      // 
      // toolStripDrawAngleDistance
      // 
      this.toolStripDrawAngleDistance.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripDrawAngleDistance.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDrawAngleDistance.Image")));
      this.toolStripDrawAngleDistance.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripDrawAngleDistance.Name = "toolStripDrawAngleDistance";
      this.toolStripDrawAngleDistance.Size = new System.Drawing.Size(23, 22);
      this.toolStripDrawAngleDistance.Text = "toolStripButton23";
      // 
      // toolStripSegmentLine
      // 
      this.toolStripSegmentLine.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripSegmentLine.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSegmentLine.Image")));
      this.toolStripSegmentLine.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripSegmentLine.Name = "toolStripSegmentLine";
      this.toolStripSegmentLine.Size = new System.Drawing.Size(23, 22);
      this.toolStripSegmentLine.Text = "toolStripButton24";
      // 
      // toolStripArcLineIntersection
      // 
      this.toolStripArcLineIntersection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripArcLineIntersection.Image = ((System.Drawing.Image)(resources.GetObject("toolStripArcLineIntersection.Image")));
      this.toolStripArcLineIntersection.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripArcLineIntersection.Name = "toolStripArcLineIntersection";
      this.toolStripArcLineIntersection.Size = new System.Drawing.Size(23, 22);
      this.toolStripArcLineIntersection.Text = "toolStripButton1";
      // 
      // toolStripQueryPoint
      // 
      this.toolStripQueryPoint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripQueryPoint.Image = ((System.Drawing.Image)(resources.GetObject("toolStripQueryPoint.Image")));
      this.toolStripQueryPoint.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripQueryPoint.Name = "toolStripQueryPoint";
      this.toolStripQueryPoint.Size = new System.Drawing.Size(23, 22);
      this.toolStripQueryPoint.Text = "toolStripButton2";
      // 
      // toolStripQueryArc
      // 
      this.toolStripQueryArc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripQueryArc.Image = ((System.Drawing.Image)(resources.GetObject("toolStripQueryArc.Image")));
      this.toolStripQueryArc.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripQueryArc.Name = "toolStripQueryArc";
      this.toolStripQueryArc.Size = new System.Drawing.Size(23, 22);
      this.toolStripQueryArc.Text = "toolStripButton8";
      // 
      // toolStripPointArcOffset
      // 
      this.toolStripPointArcOffset.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripPointArcOffset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPointArcOffset.Image")));
      this.toolStripPointArcOffset.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripPointArcOffset.Name = "toolStripPointArcOffset";
      this.toolStripPointArcOffset.Size = new System.Drawing.Size(23, 22);
      this.toolStripPointArcOffset.Text = "toolStripButton9";
      // 
      // toolStripTransform
      // 
      this.toolStripTransform.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripTransform.Image = ((System.Drawing.Image)(resources.GetObject("toolStripTransform.Image")));
      this.toolStripTransform.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripTransform.Name = "toolStripTransform";
      this.toolStripTransform.Size = new System.Drawing.Size(23, 22);
      this.toolStripTransform.Text = "toolStripButton10";
      // 
      // toolStripRedo
      // 
      this.toolStripRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripRedo.Image = ((System.Drawing.Image)(resources.GetObject("toolStripRedo.Image")));
      this.toolStripRedo.ImageTransparentColor = System.Drawing.Color.Silver;
      this.toolStripRedo.Name = "toolStripRedo";
      this.toolStripRedo.Size = new System.Drawing.Size(23, 22);
      this.toolStripRedo.Text = "toolStripButton11";
      // 
      // tslCurrentLayer
      // 
      this.tslCurrentLayer.AutoSize = false;
      this.tslCurrentLayer.BackColor = System.Drawing.SystemColors.ButtonFace;
      this.tslCurrentLayer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      this.tslCurrentLayer.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.tslCurrentLayer.Name = "tslCurrentLayer";
      this.tslCurrentLayer.Size = new System.Drawing.Size(125, 22);
      this.tslCurrentLayer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.tslCurrentLayer.ToolTipText = "Name of Current Layer - Click to change";
      // 
      // panelDataEntry
      // 
      this.panelDataEntry.BackColor = System.Drawing.SystemColors.Control;
      this.panelDataEntry.CausesValidation = false;
      this.panelDataEntry.Controls.Add(this.buttonStore);
      // The panel starts hidden and disabled. ShowHideDataEntryPanel shows it for tools that use
      // extended data entry.
      this.panelDataEntry.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panelDataEntry.Enabled = false;
      this.panelDataEntry.Location = new System.Drawing.Point(0, 411);
      this.panelDataEntry.Name = "panelDataEntry";
      this.panelDataEntry.Size = new System.Drawing.Size(746, 32);
      this.panelDataEntry.TabIndex = 0;
      this.panelDataEntry.Visible = false;
      this.panelDataEntry.Enter += new System.EventHandler(this.panelDataEntry_Enter);
      // 
      // buttonStore
      // 
      this.buttonStore.Location = new System.Drawing.Point(13, 5);
      this.buttonStore.Name = "buttonStore";
      this.buttonStore.Size = new System.Drawing.Size(57, 23);
      this.buttonStore.TabIndex = 0;
      this.buttonStore.Text = "button1";
      this.buttonStore.UseVisualStyleBackColor = true;
      this.buttonStore.Visible = false;
      this.buttonStore.Click += new System.EventHandler(this.buttonStore_Click);
      // 
      // MainFormWindows
      // 
      this.AcceptButton = this.buttonStore;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      // This 810 by 468 client size is the starting point of the ResizeDrawArea example: 468 less
      // 24 and 25 leaves 419.
      this.ClientSize = new System.Drawing.Size(810, 468);
      this.Controls.Add(this.panelDataEntry);
      this.Controls.Add(this.panelRight);
      this.Controls.Add(this.toolStripStatus);
      this.Controls.Add(this.menuStripMainProgramMenu);
      this.MainMenuStrip = this.menuStripMainProgramMenu;
      this.toolStripStatus.ResumeLayout(false);
      this.toolStripStatus.PerformLayout();
      this.panelRight.ResumeLayout(false);
      this.panelBottomInner.ResumeLayout(false);
      this.toolStripA.ResumeLayout(false);
      this.toolStripA.PerformLayout();
      this.toolStripB.ResumeLayout(false);
      this.toolStripB.PerformLayout();
      this.panelDataEntry.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

  }
}

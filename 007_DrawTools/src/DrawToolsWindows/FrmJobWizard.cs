/*
 * A four-page wizard dialog that edits a CurrentSettingsJob object. The host passes that object in
 * through SetExtraData("Load", ...) before the form loads. The Load handler then links the
 * general, company, plotting and layers pages into one chain, loads each page from the shared
 * settings and may open directly on the layers page. The Back, Next and Start buttons move through
 * PageChain and raise page-change events, and each page activation refreshes the title, the Back
 * button and the help topic. GetExtraObjectData("Save") writes every page back into the same
 * settings object. CurrentTask tracks the active page's type name, so layer commands can be routed
 * to the layers page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DrawTools;
using DrawToolsWindows.WizardForm;
using Base;
using CommonSettings;

#nullable disable
namespace DrawToolsWindows;

public class FrmJobWizard : WizardFormBase
{
	private FrmJobWizardGeneral page1;

	private FrmJobWizardCompany page2a;

	private FrmJobWizardPlotting page3;

	private FrmJobWizardLayers page4;

	private CurrentSettingsJob settings;

	/// <summary>
	/// Becomes 3 only through SetExtraData("LayersPage"), which must run before Load for the wizard
	/// to open on the layers page.
	/// </summary>
	private int startPage;

	/// <summary>
	/// Indexed 0 to 3 in the same order as the page chain; SetHelpTopic maps each page type to its
	/// index.
	/// </summary>
	private string[] helpTopics = new string[4];

	/// <summary>
	/// Holds the full type name of the active page, or "Store" once Store has run;
	/// GetExtraData("Task") returns it and SetExtraData(string) compares against it.
	/// </summary>
	private string CurrentTask = "";

	private IContainer components;

	public FrmJobWizard()
	{
	}

	public FrmJobWizard(DrawAreaControl drawArea, string help)
		: base(drawArea, help)
	{
		InitializeComponent();
		base.ToolType = 89;
		base.ControlCountEdit = (base.ControlCountEditInitial = 0);
		base.AllowToolsConfigureMenuButton = false;
	}

	private void JobWizard_Load(object sender, EventArgs e)
	{
		base.InternalFlag = true;
		helpTopics[0] = "160JobSummaryGeneral.htm";
		helpTopics[1] = "160JobSummaryCompany.htm";
		helpTopics[2] = "160JobSummaryPlotting.htm";
		helpTopics[3] = "160JobSummaryLayers.htm";
		base.HelpTopic = helpTopics[0];
		// Dac and its Owner are checked first, because either can be null.
		if (Dac != null && Dac.Owner != null)
		{
			Dac.Owner.SendCommand("ShowInTaskbar.True");
		}
		base.ShowInTaskbar = false;
		base.GraphicPanelTitleFont = new Font("Arial", 11f, FontStyle.Bold);
		base.GraphicPanelSubtitleFont = new Font("Arial", 9f, FontStyle.Italic);
		base.AllowToolsConfigureMenuButton = false;
		base.GraphicPanelImagePosition = WizardImagePosition.Right;
		base.GraphicPanelImageResource = "";
		base.GraphicPanelGradientColor = Color.DarkSlateBlue;
		buttonBack.Click += buttonBack_Click;
		buttonNext.Click += buttonNext_Click;
		buttonCancel.Click += buttonCancel_Click;
		buttonHelp.Click += buttonHelp_Click;
		buttonStart.Click += buttonStart_Click;
		page1 = new FrmJobWizardGeneral(this, WizardPageType.Start);
		page2a = new FrmJobWizardCompany(this);
		page3 = new FrmJobWizardPlotting(this);
		page4 = new FrmJobWizardLayers(this, WizardPageType.Stop);
		page1.WizardPageActivated += WizardPageActivated;
		page2a.WizardPageActivated += WizardPageActivated;
		page3.WizardPageActivated += WizardPageActivated;
		page4.WizardPageActivated += WizardPageActivated;
		// The chain is strictly linear. page1 is the Start page, so Back is disabled there. page4
		// is the Stop page, so Next acts as finish there.
		page1.AddNextPage(page2a);
		page2a.AddNextPage(page3);
		page3.AddNextPage(page4);
		WizardFormStartedEvent += ParentWizardForm_WizardFormStartedEvent;
		StartWizard();
		InitializeHelperObjects();
		MCModalForm_Load(sender, e);
		// Every page reads the one settings object set by SetExtraData("Load", ...); if that was
		// never called, the pages receive null.
		page1.Load(settings);
		page2a.Load(settings);
		page3.Load(settings);
		page4.Load(settings);
		// With startPage 3, the chain jumps to page4 and announces the change with a Previous
		// step. Otherwise CurrentTask starts as page1's type name.
		if (startPage == 3)
		{
			WizardPage page = PageChain.GoNext(page4);
			Raise_WizardPageChangeEvent(new WizardPageChangeArgs(page, WizardStepType.Previous));
		}
		else
		{
			CurrentTask = page1.GetType().ToString();
		}
		base.InternalFlag = false;
		SetFocus(1);
	}

	private void WizardPageActivated(object sender, WizardPageActivateArgs e)
	{
		PaintTitle();
		// The Back button is enabled on every page except the Start page.
		buttonBack.Enabled = e.ActivatedPage.WizardPageType != WizardPageType.Start;
		SetHelpTopic();
		SetFocus(1);
	}

	public override void MCModalForm_FormShown(object sender, EventArgs e)
	{
		base.MCModalForm_FormShown(sender, e);
	}

	private void ParentWizardForm_WizardFormStartedEvent(object sender, WizardFormStartedArgs e)
	{
	}

	private void buttonBack_Click(object sender, EventArgs e)
	{
		WizardPage page = PageChain.GoBack();
		Raise_WizardPageChangeEvent(new WizardPageChangeArgs(page, WizardStepType.Previous));
		SetFocus(1);
	}

	private void buttonNext_Click(object sender, EventArgs e)
	{
		// On the Stop page, Store runs only if PageChain.SaveData returns null, and Final runs
		// only if StoreComplete is then set; otherwise the wizard stays open.
		if (PageChain.GetCurrentPage().WizardPageType != WizardPageType.Stop)
		{
			WizardPage page = PageChain.GoNext(PageChain.GetCurrentPage().GetNextPage());
			Raise_WizardPageChangeEvent(new WizardPageChangeArgs(page, WizardStepType.Next));
		}
		else if (PageChain.SaveData() == null)
		{
			Store();
			if (base.StoreComplete)
			{
				Final();
			}
		}
		SetFocus(1);
	}

	private void buttonCancel_Click(object sender, EventArgs e)
	{
		Final();
	}

	private void buttonHelp_Click(object sender, EventArgs e)
	{
		SetHelpTopic();
		Base.Platform.ShowHelp(this, App.PgmSet.HelpFile, base.HelpTopic);
	}

	private void SetHelpTopic()
	{
		// -1 means no page matched, for example when the chain is empty; HelpTopic then keeps its
		// previous value.
		int topicIndex = -1;
		if (PageChain.Count > 0)
		{
			if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardGeneral))
			{
				topicIndex = 0;
			}
			else if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardCompany))
			{
				topicIndex = 1;
			}
			else if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardPlotting))
			{
				topicIndex = 2;
			}
			else if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardLayers))
			{
				topicIndex = 3;
			}
		}
		if (topicIndex > -1)
		{
			base.HelpTopic = helpTopics[topicIndex];
		}
	}

	private void buttonStart_Click(object sender, EventArgs e)
	{
		WizardPage page = PageChain.GoFirst();
		Raise_WizardPageChangeEvent(new WizardPageChangeArgs(page, WizardStepType.Previous));
		SetFocus(1);
	}

	public override Control GetCurrentControl(int ix)
	{
		Control result = null;
		if (PageChain.Count > 0)
		{
			// Besides returning the page's control, each branch updates CurrentTask, so a focus
			// request also keeps the task name in step with the shown page.
			if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardGeneral))
			{
				result = page1.GetCurrentControl(ix);
				CurrentTask = page1.GetType().ToString();
			}
			else if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardCompany))
			{
				result = page2a.GetCurrentControl(ix);
				CurrentTask = page2a.GetType().ToString();
			}
			else if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardPlotting))
			{
				result = page3.GetCurrentControl(ix);
				CurrentTask = page3.GetType().ToString();
			}
			else if (PageChain.GetCurrentPage().GetType() == typeof(FrmJobWizardLayers))
			{
				result = page4.GetCurrentControl(ix);
				CurrentTask = page4.GetType().ToString();
			}
		}
		return result;
	}

	public override void SetExtraStringData(string func, string[] data)
	{
		// Only string arrays addressed by the layers page's full type name go to page4; any other
		// name falls through to the base handler.
		if (func == "DrawToolsWindows.FrmJobWizardLayers")
		{
			page4.SaveData(data);
		}
		else
		{
			base.SetExtraStringData(func, data);
		}
	}

	public override void SetExtraData(string func)
	{
		// "LayersPage" is checked first, whatever the current task is; other commands reach page4
		// only while the layers page is current.
		if (func == "LayersPage")
		{
			startPage = 3;
		}
		else if (CurrentTask == "DrawToolsWindows.FrmJobWizardLayers")
		{
			page4.SetExtraData(func);
		}
		else
		{
			base.SetExtraData(func);
		}
	}

	public override void SetExtraData(string func, object data)
	{
		// String-array payloads are sent to SetExtraStringData before the switch is reached.
		if (data != null && data is string[])
		{
			SetExtraStringData(func, (string[])data);
			return;
		}
		switch (func)
		{
		case "Load":
			// The check is an exact type match, so data of any other type, including a subclass,
			// leaves settings unchanged.
			if (data.GetType() == typeof(CurrentSettingsJob))
			{
				settings = (CurrentSettingsJob)data;
			}
			break;
		default:
			base.SetExtraData(func, data);
			break;
		}
	}

	public override string GetExtraData(string func)
	{
		if (func == "Task")
		{
			return CurrentTask;
		}
		return base.GetExtraData(func);
	}

	public override object GetExtraObjectData(string func)
	{
		if (func == "Save")
		{
			// All four pages write into the same settings object, and the caller receives that
			// shared, updated instance.
			page1.Save(settings);
			page2a.Save(settings);
			page3.Save(settings);
			page4.Save(settings);
			return settings;
		}
		return base.GetExtraObjectData(func);
	}

	public override Point GetButtonStoreLocation()
	{
		// The store button position is derived from buttonStart's location.
		return GetButtonStoreLocation(1, buttonStart.Location);
	}

	public override bool Store()
	{
		// After this, GetExtraData("Task") reports "Store" instead of a page name.
		CurrentTask = "Store";
		base.Store();
		// Sends the "<Store>" data to the draw area's control id, then returns base.StoreComplete,
		// which buttonNext_Click checks before calling Final.
		SendMessage(74, GetData("<Store>"), Dac.ControlID);
		return base.StoreComplete;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DrawToolsWindows.FrmJobWizard));
		this.graphicPanelTop.SuspendLayout();
		this.SuspendLayout();
		// 
		// pagePanel
		// 
		this.pagePanel.Size = new System.Drawing.Size(611, 200);
		// 
		// labelTopSeparatorLine
		// 
		this.labelTopSeparatorLine.Size = new System.Drawing.Size(611, 2);
		// 
		// graphicPanelTop
		// 
		this.graphicPanelTop.Size = new System.Drawing.Size(611, 87);
		// 
		// labelBottomSeparatorLine
		// 
		this.labelBottomSeparatorLine.Location = new System.Drawing.Point(0, 296);
		this.labelBottomSeparatorLine.Size = new System.Drawing.Size(611, 2);
		// 
		// buttonHelp
		// 
		this.buttonHelp.Location = new System.Drawing.Point(535, 309);
		// 
		// buttonCancel
		// 
		this.buttonCancel.Location = new System.Drawing.Point(464, 309);
		// 
		// buttonNext
		// 
		this.buttonNext.Location = new System.Drawing.Point(367, 309);
		// 
		// buttonBack
		// 
		this.buttonBack.Location = new System.Drawing.Point(296, 309);
		// 
		// buttonStart
		// 
		this.buttonStart.Location = new System.Drawing.Point(207, 309);
		// 
		// labelSubtitle
		// 
		this.labelSubtitle.Location = new System.Drawing.Point(3, 47);
		// 
		// labelTitle
		// 
		this.labelTitle.Location = new System.Drawing.Point(3, 16);
		// 
		// FrmJobWizard
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.CancelButton = this.buttonCancel;
		this.ClientSize = new System.Drawing.Size(611, 337);
		this.ControlBox = false;
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "FrmJobWizard";
		this.ShowInTaskbar = false;
		this.Load += new System.EventHandler(JobWizard_Load);
		this.Shown += new System.EventHandler(MCModalForm_FormShown);
		this.graphicPanelTop.ResumeLayout(false);
		this.ResumeLayout(false);
	}
}

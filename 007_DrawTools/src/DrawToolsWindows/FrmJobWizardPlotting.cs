/*
 * A wizard page for a job's plotting settings: scale, title block, north point symbol, annotation
 * mode, plan number and total, and lot area and perimeter. InitPage builds the controls and fills
 * the title block and symbol combo boxes through selection managers bound to the parent wizard's
 * draw area. Load copies a settings object into the controls, and Save copies the control text
 * back into it. Load depends on the managers that InitPage creates, so InitPage must run first.
 */
using System.Windows.Forms;
using File_MCD;

using DrawToolsWindows.WizardForm;

namespace DrawToolsWindows
{
    // Wizard Plotting Dialog Page

	public partial class FrmJobWizardPlotting : WizardPage
	{
		/// <summary>
		/// Load uses this manager's FindName result directly as the SelectedIndex of
		/// textBoxPloSheet.
		/// </summary>
		private WindowsListTitleBlockSelectionManager	listTitleBlock;
		private WindowsListSymbolSelectionManager		listSymbols;

        public FrmJobWizardPlotting(WizardFormBase parent)
            : base(parent)
        {
			InitPage();
        }

        public FrmJobWizardPlotting(WizardFormBase parent , WizardPageType pageType)
            : base(parent, pageType)
        {
			InitPage();
        }

		public void InitPage()
		{
			// this is the page title
            Title = ResourcesBase.PDN_Resources.GetFormTextString("Plotting.Title", ParentWizardForm.Name);
            // and the instruction
			Subtitle = ResourcesBase.PDN_Resources.GetFormTextString("Plotting.Subtitle", ParentWizardForm.Name);

			// Must run before the managers fill textBoxPloSheet and textBoxPloNorth, because those
			// controls are created here.
			InitializeComponent();

			// prepare a list title block selection manager & control
			listTitleBlock = new WindowsListTitleBlockSelectionManager(ParentWizardForm.GetDrawAreaControl() , ParentWizardForm.GetDrawAreaControl().GetApp());
			listTitleBlock.LoadList("Whole.Area");
			listTitleBlock.LoadListControl(textBoxPloSheet);

			// DropDown style lets a name that is not in the list be shown as text, which Load
			// relies on.
			textBoxPloSheet.DropDownStyle = ComboBoxStyle.DropDown;

			// select the first item as default
			if (textBoxPloSheet.SelectedIndex == -1 && textBoxPloSheet.Items.Count > 0)
			{
				textBoxPloSheet.SelectedIndex = 0;
			}

			// prepare a list symbol selection manager & control
			listSymbols = new WindowsListSymbolSelectionManager(ParentWizardForm.GetDrawAreaControl());
			listSymbols.LoadList(MC_Constants.SymbolType.Symbol, "", 1, true , true);
			listSymbols.LoadList(MC_Constants.SymbolType.Symbol, "", 2, true , false , true);
			listSymbols.LoadListControl(textBoxPloNorth);

			textBoxPloNorth.DropDownStyle = ComboBoxStyle.DropDown;

			Size = Size;

            // Reports this page's size so the parent wizard can size its page panel.
            ParentWizardForm.DiscoverPagePanelSize(Size);
		}

		public void Load(CommonSettings.CurrentSettingsJob data)
		{
			if (data != null)
			{
				textBoxPloScale.Text = data.PlotScale;

				// Both buttons are cleared first, so exactly one ends up checked.
				radioButtonPloAnnoAuto.Checked = false;
				radioButtonPloAnnoManual.Checked = false;
				if (data.AnnotateWhenPlotting)
				{
					radioButtonPloAnnoAuto.Checked = true;
				}
				else
				{
					radioButtonPloAnnoManual.Checked = true;
				}

				int selIx = -1;

				if ((selIx = listTitleBlock.FindName(data.PlotSheet)) > -1)
				{
					textBoxPloSheet.SelectedIndex = selIx;
				}
				else
				{
					// not in title block list
					textBoxPloSheet.SelectedIndex = -1;
					// Setting the index to -1 clears any selection, and the saved name is then
					// kept as free text so Save writes it back unchanged.
					textBoxPloSheet.Text = data.PlotSheet;
				}

				selIx = -1;

				if ((selIx = listSymbols.FindName(data.NorthPointSymbol)) > -1)
				{
					textBoxPloNorth.SelectedIndex = selIx;
				}
				else
				{
					// not in symbols list
					textBoxPloNorth.SelectedIndex = -1;
					textBoxPloNorth.Text = data.NorthPointSymbol;
				}

				textBoxPloNumber.Text = data.PlanNumber;

				textBoxPloNumberTotal.Text = data.PlanTotalNumber;

				textBoxPloArea.Text = data.LotArea;

				textBoxPloPerimeter.Text = data.LotPerimeter;
			}
		}

		public void Save(CommonSettings.CurrentSettingsJob data)
		{
			if (data != null)
			{
				data.NorthPointSymbol = textBoxPloNorth.Text;
				data.PlotScale = textBoxPloScale.Text;
				data.PlotSheet = textBoxPloSheet.Text;
				// Only the automatic button is stored; manual is stored as false.
				data.AnnotateWhenPlotting = radioButtonPloAnnoAuto.Checked;

				data.PlanNumber = textBoxPloNumber.Text;
				data.PlanTotalNumber = textBoxPloNumberTotal.Text;

				data.LotArea = textBoxPloArea.Text;
				data.LotPerimeter = textBoxPloPerimeter.Text;
			}
		}

        /// <summary>
        /// Index 1 gives textBoxPloScale; any other index gives null.
        /// </summary>
        public override System.Windows.Forms.Control GetCurrentControl(int ix)
        {
            System.Windows.Forms.Control ctrl = null;

            // first control is base,
            if (ix == 1)
            {
                ctrl = textBoxPloScale;
            }
            return ctrl;
        }
    }
}

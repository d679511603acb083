/*
 * Drives a page of six delay text boxes, a sorted upper-case code combo, a scrolling message line
 * and three action buttons, all inside one group box. The three buttons share one click handler,
 * which re-raises the click through ButtonClick with the original sender, so the host tells the
 * buttons apart by sender. The host reaches the inputs by index through GetCurrentControl.
 * SetCancelButton must run first to store the save and cancel captions in MCUserControl, and
 * AllowFunctionsOrChanges and IsCancelButton then read them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
/// <summary>
/// UserControl for Downhole Traverse Sca page
/// </summary>
public partial class DtrSca : UserControl
{
    private MCUserControl UC;

    public event EventHandler ButtonClick;

    public DtrSca()
    {
        InitializeComponent();
        UC = new MCUserControl(this);

        // Overrides the HotTrack fore color that InitializeComponent assigns.
        scrollingText1.ForeColor = Color.Navy;
    }

    // returns the current control according to the index
    public virtual Control GetCurrentControl(int ix)
    {
        Control ctrl = null;

        // Indexes 1 to 6 map to the text boxes A10 to A60 and 7 maps to the code combo; any other
        // index, including 0, returns null.
        switch (ix)
        {
        case 1:
            ctrl = DtrSca_textBoxA10;
            break;
        case 2:
            ctrl = DtrSca_textBoxA20;
            break;
        case 3:
            ctrl = DtrSca_textBoxA30;
            break;
        case 4:
            ctrl = DtrSca_textBoxA40;
            break;
        case 5:
            ctrl = DtrSca_textBoxA50;
            break;
        case 6:
            ctrl = DtrSca_textBoxA60;
            break;
        case 7:
            ctrl = DtrSca_comboBoxA70;
            break;
        }

        return ctrl;
    }

    private void scrollingText1_TextClicked(object sender, EventArgs args)
    {
        MessageBox.Show("BOOM");
    }

    public void SetScrollText(String data)
    {
        // hide the scrolltext if there is no text
        if (!String.IsNullOrEmpty(data))
        {
            scrollingText1.Visible = true;
            scrollingText1.ScrollText = data;
        }
        else
        {
            scrollingText1.Visible = false;
        }
    }

    public void SetDefaults()
    {
        // The code combo is not cleared here and keeps its text.
        DtrSca_textBoxA10.Text = "";
        DtrSca_textBoxA20.Text = "";
        DtrSca_textBoxA30.Text = "";
        DtrSca_textBoxA40.Text = "";
        DtrSca_textBoxA50.Text = "";
        DtrSca_textBoxA60.Text = "";
    }

    public void SetCancelButton(String data)
    {
        // Records the Observe caption as it stands now as the save text, so call this while the
        // button still shows its normal caption.
        UC.SaveButtonText = DtrSca_buttonObserve.Text;
        UC.CancelButtonText = data;
    }

    public bool IsCancelButton(String data)
    {
        // True when the name is the Observe button's and its caption currently equals the stored
        // cancel text.
        return data == DtrSca_buttonObserve.Name &&
            DtrSca_buttonObserve.Text == UC.CancelButtonText;
    }
    
    public ComboBox GetCodeCombo()
    {
        return DtrSca_comboBoxA70;
    }

    public void AllowFunctionsOrChanges(bool enable, bool nodevice)
    {
        // With no device, all three buttons are disabled whatever enable says.
        if (nodevice)
        {
            DtrSca_buttonObserve.Enabled = false;
            DtrSca_buttonObserveBR.Enabled = false;
            DtrSca_buttonObserveTL.Enabled = false;
        }
        else
        {
            DtrSca_buttonObserve.Enabled = true;
            // Enabling restores the save caption and disabling shows the cancel caption; an empty
            // stored caption leaves the text unchanged. Observe stays enabled in both cases, while
            // the other two buttons follow enable.
            if (enable)
            {
                if (!String.IsNullOrEmpty(UC.SaveButtonText))
                    DtrSca_buttonObserve.Text = UC.SaveButtonText;
            }
            else
            {
                if (!String.IsNullOrEmpty(UC.CancelButtonText))
                    DtrSca_buttonObserve.Text = UC.CancelButtonText;
            }
            DtrSca_buttonObserveBR.Enabled = enable;
            DtrSca_buttonObserveTL.Enabled = enable;
        }
    }

    public void AllowAllFunctions(bool enable, bool nodevice)
    {
        if (nodevice)
        {
            DtrSca_buttonObserve.Enabled = false;
            DtrSca_buttonObserveBR.Enabled = false;
            DtrSca_buttonObserveTL.Enabled = false;
        }
        else
        {
            DtrSca_buttonObserve.Enabled = enable;
            DtrSca_buttonObserveBR.Enabled = enable;
            DtrSca_buttonObserveTL.Enabled = enable;
        }
    }

    public void SetStationName(string set, string station)
    {
        DtrSca_groupBoxA10.Text = station;
    }

    /// <summary>
    /// Passes the clicked button as sender, so handlers can read its Name, which is the value
    /// IsCancelButton expects.
    /// </summary>
    private void DtrSca_Button_Click(object sender, EventArgs e)
    {
        // notify parent
        if (ButtonClick != null)
            ButtonClick(sender, e);
	}
	}
}

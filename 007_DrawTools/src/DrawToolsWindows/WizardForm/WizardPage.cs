using System.Windows.Forms;

namespace DrawToolsWindows.WizardForm
{
    /// <summary>
    /// One step of a wizard: a panel shown inside the wizard form's page panel, with the title
    /// and subtitle the wizard paints above it and a link to the page that follows it.
    /// </summary>
    public class WizardPage : UserControl
    {
        private WizardFormBase parentWizardForm;
        private WizardPageType pageType;
        private WizardPage nextPage;
        private string title = "";
        private string subtitle = "";

        /// <summary>
        /// Raised when the wizard shows this page.
        /// </summary>
        public event WizardPageActivateHandler WizardPageActivated;

        public WizardPage()
        {
        }

        public WizardPage(WizardFormBase parent)
            : this(parent, WizardPageType.Intermediate)
        {
        }

        public WizardPage(WizardFormBase parent, WizardPageType type)
        {
            parentWizardForm = parent;
            pageType = type;
            if (parent != null)
            {
                parent.RegisterPage(this);
            }
        }

        public WizardFormBase ParentWizardForm
        {
            get { return parentWizardForm; }
        }

        public WizardPageType WizardPageType
        {
            get { return pageType; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Subtitle
        {
            get { return subtitle; }
            set { subtitle = value; }
        }

        public void AddNextPage(WizardPage page)
        {
            nextPage = page;
        }

        public WizardPage GetNextPage()
        {
            return nextPage;
        }

        /// <summary>
        /// The page's input control with the given index (1 is the first); null when none.
        /// </summary>
        public virtual Control GetCurrentControl(int ix)
        {
            return null;
        }

        public virtual void SetExtraData(string func)
        {
        }

        /// <summary>
        /// Checks and keeps the page's input when the wizard finishes; false keeps the wizard
        /// open.
        /// </summary>
        public virtual bool SaveData()
        {
            return true;
        }

        /// <summary>
        /// Takes the input a detail dialog of the page sends back.
        /// </summary>
        public virtual bool SaveData(string[] data)
        {
            return true;
        }

        internal void RaiseActivated(WizardPageActivateArgs e)
        {
            if (WizardPageActivated != null)
            {
                WizardPageActivated(this, e);
            }
        }
    }
}

using System.Collections.Generic;

namespace DrawToolsWindows.WizardForm
{
    /// <summary>
    /// The pages of a wizard in the order they were visited; the last one is the page shown, so
    /// Back returns along the way the user came.
    /// </summary>
    public class WizardPageChain
    {
        private List<WizardPage> pages = new List<WizardPage>();

        public int Count
        {
            get { return pages.Count; }
        }

        public void Clear()
        {
            pages.Clear();
        }

        public WizardPage GetCurrentPage()
        {
            return (pages.Count > 0) ? pages[pages.Count - 1] : null;
        }

        /// <summary>
        /// Shows the given page after the current one; a null page keeps the current page.
        /// </summary>
        public WizardPage GoNext(WizardPage page)
        {
            if (page != null)
            {
                pages.Add(page);
            }
            return GetCurrentPage();
        }

        /// <summary>
        /// Returns to the page before the current one; the first page stays.
        /// </summary>
        public WizardPage GoBack()
        {
            if (pages.Count > 1)
            {
                pages.RemoveAt(pages.Count - 1);
            }
            return GetCurrentPage();
        }

        /// <summary>
        /// Returns to the first page visited.
        /// </summary>
        public WizardPage GoFirst()
        {
            if (pages.Count > 1)
            {
                pages.RemoveRange(1, pages.Count - 1);
            }
            return GetCurrentPage();
        }

        /// <summary>
        /// Asks each visited page to keep its input; returns the first page that refuses, or null
        /// when all did.
        /// </summary>
        public WizardPage SaveData()
        {
            foreach (WizardPage page in pages)
            {
                if (!page.SaveData())
                {
                    return page;
                }
            }
            return null;
        }
    }
}

/*
 * Reads the job once in the constructor and prefills the fields with the lowest and highest point
 * numbers held. The click handler then parses the fields, rejects empty, zero-offset or colliding
 * requests, and builds one mapping from old to new numbers. That mapping rewrites every layer's
 * point, line and arc references and then the file's point list. The job is saved last, and the
 * report survives only if the save succeeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using File_MCD;

namespace Utility
{
    /// <summary>
    /// Renumber Points: moves the points numbered From to To of a job so that From becomes New
    /// first number, keeping the gaps between them, in the points, lines, arcs and point
    /// selections of every layer, then saves the job. getData gives the report.
    /// </summary>
    public class RenumberPointsForm : Form
    {
        private TextBox fromPoint;
        private TextBox toPoint;
        private TextBox newFirst;
        private Button renumberButton;
        private Button closeButton;

        private readonly MCD_Data mcd;
        private readonly List<string> report = new List<string>();

        public RenumberPointsForm(string mcdPath)
        {
            InitializeComponent();
            mcd = new MCD_Data(mcdPath);
            mcd.ReadMCDFile();
            if (mcd.MCfileptlist.Count > 0)
            {
                // Runs only when the job holds points; otherwise all three fields stay blank.
                fromPoint.Text = mcd.MCfileptlist.Cast<MCfilept>().Min(p => p.ptno).ToString();
                toPoint.Text = mcd.MCfileptlist.Cast<MCfilept>().Max(p => p.ptno).ToString();
                newFirst.Text = fromPoint.Text;
            }
        }

        /// <summary>
        /// The lines of the report: one per renumbered point ("old -> new"), or none.
        /// </summary>
        public string[] getData()
        {
            return report.ToArray();
        }

        private void renumberButton_Click(object sender, EventArgs e)
        {
            uint from, to, first;
            if (!uint.TryParse(fromPoint.Text, out from) || !uint.TryParse(toPoint.Text, out to) || !uint.TryParse(newFirst.Text, out first))
            {
                MessageBox.Show("Point numbers are whole numbers from 0.", "Renumber Points");
                return;
            }

            // Kept as long so that moving down does not wrap around: from 100 with new first 40
            // gives -60.
            long offset = (long)first - from;
            List<MCfilept> moved = mcd.MCfileptlist.Cast<MCfilept>().Where(p => p.ptno >= from && p.ptno <= to).ToList();
            // Collisions are checked only against these numbers, because the moved points give up
            // their own numbers. Moving 10–20 up by 5 onto 15–25 is therefore allowed.
            HashSet<uint> kept = new HashSet<uint>(mcd.MCfileptlist.Cast<MCfilept>().Where(p => p.ptno < from || p.ptno > to).Select(p => p.ptno));
            if (moved.Count == 0 || offset == 0)
            {
                MessageBox.Show("No point to renumber.", "Renumber Points");
                return;
            }

            // Example: moving 10–20 to start at 5 gives an offset of -5. If point 7 exists, 12
            // would become 7, so the request is refused before anything is changed.
            if (moved.Any(p => p.ptno + offset < 1 || p.ptno + offset > uint.MaxValue || kept.Contains((uint)(p.ptno + offset))))
            {
                MessageBox.Show("The new numbers would fall on points the job holds already.", "Renumber Points");
                return;
            }

            HashSet<uint> movedNumbers = new HashSet<uint>(moved.Select(p => p.ptno));
            // Only numbers of points that exist in the range are shifted; any other reference
            // passes through unchanged.
            Func<uint, uint> renumber = n => movedNumbers.Contains(n) ? (uint)(n + offset) : n;

            foreach (MClayer l in mcd.MClayerlist)
            {
                foreach (MCpoint p in l.points)
                {
                    p.ptno = renumber(p.ptno);
                }

                // Selection layers store ranges rather than lines. They are expanded, remapped and
                // compressed again, nlins is updated to the new range count, and the line and arc
                // loops are skipped.
                if (l.name.Length > 0 && l.name[0] == '\u2022')
                {
                    // A point selection holds ranges of point numbers, which are rebuilt.
                    l.lines = PointSelectionUnionForm.ToRanges(PointSelectionUnionForm.ExpandRanges(mcd, l.lines).Select(renumber));
                    l.nlins = (uint)l.lines.Count;
                    continue;
                }

                foreach (MCline ln in l.lines)
                {
                    ln.from = renumber(ln.from);
                    ln.topt = renumber(ln.topt);
                }

                foreach (MCarc a in l.arcs)
                {
                    a.from = renumber(a.from);
                    a.topt = renumber(a.topt);
                    a.centre = renumber(a.centre);
                }
            }

            report.Clear();
            // The same point objects are in the file list, so the old number must be reported
            // before it is overwritten.
            foreach (MCfilept p in moved)
            {
                report.Add(p.ptno + " -> " + renumber(p.ptno));
                p.ptno = renumber(p.ptno);
            }

            if (FileExist.CheckForFileExist(mcd.fileName, mcd))
            {
                report.Add(moved.Count + " points renumbered in " + mcd.fileName);
                Close();
            }
            else
            {
                // The in-memory job has already been renumbered, but getData then returns nothing.
                report.Clear();
            }
        }

        private void InitializeComponent()
        {
            this.fromPoint = new System.Windows.Forms.TextBox();
            this.toPoint = new System.Windows.Forms.TextBox();
            this.newFirst = new System.Windows.Forms.TextBox();
            this.renumberButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();

            string[] captions = { "From point:", "To point:", "New first number:" };
            TextBox[] fields = { fromPoint, toPoint, newFirst };
            for (int i = 0; i < fields.Length; i++)
            {
                this.Controls.Add(new System.Windows.Forms.Label { Text = captions[i], Location = new System.Drawing.Point(15, 18 + 32 * i), AutoSize = true });
                fields[i].Location = new System.Drawing.Point(150, 15 + 32 * i);
                fields[i].Width = 120;
                this.Controls.Add(fields[i]);
            }
            // 
            // renumberButton
            // 
            this.renumberButton.Location = new System.Drawing.Point(40, 120);
            this.renumberButton.Text = "Renumber";
            this.renumberButton.Click += new System.EventHandler(this.renumberButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(170, 120);
            this.closeButton.Text = "Close";
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // RenumberPointsForm
            // 
            this.ClientSize = new System.Drawing.Size(290, 160);
            this.Controls.Add(this.renumberButton);
            this.Controls.Add(this.closeButton);
            this.AcceptButton = this.renumberButton;
            this.CancelButton = this.closeButton;
            this.Text = "Renumber Points";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

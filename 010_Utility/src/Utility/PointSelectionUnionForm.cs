using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using File_MCD;
using ControlBase.CaldeLin;

namespace Utility
{
    /// <summary>
    /// Point Selection Union: lists the point selections of a job (layers whose name starts with
    /// '\u2022', their lines holding point number ranges) and adds a new selection holding every
    /// point of the ticked ones, then saves the job.
    /// </summary>
    public class PointSelectionUnionForm : Form
    {
        private CheckedListBox selections;
        private TextBox newName;
        private Button unionButton;
        private Button closeButton;

        /// <summary>
        /// The job is read once, and every union is added to this same list, so later unions in the
        /// session see the earlier ones.
        /// </summary>
        private readonly MCD_Data mcd;

        public PointSelectionUnionForm(string mcdPath)
        {
            InitializeComponent();
            mcd = new MCD_Data(mcdPath);
            mcd.ReadMCDFile();
            foreach (MClayer l in mcd.MClayerlist)
            {
                if (l.name.Length > 0 && l.name[0] == '\u2022')
                {
                    selections.Items.Add(l.name.Substring(1));
                }
            }
        }

        private void unionButton_Click(object sender, EventArgs e)
        {
            // The name is trimmed before the mark is added, so a blank name has length 1 and is
            // refused.
            string name = '\u2022' + newName.Text.Trim();
            if (selections.CheckedItems.Count < 2 || name.Length < 2)
            {
                MessageBox.Show("Tick two or more point selections and enter a name for the union.", "Point Selection Union");
                return;
            }

            // Layer names hold 20 characters.
            if (name.Length > 20)
            {
                // The mark counts toward the 20 characters, leaving 19 for the typed name, and the
                // clash test below runs on the shortened name.
                name = name.Substring(0, 20);
            }

            List<MClayer> ticked = new List<MClayer>();
            MClayer clash = null;
            foreach (MClayer l in mcd.MClayerlist)
            {
                if (l.name.Length > 0 && l.name[0] == '\u2022' && selections.CheckedItems.Contains(l.name.Substring(1)))
                {
                    ticked.Add(l);
                }

                if (l.name == name)
                {
                    clash = l;
                }
            }

            if (clash != null)
            {
                MessageBox.Show("A point selection named " + name.Substring(1) + " exists already.", "Point Selection Union");
                return;
            }

            HashSet<uint> points = new HashSet<uint>();
            // Display properties come from the first ticked layer in job order, not from the first
            // one ticked.
            MClayer union = new MClayer
            {
                name = name, on = ticked[0].on, breakline = ticked[0].breakline, plot = ticked[0].plot,
                colour = ticked[0].colour, ltype = ticked[0].ltype, lwidth = ticked[0].lwidth, attribute = ticked[0].attribute, IsUndoRedo = false
            };
            union.CreateLists();
            foreach (MClayer l in ticked)
            {
                // Range points are gathered in a set, so a point held by several selections counts
                // once.
                points.UnionWith(ExpandRanges(mcd, l.lines));
                foreach (MCpoint p in l.points)
                {
                    if (!union.points.Cast<MCpoint>().Any(q => q.ptno == p.ptno))
                    {
                        union.points.Add(new MCpoint { ptno = p.ptno });
                    }
                }

                // The texts name the layers a selection draws from; each is kept once.
                foreach (MCtext t in l.texts)
                {
                    if (!union.texts.Cast<MCtext>().Any(u => u.str == t.str))
                    {
                        union.texts.Add(new MCtext { str = t.str, e = t.e });
                    }
                }
            }

            // The counts are set from the finished lists so that they match them.
            union.lines = ToRanges(points);
            union.npts = (uint)union.points.Count;
            union.nlins = (uint)union.lines.Count;
            union.ntxts = (uint)union.texts.Count;
            mcd.MClayerlist.Add(union);

            if (FileExist.CheckForFileExist(mcd.fileName, mcd))
            {
                selections.Items.Add(name.Substring(1));
                MessageBox.Show("Point selection " + name.Substring(1) + " of " + points.Count + " points saved in " + mcd.fileName, "Point Selection Union");
            }
            else
            {
                // The layer is taken off the list again, so a union that is not saved leaves the
                // list as it was.
                mcd.MClayerlist.Remove(union);
            }
        }

        /// <summary>
        /// The point numbers of a selection's ranges (from to topt, inclusive) that the job holds.
        /// </summary>
        internal static List<uint> ExpandRanges(MCD_Data mcd, IEnumerable<MCline> ranges)
        {
            // Points the job does not hold are skipped: the range 1-10 in a job holding 2, 3 and 7
            // gives 2, 3 and 7.
            HashSet<uint> held = new HashSet<uint>(mcd.MCfileptlist.Cast<MCfilept>().Select(p => p.ptno));
            List<uint> points = new List<uint>();
            foreach (MCline range in ranges)
            {
                // The p >= range.from test ends the loop when topt is uint.MaxValue, because p++
                // then wraps to 0. A range whose topt is below its from adds nothing.
                for (uint p = range.from; p <= range.topt && p >= range.from; p++)
                {
                    if (held.Contains(p))
                    {
                        points.Add(p);
                    }
                }
            }

            return points;
        }

        /// <summary>
        /// Point numbers as ascending ranges of consecutive numbers: 3,4,5,9 gives 3-5 and 9-9.
        /// </summary>
        internal static UndoRedoList<MCline> ToRanges(IEnumerable<uint> points)
        {
            UndoRedoList<MCline> ranges = new UndoRedoList<MCline>(false);
            MCline range = null;
            // For example, 9,3,5,4 sorts to 3,4,5,9. 3 opens 3-3, 4 and 5 extend it to 3-5, and 9
            // is not 6, so it opens 9-9.
            foreach (uint p in points.Distinct().OrderBy(p => p))
            {
                if (range != null && p == range.topt + 1)
                {
                    range.topt = p;
                }
                else
                {
                    range = new MCline { from = p, topt = p };
                    ranges.Add(range);
                }
            }

            return ranges;
        }

        private void InitializeComponent()
        {
            this.selections = new System.Windows.Forms.CheckedListBox();
            this.newName = new System.Windows.Forms.TextBox();
            this.unionButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.Controls.Add(new System.Windows.Forms.Label { Text = "Tick the point selections to join:", Location = new System.Drawing.Point(15, 10), AutoSize = true });
            // 
            // selections
            // 
            this.selections.CheckOnClick = true;
            this.selections.Location = new System.Drawing.Point(15, 30);
            this.selections.Size = new System.Drawing.Size(300, 180);
            this.Controls.Add(new System.Windows.Forms.Label { Text = "Name of the union:", Location = new System.Drawing.Point(15, 222), AutoSize = true });
            // 
            // newName
            // 
            this.newName.Location = new System.Drawing.Point(150, 219);
            this.newName.Width = 165;
            // 
            // unionButton
            // 
            this.unionButton.Location = new System.Drawing.Point(60, 255);
            this.unionButton.Text = "Union";
            this.unionButton.Click += new System.EventHandler(this.unionButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(190, 255);
            this.closeButton.Text = "Close";
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // PointSelectionUnionForm
            // 
            this.ClientSize = new System.Drawing.Size(330, 295);
            this.Controls.Add(this.selections);
            this.Controls.Add(this.newName);
            this.Controls.Add(this.unionButton);
            this.Controls.Add(this.closeButton);
            this.CancelButton = this.closeButton;
            this.Text = "Point Selection Union";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

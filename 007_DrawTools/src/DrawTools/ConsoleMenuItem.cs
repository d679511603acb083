/*
 * Holds one button or text label of the console menu: its menu number, text id, location, size,
 * selection and lock state, and the command it posts. Each constructor sets geometry first and
 * then calls Initial, which fills the command and help key for a fixed set of "Menu.900.9xx" ids.
 * The text-label constructor marks the item as text turned 90 degrees with the given alignment.
 * PromptSubject stays "job" unless a constructor replaces it.
 */
using JaltaRa;


namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConsoleMenuItem
    {
        public long LayerUID;
        public int MenuNumber;
        public string ParentId = "";
        public bool Selected;
        public bool Locked;
        public PointD Location = new PointD();
        public bool IsText;
        public double Width;
        public double Height;
        public double Rotation;
        public string CommandToPost = "";
        public string HelpText = "";
        /// <summary>
        /// Cleared only for "Menu.900.915" among the shown ids, so that item drops its selection on
        /// redraw.
        /// </summary>
        public bool KeepSelected = true;
        public string Align = "near";
        public string PromptSubject = "job";

        public bool IsMultiTouch;

        public ConsoleMenuItem(int menuNo, string id, PointD loc, bool sel, double width, double height)
        {
            this.MenuNumber = menuNo;
            this.ParentId = id;
            this.Selected = sel;
            this.Location.Copy(loc);
            this.Width = width;
            this.Height = height;
            // The numbered-menu constructor clears the prompt subject, while the size and text
            // constructors keep the "job" default.
            this.PromptSubject = "";

            this.Initial();
        }
        
        public ConsoleMenuItem(string id, PointD loc, bool sel, double width, double height, string promptSubject)
        {
            this.ParentId = id;
            this.Selected = sel;
            this.Location.Copy(loc);
            this.Width = width;
            this.Height = height;
            this.PromptSubject = promptSubject;

            this.Initial();
        }
        public ConsoleMenuItem(string id, PointD loc, PointD size)
        {
            this.ParentId = id;
            this.Selected = false;
            this.Location.Copy(loc);
            this.Width = size.X;
            this.Height = size.Y;
            this.Initial();
        }

        public ConsoleMenuItem(string id, PointD loc, double fontheight, string align)
        {
            this.ParentId = id;
            this.Location.Copy(loc);
            this.Height = fontheight;
            this.IsText = true;
            this.Rotation = 90.0;
            this.Align = align;
            this.Initial();
        }

        public override string ToString()
        {
            return this.ParentId + " SEL:" + this.Selected.ToString();
        }

        public void Lock()
        {
            this.Locked = true;
        }

        void Initial()
        {
            // Ids not listed here leave CommandToPost and HelpText empty, so such an item posts
            // nothing.
            switch (this.ParentId)
            {
                case "Menu.900.911":
                    {
                        this.SetCommand("File.Rename", "SELDAVEX.File.Rename.Prompt");
                    }
                    break;

                case "Menu.900.912":
                    {
                        this.SetCommand("File.Copy", "SELDAVEX.File.Copy.Prompt");
                    }
                    break;

                case "Menu.900.913":
                    {
                        this.SetCommand("File.Move", "SELDAVEX.File.Move.Prompt");
                    }
                    break;

                case "Menu.900.914":
                    {
                        this.SetCommand("File.Edit.Tool", "SELDAVEX.File.Edit.Prompt");
                    }
                    break;

                case "Menu.900.915":
                    {
                        this.SetCommand("File.Show.All", "SELDAVEX.File.Show.All.Prompt");
                        this.KeepSelected = false;
                    }
                    break;
                case "Menu.900.916":
                    {
                        // The new-tool command has no help prompt key.
                        this.SetCommand("File.New.Tool", "");
                    }
                    break;

                case "Menu.900.917":
                    {
                        this.SetCommand("File.Delete", "SELDAVEX.File.Delete.Prompt");
                    }
                    break;
                    
                case "Menu.900.920":
                    {
                        this.SetCommand("Entity.Copy", "");
                    }
                    break;

                case "Menu.900.921":
                    {
                       // Paste and move are the only shown commands that are flagged as
                       // multi-touch.
                       this.SetCommand("Entity.Paste", "",true);
                    }
                    break;

                case "Menu.900.922":
                    {
                        this.SetCommand("Entity.Move", "",true);
                    }
                    break;
                case "Menu.900.923":
                    {
                        this.SetCommand("View.Grid", "");
                    }
                    break;

            }
        }

        /// <summary>
        /// True only when the item is selected and its KeepSelected flag was not cleared. For
        /// example, a selected "Menu.900.915" gives false.
        /// </summary>
        public bool KeepSelectionDuringRedraw
        {
            get
            {
                return this.Selected && this.KeepSelected;
            }
        }
        public void SetCommand(string command, string help)
        {
            this.CommandToPost = command;
            this.HelpText = help;
        }
        /// <summary>
        /// Same as the two-argument form but also sets IsMultiTouch. The two-argument form leaves
        /// that flag as it was.
        /// </summary>
        public void SetCommand(string command, string help, bool mult)
        {
            this.CommandToPost = command;
            this.HelpText = help;
            this.IsMultiTouch = mult;
        }
    }
}

/*
 * Holds one touch-console menu button: its layout, its selection and lock state, and, for known
 * ids, the command it posts and the key of its help prompt. Every constructor fills the layout
 * fields and then calls Initial. Initial looks up ParentId and sets CommandToPost, HelpText and
 * the flags through SetCommand; ids not listed there keep an empty command.
 */
using JaltaRa;
using System;

namespace DrawTools
{
    public class ConsoleMenuItem
    {
        public long LayerUID;
        public int MenuNumber;
        public string ParentId = "";
        public string CommandToPost = "";
        public string HelpText = "";
        public bool KeepSelected = true;
        public bool Selected;
        public bool Locked;
        public bool IsText;
        public bool IsMultiTouch;
        public double Width;
        public double Height;
        public double Rotation;
        public string Align = "near";
        /// <summary>
        /// Constructors copy into this instance with Copy instead of assigning, so Location stays
        /// the point created here rather than the caller's object.
        /// </summary>
        public PointD Location = new PointD();
        public string PromptSubject = "job";

        public ConsoleMenuItem(int menuNo, string id, PointD loc, bool sel, double width, double height)
        {
            MenuNumber = menuNo;
            ParentId = id;
            Selected = sel;
            Location.Copy(loc);
            Width = width;
            Height = height;
            // This constructor clears the subject, while the (string, PointD, PointD) constructor
            // keeps the default "job".
            PromptSubject = "";
            Initial();
        }
        public ConsoleMenuItem(string id, PointD loc, bool sel, double width, double height, string promptSubject)
        {
            ParentId = id;
            Selected = sel;
            Location.Copy(loc);
            Width = width;
            Height = height;
            PromptSubject = promptSubject;
            Initial();
        }

        public ConsoleMenuItem(string id, PointD loc, PointD size)
        {
            ParentId = id;
            Selected = false;
            Location.Copy(loc);
            Width = size.X;
            Height = size.Y;
            Initial();
        }
        /// <summary>
        /// For text labels, Height holds the font height, Width stays 0 and the text is rotated 90
        /// degrees.
        /// </summary>
        public ConsoleMenuItem(string id, PointD loc, double fontheight, String align)
        {
            ParentId = id;
            Location.Copy(loc);
            Height = fontheight;
            IsText = true;
            Rotation = 90.0;
            Align = align;
            Initial();
        }
        public override string ToString() { return ParentId + " SEL:" + Selected.ToString(); }
        public void Lock() { Locked = true; }
        private void Initial()
        {
            // Runs after each constructor has set ParentId, because the lookup is on that value.
            switch (ParentId)
            {
                case "Menu.900.911":
                    SetCommand("File.Rename", "DGS.File.Rename.Prompt");
                    break;
                case "Menu.900.912":
                    SetCommand("File.Copy", "DGS.File.Copy.Prompt");
                    break;
                case "Menu.900.913":
                    SetCommand("File.Move", "DGS.File.Move.Prompt");
                    break;
                case "Menu.900.914":
                    SetCommand("File.Edit.Tool", "DGS.File.Edit.Prompt");
                    break;
                case "Menu.900.915":
                    SetCommand("File.Show.All", "DGS.File.Show.All.Prompt");
                    // Clearing KeepSelected makes KeepSelectionDuringRedraw false for this item
                    // even while it is selected.
                    KeepSelected = false;
                    break;
                case "Menu.900.916":
                    SetCommand("File.New.Tool", "");
                    break;
                case "Menu.900.917":
                    SetCommand("File.Delete", "DGS.File.Delete.Prompt");
                    break;
                case "Menu.900.920":
                    SetCommand("Entity.Copy", "");
                    break;
                case "Menu.900.921":
                    // The three-argument overload also marks the item as multi-touch; 921 and 922
                    // are the only ids here that set it.
                    SetCommand("Entity.Paste", "", true);
                    break;
                case "Menu.900.922":
                    SetCommand("Entity.Move", "", true);
                    break;
                case "Menu.900.923":
                    SetCommand("View.Grid", "");
                    break;
            }
        }

        public void SetCommand(string command, string help)
        {
            CommandToPost = command;
            HelpText = help;
        }
        public void SetCommand(string command, string help, bool mult)
        {
            CommandToPost = command;
            HelpText = help;
            IsMultiTouch = mult;
        }
        /// <summary>
        /// True only when the item is both selected and allowed to keep its selection; a selected
        /// 915 item gives false.
        /// </summary>
        public bool KeepSelectionDuringRedraw { get { return Selected && KeepSelected; } }
    }
}

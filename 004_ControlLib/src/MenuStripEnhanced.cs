using System;
using System.Windows.Forms;
using System.Xml;
using CommonSettings;
using Base.Interfaces;

namespace ControlLib
{
    /// <summary>
    /// Menu strip built from a menu file:
    /// <code>
    /// &lt;Menu&gt;
    ///   &lt;Item Name="File" Text="File"&gt;
    ///     &lt;Item Name="File.Open" Text="Open..." Shortcut="Ctrl+O" /&gt;
    ///     &lt;Separator /&gt;
    ///   &lt;/Item&gt;
    /// &lt;/Menu&gt;
    /// </code>
    /// Name is the command an item sends (also its Name and Tag), Text the caption used when the
    /// language has none, Shortcut a key combination, Checked="true" a ticked item.
    /// </summary>
    public class MenuStripEnhanced : MenuStrip
    {
        #region Fields

        private const string ItemElement = "Item";
        private const string SeparatorElement = "Separator";
        private CurrentSettings settings;
        private IViewForm owner;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The menu file the items were loaded from, when they came from a file.
        /// </summary>
        public string XmlPath { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Settings used to tick the view items (grid, snaps ...) that are on when the menu loads.
        /// </summary>
        public void SetSettings(CurrentSettings pgmSet)
        {
            settings = pgmSet;
        }

        /// <summary>
        /// Replaces the items with those read from the menu file. Clicking an item without a
        /// submenu sends its command to owner. Returns false when the file holds no item.
        /// </summary>
        public bool LoadDynamicMenu(XmlReader reader, IViewForm owner)
        {
            this.owner = owner;
            this.Items.Clear();
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == ItemElement)
                {
                    this.Items.Add(ReadItem(reader));
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == SeparatorElement)
                {
                    this.Items.Add(new ToolStripSeparator());
                }
            }
            return this.Items.Count > 0;
        }

        /// <summary>
        /// Fills the context strip with copies of the items, captioned in the current language.
        /// The copies send nothing themselves: the strip's ItemClicked handler reads their Name.
        /// </summary>
        public void Localise(LocalStringManager stringMng, ContextMenuStrip strip)
        {
            foreach (ToolStripItem item in this.Items)
            {
                strip.Items.Add(CopyItem(item, stringMng));
            }
        }

        /// <summary>
        /// Reads one Item element, with the items and separators nested in it.
        /// </summary>
        private ToolStripMenuItem ReadItem(XmlReader reader)
        {
            string command = reader.GetAttribute("Name") ?? "";
            ToolStripMenuItem item = new ToolStripMenuItem();
            item.Name = command;
            item.Tag = command;
            item.Text = reader.GetAttribute("Text") ?? command;

            string shortcut = reader.GetAttribute("Shortcut");
            if (!String.IsNullOrEmpty(shortcut))
            {
                item.ShortcutKeys = (Keys)new KeysConverter().ConvertFromInvariantString(shortcut);
            }
            item.Checked = String.Equals(reader.GetAttribute("Checked"), "true", StringComparison.OrdinalIgnoreCase);
            if (settings != null && !String.IsNullOrEmpty(command) && settings.IsViewSetting(command))
            {
                item.Checked = settings.GetViewDisplaySetting(command);
            }

            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == ItemElement)
                    {
                        item.DropDownItems.Add(ReadItem(reader));
                    }
                    else if (reader.NodeType == XmlNodeType.Element && reader.Name == SeparatorElement)
                    {
                        item.DropDownItems.Add(new ToolStripSeparator());
                    }
                }
            }

            if (item.DropDownItems.Count == 0)
            {
                item.Click += new EventHandler(Item_Click);
            }
            return item;
        }

        private void Item_Click(object sender, EventArgs e)
        {
            ToolStripItem item = (ToolStripItem)sender;
            if (owner != null && item.Tag != null)
            {
                owner.SendCommand(item.Tag.ToString());
            }
        }

        private static ToolStripItem CopyItem(ToolStripItem source, LocalStringManager stringMng)
        {
            ToolStripMenuItem menuItem = source as ToolStripMenuItem;
            if (menuItem == null)
            {
                return new ToolStripSeparator();
            }

            ToolStripMenuItem copy = new ToolStripMenuItem();
            copy.Name = menuItem.Name;
            copy.Tag = menuItem.Tag;
            copy.Text = stringMng.GetMenuString(menuItem.Name, menuItem.Text);
            copy.ShortcutKeys = menuItem.ShortcutKeys;
            copy.Checked = menuItem.Checked;
            copy.Image = menuItem.Image;
            foreach (ToolStripItem child in menuItem.DropDownItems)
            {
                copy.DropDownItems.Add(CopyItem(child, stringMng));
            }
            return copy;
        }

        #endregion Methods
    }
}

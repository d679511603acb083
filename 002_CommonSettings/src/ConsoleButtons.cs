using Base;
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
namespace CommonSettings
{
    [Serializable]
    public class ConsoleButtons : IDisposable
    {
        /// <summary> Hold onto all the buttons. don't have to rebuild or reload from disk.</summary>
        [XmlArray("ConsoleButtonList")]
        [XmlArrayItem("ConsoleButton", typeof(ConsoleButton))]
        public ArrayList Buttons = new ArrayList();


        public ConsoleButtons()
        {
        }
        public void Dispose(bool dispose)
        {
            if (dispose)
            {
                Dispose();
            }
        }
        /// <summary>Clear the list.</summary>
        public void Dispose()
        {
            if (Buttons != null)
            {
                foreach (ConsoleButton tool in Buttons)
                {
                    tool.Dispose();
                }
                Buttons.Clear();
            }
        }


        /// <summary>Search for a specified button.</summary>
        public ConsoleButton GetButton(int ParentId, string action)
        {
            int result = ConsoleButton.GetId(action);
            foreach (ConsoleButton item in this.Buttons)
            {
                if (item.ParentId == ParentId)
                {
                    if (item.ActionId == result)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>Search for a specified button.</summary>
        public ConsoleButton GetButton(string action)
        {
            int result = ConsoleButton.GetId(action);
            foreach (ConsoleButton item in this.Buttons)
            {
                if (item.ActionId == result)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>For the get/post key process, this is the action for the tool.</summary>
        public ConsoleButton GetButtonByDrawTool(string action)
        {
            foreach (ConsoleButton item in this.Buttons)
            {
                if (item.DrawTool == action)
                {
                    return item;
                }
            }
            return null;
        }
    }



    [Serializable]
    public class ConsoleButton : IDisposable
    {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool MultiTouch = false;
        /// <summary>>Allow touch down and up as seperate events for standard application periodic timer.</summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool RepeatableKey = false;
        /// <summary>>Useful if the function is something that does not effect the end product, e.g. an alert.</summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool AllowWhenConsoleLocked = false;
        /// <summary>>After touching the item, force a control rebuild.</summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool RebuildAfterClick;
        /// <summary>>Use to choose pre-defined buttons for a product or planned feature.</summary>
        [XmlAttribute]
        public string Product = null;
        /// <summary>>Allows a task to be defined and selected without hardcoding. Like CNC, Plazma or crochet.</summary>
        [XmlAttribute]
        public int ParentId = 0;
        /// <summary>>For a particular menu, the ContextMenus.DefaultValue unique task assignment.</summary>
        [XmlAttribute]
        public int ActionId = 0;
        [XmlAttribute]
        [DefaultValue(0)]
        public int ActionOnHoldId = 0;
        /// <summary>>In some instances, the image is defined as an icon so the image oin screen is controled. Otherwise, uses the H,N,S system.</summary>
        [XmlAttribute]
        [DefaultValue(null)]
        public string DrawTool;
        /// <summary>>If selected, does a post command for the application to take action. Causes Rebuild.</summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool PostEvent = true;
        /// <summary>>False causes tools to open instead of default to close tools.</summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool CloseToolsOnTouch = true;
        /// <summary>Might be controled in files....</summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Visible = true;
        [XmlAttribute]
        [DefaultValue(true)]
        public bool KeepSelectedAfterClick = true;

        /// <summary>
        /// Bar membership and toggle state are runtime-only; private fields are not serialized, so
        /// they start at defaults after loading.
        /// </summary>
        private int _buttonParentBarId;
        private int _buttonBarId;
        private bool _onButtonBar;
        private bool _buttonBarStarter;
        /// <summary>The current toggle state.</summary>
        private bool _buttonToggleIsOn;

        /// <summary>
        /// A task ID starts at 34768. Use the id to post a PostCommand.
        /// </summary>
        public int PostCommandId
        {
            get
            {
                // Offset 34768 plus ActionId; for example, ActionId 5 gives command 34773.
                // ActionId -1 after Clear gives 34767.
                return 34768 + ActionId;
            }
        }
        /// <summary>
        /// A task ID starts at 34768. Use the id to post a PostCommand.
        /// </summary>
        public int OnHoldCommandId
        {
            get
            {
                return 34768 + ActionOnHoldId;
            }
        }
        /// <summary>>>Identifies the parent of the bar.</summary>
        public int ButtonBarParentId
        {
            get
            {
                return _buttonParentBarId;
            }
        }
        /// <summary>>Identifies the Bar of buttons.</summary>
        public int ButtonBarId
        {
            get
            {
                return _buttonBarId;
            }
        }
        /// <summary>>>If true, this is the button to click for this bar. It is the one shown off the tool table.</summary>
        public bool IsButtonBarStarter
        {
            get
            {
                return _buttonBarStarter;
            }
        }
        /// <summary>>>If true, this is on a button bar.</summary>
        public bool IsOnButtonBar
        {
            get
            {
                return _onButtonBar;
            }
        }
        /// <summary>>The current toggle state.</summary>
        public bool IsToggleOn
        {
            get
            {
                return _buttonToggleIsOn;
            }
        }

        public ConsoleButton()
        {
        }
        /// <summary> Defined from ConsoleOptions. </summary>
        public ConsoleButton(int actionid, int parentid, bool[] flags)
        {
            this.ActionId = actionid;
            this.ParentId = parentid;
            this.PostEvent = flags[0];
            this.CloseToolsOnTouch = flags[1];
            this.MultiTouch = flags[2];
            this.RepeatableKey = flags[3];
            this.AllowWhenConsoleLocked = flags[4];
            this.KeepSelectedAfterClick = flags[5];
        }
        /// <summary> The same, with the six flags given one by one. </summary>
        public ConsoleButton(int actionid, int parentid, bool postEvent, bool closeToolsOnTouch, bool multiTouch, bool repeatableKey, bool allowWhenConsoleLocked, bool keepSelectedAfterClick)
            : this(actionid, parentid, new bool[] { postEvent, closeToolsOnTouch, multiTouch, repeatableKey, allowWhenConsoleLocked, keepSelectedAfterClick })
        {
        }
        /// <summary>>>Clone a button - 2 levels can have diffetent events with the same bitmap.</summary>
        public ConsoleButton(ConsoleButton data)
        {
            // Only the fields that CopyTo copies are cloned; DrawTool, Product, Visible,
            // CloseToolsOnTouch, the bar state and the other flags keep their defaults.
            data.CopyTo(this);
        }


        public void Dispose(bool dispose)
        {
            if (dispose)
            {
                Dispose();
            }
        }

        /// <summary>Do nothing.</summary>
        public void Dispose()
        {
        }
        /// <summary>>>Assign to a buttonbar.</summary>
        public void SetBarId(int parent, int bar, bool starter)
        {
            this._buttonParentBarId = parent;
            this._buttonBarId = bar;
            this._buttonBarStarter = starter;
        }
        /// <summary>>>Assign to a buttonbar.</summary>
        public void SetOnButtonBar(int parent, int bar)
        {
            this._buttonParentBarId = parent;
            this._buttonBarId = bar;
            this._onButtonBar = true;
        }
        /// <summary>>>Define toggle condition.</summary>
        public void SetToggle(bool isOn)
        {
            this._buttonToggleIsOn = isOn;
        }
        public override string ToString()
        {
            return ActionId + ": Parent Menu:" + ParentId;
        }
        /// <summary>>>Clear the event action to indicate no more data.</summary>
        public void Clear()
        {
            // ActionId -1 marks the button as holding no more data.
            this.ActionId = -1;
        }


        /// <summary>Copy the values to the specified object.</summary>
        public void CopyTo(ConsoleButton data)
        {
            data.ActionId = this.ActionId;
            data.ActionOnHoldId = this.ActionOnHoldId;
            data.ParentId = this.ParentId;
            data.PostEvent = this.PostEvent;
            data.MultiTouch = this.MultiTouch;
            data.RepeatableKey = this.RepeatableKey;
        }

        /// <summary>Return the Id if no tool, otherwise the tool name.</summary>
        public string GetFileNameOrDrawToolName()
        {
            if (string.IsNullOrEmpty(DrawTool))
            {
                return GetFormattedFileName(this.ParentId, this.ActionId);
            }
            else
            {
                return DrawTool;
            }
        }
        /// <summary>Display string with all 3 parts.</summary>
        public string GetFormattedFileName()
        {
            return GetFormattedFileName(this.ParentId, this.ActionId);
        }
        /// <summary>Display string with all 3 parts.</summary>
        public static string GetFormattedFileName(int parent, int id)
        {
            // Ids are zero-padded to three digits: parent 41 and id 2 give "Menu.041.002". Values
            // of 1000 or more print in full.
            return string.Format("{0}.{1:000}.{2:000}", "Menu", parent, id);
        }
        /// <summary> Extract the id from the full file id string. format is xxx.041.002.</summary>
        public static int GetId(string textid)
        {
            if (!string.IsNullOrEmpty(textid))
            {
                if (textid.Contains("."))
                {
                    // Only the text after the last dot is parsed, so "Menu.041.002" yields 2.
                    // Input with no dot, or a non-numeric tail, returns 0.
                    int ix = textid.LastIndexOf(".");
                    string data = textid.Substring(ix + 1);
                    int i = 0;
                    int.TryParse(data, out i);
                    return i;
                }
            }
            return 0;
        }
    }
}

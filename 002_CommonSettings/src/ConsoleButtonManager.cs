using Base;
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
namespace CommonSettings
{
    [Serializable]
    public class ConsoleButtonManager: IDisposable
    {
        /// <summary> Hold onto all the buttons. don't have to rebuild or reload from disk.</summary>
        [XmlArray("ConsoleButtonBars")]
        [XmlArrayItem("ConsoleButtonBar", typeof(ConsoleButtonBar))]
        public ArrayList ButtonBars = new ArrayList();


        public ConsoleButtonManager()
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
            if (ButtonBars != null)
            {
                foreach (ConsoleButtonBar bar in ButtonBars)
                {
                    bar.Dispose();
                }
                ButtonBars.Clear();
            }
        }


        /// <summary>Search for a specified button bar.</summary>
        public ConsoleButtonBar GetButtonBar(int ParentId, int bar)
        {
            foreach (ConsoleButtonBar item in this.ButtonBars)
            {
                if (item.ParentMenuId == ParentId)
                {
                    if (item.BarId == bar)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
        /// <summary>Search for a specified button bar.</summary>
        public ConsoleButtonBar GetButtonBar(int bar)
        {
            foreach (ConsoleButtonBar item in this.ButtonBars)
            {
                if (item.BarId == bar)
                {
                    return item;
                }
            }
            return null;
        }
    }



    [Serializable]
    public class ConsoleButtonBar : IDisposable
    {
        /// <summary>>The toolbox menu id is the parent.</summary>
        [XmlAttribute]
        public int ParentMenuId;
        [XmlAttribute]
        public int BarId;


        [XmlAttribute]
        public int X;
        [XmlAttribute]
        public int Y;
        [XmlAttribute]
        public int XAdjust;		// adjust location for shadow/3d
        [XmlAttribute]
        public int YAdjust;		
        [XmlAttribute]
        public int Width;
        [XmlAttribute]
        public int Height;
        [XmlAttribute]
        public int StartId;
        [XmlAttribute]
        public int EndId;


        /// <summary>The dimension for all the buttons.</summary>
        [XmlAttribute]
        public int Gap;
        /// <summary>>The toolbox slection is defined with ToolBar.</summary>
        [XmlAttribute]
        [DefaultValue(null)]
        public string Product;
        /// <summary>>Rotate object if HoldOrClick</summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool RotateOnHoldOrClick;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool SwitchButtonsOnOpen;

        [XmlAttribute]
        [DefaultValue(null)]
        public string PostCommandOnClose;


        /// <summary>Scaling of data.</summary>
        [XmlAttribute]
        public float ScaleX = 1.0F;
        [XmlAttribute]
        public float ScaleY = 1.0F;

        /// <summary>Number of column groups.</summary>
        [XmlAttribute]
        [DefaultValue(1)]
        public int Cols = 1;
        /// <summary>How the buttons grow, left or right, up or down.</summary>
        [XmlAttribute]
        public int Direction = 3;
        /// <summary>>Open the tools when the Ok button is touched.</summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool OpenOnHoldOrClick = true;
        /// <summary>>Toggle off any other tools that are selected.</summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool SingleSelection = true;
        /// <summary>Consider lock console as part of the button definition.</summary>
        [XmlAttribute]
        [DefaultValue(true)]
        public bool LockConsole = true;



        /// <summary> Hold onto all the buttons. don't have to rebuild or reload from disk.</summary>
        [XmlArray("ConsoleButtons")]
        [XmlArrayItem("ConsoleButton", typeof(ConsoleButton))]
        public ArrayList Buttons = new ArrayList();




        public ConsoleButtonBar()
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
        /// <summary>>Return the first button or a blank one.</summary>
        public ConsoleButton GetFirstButton()
        {
            foreach (ConsoleButton item in this.Buttons)
            {
                return item;
            }
            return new ConsoleButton();
        }
        /// <summary>>Return the first hidden one or a blank one.</summary>
        public ConsoleButton GetFirstButtonVisibleFalse()
        {
            foreach (ConsoleButton item in this.Buttons)
            {
                if (!item.Visible)
                {
                    return item;
                }
            }
            return new ConsoleButton();
        }
        /// <summary>>Return the id of the first button or null.</summary>
        public string GetFirstButtonId()
        {
            foreach (ConsoleButton item in this.Buttons)
            {
                return item.GetFormattedFileName();
            }
            return null;
        }
    }
}

using System;
using System.Xml.Serialization;
using System.Collections;
using ControlManagerConsole;
using Base.Images;
using Base.Drawing;

namespace ControlManagerConsole
{
	/// <summary>
	/// Stores all details of a button Layout as specified in an XML file
	/// XML -> SF -> CS
	/// </summary>
	[Serializable]  
	public class ControlLayout
	// Used to store the details for an individual control Layout for a ConrolLayoutGroup
	{
		//comman values are XMLattribute rather than a subnode.
		
		[XmlAttribute]
		public string menuName;
		/// <summary>
		/// Name of the background image, and the image list key used for it.
		/// </summary>
		[XmlAttribute] 
		public string baseimage;	 
		[XmlAttribute] 
		public string command;							// same as the name of the menu 
		[XmlAttribute] 
		public int id;
		/// <summary>
		/// Only the value 1 makes the base image transparent.
		/// </summary>
		[XmlAttribute] 
		public int transparent;						    //0=no 1=yes
        [XmlAttribute]
        public int idsub;                               // ID for normal button (0) or button down (1)
        [XmlAttribute]
        public int parentid = 0;	//	this layout takes the graphics objects from the parent
		[XmlAttribute] 
		public int width;                               // width of base image
		[XmlAttribute] 
		public int height;                              // height of the base image
		/// <summary>
		/// Passed to RotateFlip after drawing, so it turns the finished button, not single items.
		/// </summary>
		[XmlAttribute]
		public int rotation;                            // how many rotations
        [XmlAttribute]
        public string product = ""; 
		[XmlArray("Items")]
		[XmlArrayItem("Item", typeof(ControlBase))] 
		public ArrayList Items = new ArrayList();	
		
		/// <summary>
		/// Kept between ReportResources and Render. It is released or dropped at the end of Render.
		/// </summary>
		BitmapObject BaseBitmap;


		/// <summary>
		/// Cache key of the rendered button. For ButtonMenu it is menuName.command, or
		/// menuName.baseimage when there is no command. Otherwise it is menuName.id.idsub, e.g.
		/// "Main.3.1".
		/// </summary>
		[XmlIgnore] 
		public String FullName // creates/updates this menu's 'name' in XML format.
		{
			get
			{
				if (this.id == (int)ControlManagerConsole.ControlType.ButtonMenu)
				{
					if (String.IsNullOrEmpty(command))
					{
						return menuName + "." + baseimage;
					}
					else
					{
						return menuName + "." + command;
					}
				}
				else
				{
					return menuName + "." + id.ToString() + "." + idsub.ToString();
				}				
			} 
		}

        /// <summary>
        /// Like FullName but without idsub, so all sub-states of one id share it. It is used as the
        /// prefix when looking up parent items.
        /// </summary>
        [XmlIgnore]
        public String ShortName // creates/updates this menu's 'name' in XML format.
        {
            get
            {
                if (this.id == (int)ControlManagerConsole.ControlType.ButtonMenu)
                {
                    if (String.IsNullOrEmpty(command))
                    {
                        return menuName + "." + baseimage;
                    }
                    else
                    {
                        return menuName + "." + command;
                    }
                }
                else
                {
                    return menuName + "." + id.ToString();
                }
            }
        }

    public ControlLayout()
    {
    }

    /// <summary>
    /// Records the base image and every image item name, including items for other products, so the
    /// caller has the full list even for layouts served from the cache.
    /// </summary>
    public void ReportResources(ArrayList images, ImageList imageMgr)
    {
        // Also loads the base bitmap as a side effect.
        BaseBitmap = imageMgr.GetImageObject(baseimage);
        images.Add(baseimage);
        if (Items != null && Items.Count> 0)
        {
            foreach(ControlBase item in Items)
            {
                if (item is ControlImage)
                {
                    images.Add(((ControlImage)item).imageName);
                }
            }
        }
    }

    /// <summary>
    /// An empty product matches every product. Otherwise the names are compared ignoring case.
    /// </summary>
    public virtual bool IsProductMatching(string prod)
    {
        if( String.IsNullOrEmpty(product) || String.Compare(prod,product,true) == 0)
            {
                return true;
            }
            return false;
        }

    public void Add(ControlBase item)
    {
        Items.Add(item);
    }

    public void Add(ControlBase[] items)
    {
        foreach (ControlBase item in items)
        {
            Items.Add(item);
        }
    } 

    /// <summary>
    /// Composes the button bitmap and stores it under FullName. Layouts must be rendered in group
    /// order, because items registered here are read by later layouts through parentid.
    /// </summary>
    public void Render(string parentMenuName,
                       ImageList imageMgr,
                       TransparentAttribute TransparentAttribute, 
                       SortedList parentItems,
                       string product,
                       bool reloadAll,
					   bool checkResources)
    {
        // A layout without its own menu name inherits the group's. It is stored back so FullName
        // and ShortName use it.
        string mn = (String.IsNullOrEmpty(this.menuName)) ? parentMenuName : this.menuName;
        menuName = mn;

        // Unless a full reload is forced, a cached bitmap is reused. In that case no items are
        // registered in parentItems.
        if (!reloadAll)
        {
            if (imageMgr.IsImageInCache(FullName))
            {
                imageMgr.SetImage(FullName);
                return;
            }
        }

        // With checkResources false nothing is drawn or cached.
        if (checkResources == true)
        {
            BaseBitmap = imageMgr.GetImageObject(baseimage);
            if (BaseBitmap == null)
            {
                return;
            }
            int height; // base height - control height
            int width;  // base width with control width

            // Explicit size wins only when both are set. Otherwise the base bitmap size is used,
            // scaled by the console factors.
            if (this.width != 0 && this.height != 0)
            {
                width = (int)(this.width * imageMgr.ConsoleScaleX);
                height = (int)(this.height * imageMgr.ConsoleScaleY);
            }
            else
            {
                width = (int)(BaseBitmap.Width * imageMgr.ConsoleScaleX);
                height = (int)(BaseBitmap.Height * imageMgr.ConsoleScaleY);
            }

            if (this.transparent == 1)
            {
                // Changes the shared base bitmap before it is drawn.
                BaseBitmap.MakeTransparent();
            }

            BitmapObject file = Base.ImageTools.GetBitmapObject(width, height, 0);

            using (GraphicsObject grPhoto = Base.Platform.GetGraphics(file, GraphicsObject.StatisticsSubject(GraphicsObject.StatisticsSource.gsConsole)))
            {
                grPhoto.DrawImage(BaseBitmap, width, height);

                if (Items != null && Items.Count > 0)
                {
                    // All images are drawn first and all texts second, so text always lies above
                    // the images whatever the item order in XML.
                    foreach (ControlBase item in Items)
                    {
                        if (item is ControlImage)
                        {
                            if (item.IsProductMatching(product))
                            {
                                item.Draw(grPhoto, imageMgr, mn);
                            }
                        }
                    }
                    foreach (ControlBase item in Items)
                    {
                        if (item is ControlText)
                        {
                            if (item.IsProductMatching(product))
                            {
                                item.Draw(grPhoto, imageMgr, mn);
                            }
                        }
                    }
                }
                // this type of button relies on butons objects from this.parentid, if not set as full open the loaded parent
                // this might need to be changed so the object search is per
                // for a parent button of id, do a search of resources in resource bitmaplist of name+parentid (without a ".".
                // if nothing is found, then do the next check

                if (parentid != 0)
                {
                    // Parent items are keyed by an earlier layout's FullName plus a counter, e.g.
                    // ShortName "Main.3" with parentid 1 matches "Main.3.1.1", "Main.3.1.2".
                    string searchKey = ShortName + "." + parentid.ToString();

                    //search for a specific set (a parent Button and it's sub id's)
                    foreach (string key in parentItems.Keys)
                    {
                        if (key.StartsWith(searchKey))
                        {
                            ControlBase item = (ControlBase)parentItems[key];
                            if (item is ControlImage)
                            {
                                item.Draw(grPhoto, imageMgr, mn);
                            }
                        }
                    }
                    // The second pass keeps parent texts above parent images.
                    foreach (string key in parentItems.Keys)
                    {
                        if (key.StartsWith(searchKey))
                        {
                            ControlBase item = (ControlBase)parentItems[key];

                            if (item is ControlText)
                            {
                                item.Draw(grPhoto, imageMgr, mn);
                            }
                        }
                    }
                }

                if (Items != null && Items.Count > 0)
                {
                    // The counter starts at 1 and counts only matching items. SortedList.Add
                    // throws if the same FullName is registered twice in one group.
                    int count = 1;
                    foreach (ControlBase item in Items)
                    {
                        if (item.IsProductMatching(product))
                        {
                            parentItems.Add(this.FullName + "." + count.ToString(), item);
                            count++;
                        }
                    }
                }
            }
            // Rotation is applied to the finished bitmap before it is cached.
            file.RotateFlip(rotation, false);

            imageMgr.SetImage(file, FullName);

            // With the cache in use the base bitmap object is released. Otherwise only the
            // reference is dropped.
            if (imageMgr.IsImageCacheUsed() == true)
            {
                BaseBitmap.RemoveObject();
            }
            else
            {
                BaseBitmap = null;
            }
        }
    } // Draw Button
} // class button
}

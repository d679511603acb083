/*
 * One image element of a layout, read from XML attributes, drawn at the console scale and
 * optionally repeated to its right. Draw fetches the bitmap by name and scales both its size and
 * its position. It draws the image once, then draws tiles extra copies, and finally calls
 * RemoveObject on the bitmap.
 */
using Base.Drawing;
using System;
using System.Xml;
using System.Xml.Serialization;
using ControlManagerConsole;
using Base.Images;

namespace ControlManagerConsole
{
    /// <summary>
    /// XML Storage for New DGS
    /// </summary>
	/// Used to store the details for an individual control Image for a Controllayout item
    /// Has an XMLAttribute for variables
    //================================================================================

	[Serializable] 
    public class ControlImage : ControlBase
    {
        [XmlAttribute]
		public string imageName;
		[XmlAttribute]
		public int tiles;
		[XmlAttribute]
		public string product = "";
						
	    //=========================================================
        public ControlImage()
        {
        }

        //=========================================================
        public ControlImage(int id, int x, int y, string basename)
            : base(id, x, y)
        {
            this.imageName = basename;
        }
      
        /// <summary>
        /// An empty product matches every product; otherwise the comparison ignores case.
        /// </summary>
        public override bool IsProductMatching(string prod)
        {
            if (String.IsNullOrEmpty(product) || String.Compare(prod, product, true) == 0)
            {
                return true;
            }
            return false;
        }

        public override void Draw(GraphicsObject grPhoto, ImageList imageMgr, string menu)
        //=========================================================
           // draw the actual picture onto the screen
        {
            BitmapObject bmpImage = imageMgr.GetImageObject(this.imageName);
            if (bmpImage == null)
			{
				return;
			}
			// Sizes and positions are truncated to ints. A 41-pixel-wide image at scale 1.5
			// becomes 61 wide, and posX 10 becomes 15.
			int iWidth = (int)(bmpImage.Width * imageMgr.ConsoleScaleX);
            int iHeigth = (int)(bmpImage.Height * imageMgr.ConsoleScaleY);
        
            int xPos = (int)(posX * imageMgr.ConsoleScaleX);
			int yPos = (int)(posY * imageMgr.ConsoleScaleY);

            grPhoto.DrawImageStretched(bmpImage, xPos,yPos, iWidth, iHeigth);
			
			if (this.tiles > 0)
			{
                for (int i = 0; i < tiles; i++)
                {
                    // Each copy starts one scaled width further right and is drawn a second time
                    // one pixel to the left. With width 61, xPos 15 and tiles 2, the copies land
                    // at 76 and 137.
                    xPos = xPos + iWidth;
                    grPhoto.DrawImageStretched(bmpImage, xPos, yPos, iWidth, iHeigth);
                    grPhoto.DrawImageStretched(bmpImage, xPos - 1, yPos, iWidth, iHeigth);
                }
            }
            // Called only after the last tile is drawn, because every draw above uses this bitmap.
            bmpImage.RemoveObject();
        }
    } // Control layout element name Image.	
}	

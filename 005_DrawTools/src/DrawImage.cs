using System;
using System.Collections.Generic;
using JaltaRa;
using Base;
using Base.Drawing;
using Base.Images;
using System.IO;
using File_MCD;
using PointF = Base.Drawing.PointF;
using TextImageAttributeEnum = File_MCD.MC_Constants.TextImageAttributeEnum;

namespace DrawTools
{
    public class DrawImage : DrawTextBase
    {
        public static int LargeImageWidth = 900;
        public static int PixelLimitWidth = 3500;

        private BitmapObject[] images;
        private ImageType imageType = ImageType.Normal;
        public string FileName;
        public string DGSAliasFileName;
        public float ScreenWidth = 0;
        public float ScreenHeight = 0;
        public PointF ScreenLocation = new PointF(0, 0);

        public bool IsConsoleAliasInUse
        {
            get { return !string.IsNullOrEmpty(DGSAliasFileName); }
        }

        public bool IsConsoleImage
        {
            get { return imageType == ImageType.ConsoleButton || imageType == ImageType.ConsoleBackground; }
        }

        public string ConsoleFileKey
        {
            get
            {
                // TheText is the "__IMG__" marker followed by a path. The key is that path's file
                // name without its extension. Text no longer than the marker gives null.
                if (!string.IsNullOrEmpty(TheText) && TextLength > "__IMG__".Length)
                {
                    return Path.GetFileNameWithoutExtension(TheText.Substring("__IMG__".Length));
                }
                return null;
            }
        }

        public string ConsoleAliasFileKey
        {
            get
            {
                if (IsConsoleAliasInUse)
                {
                    return DGSAliasFileName;
                }
                return ConsoleFileKey;
            }
        }

        public bool IsConsoleButton
        {
            get { return imageType == ImageType.ConsoleButton; }
        }

        public bool IsConsoleBackground
        {
            get { return imageType == ImageType.ConsoleBackground; }
        }

        public bool IsImageAvailiable
        {
            get { return images != null && images[0] != null; }
        }

        public BitmapObject TheImage
        {
            get { return GetImage(0); }
        }

        public BitmapObject TheImagePressed
        {
            // A missing pressed image falls back to the normal one.
            get { return GetImage(1) ?? GetImage(0); }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DrawImage()
        {
            SetImagesArrayLength(1);

            Rotation = 0;
            SetRectangle(0, 0, 1, 1);
            Locked = false;
        }

        /// <summary>
        /// Constructor to insert an image without file at X,Y. Used originally as copyright logo in docu.
        /// </summary>
        /// <param name="drawarea">The parent DrawAreaControl object</param>
        /// <param name="x">Northing of insertion point</param>
        /// <param name="y">Easting of insertion point</param>
        public DrawImage(DrawAreaControl drawarea, double x, double y)
        {
            Locked = false;
            Settings(drawarea);
            SetImagesArrayLength(1);
            // The default size is a quarter of the drawing area width, converted to world units.
            // The image is square.
            int size = drawarea.DcmMng.DrawingRectangle.Width / 4;
            double worldsize = drawarea.DcmMng.ScreenToWorldWidth(size);
            SetBaseData(drawarea, x, y, 0, 0);
            rectangleWorldSize.Width = (float)worldsize;
            rectangleWorldSize.Height = (float)worldsize;
        }

        /// <summary>
        /// Constructor for reading MCD data. The image use to be treated as a special field note with the text containing the text
        /// this was NOT LIKE a in-drawing FN.
        /// </summary>
        /// <param name="drawarea">The parent DrawAreaControl object</param>
        /// <param name="data">A populated FieldNote object with movement information for the original survey station</param>
        public DrawImage(DrawAreaControl drawarea, FieldNote data)
        {
            Locked = false;
            Settings(drawarea);
            SetImagesArrayLength(1);
            Initialize();
            SetBaseData(drawarea, data.InsertPoint.X, data.InsertPoint.Y, data.Height, data.Rotation);
            Justify = data.Justify;
            Rotation = (float)data.Rotation;
            TheText = data.Text;
            rectangleWorldSize.Height = (float)data.Height;
            double jval = 0;
            // In MCD data, Justify holds the world width as a number. If it is not a number, a
            // square of the text height is used.
            if (double.TryParse(data.Justify, out jval))
            {
                rectangleWorldSize.Width = (float)jval;
            }
            else
            {
                rectangleWorldSize.Width = (float)data.Height;
            }
        }

        /// <summary>
        /// Constructor to inserting a image at X, Y, width and height (world sizes).
        /// </summary>
        /// <param name="drawarea">The parent DrawAreaControl object</param>
        /// <param name="x">East insert point</param>
        /// <param name="y">North insert point</param>
        /// <param name="width">World size width</param>
        /// <param name="height">World size height</param>
        /// <param name="rot">World rotation</param>
        public DrawImage(DrawAreaControl drawarea, double x, double y, double width, double height, double rot)
        {
            Locked = false;
            Settings(drawarea);
            SetImagesArrayLength(1);
            SetBaseData(drawarea, x, y, height, rot);
            rectangleWorldSize.Width = (float)width;
            rectangleWorldSize.Height = (float)height;
            Rotation = (float)rot;
            if (IsMultiTouch)
            {
                Rotation = (float)rot;
            }
        }

        /// <summary>
        /// Constructor based of passed values
        /// </summary>
        /// <param name="parent">The parent DrawAreaControl object</param>
        /// <param name="data">Copies all the values from another instance of DrawImg and sets references to their values</param>
        public DrawImage(DrawAreaControl parent, DrawImage data)
        {
            Settings(parent);
            SetImagesArrayLength(1);
            Initialize();
            data.CopyTo(this);
            Invalidate();
        }

        //Functions

        /// <summary>
        /// Over-ride for a ToSring() replacement.
        /// </summary>
        /// <returns>text of inserted string</returns>
        public override string ToString()
        {
            return base.ToString() + " " + TheText;
        }

        /// <summary>
        /// Over-ride of parent final. Used for destroing image and associated image information i.e. image references, so it can be removed by Garbage Collection.
        /// </summary>
        /// <returns>True if operation was successful</returns>
        public override bool Final()
        {
            //must not destroy bitmaps for itneractive cached console use.
            if (HeldInCache)
            {
                return false;
            }
            // The bitmaps are destroyed before the array is dropped. SetImagesArrayLength(0) only
            // nulls the references and would not release them.
            DestroyImages();
            SetImagesArrayLength(0);
            FileName = null;
            TheText = null;
            Justify = null;
            return base.Final();
        }

        /// <summary>
        /// overide to draw the rectangle to screen with a colour pen
        /// </summary>
        /// <param name="g">draw area DrawingTools object</param>
        /// <param name="dcm">screen interface starting points</param>
        /// <param name="pen">color to use as defined be pgmset colors</param>
        /// <param name="BitmapNotScreen">Screen format flag</param>
        public override void Draw(GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            if (dcm.StopDrawing || (!dcm.PlotOrDrawImages && !dcm.DrawConsoleNow))
            {
                return;
            }
            if (!SurveyMaths.IsValidCoord(InsertEast, InsertNorth))
            {
                return;
            }

            Object attributesObj = null;
            bool drawSelectedImage = false;
            // A normal image that is selected, or any transparent image, is drawn with the
            // transparent attribute. A console image gets it only when it has no pressed image to
            // show its selection.
            if ((Selected && imageType == ImageType.Normal) || Transparent)
            {
                drawSelectedImage = true;
            }
            else if (Selected && IsConsoleImage && TheImagePressed == null)
            {
                drawSelectedImage = true;
            }
            if (drawSelectedImage)
            {
                attributesObj = dcm.PgmSet.TransparentAttribute.GetTransparentAttribute();
            }

            // An unrotated console image is drawn straight into the cached screen rectangle, with
            // no world-to-screen step. The rotating path below is used only when the top console
            // layer is drawn on a rotated world and this image can rotate.
            if (IsConsoleImage && SurveyMaths.iszero(Rotation) && (!dcm.DrawConsoleTopLayerNow || !g.IsDrawRotateWorld || !IsRotateable))
            {
                try
                {
                    //very fast rendor
                    var bmob = SelectImage(0.0f, dcm.PlotActive, dcm.DrawConsoleTopLayerNow);
                    if (bmob == null || dcm.StopDrawing)
                    {
                        return;
                    }
                    // DrawImagePartWorker takes three corners in this order: upper-left,
                    // upper-right, lower-left. The fourth corner is implied.
                    PointF[] imagePoints = new PointF[3];
                    imagePoints[0] = new PointF(ScreenLocation.X, ScreenLocation.Y); // Upper-left corner
                    imagePoints[1] = new PointF(ScreenLocation.X + ScreenWidth, ScreenLocation.Y); // Upper-right corner
                    imagePoints[2] = new PointF(ScreenLocation.X, ScreenLocation.Y + ScreenHeight); // Lower-left corner
                    DrawingToolsEx.DrawImagePartWorker(g, bmob, imagePoints, new RectangleF(0, 0, bmob.Width, bmob.Height), null);
                }
                catch
                {
                }
                return;
            }

            // This also stores ScreenLocation, ScreenWidth and ScreenHeight. The fast console path
            // above reuses them, so that path depends on this having run on an earlier draw.
            RectangleF recf = SetScreenDimensions(dcm, BitmapNotScreen);
            if (images == null)
            {
                DrawingToolsEx.DrawRectangle(g, pen, recf);
            }
            else
            {
                try
                {
                    var bmob = SelectImage(recf.Width, dcm.PlotActive, dcm.DrawConsoleTopLayerNow);

                    if (bmob != null && bmob.IsDrawable())
                    {
                        // A bitmap already stored rotated carries its quadrant rotation in its
                        // pixels. Only the view rotation is applied to it, so the image is not
                        // rotated twice.
                        float rotation = bmob.Rotated ? 0 : Rotation; 
                        // rotated quadrants already in map it is only the user rotation that need changes
                        if (!SurveyMaths.issamebearing(rotation, 0.0) || !SurveyMaths.issamebearing(dcm.Rotation, 0.0))
                        {
                            rotation = (float)SurveyMaths.degrees(rotation - dcm.Rotation);
                        }
                        if (dcm.DrawConsoleTopLayerNow && g.IsDrawRotateWorld && IsRotateable)
                        {
                            rotation = (float)SurveyMaths.degrees(rotation - g.DrawRotateWorldDegrees);
                        }
                        PointF imageCentre = new PointF(recf.X + recf.Width / 2, recf.Y + recf.Height / 2);
                        // A NaN or infinite angle from the subtractions above is replaced with 0.
                        // This keeps the rotate transform from receiving an invalid value.
                        if (float.IsInfinity(rotation) || float.IsNaN(rotation))
                        {
                            rotation = 0;
                        }

                        // DrawRotateInitial and DrawRotateFinal must stay paired under the same
                        // non-zero test. Otherwise the graphics transform stays rotated for later
                        // drawing.
                        if (!SurveyMaths.iszero(rotation))
                        {
                            DrawingToolsEx.DrawRotateInitial(g, rotation, imageCentre);
                            if (dcm.PlotActive && bmob.Rotated)
                            {
                                recf = GeometryTools.GetExtentsRectangleF(recf, Rotation);
                            }
                        }
                        else if (bmob.Rotated)
                        {
                            // if we rotated the map the bounds are already extended.
                            if (!dcm.PlotActive)
                            {
                                recf = GetExtentsRectangleF(); //no rotation on map, get the bounds as designed
                            }
                            else
                            {
                                recf = GeometryTools.GetExtentsRectangleF(recf, Rotation);//Just use the rect
                            }
                        }

                        var mapRect = dcm.GetScreenRectanglePointsF();
                        var screenRect = dcm.GetScreenRectangleF(1);
                        // The ratio of drawn width to bitmap width is clamped to at least 1. Above
                        // 10 it is reset to 5, not 10, so a 2000 px wide draw of a 100 px bitmap
                        // gives 20, which becomes 5.
                        var keepImage = recf.Width / bmob.Width; // quality degrades when drawing smaller, maintian image and draw bigger.
                        if (keepImage < 1)
                        {
                            keepImage = 1;
                        }
                        else if (keepImage > 10)
                        {
                            keepImage = 5;
                        }

                        DrawingToolsEx.DrawImageWorker(g, bmob, recf, attributesObj, mapRect, screenRect, keepImage, rotation, imageCentre, dcm.PlotActive, dcm.DrawConsoleNow || IsConsoleImage );
                        if (!SurveyMaths.iszero(rotation))
                        {
                            DrawingToolsEx.DrawRotateFinal(g);
                        }
                    }
                }
                catch (OutOfMemoryException ex)
                {
                    // An out-of-memory error is rethrown with the image file name so the failing
                    // image can be identified. Other exceptions pass through unchanged.
                    throw new Exception("Draw Image" + GetCleanFileName() + " Error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// This is a WHS (width) based image selection defined in settings - reduce memeory and increase drawing performance using different images based on the width they ALL draw and the console does not work with that.
        /// altered a little to allow plotting smaller images for speed.
        /// </summary>
        /// <param name="width">The width(the default) of the inserted image</param>
        /// <param name="plot">flag informing that smaller images can be used in plotting</param>
        /// <param name="TopLayerOnly">flag to use the pressed image of a selected console image</param>
        /// <returns>The chosen BitmapObject image</returns>
        private BitmapObject SelectImage(float width, bool plot, bool TopLayerOnly)
        {
            BitmapObject result;
            if (!IsImageAvailiable)
            {
                result = null;
            }
            else if (IsConsoleImage)
            {
                // A console image ignores the width-based choice. Only the top layer shows the
                // pressed image, and only while the image is selected.
                if (TopLayerOnly)
                {
                    if (Selected == false)
                    {
                        return TheImage;
                    }
                    return TheImagePressed;
                }
                return TheImage;
            }
            else
            {
                // Walks the width-ordered image set and stops at the first image narrower than the
                // drawn width, so i ends on that smaller image. If every image is at least as
                // wide, i equals the array length.
                int i = 0;
                foreach (BitmapObject anImage in images)
                {
                    if (anImage.Width < width)
                        break;
                    i++;
                }
                if (plot)
                {
                    // Plotting steps two entries back toward the larger images. Any result of zero
                    // or below falls back to images[0].
                    i-=2;
                    if (i > 0)
                    {
                        return images[i];
                    }
                    return images[0];
                }
                // If no image was narrower than the drawn width, the last (smallest) entry is
                // used. This keeps the index inside the array.
                if (i < images.Length)
                {
                    result = images[i];
                }
                else
                {
                    result = images[images.Length - 1];
                }
            }
            return result;
        }

        /// <summary>
        /// Multi-function method for converting an inserted image spot into screen coords and sizes. Uses the insertion points and the extent
        /// and stores the screen location and sizes.
        /// </summary>
        /// <param name="dcm">The draw control manager</param>
        /// <param name="BitmapNotScreen">Screen format flag</param>
        /// <returns>The rectangle in screen coords</returns>
        public RectangleF SetScreenDimensions(DrawControlManager dcm, bool BitmapNotScreen)
        {
            RectangleF rectf = GeometryTools.GetImageDrawRectangleF(dcm, InsertEast, InsertNorth, rectangleWorldSize.Width, rectangleWorldSize.Height, BitmapNotScreen, IsConsoleImage || dcm.DrawConsoleNow);
            // When the screen conversion yields NaN, the world size is used at the origin instead.
            // This keeps the stored screen values finite.
            if (Double.IsNaN(rectf.X))
            {
                rectf = new RectangleF(0, 0, rectangleWorldSize.Width, rectangleWorldSize.Height);
            }
            ScreenLocation.Copy(rectf.X, rectf.Y);
            ScreenWidth = rectf.Width;
            ScreenHeight = rectf.Height;
            return rectf;
        }
        
        public override void DrawTracker(GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            if (IsConsoleImage)
            {
                return;
			}
            base.DrawTracker(g, dcm, BitmapNotScreen);
        }

        /// <summary>
        /// Get the image held at the given index
        /// </summary>
        /// <returns>The image or null</returns>
        private BitmapObject GetImage(int ix)
        {
            BitmapObject result;
            if (images != null && images.Length > ix)
            {
                result = images[ix];
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Clear the images array ONLY -- use destroy images to destory image objects
        /// </summary>
        public void ClearImages()
        {
            // This only drops the references and never calls RemoveObject. Bitmaps shared through
            // Clone or CopyTo stay valid for the other owner.
            if (images != null)
            {
                for (int ix = 0; ix < images.Length; ix++)
                {
                    images[ix] = null;
                }
            }
            images = null;
        }

        /// <summary>
        /// Destroy the image objects
        /// </summary>
        public void DestroyImages()
        {
            if (images != null)
            {
                for (int ix = 0; ix < images.Length; ix++)
                {
                    if (images[ix] != null)
                    {
                        images[ix].RemoveObject();
                        images[ix] = null;
                    }
                }
            }
            images = null;
        }
        
        /// <summary>
        /// Height of the image rectangle in world units
        /// </summary>
        /// <returns>height in world units</returns>
        public double GetHeight()
        {
            return rectangleWorldSize.Height;
        }

        /// <summary>
        /// Width of the image rectangle in world units
        /// </summary>
        /// <returns>width in world units</returns>
        public double GetWidth()
        {
            return rectangleWorldSize.Width;
        }

        /// <summary>
        /// Get the image type flag. Type Normal for image with a file or the 2 types used in the console system.
        /// </summary>
        /// <returns>ImageType (Normal, ConsoleButton or ConsoleBackground)</returns>
        public ImageType GetImageType()
        {
            return imageType;
        }

        /// <summary>
        /// Flag to indicate if the image aspect ratio has been altered, force to user rotation for hi definition
        /// </summary>
        /// <returns>true if the image has been stretched</returns>
        public bool IsDistorted()
        {
            if (images == null || TheImage == null)
            {
                return false; // can NOT determine
            }
            // Aspects are compared as whole hundredths of width over height. For example, a
            // 1600x900 image gives 177, while a 16x10 world rectangle gives 160. A gap above 5
            // counts as distorted. A zero height in either size throws or misbehaves here.
            int currentAspect = Math.Abs((TheImage.Width * 1000) / TheImage.Height / 10);
            int objectAspect = Math.Abs((int)((rectangleWorldSize.Width * 1000) / rectangleWorldSize.Height) / 10);
            if (Math.Abs(currentAspect - objectAspect) > 5)
            {
                return true; // distortion
            }
            return false;
        }

        /// <summary>
        /// Flag to indicate if the image aspect ratio has been altered AND the image is very stretched.
        /// </summary>
        /// <returns>true if the image has been distorted</returns>
        public bool IsStretched()
        {
            bool result = false;
            double[] points = new double[4];

            if (IsImageAvailiable)
            {
                points[0] = TheImage.Width;
                points[1] = TheImage.Height;
            }

            points[2] = rectangleWorldSize.Width;
            points[3] = rectangleWorldSize.Height;
            double currentAspect = 0;
            double objectAspect = 0;
            // A missing image or a zero height leaves that aspect at 0. So an absent image counts
            // as stretched unless the world aspect is also 0.
            if (points[1] > 0)
            {
                currentAspect = points[0] / points[1];
            }
            if (points[3] > 0)
            {
                objectAspect = points[2] / points[3];
            }
            if (Math.Abs(currentAspect - objectAspect) < 0.001)
            {
                result = false; // no (or very little distortion)
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Gets the image file name with the path cut off front
        /// </summary>
        /// <returns>The file name, or "null" when there is none</returns>
        public string GetCleanFileName()
        {
            if (!String.IsNullOrEmpty(FileName))
            {
                return Path.GetFileName(FileName);
            }
            else if (!String.IsNullOrEmpty(TheText))
            {
                return @Path.GetFileName(TheText);
            }
            return "null";
        }

        public string GetWidthString()
        {
            return string.Format("{0}", rectangleWorldSize.Width);
        }
        /// <summary>
        /// Overide of SetLocation to set the movement of the handles
        /// </summary>
        /// <param name="point">Scaled point</param>
        /// <param name="scale">Scale</param>
        public override void SetLocation(PointI point, PointD scale)
        {
            SetBaseData(point.X * scale.X, point.Y * scale.Y);
        }

        /// <summary>
        /// This is a feature to toggle an image from normal to selected. Note the sizes will change.
        /// </summary>
        public void ToggleImages()
        {
            // This assumes the array exists. A null array throws here.
            if (images.Length > 1)
            {
                BitmapObject tmp = images[0];
                images[0] = images[1];
                images[1] = tmp;
            }
        }

        /// <summary>
        /// Over-ride of parent invalidate to inform canvas that this object will need to be re-drawn soon
        /// </summary>
        public override void Invalidate()
        {
            Locked = IsLocked;
            base.Invalidate();
        }

        /// <summary>
        /// Set the length of the images array, the held images are cleared when the length changes
        /// </summary>
        /// <param name="size">The new length, 0 removes the array</param>
        public void SetImagesArrayLength(int size)
        {
            // The array is rebuilt only when the length changes or when none exists yet. An equal
            // length keeps the images that are held.
            bool changes = (images != null && size != images.Length);
            if (images == null && size > 0) // this assignment needs to be here for widths.
            {
                changes = true;
            }
            if (changes && images != null)
            {
                for (int ix = 0; ix < images.Length; ix++)
                {
                    images[ix] = null;
                }
            }

            if (changes) // sizes are different
            {
                if (size == 0)
                {
                    images = null;
                }
                else
                {
                    images = new BitmapObject[size];
                }
            }
        }

        public void ClearImages(ImageList imageLib)
        {
            ClearImages(imageLib, MCDtools.GetImageFileName(TheText));
        }

        public void ClearImages(ImageList imageLib, string fileName)
        {
            // Cache keys are the file name with the object ID appended, so clearing by prefix
            // removes this object's entries. It can also remove other entries whose key starts
            // with the same name.
            imageLib.ClearByPrefix(fileName);      // because the image uses filename plus object id
            ClearImages();
            SetImagesArrayLength(1);
        }

        public override bool UpdateInPlace(DrawAreaControl drawArea, string func)
        {
            bool update = false;
            switch (func)
            {
                case "25.ToggleTransparent":
                case "Image.ToggleTransparent":
                    // XOR is used only when the flag is set, so it always clears the flag. OR
                    // always sets it.
                    if (Transparent)
                    {
                        TextType ^= TextImageAttributeEnum.Transparent;
                    }
                    else
                    {
                        TextType |= TextImageAttributeEnum.Transparent;
                    }
                    update = true;
                    break;
                case "30.ResetImage":
                case "Image.ResetImage":
                case "32.ResetScale":
                case "Image.ResetScale":
                    // A reset always unlocks the image first. Otherwise ResizeImage would pick up
                    // the locked state from TextType.
                    if (IsLocked)
                    {
                        TextType ^= TextImageAttributeEnum.Locked;
                    }
                    Rotation = 0;
                    ClearImages(drawArea.GetApp().Images.Items());
                    SetImagesArrayLength(1);
                    string fileName = MCDtools.GetImageFileName(TheText);
                    SetPrimaryImage(drawArea.GetApp().Images.Items(), fileName, drawArea.DocMng.FileName);
                    // The scale reset functions restore the bitmap's own pixel size. The image
                    // reset functions keep the current width and force the height to match the
                    // image aspect.
                    if (func.Contains("Scale"))
                    {
                        ResizeImage(false, true);
                    }
                    else
                    {
                        ResizeImage(true);
                    }
                    update = true;
                    break;
                case "34.UnlockImage":
                case "Image.UnlockImage":
                    if (IsLocked)
                    {
                        TextType ^= TextImageAttributeEnum.Locked;
                    }
                    update = true;
                    break;
                case "34.LockImage":
                case "Image.LockImage":
                    if (!IsLocked)
                    {
                        TextType |= TextImageAttributeEnum.Locked;
                    }
                    update = true;
                    break;
                case "Move.To.Front":
                    // Move.To.Front reports no update when the image is already in front.
                    if (!DrawBehind)
                    {
                        return update;
                    }
                    TextType ^= TextImageAttributeEnum.DrawBehind;
                    update = true;
                    break;
                case "Move.To.Back":
                    if (!DrawBehind)
                    {
                        TextType |= TextImageAttributeEnum.DrawBehind;
                        update = true;
                    }
                    break;
            }
            return update;
        }

        /// <summary>
        /// Set the type of image to Normal or Background or button (for the console background).
        /// A console button gets room for both its normal and pressed images.
        /// </summary>
        /// <param name="type">Type of image (normal, buttons base, button down)</param>
        public void SetImageType(ImageType type)
        {
            if (imageType != type)
            {
                imageType = type;
            }
            // A console button needs exactly two slots: 0 for normal and 1 for pressed. Resizing
            // from any other length clears what was held.
            if (imageType == ImageType.ConsoleButton)
            {
                if (images == null || images.Length != 2)
                {
                    SetImagesArrayLength(2);
                }
            }
        }

        /// <summary>
        /// Set the type of image to Normal or Background or button (for the console background) but and the console 
        /// type can be overridden!
        /// </summary>
        /// <param name="type">The image type flag</param>
        /// <param name="fileName">The image file name</param>
        public void SetImageType(ImageType type, string fileName)
        {
            imageType = type;
            FileName = fileName;
        }

        /// <summary>
        /// This is read from the original image primarily used in Reading images
        /// Set the primary image for the inserted image (the inserted image will be the same size as the bitmap that will be used when zoomed) 
        /// so images can be used in areas that are only small images. User can reduce the size to save memory.
        /// </summary>
        /// <param name="images">The image library</param>
        /// <param name="fileName">Full filename for the image</param>
        /// <param name="mcdfile">the mcd drawing file name where the image will be placed</param>
        /// <returns>true if the image was found</returns>
        public bool SetPrimaryImage(ImageList images, string fileName, string mcdfile)
        {
            return SetImage(images, fileName, mcdfile, true);
        }

        /// <summary>
        /// This will be the image used when the object is selected
        /// </summary>
        /// <param name="images">The image library</param>
        /// <param name="fileName">Full filename for the image</param>
        /// <returns>true if set</returns>
        public bool SetSecondaryImage(ImageList images, string fileName, string mcdfile)
        {
            // Loading the pressed image overwrites FileName through SetImage. The primary file
            // name is restored afterwards so the recorded name stays the normal image.
            string saveFileName = FileName; //The recorded name for button .up for both ups and downs
            imageType = ImageType.ConsoleButton; // this sets the other DGS tile up button down path which is saveFileName
            if (this.images == null || this.images.Length < 2)
                Array.Resize(ref this.images, 2);
            bool result = SetImage(images, fileName, mcdfile, false);
            FileName = saveFileName;  // the .up default without .downs
            return result;
        }

        protected bool SetImage(ImageList images, string fileName, string mcdfile, bool primary)
        {
            bool success = true;
            string filepath = Path.GetDirectoryName(fileName);
            string mcdpath = "";
            if (!String.IsNullOrEmpty(mcdfile))
            {
                mcdpath = Path.GetDirectoryName(mcdfile);
            }
            if (String.IsNullOrEmpty(mcdpath))
            {
                mcdpath = PgmSet.GetGeneralSettings.DataFiles;
            }
            // A file in the drawing's own folder is stored by its short name, so the drawing keeps
            // the reference if the folder is moved. The folder names are compared
            // case-insensitively.
            if (!String.IsNullOrEmpty(filepath) && !String.IsNullOrEmpty(mcdpath) && filepath.ToLower() == mcdpath.ToLower())
            {
                //short name
                FileName = Path.GetFileName(fileName);
            }
            else
            {
                FileName = fileName;
            }

            // id starts as the stored name. The search below replaces it with the path that was
            // actually tried, and the reload branch loads from that id.
            string id = FileName; //cache ignores non .up update images in console
            string key = FileName + ID.ToString(); // add id to the filename for uniqueness
            BitmapObject bitmob = images.GetImageObject(key);
            if (bitmob == null || (!bitmob.IsDrawable()))
            {
                try
                {
                    id = fileName;
                    // A name without a folder is searched in three places, in this order: the
                    // drawing folder, then the support folder, then the drawing folder again. A
                    // name with a folder is tried as given.
                    if (String.IsNullOrEmpty(filepath))
                    {
                        id = string.Format("{0}{1}{2}", mcdpath, Path.DirectorySeparatorChar, fileName); //Attempts crash on Unix due to directory ops
                    }
                    string cleanPath = Utility.GetCleanPath(id);
                    if (File.Exists(cleanPath))
                    {
                        bitmob = ImageTools.GetBitmapObject(cleanPath);
                    }
                    else
                    {
                        id = fileName;
                        if (String.IsNullOrEmpty(filepath))
                        {
                            id = string.Format("{0}{1}{2}", PgmSet.GetGeneralSettings.SupportPath, Path.DirectorySeparatorChar, fileName);
                        }
                        cleanPath = Utility.GetCleanPath(id);
                        if (File.Exists(cleanPath))
                        {
                            bitmob = ImageTools.GetBitmapObject(cleanPath);
                        }
                        else
                        {
                            if (File.Exists(string.Format("{0}{1}{2}", mcdpath, Path.DirectorySeparatorChar, fileName)))
                            {
                                id = string.Format("{0}{1}{2}", mcdpath, Path.DirectorySeparatorChar, fileName);
                                bitmob = ImageTools.GetBitmapObject(id);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    bitmob = null;
                }
            }

            //image not existing or able to be found
            if (bitmob == null)
            {
                success = false;
            }
            else if (!images.ContainsKey(key))
            {
                bool reload = true;
                RectangleF fltrect = new RectangleF();
                // A rotated image passes its rotated extents to the cache. An unrotated one passes
                // an empty rectangle.
                if (!SurveyMaths.iszero(Rotation))
                {
                    fltrect = GetExtentsRectangleF(bitmob.Width, bitmob.Height);
                }
                // The world rectangle is fitted to the loaded bitmap before caching. This runs
                // only when the key was not cached yet.
                SetWorldInsertAndRectangle(rectangleWorldSize.Width, rectangleWorldSize.Height, bitmob.Width, bitmob.Height, false, false);
                SetImageInList(images.SetImage(bitmob, key, bitmob.Key, ref reload, false, Rotation, fltrect), primary);
                // The source bitmap is released after being handed to the cache, so bitmob must
                // not be used again unless it is reloaded.
                if (bitmob != null) { bitmob.RemoveObject(); }
                if (!reload) // reload will indicate the weird code is being called relative to \..\path
                {
                    bitmob = ImageTools.GetBitmapObject(id);
                    SetImageInList(bitmob, primary);
                }
            }
            else
            {
                SetImageInList(bitmob, primary);
            }

            return success;
        }

        public void SetConsoleImageFilename(string fileName)
        {
            FileName = fileName;
        }

        public void SetConsoleImageOrAlias(DGSManagerBase DgsMgr, ImageList images, BitmapObject bitmap, bool primary, string fileName, bool useAlias)
        {
            if (primary == true)
            {
                SetConsoleImageFilename(fileName);
            }
            // While an alias is active, the given bitmap goes straight into its slot and the alias
            // lookup is skipped.
            if (!IsConsoleAliasInUse)  // check if current draw image obejct has an active alias.. Delphi side test - else should not change anything
            {
                BitmapObject aliasBitmap = null; // do not want it overloading later calls due to useAlias 
                if (useAlias)
                {
                    string key = bitmap.Key;
                    aliasBitmap = DgsMgr.GetBitmapData(key, true);
                }
                if (aliasBitmap == null)
                {
                    SetConsoleImage(images, bitmap, primary, fileName, useAlias, false);
                }
                else
                {
                    SetConsoleImage(images, aliasBitmap, primary, fileName, useAlias, true);
                }
            }
            else
            {
                SetImageInList((primary) ? 0 : 1, bitmap); // already in cache 
            }
        }

        public void SetConsoleImage(ImageList images, BitmapObject bitmap, bool primary, string fileName, bool useAlias, bool overwrite)
        {
            // With overwrite set, any cached entry under this file name is dropped first, so the
            // alias bitmap replaces it instead of the cached one being reused.
            if (overwrite)
            {
                if (images.ContainsKey(fileName))
                {
                    images.ClearImage(fileName);
                }
            }
            if (!images.ContainsKey(fileName)) // not cached
            {
                bool reload = true;
                SetImageInList(images.SetImage(bitmap, fileName, fileName, ref reload, useAlias), primary);
            }
            else
            {
                SetImageInList(images.GetCachedImage(fileName), primary);
            }
        }

        public void SetImageInList(BitmapObject bitmap, bool primary)
        {
            SetImageInList((primary == true) ? 0 : 1, bitmap);
        }
        
        /// <summary>
        /// load the image onto one of 2 image lists (normal mode or console mode)
        /// </summary>
        /// <param name="ix">The index depending on the state of the image (pressed or not pressed)</param>
        /// <param name="image">The image object</param>
        public void SetImageInList(int ix, BitmapObject image)
        {
            // An index beyond the array is ignored without error. For example, a pressed image
            // sent to a one-slot normal image is dropped.
            if (images != null && images.Length > ix)
            {
                images[ix] = image;
            }
        }
        
        /// <summary>
        /// sets the internals from the file name and the dimensions - used primarily for undo redo
        /// </summary>
        /// <returns>true if done</returns>
        public bool SetTextDetail()
        {
            SetImageKeyFilename(FileName);
            Justify = string.Format("{0}", rectangleWorldSize.Width);  // image wdht
            Height = rectangleWorldSize.Height; // image ht
            return true;
        }

        /// <summary>
        /// Used to set the control Key (bitmap) for an image. This is the value that would be found in Imagelist.
        /// </summary>
        /// <param name="controlKey">This value will have the __IMG__ suffix prefixed to it.</param>
        public void SetImageKeyFilename(string controlKey)
        {
            // A null or empty key leaves TheText as it is, so the image reference is never cleared
            // here.
            if (!string.IsNullOrEmpty(controlKey))
                TheText = "__IMG__" + controlKey.Trim();
        }

        /// <summary>
        /// Set the Rectangle for the image
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void SetRectangle(int x, int y, int width, int height)
        {
            // Scale to world size as Rectangle contains world properties.
            PointW p = dac.DcmMng.ScreenToWorld(x, y);
            double worldheight = dac.DcmMng.ScreenToWorldHeight(height);
            double worldwidth = dac.DcmMng.ScreenToWorldWidth(width);
            SetRectangle(p.e, p.n, worldwidth, worldheight);
        }

        /// <summary>
        /// This always scales the console image based (but rendered in pixels) to be drawn as a square, the size of the diameter
        /// for the console background base image only.
        /// </summary>
        /// <param name="diameter">World unit diameter</param>
        /// <param name="dcm">The console base calls insert a background file before anything else so the default console size is available</param>
        public void SetSquareImageScaleRectangle(double diameter, DrawControlManager dcm)
        {
            if (images == null || TheImage == null)
            {
                return;
            }
            double width = TheImage.Width;
            double height = width;
            if (!SurveyMaths.iszero(diameter))
            {
                width = dcm.WorldToScreenEast(diameter);
                height = width;
            }
            // The rectangle is centred in the console, which makes it a square of the diameter's
            // screen width. A zero diameter uses the bitmap width for both sides.
            InsertEast = dcm.ConsoleSize.Width / 2;
            InsertNorth = dcm.ConsoleSize.Height / 2;
            InsertEast -= width / 2;
            InsertNorth -= height / 2;
            SetRectangle(InsertEast, InsertNorth, width, height); // bitmap width rendered in screen pixels
            SetImageType(ImageType.ConsoleBackground);
        }

        /// <summary>
        /// A world scale based rectangle size - concern as seems to work in pixels.
        /// This is as opposed the the screen scaled based rectangle above.
        /// </summary>
        /// <param name="x">East</param>
        /// <param name="y">North</param>
        /// <param name="width">In world units</param>
        /// <param name="height">In world units</param>
        public void SetRectangle(double x, double y, double width, double height)
        {
            InsertEast = x;
            InsertNorth = y;
            // The world size is rounded to 5 decimals before it is narrowed to float. Height
            // mirrors the rectangle height.
            rectangleWorldSize.Width = (float)Math.Round(width, 5);
            rectangleWorldSize.Height = (float)Math.Round(height, 5);
            Height = rectangleWorldSize.Height;
        }

        public override void Align(DGSAlignment alignmentType)
        {
            if (images == null || TheImage == null || IsAligned)
            {
                return;
            }
            base.Align(alignmentType);
            double width = TheImage.Width;
            double height = TheImage.Height;
            if (!SurveyMaths.iszero(alignmentType.CurrentPoint.X) && !SurveyMaths.iszero(alignmentType.CurrentPoint.Y)
                && alignmentType.CurrentAlignment == DgsGridAlignment.CentreCentre)
            {
                PointI curClick = new PointI();
                curClick.X = (int)alignmentType.CurrentPoint.X;
                curClick.Y = (int)alignmentType.CurrentPoint.Y;
                if (PointInObject(curClick))
                {
                    double diff = alignmentType.CurrentPoint.X - width / 2;
                    // The image snaps to centre the click only when its left edge is already
                    // within a fifth of its width of the target.
                    if (Math.Abs(InsertEast - diff) <= width / 5)
                    {
                        InsertEast = alignmentType.CurrentPoint.X - width / 2;
                        InsertNorth = alignmentType.CurrentPoint.Y - height / 2;
                        SetRectangle(InsertEast, InsertNorth, width, height);
                    }
                }
            }
        }

        /// <summary>
        /// Method to resize the image. This is initially done when the image is read from a file off disk.
        /// </summary>
        /// <param name="fix">Whether or not to bother fixing wacky aspect rations weird images</param>
        /// <returns>The image dimensions when the image exceeds the pixel limit, otherwise null</returns>
        public string ResizeImage(bool fix)
        {
            ResizeImage(rectangleWorldSize.Width, rectangleWorldSize.Height, fix);

            if (IsImageAvailiable)
            {
                if (TheImage.Width > PixelLimitWidth || TheImage.Height > PixelLimitWidth)
                {
                    return string.Format("dims: {0} x {1}", TheImage.Width, TheImage.Height);
                }
            }
            return null;
        }

        /// <summary>
        /// Method to resize the image.
        /// </summary>
        /// <param name="fix">Whether or not to bother fixing wacky aspect rations</param>
        /// <param name="resetScale">Reset the size to the image size</param>
        public void ResizeImage(bool fix, bool resetScale)
        {
            ResizeImage(rectangleWorldSize.Width, rectangleWorldSize.Height, fix, resetScale);
        }

        /// <summary>
        /// Method to resize the image maintaining aspect ratio coordinates are in world units
        /// </summary>
        /// <param name="width">Width of rectangle in world units</param>
        /// <param name="height">Height of rectangle in world units</param>
        ///  <param name="fix">Force width to aspect ration</param>
        public void ResizeImage(double width, double height, bool fix)
        {
            ResizeImage(width, height, fix, false);
        }

        /// <summary>
        /// Method to resize the image maintaining aspect ratio coordinates are in world units
        /// </summary>
        /// <param name="width">Width of rectangle in world units</param>
        /// <param name="height">Height of rectangle in world units</param>
        ///  <param name="fix">Force width to aspect ration</param>
        /// <param name="resetScale">Reset the size to the image size</param>
        public void ResizeImage(double width, double height, bool fix, bool resetScale)
        {
            // Locked is refreshed from the stored attribute flags before the size is recomputed.
            Locked = ((TextType & TextImageAttributeEnum.Locked) == TextImageAttributeEnum.Locked);
            SetWorldInsertAndRectangle(width, height, 0, 0, fix, resetScale);
        }

        private void SetWorldInsertAndRectangle(double width, double height, double imageWidth, double imageHeight, bool fix, bool resetScale)
        {
            if (IsImageAvailiable)
            {
                imageWidth = TheImage.Width;
                imageHeight = TheImage.Height;
            }
            if (SurveyMaths.iszero(imageWidth) || SurveyMaths.iszero(imageHeight))
            {
                return;// no image or file abort this operation.
            }
            // A negative size is made positive on both axes, so a flipped drag still gives a valid
            // rectangle.
            if (width < 0 || height < 0)
            {
                width = Math.Abs(width);
                height = Math.Abs(height);
            }
            if (resetScale)
            {
                SetRectangle(InsertEast, InsertNorth, imageWidth, imageHeight);
            }
            else if (dac != null)
            {
                // Scale to world size as Rectangle contains world properties.
                using (GraphicsObject gc = dac.CreateGraphicsObject())
                {
                    // A zero size takes the image's pixel size as centimetres at the device DPI.
                    // For example, 300 px at 96 DPI gives 300/96*2.54 = 7.9375. The height also
                    // uses DpiX.
                    if (SurveyMaths.iszero(width))
                    {
                        width = imageWidth / gc.DpiX * 2.54;
                    }
                    if (SurveyMaths.iszero(height))
                    {
                        height = imageHeight / gc.DpiX * 2.54; // set current ht
                    }
                    double imageWWidth = imageWidth / gc.DpiX * 2.54;
                    double imageWHeight = imageHeight / gc.DpiX * 2.54;
                    double ratioWScale = 1.0 / (imageWWidth / width);
                    double ratioHScale = 1.0 / (imageWHeight / height);
                    // With fix set, both sides use the width scale, which keeps the bitmap's
                    // aspect. Without it, each side keeps its own requested size.
                    double widthScale = imageWWidth * ratioWScale;
                    double heightScale = imageWHeight * ratioWScale;
                    if (!fix)
                    {
                        heightScale = imageWHeight * ratioHScale;
                    }
                    SetRectangle(InsertEast, InsertNorth, widthScale, heightScale);
                }
            }
        }

        public override void Transform(MatrixManager matrix)
        {
            // A transformed image is always marked locked afterwards.
            TextType |= TextImageAttributeEnum.Locked;
            double deg = 0;
            double brg = 0;
            double width = rectangleWorldSize.Width;
            double height = rectangleWorldSize.Height;

            double x = InsertEast;
            double y = InsertNorth;
            matrix.TransformPointsAndShift(ref x, ref y);
            double rot = Rotation;
            double cx = x + width / 2;
            double cy = y + height / 2;
            if (!matrix.unityScale)
            {
                height *= matrix.tscale;
                width *= matrix.tscale;
            }
            // Image Moved like all objects and worked out geometric calc
            SurveyMaths.polar(cx - x, cy - y, ref brg, ref deg);
            double tbrg = brg + matrix.rotation;
            double dx = 0; // delta to move center
            double dy = 0;
            SurveyMaths.coord(tbrg, deg, ref dx, ref dy);

            if (!matrix.unityScale)
            {
                cx = x + dx * matrix.tscale;
                cy = y + dy * matrix.tscale;
            }
            else
            {
                cx = x + dx;
                cy = y + dy;
            }
            SurveyMaths.coord(brg, -deg, ref dx, ref dy);
            if (!matrix.unityScale)
            {
                x = cx + dx * matrix.tscale;
                y = cy + dy * matrix.tscale;
            }
            else
            {
                x = cx + dx;
                y = cy + dy;
            }

            // The new rotation adds the matrix rotation, normalised through degrees. ResizeImage
            // then keeps the width and fixes the height to the image aspect.
            SetBaseData(dac, x, y,
                height, SurveyMaths.degrees(matrix.rotation + rot));
            ResizeImage(width, height, true);
        }

        public override int HandleCount
        {
            get { return 8; }
        }

        public override PointD GetHandleD(int handleNumber)
        {
            //Return the requested handle - but only requird for rotation not needed
            //Probably needed for the anchor point but not implementing that for images.
            PointI p = GetScreenHandle(handleNumber);
            return dac.DcmMng.ScreenToWorldD(p);
        }

        public override PointI GetScreenHandle(int handleNumber)
        {
            return GetScreenHandle(handleNumber, false);
        }

        public override PointI GetScreenHandle(int handleNumber, bool bitmap)
        {
            RectangleF r = GeometryTools.GetImageDrawRectangleF(dac.DcmMng, InsertEast, InsertNorth, (double)rectangleWorldSize.Width, (double)rectangleWorldSize.Height, bitmap);
            JaltaRa.PointF p = GeometryTools.GetRectangleHandleF(handleNumber, r, Rotation);
            return new PointI((int)p.X, (int)p.Y);
        }

        private RectangleF GetExtentsRectangleF(float width, float height)
        {
            RectangleF r = new RectangleF(0, 0, width, height);
            return GeometryTools.GetExtentsRectangleF(r, Rotation);
        }

        public override int HitTest(DrawControlManager dcmMng)
        {
            // Only a plain DrawImage console image is hit-tested against its world rectangle
            // truncated to integers. It returns 0 on a hit and -1 otherwise. Subclasses and normal
            // images use the base test.
            if (GetType() == typeof(DrawImage) && IsConsoleImage)
            {
                Base.Drawing.Rectangle rectTest = new Base.Drawing.Rectangle((int)InsertEast, (int)InsertNorth, (int)rectangleWorldSize.Width, (int)rectangleWorldSize.Height);
                if (rectTest.Contains(dcmMng.Touch.ScreenPoint.X, dcmMng.Touch.ScreenPoint.Y))
                {
                    return 0;
                }
            }
            else
            {
                return base.HitTest(dcmMng);
            }
            return -1;
        }

        protected override bool PointInObject(PointI point)
        {
            RectangleF rec =  GeometryTools.GetImageDrawRectangleF(dac.DcmMng, InsertEast, InsertNorth, rectangleWorldSize.Width, rectangleWorldSize.Height, true);
            if (SurveyMaths.isequal(Rotation, 0))
            {
                return rec.Contains(point.X, point.Y);
            }
            else // need to check inflated rect for rotation double negation
            {
                double f1x = rec.X + (rec.Width / 2);
                double f1y = rec.Y + (rec.Height / 2);
                double dx = 0;
                double dy = 0;
                double deg = 0;
                double brg = 0;
                // The point is rotated about the rectangle centre by the image rotation, then
                // tested against the unrotated rectangle. The Y values are negated because screen
                // Y grows downward.
                SurveyMaths.polar(f1x - point.X, -1 * (f1y - point.Y), ref deg, ref brg);
                SurveyMaths.coord(deg + Rotation, brg, ref dx, ref dy);
                return rec.Contains((int)(f1x - (int)dx), (int)(f1y - dy * -1));
            }
        }

        public override Base.Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                // Handles are numbered clockwise from the top-left, 1 to 8. Opposite handles share
                // a resize cursor.
                case 1: return Base.Platform.GetCursor(CursorType.SizeNW);
                case 2: return Base.Platform.GetCursor(CursorType.SizeN);
                case 3: return Base.Platform.GetCursor(CursorType.SizeNE);
                case 4: return Base.Platform.GetCursor(CursorType.SizeE);
                case 5: return Base.Platform.GetCursor(CursorType.SizeNW);
                case 6: return Base.Platform.GetCursor(CursorType.SizeN);
                case 7: return Base.Platform.GetCursor(CursorType.SizeNE);
                case 8: return Base.Platform.GetCursor(CursorType.SizeE);
            }
            return Base.Platform.GetCursor(CursorType.Default);
        }

        public override void MoveHandleTo(PointD pointd, int handleNumber)
        {
            PointI p = dac.DcmMng.WorldToBitmap(pointd.X, pointd.Y); // was ScreenToWorld but problem when zoomed
            RectangleF r = GeometryTools.GetImageDrawRectangleF(dac.DcmMng, InsertEast, InsertNorth, (double)rectangleWorldSize.Width, (double)rectangleWorldSize.Height, false);
            // Handles move the screen edges of the rectangle. SetRectangle then takes x0 and the
            // bottom edge y1 as the insert point, and the absolute spans as the size.
            int x0 = (int)Math.Round(r.Left, 0), x1 = (int)Math.Round(r.Right, 0);
            int y0 = (int)Math.Round(r.Top, 0), y1 = (int)Math.Round(r.Bottom, 0);

            switch (handleNumber)
            {
                case 1:
                    x0 = p.X;
                    y0 = p.Y;
                    break;
                case 2:
                    y0 = p.Y;
                    break;
                case 3:
                    x1 = p.X;
                    y0 = p.Y;
                    break;
                case 4:
                    x1 = p.X;
                    break;
                case 5:
                    x1 = p.X;
                    y1 = p.Y;
                    break;
                case 6:
                    y1 = p.Y;
                    break;
                case 7:
                    x0 = p.X;
                    y1 = p.Y;
                    break;
                case 8:
                    x0 = p.X;
                    break;
            }

            Dirty = true;
            SetRectangle(x0, y1, Math.Abs(x1 - x0), Math.Abs(y1 - y0));
            // The text detail is rebuilt after the move so that Justify and Height record the new
            // world size.
            SetTextDetail();
        }

        public override void Move(double deltaX, double deltaY)
        {
            InsertEast += deltaX;
            InsertNorth += deltaY;
            Dirty = true;
        }

        public void Mirror(PointD from, PointD to)
        {
            double width = rectangleWorldSize.Width;
            double height = rectangleWorldSize.Height;
            // The mirror uses the centre, so the image keeps its size. It is not flipped or
            // rotated.
            double x = InsertEast + width / 2;
            double y = InsertNorth + height / 2;
            PointD center = new PointD(x, y);
            center.Mirror(from, to);
            InsertEast = center.X - width / 2;
            InsertNorth = center.Y - height / 2;
            Dirty = true;
        }

        public override void CopyTo(Entity entityin)
        {
            // SetTextDetail runs first so the copied text carries the current width and file key.
            SetTextDetail();
            base.CopyTo(entityin);
            if (entityin.GetType() == typeof(DrawImage))
            {
                ((DrawImage)entityin).images = (images == null) ? null : (BitmapObject[])images.Clone();
            }
        }

        public override Entity Clone()
        {
            DrawImage newEnt = new DrawImage();
            // The images are set before CopyTo, but CopyTo gives the clone its own copy of the
            // array, holding the same bitmaps.
            newEnt.images = (images);
            CopyTo(newEnt);
            return newEnt;
        }

        /// <summary>
        /// dump dubug details only
        /// </summary>
        public override void Dump()
        {
            base.Dump();
        }
    }
}

/*
 * Places a raster image either in the world drawing or on a console layer as a button or
 * background, and handles drawing, hit testing, resizing and transforming it. The images array
 * holds the bitmaps: slot 0 is the normal image and slot 1 the pressed image for console buttons,
 * while for plain images SelectImage picks among the slots by on-screen width. SetImage and
 * SetConsoleImage find or load a bitmap, share it through an ImageList, and size the world
 * rectangle from its pixel size. SetTextDetail writes the file key, width and height back into
 * TheText, Justify and Height, which is the form the FieldNote constructor reads. Draw refreshes
 * ScreenLocation, ScreenWidth and ScreenHeight through SetScreenDimensions, and the unrotated
 * console path reuses those cached values, so SetScreenDimensions must have run before that path
 * can place the image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using JaltaRa;
using File_MCD;
using System.IO;
using System.Runtime.InteropServices;

namespace DrawTools
{
    [ComVisible(false)]
    public class DrawImage : DrawTextBase
    {
        public static int LargeImageWidth = 900;
        /// <summary>
        /// Pixel size in either dimension above which ResizeImage(bool) returns a message instead
        /// of null; a 4000 x 3000 image gives "dims: 4000 x 3000".
        /// </summary>
        public static int PixelLimitWidth = 3500;

        #region Fields
        /// <summary>
        /// Bitmap slots. Index 0 is the normal image and index 1 the pressed image of a console
        /// button; for plain images the slots are size variants chosen by SelectImage. Entries are
        /// often the same objects an ImageList holds, so ClearImages only drops the references
        /// while DestroyImages also calls RemoveObject on each bitmap.
        /// </summary>
        private Base.Images.BitmapObject[] images = null;
        private ImageType imageType = ImageType.ConsoleBackground;

        public string FileName;
        /// <summary>
        /// When non-empty, ConsoleAliasFileKey returns this instead of the key derived from
        /// TheText, and SetConsoleImageOrAlias puts bitmaps straight into the slots without going
        /// through an ImageList.
        /// </summary>
        public string DGSAliasFileName;
        /// <summary>
        /// Screen size from the last SetScreenDimensions call; the unrotated console branch of Draw
        /// places the image with these and ScreenLocation instead of recomputing them.
        /// </summary>
        public float ScreenWidth;
        public float ScreenHeight;
        #endregion
        #region Properties
        public bool IsConsoleAliasInUse
        {
            get
            {
                // A non-empty alias name is the only thing that switches alias mode on.
                return !string.IsNullOrEmpty(DGSAliasFileName);
            }
        }

        public bool IsConsoleImage
        {
            get
            {
                // Both console types take the fast unrotated drawing path in Draw, skip the
                // tracker and use the plain rectangle test in HitTest.
                return this.imageType == ImageType.ConsoleButton ||
                    this.imageType == ImageType.ConsoleBackground;
            }
        }

        public string ConsoleFileKey
        {
            get
            {
                // TheText holds "__IMG__" followed by the file name, as written by
                // SetImageKeyFilename. The prefix and extension are stripped, so
                // "__IMG__btn_ok.png" gives "btn_ok". Text no longer than the prefix gives null.
                if (!string.IsNullOrEmpty(this.TheText) && this.TextLength > "__IMG__".Length)
                {
                    string fileName = Path.GetFileNameWithoutExtension(this.TheText.Substring("__IMG__".Length));
                    return fileName;
                }

                return null;
            }
        }

        public string ConsoleAliasFileKey
        {
            get
            {
                if (this.IsConsoleAliasInUse)
                {
                    return this.DGSAliasFileName;
                }

                return this.ConsoleFileKey;
            }
        }

        public bool IsConsoleButton
        {
            get
            {
                return this.imageType == ImageType.ConsoleButton;
            }
        }

        public bool IsConsoleBackground
        {
            get
            {
                return this.imageType == ImageType.ConsoleBackground;
            }
        }

        public bool IsImageAvailiable
        {
            get
            {
                // Only slot 0 counts, so an object holding just a pressed image still reports no
                // image.
                return this.images != null && this.images[0] != null;
            }
        }

        public Base.Images.BitmapObject TheImage
        {
            get
            {
                return this.GetImage(0);
            }
        }

        public Base.Images.BitmapObject TheImagePressed
        {
            get
            {
                // A missing or empty pressed slot falls back to the normal image, so this is null
                // only when slot 0 is also empty.
                if (this.GetImage(1) == null)
                {
                    return this.GetImage(0);
                }

                return this.GetImage(1);
            }
        }

        /// <summary>
        /// Top-left corner of the last screen rectangle computed by SetScreenDimensions.
        /// </summary>
        public Base.Drawing.PointF ScreenLocation = new Base.Drawing.PointF(0, 0);

        #endregion
        public DrawImage()
        {
            // The one-slot array is needed before anything else, because SetImageInList ignores
            // any index past the array's end.
            this.SetImagesArrayLength(1);
            Rotation = 0;
            SetRectangle(0, 0, 1, 1);
            Locked = false;
        }
        public DrawImage(DrawAreaControl drawarea, double x, double y)
        {
            Locked = false;
            Settings(drawarea);
            this.SetImagesArrayLength(1);
            // The default size is square, a quarter of the drawing area's screen width converted
            // to world units: an 800-pixel-wide area gives 200 pixels for each side.
            int screenWidth = (int)drawarea.DcmMng.DrawingRectangle.Width / 4;
            double worldWidth = drawarea.DcmMng.ScreenToWorldWidth(screenWidth);
            // Height and rotation are passed as zero here; the square world size is set just
            // after.
            SetBaseData(drawarea, x, y, 0, 0);
            rectangleWorldSize.Width = (float)worldWidth;
            rectangleWorldSize.Height = (float)worldWidth;
        }
        public DrawImage(DrawAreaControl drawarea, FieldNote data)
        {
            Locked = false;
            Settings(drawarea);
            this.SetImagesArrayLength(1);
            this.Initialize();
            SetBaseData(drawarea, data.InsertPoint.X, data.InsertPoint.Y, data.Height, data.Rotation);
            Justify = data.Justify;
            Rotation = (float)data.Rotation;
            TheText = data.Text;
            rectangleWorldSize.Height = (float)data.Height;
            double width = 0;
            // Justify carries the width as text, as written by SetTextDetail. When it does not
            // parse, the image is made square using the note's height for both sides.
            if (double.TryParse(data.Justify, out width))
            {
                rectangleWorldSize.Width = (float)width;
            }
            else
            {
                rectangleWorldSize.Width = (float)data.Height;
            }
        }

        public DrawImage(DrawAreaControl drawarea, double x, double y, double width, double height, double rot)
        {
            Locked = false;
            Settings(drawarea);
            this.SetImagesArrayLength(1);
            SetBaseData(drawarea, x, y, height, rot);
            rectangleWorldSize.Width = (float)width;
            rectangleWorldSize.Height = (float)height;
            Rotation = (float)rot;
            if (IsMultiTouch)
            {
                this.Rotation = (float)rot;
            }
        }

        public DrawImage(DrawAreaControl parent, DrawImage data)
        {
            // Settings and the one-slot array come first, then CopyTo overwrites the fields from
            // data, including a fresh copy of its slot array that holds the same bitmaps.
            this.Settings(parent);
            this.SetImagesArrayLength(1);
            this.Initialize();
            data.CopyTo(this);
            // Invalidate also copies IsLocked into Locked, so the copy's lock state matches its
            // flags.
            Invalidate();
        }

        public override string ToString()
        {
            return base.ToString() + " " + this.TheText;
        }

        public override bool Final()
        {
            // An object still held by the cache reports failure and keeps its bitmaps, file name
            // and text untouched.
            if (this.HeldInCache)
            {
                return false;
            }

            // Bitmaps are released through DestroyImages before the array is cleared, since
            // SetImagesArrayLength(0) would only drop the references.
            this.DestroyImages();
            this.SetImagesArrayLength(0);
            this.FileName = null;
            this.TheText = null;
            this.Justify = null;
            return base.Final();
        }

        public override void Draw(Base.Drawing.GraphicsObject g, DrawControlManager dcm, int pen, bool BitmapNotScreen)
        {
            // Nothing is drawn while drawing is stopped or when neither image plotting nor console
            // drawing is active.
            if (dcm.StopDrawing || (!(dcm.PlotOrDrawImages || dcm.DrawConsoleNow)))
            {
                return;
            }

            if (!SurveyMaths.IsValidCoord(this.InsertEast, this.InsertNorth))
                return;

            object tattr = null;
            // Selected console backgrounds and objects carrying the Transparent flag draw with the
            // program's transparent attribute.
            bool transparent = (this.Selected && this.imageType == ImageType.ConsoleBackground) ||
                this.Transparent;
            // TheImagePressed is null only when both slots are empty, so a selected console image
            // with no bitmap also draws transparent.
            if (!transparent && this.Selected && this.IsConsoleImage && this.TheImagePressed == null)
            {
                transparent = true;
            }
            if (transparent)
            {
                tattr = dcm.PgmSet.TransparentAttribute.GetTransparentAttribute();
            }

            Base.Images.BitmapObject theImage = null;
            // Unrotated console images are drawn straight at the cached ScreenLocation,
            // ScreenWidth and ScreenHeight, except when the top console layer is drawn in a
            // rotated world and the object can rotate; that case falls through to the general path
            // so the world rotation is applied.
            if (this.IsConsoleImage && this.Rotation.iszero())
            {
                if (!dcm.DrawConsoleTopLayerNow || !g.IsDrawRotateWorld || !this.IsRotateable)
                {
                    try
                    {
                        // Width 0 is passed because SelectImage returns before its width search
                        // for console images.
                        theImage = SelectImage(0, dcm.PlotActive, dcm.DrawConsoleTopLayerNow);
                        if (theImage == null || dcm.StopDrawing)
                            return;
                        // Three corners in the order top-left, top-right, bottom-left, the form a
                        // three-point image placement uses; the whole bitmap is the source
                        // rectangle.
                        Base.Drawing.PointF[] ImagePointsF = new Base.Drawing.PointF[] {
                            new Base.Drawing.PointF(this.ScreenLocation.X, 
                                this.ScreenLocation.Y), 
                            new Base.Drawing.PointF(this.ScreenLocation.X + this.ScreenWidth, 
                                this.ScreenLocation.Y), 
                            new Base.Drawing.PointF(this.ScreenLocation.X, 
                                this.ScreenLocation.Y + this.ScreenHeight) };
                        DrawingToolsEx.DrawImagePartWorker(g, theImage, ImagePointsF,
                            new Base.Drawing.RectangleF(0, 0,
                                (float)theImage.Width, (float)theImage.Height), null);
                    }
                    catch { }
                    // Any exception in this branch ends the draw without drawing; the method
                    // returns whether or not the image was drawn.
                    return;
                }
            }

            // The general path recomputes and caches the screen rectangle on every call.
            Base.Drawing.RectangleF rectangle = this.SetScreenDimensions(dcm, BitmapNotScreen);
            if (images == null)
            {
                // Without a slot array only the outline is drawn with the given pen.
                DrawingToolsEx.DrawRectangle(g, pen, rectangle);
            }
            else
            {
                try
                {
                    theImage = this.SelectImage(rectangle.Width,
                        dcm.PlotActive, dcm.DrawConsoleTopLayerNow);
                    if ((theImage != null) && theImage.IsDrawable())
                    {
                        // A bitmap that is already rotated starts from 0 so its rotation is not
                        // applied twice; the view rotation, and in a rotated top layer the world
                        // rotation too, are then taken off and the result normalised by degrees().
                        float rot = (theImage.Rotated) ? 0 : Rotation;
                        if (!rot.issamebearing(0) || !dcm.Rotation.issamebearing(0))
                        {
                            rot = (float)(rot - dcm.Rotation).degrees();
                        }
                        if (dcm.DrawConsoleTopLayerNow && g.IsDrawRotateWorld && this.IsRotateable)
                        {
                            rot = (float)(rot - g.DrawRotateWorldDegrees).degrees();
                        }

                        Base.Drawing.PointF cp = new Base.Drawing.PointF(rectangle.X + rectangle.Width / 2,
                                rectangle.Y + rectangle.Height / 2);
                        // A non-finite angle, from a bad rotation value, is reset so the draw goes
                        // ahead unrotated.
                        if (float.IsInfinity(rot) || float.IsNaN(rot))
                        {
                            rot = 0.0f;
                        }
                        if (!rot.iszero())
                        {
                            // The graphics rotation set here around the rectangle centre is undone
                            // by DrawRotateFinal after the image is drawn, on the same non-zero
                            // condition.
                            DrawingToolsEx.DrawRotateInitial(g, rot, cp);
                            if (dcm.PlotActive)
                            {
                                if (theImage.Rotated)
                                {
                                    // When plotting a pre-rotated bitmap the rectangle is widened
                                    // to the extents of the rotated frame, so the bitmap's
                                    // enlarged canvas fits.
                                    rectangle = GeometryTools.GetExtentsRectangleF(rectangle, Rotation);
                                }
                            }
                        }
                        else if (theImage.Rotated)
                        {

                            // With no remaining rotation a pre-rotated bitmap still has an
                            // enlarged canvas; on screen its extents come from the zero-origin
                            // GetExtentsRectangleF, while a plot expands the actual rectangle.
                            if (!dcm.PlotActive)
                            {
                                rectangle = GetExtentsRectangleF();
                            }
                            else
                            {
                                rectangle = GeometryTools.GetExtentsRectangleF(rectangle, Rotation);
                            }
                        }

                        Base.Drawing.PointF[] ScreenCornersF = dcm.GetScreenRectanglePointsF();
                        Base.Drawing.RectangleF screen = dcm.GetScreenRectangleF(1);
                        // Screen pixels per image pixel, raised to 1 when the image is larger than
                        // its rectangle: a 1800-pixel rectangle showing a 900-pixel image gives 2,
                        // a 450-pixel one gives 1.
                        float widthRatio = rectangle.Width / theImage.Width;
                        if (widthRatio < 1)
                        {
                            widthRatio = 1;
                        }
                        else if (widthRatio > 10)
                        {
                            widthRatio = 5;
                        }

                        DrawingToolsEx.DrawImageWorker(g, theImage, rectangle, tattr,
                            ScreenCornersF, screen, widthRatio, rot, cp, 
                            dcm.PlotActive, dcm.DrawConsoleNow || this.IsConsoleImage);

                        if (!rot.iszero())
                        {
                            DrawingToolsEx.DrawRotateFinal(g);
                        }
                    }
                }
                catch (OutOfMemoryException oe)
                {
                    // Out-of-memory is rethrown as a general exception naming the file, so the
                    // caller can tell which image failed.
                    throw new Exception("Draw Image" + this.GetCleanFileName() + " Error: " + oe.Message);
                }
            }
        }

        /// <summary>
        /// Chooses the bitmap to draw. Console images always use slot 0, or the pressed slot when
        /// the top layer is drawn and the object is selected. For other images imageIndex counts
        /// the leading slots at least as wide as the requested width: for widths 2000, 1000, 500
        /// and a request of 800 the count is 2 and slot 2 is used; a request of 100 runs past the
        /// end and the last slot is used. Plotting steps back two slots, and anything at or below 0
        /// uses slot 0.
        /// </summary>
        private Base.Images.BitmapObject SelectImage(float width, bool plot, bool topLayerOnly)
        {
            if (!this.IsImageAvailiable)
            {
                return null;
            }

            if (this.IsConsoleImage)
            {
                if (!topLayerOnly)
                {
                    return this.TheImage;
                }
                else
                {
                    if (!this.Selected)
                    {
                        return this.TheImage;
                    }

                    return this.TheImagePressed;
                }
            }

            int imageIndex = 0;
            foreach (Base.Images.BitmapObject image in this.images)
            {
                // The loop reads Width from each slot in turn, so the slots it reaches must hold
                // bitmaps.
                if (image.Width < width) { break; }
                imageIndex++;
            }
            if (plot)
            {
                imageIndex -= 2;
                if (imageIndex > 0)
                    return this.images[imageIndex];
                return this.images[0];
            }
            if (imageIndex < this.images.Length)
                return this.images[imageIndex];
            else
                return this.images[this.images.Length - 1];
        }

        public Base.Drawing.RectangleF SetScreenDimensions(DrawControlManager dcm, bool BitmapNotScreen)
        {
            // Converts the insert point and world size to a screen or bitmap rectangle; console
            // images and console drawing ask for the console form of the conversion.
            Base.Drawing.RectangleF rectangle = GeometryTools.GetImageDrawRectangleF(dcm,
                     this.InsertEast, this.InsertNorth, (double)rectangleWorldSize.Width, (double)rectangleWorldSize.Height,
                     BitmapNotScreen, this.IsConsoleImage || dcm.DrawConsoleNow);
            // A NaN position, from a conversion that failed, falls back to the world size at the
            // origin so the cached screen values stay finite.
            if (double.IsNaN(rectangle.X))
            {
                rectangle = new Base.Drawing.RectangleF(0, 0, rectangleWorldSize.Width, rectangleWorldSize.Height);
            }
            // These cached values feed the unrotated console branch of Draw.
            this.ScreenLocation.Copy(rectangle.X, rectangle.Y);
            this.ScreenWidth = rectangle.Width;
            this.ScreenHeight = rectangle.Height;
            return rectangle;
        }

        public override void DrawTracker(Base.Drawing.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
        {
            // Console images show no selection tracker.
            if (this.IsConsoleImage)
            {
                return;
            }

            base.DrawTracker(g, dcm, BitmapNotScreen);
        }

        private Base.Images.BitmapObject GetImage(int ix)
        {
            // Out-of-range indexes and a null array both give null, so callers can ask for the
            // pressed slot of a one-slot array.
            if (this.images != null && this.images.Length > ix)
            {
                return this.images[ix];
            }
            return null;
        }

        /// <summary>
        /// Drops the references and the array without releasing the bitmaps, which may still be
        /// held by an ImageList; SetImagesArrayLength must run again before slots can be filled.
        /// </summary>
        public void ClearImages()
        {
            if (this.images != null)
            {
                for (int index = 0; index < this.images.Length; index++)
                {
                    this.images[index] = null;
                }
            }
            this.images = null;
        }

        /// <summary>
        /// Releases each bitmap through RemoveObject before dropping it; meant for bitmaps this
        /// object owns, as in Final.
        /// </summary>
        public void DestroyImages()
        {
            if (this.images != null)
            {
                for (int index = 0; index < this.images.Length; index++)
                {
                    if (this.images[index] != null)
                    {
                        this.images[index].RemoveObject();
                        this.images[index] = null;
                    }
                }
            }
            this.images = null;
        }

        public double GetHeight()
        {
            return rectangleWorldSize.Height;
        }

        public double GetWidth()
        {
            return rectangleWorldSize.Width;
        }

        public ImageType GetImageType()
        {
            return this.imageType;
        }

        /// <summary>
        /// Compares the image and rectangle aspect ratios in hundredths using integer division:
        /// 1600 x 900 gives 1600000 / 900 = 1777, then 177; a 16 x 10 rectangle gives 160. A
        /// difference above 5, here 17, counts as distorted. Without an image the answer is false.
        /// </summary>
        public bool IsDistorted()
        {
            if (this.images == null || this.TheImage == null) { return false; }

            int orgRatio = Math.Abs(this.TheImage.Width * 1000
                / this.TheImage.Height / 10);
            int curRatio = Math.Abs((int)(this.rectangleWorldSize.Width * 1000
                / this.rectangleWorldSize.Height) / 10);
            return Math.Abs(orgRatio - curRatio) > 5;
        }

        /// <summary>
        /// True when the image and rectangle aspect ratios differ by 0.001 or more. A zero height
        /// leaves that ratio at 0, so with no image any rectangle with a non-zero height counts as
        /// stretched.
        /// </summary>
        public bool IsStretched()
        {
            bool stretched = false;

            double[] dimensions = new double[4];
            if (this.IsImageAvailiable)
            {
                dimensions[0] = this.TheImage.Width;
                dimensions[1] = this.TheImage.Height;
            }
            dimensions[2] = this.rectangleWorldSize.Width;
            dimensions[3] = this.rectangleWorldSize.Height;

            double imageAspectRatio = 0;
            double drawAspectRatio = 0;
            if (dimensions[1] > 0)
            {
                imageAspectRatio = dimensions[0] / dimensions[1];
            }
            if (dimensions[3] > 0)
            {
                drawAspectRatio = dimensions[2] / dimensions[3];
            }

            if (Math.Abs(imageAspectRatio - drawAspectRatio) < 0.001)
            {
                stretched = false;
            }
            else
            {
                stretched = true;
            }
            return stretched;
        }

        /// <summary>
        /// Name without directory from FileName, else from TheText; the literal text "null" is
        /// returned when both are empty, so error messages always have a name.
        /// </summary>
        public string GetCleanFileName()
        {
            if (!string.IsNullOrEmpty(this.FileName))
            {
                return Path.GetFileName(this.FileName);
            }

            if (!string.IsNullOrEmpty(this.TheText))
            {
                return Path.GetFileName(this.TheText);
            }

            return "null";
        }

        public string GetWidthString()
        {
            return string.Format("{0}", this.rectangleWorldSize.Width);
        }

        public override void SetLocation(PointI point, PointD scale)
        {
            // The point is scaled into world units and passed to SetBaseData without the draw
            // area.
            this.SetBaseData(point.X * scale.X, point.Y * scale.Y);
        }

        public void ToggleImages()
        {
            // Swaps the normal and pressed bitmaps; arrays with a single slot are left as they
            // are.
            if (images.Length > 1)
            {
                Base.Images.BitmapObject temp = this.images[0];
                this.images[0] = this.images[1];
                this.images[1] = temp;
            }
        }

        public override void Invalidate()
        {
            Locked = IsLocked;
            base.Invalidate();
        }

        /// <summary>
        /// Reallocates only when the requested length differs from the current one, or when there
        /// is no array and the size is positive; the same length keeps the existing bitmaps. On
        /// reallocation every old slot is cleared first and none is copied, and size 0 leaves the
        /// array null.
        /// </summary>
        public void SetImagesArrayLength(int size)
        {
            bool populateImageArray = false;
            if (this.images != null && size != this.images.Length)
            {
                populateImageArray = true;
            }
            else if (this.images == null && size > 0)
            {
                populateImageArray = true;
            }

            if (populateImageArray && this.images != null)
            {
                for (int index = 0; index < this.images.Length; index++)
                {
                    this.images[index] = null;
                }
            }

            if (populateImageArray)
            {
                if (size == 0)
                {
                    this.images = null;
                }
                else
                {
                    this.images = new Base.Images.BitmapObject[size];
                }
            }
        }

        public void ClearImages(Base.Images.ImageList imageLib)
        {
            // Uses the file name derived from TheText as the prefix for the cache clear.
            this.ClearImages(imageLib, File_MCD.MCDtools.GetImageFileName(this.TheText));
        }

        public void ClearImages(Base.Images.ImageList imageLib, string fileName)
        {
            // SetImage builds cache keys as the file name followed by the object ID, so a prefix
            // clear removes the entries for that file whatever ID they were stored under.
            imageLib.ClearByPrefix(fileName);
            this.ClearImages();
            // The cleared object is left with one empty slot, ready for SetPrimaryImage.
            this.SetImagesArrayLength(1);
        }

        public override bool UpdateInPlace(DrawAreaControl drawArea, string func)
        {
            bool modified = false;

            // Applies a named command to the attribute flags in TextType and reports whether the
            // object changed. XOR is used only after checking the flag is set, so it always clears
            // it. Unknown command names leave the object unchanged and return false.
            switch (func)
            {
                case "Move.To.Back":
                    {
                        if (!this.DrawBehind)
                        {
                            this.TextType = this.TextType | MC_Constants.TextImageAttributeEnum.DrawBehind;
                            modified = true;
                        }
                    }
                    break;

                case "Move.To.Front":
                    {
                        if (this.DrawBehind)
                        {
                            this.TextType = this.TextType ^ MC_Constants.TextImageAttributeEnum.DrawBehind;
                            modified = true;
                        }
                    }
                    break;

                case "Image.ToggleTransparent":
                case "25.ToggleTransparent":
                    {
                        if (this.Transparent)
                        {
                            this.TextType = this.TextType ^ MC_Constants.TextImageAttributeEnum.Transparent;
                        }
                        else
                        {
                            this.TextType = this.TextType | MC_Constants.TextImageAttributeEnum.Transparent;
                        }
                        // The toggle always changes the flag, so it always reports a change.
                        modified = true;
                    }
                    break;

                case "Image.ResetImage":
                case "30.ResetImage":
                case "Image.ResetScale":
                case "32.ResetScale":
                    {
                        // A reset unlocks the image, removes rotation, drops its cache entries and
                        // reloads the file found from TheText relative to the document's file.
                        if (this.IsLocked)
                        {
                            this.TextType = this.TextType ^ MC_Constants.TextImageAttributeEnum.Locked;
                        }
                        this.Rotation = 0;
                        this.ClearImages(drawArea.GetApp().Images.Items());
                        this.SetImagesArrayLength(1);
                        string fileName = File_MCD.MCDtools.GetImageFileName(this.TheText);
                        this.SetPrimaryImage(drawArea.GetApp().Images.Items(), fileName, drawArea.DocMng.FileName);
                        // Commands containing "Scale" set the world size to the image's pixel
                        // size; the other resets keep the current width and derive the height from
                        // the image's aspect ratio.
                        if (func.Contains("Scale"))
                        {
                            this.ResizeImage(false, true);
                        }
                        else
                        {
                            this.ResizeImage(true);
                        }
                        modified = true;
                    }
                    break;

                case "Image.UnlockImage":
                case "34.UnlockImage":
                    {
                        if (this.IsLocked)
                        {
                            this.TextType = this.TextType ^ MC_Constants.TextImageAttributeEnum.Locked;
                        }
                        // Lock and unlock report a change even when the flag was already in the
                        // wanted state.
                        modified = true;
                    }
                    break;

                case "Image.LockImage":
                case "34.LockImage":
                    {
                        if (!this.IsLocked)
                        {
                            this.TextType = this.TextType | MC_Constants.TextImageAttributeEnum.Locked;
                        }
                        modified = true;
                    }
                    break;
            }
            return modified;
        }

        public void SetImageType(ImageType type)
        {
            if (this.imageType != type)
            {
                this.imageType = type;
            }

            // A console button needs two slots, normal and pressed; any other length is
            // reallocated, which clears the slots already set.
            if (this.imageType == ImageType.ConsoleButton)
            {
                //2 images: non pressed, pressed
                if ((this.images == null) || (this.images.Length != 2))
                {
                    this.SetImagesArrayLength(2);
                }
            }
        }

        /// <summary>
        /// Sets the type and file name only, without resizing the slot array as the single-argument
        /// overload does for buttons.
        /// </summary>
        public void SetImageType(ImageType type, string fileName)
        {
            this.imageType = type;
            this.FileName = fileName;
        }

        public bool SetPrimaryImage(Base.Images.ImageList images, string fileName, string mcdfile)
        {
            return this.SetImage(images, fileName, mcdfile, true);
        }

        public bool SetSecondaryImage(Base.Images.ImageList images, string fileName, string mcdfile)
        {
            // SetImage overwrites FileName, so it is saved here and restored after loading,
            // keeping the primary file as the object's name.
            string org = this.FileName;
            this.imageType = ImageType.ConsoleButton;
            if (this.images == null || this.images.Length < 2)
            {
                // Array.Resize keeps slot 0 and adds an empty slot 1, unlike SetImagesArrayLength,
                // which would clear both.
                Array.Resize(ref this.images, 2);
            }
            bool b = this.SetImage(images, fileName, mcdfile, false);
            this.FileName = org;
            return b;
        }

        /// <summary>
        /// Finds or loads the bitmap for fileName and puts it in slot 0 or 1. FileName is stored
        /// without directory when the file sits in the document's directory, compared
        /// case-insensitively, so the cache key is FileName plus the object ID. Returns false when
        /// no file could be loaded.
        /// </summary>
        protected bool SetImage(Base.Images.ImageList images, string fileName,
            string mcdfile, bool primary)
        {
            bool result = true;

            string fpath = Path.GetDirectoryName(fileName);
            string mcdpath = "";
            if (!string.IsNullOrEmpty(mcdfile))
            {
                mcdpath = Path.GetDirectoryName(mcdfile);
            }
            // Without a document path the program's data-files setting is the base directory.
            if (string.IsNullOrEmpty(mcdpath))
            {
                mcdpath = PgmSet.GetGeneralSettings.DataFiles;
            }

            if (!string.IsNullOrEmpty(fpath) && !string.IsNullOrEmpty(mcdpath)
                && fpath.ToLower() == mcdpath.ToLower())
            {
                this.FileName = Path.GetFileName(fileName);
            }
            else
            {
                this.FileName = fileName;
            }

            string testFileName = this.FileName;
            string key = this.FileName + this.ID.ToString();
            // A cached bitmap that is still drawable is used as it is; otherwise the file is
            // searched for.
            Base.Images.BitmapObject image = images.GetImageObject(key);
            if ((image == null) || !image.IsDrawable())
            {
                try
                {
                    testFileName = fileName;
                    // Search order: the given path, or the base directory for a bare name; then
                    // the given path, or the support path for a bare name; then the base directory
                    // joined to the name without path cleaning. With a directory in fileName the
                    // first two tests look at the same file.
                    if (string.IsNullOrEmpty(fpath))
                    {
                        testFileName = mcdpath +
                            Path.DirectorySeparatorChar + fileName;
                    }

                    string tt = Utility.GetCleanPath(testFileName);
                    if (File.Exists(tt))
                    {
                        image = Base.ImageTools.GetBitmapObject(tt);
                    }
                    else
                    {
                        testFileName = fileName;
                        if (string.IsNullOrEmpty(fpath))
                        {
                            testFileName = this.PgmSet.GetGeneralSettings.SupportPath +
                                Path.DirectorySeparatorChar + fileName;
                        }

                        tt = Utility.GetCleanPath(testFileName);
                        if (File.Exists(tt))
                        {
                            image = Base.ImageTools.GetBitmapObject(tt);
                        }
                        else if (File.Exists(mcdpath + Path.DirectorySeparatorChar + fileName))
                        {
                            testFileName = mcdpath + Path.DirectorySeparatorChar + fileName;
                            image = Base.ImageTools.GetBitmapObject(
                                testFileName);
                        }
                    }
                }
                catch (Exception fe)
                {
                    // A load failure is only written to the console and turns into a false result.
                    Console.WriteLine(fe.Message);
                    image = null;
                }
            }

            if (image == null)
            {
                result = false;
            }
            else
            {
                // A bitmap not yet cached is stored under the key. Before that the world rectangle
                // is sized from its pixel size when no image is held yet, and the rotated extents
                // are computed for a non-zero rotation.
                if (!images.ContainsKey(key))
                {
                    bool doimageindisk = true;
                    Base.Drawing.RectangleF rrdata = new Base.Drawing.RectangleF();
                    if (!this.Rotation.iszero())
                    {
                        rrdata = GetExtentsRectangleF(image.Width, image.Height);
                    }
                    this.SetWorldInsertAndRectangle(rectangleWorldSize.Width,
                                    rectangleWorldSize.Height, image.Width, image.Height,
                                    false, false);
                    this.SetImageInList(images.SetImage(image, key, image.Key,
                        ref doimageindisk, false, Rotation, rrdata), primary);
                    if (image != null)
                    {
                        // The freshly loaded bitmap is released once the list has taken it; the
                        // slot keeps the object SetImage returned.
                        image.RemoveObject(); ;
                    }
                    // When the list clears doimageindisk, the file is loaded again and that new
                    // bitmap goes into the slot directly.
                    if (!doimageindisk)
                    {
                        image = Base.ImageTools.GetBitmapObject(testFileName);
                        this.SetImageInList(image, primary);
                    }
                }
                else
                {
                    this.SetImageInList(image, primary);
                }
            }
            return result;

        }

        public void SetConsoleImageFilename(string fileName)
        {
            this.FileName = fileName;
        }

        /// <summary>
        /// Sets a console bitmap into the normal or pressed slot; only the primary call updates
        /// FileName.
        /// </summary>
        public void SetConsoleImageOrAlias(DGSManagerBase DgsMgr, Base.Images.ImageList images,
            Base.Images.BitmapObject bitmap, bool primary, string fileName, bool useAlias)
        {
            if (primary)
            {
                this.SetConsoleImageFilename(fileName);
            }

            // In alias mode the given bitmap is put in the slot as it is and no ImageList entry is
            // made.
            if (this.IsConsoleAliasInUse)
            {
                //keep loaded image
                this.SetImageInList(primary ? 0 : 1, bitmap);
            }
            else
            {
                Base.Images.BitmapObject screenbitmap = null;
                if (useAlias)
                {
                    // With useAlias the DGS manager is asked for its own bitmap under the same
                    // key; if it has one, that bitmap replaces any entry already cached under
                    // fileName.
                    screenbitmap = DgsMgr.GetBitmapData(bitmap.Key, true);
                }

                this.SetConsoleImage(images, screenbitmap == null ? bitmap : screenbitmap,
                    primary, fileName, useAlias, screenbitmap != null);
            }
        }

        /// <summary>
        /// Caches the bitmap under fileName and fills the slot from the cache. With overwrite the
        /// old entry is removed first; without it an existing entry wins and the given bitmap is
        /// not used.
        /// </summary>
        public void SetConsoleImage(Base.Images.ImageList images,
            Base.Images.BitmapObject bitmap, bool primary, string fileName,
            bool useAlias, bool overwrite)
        {
            if (overwrite && images.ContainsKey(fileName))
            {
                images.ClearImage(fileName);
            }
            if (!images.ContainsKey(fileName))
            {
                bool doimageindisk = true;
                Base.Images.BitmapObject theBitmap = images.SetImage(
                    bitmap, fileName, fileName, ref doimageindisk, useAlias);
                this.SetImageInList(theBitmap, primary);
            }
            else
            {
                Base.Images.BitmapObject theBitmap = images.GetCachedImage(fileName);
                this.SetImageInList(theBitmap, primary);
            }
        }

        public void SetImageInList(Base.Images.BitmapObject bitmap, bool primary)
        {
            this.SetImageInList(primary ? 0 : 1, bitmap);
        }

        /// <summary>
        /// An index past the end of the array is ignored, so a pressed image is dropped unless the
        /// array already has two slots.
        /// </summary>
        public void SetImageInList(int ix, Base.Images.BitmapObject image)
        {
            if (this.images != null && this.images.Length > ix)
            {
                this.images[ix] = image;
            }
        }

        /// <summary>
        /// Stores the file key in TheText, the width as text in Justify and the height in Height,
        /// the fields the FieldNote constructor reads back. Always returns true.
        /// </summary>
        public bool SetTextDetail()
        {
            this.SetImageKeyFilename(this.FileName);
            this.Justify = string.Format("{0}", rectangleWorldSize.Width);
            this.Height = rectangleWorldSize.Height;
            return true;
        }

        public void SetImageKeyFilename(string controlKey)
        {
            // An empty key leaves TheText as it is.
            if (!string.IsNullOrEmpty(controlKey))
            {
                this.TheText = "__IMG__" + controlKey.Trim();
            }
        }

        public void SetRectangle(int x, int y, int width, int height)
        {
            PointW pt = this.dac.DcmMng.ScreenToWorld(x, y);
            double heightWorld = this.dac.DcmMng.ScreenToWorldHeight(height);
            double widthWorld = this.dac.DcmMng.ScreenToWorldWidth(width);
            this.SetRectangle(pt.e, pt.n, widthWorld, heightWorld);
        }

        /// <summary>
        /// Centres a square on the console. A zero diameter uses the image's pixel width; otherwise
        /// the diameter is converted to screen width. On an 800 x 600 console a width of 200 puts
        /// the insert point at 300, 200. The object also becomes a console background.
        /// </summary>
        public void SetSquareImageScaleRectangle(double diameter, DrawControlManager dcm)
        {
            if (this.images == null || this.TheImage == null)
            {
                return;
            }

            double width = this.TheImage.Width;
            double height = width;
            if (!diameter.iszero())
            {
                width = dcm.WorldToScreenEast(diameter);
                height = width;
            }
            this.InsertEast = dcm.ConsoleSize.Width / 2;
            this.InsertNorth = dcm.ConsoleSize.Height / 2;
            this.InsertEast -= width / 2;
            this.InsertNorth -= height / 2;
            this.SetRectangle(this.InsertEast, this.InsertNorth, width, height);
            this.SetImageType(ImageType.ConsoleBackground);
        }

        /// <summary>
        /// Sizes are rounded to five decimals before being stored as floats, and Height mirrors the
        /// rectangle height so the text fields stay in step.
        /// </summary>
        public void SetRectangle(double x, double y, double width, double height)
        {
            this.InsertEast = x;
            this.InsertNorth = y;
            this.rectangleWorldSize.Width = (float)System.Math.Round(width, 5);
            this.rectangleWorldSize.Height = (float)System.Math.Round(height, 5);
            this.Height = this.rectangleWorldSize.Height;
        }

        /// <summary>
        /// After the base alignment, a centre-centre alignment point inside the image moves the
        /// image so its centre, sized by the bitmap's pixel size, sits on that point. The snap is
        /// refused when it would move the insert point more than a fifth of the width: a 100-wide
        /// image will not jump more than 20. A point with a zero coordinate is not used.
        /// </summary>
        public override void Align(DGSAlignment alignmentType)
        {
            if (this.images == null || this.TheImage == null
                || this.IsAligned)
            {
                return;
            }

            base.Align(alignmentType);

            double width = this.TheImage.Width;
            double height = this.TheImage.Height;

            if (!alignmentType.CurrentPoint.X.iszero()
                && !alignmentType.CurrentPoint.Y.iszero()
                && alignmentType.CurrentAlignment == DgsGridAlignment.CentreCentre)
            {
                PointI spt = new PointI();
                spt.X = (int)alignmentType.CurrentPoint.X;
                spt.Y = (int)alignmentType.CurrentPoint.Y;
                if (this.PointInObject(spt))
                {
                    double newx = alignmentType.CurrentPoint.X - width / 2;
                    if (Math.Abs(this.InsertEast - newx) > width / 5)
                    {//too big a snap
                        return;
                    }
                    this.InsertEast = alignmentType.CurrentPoint.X - width / 2;
                    this.InsertNorth = alignmentType.CurrentPoint.Y - height / 2;
                    this.SetRectangle(this.InsertEast, this.InsertNorth, width, height);
                }
            }
        }

        public string ResizeImage(bool fix)
        {
            // Recomputes the rectangle from its current size, then returns a "dims" message when
            // the image is larger than PixelLimitWidth in either dimension, or null otherwise.
            this.ResizeImage(rectangleWorldSize.Width, rectangleWorldSize.Height, fix);
            if (IsImageAvailiable)
            {
                if (TheImage.Width > PixelLimitWidth
                    || TheImage.Height > PixelLimitWidth)
                {
                    return string.Format("dims: {0} x {1}", TheImage.Width, TheImage.Height);
                }
            }
            return null;
        }

        public void ResizeImage(bool fix, bool resetScale)
        {
            this.ResizeImage(this.rectangleWorldSize.Width,
                 this.rectangleWorldSize.Height, fix, resetScale);
        }

        public void ResizeImage(double width, double height,
            bool fix)
        {
            this.ResizeImage(width, height, fix, false);
        }

        public void ResizeImage(double width, double height,
            bool fix, bool resetScale)
        {
            // Locked is refreshed from the TextType flag before resizing.
            this.Locked = (this.TextType & MC_Constants.TextImageAttributeEnum.Locked) == MC_Constants.TextImageAttributeEnum.Locked;
            this.SetWorldInsertAndRectangle(width, height, 0, 0, fix, resetScale);
        }


        /// <summary>
        /// Sets the world size from the image's pixel size. Slot 0, when present, overrides the
        /// passed pixel size, and with no pixel size nothing changes. A zero width or height
        /// becomes the image size in centimetres at the draw area's DPI: 1200 pixels at 96 DPI give
        /// 31.75. With fix the height follows the width's scale, so a 1200 x 800 image set to width
        /// 10 gets height 6.67; without fix each side keeps its requested value. Nothing happens
        /// without a draw area.
        /// </summary>
        private void SetWorldInsertAndRectangle(
            double width, double height, double imageWidth, double imageHeight,
            bool fix, bool resetScale)
        {
            if (IsImageAvailiable)
            {
                imageWidth = this.TheImage.Width;
                imageHeight = this.TheImage.Height;
            }

            if (imageWidth.iszero() || imageHeight.iszero())
            {
                return;
            }

            // A negative side makes both sides positive, so a rectangle dragged inside out keeps
            // its size.
            if (width < 0 || height < 0)
            {
                width = Math.Abs(width);
                height = Math.Abs(height);
            }

            // A scale reset makes the world size equal to the pixel size, keeping the insert
            // point.
            if (resetScale)
            {
                this.SetRectangle(this.InsertEast, this.InsertNorth,
                imageWidth, imageHeight);
                return;
            }

            if (this.dac != null)
            {
                using (Base.Drawing.GraphicsObject g = this.dac.CreateGraphicsObject())
                {
                    if (width.iszero())
                    {
                        width = imageWidth / g.DpiX * 2.54;//cm;
                    }
                    if (height.iszero())
                    {
                        height = imageHeight / g.DpiX * 2.54;//cm
                    }

                    double imageWidthCM = imageWidth / g.DpiX * 2.54;
                    double imageHeightCM = imageHeight / g.DpiX * 2.54;
                    double scale = 1 / (imageWidthCM / width);
                    double scaleHeight = 1 / (imageHeightCM / height);
                    double drawWidth = imageWidthCM * scale;
                    double drawHeight = imageHeightCM * scale;

                    if (!fix)
                    {
                        drawHeight = imageHeightCM * scaleHeight;
                    }

                    this.SetRectangle(this.InsertEast, this.InsertNorth, drawWidth, drawHeight);
                }
            }
        }

        public override void Transform(Base.MatrixManager matrix)
        {
            // A transformed image is marked locked.
            this.TextType = this.TextType | MC_Constants.TextImageAttributeEnum.Locked;

            double r = 0;
            double theta = 0;
            double width = rectangleWorldSize.Width;
            double height = rectangleWorldSize.Height;
            double e = this.InsertEast;
            double n = this.InsertNorth;

            // The insert point is mapped through the matrix, then the offset from insert point to
            // centre is turned by the matrix rotation and scaled, giving the new centre; the new
            // insert point is the centre minus the unrotated offset, scaled. The rectangle stays
            // axis-aligned about the turned centre, and the turn is kept in Rotation.
            matrix.TransformPointsAndShift(ref e, ref n);
            double rot = this.Rotation;

            //point for rotation
            double centerEast = e + width / 2;
            double centerNorth = n + height / 2;
            if (!matrix.unityScale)
            {
                height = height * matrix.tscale;
                width = width * matrix.tscale;
            }
            SurveyMaths.polar(centerEast - e, centerNorth - n, ref theta, ref r);
            double ptheta = theta + matrix.rotation;
            double pe = 0;
            double pn = 0;
            SurveyMaths.coord(ptheta, r, ref pe, ref pn);
            if (!matrix.unityScale)
            {
                centerEast = e + pe * matrix.tscale;
                centerNorth = n + pn * matrix.tscale;
            }
            else
            {
                centerEast = e + pe;
                centerNorth = n + pn;
            }

            //new center based on above
            SurveyMaths.coord(theta, -r, ref pe, ref pn);
            if (!matrix.unityScale)
            {
                e = centerEast + pe * matrix.tscale;
                n = centerNorth + pn * matrix.tscale;
            }
            else
            {
                e = centerEast + pe;
                n = centerNorth + pn;
            }

            // The new rotation is the old one plus the matrix rotation, normalised by degrees();
            // the resize with fix then keeps the image's aspect ratio from the scaled width.
            this.SetBaseData(dac, e, n, height, (matrix.rotation + rot).degrees());
            this.ResizeImage(width, height, true);
        }

        #region Handles
        /// <summary>
        /// Eight sizing handles numbered 1 to 8 clockwise from top-left, matching the cursors in
        /// GetHandleCursor and the edges moved in MoveHandleTo.
        /// </summary>
        public override Int32 HandleCount { get { return 8; } }
        public override PointD GetHandleD(Int32 handleNumber)
        {
            PointI ptI = GetScreenHandle(handleNumber);
            // Handles are found on screen and converted back to world coordinates.
            return this.dac.DcmMng.ScreenToWorldD(ptI);
        }
        public override PointI GetScreenHandle(Int32 handleNumber)
        {
            return GetScreenHandle(handleNumber, false);
        }
        public override PointI GetScreenHandle(Int32 handleNumber, bool bitmap)
        {
            // The handle is placed on the draw rectangle turned by Rotation, then truncated to
            // whole pixels.
            Base.Drawing.RectangleF rcFrameR = GeometryTools.GetImageDrawRectangleF(dac.DcmMng,
                        this.InsertEast, this.InsertNorth, (double)rectangleWorldSize.Width, (double)rectangleWorldSize.Height,
                        bitmap);

            JaltaRa.PointF ptF = GeometryTools.GetRectangleHandleF(handleNumber, rcFrameR,
                this.Rotation);
            return new PointI((int)ptF.X, (int)ptF.Y);
        }
        /// <summary>
        /// Get the extents of the rectangle that defines the selected image
        /// 
        /// </summary>
        /// <param name="width">The width of the image screen view</param>
        /// <param name="height">The height of the image on the screen view</param>
        /// <returns>Rectangle that encompasses the drawn rotated image</returns>
        private Base.Drawing.RectangleF GetExtentsRectangleF(float width, float height)
        {
            Base.Drawing.RectangleF rcFrameR = new Base.Drawing.RectangleF(0, 0,
                width, height);

            return GeometryTools.GetExtentsRectangleF(rcFrameR, this.Rotation);
        }
        /// <summary>
        /// Returns The Handle number of the Handle item on the handle list
        /// </summary>
        /// <param name="dcmMng">Control manager holding the touch point to check</param>
        /// <returns>integer corresponding to the handle number</returns>
        public override int HitTest(DrawControlManager dcmMng)
        {
            // Console images of this exact class use a plain rectangle test of the screen touch
            // point against the insert point and size, with no rotation; subclasses use the base
            // test. Inside gives 0, outside gives -1.
            if (GetType() == typeof(DrawImage) && IsConsoleImage)
            {
                Base.Drawing.Rectangle rcF = new Base.Drawing.Rectangle(
                    (int)this.InsertEast, (int)this.InsertNorth,
                    (int)this.rectangleWorldSize.Width, (int)this.rectangleWorldSize.Height);
                if (rcF.Contains(dcmMng.Touch.ScreenPoint.X,
                    dcmMng.Touch.ScreenPoint.Y))
                {
                    return 0;
                }
                return -1;
            }
            return base.HitTest(dcmMng);
        }

        protected override bool PointInObject(PointI point)
        {
            Base.Drawing.RectangleF rcFrameF = GeometryTools.GetImageDrawRectangleF(dac.DcmMng,
                this.InsertEast, this.InsertNorth, (double)this.rectangleWorldSize.Width, (double)this.rectangleWorldSize.Height,
                true);

            // Unrotated frames need only a containment test.
            if (JaltaRa.SurveyMaths.isequal(Rotation, 0))
            {
                return rcFrameF.Contains((float)point.X, (float)point.Y);
            }
            //Translate to cent of Image then rotate point then add translation back
            double cX = (rcFrameF.X + rcFrameF.Width / 2);
            double cY = (rcFrameF.Y + rcFrameF.Height / 2);
            double e = 0;
            double n = 0;

            double theta = 0;
            double r = 0;
            // Screen Y grows downward, so the vertical offset is negated before the point is
            // turned by Rotation about the frame centre and tested against the unrotated frame.
            SurveyMaths.polar(cX - point.X, -1 * (cY - point.Y),
                ref theta, ref r);
            SurveyMaths.coord(theta + Rotation, r, ref e, ref n);
            return rcFrameF.Contains((int)(cX - (int)e),
                (int)(cY - n * -1));
        }

        public override Base.Cursor GetHandleCursor(Int32 handleNumber)
        {
            // Diagonal corners get diagonal cursors and edge midpoints get straight ones; any
            // other number gets the default cursor.
            switch (handleNumber)
            {
                case 1: return Base.Platform.GetCursor(Base.CursorType.SizeNWSE);   // TopLeft
                case 2: return Base.Platform.GetCursor(Base.CursorType.SizeNS);     // Top
                case 3: return Base.Platform.GetCursor(Base.CursorType.SizeNESW);   // TopRight
                case 4: return Base.Platform.GetCursor(Base.CursorType.SizeWE);     // Right
                case 5: return Base.Platform.GetCursor(Base.CursorType.SizeNWSE);   // BottomRight
                case 6: return Base.Platform.GetCursor(Base.CursorType.SizeNS);     // Bottom
                case 7: return Base.Platform.GetCursor(Base.CursorType.SizeNESW);   // BottomLeft
                case 8: return Base.Platform.GetCursor(Base.CursorType.SizeWE);     // Left
                default: return Base.Platform.GetCursor(Base.CursorType.Default);
            }
        }

        public override void MoveHandleTo(PointD pointd, Int32 handleNumber)
        {
            // The dragged point and the current frame are compared in pixels, with the frame edges
            // rounded to whole pixels.
            PointI pt = this.dac.DcmMng.WorldToBitmap((double)pointd.X, (double)pointd.Y);
            Base.Drawing.RectangleF rcFrameR = GeometryTools.GetImageDrawRectangleF(dac.DcmMng,
                  this.InsertEast, this.InsertNorth, (double)rectangleWorldSize.Width, (double)rectangleWorldSize.Height, false);
            int left = (int)System.Math.Round(rcFrameR.Left, 0);
            int right = (int)System.Math.Round(rcFrameR.Right, 0);
            int top = (int)System.Math.Round(rcFrameR.Top, 0);
            int bottom = (int)System.Math.Round(rcFrameR.Bottom, 0);

            switch (handleNumber)
            {
                case 1:
                    left = pt.X;
                    top = pt.Y;
                    break;
                case 2:
                    top = pt.Y;
                    break;
                case 3:
                    right = pt.X;
                    top = pt.Y;
                    break;
                case 4:
                    right = pt.X;
                    break;
                case 5:
                    right = pt.X;
                    bottom = pt.Y;
                    break;
                case 6:
                    bottom = pt.Y;
                    break;
                case 7:
                    left = pt.X;
                    bottom = pt.Y;
                    break;
                case 8:
                    left = pt.X;
                    break;
            }

            this.Dirty = true;

            // Left and bottom are passed as the insert corner and converted back to world units by
            // the integer SetRectangle. Absolute sizes keep the rectangle positive when a handle
            // is dragged past the opposite edge.
            SetRectangle(left, bottom,
                System.Math.Abs(right - left), System.Math.Abs(bottom - top));
            // The new size is written into Justify and Height so it is kept with the text fields.
            this.SetTextDetail();

        }
        #endregion Handles
        #region Move
        /// <summary>
        /// Only the insert point moves; size, rotation and bitmaps are unchanged.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {
            this.InsertEast += deltaX;
            this.InsertNorth += deltaY;
            this.Dirty = true;
        }
        #endregion

        #region Mirror
        /// <summary>
        /// Reflects the centre across the line from "from" to "to" and keeps the size, so the image
        /// moves without being flipped; Rotation is left as it is.
        /// </summary>
        public void Mirror(PointD from, PointD to)
        {
            double width = rectangleWorldSize.Width;
            double height = rectangleWorldSize.Height;
            double e = this.InsertEast + width / 2;
            double n = this.InsertNorth + height / 2;
            PointD cpt = new PointD(e, n);
            cpt.Mirror(from, to);

            this.InsertEast = cpt.X - width / 2;
            this.InsertNorth = cpt.Y - height / 2;
            this.Dirty = true;
        }
        #endregion

        public override void CopyTo(Entity entityin)
        {
            // The size and file key are written into the text fields first, so base.CopyTo carries
            // the current values.
            this.SetTextDetail();
            base.CopyTo(entityin);
            // Only an exact DrawImage target gets the slots, as a separate array holding the same
            // bitmaps; releasing those bitmaps through one object affects the other.
            if (entityin.GetType() == typeof(DrawImage))
            {
                ((DrawImage)entityin).images = this.images == null ? null : (Base.Images.BitmapObject[])this.images.Clone();
            }
        }

        public override Entity Clone()
        {
            // The clone is built with the default constructor and then filled by CopyTo.
            DrawImage image = new DrawImage();
            // Assigned here and again in CopyTo, which gives the clone its own copy of the array,
            // holding the same bitmaps.
            image.images = this.images;
            this.CopyTo(image);
            return image;
        }

        public override void Dump()
        {
            base.Dump();
        }
    }
}

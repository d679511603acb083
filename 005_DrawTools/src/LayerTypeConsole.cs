using System.Collections.Generic;
using System;
using JaltaRa;
using System.Windows.Forms;
using CommonSettings;
using DrawTools.App;
using System.Collections;
using Base.Controls;
using Base.Images;
using System.Drawing.Imaging;

namespace DrawTools
{
    /// <summary>
    /// Dedicated Console Layer Class - a subclass of the base Layer class
    /// </summary>
    public class LayerTypeConsole : Layer
    {
        /// <summary>
        /// Marks this layer as holding temporary items; AddTemporaryObjects sets it and nothing
        /// shown here clears it.
        /// </summary>
        public bool TemporaryObjectLayer = false;
        public LayerTypeConsole()
        {
        }

        public LayerTypeConsole(string name, DrawAreaControl dacIn, AppManager appin) : base(name, dacIn, appin)
        { }

        /// <summary>
        /// This method will return a list of entities that are not locked (are movable)
        /// and removes them from the layer's graphic entities.
        /// </summary>
        public SortedList<long, Entity> MoveUnlockedConsoleItems()
        {
            // Keyed by entity ID, so two items sharing an ID would make Add throw.
            SortedList<long, Entity> sl = new SortedList<long, Entity>();
            foreach (Entity ent in Items)
            {
                if (!ent.Deleted && !ent.Locked) sl.Add(ent.ID, ent);
            }

            // Only deleted or locked entities stay on the layer; the caller becomes owner of the
            // returned items.
            if (sl.Count > 0)
                GraphicEntities.RemoveIds(sl);

            return sl;
        }

        public void PrepareConsoleLayerForDisplay(DrawAreaControl dac)
        {
            // Order matters: aliases are resolved first so image loading can use them, and
            // alignment comes last because it needs the final image dimensions.
            SetConsoleImagesToAlias(dac.DgsMng);
            LoadConsoleImagesAndText(dac.DgsMng);
            AlignConsole(dac.DcmMng, dac.DgsMng);
        }

        /// <summary>
        /// This method loads the console entities from a DGSFile obj
        /// see the SetConsoleImageToEntity method carefully because
        /// it's better to be driven by available images or aliases
        /// </summary>
        public void LoadConsoleImagesAndText(DGSManagerBase DgsMgr)
        {
            // check settings
            if (GraphicEntities == null) return;

            // The variant is read once and used for every image in this pass.
            char DgsMenuVariant = DgsMgr.GetConsoleMenuVariant_ABC();

            foreach (Entity ent in Items)
            {
                if (ent.Deleted) continue;

                // Exact type checks are used, so subclasses of DrawText or DrawImage are skipped
                // here.
                if (ent.GetType() == typeof(DrawText))
                {
                    DrawText e = (DrawText)ent;
                    if (e.IsXML)
                        e.SetConsoleText();
                }
                else if (ent.GetType() == typeof(DrawImage))
                {
                    DrawImage e = (DrawImage)ent;
                    // Each image is passed its own console key; an entity with an empty key is
                    // left untouched by SetConsoleImageToEntity.
                    SetConsoleImageToEntity(DgsMgr, e, DgsMenuVariant, e.ConsoleFileKey);
                }
            }
        }
        /// <summary>
        /// Parse through the images looking for aliases and set them
        /// so that when the images are loaded from the dgs file the aliases
        /// are loaded first without the overhead of loading the source images
        /// call it before SetConsoleImageToEntity
        /// </summary>
        public void SetConsoleImagesToAlias(DGSManagerBase DgsMgr)
        {
            // check settings
            if (GraphicEntities == null) return;

            char DgsMenuVariant = DgsMgr.GetConsoleMenuVariant_ABC();

            foreach (Entity ent in Items)
            {
                // load images
                if (!ent.Deleted && ent.GetType() == typeof(DrawImage))
                {
                    DrawImage fImage = (DrawImage)ent;
                    SetConsoleImageEntityToAlias(DgsMgr, fImage, DgsMenuVariant);
                }
            } // for each loop
        }

        /// <summary>
        /// this will look up a dgs alias for the image key
        /// and set up the alias images on demand
        /// </summary>
        /// <param name="DgsMgr">obj needed to check png resources</param>
        /// <param name="control">the control in the console</param>
        /// <param name="DgsMenuVariant">the ABC dgs variant of menu and image path (Cut, Draw,Home,View)</param>
        public void SetConsoleImageEntityToAlias(
            DGSManagerBase DgsMgr, DrawImage control,
            char DgsMenuVariant)
        {
            string fileName = control.ConsoleFileKey;
            if (string.IsNullOrEmpty(fileName))
                return;

            // Reflection for button and image objects
            string operands = DgsMgr.GetData("Alias:" + fileName);
            if (!string.IsNullOrEmpty(operands))
            {
                control.DGSAliasFileName = operands;
                // Image 10 is the base state and image 11 the second state; the image counts as
                // two-state only when both exist.
                BitmapObject boa10 = this.App.Images.Items().GetImageObject(control.DGSAliasFileName, 10, DgsMenuVariant);
                BitmapObject boa11 = this.App.Images.Items().GetImageObject(control.DGSAliasFileName, 11, DgsMenuVariant);
                control.SetImageType((boa10 != null && boa11 != null) ? ImageType.ConsoleButton : ImageType.ConsoleBackground);

                // set square references
                if (boa10 != null)
                {
                    // The true flag marks the state-10 image and the false flag further down marks
                    // state 11; both are given the unaltered key.
                    control.SetConsoleImageOrAlias(DgsMgr, this.App.Images.Items(),
                        boa10,
                        true, fileName,
                        false);
                }

                // override references
                if (boa11 != null)
                {
                    control.SetConsoleImageOrAlias(DgsMgr, this.App.Images.Items(),
                        boa11,
                        false, fileName,
                        false);
                }
            }

            // set sizes and position values
            DgsMgr.SetControlPositionOrVisible(DgsMenuVariant, control, fileName);
        }
        /// <summary>
        /// this will search for dgs names with an 'ok' or an '11'
        /// and set up an alias for the image on demand
        /// </summary>
        /// <param name="DgsMgr">obj needed to check png resources</param>
        /// <param name="control">the control in the console</param>
        /// <param name="DgsMenuVariant">the ABC dgs variant of menu and image path (Cut, Draw,Home,View)</param>
        /// <param name="fileName">the key name of the image if combined with it's image type</param>
        public void SetConsoleImageToEntity(
            DGSManagerBase DgsMgr, DrawImage control,
            char DgsMenuVariant,
            string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            // Lookup order is the routing alias first, then the DGS "Alias:" entry; only an alias
            // found in the DGS data is loaded from the default image set, any other is loaded from
            // the "dgs" set.
            bool aliasProvidedInDGS = false;
            if (!control.IsConsoleAliasInUse)
                control.DGSAliasFileName = this.App.Routing.GetAlias(fileName);
            if (!control.IsConsoleAliasInUse)
            {
                control.DGSAliasFileName = DgsMgr.GetData("Alias:" + fileName);
                aliasProvidedInDGS = control.IsConsoleAliasInUse;
            }

            // Reflection for button and image objects
            BitmapObject boa10 = null;
            BitmapObject boa11 = null;
            if (control.IsConsoleAliasInUse)
            {
                if (aliasProvidedInDGS)
                    boa10 = this.App.Images.Items().GetImageObject(control.DGSAliasFileName, 10, DgsMenuVariant);
                else
                    boa10 = this.App.Images.Items("dgs").GetImageObject(control.DGSAliasFileName, 10, DgsMenuVariant);

                // Reflection for two-state images
                if (aliasProvidedInDGS)
                    boa11 = this.App.Images.Items().GetImageObject(control.DGSAliasFileName, 11, DgsMenuVariant);
                else
                    boa11 = this.App.Images.Items("dgs").GetImageObject(control.DGSAliasFileName, 11, DgsMenuVariant);
            }
            else // no alias
            {
                boa10 = this.App.Images.Items("dgs").GetImageObject(fileName, 10, DgsMenuVariant);

                // Reflection for two-state images
                boa11 = this.App.Images.Items("dgs").GetImageObject(fileName, 11, DgsMenuVariant);
            }

            // These flags are checked against the plain key, not the alias.
            bool ok10InUse = this.App.Images.Items("dgs").IsImageAliasInUse(fileName, 10);
            bool ok11InUse = this.App.Images.Items("dgs").IsImageAliasInUse(fileName, 11);
            // For every variant other than 'A', when state 10 is not in use both states are forced
            // to in use.
            if (DgsMenuVariant != 'A' && !ok10InUse)
                ok10InUse = ok11InUse = true;

            control.SetImageType((boa10 != null && boa11 != null) ? ImageType.ConsoleButton : ImageType.ConsoleBackground);
            // With no alias and no state-10 use, the key itself is stored as the alias so that
            // later calls treat the resource as the default.
            if (!ok10InUse && !control.IsConsoleAliasInUse)
                // don't have to assign alias because we have it stored in resources but subsequent calls will use resource so no assigned alias is ok,
                // this will make the dgs elements the default operand 
                control.DGSAliasFileName = fileName;

            // set square references
            if (boa10 != null)
            {
                control.SetConsoleImageOrAlias(DgsMgr, this.App.Images.Items(),
                    boa10,
                    true, fileName,
                    ok10InUse);
            }

            // override references
            if (boa11 != null)
            {
                control.SetConsoleImageOrAlias(DgsMgr, this.App.Images.Items(),
                    boa11,
                    false, fileName + ".11",
                    ok11InUse);
            }

            // set sizes and position values
            DgsMgr.SetControlPositionOrVisible(DgsMenuVariant, control, fileName);
        }

        /// <summary>
        /// loads the console images and text and then aligns the console items
        /// </summary>
        public void AlignConsoleItems(DrawControlManager DcmMng, DGSManagerBase dgs)
        {
            // Images and text are loaded before alignment because alignment reads their screen
            // dimensions.
            LoadConsoleImagesAndText(dgs);

            // align the console to a lower left or lower right aspect as appropriate
            AlignConsole(DcmMng, dgs);
        }

        /// <summary>
        /// Parts of this method:
        /// 1 - set the dynamic text and its visibility
        /// 2 - check and set the visibility of the images
        /// 3 - set the image scale
        /// 4 - check and set the image position and rotation
        /// </summary>
        public void SetDynamicImagesAndText(DrawControlManager DcmMng, DGSManagerBase dgs, bool bitmapOrScreen)
        {
            PointD pt0 = new PointD();
            // pt1 is the console centre, from integer halves of the size; for example, 801 x 600
            // gives (400, 300).
            PointD pt1 = new PointD(DcmMng.ConsoleSize.Width / 2, DcmMng.ConsoleSize.Height / 2);

            // clear values
            dgs.SetDynamicImagesAndTextStart();

            // iterations
            foreach (Entity ent in Items)
            {
                if (ent.Deleted) continue;

                if (ent.GetType() == typeof(DrawText))
                {
                    bool isEntityVisible = true;
                    DrawText txtEntity = (DrawText)ent;
                    // set dynamic text
                    if (txtEntity.IsConsoleTextXML)
                    {
                        txtEntity.TheText = dgs.GetConsoleTextDisplayValue(txtEntity, DcmMng, ref isEntityVisible);
                        // Visibility is only changed when it differs, which avoids needless show
                        // and hide calls.
                        if (isEntityVisible != ent.Visible)
                        {
                            if (isEntityVisible)
                                txtEntity.SetVisible();
                            else
                                txtEntity.SetInvisible();
                        }
                        // update the screen
                        txtEntity.Invalidate(true);
                    }
                }
                else if (ent.GetType() == typeof(DrawImage))
                {
                    // perform entity specific functions 
                    DrawImage fImage = (DrawImage)ent;
                    string realFileName = fImage.GetCleanFileName();

                    // 1 - check the visibility of control
                    if (string.IsNullOrEmpty(realFileName) || realFileName == "null")
                    {
                        if (!fImage.Visible)
                            fImage.Visible = true;
                    }
                    else if (fImage.Visible != dgs.GetIsButtonControlVisible(realFileName, fImage.Visible))
                        // toggle the visibility
                        fImage.Visible = !fImage.Visible;

                    if (fImage.Visible)
                    {
                        // 2 - render the image scale
                        if (DGSManagerBase.IsDGSImageSquare(realFileName))
                            fImage.SetSquareImageScaleRectangle(0d, DcmMng);

                        // only if visible
                        float rotation = fImage.Rotation;
                        pt0.X = fImage.InsertEast;
                        pt0.Y = fImage.InsertNorth;
                        // When the insert is (0,0), pt0 is loaded again from the same fields, so
                        // its value does not change.
                        if (pt0.IsEqual(0d, 0d))
                        {
                            pt0.X = fImage.InsertEast;
                            pt0.Y = fImage.InsertNorth;
                        }

                        // 3 - set the image insert (not drawn at screen level)
                        bool isRotationOrPositionChange = dgs.GetImagePositionRotation(realFileName, pt0, pt1, ref rotation);
                        if (isRotationOrPositionChange)
                        {
                            fImage.InsertEast = pt0.X;
                            fImage.InsertNorth = pt0.Y;
                            fImage.Rotation = rotation;

                            // redraw
                            fImage.Invalidate();
                        }
                        else if (DGSManagerBase.IsDGSCutterOrMandrel(realFileName) && dgs.IsCutterMandrelScaleChange)
                            fImage.SetSquareImageScaleRectangle(dgs.GetMandrelCutterWorldWidth(true), DcmMng);
                    }
                } // endif DrawImage
            } // iterate
        }
        public bool SetSelections(SelectedToolManager selectMng)
        {
            // An empty selection manager leaves every entity unchanged and reports no change.
            if (selectMng.Count == 0) return false;

            // iterate through selected keys and set visibility for two states
            int selectCount = 0;
            bool selectsUpdated = false;
            foreach (Entity ent in Items)
            {
                if (ent.Visible && !ent.Deleted && ent.GetType() == typeof(DrawImage))
                {
                    if (selectMng.ResetKeys)
                    {
                        DrawImage fImage = (DrawImage)ent;
                        selectMng.ResetSelectedToolID(fImage.ID, fImage.GetCleanFileName());
                    }

                    bool selected = false;
                    // selectsUpdated is kept once any image reports an update.
                    bool imageUpdated = selectMng.SetSelectionNow(ent.ID, ent.Selected, ref selected);
                    if (imageUpdated)
                    {
                        selectsUpdated = true;
                        ent.Selected = selected;
                        ent.Invalidate();
                    }
                    if (ent.Selected)
                        selectCount++;
                }
            }

            // The result is true when any image was updated or when any visible image ended
            // up selected.
            return selectsUpdated || selectCount > 0;
        }
        /// <summary>
        /// normally this method will only be called once during the lifetime
        /// of the application and generally speaking should exhibit minimal
        /// resource utilisation. i.e. once it's initialised it will not be invoked again
        /// </summary>
        public void AlignConsole(DrawControlManager dcm, DGSManagerBase dgs)
        {
            // This count is not used later in the method.
            int entityCount = GraphicEntities.Count;

            DGSAlignment align = dgs.GetDGSGrid(dcm.ConsoleSize);
            foreach (Entity entPtr in Items)
            {
                if (entPtr != null && !entPtr.Deleted)
                {
                    if (entPtr.GetType() == typeof(DrawImage))
                        ((DrawImage)entPtr).SetScreenDimensions(dcm,true);

                    // Already aligned entities are skipped, so calling this again only moves items
                    // that are new or not yet aligned.
                    if (!entPtr.IsAligned)
                    {
                        entPtr.Align(align);

                        if (entPtr.GetType() == typeof(DrawImage))
                            ((DrawImage)entPtr).SetScreenDimensions(dcm,true);
                    }
                }
            } // finished all layer items
        }
        /// <summary>
        /// adds all console button entities to the selection bag
        /// and returns the number of entities added
        /// </summary>
        public long GetAllConsoleButtonEntities(EntitySelectionBag selectionObjects)
        {
            long count = 0;

            foreach (Entity ent in Items)
            {
                if (!ent.Deleted && ent.GetType() == typeof(DrawImage)
                        && ((DrawImage)ent).IsConsoleButton)
                {
                    selectionObjects.Add(ent);
                    count++;
                }
            }

            return count;
        }
        public bool IsConsoleButtonSelected(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;

            bool hasRedirect = false;
            // A '*' makes the name a prefix: everything from the first '*' onward is dropped; for
            // example, "Cut*X" matches any name starting with "Cut".
            if (name.Contains("*"))
            {
                hasRedirect = true;
                name = name.Substring(0, name.IndexOf('*'));
            }

            // iterate widgets
            foreach (Entity ptr in Items)
            {
                if (!ptr.Deleted && ptr.GetType() == typeof(DrawImage))
                {
                    DrawImage fImage = (DrawImage)ptr;
                    bool isM = false;

                    // match using the clean name
                    string realFileName = fImage.GetCleanFileName();
                    // When the name has a '*', a match can come from either the prefix test or the
                    // exact test.
                    if (hasRedirect && realFileName.StartsWith(name))
                        isM = true;
                    else if (realFileName == name)
                        isM = true;

                    // set the in memory state
                    if (isM && fImage.Selected) return true;
                } // end of GDImageWidget controls
            } // end of entity drawObjects list

            // variables
            return false;
        }
        /// <summary>
        /// Unlike IsConsoleButtonSelected, a null name is not checked here; only the first match is
        /// changed, and 0 is returned when nothing matches.
        /// </summary>
        public long SelectConsoleButtonEntity(string name, bool select)
        {
            bool hasRedirect = false;
            if (name.Contains("*"))
            {
                hasRedirect = true;
                name = name.Substring(0, name.IndexOf('*'));
            }

            long id = 0;
            // iterate widgets
            foreach (Entity ptr in Items)
            {
                if (!ptr.Deleted && ptr.GetType() == typeof(DrawImage))
                {
                    DrawImage fImage = (DrawImage)ptr;
                    bool isM = false;

                    // match using the clean name
                    string realFileName = fImage.GetCleanFileName();
                    if (hasRedirect && realFileName.StartsWith(name))
                        isM = true;
                    else if (realFileName == name)
                        isM = true;

                    // set the in memory state
                    if (isM)
                    {
                        if (fImage.Selected != select)
                            fImage.Selected = select;

                        // Selecting an image also makes it visible; deselecting leaves its
                        // visibility unchanged.
                        if (select && !fImage.Visible)
                            fImage.Visible = true;

                        id = fImage.ID;
                        break;
                    }
                }
            } // console button loop

            // variables
            return id;
        }
        #region dynamic temporary items such as today's date and cutter depth
        public int AddTemporaryObjects(long id, ArrayList objects)
        {
            this.TemporaryObjectLayer = true;

            foreach (Entity ptr in objects)
            {
                // Only objects linked to the given ID are added, and only when AddNewGuideInitial
                // succeeds.
                if (ptr.LinkID == id)
                {
                    if (ptr.AddNewGuideInitial())
                        AddEntityUnique(ptr);
                }
            }
            // Returns the layer's active count, not the number of objects added.
            return GraphicEntities.CountActive;
        }
        public void ResetAllTemporaryObjects(ArrayList objects)
        {
            foreach (Entity v1 in objects)
            {
                if (v1.Selected)
                    v1.Selected = false;

                int ptr = -1;
                // Objects not present on the layer only have their selection cleared.
                if ((ptr = GraphicEntities.IndexofID(v1.ID)) > -1)
                    GraphicEntities.RemoveAt(ptr);
            }
        }
        #endregion
    }
}

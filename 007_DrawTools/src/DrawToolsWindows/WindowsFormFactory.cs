/*
 * Maps a numeric form key, plus an optional text subkey, to a new WinForms dialog for the drawing
 * tools. Each form receives the inherited draw area control dac and the name of its help page.
 * CreateForm(int) forwards to CreateForm(int, string) with a null subkey, so every subkey test in
 * the switch fails and those keys fall to their default form. Keys 11, 49, 79 and 83 choose
 * between forms by subkey, and key 62 has no default form at all. Unknown keys, and key 62 with an
 * unlisted subkey, throw a plain Exception, so a caller gets either a freshly built form or an
 * exception, never null.
 */
using System;
using System.Linq;

using System.Windows.Forms;
using Base.Interfaces;
using DrawTools;

namespace DrawToolsWindows
{
    /// <summary>
    /// Concrete factory over FormFactoryBase with no fields of its own; every call builds a new
    /// form instance, so the caller owns each form it receives.
    /// </summary>
    public class WindowsFormFactory : FormFactoryBase
    {
     
        /// <summary>
        /// Only forwards drawArea to FormFactoryBase; nothing is stored here.
        /// </summary>
        public WindowsFormFactory(DrawTools.DrawAreaControl  drawArea):base( drawArea )
        {
       
        }
        
        public override void Dispose()
        {
            base.Dispose();
        } 

        /// <summary>
        /// A null subkey makes key 62 always throw, sends 83 to the coordinate form, 79 to the list
        /// selection form, 49 to FrmString and 11 to FrmTraverse.
        /// </summary>
        public override IViewForm CreateForm(int key )
        {
            return CreateForm(key,null );
        }

        /// <summary>
        /// Each case returns at once, so no case falls through into the next; the help page name is
        /// passed on as text and is not checked here.
        /// </summary>
        public override IViewForm CreateForm(int key ,string subkey )
        {
            string subkeyIn = subkey;

        switch (key)
        {
            case 7: return new  FrmAngleDistance (dac,"230DrawAngleDistance.htm");
            case 14: return new  Frm2PointArc (dac,"300TwoPointArc.htm");
            case 15: return new  Frm3PointArc (dac,"305ThreePointArc.htm");
            
            case 21: return new  FrmArcArcIntersection (dac,"330TwoArcIntersection.htm");
            case 16: return new  FrmCircleArc(dac, "310Circle.htm");
            case 20: return new FrmArcLineIntersection(dac, "320ArcLineIntersection.htm");
            case 18: return new FrmArcTangent(dac, "315ArcTangent.htm");
            case 19: return new FrmArcTangentOneLine(dac, "335ArcTangentLine.htm");
            case 6: return new FrmBearingIntersection(dac, "235Draw2LineIntersection.htm");
            
            case 60: return new FrmChamfer(dac, "315ArcTangent.htm");
                
            case 42 : return new FrmChangeLayer(dac, "700ChangeLayer.htm");
           
            case 37: return new FrmDrawClose(dac, "215DrawClose.htm");
           
            case 50 : return new FrmDataRecorder(dac, "940ToolsDataRecorder.htm");

            // Exact match only: "PointNumber" picks the point number form; any other value, null
            // included, gives the coordinate form, and both use the same help page.
            case 83 :
                       if( subkeyIn == ("PointNumber"))
                            return new FrmDuplicatePointNo(dac,"A02OpenPoints.htm");
                        return new FrmDuplicatePointCoordinate(dac,"A02OpenPoints.htm");
            case 76 : return new FrmEditDXFNames(dac, "930DXF_Layer.htm");
            
			case 41: return new FrmEraseObject(dac, "500EraseObject.htm");

            case 51: return new FrmEraseTriangle(dac, "507EraseTriangle.htm");
            
            case 58 : return new FrmExportCSV(dac, "XXX.htm");
            case 56 : return new FrmExportLandXML(dac, "XXX.htm");

            
            case 12: return new FrmHalfAngle(dac, "225DrawHalfAngle.htm");
            case 9: return new FrmLine(dac, "205DrawLine.htm");

            // The subkeys "ToolBars" and "PlugIns" pick their own forms; anything else, null
            // included, opens the generic list selection form.
            case 79 :
                       if( subkeyIn == ("ToolBars"))
                            return new FrmToolBars(dac, "XXX.htm" );
                        if( subkeyIn == ("PlugIns"))
                            return new FrmPlugins (dac,"905ToolsPlugins.htm");
                        return new FrmListSelection(dac, "925ToolsListSelection.htm");
                
            case 45 : return new FrmSavedViews(dac, "150ViewLoad.htm");
            case 40 : return new FrmMessages(dac, "135ViewMessages.htm");
                
            // The same FrmInputSetting class with the same two flags is also reached from keys 11
            // and 62, so one form class serves several commands.
            case 23 : return new FrmInputSetting(dac, "260DrawPencil.htm", false , true );
            
            
            
            case 59: return new FrmMirrorEntity(dac, "xxx.htm");
            case 33: return new FrmShiftEntities(dac, "710ChangeDatum.htm");
            
            case 10: return new FrmOffset(dac, "220DrawOffset.htm");
            case 54: return new FrmOffsetParallelString(dac, "220DrawOffsetParallelString.htm");
            case 52: return new FrmOffsetPoint(dac, "220DrawOffsetPoint.htm");
            case 53: return new FrmOffsetPointBatch(dac, "220DrawOffsetPointBatch.htm");
            
            case 65: return new FrmToolsOptions( dac,"900ToolsOptions.htm");
            
            case 39 : return new FrmPlot(dac, "A25FilePlotWindow.htm");
            case 48: return new FrmPointSelectionDialog(dac, "B10LoadPointSelection.htm", false , false );
            case 5 : return new FrmPoint(dac, "200DrawPoint.htm");
            
            case 27 : return new  FrmQueryPoint  (dac, "600QueryPoint.htm");
            
            case 43 : return new FrmChangeAttributes(dac, "715ChangeAttributes.htm");
            case 30 : return new FrmQueryArc(dac, "610QueryArc.htm");
            case 31 : return new FrmQueryArcOffset(dac, "620QueryArcOffset.htm");
            case 32 : return new FrmQueryArea(dac, "625QueryArea.htm");
            
            case 28 : return new FrmQueryLine(dac, "605QueryLine.htm");
            case 29 : return new FrmQueryOffset(dac, "615QueryOffset.htm");

            case 55: return new FrmRotateEntity(dac, "712ChangeRotate.htm");
            case 36: return new FrmScaleEntity(dac, "717ChangeScale.htm");

            
            case 17: return new FrmSegmentArc(dac, "325SegmentArc.htm");
            case 13: return new FrmSegmentLine(dac, "240DrawSegmentLine.htm");
            
            case 44 : return new FrmSetout(dac, "A15FileSetout.htm");

            // Unlike the other subkey tests, this one checks for null first and uses Contains, so
            // any subkey holding "Table", such as "StringTable", selects the table form.
            case 49 :
                if (subkeyIn != null && subkeyIn.Contains("Table"))
                    return new FrmStringTable(dac, "2500DrawString.htm");
                return new FrmString(dac, "2500DrawString.htm");
            
            case 34: return new FrmLocalisation(dac, "705ChangeTransform.htm");

            case 38 : return new FrmSurfaceCreate (dac, "800TerrainCreate.htm");
            case 57 : return new FrmTerrainSection (dac, "812TerrainSection.htm");
            
            case 24: return new FrmText(dac, "400TextAdd.htm");

            case 35 : return new FrmTransformEntities(dac, "705ChangeTransform.htm");
            
            // Only the exact subkey "40.Set.Next.Point.No" opens the input setting form on the
            // traverse help page; every other value opens FrmTraverse.
            case 11: if (subkeyIn == "40.Set.Next.Point.No" )
                        return new FrmInputSetting (dac, "210DrawTraverse.htm", false, true );

                    return new FrmTraverse (dac, "210DrawTraverse.htm");

            // Keys 46 and 47 build the same form with the same help page; the key passed on is the
            // only thing that differs between them.
            case 46: return new FrmTrimExtendLine(dac, "242DrawTrimExtend.htm", key);
            case 47: return new FrmTrimExtendLine(dac, "242DrawTrimExtend.htm", key);
             case 26 : return new FrmZoomScale(dac, "120ViewScale.htm");
           
             // both symbol and linetype use this form
            case 68 : return new FrmSaveSymbol(dac, "035SymbolsAndLinetypes.htm", key);
            case 70: return new FrmSaveTitleBlock(dac, "040TitleBlocks.htm");
                
            // Built the same way as key 68; only the key handed to the form differs.
            case 69 : return new FrmSaveSymbol(dac, "035SymbolsAndLinetypes.htm", key);
        
           
            case 86: return new FrmAnnotationSettings(dac, "9500ToolsAnnotationSettings.htm");
            
            // Key 62 compares its subkey exactly and has no fallback form; "TipOfTheDay" and
            // "TipOfTheDay2" build identical forms, and the three About subkeys differ only in the
            // help page.
            case 62: if (subkeyIn == "SaveCurrentView")
                        return new FrmInputSetting(dac, "XXX.htm", false, true);
                     if (subkeyIn == "About")
                        return new FrmAbout(dac, "XXX.htm");
                     if (subkeyIn == "About.Merge")
                        return new FrmAbout(dac, "A10FileMerge.htm");
                     if (subkeyIn == "About.Volume")
                        return new FrmAbout(dac, "810TerrainVolume.htm");
                     if (subkeyIn == "DefaultLayerChangeContext")
                        return new FrmChangeCurrentLayerContext(dac, "730DefaultChangeContext.htm");
                     if (subkeyIn == "Register" )
                        return new FrmRegister(dac, "9510HelpRegister.htm");
                     if (subkeyIn == "TipOfTheDay")
                        return new FrmTipOfTheDay(dac, "9510Tipoftheday.htm" );
                     if (subkeyIn == "TipOfTheDay2")
                        return new FrmTipOfTheDay(dac, "9510Tipoftheday.htm" );
                     if( subkeyIn == "LandXMLOpen" )
                        return new FrmLandXMLOpen(dac, "A03OpenLandXML.htm") ;
                     
                     // Reached with a null or unlisted subkey; its message differs from the
                     // default case, so the two failures can be told apart.
                     throw new Exception(" MODAL Form not VALID ");
                
            // Keys 67 and 66 share FrmLoadFile and differ only in the help page passed.
            case 67: return new FrmLoadFile(dac, "915ToolsSymbol.htm");

            case 66: return new FrmLoadFile(dac, "910ToolsLinetype.htm");

            case 92 : return new FrmLoadToolBar(dac, "xxx.htm"); 
            case 91: return new FrmCodeSettings(dac, "040CodeSettings.htm");
                
            case 2: return new LayerDialog(dac, "C000LayerMenu.htm", false, true);
                
            case 89 : return new FrmJobWizard(dac, "xxx.htm");

            case 64 : return new FrmPlotSettings(dac, "A20FilePlotSettings.htm");
            case 93 : return new FrmFilePreview(dac, "xxx.htm");

            case 73: return new FrmChangeLayerContext(dac, "720LayerChangeContext.htm");
            case 82 : return new FrmViewSettings(dac, "130ViewDisplay.htm");
            case 87: return new FrmEraseAnnotationLayers(dac, "520ClearAnnotationLayers.htm");
            case 72: return new FrmSurfaceSettings(dac, "805TerrainSettings.htm");
       
            case 75 : return new FrmGetSpecialName(dac, "019SpecialNames.htm");
            
            case 84  : return new FrmAsciiOpen(dac, "A02OpenPoints.htm");
            
                // Any key without a case, negative values included, throws instead of returning
                // null.
                default:
                   throw new Exception(" Form not VALID ");			
            } // end switch
        }       

    }

   
} ///////////////////    end namespace

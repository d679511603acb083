/*
 * Rebuilds one layer of a loaded MCD drawing and saves the result beside the source as a new file.
 * RepairPS keeps only the layer's texts that match a layer name or the values 12 or 11. It
 * replaces the layer's lines with runs of consecutive point numbers that exist in the drawing's
 * point list. It then writes the whole drawing under a NEW-suffixed name and exits the
 * application.
 */
using System.IO;
using System.Windows.Forms;
using System.Collections;
using File_MCD;
using ControlBase.CaldeLin;

namespace Utility {
    public class Repair {
        public static void RepairPS(MCD_Data mcd, string fileName, string layerName) {
            UndoRedoList<MCtext> newTxts = new(false);
            ArrayList ptList = new();
            UndoRedoList<MCline> newLines = new(false);

            foreach (MClayer l in mcd.MClayerlist) {
                if (l.name == layerName) {
                    uint last, pt;

                    foreach (MCtext mt in l.texts)
                        foreach (MClayer ml in mcd.MClayerlist)
                            if (mt.str == ml.name || mt.str == "12" || (mt.str == "11" && ml.on == 'y')) {
                                MCtext t = new();
                                if (mt.str == ml.name)
                                    t.str = ml.name;
                                else {
                                    t.str = mt.str;
                                    t.e = mt.e;
                                    }
                                newTxts.Add(t);
                                break;
                                }
                    l.texts.Clear();
                    l.texts = newTxts;
                    l.ntxts = (uint)newTxts.Count;

                    // Each point number in a line's from-to-topt range is collected, in order,
                    // when a point with that ptno exists in the drawing.
                    foreach (MCline ml in l.lines) {
                        for (uint p = ml.from; p <= ml.topt; p++)
                            foreach (MCfilept mp in mcd.MCfileptlist)
                                if (p == mp.ptno) {
                                    ptList.Add(p);
                                    break;
                                    }
                        }


                    last = pt = 0;
                    foreach (uint p in ptList) {
                        if (last == 0)
                            pt = last = p;
                        else if (p == last + 1)
                            last = p;
                        else {
                            AddPtRange(newLines, ref pt, ref last);
                            pt = last = p;
                            }
                        }
                    AddPtRange(newLines, ref pt, ref last);

                    l.lines.Clear();
                    l.lines = newLines;
                    l.nlins = (uint)newLines.Count;
                    }
                }

            string gpsFile;

            gpsFile = Path.GetFileNameWithoutExtension(fileName);
            // dir/job.mcd is written as dir/jobNEW.mcd.
            fileName = Path.Combine(Path.GetDirectoryName(fileName), gpsFile) + "NEW.mcd";
            mcd.Name(fileName);
            mcd.WriteMCDFile();

            MessageBox.Show("Successfully created new file: " + fileName + ". Exiting application.", "File Load Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Application.Exit();
            }

        private static void AddPtRange(UndoRedoList<MCline> lines, ref uint start, ref uint end) {
            MCline l = new();
            l.from = start;
            l.topt = end;
            lines.Add(l);
            }

        }
    }

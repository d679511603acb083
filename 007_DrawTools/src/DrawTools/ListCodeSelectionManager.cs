/*
 * Keeps a two-level list of layers and their codes. LoadList builds it from a code support file
 * and SaveFile writes it back. Layers get keys below 1000, and each code gets its layer key times
 * 1000 plus a running number. So key / 1000 recovers the parent layer, and the range
 * k*1000..k*1000+999 holds all codes of layer k; every query method here depends on this split at
 * 1000. The lookups only scan TheList, so they see only what the last LoadList and later edits
 * left there. In "All" mode LoadList also loads symbol and linestyle lists, uses them to describe
 * entries, and adds default layers and codes for symbols the file lacks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Data;
using CommonSettings;
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListCodeSelectionManager : ListEntityManager
    {
        private DrawAreaControl _Dac;
        /// <summary>
        /// Highest layer key given out so far; codes are keyed as layerCount * 1000 + n. Because it
        /// is a field, its value carries over from one LoadList call to the next.
        /// </summary>
        private int layerCount;

        public ListCodeSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListCodeEntity);
        }

        /// <summary>
        /// Returns a manager already loaded in plain mode: a null func becomes "None", and no
        /// images or "All" extras are loaded.
        /// </summary>
        public static ListCodeSelectionManager CreateListCodeSelectionManager(DrawAreaControl dac)
        {
            ListCodeSelectionManager codeMng = new ListCodeSelectionManager(dac);
            codeMng.LoadList(null, false);

            return codeMng;
        }

        /// <summary>
        /// Writes each named layer and its codes to the code support file and returns the path it
        /// last tried. It first tries the file found for the current job, then the support folder,
        /// and if opening fails it retries in the data-files folder with a message.
        /// </summary>
        public string SaveFile() 
        {
            string name = _Dac.NameMng.GetNameString("valronia.cod");

            // See if current job has code values
            string fullFile = Utility.FindSupportFile(_Dac, name, _Dac.DocMng.FileOrMergeFileName, true);
            // No file was found for the current job, so the path is built in the general support
            // folder instead.
            if (String.IsNullOrEmpty(fullFile))
            {
                fullFile = string.Format("{0}{1}{2}", _Dac.GetApp().PgmSet.GetGeneralSettings.SupportPath, Path.DirectorySeparatorChar, name);
            }
    
            if (!String.IsNullOrEmpty(fullFile))
            {
                // Save all the current layer lines.
                ArrayList layerList = GetDisplayData("Layers", 0);

                // Opened in write mode. A false result from OpenDocument triggers one more try
                // with the same file name in the data-files folder.
                FileManagerBase fmb = new FileManagerBase(_Dac.GetApp().PgmSet, _Dac.DocMng);
                fmb.CurrentOpenType = FileManagerBase.OpenType.Write;
                bool isOpen = fmb.OpenDocument(fullFile, "cod");
                if (!isOpen)
                {
                    // The message tells the user whether the retry in the data-files folder
                    // worked.
                    fullFile = string.Format("{0}{1}{2}", _Dac.GetApp().PgmSet.GetGeneralSettings.DataFiles, Path.DirectorySeparatorChar, name);
                    isOpen = fmb.OpenDocument(fullFile, "cod");
                    if (!isOpen)
                    {
                        Base.MessageBox.Show(PDN_Resources.GetStringNeverEmpty("mc.Layer.Codes.Save.Error"));
                    }
                    else
                    {
                        Base.MessageBox.Show(PDN_Resources.GetStringNeverEmpty("mc.Layer.Codes.Save.To.Data"));
                    }
                }

                // If both opens failed, nothing is written, but the path of the last attempt is
                // still returned.
                if (isOpen)
                {
                    if (layerList.Count > 0)
                    {
                        // Sorting puts equal names next to each other, which the previous-name
                        // check below needs in order to skip duplicates. It also makes the file's
                        // layer order alphabetical.
                        layerList.Sort();

                        string previous = "";

                        foreach (string layer in layerList)
                        {
                            ListCodeEntity layerReport = null;
                            if (layer != previous)
                            {   // Skip over duplicate layers
                                previous = layer;

                                // Finds the first layer entry with this exact name and all codes
                                // in its key range. layerReport stays null when no layer has the
                                // name.
                                ArrayList codeList = GetLayerCodes(layer, ref layerReport);
                                // Skips default layers added from the symbol list and the key-0
                                // "All" entry. Codes are not filtered, so every code in a written
                                // layer's range is saved, default codes included.
                                if (layerReport != null && !layerReport.DefaultEntry && layerReport.Key > 0)
                                {
                                    // Write Layer
                                    fmb.fprintf(layerReport.GetLayerLine() + "\n");

                                    // Write Layer Codes
                                    foreach (ListCodeEntity codeReport in codeList)
                                    {
                                        fmb.fprintf(codeReport.GetCodeLine() + "\n");
                                    }
                                }
                            }
                        }
                    }
                    // A closing blank line is written even when no layer was written.
                    fmb.fprintf("\n");
                    fmb.Close();

                }

                // Dispose runs whether or not either open succeeded.
                fmb.Dispose();
            }
            else
            {
                fullFile = PDN_Resources.GetString("mc.Bad.Support.Path.Text");
            }

            return fullFile;
        }

        /// <summary>
        /// Rebuilds the list from the code support file. With func "All" it adds a key-0 summary
        /// entry, loads symbols and linestyles to describe entries and attach icons, and afterwards
        /// adds defaults for symbols the file lacks. Any other value loads only what the file
        /// holds, with empty descriptions. loadImages is passed to the symbol load, so icons exist
        /// only when it is true.
        /// </summary>
        public void LoadList(string func, bool loadImages)
        {
            TheList.Clear();
            Key = -1;

            // Null or empty becomes "None", so only the exact string "All" turns on the extra
            // work.
            if (String.IsNullOrEmpty(func))
            {
                func = "None";
            }
            ListCodeEntity entity = null;
            string fullFile = Utility.FindSupportFile(_Dac, _Dac.NameMng.GetNameString("valronia.cod"), _Dac.DocMng.FileOrMergeFileName, true);

            // Key 0 is below 1000, so layer queries return this entry; SaveFile skips it through
            // its Key > 0 test.
            if (func == "All")
            {
                entity = new ListCodeEntity(0, PDN_Resources.GetString("mc.Name.All.Codes.Text"), fullFile, 0, "", false, false);
                entity.layername = "N/A";
                Add(entity);
            }

            string layer = "";
            string linestyle = "";
            string model = "";
            // numbers counts codes within the current layer and is incremented before use. So the
            // first code of a layer gets n = 2; for example, layer 3 gives key 3002.
            int numbers = 1;
            int colour = 0;
            // Holds the name of every code added so far. It is used to drop later duplicates and,
            // in "All" mode, to find symbols the file did not define.
            SortedList layerChecker = new SortedList();

            ListSymbolSelectionManager layers = null;
            ListSymbolSelectionManager lines = null;
            if (func == "All")
            {
                layers = new ListSymbolSelectionManager(_Dac);
                lines = new ListSymbolSelectionManager(_Dac);
                // Symbols load with square small icons when loadImages is true. Linestyles load
                // names only, because they are used just for HasSymbol checks.
                layers.LoadList(File_MCD.MC_Constants.SymbolType.Symbol, "", 0, loadImages, false, false, false, true);
                lines.LoadList(File_MCD.MC_Constants.SymbolType.Linestyle, "", 0);
            }

            // Read the support file
            if (!string.IsNullOrEmpty(fullFile))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(fullFile))
                    {
                        int lineNo = 0;
                        int commaNo = 0;
                        // Starts true so the first layer line does not add an automatic code for a
                        // previous layer that does not exist.
                        bool impliedLayer = true;
                        // Layer name given to codes; it stays "N/A" for codes that come before the
                        // first layer line.
                        string defaultLayerName = "N/A";

                        string inStr;
                        while ((inStr = sr.ReadLine()) != null)
                        {
                            // Lines of four characters or fewer are ignored. A leading space marks
                            // a code line, and anything else is a layer line.
                            if (!String.IsNullOrEmpty(inStr) && inStr.Length > 4)
                            {
                                string firstObj = inStr.Substring(0, 1);
                                if (firstObj == " ")
                                {   // There is a space in the first column.
                                    // Setting impliedLayer back to true records that the current
                                    // layer has a code, so no automatic code is added for it.
                                    model = "";
                                    impliedLayer = true;
                                    StringBuilder data = new StringBuilder();

                                    // Runs of spaces are squeezed and the line is split on space
                                    // and tab. The first token is the code name and the rest are
                                    // joined with commas; for example, " ABC Y N" gives model ABC
                                    // and data "Y, N,".
                                    string[] objs = Utility.StringSpaceStrip(inStr.Trim()).Split(new Char[] { ' ', '\t' });
                                    if (null != objs && objs.Length > 0)
                                    {   // Clean too many spaces and join with comma seperator.

                                        commaNo = 0;
                                        foreach (string obj in objs)
                                        {   // Turn it into a lookalike layer line.
                                            
                                            string newStr = obj.Trim();
                                            if (String.IsNullOrEmpty(obj))
                                            {   // Nothing to do.
                                            }
                                            else
                                            {   // Process the text
                                                if (commaNo == 0 && newStr.Length > 0)
                                                {   // Code Name
                                                    model = newStr;
                                                    ++commaNo;
                                                }
                                                else
                                                {
                                                    if (commaNo > 1)
                                                    {   // Add seperator
                                                        // The separator is added only from the third token
                                                        // on, so the first data token has no comma before
                                                        // it.
                                                        data.Append(", ");
                                                    }
                                                    data.Append(obj);
                                                    ++commaNo;
                                                }
                                            }
                                        }
                                        data.Append(",");
                                    }

                                    // We now have a Model and Report...
                                    if (!String.IsNullOrEmpty(model))
                                    {
                                        // Upper-casing makes the Y flags case-insensitive.
                                        string reportData = data.ToString().ToUpper();

                                        string dataStr = "";
                                        bool dataContours = false;
                                        bool dataBreaklines = false;

                                        // Only "All" mode builds a description. Otherwise dataStr
                                        // stays empty and only the contour flag is worked out.
                                        if (func == "All")
                                        {   // Code or code with symbol...
                                            // The lookup uses the upper-cased code name, and
                                            // HasSymbol compares it exactly with the stored names.
                                            if (layers.HasSymbol(model.ToUpper()))
                                            {
                                                // Contour test: a token ending in Y that is followed
                                                // by another token. For example, "Y, N," matches but
                                                // "N, Y," does not, because the last token is
                                                // followed only by a comma.
                                                if (reportData.Contains("Y, "))
                                                {   // Include contours are symbol
                                                    dataStr = reportData + " Contourable, Symbol found";
                                                    dataContours = true;
                                                }
                                                else
                                                {
                                                    dataStr = reportData + " Symbol found";
                                                }
                                            }
                                            else
                                            {
                                                if (reportData.Contains("Y, "))
                                                {   // Include contours are symbol
                                                    dataStr = reportData + " Contourable";
                                                    dataContours = true;
                                                }
                                                else
                                                {
                                                    // With no flag or symbol to report, the description
                                                    // is the data with its trailing comma removed.
                                                    dataStr = reportData.TrimEnd(new char[] { ',' });
                                                }
                                            }
                                        }
                                        else if (reportData.Contains("Y, "))
                                        {
                                            dataContours = true;
                                        }

                                        // Duplicate code names are dropped. Only the first one in
                                        // the file is kept, under the layer that was current at
                                        // that point.
                                        if (!layerChecker.ContainsKey(model))
                                        {
                                            if (layerCount == 0)
                                            {   // Codes before any layer line get an implied layer to hold their keys.
                                                ++layerCount;
                                                entity = new ListCodeEntity(layerCount, defaultLayerName, "", colour, "", false, false);
                                                Add(entity);
                                            }
                                            ++numbers;
                                            // Worked key: the third code under layer 2 has numbers
                                            // 4, giving key 2004, inside that layer's 2000..2999
                                            // range.
                                            entity = new ListCodeEntity(layerCount * 1000 + numbers, model, dataStr, colour, "", dataContours, dataBreaklines);
                                            entity.layername = defaultLayerName;
                                            if (layers != null)
                                            {
                                                // The icon is null when images were not loaded or no
                                                // symbol has this name.
                                                entity.SetImage(layers.GetSymbolIcon(model.ToUpper(), true));
                                            }
                                            layerChecker.Add(model, true);
                                            Add(entity);
                                        }
                                    }

                                    ++lineNo;
                                }
                                else
                                {   // There is no space in the first column.
                                    // When the previous layer line had no code lines, a code named
                                    // after that layer is added to it and marked contourable. So
                                    // an empty layer still gets a code when another layer line
                                    // follows it.
                                    if (!impliedLayer)
                                    {   // No models in previous layer, so create an automatic layer...
                                        ++numbers;
                                        entity = new ListCodeEntity(layerCount * 1000 + numbers, layer, layer, colour, "", true, false);
                                        entity.layername = layer;
                                        Add(entity);
                                    }

                                    // Cleared so that values from the previous layer line never
                                    // carry into this one.
                                    defaultLayerName = "";
                                    layer = "";
                                    linestyle = "";

                                    StringBuilder data = new StringBuilder();

                                    // Tokens are the layer name, a colour number, a linestyle
                                    // name, then further fields. For example, "ROAD 3 DASH Y"
                                    // gives layer ROAD, colour 3, linestyle DASH and data "3,
                                    // DASH, Y,".
                                    string[] objs = Utility.StringSpaceStrip(inStr.Trim()).Split(new Char[] { ' ', '\t' });
                                    if (null != objs && objs.Length > 0)
                                    {   // Clean too many spaces and join with comma seperator.

                                        commaNo = 0;
                                        foreach (string obj in objs)
                                        {   // Turn it into a lookalike layer line.

                                            string newStr = obj.Trim();
                                            if (String.IsNullOrEmpty(obj))
                                            {   // Nothing to do.
                                            }
                                            else
                                            {   // Process the text
                                                if (commaNo == 0 && newStr.Length > 0)
                                                {   // Layer Name
                                                    defaultLayerName = layer = newStr;
                                                    ++commaNo;
                                                }
                                                else
                                                {
                                                    if (commaNo > 1)
                                                    {   // Add seperator
                                                        data.Append(", ");
                                                    }
                                                    data.Append(obj);

                                                    if (commaNo == 1)
                                                    {   // Colour
                                                        // A colour token that does not parse as an integer
                                                        // leaves colour at 0 instead of stopping the load.
                                                        // Code lines that follow take this same colour
                                                        // value.
                                                        colour = 0;
                                                        try
                                                        {
                                                            colour = int.Parse(obj);
                                                        }
                                                        catch { }
                                                    }
                                                    else if (commaNo == 2)
                                                    {   // Linestyle
                                                        linestyle = obj;
                                                    }

                                                    ++commaNo;
                                                }
                                            }
                                        }
                                        // The trailing comma lets a final Y token match the ", Y,"
                                        // breakline test, as in "3, DASH, Y,".
                                        data.Append(",");
                                    }

                                    // We now have a Layer and Report...
                                    if (!String.IsNullOrEmpty(layer))
                                    {
                                        string reportData = data.ToString().ToUpper();

                                        string dataStr = "";
                                        bool dataContours = false;
                                        bool dataBreaklines = false;

                                        // As in the code branch, descriptions are built only in
                                        // "All" mode. HasSymbol returns false for an empty or "0"
                                        // linestyle.
                                        if (func == "All" && lines != null)
                                        {   // Code or code with symbol...
                                            if (lines.HasSymbol(linestyle))
                                            {
                                                if (reportData.Contains(", Y,"))
                                                {   // Include breaklines are linestyle
                                                    dataStr = reportData + " Breakline, Linestyle Found";
                                                    dataBreaklines = true;
                                                }
                                                else
                                                {
                                                    dataStr = reportData + " Linestyle Found";
                                                }
                                            }
                                            else
                                            {
                                                if (reportData.Contains(", Y,"))
                                                {   // Include breaklines are linestyle
                                                    dataStr = reportData + " Breakline";
                                                    dataBreaklines = true;
                                                }
                                                else
                                                {
                                                    dataStr = reportData.TrimEnd(new char[] { ',' });
                                                }
                                            }

                                        }
                                        else if (reportData.Contains(", Y,"))
                                        {
                                            dataBreaklines = true;
                                        }

                                        // Marks the new layer as having no codes until a code line
                                        // arrives. numbers restarts so the layer's first code gets
                                        // n = 2.
                                        impliedLayer = false;
                                        ++layerCount;
                                        entity = new ListCodeEntity(layerCount, layer, dataStr, colour, linestyle, dataContours, dataBreaklines);
                                        Add(entity);
                                        numbers = 1;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any read or parse error ends the load with a message naming the last layer
                    // seen and the file. Entries added before the error stay in the list.
                    _Dac.GetApp().Show("Last layer: " + layer + String.Format(".  Error Opening/Reading: {0}", fullFile));
                }
            }

            // Now check the layers object list...
            int testKey = layerCount;

            // testKey tracks the highest layer key given out. This keeps new default layers above
            // every existing layer, even after layerCount is moved back to an existing layer's key
            // below.
            if (func == "All" && layers != null)
            {   // Find layers that are not currently loaded from the support file.
                foreach (ListSymbol symbol in layers.TheList)
                {
                    // A symbol counts as covered when its name, or its valid-name form, is already
                    // a loaded code.
                    if (!layerChecker.ContainsKey(symbol.ShortName) && !layerChecker.ContainsKey(CStools.GetValidName(symbol.ShortName, true)))
                    {   
                        // Check if layer already exists with a default code...
                        ArrayList existing = GetLayerCodes(symbol.ShortName, ref entity);
                        // No layer has the symbol's name, so a default layer is added for it with
                        // the next free key and colour 1.
                        if (entity == null)
                        {   // Add the layer.
                            ++testKey;
                            layerCount = testKey;
                            entity = new ListCodeEntity(layerCount, symbol.ShortName, "", 1, "", false, false);
                            entity.DefaultEntry = true;
                            Add(entity);
                            numbers = 1;
                        }
                        else
                        {
                            // A layer with that name exists, so the new code goes after its codes.
                            // For example, three existing codes give numbers 5, so the key is
                            // k*1000 + 5; this follows the last code when they run from k*1000 + 2
                            // without gaps.
                            layerCount = (int)entity.Key;
                            numbers = existing.Count + 2;
                        }

                        // Add the code.
                        string validName = CStools.GetValidName(symbol.ShortName, true);
                        // The code uses the valid-name form. Recording it in layerChecker stops a
                        // later symbol with the same valid name from adding it again.
                        entity = new ListCodeEntity(layerCount * 1000 + numbers, validName, "", 1, "", false, false);
                        entity.layername = validName;
                        entity.SetImage(layers.GetSymbolIcon(validName, true));
                        entity.DefaultEntry = true;
                        Add(entity);
                        layerChecker.Add(validName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns "BASE" when the code is not found, because GetCodeAttributes then leaves layer
        /// unchanged.
        /// </summary>
        public string GetCodeLayername(string code)
        {
            string layer = "BASE";
            string linetype = "";
            bool con = false;
            bool brk = false;
            int coloKey = 1;

            GetCodeAttributes(code, ref layer, ref linetype, ref con, ref brk, ref coloKey);
            return layer;
        }

        /// <summary>
        /// Finds the first code entry whose name matches exactly and takes its layer from key /
        /// 1000; for example, 3005 gives layer 3. The ref values are then filled from that layer.
        /// Returns the layer key, or -1 when the code or its layer is missing; in that case the
        /// caller's values are kept, except con, which is set as soon as the code is found.
        /// </summary>
        public int GetCodeAttributes(string code, ref string layer, ref string linetype, ref bool con, ref bool brk, ref int colour)
        {
            int returnVal = -1;

            long key = -1;
            long parent = -1;
            foreach (ListCodeEntity report in TheList)
            {
                if (report.Key > 999 && report.ShortName == code)
                {
                    key = report.Key;
                    con = report.contour;
                    break;
                }
            }

            if (key > -1)
            {
                parent = key / 1000;

                ListCodeEntity sub = ReadRecord(parent);
                if (sub != null)
                {   
                    layer = sub.ShortName;
                    linetype = sub.LinestyleName;
                    brk = sub.breakline;
                    returnVal = (int)parent;

                    colour = sub.colourKey;
                    // A linestyle of "0" is reported as no linestyle.
                    if (linetype == "0")
                    {
                        linetype = "";
                    }
                }
            }
            return returnVal;
        }

        // func = "Layers", "Codes"
        public ArrayList GetListEntities(string func, int key)
        {
            // "Layers" returns every key below 1000, including the key-0 "All" entry. "Codes" with
            // key 0 returns every code; with key k it returns codes in k*1000..k*1000+999, so 3
            // gives 3000..3999. Any other func returns an empty list.
            ArrayList reportList = new ArrayList();
            int start = key * 1000;
            int end = start + 999;

            foreach (ListEntityBase report in TheList)
            {
                if (func == "Layers")
                {
                    if (report.Key < 1000)
                    {
                        reportList.Add(report);
                    }
                }
                else if (func == "Codes")
                {
                    if (key == 0)
                    {
                        if (report.Key > 999)
                        {
                            reportList.Add(report);
                        }
                    }
                    else
                    {
                        if (report.Key >= start && report.Key <= end)
                        {
                            reportList.Add(report);
                        }
                    }
                }
            }

            return reportList;
        }

        /// <summary>
        /// Finds the first layer with this exact name and returns its codes. With no match, layer
        /// is null and the key stays -1, so the range -1000..-1 matches none of the keys this class
        /// creates and the list is empty.
        /// </summary>
        public ArrayList GetLayerCodes(string layername, ref ListCodeEntity layer)
        {
            layer = null;
            long key = -1;
            foreach (ListCodeEntity report in TheList)
            {
                if (report.Key < 1000 && layername == report.ShortName)
                {
                    layer = report;
                    key = report.Key;
                    break;
                }
            }

            return GetListEntities("Codes", (int)key);
        }

        /// <summary>
        /// Uses the same layer/code split as GetListEntities but returns names, and "Codes" covers
        /// the codes of all layers.
        /// </summary>
        public ArrayList GetDisplayData(string func, long key)
        {
            ArrayList reportList = new ArrayList();

            foreach (ListEntityBase report in TheList)
            {
                if (func == "Layers")
                {
                    if (report.Key < 1000)
                    {
                        reportList.Add(report.ShortName);
                    }
                }
                else if (func == "Codes")
                {
                    if (report.Key > 999)
                    {
                        reportList.Add(report.ShortName);
                    }
                }
            }

            return reportList;
        }

        /// <summary>
        /// Builds tab-separated short and long names, one CRLF-ended line per entry, chosen by the
        /// same key rules as GetListEntities.
        /// </summary>
        public string GetGridDisplayData(string func, int key)
        {
            StringBuilder reportList = new StringBuilder();
            int start = key * 1000;
            int end = start + 999;

            foreach (ListEntityBase report in TheList)
            {
                if (func == "Layers")
                {
                    if (report.Key < 1000)
                    {
                        reportList.Append(report.ShortName + "\t" + report.LongName + "\r\n");
                    }
                }
                else if (func == "Codes")
                {
                    if (key == 0)
                    {
                        if (report.Key > 999)
                        {
                            reportList.Append(report.ShortName + "\t" + report.LongName + "\r\n");
                        }
                    }
                    else
                    {
                        if (report.Key >= start && report.Key <= end)
                        {
                            reportList.Append(report.ShortName + "\t" + report.LongName + "\r\n");
                        }
                    }
                }
            }

            return reportList.ToString();
        }
        /// <summary>
        /// Returns the keys chosen by the same rules as GetListEntities.
        /// </summary>
        public ArrayList GetKeyData(string func, int key)
        {
            ArrayList reportList = new ArrayList();
            int start = key * 1000;
            int end = start + 999;

            foreach (ListEntityBase report in TheList)
            {
                if (func == "Layers")
                {
                    if (report.Key < 1000)
                    {
                        reportList.Add(report.Key);
                    }
                }
                else if (func == "Codes")
                {
                    if (key == 0)
                    {
                        if (report.Key > 999)
                        {
                            reportList.Add(report.Key);
                        }
                    }
                    else
                    {
                        if (report.Key >= start && report.Key <= end)
                        {
                            reportList.Add(report.Key);
                        }
                    }
                }
            }

            return reportList;
        }
        /// <summary>
        /// Clears the caller's list and refills it with every code name, in list order.
        /// </summary>
        public void GetCodeList(ref ArrayList codeList)
        {
            codeList.Clear();
            foreach (ListEntityBase report in TheList)
            {
                if (report.Key > 999)
                {
                    codeList.Add(report.ShortName);
                }
            }
        }

        /// <summary>
        /// Returns the entry cast to ListCodeEntity, or null when ReadRecordByKey finds nothing.
        /// </summary>
        public ListCodeEntity ReadRecord(long key)
        {
            ListEntityBase entity = ReadRecordByKey(key);
            if (entity != null)
            {
                return (ListCodeEntity)entity;
            }
            return null;
        }
    }
}

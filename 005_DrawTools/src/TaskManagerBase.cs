/*
 * Holds the per-task state of a drawing console and default behaviour that derived task managers
 * override. Most virtual members here do nothing or return a fixed default. Key/value traffic goes
 * through SetData and GetData: a few special keys map to fields, menu events or the command queue,
 * and every other key falls through to generalDataDictionary. Menu events sit on a stack whose
 * size decides IsEmpty and IsComplete, and queued follow-up commands are read back one at a time
 * through GetData("NextCommand"). The constructors call Clear, which disposes owned images and
 * saved bitmaps before the task type is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using CommonSettings;
using DrawTools.App;
using Base.Drawing;
using Base.Images;
using JaltaRa;

namespace DrawTools
{
    public class TaskManagerBase
    {
        protected AppManager App;

        public Base.Images.ImageList imageMng;

        public ConsoleMenuEvent CurrentEvent = null;
        public DgsTaskType CurrentTaskType;
        public DgsViewType CurrentViewType = DgsViewType.CutDrawTraceView;

        /// <summary>
        /// AddEvent pushes onto this stack, and Clear empties it; IsEmpty, IsComplete and
        /// PriorEvent all read its count.
        /// </summary>
        protected Stack<ConsoleMenuEvent> MenuEvents = new Stack<ConsoleMenuEvent>();
        /// <summary>
        /// In this class only ToggleEvent adds to this stack, pushing control ids that start with
        /// "Menu.".
        /// </summary>
        protected Stack<string> DisplayEvents = new Stack<string>();
        /// <summary>
        /// Works last in, first out: after AddPostCommands(new[] {"A","B"}), GetData("NextCommand")
        /// returns "B", then "A", then null. The 8 is only the starting capacity.
        /// </summary>
        protected Stack<string> nextCommandStack = new Stack<string>(8);

        /// <summary>
        /// Set by SetArrayData, returned by GetArrayData whatever key is asked for, and scanned by
        /// the "Set.Cutter.Mandrel.Screen.Key" branch of SetData.
        /// </summary>
        private ArrayList arrayData;

        /// <summary>
        /// Fallback store for every SetData key not handled by a special case. DictionaryToggle
        /// also uses the mere presence of a key as an on/off flag.
        /// </summary>
        public StringDataConcurrentDictionary generalDataDictionary = new StringDataConcurrentDictionary();

        /// <summary>
        /// Read-once: GetData("Message") returns this text and then resets it to empty.
        /// </summary>
        public string ErrorText = "";
        public string ErrorTextPrevious = "";
        public string ImageKey = "";
        public string LastCommand = "";
        public string ReturnCommand = "";
        protected string MenuReturnCommand = "";
        protected string ParentMenu = "";
        public string Product = "";

        public bool IsError = false;

        public bool CloseNow = false;
        public bool DisplayThanks = false;
        public bool TestMode = false;

        protected PointD ConsoleScale = new PointD();
        protected bool ConsoleRedrawNow = false;
        protected double _Offset = 0;
        protected double _Diameter = 0;

        /// <summary>
        /// Holds clones made by SetBitmapSaved; Clear disposes every non-null entry.
        /// </summary>
        protected SortedList<string, BitmapObject> bitmapsSaved = new SortedList<string, BitmapObject>();
        public RenameManager EntityRenameManager;

        public double Diameter {  get { return _Diameter;} }
        public double Offset { get { return _Offset; } }
        #region TaskManagerBase

        /// <summary>
        /// imageMng is still null here, so Clear only empties the menu stack and saved bitmaps.
        /// Product stays empty, so IsMill, IsLathe, IsCutStation and IsValronia are all false.
        /// </summary>
        public TaskManagerBase(AppManager Appin, DgsTaskType task)
        {
            App = Appin;
            Clear();
            CurrentTaskType = task;
        }

        /// <summary>
        /// Copies the X and Y values of the manager's console scale into this instance's own
        /// ConsoleScale.
        /// </summary>
        public TaskManagerBase(string currentSetName, DrawControlManager dcm , DgsTaskType task)
        {
            App = dcm.GetApp();
            Clear();
            // Product drives IsMill, IsLathe, IsCutStation and IsValronia. The comparison ignores
            // case.
            Product = dcm.DGS.machineType;
            ConsoleScale.X = dcm.ConsoleScale.X;
            ConsoleScale.Y = dcm.ConsoleScale.Y;
            CurrentTaskType = task;
            ParentMenu = currentSetName;
        }

        public void ClearError()
        {
            IsError = false;
            ErrorText = "";
        }
        public virtual void ClearCurrentMenuEvent()
        {
            ClearError();
        }
        /// <summary>
        /// Leaves the command queue, DisplayEvents, generalDataDictionary and arrayData untouched.
        /// After it runs imageMng is null, so GetBitmapData returns null and SetBitmapData does
        /// nothing until a new image list is assigned.
        /// </summary>
        public void Clear()
        {
            MenuEvents.Clear();
            if (imageMng != null)
            {
                imageMng.Clear(true);
            }
            imageMng = null;
            // The loop only reads the collection while disposing values. Setting bmp to null
            // affects just the local, and the entries are removed afterwards by
            // bitmapsSaved.Clear.
            foreach(string key in bitmapsSaved.Keys)
            {
                BitmapObject bmp = bitmapsSaved[key];
                if(bmp != null)
                {
                    bmp.Dispose();
                    bmp = null;
                }
            }
            bitmapsSaved.Clear();
        }
        public virtual void StartSetup(string currentSetupName, bool finished)
        {
        }
        public virtual string Close()
        {
            Clear();
            return "";
        }
        public virtual void SetData(string func)
        {
            SetData(func, "");
        }
        public virtual void SetData(string func, bool data)
        {
            SetData(func, ((data) ? "true" : "false"));
        }
        /// <summary>
        /// Each recognised key is handled and returns early. "ImageKey" and "Message" go into
        /// fields rather than the dictionary, so only GetData, not IsData, sees them. Any other key
        /// is stored or overwritten through DictionaryStore.
        /// </summary>
        public virtual void SetData(string func, string data)
        {
            if (func == "menu.return.command")
            {
                MenuReturnCommand = data;
                return;
            }
            if (func == "ImageKey")
            {
                ImageKey = data;
                return;
            }
            if (func == "ClearImages")
            {
                imageMng.Clear(true);
                return;
            }
            if (func == "ClearMenuImages")
            {
                imageMng.ClearByPrefix("Menu");
                return;
            }
            if (func == "Message")
            {
                ErrorText = data;
                return;
            }

            // Each arrayData entry is read as "name:number". The loop runs from the last entry to
            // the first. The first pass always takes the last entry's name, and each earlier entry
            // whose number is above focus replaces it. For example, with ["A:10","B:20","C:30"]
            // and focus "15", the result goes "C", then "B", then stays "B". With null or empty
            // arrayData nothing is stored.
            if (func == "Set.Cutter.Mandrel.Screen.Key")
            {
                string focus = data;
                string options = "";
                int ix = -1;
                if (arrayData != null)
                {
                    ix = arrayData.Count - 1;
                }
                if (ix < 0) { return; }
                for (int o = ix; o > -1; o--)
                {
                    string text = arrayData[o].ToString();
                    int pos = text.IndexOf(":");
                    if (string.IsNullOrEmpty(options) || Base.Tools.MCatoi(focus) < Base.Tools.MCatoi(text.Substring(pos + 1)))
                    {
                        options = text.Substring(0, pos);
                    }
                }
                // Goes back through SetData, which finds no special case and so stores the chosen
                // name in the dictionary.
                SetData("Cutter.Screen.Key", options);
                return;
            }

            DictionaryStore(func, data);

        }
        public virtual bool IsDirty()
        {
            return false;
        }
        public virtual void SetConsoleScale(PointD scale)
        {
            ConsoleScale.Copy(scale);
        }
        /// <summary>
        /// The int casts truncate toward zero: X = 101 with scale 1.5 gives 151.5, which becomes
        /// 151.
        /// </summary>
        public virtual void ApplyConsoleScale(ref PointI location)
        {
            location.X = (int)(location.X * ConsoleScale.X);
            location.Y = (int)(location.Y * ConsoleScale.Y);

        }
        public virtual void SetDiameter(double data)
        {
            _Diameter = data;
        }
        public virtual void SetOffset(double data)
        {
            _Offset = data;
        }
        public virtual void SetReadouts(string switches)
        {

        }
        public virtual void SetReadoutVisible(int ix, bool visible)
        {

        }
        public virtual void SetTemporaryReadoutVisible(int ix)
        {

        }
        public virtual void SetTemporaryReadoutInVisible(int ix)
        {

        }
        public virtual void RestoreReadoutVisible(int ix)
        {

        }
        public virtual bool IsReadoutReadonly(ref string cmd)
        {
            return false;
        }
        /// <summary>
        /// The default is a fixed string of nine '1' characters.
        /// </summary>
        public virtual string GetReadoutVisible()
        {
            return "111111111";
        }

        /// <summary>
        /// In the base class the result depends only on CloseNow; toolmng and command are ignored.
        /// </summary>
        public virtual bool SetChangeOfCommandOrClose(ToolManager toolmng, string command)
        {
            if (CloseNow)
            {
                return true;
            }
            return false;
        }

        public virtual void SetDynamicImagesAndTextStart()
        {


        }
        public virtual void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {

        }
        public virtual void DrawLineItemSymbol(Base.Images.BitmapObject controlImage, Base.Images.BitmapObject preview, string key)
        {

        }
        public virtual void DrawAdditionalSymbols(GraphicsObject g, string key)
        {

        }
        public virtual bool IsImageControlVisible(string key,bool visible)
        {
            return visible;
        }
        public virtual string SetConsoleXMLText(int key)
        {
            return "";
        }
        public virtual bool ResetDisplay()
        {
            return false;
        }
        public virtual bool ToggleFolderAllowed(int id, int page, CurrentSettings set)
        {
            return true;
        }
        /// <summary>
        /// "Serial" reports true without changing any state. Ids starting with "Menu." are queued
        /// on DisplayEvents. Any other id flips its flag in the dictionary.
        /// </summary>
        public virtual bool ToggleEvent(string controlId)
        {


            if (controlId == "Serial")
            {
                return true;
            }

            if (controlId.StartsWith("Menu."))
            {
                DisplayEvents.Push(controlId);
                return true;
            }
            return DictionaryToggle(controlId,null);
        }
        /// <summary>
        /// Returns true when the key was present and has now been removed, and false when it was
        /// absent and has now been added with the given data.
        /// </summary>
        public bool DictionaryToggle(string key, string data)
        {

            if (!generalDataDictionary.ContainsKey(key))
            {
                generalDataDictionary.Add(key, data);
                return false;
            }
            else
            {
                generalDataDictionary.Remove(key);
                return true;
            }
        }
        /// <summary>
        /// Adds the key with a null value only if it is absent, and reports whether it added it. An
        /// existing value is kept.
        /// </summary>
        public bool DictionaryStore(string key)
        {
            if (!generalDataDictionary.ContainsKey(key))
            {
                generalDataDictionary.Add(key, null);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Inserts the key or overwrites its value, so repeated calls keep only the last data.
        /// </summary>
        public void DictionaryStore(string key, string data)
        {

            if (!generalDataDictionary.ContainsKey(key))
            {
                generalDataDictionary.Add(key, data);
            }
            else
            {
                generalDataDictionary[key] = data;
            }
        }
        /// <summary>
        /// currentPoint is not used here. The new event becomes both CurrentEvent and the top of
        /// MenuEvents, so IsEmpty turns false.
        /// </summary>
        public virtual ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)
        {
            CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
            return CurrentEvent;
        }
        public virtual bool IsReadoutVisible()
        {
            return true;
        }
        public virtual bool IsReadoutVisible(int ix)
        {
            return true;
        }
        public virtual bool GetDGSToolPosition(string key, PointD pos, PointD screenOrBitmapCenterPointD,ref float refRotation)
        {
            return false;
        }
        /// <summary>
        /// Special keys are checked before the dictionary. An unknown key returns an empty string,
        /// but "NextCommand" and "NextCommandPeek" return null when the queue is empty.
        /// </summary>
        public virtual string GetData(string key)
        {
            if (key == "readout.tcmd")
            {
                if (IsLathe && CurrentTaskType == DgsTaskType.CutTask)
                {
                    // This recursive call finds no special case for "readout.tcmd.dro", so it
                    // reads the dictionary. A value shorter than five characters is replaced by a
                    // resource message.
                    string data = GetData(key + ".dro");
                    if (string.IsNullOrEmpty(data) || data.Length < 5)
                    {
                        return ResourcesBase.PDN_Resources.GetString("DGS.DRO.Mode.Only");
                    }
                    return data;
                }
                // Outside a lathe cut task the readout is the diameter, formatted by DistanceText
                // with 2 as the second argument when metric and 4 otherwise.
                return App.PgmSet.DistanceText(Diameter, (App.PgmSet.DistanceMetric ? 2 : 4), 1);
            }
            if (key == "ImageKey")
            {
                return ImageKey;

            }

            if (key == "Message")
            {
                string msg = ErrorText;
                ErrorText = "";
                return msg;
            }


            if (key == "NextCommand")
            {
                return GetNextCommand();
            }
            if (key == "NextCommandPeek")
            {
                return GetNextCommand(true);
            }

            if (generalDataDictionary.ContainsKey(key))
            {
                return generalDataDictionary[key];
            }
            return "";
        }
        /// <summary>
        /// Goes through GetData, so special keys such as "Message" are included; reading "Message"
        /// this way also clears it.
        /// </summary>
        public virtual bool IsDataTrue(string question)
        {
            return Utility.IsTrue(GetData(question));
        }
        /// <summary>
        /// Looks only in the dictionary, so field-backed keys such as "ImageKey" never match. The
        /// value comparison ignores case.
        /// </summary>
        public virtual bool IsData(string question, string key)
        {
            return generalDataDictionary.ContainsKey(question) && (string.Compare(key, generalDataDictionary[question], StringComparison.OrdinalIgnoreCase) == 0);
        }
        /// <summary>
        /// The key is ignored; the same shared list, or null, is returned for every key.
        /// </summary>
        public virtual ArrayList GetArrayData(string key)
        {
            if (arrayData != null)
            {

                return arrayData;
            }
            return null;
        }
        /// <summary>
        /// When a different list is passed, the previous list is emptied in place, so anyone still
        /// holding it sees it cleared. Passing the same list keeps its contents.
        /// </summary>
        public virtual void SetArrayData(ArrayList data)
        {
            if (arrayData != null && !ReferenceEquals(arrayData, data))
            {
                arrayData.Clear();
            }
            arrayData = data;
        }

        public virtual bool SetRotations(double[] data)
        {
            return false;
        }
        public virtual BitmapObject GetBitmapData(string key)
        {
            if (imageMng != null && imageMng.ContainsKey(key))
            {
                return imageMng.GetImageObject(key);
            }
            return null;
        }
        public virtual void SetBitmapData(string key, BitmapObject bmp)
        {
            if (imageMng != null)
            {
                if (bmp == null)
                {
                    imageMng.ClearImage(key);
                    return;
                }
                imageMng.SetImage(bmp, key, false);
            }
        }
        /// <summary>
        /// Offset counts as set unless SurveyMaths.iszero reports it as zero.
        /// </summary>
        public virtual bool IsOffset()
        {
            return !SurveyMaths.iszero(Offset);
        }
        /// <summary>
        /// Radius plus offset: diameter 10 with offset 0.5 gives 5.5.
        /// </summary>
        public virtual double GetCalculatedOffset()
        {
            return _Diameter / 2.0 + _Offset;
        }
        public virtual double GetSettingValue(string func)
        {
            return 0;
        }
        /// <summary>
        /// The base class ignores pgmset and only clears owned state when clear is true.
        /// </summary>
        public virtual void SaveCommonSettings(CurrentSettings pgmset, bool clear)
        {
            if (clear)
            {
                Clear();
            }
        }
        protected bool IsBitmapSaved(string key)
        {
            return bitmapsSaved.ContainsKey(key) && (bitmapsSaved[key] != null);
        }
        /// <summary>
        /// Stores a clone, so the caller keeps ownership of the object passed in.
        /// </summary>
        protected void SetBitmapSaved(string key,BitmapObject bitmapObj)
        {
            if (bitmapsSaved.ContainsKey(key))
            {
                bitmapsSaved[key] = bitmapObj.Clone();
            }
            else
            {
                bitmapsSaved.Add(key, bitmapObj.Clone());
            }
        }

        /// <summary>
        /// Each call returns a fresh clone, leaving the stored copy untouched for later calls.
        /// </summary>
        protected BitmapObject GetBitmapSaved(string key)
        {
            if (bitmapsSaved.ContainsKey(key))
            {
                return bitmapsSaved[key].Clone();
            }

            return null;
        }


        
        /// <summary>
        /// Only the two file delete commands empty the queue; any other command leaves it as it is.
        /// </summary>
        public void SetCommandStack(string command)
        {
            if (command == "File.Delete" || command == "File.Delete.2")
            {
                ClearCommands();
            }
        }
        /// <summary>
        /// Replaces the whole queue. Because items are pushed in array order, the last array item
        /// is the first one returned.
        /// </summary>
        public void AddPostCommands(string[] commands)
        {
            ClearCommands();
            foreach (string item in commands)
            {
                nextCommandStack.Push(item);
            }
        }
        public void ClearCommands()
        {
            nextCommandStack.Clear();
        }
        /// <summary>
        /// Replaces the queue with a single command.
        /// </summary>
        public void AddPostCommand( string command)
        {

            ClearCommands();
            nextCommandStack.Push(command);

        }
        protected string GetNextCommand()
        {
            return GetNextCommand(false);

        }
        /// <summary>
        /// With peek the top command stays queued; otherwise it is removed. Returns null when the
        /// queue is empty.
        /// </summary>
        protected string GetNextCommand(bool peek)
        {

            if (nextCommandStack.Count > 0)
            {
                if(peek)
                {
                    return nextCommandStack.Peek();
                }
                return nextCommandStack.Pop();
            }
            return null;
        }


        #endregion TaskManagerBase

        #region get
        public bool IsCommandStackEmpty { get { return nextCommandStack.Count == 0; } }
        /// <summary>
        /// True once CloseNow is set or no menu events remain, which is also the state right after
        /// construction.
        /// </summary>
        public bool IsComplete { get { return CloseNow || MenuEvents.Count == 0; } }
        /// <summary>
        /// A redraw is requested either by this manager or by the current menu event.
        /// </summary>
        public bool IsConsoleRedrawRequired { get { return ConsoleRedrawNow || (CurrentEvent != null && CurrentEvent.ConsoleRedrawNow); } }

        public bool IsEmpty { get { return MenuEvents.Count == 0; } }
        public bool IsMill { get { return string.Compare(Product, "mill", StringComparison.OrdinalIgnoreCase) == 0; } }
        public bool IsLathe { get { return string.Compare(Product, "lathe", StringComparison.OrdinalIgnoreCase) == 0; } }
        public bool IsCutStation { get { return string.Compare(Product, "cut", StringComparison.OrdinalIgnoreCase) == 0; } }
        public bool IsValronia { get { return string.Compare(Product, "valronia", StringComparison.OrdinalIgnoreCase) == 0; } }
      

        public ConsoleMenuEvent PriorEvent
        {
            get
            {
                if (MenuEvents.Count < 2)
                {
                    return null;
                }
                // Stack.ToArray lists items from the top down, so index 1 is the event pushed
                // just before the current one. With fewer than two events this returns
                // null.
                return MenuEvents.ToArray()[1];
            }
        }
        #endregion
    }

}

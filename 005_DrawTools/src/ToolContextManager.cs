/*
 * Collects context-menu keys for selected drawing items in three lists that share one index: key
 * text, how many selections produced that key, and a check flag. Load pads the lists to 16 entries
 * and grows them later as needed. The Add methods write fixed menu keys into the leading slots for
 * one kind of object, and AddContextItems adds one descriptive key per selected entity, merging
 * duplicates. LoadContextKeys turns the non-empty slots into ContextItem objects, and
 * ClearContextKeys empties every slot.
 */
using DrawTools;
using ControlBase;
using Base;
using JaltaRa;
using File_MCD;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DrawTools
{
  public class ToolContextManager
  {
    protected List<string> contextKeys = new List<string>();
    protected List<int> contextKeyCounts = new List<int>();
    protected List<bool> contextKeyChecks = new List<bool>();

    #region Constructors and Load

    public ToolContextManager()
    {
      Load();
    }

    protected void Load()
    {
      Load(16);
    }

    /// <summary>
    /// Pads each list up to max entries; lists that are already longer are left as they are.
    /// </summary>
    protected void Load(int max)
    {
      while (contextKeys.Count < max)
      {
        contextKeys.Add("");
      }
      while (contextKeyCounts.Count < max)
      {
        contextKeyCounts.Add(0);
      }

      while (contextKeyChecks.Count < max)
      {
        contextKeyChecks.Add(false);
      }
    }

    #endregion

    #region "Context menu building"

    /// <summary>
    /// Writes slots 0–11 and leaves later slots untouched; the paste slot stays empty without
    /// clipboard data, so LoadContextKeys skips it. Only this method sets a check flag, on the
    /// transparency toggle.
    /// </summary>
    public void AddDrawImage(DrawImage obj, bool clipDataAvailable)
    {
      contextKeys[0] = "10.GeoRefImage";
      contextKeys[1] = "82.Rotate";
      contextKeys[2] = "25.ToggleTransparent";
      contextKeyChecks[2] = obj.Transparent;
      contextKeys[3] = "30.ResetImage";
      contextKeys[4] = "32.ResetScale";
      contextKeys[5] = "34.LockImage";
      contextKeys[6] = "34.UnlockImage";
      contextKeys[7] = "97.Cut";
      contextKeys[8] = "98.Copy";
      contextKeys[9] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[10] = "99.Delete";
      contextKeys[11] = "19.ToolStripSeparator";
    }

    public void AddDrawText(DrawText obj, bool clipDataAvailable)
    {
      contextKeys[0] = "Menu_Context_43.xml";
      contextKeys[1] = "80.Move";
      contextKeys[2] = "82.Rotate";
      contextKeys[3] = "90.Edit";
      contextKeys[4] = "97.Cut";
      contextKeys[5] = "98.Copy";
      contextKeys[6] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[7] = "99.Delete";
      contextKeys[8] = "19.ToolStripSeparator";
    }

    public void AddDrawPoint(bool clipDataAvailable)
    {
      contextKeys[0] = "80.Move";
      contextKeys[1] = "90.Query";
      contextKeys[2] = "97.Cut";
      contextKeys[3] = "98.Copy";
      contextKeys[4] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[5] = "99.Delete";
      contextKeys[6] = "19.ToolStripSeparator";
    }

    public void AddEntity(bool clipDataAvailable)
    {
      contextKeys[0] = "Menu_Context_42.xml";
      contextKeys[1] = "Menu_Context_50.xml";
      contextKeys[2] = "90.Query";
      contextKeys[3] = "97.Cut";
      contextKeys[4] = "98.Copy";
      contextKeys[5] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[6] = "99.Delete";
      contextKeys[7] = "19.ToolStripSeparator";
    }

    public void AddLayer(bool clipDataAvailable)
    {
      contextKeys[0] = "80.Move";
      contextKeys[1] = "82.Rotate";
      contextKeys[2] = "97.Cut";
      contextKeys[3] = "98.Copy";
      contextKeys[4] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[5] = "99.Delete";
      contextKeys[6] = "Menu_Context_45.xml";
      contextKeys[7] = "Menu_Context_50.xml";
    }

    /// <summary>
    /// The table form uses one leading key instead of two, so every later key moves down one slot.
    /// </summary>
    public void AddLayerInternal(bool clipDataAvailable, bool table)
    {
      int ix = 0;

      if (!table)
      {
        contextKeys[ix++] = "Menu_Context_40.xml";
        contextKeys[ix++] = "Menu_Context_50.xml";
      }
      else
        contextKeys[ix++] = "89.Query.Table";

      contextKeys[ix++] = "90.Query";
      contextKeys[ix++] = "97.Cut";
      contextKeys[ix++] = "98.Copy";
      contextKeys[ix++] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[ix++] = "99.Delete";
    }

    public void AddSelection(bool clipDataAvailable)
    {
      contextKeys[0] = "80.Move";
      contextKeys[1] = "82.Rotate";
      contextKeys[2] = "97.Cut";
      contextKeys[3] = "98.Copy";
      contextKeys[4] = clipDataAvailable ? "98.Paste" : "";
      contextKeys[5] = "99.Delete";
      contextKeys[6] = "Menu_Context_50.xml";
    }

    public void AddPaste()
    {
      contextKeys[0] = "98.Paste";
    }

    /// <summary>
    /// pos starts at 0 for each call, so entity keys are written from the first slot onward,
    /// numbered by their position in the selection.
    /// </summary>
    public void AddContextItems(DrawAreaControl drawArea, Entity[] selectionObjects, ref int ixDisplayKey)
    {
      ixDisplayKey = 0;

      int selectioncount = 0;
      foreach (Entity obj in selectionObjects)
      {
        string contextkey = BuildContextString(drawArea, obj, selectioncount);

        AddUniqueContextKey(ref ixDisplayKey, contextkey);

        selectioncount++;
      }
    }

    /// <summary>
    /// Keys of two characters or fewer are ignored. Matching skips the first two characters, which
    /// in entity keys is the two-digit index. For example, "01L : 5 6 Kerb" and then "02L : 5 6
    /// Kerb" leave one slot with count 2. The scan stops at the first empty slot, and pos moves
    /// forward only when a new key is added.
    /// </summary>
    public void AddUniqueContextKey(ref int pos, string data)
    {
      if (!string.IsNullOrEmpty(data) && data.Length > 2)
      {
        // Grows the lists by five entries past pos so the write below stays in range.
        if (pos >= contextKeys.Count)    // expand 
          Load(pos + 5);

        bool found = false;

        string dataShort = data.Substring(2);

        int ix = 0;
        foreach (string key in contextKeys)
        {
          if (string.IsNullOrEmpty(key))
            break;

          if (key.Substring(2) == dataShort)
          {
            found = true;
            contextKeyCounts[ix]++;
          }
          ix++;
        }
        if (!found)
        {
          contextKeys[pos] = data;
          contextKeyCounts[pos] = 1;
          pos++;
        }
      }
    }

    /// <summary>
    /// Keys already in Switches are not returned and their slot is emptied, so each one is turned
    /// into an item only once.
    /// </summary>
    public List<ContextItem> LoadContextKeys(DrawAreaControl drawArea, SortedDictionary<string, bool> Switches)
    {
      List<ContextItem> keyitems = new List<ContextItem>();

      for (int ix = 0; ix < contextKeys.Count; ix++)
      {
        if (!string.IsNullOrEmpty(contextKeys[ix]))
        {
          if (!Switches.ContainsKey(contextKeys[ix]))
          {
            keyitems.Add(new ContextItem(contextKeys[ix], GetContextKeyDisplayText(ix), contextKeyCounts[ix], contextKeyChecks[ix]));
          }
          else
          {
            contextKeys[ix] = "";   // clear so attributes are only loaded once
          }
        }
      }

      return keyitems;
    }

    /// <summary>
    /// The display text, with any count suffix, is worked out before the count is reset, so it
    /// matches the form stored in Switches.
    /// </summary>
    public void ClearContextKeys(DrawAreaControl drawArea, SortedDictionary<string, bool> Switches)
    {
      for (int ix = 0; ix < contextKeys.Count; ix++)
      {
        if (!string.IsNullOrEmpty(contextKeys[ix]))
        {
          string keydisplay = GetContextKeyDisplayText(ix);

          if (Switches.ContainsKey(keydisplay))
          {
            Switches.Remove(keydisplay);
          }

          contextKeys[ix] = "";
          contextKeyChecks[ix] = false;
          contextKeyCounts[ix] = 0;
        }
      }
    }

    /// <summary>
    /// A count of 2 or more adds a suffix, for example "80.Move (CNT: 3)".
    /// </summary>
    public string GetContextKeyDisplayText(int ix)
    {
      if (contextKeyCounts[ix] < 2)
      {
        return contextKeys[ix];
      }
      else
      {
        return contextKeys[ix] + string.Format(" (CNT: {0})", contextKeyCounts[ix]);
      }
    }

    /// <summary>
    /// Builds a two-digit 1-based index, a type letter and the point numbers. For example, the
    /// third entity, a DrawLine with points 12 and 13 on layer Kerb, gives "03L : 12 13 Kerb".
    /// Types other than P, A and L keep "#". Internal layers get "I" with the layer's start and end
    /// points, and entities with no layer get the points only.
    /// </summary>
    public string BuildContextString(DrawAreaControl drawArea, Entity obj, int ix)
    {
      string tmp = ": ";
      string buff = "#";
      string buff2 = "";

      uint[] pntmng = obj.GetAllPointNos();

      foreach (uint np in pntmng)
      {
        tmp = tmp + np.ToString() + " ";
      }

      tmp = tmp.Trim();

      string ixstr = string.Format("{0:00}", ix + 1);

      Layer layer = drawArea.LayerMng.GetLayerByID(obj.LayerID);

      if (layer != null &&
          !layer.LayerInternal)
      {
        if (obj.GetType() == typeof(DrawPoint))
        {
          buff = "P";
        }
        else
          if (obj.GetType() == typeof(Draw2PointArc))
        {
          buff = "A";
        }
        else
          if (obj.GetType() == typeof(DrawLine))
        {
          buff = "L";
        }

        buff2 = ixstr + buff + " " + tmp + " " + layer.LayerName;
      }
      else
        if (layer != null)
      {
        buff = "I";
        buff2 = ixstr + buff + " : " + layer.GetStartEndPoints() + " " + layer.GetAttribute("__PN__");
      }
      else
      {
        buff2 = ixstr + buff + " " + tmp;
      }

      if (!string.IsNullOrEmpty(buff2))
      {
        return buff2.Trim();
      }

      return "";
    }

    #endregion

  }
}

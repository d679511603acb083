/*
 * Wraps a concurrent string-to-string dictionary with dictionary-style access. Enumeration, Items,
 * ToArray and CopyTo all yield values rather than keys. The Dirty flag is raised by Add and
 * lowered by Clear and Dispose. AddOrUpdate, the indexer setter and RemoveAt leave it unchanged.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DrawTools
{
  [SerializableAttribute]
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class StringDataConcurrentDictionary : IEnumerable, IDisposable
  {
    private bool _isDirty;
    private ConcurrentDictionary<string, string> ArrayBag = new ConcurrentDictionary<string, string>();

    #region Construction and Destruction

    public StringDataConcurrentDictionary()
    { }

    public void Dispose()
    {
      Clear(true);
    }

    /// <summary>
    /// Dispose() does not call this overload; it runs only when a derived class calls it, and then
    /// it clears through Dispose().
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
        Dispose();
    }

    #endregion

    #region Properties

    public bool Dirty
    {
      get { return _isDirty;}
    }

    #endregion

    #region Implementing the IEnumerable interface

    public IEnumerator GetEnumerator()
    {
      return ArrayBag.Values.GetEnumerator();
    }

    #endregion

    #region Extending IEnumeratable support - fairly simple in this case

    public int Count
    {
      get { return ArrayBag.Count; }
    }

    /// <summary>
    /// Reading a missing key gives an empty string rather than throwing, and writing adds or
    /// replaces the value.
    /// </summary>
    public string this[string index]
    {
      get { return GetItem(index); }
      set { AddOrUpdate(index, value); }
    }

    public IEnumerable<string> Items
    {
      get
      {
        foreach (string snapFrom in ArrayBag.Values)
        {
          yield return snapFrom;
        }
      }
    }

    /// <summary>
    /// Compares key against the stored values through ToArray. For an empty collection ToArray
    /// gives three empty strings, so an empty key then returns true.
    /// </summary>
    public bool IsKeySelected(string key)
    {
      foreach (string str in ToArray())
      {
        if (str == key)
          return true;
      }
      return false;
    }

    public bool ContainsValue(string data)
    {
      return ArrayBag.Values.Contains(data);
    }

    public bool ContainsKey(string key)
    {
      return ArrayBag.Keys.Contains(key);
    }

    public void CopyTo(string[] array, int index)
    {
      ArrayBag.Values.CopyTo(array, index);
    }

    /// <summary>
    /// An empty collection returns three empty strings rather than an empty array, so callers
    /// always get a non-zero Length. Otherwise the values are copied into a new array sized from
    /// the same snapshot.
    /// </summary>
    public string[] ToArray()
    {
      if (Count == 0)
        return new string[] { "", "", "" }; // ie so as not to fail

      ICollection<string> values = ArrayBag.Values;
      string[] objs = new string[values.Count];
      values.CopyTo(objs, 0);
      return objs;
    }

    public string[] ToKeysArray()
    {
      if (Count == 0)
        return new string[] { "", "", "" }; // ie so as not to fail

      string[] objs = new string[ArrayBag.Keys.Count];
      ArrayBag.Keys.CopyTo(objs, 0);
      return objs;
    }
    
    #endregion

    #region Public Methods

    /// <summary>
    /// Returns an empty string when the key is absent.
    /// </summary>
    public string GetItem(string index)
    {
      string item = "";


      if (ArrayBag.Keys.Contains(index))
      {
        ArrayBag.TryGetValue(index, out item);
        return item;
      }

      return item;
    }

    /// <summary>
    /// TryAdd keeps an existing key's value unchanged, yet Dirty is still set.
    /// </summary>
    public void Add(string ix, string item)
    {
      ArrayBag.TryAdd(ix, item);
      this._isDirty = true;
    }

    public bool Clear()
    {
      return Clear(false);
    }

    /// <summary>
    /// The destroy argument has no effect. The method returns true only if there was something to
    /// remove.
    /// </summary>
    public bool Clear(bool destroy)
    {
      bool hasClearedSomething = ArrayBag.Count > 0;
      ArrayBag.Clear();
      
      _isDirty = false;

      return hasClearedSomething;
    }

    public void AddOrUpdate(string index, string obj)
    {
      // The update lambda returns obj, so an existing key takes the new value.
      ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);

    }

    public void RemoveAt(string index)
    {
      string removed;
      ArrayBag.TryRemove(index, out removed);
    }

    public void Remove(string data)
    { }

    #endregion

  }
}

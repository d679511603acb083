/*
 * Provides concurrent containers for the drawing code. Two bags map integer keys to path objects
 * in a ConcurrentDictionary and hand out the next free key on Add, and a third dictionary maps
 * point numbers to integer values; these three set Dirty on Add and reset it on Clear.
 * EntitySelectionBag keeps candidate entities in a ConcurrentQueue, reorders them nearest-first
 * from the last click, and cycles through them on repeated clicks by recording the IDs already
 * offered. Dispose on every container empties it through Clear(true), and only EntitySelectionBag
 * uses that flag to dispose its entities.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using File_MCD;
using JaltaRa;
using Microsoft.Win32;

namespace DrawTools
{
    #region VectorPathFConcurrentBag
    /// <summary>
    /// Integer-keyed store of VectorPathFBase objects; keys need not be contiguous, since RemoveAt
    /// leaves gaps and the indexer can write any key.
    /// </summary>
    [Serializable]
    public class VectorPathFConcurrentBag : IDisposable, System.Collections.IEnumerable
    {
        ConcurrentDictionary<int, VectorPathFBase> ArrayBag = new ConcurrentDictionary<int, VectorPathFBase>();
        /// <summary>
        /// Set by Add and cleared by Clear; AddOrUpdate, the indexer setter and RemoveAt leave it
        /// unchanged.
        /// </summary>
        private bool _isDirty = false;

        public VectorPathFConcurrentBag()
        {
        }
        public void Dispose()
        {
            Clear(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                Dispose();
            }
        }

        public bool Dirty
        {
            get { return _isDirty; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // ConcurrentDictionary.Values is a snapshot, so changes made during an enumeration do
            // not show up in it.
            return ArrayBag.Values.GetEnumerator();
        }
        #region Count
        public int Count
        {
            get
            {
                return ArrayBag.Count;
            }
        }

        /// <summary>
        /// Counts only non-null values; the indexer or AddOrUpdate can store null, so this can be
        /// lower than Count.
        /// </summary>
        public int CountActive
        {
            get
            {
                int count = 0;

                foreach (VectorPathFBase item in ArrayBag.Values)
                {
                    if (item != null)
                    {
                        ++count;
                    }
                }

                return count;
            }
        }
        #endregion
        #region Item Selection

        // Gets or sets
        public VectorPathFBase this[int index]
        {
            get
            {
                // Reading a key that is not present returns null instead of throwing; the setter
                // adds or replaces.
                return GetPath(index);
            }
            set
            {
                this.AddOrUpdate(index, value);
            }
        }

        public IEnumerable<VectorPathFBase> Items
        {
            get
            {
                // Yields values straight from the dictionary, nulls included, in no guaranteed key
                // order.
                foreach (VectorPathFBase item in ArrayBag.Values)
                {
                    yield return item;
                }
            }
        }

        #endregion

        #region Array methods

        public void CopyTo(VectorPathFBase[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public VectorPathFBase[] ToArray()
        {
            // With no items, three freshly constructed default objects are returned instead of an
            // empty array.
            if(Count == 0)
            {
                return new VectorPathFBase[] { new VectorPathFBase(), 
                                         new VectorPathFBase(), new VectorPathFBase() };
            }

            Int32 have = ArrayBag.Values.Count;
            VectorPathFBase[] result = new VectorPathFBase[have];
            // If the count read twice differs, no copy is made and the returned array of the first
            // size holds only nulls.
            if (have == ArrayBag.Values.Count) // lightweight check of "non-dynamic" race condition 
            {
                ArrayBag.Values.CopyTo(result, 0);
            }

            return result;
        }

        #endregion

        #region List<T> methods
        public VectorPathFBase GetPath(int index)
        {
            VectorPathFBase value = null;

            // The key check and TryGetValue are separate steps; a removal between them still
            // leaves value null, so an absent key always yields null.
            if (ArrayBag.Keys.Contains(index) == true)
            {
                ArrayBag.TryGetValue(index, out value);
                return value;
            }

            return value;
        }

        /// <summary>
        /// The next key is the first unused index counting up from the current count.
        /// </summary>
        public void Add(VectorPathFBase item)
        {
            int ix = ArrayBag.Count;
            // With keys 0, 1 and 3 the count is 3, but key 3 is taken, so ix moves on and the item
            // goes in at 4.
            while (ArrayBag.ContainsKey(ix)) { ++ix; }
            Add(ix, item);
        }

        public void Add(int ix, VectorPathFBase item)
        {
            // TryAdd leaves an existing item under the same key in place and adds nothing, but
            // Dirty is still set.
            ArrayBag.TryAdd(ix, item);
            _isDirty = true;
        }
        #endregion

        #region Misc functions
        public bool Clear()
        {
            return Clear(false);
        }

        /// <summary>
        /// The destroy flag is not used here; the result tells whether anything was present before
        /// clearing.
        /// </summary>
        public bool Clear(bool destroy)
        {
            bool result = ArrayBag.Count > 0;

            ArrayBag.Clear();

            _isDirty = false;
            return result;
        }        

        public void AddOrUpdate(int index, VectorPathFBase obj)
        {
            // Inserts obj, or replaces whatever the key held, since the update function yields obj
            // regardless of the old value.
            ArrayBag.AddOrUpdate(index,obj,(k,v)=>v = obj);           
        }

        public void RemoveAt(int index)
        {
            VectorPathFBase value = null;
            // Removing a key that is not present does nothing.
            ArrayBag.TryRemove(index, out value); 
        }
        #endregion
    }
    #endregion

    #region DrawPathConcurrentBag
    /// <summary>
    /// Same keyed store as VectorPathFConcurrentBag, holding DrawPath objects, with the same Add,
    /// indexer, ToArray, Clear and Dirty behaviour.
    /// </summary>
    [Serializable]
    public class DrawPathConcurrentBag : IDisposable, System.Collections.IEnumerable
    {
        ConcurrentDictionary<int, DrawPath> ArrayBag = new ConcurrentDictionary<int, DrawPath>();
        private bool _isDirty = false;

        public DrawPathConcurrentBag()
        {
        }
        public void Dispose()
        {
            Clear(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                Dispose();
            }
        }

        public bool Dirty
        {
            get { return _isDirty; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }
        #region Count
        public int Count
        {
            get
            {
                return ArrayBag.Count;
            }
        }

        /// <summary>
        /// Counts non-null values only, so it can be below Count when nulls were stored through the
        /// indexer.
        /// </summary>
        public int CountActive
        {
            get
            {
                int count = 0;

                foreach (DrawPath item in ArrayBag.Values)
                {
                    if (item != null)
                    {
                        ++count;
                    }
                }

                return count;
            }
        }
        #endregion
        #region Item Selection

        // Gets or sets
        public DrawPath this[int index]
        {
            get
            {
                return GetPath(index);
            }
            set
            {
                this.AddOrUpdate(index, value);
            }
        }

        public IEnumerable<DrawPath> Items
        {
            get
            {
                foreach (DrawPath item in ArrayBag.Values)
                {
                    yield return item;
                }
            }
        }

        #endregion

        #region Array methods

        public void CopyTo(DrawPath[] array, int index)
        {
            ArrayBag.Values.CopyTo(array, index);
        }

        public DrawPath[] ToArray()
        {
            if(Count == 0)
            {
                // An empty bag yields three default DrawPath objects rather than an empty array.
                return new DrawPath[] { new DrawPath(), new DrawPath(), new DrawPath() };
            }

            Int32 have = ArrayBag.Values.Count;
            DrawPath[] result = new DrawPath[have];
            // When the count changes between the two reads, the returned array keeps its first
            // size and holds only nulls.
            if (have == ArrayBag.Values.Count) // lightweight check of "non-dynamic" race condition 
            {
                ArrayBag.Values.CopyTo(result, 0);
            }

            return result;
        }

        #endregion

        #region List<T> methods
        public DrawPath GetPath(int index)
        {
            DrawPath value = null;

            if (ArrayBag.Keys.Contains(index) == true)
            {
                ArrayBag.TryGetValue(index, out value);
                return value;
            }

            return value;
        }

        public void Add(DrawPath item)
        {
            // The key is the first unused index counting up from the current count.
            int ix = ArrayBag.Count;
            // With keys 0 and 2 the count is 2, which is taken, so the new path gets key 3 and key
            // 1 stays empty.
            while (ArrayBag.ContainsKey(ix)) { ++ix; }
            Add(ix, item);
        }

        public void Add(int ix, DrawPath item)
        {
            // A duplicate key is ignored by TryAdd and the old path stays, yet Dirty is set
            // anyway.
            ArrayBag.TryAdd(ix, item);
            _isDirty = true;
        }
        #endregion

        #region Misc functions
        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            bool result = ArrayBag.Count > 0;

            ArrayBag.Clear();

            _isDirty = false;
            return result;
        }        

        public void AddOrUpdate(int index, DrawPath obj)
        {
            ArrayBag.AddOrUpdate(index,obj,(k,v)=>v = obj);           
        }

        public void RemoveAt(int index)
        {
            DrawPath value = null;
            ArrayBag.TryRemove(index, out value); 
        }
        #endregion
    }
    #endregion

    #region EntitySelectionBag
    /// <summary>
    /// First-in, first-out queue of entities found near a click, with the state needed to cycle
    /// through overlapping candidates when the user clicks again at about the same spot.
    /// </summary>
    [Serializable]
    public class EntitySelectionBag : IDisposable, System.Collections.IEnumerable
    {
        ConcurrentQueue<Entity> EntityArrayBag = new ConcurrentQueue<Entity>();
        
        private bool _isDirty = false;

        /// <summary>
        /// Flipped by ChooseSelectedEntity each time all live entities have been offered, and set
        /// to false when a pass ends with two or more IDs recorded.
        /// </summary>
        public bool FirstSelection = true;
                
        /// <summary>
        /// IDs already returned by ChooseSelectedEntity in the current cycle; true means returned
        /// once, false means it was also returned a second time for internal-layer editing.
        /// </summary>
        SortedList<long, bool> SelectionsUsed = new SortedList<long, bool>();
        /// <summary>
        /// World position of the latest click; Sort orders entities by their distance from it.
        /// </summary>
        PointD ClickPointD = new PointD(); 
        /// <summary>
        /// Screen position of the previous click, kept so ResetClickPoint can tell whether the
        /// pointer moved far enough to start a new cycle.
        /// </summary>
        PointI ScreenPoint = new PointI();
                
        public EntitySelectionBag()
        {
        }
        public void Dispose()
        {
            Clear(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                Dispose();
            }
        }

        public bool Dirty
        {
            get { return _isDirty; }
            // Unlike the other containers, Dirty here is set only through this property; Add and
            // the removal methods do not change it.
            set { _isDirty = value; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates the raw queue, so deleted entities are included, unlike Items.
            return EntityArrayBag.GetEnumerator();
        }
        #region Count
        public int Count
        {
            get
            {
                // Includes deleted entities, so it can exceed the number Items yields.
                return EntityArrayBag.Count;
            }
        }

        public Entity LastEntity
        {
            get
            {
                // Returns the head of the queue, the oldest entry or after Sort the nearest one,
                // and null when the queue is empty.
                if (EntityArrayBag.Count > 0)
                {
                    Entity ent1 = null;

                    if (TryPeek(out ent1))
                    {
                        return ent1;
                    }                    
                }

                return null;
            }
        }
        #endregion
        #region Item Selection

        public IEnumerable<Entity> Items
        {
            get
            {
                // Yields entities in queue order, skipping deleted ones.
                foreach (Entity item in EntityArrayBag)
                {
                    if (!item.Deleted)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one entity per call, cycling through the live ones: each call gives the first
        /// entity in queue order whose ID is not yet recorded, so after Sort repeated clicks step
        /// from nearest to farthest.
        /// </summary>
        public Entity ChooseSelectedEntity(DrawAreaControl drawArea)
        {
            int testItem = 0;
            // Number of non-deleted entities, used below to tell when every one has been offered.
            int live = Items.Count();
            
            if (SelectionsUsed.Count == 0)
            {
                // A new cycle first reorders the queue nearest-first from ClickPointD, so the
                // first unrecorded entity is the closest.
                Sort();
            }
            else
            {
                // Once as many IDs are recorded as there are live entities, the record is reset so
                // this pass starts again from the nearest entity, and FirstSelection flips.
                if (SelectionsUsed.Count == live)
                {
                    SelectionsUsed.Clear();
                    FirstSelection = !FirstSelection;
                }
            }

            foreach (Entity item in this.Items)
            {
                //
                // return the closest entity of the layer closest to end of queue
                //
                if (!SelectionsUsed.ContainsKey(item.ID))
                {
                    // Records the ID as offered once and returns the entity, so the next call
                    // moves on to the following one.
                    SelectionsUsed.Add(item.ID, true);
                    return item;
                }

                // if entity already used check for internal point for edit mode
                if (SelectionsUsed[item.ID] && 
                        (item.SelectInternalLayer && drawArea.LayerMng.IsInternalLayer(item.LayerID)))
                {
                    // An entity already offered can be returned once more when it is flagged for
                    // internal selection and lies on an internal layer; clearing both flags stops
                    // this from repeating in the same cycle.
                    SelectionsUsed[item.ID] = false;
                    item.SelectInternalLayer = false;
                    return item;
                }

                // track through all items and re sort
                ++testItem;

                // When the loop reaches the last live entity without returning, the record is cut
                // back: with two or more IDs it keeps only the smallest ID, as SortedList keys
                // ascend, and otherwise it is emptied.
                if (testItem == live)
                {
                    if (SelectionsUsed.Count > 1)
                    {
                        long temp = SelectionsUsed.Keys[0];

                        ClearUsed();

                        SelectionsUsed.Add(temp, true);

                        FirstSelection = false;
                    }
                    else
                    {
                        ClearUsed();
                    }
                }
            }           

            // Reached when every live entity was skipped, or none is live; returns the head of
            // Items or null.
            return Items.FirstOrDefault();
        }

        #endregion

        #region Array methods
                
        public bool ContainsEntityById(long id)
        {
            return IndexofID(id) > -1;
        }

        /// <summary>
        /// The position counts null entries as well, so it matches the queue position that RemoveAt
        /// uses; -1 when no entity has the ID.
        /// </summary>
        public int IndexofID(long id)
        {
            int itemCounter = -1;

            foreach (Entity item in EntityArrayBag)
            {
                ++itemCounter;

                if (item == null) { continue; }

                if (item.ID == id)
                {
                    return itemCounter;
                }
            }

            return -1;
        }

        public void CopyTo(Entity[] array, int index)
        {
            EntityArrayBag.CopyTo(array, index);
        }

        public Entity[] ToArray()
        {
            return EntityArrayBag.ToArray();
        }

        public ArrayList ToArrayList()
        {
            if (Count == 0)
            {
                return new ArrayList();
            }

            // Works from a snapshot array, so the list reflects the queue at the time of the copy.
            Entity[] items = EntityArrayBag.ToArray();
            ArrayList returnObjArr = new ArrayList();

            foreach (Entity entity in items)
            {
                returnObjArr.Add(entity);
            }

            return returnObjArr;
        }
        #endregion
        #region Entity Find methods

        public Entity FindEntity(uint ptno)
        {
            return FindEntity(ptno, null);
        }

        /// <summary>
        /// Returns the first non-deleted entity in queue order that contains the point number; when
        /// type is given the runtime type must match exactly, so subclasses of it are skipped.
        /// </summary>
        public Entity FindEntity(uint ptno, Type type)
        {
            foreach (Entity entity in EntityArrayBag)
            {
                if (entity == null || entity.Deleted) { continue; }
                
                if (type != null)
                {
                    if (type != entity.GetType()) { continue; }
                }

                if (entity.ContainsPoint(ptno))
                {
                    return entity;
                }
            }

            return null;
        }

        public Entity GetEntityObjectByID(long id)
        {           
            foreach (Entity entity in EntityArrayBag)
            {
                // Deleted entities are never returned, even when their ID matches.
                if (entity == null || entity.Deleted) { continue; }
                if (entity.ID == id)                
                {
                    return entity;
                }
            }

            return null;
        }

        /// <summary>
        /// Always returns an array, empty when the queue has nothing in it.
        /// </summary>
        public Entity[] GetAllEntities()
        {
            Entity[] result = EntityArrayBag.ToArray();

            if (result != null)
            {
                if (result.Length > 0)
                {
                    return result;
                }
            }

            return new Entity[] { };
        }
        #endregion
                
        /// <summary>
        /// Records a new click: the world point is always copied, and the offered-ID record is
        /// cleared only when the screen point moved farther than snapwidth from the previous click,
        /// so nearby clicks keep cycling.
        /// </summary>
        public void ResetClickPoint(PointD clickWorld, PointI screenPoint, int snapwidth)
        {
            ClickPointD.Copy(clickWorld);

            if (ScreenPoint.Length(screenPoint) > snapwidth)
            {                
                ClearUsed();
            }

            ScreenPoint.Copy(screenPoint);
        }

        public void Add(Entity item)
        {
            // Appends to the tail; the order only becomes nearest-first after Sort.
            EntityArrayBag.Enqueue(item);
        }

        public bool TryPeek(out Entity result)
        {
            // Looks at the head without removing it.
            return 	EntityArrayBag.TryPeek(out result);
        }

        public bool TryTake(out Entity result)
        {
            // Removes and returns the head, the oldest entry or after Sort the nearest one.
            return 	EntityArrayBag.TryDequeue(out result);
        }
        

        #region Misc functions
        public bool Clear()
        {
            return Clear(false);
        }

        public void ClearUsed()
        {
            // Forgets the IDs already offered, so the next ChooseSelectedEntity starts a fresh
            // cycle with a Sort.
            SelectionsUsed.Clear();
        }

        /// <summary>
        /// With destroy true, each entity whose Final() returns true is disposed before the queue
        /// is emptied; with false the entities are only dropped from the queue.
        /// </summary>
        public bool Clear(bool destroy)
        {
            bool result = EntityArrayBag.Count > 0;

            if (destroy)
            {
                foreach (Entity ent in EntityArrayBag)
                {
                    if (ent.Final())
                    {
                        ent.Dispose();
                    }
                }
            }

            Entity ent1;

            // Drains the queue one item at a time until it reports empty.
            while (EntityArrayBag.TryDequeue(out ent1)) { } // Get data then delete

            _isDirty = false;

            return result;
        }
        #endregion
        #region Selection functions

        /// <summary>
        /// Marks each non-deleted, visible entity as selected and returns how many, without
        /// invalidating them.
        /// </summary>
        public int SelectAll()
        {
            int count = 0;

            foreach (Entity item in EntityArrayBag)
            {
                if (item.Deleted || !item.Visible) { continue; }

                ++count;

                item.Selected = true;
            }

            return count;
        }

        /// <summary>
        /// Clears selection and hover on each live entity, invalidating only those whose selection
        /// changed, and returns how many were selected.
        /// </summary>
        public int UnSelectAll(bool resetRecentEntry)
        {
            int count = 0;

            foreach (Entity item in EntityArrayBag)
            {
                if (item == null || item.Deleted) { continue; }

                if (item.Selected)
                {
                    item.Selected = false;
                    item.Invalidate();
                    ++count;
                }

                if (item.Hovering)
                {
                    item.Hovering = false;
                }

                // With resetRecentEntry, or always for a DrawImage, the RecentEntry flag is
                // cleared and a temporary entry is marked deleted.
                if (resetRecentEntry || item.GetType() == typeof(DrawImage))
                {
                    item.RecentEntry = false;

                    if (item.TemporaryEntry)
                    {
                        item.Deleted = true;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Lighter variant: clears selection only on visible, non-deleted, selected entities, with
        /// no count, no invalidation and no other flags touched.
        /// </summary>
        public void UnSelectAll()
        {
            foreach (Entity item in EntityArrayBag)
            {
                if (!item.Deleted && item.Visible && item.Selected)
                {
                    item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the queue without the entry at index, keeping the others in order; an index
        /// outside 0 to Count-1 leaves it unchanged.
        /// </summary>
        public void RemoveAt(int index)
        {
           if (index >= 0 && index < EntityArrayBag.Count)
           {
                Entity[] items = EntityArrayBag.ToArray();

                // Clear() empties the queue without disposing anything and resets Dirty before the
                // kept entries are put back.
                Clear();

                for (int i = 0; i < items.Length; i++)
                {
                    if (i != index)
                    {
                        EntityArrayBag.Enqueue(items[i]);
                    }
                }                
           }
        }

        /// <summary>
        /// Rebuilds the queue keeping only entities whose ID is not a key of items; the entity
        /// values stored in items are not consulted.
        /// </summary>
        public void RemoveIds(SortedList<long, Entity> items)
        {
            Entity[] storedItems = EntityArrayBag.ToArray();

            Clear(false);

            for (int i = 0; i < storedItems.Length; i++)
            {
                if (!items.ContainsKey(storedItems[i].ID))
                {
                    EntityArrayBag.Enqueue(storedItems[i]);
                }
            }
        }

        /// <summary>
        /// Reorders the whole queue nearest-first by distance from ClickPointD; an empty queue is
        /// left as it is.
        /// </summary>
        public void Sort()
        {
            if (EntityArrayBag.Count == 0) { return; }

            SortedList<long, int> sortedEntities = new SortedList<long, int>();

            ArrayList items = ToArrayList();
            
            for (int i = 0; i < items.Count; i++)
            {
                // Distances are scaled by 1000 and truncated to a long key, so they compare to a
                // thousandth of a unit: 2.3456 becomes 2345.
                long dist = (long)Math.Abs(((Entity)items[i]).GetDistanceFrom(this.ClickPointD) * 1000.0);

                // A taken key is bumped up by one until free, so two entities at 2.3456 get 2345
                // and 2346 and keep their original relative order.
                while (sortedEntities.ContainsKey(dist))
                {
                    ++dist;
                }

                sortedEntities.Add(dist, i);
            }

            // Clear(false) empties the queue without disposing, then the entities are enqueued
            // back in ascending key order.
            Clear(false);

            foreach (long key in sortedEntities.Keys)
            {
                EntityArrayBag.Enqueue((Entity)items[sortedEntities[key]]);
            }            
        }

        /// <summary>
        /// Gets closest entity from the bag without sorting it
        /// </summary>
        /// <param name="here">better to use worldpoint from mouse location</param>        
        /// <returns>closest entity</returns>
        public Entity GetClosest(PointD here)
        {
            if (EntityArrayBag.Count == 0) { return null; }

            SortedList<long, int> sortedEntities = new SortedList<long, int>();

            ArrayList items = ToArrayList();

            for (int i = 0; i < items.Count; i++)
            {
                // Same distance keys as Sort, but measured from the given point and leaving the
                // queue untouched.
                long dist = (long)Math.Abs(((Entity)items[i]).GetDistanceFrom(here) * 1000.0);

                while (sortedEntities.ContainsKey(dist))
                {
                    ++dist;
                }

                sortedEntities.Add(dist, i);
            }

            // SortedList keys ascend, so the first key belongs to the nearest entity and the loop
            // returns at once.
            foreach (long key in sortedEntities.Keys)
            {
                return (Entity)items[sortedEntities[key]];
            } 
            
            return null;
        }
        #endregion
    }
    #endregion

    #region PointNoConcurrentDictionary
    /// <summary>
    /// Maps point numbers to integer values; an absent key reads as 0 through the indexer, the same
    /// as a stored 0.
    /// </summary>
    [Serializable]
    public class PointNoConcurrentDictionary : IDisposable, System.Collections.IEnumerable
    {
        private ConcurrentDictionary<uint, int> ArrayBag = new ConcurrentDictionary<uint, int>();
        private bool _isDirty = false;

        public PointNoConcurrentDictionary()
        {
        }
        public void Dispose()
        {
            Clear(true);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // free managed resources
                Dispose();
            }
        }

        public bool Dirty { get { return _isDirty; } }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return ArrayBag.Values.GetEnumerator();
        }

        #region Count
        public int Count { get { return ArrayBag.Count; } }
        #endregion
        #region Item Selection

        // Gets or sets
        public int this[uint ptno]
        {
            get { return GetPointValue(ptno); }
            set { this.AddOrUpdate(ptno, value);}            
        }

        public IEnumerable<uint> Keys { get { foreach (uint item in ArrayBag.Keys) { yield return item; } } }

        #endregion

        #region Array methods
        public int GetPointValue(uint ptno)
        {
            // Starts at 0 so a missing point number yields 0 instead of an error.
            int value = 0;

            if (ArrayBag.Keys.Contains(ptno) == true)
            {
                ArrayBag.TryGetValue(ptno, out value);
                return value;
            }

            return value;
        }

        public void CopyKeysTo(uint[] array, int index)
        {
            ArrayBag.Keys.CopyTo(array, index);
        }

        /// <summary>
        /// Scans every key in turn, so the cost grows with the number of points, although the
        /// result is the same as a direct lookup.
        /// </summary>
        public bool ContainsKey(uint ptno)
        {
            foreach (uint key in ArrayBag.Keys)
            {
                if (key == ptno)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region List<T> methods        

        /// <summary>
        /// Adds the point with value 0; a point already present keeps its value.
        /// </summary>
        public void Add(uint item)
        {
            Add(item, 0);
        }

        public void Add(uint item, int data)
        {
            // TryAdd ignores an existing key, but Dirty is set regardless.
            ArrayBag.TryAdd(item, data);
            _isDirty = true;
        }
        #endregion

        #region Misc functions
        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            bool result = ArrayBag.Count > 0;

            ArrayBag.Clear();

            _isDirty = false;
            return result;
        }        

        public void AddOrUpdate(uint index, int obj)
        {
            // Inserts the value, or overwrites the existing one for that point.
            ArrayBag.AddOrUpdate(index,obj,(k,v)=>v = obj);           
        }

        public void Remove(uint index)
        {
            int value = 0;
            ArrayBag.TryRemove(index, out value); 
        }
        #endregion
    }
    #endregion
}

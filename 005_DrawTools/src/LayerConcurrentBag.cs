/*
 * Keeps an ordered list of Layer objects on a ConcurrentQueue. Position is the order of
 * enqueueing, and index lookups walk the queue from its head. Appending is a single Enqueue. Every
 * positional change (Insert, Replace, RemoveAt, Sort, ReverseAll, RemoveDeletedEntities) takes a
 * snapshot array, drains the queue with Clear and enqueues the items again in the new order.
 * Counts that leave out deleted layers scan the whole queue on each call. Dispose clears with
 * destruction, disposing every queued layer.
 */
using Base;
using System;
using System.Collections;
using System.Collections.Concurrent;

namespace DrawTools
{
    [Serializable()]
    public class LayerConcurrentBag : IDisposable, IEnumerable
    {
        /// <summary>
        /// Set only through Dirty; every Clear resets it to false, and so does each rebuild,
        /// because rebuilds go through Clear.
        /// </summary>
        private bool _isDirty = false;

        private ConcurrentQueue<Layer> LayerArrayBag = new ConcurrentQueue<Layer>();

        public LayerConcurrentBag()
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
                Dispose();
            }
        }

        public bool Dirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates the queue head first, including null and deleted layers.
            return LayerArrayBag.GetEnumerator();
        }

        /// <summary>
        ///  Get the number of the graphic objects.
        /// </summary>
        public int Count
        {
            get
            {
                // Includes deleted and null entries.
                return LayerArrayBag.Count;
            }
        }

        /// <summary>
        ///  Get the number of the graphic objects that are not deleted.
        /// </summary>
        /// <returns>Count of live Layers</returns>
        public int CountActive
        {
            get
            {
                int count = 0;
                foreach (Layer lay in LayerArrayBag) if (lay != null && !lay.Deleted) count++;
                return count;
            }
        }

        /// <summary>
        ///  Get the number of the console layers that are not deleted.
        /// </summary>
        /// <returns>Count of live console Layers</returns>
        public int CountConsoleActive
        {
            get
            {
                int count = 0;
                foreach (Layer lay in LayerArrayBag) if (lay != null && !lay.Deleted && lay is LayerTypeConsole) count++;
                return count;
            }
        }

        public Layer this[int index]
        {
            get
            {
                // An out-of-range index gives null instead of throwing; in range, the queue is
                // walked from the head, so lookup cost grows with the index.
                if (index < 0 || index >= LayerArrayBag.Count)
                    return null;
                return GetLayerObjectByIndex(index);
            }
        }

        public System.Collections.Generic.IEnumerable<Layer> Layers
        {
            get
            {
                foreach (Layer lay in LayerArrayBag)
                    yield return lay;
            }
        }

        public System.Collections.Generic.IEnumerable<Layer> ConsoleLayers
        {
            get
            {
                foreach (Layer lay in LayerArrayBag)
                    if (lay is LayerTypeConsole)
                        yield return lay;
            }
        }

        public Layer LastLayer
        {
            get
            {
                if (LayerArrayBag.Count > 0)
                {
                    Layer lay = null;
                    // TryPeek looks at the queue head, so this returns the earliest enqueued
                    // layer, or null when there is none.
                    if (TryPeek(out lay)) return lay;
                }
                return null;
            }
        }

        public int SelectionCount
        {
            get
            {
                int count = 0;
                // Selections on deleted layers are not counted.
                foreach (Layer lay in LayerArrayBag)
                    if (lay != null && !lay.Deleted)
                        count += lay.SelectionCount;
                return count;
            }
        }

        /// <summary>
        /// Get whether layer id in layer or not
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ContainsLayerById(long id)
        {
            // IndexofID does not check Deleted, so a deleted layer still counts as contained.
            return IndexofID(id) > -1;
        }

        public int IndexofID(long id)
        {
            // Null entries are counted as positions too, so the result matches the indexer and the
            // positions used by Replace and RemoveAt.
            int index = -1;
            foreach (Layer lay in LayerArrayBag)
            {
                index++;
                if (lay != null && lay.ID == id) return index;
            }
            // Could be GuidesLayer, console etc
            return -1;
        }

        public void CopyTo(Layer[] array, int index)
        {
            LayerArrayBag.CopyTo(array, index);
        }

        public Layer[] ToArray()
        {

            return LayerArrayBag.ToArray();
        }

        public ArrayList ToArrayList()
        {
            if (Count == 0) return new ArrayList();
            ArrayList arrLay = new ArrayList();
            foreach (Layer lay in LayerArrayBag)
                arrLay.Add(lay);
            return arrLay;
        }

        public Layer GetLayerObjectByID(long id)
        {
            // Unlike IndexofID, this skips deleted layers.
            foreach (Layer lay in LayerArrayBag)
                if (lay != null && !lay.Deleted && lay.ID == id) return lay;
            return null;
        }

        public Layer[] GetAllEntities()
        {
            // Returns an empty array, not null, when there are no layers.
            if (LayerArrayBag.Count > 0)
                return LayerArrayBag.ToArray();
            return new Layer[0];
        }

        protected Layer GetLayerObjectByIndex(int index)
        {
            // Walks the queue counting positions; a negative index never matches and yields null.
            if (index < LayerArrayBag.Count)
            {
                int i = -1;
                foreach(Layer lay in LayerArrayBag)
                {
                    i++;
                    if (i == index) return lay;
                }
            }
            return null;
        }

        public void Add(Layer item)
        {
            LayerArrayBag.Enqueue(item);
        }

        /// <summary>
        /// Insert item at index, but essentially reconstruct
        /// </summary>
        /// <param name="index"></param>
        /// <param name="lay"></param>
        public void Insert(int index, Layer lay)
        {
            // For A, B, C, Insert(1, X) gives A, X, B, C. Any existing layer with X's ID is
            // dropped, so inserting a layer already present moves it. An index past the end
            // appends X.
            Layer[] lays = LayerArrayBag.ToArray();
            Clear();
            bool inserted = false;
            for (int i = 0; i < lays.Length; i++)
            {
                if (i >= index && !inserted)
                {
                    LayerArrayBag.Enqueue(lay);
                    inserted = true;
                }
                if (lays[i].ID != lay.ID) LayerArrayBag.Enqueue(lays[i]);
            }
            if (!inserted)
            {
                LayerArrayBag.Enqueue(lay);
            }
        }

        public bool TryPeek(out Layer result)
        {
            return LayerArrayBag.TryPeek(out result);
        }

        public bool TryTake(out Layer result)
        {
            // Removes and returns the head, which is the earliest enqueued layer.
            return LayerArrayBag.TryDequeue(out result);
        }

        // Remove all the graphic objects.
        public bool Clear()
        {
            return Clear(false);
        }

        public bool Clear(bool destroy)
        {
            // Reports whether anything was present before the drain.
            bool gotem = LayerArrayBag.Count > 0;
            Layer l;
            if (destroy)
            {
                // Layers are disposed while still queued; the loop below then dequeues until the
                // queue is empty.
                foreach (Layer e in LayerArrayBag) e.Dispose();
            }
            do { }
            while (LayerArrayBag.TryDequeue(out l));
            _isDirty = false;
            return gotem;
        }

        /// <summary>
        /// Not thread-safe thing
        /// </summary>
        /// <param name="index"></param>
        /// <param name="obj"></param>
        public void Replace(int index, Layer obj)
        {
            // An out-of-range index leaves the collection unchanged; in range, the layer at that
            // position is swapped for obj and the order is kept.
            if (index >= 0 && index < LayerArrayBag.Count)
            {
                Layer[] lays = LayerArrayBag.ToArray();
                Clear();
                for (int i = 0; i < lays.Length; i++)
                {
                    if (i == index)
                    {
                        LayerArrayBag.Enqueue(obj);
                    }
                    else
                    {
                        LayerArrayBag.Enqueue(lays[i]);
                    }
                }
            }
        }

        public void RemoveAt(int index)
        {
            // An out-of-range index is ignored; otherwise every layer except the one at index is
            // enqueued again in its old order.
            if (index >= 0 && index < LayerArrayBag.Count)
            {
                Layer[] lays = LayerArrayBag.ToArray();
                Clear();
                for (int i = 0; i < lays.Length; i++)
                {
                    if (i != index)
                    {
                        LayerArrayBag.Enqueue(lays[i]);
                    }

                }
            }
        }

        public void Sort()
        {
            if (LayerArrayBag.Count == 0) return;
            ArrayList lays = this.ToArrayList();
            // Uses the default comparer, so the order comes from the Layer type's own comparison.
            lays.Sort();
            Clear();
            for (int i = 0; i < lays.Count; i++)
            {
                LayerArrayBag.Enqueue((Layer)lays[i]);
            }
        }

        public void ReverseAll()
        {
            if (LayerArrayBag.Count == 0) return;
            Layer[] lays = LayerArrayBag.ToArray();
            Clear();
            for (int i= 0; i < lays.Length; i++)
            {
                // Enqueues from the end of the snapshot, so A, B, C becomes C, B, A.
                LayerArrayBag.Enqueue(lays[lays.Length - i - 1]);
            }
        }

        public void RemoveDeletedEntities()
        {
            Layer[] lays = LayerArrayBag.ToArray();
            this.Clear();
            for (int i = 0; i < lays.Length; i++)
            {
                // Layers that are not deleted keep their order; deleted ones are disposed as they
                // are dropped.
                if (lays[i].Deleted == false)
                    LayerArrayBag.Enqueue(lays[i]);
                else
                    lays[i].Dispose();
            }
        }
    }
}

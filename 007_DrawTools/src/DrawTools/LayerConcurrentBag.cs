using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DrawTools;
using File_MCD;
using JaltaRa;
using BD = Base.Drawing;

namespace DrawTools
{
	//a class to hold layers in a ConcurrentQueue
	[System.Serializable()]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class LayerConcurrentBag : System.IDisposable, System.Collections.IEnumerable
	{
		//to mark if contents saved to disk
		private bool _isDirty = false;
		
		//a queue of layers stored in this object
		private ConcurrentQueue<Layer> LayerArrayBag = new ConcurrentQueue<Layer>();

		//instantiation
		public LayerConcurrentBag()
		{ }

		//clean up
		public void Dispose()
		{
			// This disposes every held layer as well as emptying the queue.
			Clear(true);
		}

		//clean up
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				Dispose();
			}
		}
		
		//public interface "Dirty", modelled on Control
		public bool Dirty {
			get{return _isDirty;}
			set{_isDirty = value;}
		}
		
		//support iteration
		public System.Collections.IEnumerator GetEnumerator()
		{
			return LayerArrayBag.GetEnumerator();
		}

		//number of entities in collection
		public int Count {
			get {
				// This calls the LINQ Count() extension on the queue.
				return LayerArrayBag.Count();
			}
		}
		
		//number of valid layers in a collection
		public int CountActive {
			get {
				int count = 0;
				foreach (Layer lay in LayerArrayBag) {
					//check entity exists
					if (lay != null && !lay.Deleted) {
						count++;
					}
				}
				
				return count;
			}
		}
		
		//numer of valid console entities in a collection
		public int CountConsoleActive {
			get {
				int count = 0;
				foreach (Layer lay in LayerArrayBag) {
					//check entity exists
					if (lay != null && !lay.Deleted && (lay is LayerTypeConsole)) {
						count++;
					}
				}
				
				return count;
			}
		}
		
		//get a layer object from its index in the array
		public Layer this[int index] {
			get {
				// An out-of-range index returns null instead of throwing.
				if (index < 0 || index >= LayerArrayBag.Count) {
					return null;
				} else {
					return GetLayerObjectByIndex(index);
				}
			}
		}
		
		//enumerable
		public IEnumerable<Layer> Layers {
            get {
                foreach (Layer lay in LayerArrayBag) {
                    yield return lay;
                }
            }
        }
		
		//enumerable console layers only
		public IEnumerable<Layer> ConsoleLayers {
            get {
                foreach (Layer lay in LayerArrayBag) {
					if (lay is LayerTypeConsole) {
						yield return lay;
					}
                }
            }
        }

		//the layer at the head of the queue
		public Layer LastLayer {
			get {
				if (this.LayerArrayBag.Count > 0) {
					Layer result = null;
					if (this.TryPeek(out result)) {
						return result;
					} else {
						return null;
					}
				} else {
					return null;
				}
			}
		}

		//total number of selected entities in all layers
		public int SelectionCount {
			get {
				int result = 0;
				foreach (Layer lay in LayerArrayBag) {
					//check entity exists
					if (lay != null && !lay.Deleted) {
						result += lay.SelectionCount;
					}
				}
				return result;
			}
		}
		//establish if a given layer is already held
		public bool ContainsLayerById(long id)
		{
			return (IndexofID(id) > -1);
		}

		//provide the index of a layer by its ID number
		public int IndexofID(long id)
		{
			// The index counts every slot, including null and deleted layers, so it lines up with
			// the indexer. A deleted layer can still match here, unlike in GetLayerObjectByID.
			int index = -1;
			
			foreach (Layer lay in LayerArrayBag) {
				index++;
				//check entity exists
				if (lay != null && lay.ID == id) {
					return index;
				}
			}
			
			//not found
			return -1;
		}
		
		//copy contents from another array
		public void CopyTo(Layer[] array, int index)
		{
			this.LayerArrayBag.CopyTo(array, index);
		}
		
		//convert contents to an array
		public Layer[] ToArray()
		{
			return this.LayerArrayBag.ToArray();
		}
		
		//convert contents to an array
		public System.Collections.ArrayList ToArrayList()
		{
			if (this.Count == 0) {
				return new System.Collections.ArrayList ();
			}
			System.Collections.ArrayList result = new System.Collections.ArrayList ();
			foreach (Layer lay in LayerArrayBag) {
				result.Add(lay);
			}
			return result;
		}
		
		//get a layer object by its id number
		public  Layer GetLayerObjectByID(long id)
		{
			//do not scan all - use exists as this could be called many times where flags have been matched
			foreach (Layer lay in LayerArrayBag) {
				// Deleted layers are skipped, so a layer whose ID is held but which is marked
				// deleted returns null.
				if (lay != null && !lay.Deleted && lay.ID == id) {
					return lay;
				}
			}
			return null;
		}
		
		//array access - not thread-safe
		public Layer[] GetAllEntities()
		{
			if (this.LayerArrayBag.Count > 0) {
				return LayerArrayBag.ToArray();
			} else {
				return new Layer[0];
			}
		}
		
		//scans array
		protected Layer GetLayerObjectByIndex(int index)
		{
			if (index < LayerArrayBag.Count) {
				int cc = -1;
				foreach (Layer lay in LayerArrayBag) {
					cc++;
					if (cc == index) {
						return lay;
					}
				}
			}
			return null;
		}
		
		//add a layer to the stack
		public void Add(Layer item)
		{
			this.LayerArrayBag.Enqueue(item);
		}
		
		//Insert item in list - slow
		public void Insert(int index, Layer lay)
		{
			// Insert, Replace, RemoveAt, Sort and RemoveDeletedEntities all rebuild the queue from
			// a snapshot. Clear(false) also resets Dirty, and another thread that adds a layer
			// between the snapshot and the re-enqueue will have it dropped.
			Layer[] layers = this.LayerArrayBag.ToArray();
			bool done = false;
			this.Clear(false);
			
			for (int i = 0; i < layers.Length; i++) {
				if (i >= index && !done) {
					this.LayerArrayBag.Enqueue(lay);
					done = true;
				}
				// Any existing layer with the same ID is left out, so inserting acts as a move.
				// The position is counted against the original order, before the old copy is
				// removed.
				if (layers[i].ID != lay.ID) {
					this.LayerArrayBag.Enqueue(layers[i]);
				}
			}

			//above will not have added if required index is greater than number in collection
			if (!done) {
				// An index past the end, or a collection that was empty, appends the layer at the
				// tail.
				this.LayerArrayBag.Enqueue(lay);
			}
		}

		//thread-safe - get the layer at the head of the queue
		public bool TryPeek(out Layer result)
		{
			return this.LayerArrayBag.TryPeek(out result);
		}
		
		//thread-safe - pull the top layer from the queue
		public bool TryTake(out Layer result)
		{
			return this.LayerArrayBag.TryDequeue(out result);
		}

		//clear layers
		public bool Clear()
		{
			return this.Clear(false);
		}
		
		//clear and destroy resources
		public bool Clear(bool destroy)
		{
			bool didClear = LayerArrayBag.Count > 0;
			if (destroy) {
				// Every layer is disposed before it is dequeued. A null entry would throw here.
				foreach (Layer lay in LayerArrayBag) {
					lay.Dispose();
				}
			}

			Layer item;
			while (this.LayerArrayBag.TryDequeue(out item)) { };
			_isDirty = false;
			return didClear;
		}


		//replace a layer with another
		public void Replace(int index, Layer obj)
		{
			if (index >= 0 && index < LayerArrayBag.Count) {
				Layer[] layers = this.LayerArrayBag.ToArray();
				this.Clear(false);

				for (int i = 0; i < layers.Length; i++) {
					if (i == index) {
						this.LayerArrayBag.Enqueue(obj);
					} else {
						this.LayerArrayBag.Enqueue(layers[i]);
					}
				}
			}
		}
		
		//remove 1 layer with from the array
		public void RemoveAt(int index)
		{
			if (index >= 0 && index < LayerArrayBag.Count) {
				Layer[] layers = this.LayerArrayBag.ToArray();
				this.Clear(false);

				for (int i = 0; i < layers.Length; i++) {
					if (i != index) {
						this.LayerArrayBag.Enqueue(layers[i]);
					}
				}
			}
		}
		
		//sort layers - very inefficiently
		public void Sort()
		{
			if (this.LayerArrayBag.Count == 0) {
				return;
			}
			System.Collections.ArrayList alist = this.ToArrayList();
			// ArrayList.Sort uses Layer's IComparable, so each layer must implement it.
			alist.Sort();
			this.Clear(false);

			for (int i = 0; i < alist.Count; i++) {
				this.LayerArrayBag.Enqueue((Layer)alist[i]);
			}		
		}
		
		//re-add all layers in reverse order
		public void ReverseAll()
		{
			if (this.LayerArrayBag.Count == 0) {
				return;
			}
			Layer[] layers = this.LayerArrayBag.ToArray();
			this.Clear(false);

			for (int i = 0; i < layers.Length; i++) {
				this.LayerArrayBag.Enqueue(layers[layers.Length - 1 - i]);
			}		
		}
		
		//remove all deleted layers from the queue
		public void RemoveDeletedEntities()
		{
			Layer[] layers = this.LayerArrayBag.ToArray();
			this.Clear(false);
			for (int i = 0; i < layers.Length; i++) {
				// Layers that are marked deleted are disposed as they are dropped. Null entries
				// are not tolerated here.
				if (!layers[i].Deleted) {
					this.LayerArrayBag.Enqueue(layers[i]);
				} else {
					layers[i].Dispose();
				}
			}
		}
	}
}

/*
 * Keeps a first-in, first-out queue of drawing entities for hit-testing, plus a record of which
 * entity IDs have already been picked, so that repeated clicks near one spot cycle through
 * overlapping candidates. ResetClickPoint stores the world click point and clears that record when
 * the screen point moves beyond the snap width. ChooseSelectedEntity then sorts the queue by
 * distance from that point on the first pick of a cycle and hands out the next unused live entity.
 * Removal and sorting rebuild the queue by draining it with Clear(false), which also resets Dirty.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using JaltaRa;

namespace DrawTools
{
	#region class EntitySelectionBag

	/// <summary>
	/// A container class for Entity objects.
	/// </summary>
	[System.Serializable()]
	[ComVisible(false)]
	public class EntitySelectionBag: IDisposable, IEnumerable
	{
		/// <summary>
		/// Flipped by ChooseSelectedEntity each time a full cycle of live entities restarts, and
		/// set to false when a pass ends with several IDs used.
		/// </summary>
		public bool	 FirstSelection = true;

		private bool _isDirty = false;

		private ConcurrentQueue<Entity> EntityArrayBag = new ConcurrentQueue<Entity>();
		/// <summary>
		/// Entity IDs already returned in the current pick cycle; the value is true after a first
		/// pick and false once an internal-layer entity has had its second pick.
		/// </summary>
		private SortedList<long, bool> SelectionsUsed = new SortedList<long, bool>();

		/// <summary>
		/// World click point that Sort measures distances from; only ResetClickPoint sets it.
		/// </summary>
		private PointD ClickPointD	= new PointD();
		private PointI ScreenPoint = new PointI();

#region singleton framework

		public EntitySelectionBag()
		{
		}

        public void Dispose()
		{
			// Disposes each queued entity whose Final() returns true, then empties the queue; the
			// used-ID record is left as it is.
			this.Clear(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.Dispose();
			}
		}

		public bool Dirty { get { return _isDirty; } set { _isDirty = value; } }

		public IEnumerator GetEnumerator()
		{
			return EntityArrayBag.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return EntityArrayBag.Count;
			}
		}

		/// <summary>
		/// Returns the head of the queue, which is the earliest entity still queued (or the nearest
		/// after Sort), or null when the queue is empty.
		/// </summary>
		public Entity LastEntity
		{
			get
			{
				if (EntityArrayBag.Count > 0)
				{
					Entity rVal = null;

					if (this.TryPeek(out rVal))
					{
						return rVal;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Evaluated lazily and skips entities flagged Deleted, so each enumeration reflects the
		/// queue at that moment.
		/// </summary>
		public IEnumerable<Entity> Items
		{
		    get
		    {
		        foreach (var item in EntityArrayBag)
		        {
		            if (item.Deleted)
		            {
		                continue;
		            }
		            yield return item;
		        }
		    }
		}

		/// <summary>
		/// Sorts on the first pick of a cycle, and clears the record (flipping FirstSelection) once
		/// the used count equals the live count. It returns the first live entity not yet used. An
		/// already-used entity is returned a second time if its flag is still true, it asks for an
		/// internal-layer pick, and its layer is internal. For example, with live entities A, B and
		/// C ordered nearest first, successive calls give A, B and C; the next call clears the
		/// record and returns A.
		/// </summary>
		public Entity ChooseSelectedEntity(DrawAreaControl drawArea)
		{
			int count = 0;
			int live = Items.Count();

			if (SelectionsUsed.Count == 0)
			{
				this.Sort();
			}
			else
			{
				if (SelectionsUsed.Count == live)
				{
					SelectionsUsed.Clear();
					FirstSelection = !FirstSelection;
				}
			}
	
			foreach (var entity in Items)
			{
				if (!SelectionsUsed.ContainsKey(entity.ID))
				{
					SelectionsUsed.Add(entity.ID, true);
					return entity;
				}
				else
				{
					if (SelectionsUsed[entity.ID])
					{
						if (entity.SelectInternalLayer && drawArea.LayerMng.IsInternalLayer(entity.LayerID))
						{
							SelectionsUsed[entity.ID] = false;
							entity.SelectInternalLayer = false;
							return entity;
						}
					}
				}
	
				count++;
				// Reached only after passing every live entity without returning. Keys[0] is the
				// smallest used ID because SortedList keeps its keys ascending.
				if (count == live)
				{
					if (SelectionsUsed.Count > 1)
					{
						long id = SelectionsUsed.Keys[0];
						this.ClearUsed();
						SelectionsUsed.Add(id, true);
						FirstSelection = false;
					}
					else
					{
						this.ClearUsed();
					}
				}
			}
	
			// The first live entity in the queue, which is the nearest after Sort, or null when none.
			return Items.FirstOrDefault();
		}

		public bool ContainsEntityById (long id)
		{
			int iDex = this.IndexofID(id);
			return iDex > -1;
		}

		/// <summary>
		/// The position counts every queued entry, deleted ones included, matching the order of
		/// ToArray at that moment.
		/// </summary>
		public int IndexofID(long id)
		{
			int i = -1;
			foreach (Entity entity in EntityArrayBag)
			{
				i++;
				if (entity != null && entity.ID == id)
				{
					return i;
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

			ArrayList al = new ArrayList();
			
			foreach (Entity entity in EntityArrayBag)
			{
				al.Add(entity);
			}

			return al;
		}

		public Entity FindEntity(uint ptno)
		{
			return FindEntity(ptno, null);
		}

		/// <summary>
		/// A given type must equal the entity's exact runtime type; subclasses do not match.
		/// </summary>
		public Entity FindEntity(uint ptno, Type type)
		{
			
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (type == null || type == entity.GetType())
					{
						if (entity.ContainsPoint(ptno))
						{
							return entity;
						}
					}
				}
			}

			return null;
		}
	
		public Entity GetEntityObjectByID(long id)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted && entity.ID == id)
				{
					return entity;
				}
			}

			return null;
		}

		public Entity[] GetAllEntities()
		{
			if (EntityArrayBag.Count > 0)
			{
				return EntityArrayBag.ToArray();
			}

			return new Entity[0];
		}

		/// <summary>
		/// The snap width is in screen units. With snapwidth 5, a move of 10 clears the used record
		/// so the next pick starts a new cycle, while smaller moves keep cycling.
		/// </summary>
		public void ResetClickPoint(PointD clickWorld, PointI screenPoint, int snapwidth)
		{
			ClickPointD.Copy(clickWorld);
			if (ScreenPoint.Length(screenPoint) > snapwidth)
			{
				this.ClearUsed();
			}
			ScreenPoint.Copy(screenPoint);
		}


		public void Add(Entity item)
		{
			EntityArrayBag.Enqueue(item);
		}

		public bool TryPeek(out Entity result)
		{
			return EntityArrayBag.TryPeek(out result);
		}

		public bool TryTake(out Entity result)
		{
			return EntityArrayBag.TryDequeue(out result);
		}


		public bool Clear()
		{
			return Clear(false);
		}

		public void ClearUsed()
		{
			SelectionsUsed.Clear();
		}

		/// <summary>
		/// Returns whether anything was queued. With destroy set, only entities whose Final() is
		/// true are disposed before the queue is drained.
		/// </summary>
		public bool Clear(bool destroy)
		{
			bool result = EntityArrayBag.Count > 0;

			if (destroy)
			{
				foreach (Entity e in EntityArrayBag)
				{
					if (e.Final())
					{
						e.Dispose();
					}
				}
			}
			
			Entity item;

			while (EntityArrayBag.TryDequeue(out item)) {}
			
			_isDirty = false;

			return result;
		}

		public int SelectAll()
		{
			int count = 0;

			foreach (Entity entity in EntityArrayBag)
			{
				if (!entity.Deleted && entity.Visible  ) 
				{
					count++;
					entity.Selected = true;
				}
			}

			return count;
		}

		/// <summary>
		/// Returns how many entities were deselected. Hover is cleared on every non-deleted entity.
		/// When resetRecentEntry is set or the entity is exactly a DrawImage, RecentEntry is
		/// cleared and temporary entries are flagged Deleted but stay queued.
		/// </summary>
		public int UnSelectAll(bool resetRecentEntry)
		{
			int count = 0;

			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (entity.Selected )
					{
						entity.Selected = false;
						entity.Invalidate();
						count ++;
					}
					if (entity.Hovering )
					{
						entity.Hovering = false;
					}
					if (resetRecentEntry || entity.GetType() == typeof(DrawImage))
					{
						entity.RecentEntry = false;
						if (entity.TemporaryEntry)
						{
							entity.Deleted = true;
						}
					}
				}
			}

			return count;
		}

		public void UnSelectAll()
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (!entity.Deleted && entity.Visible && entity.Selected) 
				{
					entity.Selected = false;
				}
			}
		}

		/// <summary>
		/// Out-of-range indexes are ignored; otherwise the queue is rebuilt in the same order
		/// without that position.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index >= 0 && index < EntityArrayBag.Count)
			{
				Entity[] items = EntityArrayBag.ToArray();
				this.Clear(false);
				
				for (int i=0; i< items.Length; i++) 
				{
					if (i != index)
					{
						EntityArrayBag.Enqueue(items[i]);
					}
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the queue without entities whose ID is a key in items; every queued entry must
		/// be non-null, because its ID is read.
		/// </summary>
		public void RemoveIds(SortedList<long, Entity>items)
		{
			Entity[] array = EntityArrayBag.ToArray();
			this.Clear(false);
				
			for (int i=0; i< array.Length; i++) 
			{
				if (!items.ContainsKey(array[i].ID))
				{
					EntityArrayBag.Enqueue(array[i]);
				}
			}
		}

		/// <summary>
		/// Keys are distances times 1000, truncated to long, and a taken key is bumped upward until
		/// it is free. Two distances of 0.5 give keys 500 and 501, so the earlier entity stays
		/// first. The queue is then refilled in ascending key order.
		/// </summary>
		public void Sort()
		{
			if (EntityArrayBag.Count == 0)
			{
				return;
			}

			SortedList<long, int> dists = new SortedList<long, int>();
		
			ArrayList temp = this.ToArrayList();

			for (int i=0; i<temp.Count; i++) 
			{
				long dist = (long)Math.Abs(((Entity)temp[i]).GetDistanceFrom(ClickPointD) * 1000);
				for(; dists.ContainsKey(dist);dist++);
				dists.Add(dist,i);
			}

			this.Clear(false);
			foreach (long val in dists.Keys)
			{
				EntityArrayBag.Enqueue((Entity)temp[dists[val]]);
			}
		}

		/// <summary>
		/// Uses the same keying as Sort but leaves the queue order untouched; the loop returns at
		/// its first key, which is the smallest.
		/// </summary>
		public Entity GetClosest(PointD here)
		{
			if (EntityArrayBag.Count == 0)
			{
				return null;
			}

			SortedList<long, int> dists = new SortedList<long, int>();

			ArrayList temp = this.ToArrayList();

			for (int i=0;i<temp.Count;i++) 
			{
				long dist = (long)Math.Abs(((Entity)temp[i]).GetDistanceFrom(here) * 1000);
				for(; dists.ContainsKey(dist);dist++);
				dists.Add(dist,i);
			}

			foreach (long val in dists.Keys)
			{
				return (Entity)temp[dists[val]];
			}

			return null;
		}

#endregion
	}

	#endregion
}

#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Xml.Serialization;

using JaltaRa;

#endregion

namespace DrawTools
{
	#region DGSData
	public class DGSPointObject
	{
		public long			ptno;
		public long			ef;
		public long			nf;
		public long			hf;
		public long			rpm;
		public int			status;
		public void CopyTo(PointW data)
		{
			data.e = ef;
			data.n = nf;
		}
		public bool IsSamePoint(DGSPointObject data)
		{
			return (data.ptno == this.ptno) ?	true : false;
		}
		public override string ToString()
		{
			return ptno.ToString() + ":" + ef.ToString() + ":" + nf.ToString();
		}
	}
	#endregion DGSData
	#region EntitySymbolConcurrentBag
	[Serializable]
	public class EntitySymbolConcurrentBag : IDisposable, IEnumerable
	{
		private bool _isDirty = false;
		private ConcurrentDictionary<Int32, Int32> ArrayBag = new ConcurrentDictionary<Int32, Int32>();
		public EntitySymbolConcurrentBag()
		{
		}
		public void Dispose() => Clear(true);
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.Dispose();
		}
		public bool Dirty { get { return _isDirty; } }	
		public IEnumerator GetEnumerator()
		{
			return ArrayBag.Values.GetEnumerator();
		}
		public Int32 Count
		{
			get { return ArrayBag.Count; }
		}	
		public Int32 this[Int32 index] { get { return GetItem(index); } set { AddOrUpdate(index, value); } }
		public IEnumerable<Int32> Items
		{
			get
			{
				foreach (var file in ArrayBag.Values)
				{
					yield return file;
				}
			}
		}
		public void CopyTo(Int32[] array, Int32 index) => ArrayBag.Values.CopyTo(array, index);
		public Int32[] ToArray()
		{
			if(Count == 0)
			{
				Int32[] empty = { 0, 0, 0 };
				return empty;
			};
			Int32[] pts = new Int32[ArrayBag.Values.Count];
			ArrayBag.Values.CopyTo(pts, 0);
			return pts;
		}
		public Int32 GetItem(Int32 index)
		{
			Int32 symbol = 0;
			if (ArrayBag.Keys.Contains(index))
			{
				ArrayBag.TryGetValue(index, out symbol);
				return symbol;
			}
#if (DEBUG)
			throw new Exception("Point not found in CoordSysNative bag.");
#endif
			return symbol;
		}
		public void Add(Int32 item) => Add(ArrayBag.IsEmpty ? 0 : ArrayBag.Keys.Max() + 1, item);
		public void Add(Int32 ix, Int32 item)
		{
			ArrayBag.TryAdd(ix, item);
			_isDirty = true; 
		}
		public bool Clear() => Clear(false);
		public bool Clear(bool destroy)
		{
			bool cleared = ArrayBag.Count > 0;
			ArrayBag.Clear();
			_isDirty = false;
			return cleared;
		}
        public void AddOrUpdate(Int32 index, Int32 obj)
        {
			ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
		}
        public void RemoveAt(Int32 index)
        {
			ArrayBag.TryRemove(index, out Int32 removed);
        }
    }
    #endregion EntitySymbolConcurrentBag
    #region EntityHeightConcurrentBag
    [Serializable]
	public class EntityHeightConcurrentBag : IDisposable, IEnumerable
	{
		private bool _isDirty = false;
		private ConcurrentDictionary<Int32, Single> ArrayBag = new ConcurrentDictionary<Int32, Single>();
		public EntityHeightConcurrentBag()
		{
		}
		public void Dispose() => Clear(true);
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.Dispose();
		}
		public bool Dirty { get { return _isDirty; } }	
		public IEnumerator GetEnumerator()
		{
			return ArrayBag.Values.GetEnumerator();
		}
		public Int32 Count
		{
			get { return ArrayBag.Count; }
		}	
		public Single this[Int32 index] { get { return GetPoint(index); } set { AddOrUpdate(index, value); } }
		
		public IEnumerable<Single> Items
		{
			get
			{
				foreach (var file in ArrayBag.Values)
				{
					yield return file;
				}
			}
		}
		public void CopyTo(Single[] array, Int32 index) => ArrayBag.Values.CopyTo(array, index);
		public Single[] ToArray()
		{
			if(Count == 0)
			{
				Single[] empty = { 0, 0, 0 };
				return empty;
			};
			Single[] pts = new Single[ArrayBag.Values.Count];
			ArrayBag.Values.CopyTo(pts, 0);
			return pts;
		}
		public Single GetPoint(Int32 index)
		{
			Single p = 0;
			if (ArrayBag.Keys.Contains(index))
			{
				ArrayBag.TryGetValue(index, out p);
				return p;
			}
#if (DEBUG)
			throw new Exception("Distance not found in bag.");
#endif
			return p;
		}
		public void Add(Single item) => Add(ArrayBag.Count, item);
		public void Add(Int32 ix, Single item)
		{
			ArrayBag.TryAdd(ix, item);
			_isDirty = true; 
		}
		public bool Clear() => Clear(false);
		public bool Clear(bool destroy)
		{
			bool cleared = ArrayBag.Count > 0;
			ArrayBag.Clear();
			_isDirty = false;
			return cleared;
		}
        public void AddOrUpdate(Int32 index, Single obj)
        {
			ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
		}
        public void RemoveAt(Int32 index)
        {
			ArrayBag.TryRemove(index, out Single removed);
        }
    }
    #endregion EntityHeightConcurrentBag
    #region EntityPointConcurrentBag
    [Serializable]
	public class EntityPointConcurrentBag : IDisposable, IEnumerable
	{
		private bool _isDirty = false;
		private ConcurrentDictionary<Int32, JaltaRa.PointD> ArrayBag = new ConcurrentDictionary<Int32, JaltaRa.PointD>();
		public EntityPointConcurrentBag()
		{
		}
		public void Dispose() => Clear(true);
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.Dispose();
		}
		public bool Dirty { get { return _isDirty; } }	
		public IEnumerator GetEnumerator()
		{
			return ArrayBag.Values.GetEnumerator();
		}
		public Int32 Count
		{
			get { return ArrayBag.Count; }
		}	
		public Int32 CountActive
		{
			get
			{
				Int32 count = 0;
				foreach (var file in ArrayBag.Values)
				{
					if(file != null) count++;
				}
				return count;
			}
		}
		public JaltaRa.PointD this[Int32 index] { get { return GetPoint(index); } set { AddOrUpdate(index, value); } }
		public IEnumerable<JaltaRa.PointD> Items
		{
			get
			{
				foreach (var file in ArrayBag.Values)
				{
					yield return file;
				}
			}
		}
		public void CopyTo(JaltaRa.PointD[] array, Int32 index) => ArrayBag.Values.CopyTo(array, index);
		public JaltaRa.PointD[] ToArray()
		{
			if(Count == 0)
			{
				JaltaRa.PointD[] empty = { new JaltaRa.PointD(), new JaltaRa.PointD(), new JaltaRa.PointD() };
				return empty;
			};
			JaltaRa.PointD[] pts = new JaltaRa.PointD[ArrayBag.Values.Count];
			ArrayBag.Values.CopyTo(pts, 0);
			return pts;
		}
		public bool Contains(JaltaRa.PointD ptno)
        {
			foreach (var pt in ArrayBag.Values)
			{
				if (pt.IsEqual(ptno)) return true;
			}
			return false;
        }
		public JaltaRa.PointD GetPoint(Int32 index)
		{
			JaltaRa.PointD p = null;
			if (ArrayBag.Keys.Contains(index))
			{
				ArrayBag.TryGetValue(index, out p);
				return p;
			}
#if (DEBUG)
			throw new Exception("Point not found in bag.");
#endif
			return p;
		}
		public void Add(JaltaRa.PointD item) => Add(ArrayBag.IsEmpty ? 0 : ArrayBag.Keys.Max() + 1, item);
		public void Add(Int32 ix, JaltaRa.PointD item)
		{
			if(!ArrayBag.ContainsKey(ix))
				ArrayBag.TryAdd(ix, item);
			else
				this.AddOrUpdate(ix, item);
			_isDirty = true; 
		}
		public bool Clear() => Clear(false);
		public bool Clear(bool destroy)
		{
			bool cleared = ArrayBag.Count > 0;
			ArrayBag.Clear();
			_isDirty = false;
			return cleared;
		}
        public void AddOrUpdate(Int32 index, JaltaRa.PointD obj)
        {
			ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
		}
        public void RemoveAt(Int32 index)
        {
			ArrayBag.TryRemove(index, out JaltaRa.PointD removed);
        }
    }
	#endregion EntityPointConcurrentBag
	#region EntityPointNoConcurrentBag
	[Serializable]
	public class EntityPointNoConcurrentBag : IDisposable, IEnumerable
	{
		private bool _isDirty = false;
		private ConcurrentDictionary<Int32, uint> ArrayBag = new ConcurrentDictionary<Int32, uint>();
		public EntityPointNoConcurrentBag()
		{
		}
		public void Dispose() => Clear(true);
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.Dispose();
		}
		public bool Dirty { get { return _isDirty; } }	
		public IEnumerator GetEnumerator()
		{
			return ArrayBag.Values.GetEnumerator();
		}
		public Int32 Count
		{
			get { return ArrayBag.Count; }
		}	
		public Int32 CountActive
		{
			get
			{
				Int32 count = 0;
				foreach (var file in ArrayBag.Values)
				{
					if(file != 0) count++;
				}
				return count;
			}
		}
		public uint this[Int32 index] { get { return GetPointNo(index); } set { AddOrUpdate(index, value); } }
		public IEnumerable<uint> Items
		{
			get
			{
				foreach (var file in ArrayBag.Values)
				{
					yield return file;
				}
			}
		}
		public void CopyTo(uint[] array, Int32 index) => ArrayBag.Values.CopyTo(array, index);
		public uint[] ToArray()
		{
			if(Count == 0)
			{
				uint[] empty = { 0, 0, 0 };
				return empty;
			};
			uint[] pts = new uint[ArrayBag.Values.Count];
			ArrayBag.Values.CopyTo(pts, 0);
			return pts;
		}
		public bool Contains(uint ptno)
        {
			foreach (var pt in ArrayBag.Values)
			{
				if (pt == ptno) return true;
			}
			return false;
        }
		public bool FindLineArcEntity(uint ptno, uint ptnoTo)
		{
			Int32 found = 0;
			foreach (var pt in ArrayBag.Values)
			{
				if(pt == ptno || pt == ptnoTo) found++;
			}
			return found == 2;
		}
		public bool CanPointDelete(uint ptno)
		{
			bool found = true;
			foreach(var pts in ArrayBag.Values)
			{
				if(pts == ptno)
				{ 
					found = false;
					break;
				}
			}
			return found;
		}
		public uint GetPointNo(Int32 index)
		{
			uint p = uint.MinValue;
			if (ArrayBag.Keys.Contains(index))
			{
				ArrayBag.TryGetValue(index, out p);
				return p;
			}
#if (DEBUG)
			throw new Exception("Point number not found in bag.");
#endif
			return p;
		}
		public void Add(uint item) => Add(ArrayBag.Count, item);
		public void Add(Int32 ix, uint item)
		{
			ArrayBag.TryAdd(ix, item);
			_isDirty = true; 
		}
		public bool Clear() => Clear(false);
		public bool Clear(bool destroy)
		{
			bool cleared = ArrayBag.Count > 0;
			ArrayBag.Clear();
			_isDirty = false;
			return cleared;
		}
        public void AddOrUpdate(Int32 index, uint obj)
        {
			ArrayBag.AddOrUpdate(index, obj, (k, v) => v = obj);
		}
        public void RemoveAt(Int32 index)
        {
			ArrayBag.TryRemove(index, out uint removed);
        }
    }
    #endregion EntityPointNoConcurrentBag
    #region EntityConcurrentBag
    [Serializable()]
	public class EntityConcurrentBag : IDisposable, IEnumerable
	{
		private bool _isDirty = false;
		private ConcurrentQueue<Entity> EntityArrayBag = new ConcurrentQueue<Entity>();
		
		public EntityConcurrentBag()
		{
		}
		public void Dispose() => Clear(true);
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				this.Dispose();
		}
		public bool Dirty 
		{ 
			get { 
				if(!_isDirty)
				{
					foreach (Entity entity in EntityArrayBag)
					{
						if(entity != null && entity.Dirty)
						{
							_isDirty = true;
							break;
						} 
					}
				}
				return _isDirty; 
			} 
			set { 
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null) entity.Dirty = value;
				}
				_isDirty = value; 
			} 
		}	
		public IEnumerator GetEnumerator()
		{
			return EntityArrayBag.GetEnumerator();
		}
		public Int32 Count
		{
			get { return EntityArrayBag.Count; }
		}	
		public Int32 CountActive
		{
			get
			{
				Int32 count = 0;
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && !entity.Deleted) count++;
				}
				return count;
			}
		}
		public Int32 CountGeometry
		{
			get
			{
				Int32 count = 0;
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && !entity.Deleted)
					if(entity is Draw2PointArc 
					|| entity is DrawLine
					|| entity is DrawPoint
					) count++;
				}
				return count;
			}
		}
		public Entity this[Int32 index]
		{
			get
			{
				if (index < 0 || index >= EntityArrayBag.Count) 
					return null;
				else
					return GetEntityObjectByIndex(index);
			}
		}
		public Entity LastEntity
		{
			get
			{
				Entity[] col = EntityArrayBag.ToArray();
				return col.Length > 0 ? col[col.Length - 1] : null;
			}
		}
		public Int32 RecentEntryCount
		{
			get
			{
				Int32 count = 0;
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && !entity.Deleted && entity.RecentEntry) count++;
				}
				return count;
			}
		}
		public Int32 SelectionCount
		{
			get
			{
				Int32 count = 0;
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && !entity.Deleted && entity.Selected) count++;
				}
				return count;
			}
		}
		public IEnumerable<Entity> Selection
		{
			get
			{
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && entity.Selected) yield return entity;;
				}
			}
		}
		public IEnumerable<Entity> GraphicsText
		{
			get
			{
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && entity.GetType() == typeof(DrawText) && !entity.Deleted) yield return entity;;
				}
			}
		}
		public IEnumerable<Entity> GraphicsListAllValid
		{
			get
			{
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null && !entity.Deleted) yield return entity;;
				}
			}
		}
		public IEnumerable<Entity> GraphicsListAll
		{
			get
			{
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity != null) yield return entity;
				}
			}
		}
		public bool ContainsEntityByControl(string name)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if(entity == null) continue;
				if (entity.IsValid() && typeof(DrawImage) == entity.GetType())
				{
					DrawImage image = (DrawImage)entity;
					if (!string.IsNullOrEmpty(image.ConsoleFileKey) && image.ConsoleFileKey.Contains(name))
						return true;
				}
			}
			return false;
		}
		public bool ContainsEntityById(long id)
		{
			return (IndexofID(id) > -1);
		}
		public Int32 IndexofID(long id)
		{
			Int32 foo = -1;
			foreach (Entity entity in EntityArrayBag)
			{
				foo++;
				if(entity != null && entity.ID == id) return foo;
			}
			return -1;
		}
		public void CopyTo(Entity[] array, Int32 index) => EntityArrayBag.CopyTo(array, index);
		public Entity[] ToArray()
		{
			return EntityArrayBag.ToArray();
		}
		public ArrayList ToArrayList()
		{
			if (Count == 0)
				return new ArrayList();

			ArrayList arraylist = new ArrayList();
			foreach (Entity entity in EntityArrayBag)
			{
				if(entity != null) arraylist.Add(entity);
			}
			return arraylist;
		}
		public Entity FindEntity(uint ptno) => FindEntity(ptno, null);
		
		public Entity FindEntity(uint ptno, Type type)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if(entity == null) continue;
				if (!entity.Deleted)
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
					return entity;
			}
			return null;
		}
		public void FindPoints(SortedList snapptnos, EntitySelectionBag selectionObjects)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (typeof(DrawPoint) == entity.GetType())
					{
						if (snapptnos.ContainsKey(entity.GetPointNo(0)))
						{
							selectionObjects.Add(entity);
						}
					}
				}
			}
		}
		public Entity FindLineArcEntity(uint ptno, uint ptnoTo)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity == null || entity.Deleted) continue;
				{					
					Int32 found = 0;
					var pointNos = entity.GetAllPointNos();
					for (Int32 i = 0; i < pointNos.Length; i++)
					{
						if (pointNos[i] == ptno || pointNos[i] == ptnoTo)
						{
							found++;
						}
					}
					if (found == 2)
					{
						return entity;
					}
				}
			}
			return null;
		}
		public Entity FindNextEntityInAnyPointSlot(uint anyPtno, Type type, long startID)
		{
			bool start = startID == 0;
			
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity == null) continue;
				if (entity.ID == startID)
				{
					start = true;
					continue;
				}
				if (start == true)
				{
					if (!entity.Deleted)
					{
						if (type == null || type == entity.GetType())
						{
							if (entity.ContainsPoint(anyPtno))
							{
								return entity;
							}
						}
					}
				}
			}
			return null;
		}		
		public bool FoundInLayer(uint ptno)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity == null || entity.Deleted) continue;
				if (entity.ContainsPoint(ptno))
				{
					return true;
				}
			}
			return false;
		}		
		public Entity FindEntityEndPoint(uint ptno, Type type)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (type == null || type == entity.GetType())
					{
						if (entity.ContainsEndPoint(ptno))
						{
							return entity;
						}
					}
				}
			}
			return null;
		}
		public bool CanPointDelete(uint ptno)
		{
			bool delete = true;

			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (typeof(DrawPoint) != entity.GetType() && entity.ContainsPoint(ptno)) 
					{
						delete = false;
						break;
					}
				}
			}
			return delete;
		}
		public void GetPointNosUsedByOtherEntities(SortedList list)
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (typeof(DrawPoint) != entity.GetType())
					{
						uint [] ptnos = entity.GetAllPointNos(false);
						if (ptnos != null)
                        {
							foreach (uint ptno in ptnos)
							{
								if (!list.ContainsKey(ptno))
									list.Add(ptno, true);
							}
                        }
					}
				}
			}
		}
		public bool CanPointMove(uint ptno) => CanPointMove(ptno, null);
		public bool CanPointMove(uint ptno, ArrayList relatedEntities)
		{
			bool move = true;

			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (typeof(Draw2PointArc) == entity.GetType() || typeof(Draw3PointArc) == entity.GetType())
					{
						uint [] pointNos = entity.GetAllPointNos();
						foreach(uint pointno in pointNos)
						{
							//Established there is a Arc Entity Point
							//This entity is dependant on related entities as well
							if (pointno == ptno)
							{
								if (relatedEntities == null)
								{
									move = false;
									break;
								}

								//Create a Join List of Control Points and Geometry Points
								//Set All to 0 and Remove Set points
								uint[] joinList = entity.GetAllPointNos();
								for(Int32 i = 0;i < joinList.Length; i++)
								{
									if(joinList[i] == ptno)
									{
										joinList[i] = 0;
									}
								}

								foreach(Entity joinobj in relatedEntities)
								{
									if(joinobj.GetType() == typeof(DrawPoint))
									{
										//Remove All Points used by other Entities
										foreach(uint pno in joinobj.GetAllPointNos())
										{
											for(Int32 i = 0;i < joinList.Length; i++)
											{
												if(joinList[i] == pno)
												{
													joinList[i] = 0;
												}
											}
										}
									}
								}

								//Check if the List is now clear
								bool ok = true;
								for(Int32 i = 0;i < joinList.Length; i++)
								{ 
									if (joinList[i] != 0)
									{
										ok = false;
									}
								}
								if (ok == false)
								{
									move = false;
									break;
								}
							}
						}
					}
				}
			}
			return move;
		}
		public Entity[] GetAllEntities()
		{
			if(EntityArrayBag.Count > 0)
				return EntityArrayBag.ToArray();
			else
				return new Entity[] {};
		}
		protected Entity GetEntityObjectByIndex(Int32 index)
		{
			if (index < EntityArrayBag.Count)
			{
				Int32 i = -1;
				foreach (Entity entity in EntityArrayBag)
				{
					i++;
					if(i == index) return entity;
				}
			}
#if (DEBUG)
			throw new Exception("Entity not found in bag.");
#endif
			return null;
		}
		public Int32 GetSelectedPoints(SortedList pts)
		{
			Int32 found = 0;

			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && entity.Selected)
				{
					if (typeof(DrawPoint) == entity.GetType())
					{
						if (!pts.ContainsKey(entity.GetPointNo(0)))
						{
							pts.Add(entity.GetPointNo(0), true);
							found++;
						}
					}
				}
			}
			return found;
		}
		public Int32 GetSelectedGeometry(ArrayList objs)
		{
			Int32 found = 0;

			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (entity.Selected)
					{
						if (typeof(DrawLine) == entity.GetType() || typeof(Draw2PointArc) == entity.GetType())
						{
							objs.Add(entity);
							found++;
						}
					}
				}
			}
			return found;
		}
		public void Add(Entity item)
		{
			EntityArrayBag.Enqueue(item);
		}
		public void ResetParentData(DrawAreaControl dacIn)
		{
			if (dacIn != null)
			{
				foreach (Entity entity in EntityArrayBag)
				{
					if(entity == null) continue;
					if(entity.ID == 0)
						entity.SetId(dacIn);
					else
						entity.Settings(dacIn);
				}
			}
		}
		public Int32 MoveRenumberPoint(uint oldptno, uint newptno, JaltaRa.PointD coord, long layeridparm)
		{
			Int32 count = 0;
			
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					uint[] ptnos = entity.GetAllPointNos();
					for (Int32 i = 0; i < ptnos.Length; i++)
					{
						if (ptnos[i] == oldptno)
						{
							entity.AddPoint(i, coord);
							if (oldptno != newptno) 
							{
								entity.SetPointNo(i, newptno);
								entity.UpdateMCEntity(layeridparm);
							}
							entity.Invalidate();
							count++;
						}
					}
				}
			}
			return count;
		}
		public bool TryPeek(out Entity result) => EntityArrayBag.TryPeek(out result);
		public bool TryTake(out Entity result) => EntityArrayBag.TryDequeue(out result); 
		public bool Clear() => Clear(false);		
		public bool Clear(bool destroy)
		{
			bool cleared = EntityArrayBag.Count > 0;
			if (destroy)
			{
				foreach (var entity in EntityArrayBag)
				{
					if (entity != null)
					{
						if (entity.Final())
						{
							entity.Dispose();
						}
					}
				}
			}
			while (EntityArrayBag.TryDequeue(out Entity result));
			_isDirty = false;
			return cleared;
		}
		public Int32 SelectAll()
		{
			Int32 count = 0;
			
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted && entity.Visible)
				{
					count++;
					entity.Selected = true;
				}
			}
			return count;
		}

		public Int32 ResetRecentEntry()
		{
			Int32 recentEntries = 0;
			
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (entity.Selected)
                    {
						recentEntries++;
                    }
					else if (entity.RecentEntry)
                    {
						entity.RecentEntry = false;
						entity.Invalidate();
					}
				}
			}
			return recentEntries;
		}
		public Int32 UnSelectAll(bool resetRecentEntry)
		{
			Int32 selectedCount = 0;
			
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted)
				{
					if (entity.Selected || entity.LockHandle != 0)
					{
						entity.Selected = false;
						entity.Invalidate();
						selectedCount++;
					}
					if (entity.Hovering)
						entity.Hovering = false;
					if (resetRecentEntry || entity.GetType() == typeof(DrawImage))
					{
							entity.RecentEntry = false;
							if (entity.TemporaryEntry)
								entity.Deleted = true;
					}
				}
			}
			return selectedCount;
		}	
		public void UnSelectAll()
		{
			foreach (Entity entity in EntityArrayBag)
			{
				if (entity != null && !entity.Deleted && entity.Visible)
				{
					if(entity.Selected) entity.Selected = false;
				}
			}
		}	
		public void Replace(Int32 index, Entity obj)
		{
			if (index >= 0 && index < EntityArrayBag.Count)
			{
				Entity[] entities = EntityArrayBag.ToArray();
					Clear();
					for (Int32 i = 0; i < entities.Length; i++)
					{
						if (i == index)
						{
							EntityArrayBag.Enqueue(obj);
						}
						else
						{
							EntityArrayBag.Enqueue(entities[i]);
						}
					}
			}
		}	
		public void RemoveAt(Int32 index)
		{
			if (index >= 0 && index < EntityArrayBag.Count)
			{
				Entity[] entities = EntityArrayBag.ToArray();
					Clear(false);
					for (Int32 i = 0; i < entities.Length; i++)
					{
						if (i != index)
						{
							EntityArrayBag.Enqueue(entities[i]);
						}
					}
			}
		}	
		public void RemoveIds(SortedList<long, Entity> items)
		{
			Entity[] entities = EntityArrayBag.ToArray();
				Clear(false);
				for (Int32 i = 0; i < entities.Length; i++)
				{
					if (!items.ContainsKey(entities[i].ID))
					{
						EntityArrayBag.Enqueue(entities[i]);
					}
				}
		}
		public ArrayList MoveSelectionToFront()
		{
			if (EntityArrayBag.Count == 0) return null;
			Entity[] entities = EntityArrayBag.ToArray();
				Clear(false);
				Int32 cnt = entities.Length;
				ArrayList sel = new ArrayList();
				for (Int32 i = 0; i < cnt; i++)
				{
					if (!entities[i].Selected) 
                    {
						EntityArrayBag.Enqueue(entities[i]);
					}
					else
					{
						entities[i].Front = true;
						sel.Add(entities[i]);
					}
				}			
				cnt = sel.Count;
				for (Int32 i = 0; i < cnt; i++)
				{
					EntityArrayBag.Enqueue((Entity)sel[i]);
				}
				if (cnt > 0) _isDirty = true;
				return sel;
		}
		public ArrayList MoveSelectionToBack()
		{
			if (EntityArrayBag.Count == 0) return null;
			Entity[] entities = EntityArrayBag.ToArray();
				Clear(false);
				Int32 cnt = entities.Length;
				ArrayList sel = new ArrayList();
				for (Int32 i = 0; i < cnt; i++)
				{
					if (entities[i].Selected)
					{
						sel.Add(entities[i]);
						entities[i].Front = false;
						EntityArrayBag.Enqueue(entities[i]);
					}
				}
				for (Int32 i = 0; i < cnt; i++)
				{
					if (!entities[i].Selected)
					{
						EntityArrayBag.Enqueue(entities[i]);
					}
				}
				cnt = sel.Count;
				if (cnt > 0) _isDirty = true;
				return sel;
		}
        public void ReverseAll()
        {
            if (EntityArrayBag.Count == 0) return;
            Entity[] entities = EntityArrayBag.ToArray();
            Clear(false);
			for (Int32 i = entities.Length - 1; i >= 0; i--)
            {
					EntityArrayBag.Enqueue(entities[i]);
            }
        }        
        public void Sort()
        {
            if(EntityArrayBag.Count == 0) return;
            ArrayList sel = this.ToArrayList();
            sel.Sort();
            this.Clear(false);
            for (Int32 i = 0; i < sel.Count; i++)
                EntityArrayBag.Enqueue((Entity)sel[i]);
        }
        public void RemoveDeletedEntities()
		{
			Entity[] entities = EntityArrayBag.ToArray();
				Clear(false);
				for (Int32 i = 0; i < entities.Length; i++)
				{
					if (!entities[i].Deleted)
					{
						EntityArrayBag.Enqueue(entities[i]);
					}
					else
					{
						entities[i].Dispose();
					}
				}
		}
	}
	#endregion EntityConcurrentBag
}

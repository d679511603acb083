/*
 * Keeps a drawing's entities in a thread-safe FIFO queue and runs every query, selection change
 * and point-number check by walking the queue in insertion order. Lookups, counts and filtered
 * views skip null slots, and most also skip entities flagged Deleted, so removal is a soft flag
 * until RemoveDeletedEntities purges them. Any reordering or removal by position takes a snapshot
 * array, drains the queue through Clear, and re-enqueues the kept entities, which also resets the
 * collection's own dirty flag. Point-number methods let callers check whether a point may be
 * deleted or moved, and renumber or move a point across every entity that references it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Windows.Forms;

namespace DrawTools {
  [Serializable]
  [System.Runtime.InteropServices.ComVisible(false)]
  public class EntityConcurrentBag : IDisposable, IEnumerable {
    /// <summary>
    /// Cached dirty state. Once Dirty finds a dirty entity, this stays true until the setter or
    /// Clear resets it.
    /// </summary>
    private bool _isDirty;
    /// <summary>
    /// Holds null entries too, because Add enqueues whatever it is given. Positions used by the
    /// indexer, IndexofID and RemoveAt count those nulls.
    /// </summary>
    private ConcurrentQueue<DrawTools.Entity> EntityArrayBag = new ConcurrentQueue<DrawTools.Entity>();
    public EntityConcurrentBag() { }
    /// <summary>
    /// Disposes only the entities whose Final() returns true, then empties the queue and clears the
    /// dirty flag.
    /// </summary>
    public void Dispose() {
      Clear(true);
    }

    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        Dispose();
      }
    }

    /// <summary>
    /// The getter only scans entities while the cached flag is false, so the result stays true
    /// after the entity that set it becomes clean. The setter pushes the value onto every non-null
    /// entity before caching it.
    /// </summary>
    public bool Dirty {
      get {
        if (!_isDirty) {
          foreach (Entity entity in EntityArrayBag)
            if (entity != null)
              if (entity.Dirty) {
                _isDirty = true;
                break;
              }
        }
        return _isDirty;
      }
      set {
        foreach (Entity entity in EntityArrayBag)
          if (entity != null)
            entity.Dirty = value;
        _isDirty = value;
      }
    }

    /// <summary>
    /// Returns the queue's own enumerator, which walks a snapshot taken at the call, including null
    /// and deleted entries.
    /// </summary>
    public IEnumerator GetEnumerator() {
      try {
        return EntityArrayBag.GetEnumerator();
      }
      finally { }
    }
    /// <summary>
    /// Raw queue length, with null and Deleted entries included. CountActive gives the live total.
    /// </summary>
    public int Count { get { return EntityArrayBag.Count; } }
    public int CountActive {
      get {
        int count = 0;
        foreach (var entity in EntityArrayBag) {
          if (entity == null)
            continue;
          if (entity.Deleted)
            continue;
          ++count;
        }
        return count;
      }
    }
    /// <summary>
    /// Uses "is" rather than exact type checks, so subclasses of these three types are counted too,
    /// unlike the GetType comparisons elsewhere in this class.
    /// </summary>
    public int CountGeometry {
      get {
        int count = 0;
        foreach (var entity in EntityArrayBag) {
          if (entity == null)
            continue;
          if (entity.Deleted)
            continue;
          if (entity is Draw2PointArc || entity is DrawLine || entity is DrawPoint)
            ++count;
        }
        return count;
      }
    }
    /// <summary>
    /// Out-of-range indexes give null instead of throwing. In-range access walks the queue from the
    /// head, so each call costs up to Count steps.
    /// </summary>
    public Entity this[int index] { get { return (index >= 0 && index < EntityArrayBag.Count) ? GetEntityObjectByIndex(index) : null; } }
    /// <summary>
    /// The tail of the queue, which is the entity added most recently. Null when empty.
    /// </summary>
    public Entity LastEntity { get { DrawTools.Entity[] col = EntityArrayBag.ToArray(); return col.Length > 0 ? col[col.Length - 1] : null; } }
    public int RecentEntryCount {
      get {
        int count = 0;
        foreach (var entity in EntityArrayBag) {
          if (entity == null)
            continue;
          if (entity.Deleted)
            continue;
          if (entity.RecentEntry)
            ++count;
        }
        return count;
      }
    }
    public int SelectionCount {
      get {
        int count = 0;
        foreach (var entity in EntityArrayBag) {
          if (entity == null)
            continue;
          if (entity.Deleted)
            continue;
          if (entity.Selected)
            ++count;
        }
        return count;
      }
    }
    /// <summary>
    /// Lazy iterator: nothing is filtered until the caller enumerates, and the queue's contents are
    /// read at that moment, not when the property is fetched.
    /// </summary>
    public System.Collections.Generic.IEnumerable<Entity> Selection {
      get {
        try {
          foreach (var entity in EntityArrayBag) {
            if (entity == null)
              continue;
            if (entity.Deleted)
              continue;
            if (entity.Selected)
              yield return entity;
          }
        }
        finally {
        }
      }
    }
    /// <summary>
    /// Matches DrawText by exact type, so subclasses of DrawText are left out.
    /// </summary>
    public System.Collections.Generic.IEnumerable<Entity> GraphicsText {
      get {
        {
          foreach (var entity in EntityArrayBag) {
            try {
              if (entity == null)
                continue;
              if (entity.GetType() != typeof(DrawText))
                continue;
              if (entity.Deleted)
                continue;

              yield return entity;
            }
            finally { }
          }
        }
      }
    }
    public System.Collections.Generic.IEnumerable<Entity> GraphicsListAllValid {
      get {
        try {
          foreach (var entity in EntityArrayBag) {
            if (entity == null)
              continue;
            if (entity.Deleted)
              continue;
            yield return entity;
          }
        }
        finally {
        }
      }
    }
    public System.Collections.Generic.IEnumerable<Entity> GraphicsListAll {
      get {
        try {
          foreach (var entity in EntityArrayBag) {
            if (entity == null)
              continue;
            yield return entity;
          }
        }
        finally {
        }
      }
    }

    /// <summary>
    /// Only non-DrawImage entities are skipped, and the name is matched as a substring of
    /// ConsoleFileKey. For example, "cam" matches a key "front_cam_2".
    /// </summary>
    public bool ContainsEntityByControl(string name) {
      foreach (var entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (!entity.IsValid())
          continue;
        if (entity.GetType() != typeof(DrawImage))
          continue;

        DrawImage image = (DrawImage)entity;
        if (string.IsNullOrEmpty(image.ConsoleFileKey))
          continue;
        if (image.ConsoleFileKey.Contains(name))
          return true;
      }
      return false;
    }
    public bool ContainsEntityById(long id) {
      return IndexofID(id) > -1;
    }
    /// <summary>
    /// The returned position counts null and Deleted entries, so it lines up with the indexer and
    /// RemoveAt. A Deleted entity is still found here, which makes ContainsEntityById differ from
    /// GetEntityObjectByID.
    /// </summary>
    public int IndexofID(long id) {
      int count = -1;
      foreach (var entity in EntityArrayBag) {
        ++count;
        if (entity == null)
          continue;
        if (entity.ID == id)
          return count;
      }
      return -1;
    }
    public void CopyTo(Entity[] array, int index) {
      EntityArrayBag.CopyTo(array, index);
    }
    public Entity[] ToArray() {
      return EntityArrayBag.ToArray();
    }
    /// <summary>
    /// Unlike ToArray, nulls are dropped, so positions in the list can differ from queue positions.
    /// </summary>
    public ArrayList ToArrayList() {
      if (Count == 0)
        return new ArrayList();

      ArrayList list = new ArrayList();
      foreach (var entity in EntityArrayBag) {
        if (entity == null)
          continue;
        list.Add(entity);
      }
      return list;
    }
    public Entity FindEntity(uint ptno) {
      return FindEntity(ptno, null);
    }
    /// <summary>
    /// Returns the first live entity in queue order whose points include ptno. A null type accepts
    /// any entity type, and a non-null type must match exactly.
    /// </summary>
    public Entity FindEntity(uint ptno, Type type) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (type != null)
          if (type != entity.GetType())
            continue;
        if (entity.ContainsPoint(ptno))
          return entity;
      }
      return null;
    }
    public Entity GetEntityObjectByID(long id) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.ID == id)
          return entity;
      }
      return null;
    }
    /// <summary>
    /// Adds each live DrawPoint whose first point number is a key in snapptnos. The caller's
    /// selectionObjects is filled in place.
    /// </summary>
    public void FindPoints(SortedList snapptnos, EntitySelectionBag selectionObjects) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.GetType() != typeof(DrawPoint))
          continue;
        if (!snapptnos.ContainsKey(entity.GetPointNo(0)))
          continue;
        selectionObjects.Add(entity);
      }
      return;
    }
    /// <summary>
    /// Counts the entity's point slots equal to either number and needs exactly two. Points [5,7]
    /// with (5,7) give 2 and match, while [5,7,5] give 3 and are skipped.
    /// </summary>
    public Entity FindLineArcEntity(uint ptno, uint ptnoTo) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        int found = 0;
        uint[] entityPtnos = entity.GetAllPointNos();
        for (int i = 0; i < entityPtnos.Length; ++i) {
          if (entityPtnos[i] == ptno || entityPtnos[i] == ptnoTo)
            found++;
        }
        if (found != 2)
          continue;
        return entity;
      }
      return null;
    }
    /// <summary>
    /// With startID 0 the search starts at the head. Otherwise it starts just after the entity with
    /// that ID, and that entity is found even if Deleted because the ID test comes before the
    /// Deleted test. An unknown startID returns null, so callers can step through matches by
    /// passing the previous hit's ID.
    /// </summary>
    public Entity FindNextEntityInAnyPointSlot(uint anyPtno, Type type, long startID) {
      bool found = startID == 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.ID == startID) {
          found = true;
          continue;
        }
        if (!found)
          continue;
        if (entity.Deleted)
          continue;
        if (type != null)
          if (type != entity.GetType())
            continue;
        if (entity.ContainsPoint(anyPtno))
          return entity;
      }
      return null;
    }
    /// <summary>
    /// True when any live entity of any type, DrawPoint included, references ptno.
    /// </summary>
    public bool FoundInLayer(uint ptno) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.ContainsPoint(ptno))
          return true;
      }
      return false;
    }
    public Entity FindEntityEndPoint(uint ptno, Type type) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (type != null)
          if (type != entity.GetType())
            continue;
        if (entity.ContainsEndPoint(ptno))
          return entity;
      }
      return null;
    }
    /// <summary>
    /// A point may be deleted only if no live entity other than a DrawPoint references it. The
    /// DrawPoint that owns the number does not block it.
    /// </summary>
    public bool CanPointDelete(uint ptno) {
      bool pass = true;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.GetType() == typeof(DrawPoint))
          continue;
        if (entity.ContainsPoint(ptno)) {
          pass = false;
          break;
        }
      }
      return pass;
    }
    /// <summary>
    /// Collects, as keys, every point number used by live non-DrawPoint entities. The ContainsKey
    /// guard is needed because SortedList.Add throws on a duplicate key.
    /// </summary>
    public void GetPointNosUsedByOtherEntities(SortedList list) {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.GetType() == typeof(DrawPoint))
          continue;
        uint[] entityPtnos = entity.GetAllPointNos(false);
        if (entityPtnos == null)
          continue;
        foreach (uint entityPtno in entityPtnos) {
          if (list.ContainsKey(entityPtno))
            continue;
          list.Add(entityPtno, true);
        }
      }
    }
    public bool CanPointMove(uint ptno) {
      return CanPointMove(ptno, null);
    }
    /// <summary>
    /// Only exact Draw2PointArc and Draw3PointArc entities can block a move. With no
    /// relatedEntities, any arc that uses ptno blocks it. Otherwise the arc's point numbers are
    /// zeroed where they equal ptno or a point of a related DrawPoint. Any slot left nonzero means
    /// part of the arc would not move with it, so the move is refused.
    /// </summary>
    public bool CanPointMove(uint ptno, ArrayList relatedEntities) {
      bool pass = true;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.GetType() != typeof(Draw2PointArc) && entity.GetType() != typeof(Draw3PointArc))
          continue;
        // The break statements below leave only this inner loop. Other arcs are still visited, but
        // pass never returns to true.
        foreach (uint entityPtno in entity.GetAllPointNos()) {
          if (entityPtno != ptno)
            continue;
          if (relatedEntities == null) {
            pass = false;
            break;
          }
          uint[] entityPtnos = entity.GetAllPointNos();
          for (int i = 0; i < entityPtnos.Length; ++i) { // set ones that match zero
            if (entityPtnos[i] == ptno)
              entityPtnos[i] = 0;
          }
          foreach (Entity relatedEntity in relatedEntities) { // set ones that match zero
            if (relatedEntity.GetType() != typeof(DrawPoint))
              continue;
            foreach (uint relatedEntityPtno in relatedEntity.GetAllPointNos()) {
              for (int i = 0; i < entityPtnos.Length; ++i) { // set ones that match zero
                if (entityPtnos[i] == relatedEntityPtno)
                  entityPtnos[i] = 0;
              }
            }
          }
          {
            // Example: arc points [3,8,9], ptno 3, related DrawPoints at 8 and 9, leaves all zeros
            // and passes. Without the point at 9 one slot stays 9 and the move fails.
            bool found0 = true;
            for (int i = 0; i < entityPtnos.Length; ++i) {
              if (entityPtnos[i] != 0)
                found0 = false;
            }
            if (!found0) {
              pass = false;
              break;
            }
          }
        }
      }
      return pass;
    }
    public Entity[] GetAllEntities() {
      if (EntityArrayBag.Count > 0)
        return EntityArrayBag.ToArray();
      else
        return new Entity[0];
    }
    /// <summary>
    /// Counts every slot, null included, and walks from the head. A negative index is rejected only
    /// by the indexer's check.
    /// </summary>
    protected Entity GetEntityObjectByIndex(int index) {
      if (index < EntityArrayBag.Count) {
        int count = -1;
        foreach (Entity entity in EntityArrayBag) {
          ++count;
          if (count == index)
            return entity;
        }
      }
      return null;
    }
    /// <summary>
    /// Unlike most queries, Deleted entities are not skipped here. The count returned covers only
    /// point numbers newly added to pts, not ones already present.
    /// </summary>
    public int GetSelectedPoints(SortedList pts) {
      int count = 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (!entity.Selected)
          continue;
        if (entity.GetType() != typeof(DrawPoint))
          continue;
        if (pts.ContainsKey(entity.GetPointNo(0)))
          continue;
        pts.Add(entity.GetPointNo(0), true);
        ++count;
      }
      return count;
    }
    /// <summary>
    /// Exact DrawLine and Draw2PointArc only, so DrawPoint and subclasses are excluded, unlike
    /// CountGeometry.
    /// </summary>
    public int GetSelectedGeometry(ArrayList objs) {
      int count = 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (!entity.Selected)
          continue;
        if (entity.GetType() != typeof(DrawLine) && entity.GetType() != typeof(Draw2PointArc))
          continue;
        objs.Add(entity);
        ++count;
      }
      return count;
    }
    /// <summary>
    /// Appends at the tail, so the newest entity ends up last in every enumeration and in
    /// LastEntity.
    /// </summary>
    public void Add(Entity item) {
      EntityArrayBag.Enqueue(item);
    }
    /// <summary>
    /// An ID of 0 marks an entity that has no ID yet, so it gets one from the control. Entities
    /// that already have IDs only get their settings refreshed.
    /// </summary>
    public void ResetParentData(DrawAreaControl dacIn) {
      if (dacIn == null)
        return;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.ID == 0)
          entity.SetId(dacIn);
        else
          entity.Settings(dacIn);
      }
    }

    /// <summary>
    /// For each slot holding oldptno, the new coordinate is set. The number and the layer-linked
    /// entity are updated only when the number changes, and the entity is invalidated for redraw.
    /// The return counts slots, so an entity that uses the point twice adds 2.
    /// </summary>
    public int MoveRenumberPoint(uint oldptno, uint newptno, JaltaRa.PointD coord, long layeridparm) {
      int found = 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        uint[] ptnos = entity.GetAllPointNos();
        for (int i = 0; i < ptnos.Length; ++i) {
          if (ptnos[i] != oldptno)
            continue;
          entity.AddPoint(i, coord);
          if (oldptno != newptno) {
            entity.SetPointNo(i, newptno);
            entity.UpdateMCEntity(layeridparm);
          }
          entity.Invalidate();
          ++found;
        }
      }
      return found;
    }
    /// <summary>
    /// Peek and take work on the head, which is the oldest entry, the opposite end from LastEntity.
    /// </summary>
    public bool TryPeek(out Entity result) {
      return EntityArrayBag.TryPeek(out result);
    }
    public bool TryTake(out Entity result) {
      return EntityArrayBag.TryDequeue(out result);
    }
    public bool Clear() {
      return Clear(false);
    }
    /// <summary>
    /// The returned value reports whether anything was present before clearing. Draining with
    /// TryDequeue empties the queue in place. The finally block resets the dirty flag even if
    /// draining throws.
    /// </summary>
    public bool Clear(bool destroy) {
      bool removed = EntityArrayBag.Count > 0;
      if (destroy) {
        foreach (Entity entity in EntityArrayBag) {
          if (entity == null)
            continue;
          if (entity.Final())
            entity.Dispose();
        }
      }
      try {
        Entity outEntity;
        while (EntityArrayBag.TryDequeue(out outEntity)) ;
      }
      finally {
        _isDirty = false;
      }
      return removed;
    }
    /// <summary>
    /// Counts every visible live entity, including ones that were already selected.
    /// </summary>
    public int SelectAll() {
      int count = 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (!entity.Visible)
          continue;
        ++count;
        entity.Selected = true;
      }
      return count;
    }
    /// <summary>
    /// Selected entities keep their RecentEntry flag and are what the return value counts.
    /// Unselected recent entries are cleared and invalidated but not counted.
    /// </summary>
    public int ResetRecentEntry() {
      int count = 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.Selected) {
          ++count;
          continue;
        }
        if (!entity.RecentEntry)
          continue;
        entity.RecentEntry = false;
        entity.Invalidate();
      }
      return count;
    }
    /// <summary>
    /// Entities that are selected or hold a nonzero LockHandle are deselected, invalidated and
    /// counted. A temporary entry is only flagged Deleted, so it stays in the queue until
    /// RemoveDeletedEntities runs. DrawImage entities always get this reset, even when
    /// resetRecentEntry is false.
    /// </summary>
    public int UnSelectAll(bool resetRecentEntry) {
      int count = 0;
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (entity.Selected || entity.LockHandle != 0) {
          entity.Selected = false;
          entity.Invalidate();
          ++count;
        }
        if (entity.Hovering) {
          entity.Hovering = false;
        }
        if (resetRecentEntry || entity.GetType() == typeof(DrawImage)) {
          entity.RecentEntry = false;
          if (entity.TemporaryEntry)
            entity.Deleted = true;
        }
      }
      return count;
    }

    /// <summary>
    /// Lighter overload: only visible live entities are deselected. Nothing is invalidated, hover
    /// is left as is, and nothing is counted.
    /// </summary>
    public void UnSelectAll() {
      foreach (Entity entity in EntityArrayBag) {
        if (entity == null)
          continue;
        if (entity.Deleted)
          continue;
        if (!entity.Visible)
          continue;
        if (!entity.Selected)
          continue;
        entity.Selected = false;
      }
    }
    /// <summary>
    /// An out-of-range index leaves the queue untouched. Rebuilding through Clear() also clears the
    /// dirty flag.
    /// </summary>
    public void Replace(int index, Entity obj) {
      if (index >= 0 && index < EntityArrayBag.Count) {
        Entity[] col = EntityArrayBag.ToArray();
        Clear();
        for (int i = 0; i < col.Length; i++) {
          if (i == index)
            EntityArrayBag.Enqueue(obj);
          else
            EntityArrayBag.Enqueue(col[i]);
        }
      }
    }
    public void RemoveAt(int index) {
      if (index >= 0 && index < EntityArrayBag.Count) {
        Entity[] col = EntityArrayBag.ToArray();
        Clear();
        for (int i = 0; i < col.Length; i++) {
          if (i != index)
            EntityArrayBag.Enqueue(col[i]);
        }
      }
    }
    /// <summary>
    /// Removal is by ID key in items. The entities that are removed are not disposed, unlike in
    /// RemoveDeletedEntities.
    /// </summary>
    public void RemoveIds(System.Collections.Generic.SortedList<long, Entity> items) {
      Entity[] col = EntityArrayBag.ToArray();
      Clear();
      for (int i = 0; i < col.Length; i++) {
        if (!items.ContainsKey(col[i].ID))
          EntityArrayBag.Enqueue(col[i]);
      }
    }
    /// <summary>
    /// Rebuilds the queue from a snapshot. The unselected entities are re-enqueued in their
    /// order, and the selected ones follow, also in order. With A,B*,C,D*, the result is A,C,B,D.
    /// Being last in the queue puts the selection at the end of every enumeration. Returns null on
    /// an empty bag and an empty list when nothing is selected.
    /// </summary>
    public ArrayList MoveSelectionToFront() {
      // Clear() has just reset the dirty flag, so it is set again only when at least one entity
      // was moved. Front is set on each moved entity.
      if (EntityArrayBag.Count == 0)
        return null;
      Entity[] col = EntityArrayBag.ToArray();
      Clear();
      int count = col.Length;
      ArrayList list = new ArrayList();
      for (int i = 0; i < count; i++) {
        if (col[i].Selected) {
          col[i].Front = true;
          list.Add(col[i]);
        }
        else
          EntityArrayBag.Enqueue(col[i]);
      }
      count = list.Count;
      for (int i = 0; i < count; i++) {
        EntityArrayBag.Enqueue((Entity)list[i]);
      }
      if (count > 0)
        _isDirty = true;
      return list;
    }
    /// <summary>
    /// Same snapshot and rebuild as MoveSelectionToFront. The selected entities are enqueued
    /// first, in their order, and the unselected ones follow in theirs. With A,B*,C,D*, the
    /// result is B,D,A,C.
    /// </summary>
    public ArrayList MoveSelectionToBack() {
      if (EntityArrayBag.Count == 0)
        return null;
      Entity[] col = EntityArrayBag.ToArray();
      Clear();
      int count = col.Length;
      ArrayList list = new ArrayList();
      for (int i = 0; i < count; i++) {
        if (col[i].Selected) {
          // The moved entities get Front cleared, the mirror of MoveSelectionToFront.
          col[i].Front = false;
          list.Add(col[i]);
          EntityArrayBag.Enqueue(col[i]);
        }
      }
      for (int i = 0; i < count; i++) {
        if (!col[i].Selected)
          EntityArrayBag.Enqueue(col[i]);
      }
      count = list.Count;
      if (count > 0)
        _isDirty = true;
      return list;
    }
    /// <summary>
    /// This re-enqueues the snapshot in reverse order. It also clears the dirty flag and drops
    /// any concurrent additions.
    /// </summary>
    public void ReverseAll() {
      if (EntityArrayBag.Count == 0)
        return;
      Entity[] col = EntityArrayBag.ToArray();
      Clear();
      for (int i = col.Length - 1; i >= 0; --i) {
        EntityArrayBag.Enqueue(col[i]);
      }
    }
    /// <summary>
    /// ToArrayList drops nulls, so sorting also removes them. The order comes from ArrayList's
    /// default comparer, so it depends on how Entity compares itself.
    /// </summary>
    public void Sort() {
      if (EntityArrayBag.Count == 0)
        return;
      ArrayList list = ToArrayList();
      list.Sort();
      Clear();
      for (int i = 0; i < list.Count; i++) {
        EntityArrayBag.Enqueue((Entity)list[i]);
      }
    }
    /// <summary>
    /// This is where soft deletes become real: flagged entities are disposed directly, without the
    /// Final() check that Clear(true) makes, and survivors keep their order.
    /// </summary>
    public void RemoveDeletedEntities() {
      Entity[] col = EntityArrayBag.ToArray();
      Clear();
      for (int i = 0; i < col.Length; i++) {
        if (!col[i].Deleted)
          EntityArrayBag.Enqueue(col[i]);
        else
          col[i].Dispose();
      }
    }
  }
}

// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System.Collections.Generic;
using System.Linq;
using netDxf.Entities;

namespace netDxf.Collections
{
    /// <summary>
    /// The entities of a document's ENTITIES section, with a view of each kind.
    /// </summary>
    public class DrawingEntities
    {
        private readonly List<EntityObject> list = new List<EntityObject>();
        private readonly Layers layers;

        internal DrawingEntities(Layers layers)
        {
            this.layers = layers;
        }

        internal IEnumerable<EntityObject> All => list;

        public IEnumerable<Point> Points => list.OfType<Point>();
        public IEnumerable<Line> Lines => list.OfType<Line>();
        public IEnumerable<Circle> Circles => list.OfType<Circle>();
        public IEnumerable<Arc> Arcs => list.OfType<Arc>();
        public IEnumerable<Insert> Inserts => list.OfType<Insert>();
        public IEnumerable<Text> Texts => list.OfType<Text>();
        public IEnumerable<MText> MTexts => list.OfType<MText>();
        public IEnumerable<Polyline2D> Polylines2D => list.OfType<Polyline2D>();
        public IEnumerable<Face3D> Faces3D => list.OfType<Face3D>();
        public IEnumerable<Hatch> Hatches => list.OfType<Hatch>();

        /// <summary>
        /// Adds the entity; its layer joins the document's layer table, or the entity takes the
        /// table's layer of the same name.
        /// </summary>
        public void Add(EntityObject entity)
        {
            entity.Layer = layers.Add(entity.Layer);
            list.Add(entity);
        }
    }
}

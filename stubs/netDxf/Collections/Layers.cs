// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
using System;
using System.Collections;
using System.Collections.Generic;
using netDxf.Tables;

namespace netDxf.Collections
{
    /// <summary>
    /// The LAYER table of a document. Names compare without regard to case, as in DXF.
    /// </summary>
    public class Layers : IEnumerable<Layer>
    {
        private readonly List<Layer> list = new List<Layer>();

        public Layer this[string name] => list.Find(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Contains(string name) => this[name] != null;

        /// <summary>
        /// Adds the layer unless one of that name is there already; returns the layer the table holds.
        /// </summary>
        public Layer Add(Layer layer)
        {
            Layer held = this[layer.Name];
            if (held != null)
            {
                return held;
            }

            list.Add(layer);
            return layer;
        }

        public IEnumerator<Layer> GetEnumerator() => list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }
}

/*
 * Walks the nodes of a DrawPathBase in order, one per call, tracking three running positions that
 * GetNode and GetPointNode use to find the next node: a vertex count, a coordinate count and an
 * item count. After each node the vertex count rises by one. The coordinate and item counts rise
 * by 1 and 1 for a line node, or by 2 and 3 for an arc node. A walk starts from Reset,
 * GetStartNode or GetPointVertex(0). Node and point-node walks share the same counters, so a walk
 * should keep to one kind between resets. When built with a delta point, every returned node is
 * moved by that offset.
 */
using System;

namespace JaltaRa
{
    public class DrawPathIterator
    {
        /// <summary>
        /// Holds whatever GetNode last returned; while it is null, the next GetNextNode fetches at
        /// the current position without advancing.
        /// </summary>
        public DrawPathNode CurrentNode;
        public DrawPathPointNode CurrentPointNode;
        
        private DrawPathBase basepath;
        private int vertexPos;
        private int coordPos;
        private int itemsPos;
        private bool shiftPoints;
        private double deltaNorth;
        private double deltaEast;

        public DrawPathIterator()
        {}
        public DrawPathIterator(DrawPathBase path)
        {
            // Reset must follow setting the path so the first call fetches vertex 0 at coordinate
            // and item position 0.
            basepath = path;
            Reset();
        }
        /// <summary>
        /// X of the delta is added to east and Y to north of every node this iterator returns.
        /// </summary>
        public DrawPathIterator(DrawPathBase path, PointD deltaPointD)
        {
            basepath = path;
            Reset();
            // Set after Reset, which does not touch the shift fields, so the offset stays active
            // for the iterator's whole life.
            shiftPoints = true;
            deltaEast = deltaPointD.X;
            deltaNorth = deltaPointD.Y;
        }
        public override string ToString()
        {
            return " Vert: " + vertexPos.ToString() + " Coord: " + coordPos.ToString();
        }
        // Boolean Shortcuts
        public bool IsStart { get { return vertexPos == 0; } }
        public bool IsNode { get { return CurrentNode != null; } }
        public bool IsNodeSegmentLine { get { return CurrentNode != null && CurrentNode.IsLine; } }
        public bool IsNodeSegmentArc { get { return CurrentNode != null && !CurrentNode.IsLine; } }
        public bool IsNodeSegmentArcCW { get { return CurrentNode != null && CurrentNode.IsCW; } }

        //
        // Start and intitalise to beginning
        // 
        public void Reset()
        {
            coordPos = 0;
            itemsPos = 0;
            vertexPos = 0;
            CurrentNode = null;
            CurrentPointNode = null;
        }

        //
        // Move to next bits
        //
        public DrawPathNode GetNextNode()
        {
            // Advances past the node just returned. For example, after an arc at vertex 2,
            // coordinate 3, item 4, the next fetch is at vertex 3, coordinate 5, item 7.
            if (CurrentNode != null)
            {
                vertexPos++;
                coordPos += CurrentNode.IsLine ? 1 : 2;
                itemsPos += CurrentNode.IsLine ? 1 : 3;
            }
            CurrentNode = basepath.GetNode(vertexPos, coordPos, itemsPos);
            // The offset is applied to each node once, when it is fetched.
            if (CurrentNode != null && shiftPoints)
            {
                CurrentNode.ShiftCoordinates(deltaEast, deltaNorth);
            }
            return CurrentNode;
        }
        //
        // Get the First and intitalise to beginning
        //
        public DrawPathNode GetStartNode()
        {
            Reset();
            return GetNextNode();
        }

        public DrawPathPointNode GetNextPointNode()
        {
            // Same stepping as GetNextNode, but driven by the last point node so the two walks do
            // not depend on each other's current node.
            if (CurrentPointNode != null)
            {
                vertexPos++;
                coordPos += CurrentPointNode.IsLine ? 1 : 2; ;
                itemsPos += CurrentPointNode.IsLine ? 1 : 3;
            }
            CurrentPointNode = basepath.GetPointNode(vertexPos, coordPos, itemsPos);
            if (CurrentPointNode != null && shiftPoints)
            {
                CurrentPointNode.ShiftCoordinates(deltaEast, deltaNorth);
            }
            return CurrentPointNode;
        }
        public DrawPathPointNode GetPointVertex(int nodeix)
        {
            // Only index 0 is honoured, by restarting; any other index just steps once, so callers
            // must ask for 0, 1, 2 and so on in order.
            if (nodeix == 0) Reset();
            return GetNextPointNode();
        }

    }

}

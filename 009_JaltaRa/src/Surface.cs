/*
 * Holds a surface's descriptive fields with face and neighbour collections, none created here, so
 * they stay null until assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace JaltaRa
{
    public class Surface
    {
    	public string id;
		public string Name;
		public string Code;
		public string Desc;
		public string Class;
		public string Type;
		
		public Dictionary<int, uint> FaceIndicies;
		public ArrayList Faces;
		public ArrayList Neighbours;

    }
}

/*
 * Holds one polyline's descriptive fields together with its geometry and labelled properties. The
 * constructor creates empty Properties, Geometry and Locations collections, and AddProperty
 * appends PolylineProperty entries to Properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace JaltaRa
{
   public class Polyline
	{
		public string id;
		public string Name;
		public string Code;
		public string Desc;
		public string Class;
		public string Type;
		public string PointCodes;
		public uint from;
		public uint topt;
		public List<string> Locations;
		public ArrayList Geometry;
        public bool valroniastring = true;
		public ArrayList Properties;
		
		public Polyline(bool valroniaString)
		{
            valroniastring = valroniaString;
			Properties = new ArrayList();
			Geometry = new ArrayList();
			Locations = new List<string>();
		}
		
		public void AddProperty(string label, string value)
		{
			AddProperty(label, value, true);
		}

		/// <summary>
		/// Null or empty values are skipped. With prefix, the stored Value reads "label: value",
		/// e.g. "Code: A1", while Label keeps the bare label.
		/// </summary>
		public void AddProperty(string label, string value, bool prefix)
		{
			if (string.IsNullOrEmpty(value) == false)
			{
				PolylineProperty d = new PolylineProperty();
				d.Label = label;
				if (prefix)
				{
					d.Value = label + ": " + value;
				}
				else
				{
					d.Value = value;
				}
				
				Properties.Add(d);
			}
		}
    }

    public class PolylineProperty
	{
		public string Label;
		public string Value;
	}
}

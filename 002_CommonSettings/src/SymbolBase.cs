/*
 * Holds a symbol's settings (type text, fill colour, preview factor) and a vector path, and gives
 * default answers for shape, rotation and scale queries that derived classes override. Public
 * attribute fields go to XML through GetXMLString. The protected path is filled by SetPath or
 * shared by CopyTo. Static helpers build a geometry list of strings in a fixed section order: a
 * head, "lines", "arcs", "text", "end".
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Xml.Serialization;
using System.Xml;

using JaltaRa;

namespace CommonSettings
{
	[Serializable] 
	public class SymbolBase
	{
		// Member objects
		[XmlAttribute] public string SymbolType = "";
		/// <summary>
		/// Protected, so XmlSerializer leaves it out of the XML. It stays null until SetPath or
		/// CopyTo sets it, and the centroid methods check for that.
		/// </summary>
		protected VectorPathBase _vectorPath;

		// Other setting attributes
		[XmlAttribute] public string FillColourRGB = "255,212,0";
		/// <summary>
		/// Kept as text and parsed only in GetPreviewFactor.
		/// </summary>
		[XmlAttribute] public string PreviewFactor = "0.4";
		
		// Constructors
		public SymbolBase()
		{
		}

		public SymbolBase(SymbolBase data)
		{
			// The call is virtual and runs on the source's type, so a derived source's CopyTo
			// picks the fields. A null argument throws NullReferenceException.
			data.CopyTo(this);
		}

		// Flip & Rotation
		public virtual bool IsRotated
		{
			get
			{
				return false;
			}
		}
		public virtual Base.RotateFlipType RotationType
		{
			get
			{
				return Base.RotateFlipType.RotateNoneFlipNone;
			}
		}
		public virtual double RotationTotal
		{
			get
			{
				return 0.0;
			}
		}

		//
		// Fill status
		//
		public bool IsFilled()
		{
			// An empty or null string means no fill. The default colour text makes a new instance
			// count as filled.
			return (!string.IsNullOrEmpty(FillColourRGB));
		}
		public int [] GetFillColor()
		{
			return (CStools.GetRGB(FillColourRGB));
		}

		//
		// Scaling
		//
		public virtual double GetInsertCutScaleFactor()
		{
			return 2.0;
		}
		public virtual double GetInsertCutScaleFactor(bool annotate)
		{
			// Both branches give 2.0, so the result does not depend on annotate.
			if(annotate)
			{
				return 2.0;
			}
			return 2.0;
		}

		//
		// Devised to provide a preview scale
		//
		public virtual double GetPreviewFactor(bool worldWidth, double widthUnscaled, int bitmapWidth, bool annotate)
		{
			// With worldWidth set, the insert-cut factor is returned and the width arguments are
			// not read.
			if(worldWidth)
			{
				return GetInsertCutScaleFactor(annotate);
			}

			double retFact = 0.0;
			// PreviewFactor is parsed with the invariant culture; any text that fails to parse gives
			// 1.0.
			if(double.TryParse(PreviewFactor, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out retFact))
			{
				return retFact;
			}
			return 1.0;
		}

		// Abstract-like functions
		public virtual double GetRotation()
		{
			return 0.0;
		}
		public virtual bool IsRadiused()
		{
			// The result depends only on GetRadius, so a derived class changes it by overriding
			// GetRadius alone.
			return !SurveyMaths.iszero(GetRadius());
		}

		public virtual bool IsCustom()
		{
			return false;
		}
		public virtual bool IsRound()
		{
			return false;
		}
		public virtual bool IsScaled()
		{
			// The comparison is ordinal and ignores case, so "CutStationTool" also returns false
			// here.
			if(string.Compare(SymbolType, "cutstationtool", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return false;
			}
			// In the base class IsCustom is false, so any other symbol type counts as scaled.
			return (!IsCustom());
		}

		// Virtual functions
		public virtual double GetRadius()
		{
			return 0.0;
		}
		public virtual double GetDrawnDiameter()
		{
			return 0.0;
		}
		public virtual double GetCutEdgeLength()
		{
			return 0.0;
		}

		public virtual double GetCutEdgeLength(SymbolLathe.EditorType type)
		{
			return 0.0;
		}

		public virtual double GetCutEdgeWidth()
		{
			return 0.0;
		}

		// For custom scale
		public virtual bool GetFixedScale()
		{
			return false;
		}
		public virtual double GetScale(double refLineLength)
		{
			return 1.0;
		}

		public virtual void CopyTo(SymbolBase data)
		{
			data.SymbolType = SymbolType;
			data.FillColourRGB = FillColourRGB;
			// This copies the reference only, so both objects share one path and a later
			// RotatePath on either affects both. PreviewFactor is not copied.
			data._vectorPath = _vectorPath;
		}

		// The path - imported from custom symbol
		public void SetPath(VectorPathBase path, bool rotate)
		{
			// The caller's path goes into a fresh instance, so the argument object is not the one
			// rotated below.
			_vectorPath = new VectorPathBase();
			_vectorPath.CopyPath(path);

			// Rotate as well
			if(rotate)
			{
				// The angle comes from the virtual GetRotation. It is 0.0 in the base class.
				_vectorPath.RotatePath(GetRotation());
			}
		}
		public VectorPathBase GetPath()
		{
			return _vectorPath;
		}
		public virtual PointD GetCentroid()
		{
			if(_vectorPath != null)
			{
				return _vectorPath.Centroid;
			}
			// With no path, this returns a default PointD, not null.
			return new PointD();
		}
		public void GetCentroid(ref double e, ref double n)
		{
			if(_vectorPath != null)
			{
				e = _vectorPath.Centroid.X;
				n = _vectorPath.Centroid.Y;
				return;
			}
			// Both out values are set on every route, so callers can pass uninitialised variables.
			e = 0.0;
			n = 0.0;
		}

		// Some statics
		public static ArrayList GetEmptyGeometry()
		{
			// Empty is true, so only the head and the three section markers are returned: seven
			// entries.
			return GetDefaultGeometry(true, true, "T");
		}
		public static ArrayList GetDefaultGeometry(bool metric)
		{
			// This passes empty as false with insert "T" and does not pass metric on.
			return GetDefaultGeometry(true, false, "T");
		}
		public static ArrayList GetGeometryHead()
		{
			// A new list is built on each call, so callers can append to it without affecting
			// other callers.
			return new ArrayList(
				new string[]{
					"false",									
					"radius",									
					"     0.00000",									
					"lines",									
				});
		}
		public static ArrayList GetDefaultGeometry(bool metric, bool empty, string insert)
		{
			ArrayList geometry = GetGeometryHead();
			if (!empty)
			{
				// The insert code is compared with ==, which is ordinal and case-sensitive. A
				// lower-case or unknown code adds no line entries.
				if(insert == "T")
				{
					if (metric)
					{
						geometry.Add("  -0.0050000,  -0.0028868,   0.0050000,  -0.0028868");
						geometry.Add("   0.0000000,   0.0057735,  -0.0050000,  -0.0028868");
						geometry.Add(" 0.0000000,   0.0057735,   0.0050000,  -0.0028868");
					}
					else
					{
						geometry.Add("  -0.0050000,  -0.0028868,   0.0050000,  -0.0028868");
						geometry.Add("   0.0000000,   0.0057735,  -0.0050000,  -0.0028868");
						geometry.Add(" 0.0000000,   0.0057735,   0.0050000,  -0.0028868");
					}
				}
				else if(insert == "C")
				{
					if (metric)
					{
						geometry.Add(" -0.0004132,   0.0004924,  -0.0005868,  -0.0004924");
						geometry.Add("-0.0004132,   0.0004924,   0.0005868,   0.0004924");
						geometry.Add(" 0.0004132,  -0.0004924,   0.0005868,   0.0004924");
						geometry.Add(" 0.0004132,  -0.0004924,  -0.0005868,  -0.0004924");
					}
					else
					{
						geometry.Add(" -0.0004132,   0.0004924,  -0.0005868,  -0.0004924");
						geometry.Add(" -0.0004132,   0.0004924,   0.0005868,   0.0004924");
						geometry.Add("  0.0004132,  -0.0004924,   0.0005868,   0.0004924");
						geometry.Add("  0.0004132,  -0.0004924,  -0.0005868,  -0.0004924");
					}
				}
				else if(insert == "D")
				{
					if (metric)
					{
						geometry.Add(" -0.0002132,   0.0004096,  -0.0007868,  -0.0004096");
						geometry.Add(" -0.0002132,   0.0004096,   0.0007868,   0.0004096");
						geometry.Add("  0.0002132,  -0.0004096,   0.0007868,   0.0004096");
						geometry.Add("  0.0002132,  -0.0004096,  -0.0007868,  -0.0004096");
					}
					else
					{
						geometry.Add(" -0.0002132,   0.0004096,  -0.0007868,  -0.0004096");
						geometry.Add(" -0.0002132,   0.0004096,   0.0007868,   0.0004096");
						geometry.Add("  0.0002132,  -0.0004096,   0.0007868,   0.0004096");
						geometry.Add("  0.0002132,  -0.0004096,  -0.0007868,  -0.0004096");
					}
				}
				else if(insert == "L")
				{
					if (metric)
					{
						geometry.Add(" -0.0010000,  -0.0005000,  -0.0010000,   0.0005000");
						geometry.Add(" -0.0010000,   0.0005000,   0.0010000,   0.0005000");
						geometry.Add("  0.0010000,   0.0005000,   0.0010000,  -0.0005000");
						geometry.Add("  0.0010000,  -0.0005000,  -0.0010000,  -0.0005000");
					}
					else
					{
						geometry.Add(" -0.0010000,  -0.0005000,  -0.0010000,   0.0005000");
						geometry.Add(" -0.0010000,   0.0005000,   0.0010000,   0.0005000");
						geometry.Add("  0.0010000,   0.0005000,   0.0010000,  -0.0005000");
						geometry.Add("  0.0010000,  -0.0005000,  -0.0010000,  -0.0005000");
					}
				}
			}
			geometry.Add("arcs");
			// Only code "R" adds an arc entry. Every other code leaves the arcs section empty.
			if ((!empty) && (insert == "R"))
			{
				if (metric)
				{
					geometry.Add(" 0.0000000,0.0010000,0.0000000,0.0010000,0.0000000,0.0000000");
				}
				else
				{
					geometry.Add(" 0.0000000,0.0010000,0.0000000,0.0010000,0.0000000,0.0000000");
				}
			}
			geometry.Add("text");
			geometry.Add("end");
			return geometry;
		}

		
		public virtual string GetXMLString()
		{
			XmlSerializer symSerializer = new XmlSerializer(typeof(SymbolBase));
			StringWriter writer = new StringWriter();
			XmlWriter xmlWriter = XmlWriter.Create(writer, GetXmlWriterSettings());
			symSerializer.Serialize(xmlWriter, this);
			// The serialized text goes through CStools.CleanXMLFragment before it is returned.
			string output = CStools.CleanXMLFragment(writer.ToString());

			writer.Close();
			return output;
		}

		public static XmlWriterSettings GetXmlWriterSettings()
		{
			XmlWriterSettings xmlSettings = new XmlWriterSettings();
			xmlSettings.OmitXmlDeclaration = true;
			xmlSettings.ConformanceLevel = ConformanceLevel.Auto;
			// Closing the XmlWriter also closes the underlying StringWriter. ConformanceLevel.Auto
			// accepts either a fragment or a whole document.
			xmlSettings.CloseOutput = true;
			return xmlSettings;
		}
	}
}

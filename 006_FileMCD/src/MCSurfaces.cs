/*
 * Keeps a named collection of surface configurations, lets callers find, add or replace them by
 * name, and passes whole-document operations (reset, external reload, boundary numbering) on to
 * every stored surface. It also turns the whole set into an XML fragment and back. Lookups walk
 * SurfacesData in list order and act on the first entry whose Name matches, so a duplicated name
 * would hide the later entries. Per-name getters return an empty collection when the name is
 * absent, while GetSurface returns null. XmlSerializer works over the public fields, so
 * SurfacesData and SystemFlag are what survive a save and reload.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.IO;
using CommonSettings;
using File_MCD;


namespace File_MCD
{
    [Serializable()]
    [XmlRoot("Surfaces", Namespace = "")]
    public class MCSurfaces : IDisposable
    {
        public MCSurfaces()
        {   // default constructor required for xml serialisation
        }

        #region public variables
        /// <summary>
        /// Holds MCSurface objects only: every method casts entries to MCSurface, so anything else
        /// added to this public list makes those casts throw InvalidCastException. It is serialized
        /// as a SurfacesData element with one Surface child per entry.
        /// </summary>
        [XmlArray("SurfacesData")]
        [XmlArrayItem("Surface", typeof(MCSurface))]
        public ArrayList SurfacesData = new ArrayList();
        /// <summary>
        /// Serialized as an attribute of the Surfaces root element.
        /// </summary>
        [XmlAttribute]
        public bool SystemFlag;
        #endregion public variables

        #region public interface


        /// <summary>
        /// Forwards to the parameterless Dispose only when dispose is true. That method has no
        /// body, so neither overload releases the stored surfaces; NewDocument is what disposes
        /// them.
        /// </summary>
        public void Dispose(bool dispose)
        {
            if (dispose)
            {
                Dispose();
            }
        }
        public void Dispose()
        {
        }


        /// <summary>
        /// Return true if this surface config exists
        /// </summary>
        /// <returns></returns>
        public bool HasSurface(string name)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        public MCSurface GetSurface(string name)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == name)
                {
                    return (MCSurface)SurfacesData[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the stored surface that has the same Name, or appends data as a new one. While
        /// scanning, key grows by 10 for each non-matching entry, so a new surface gets 10 × (count
        /// + 1): with three stored surfaces it gets Key 40. On a match, data's values go into the
        /// existing object through CopyTo. References held elsewhere to the stored instance
        /// therefore stay valid, and data itself is neither stored nor re-keyed.
        /// </summary>
        public void SetSurface(MCSurface data)
        {
            bool found = false;
            int key = 10;

            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == data.Name)
                {
                    data.CopyTo((MCSurface)SurfacesData[i]);
                    // After the copy, a surface no longer marked InUse has its triangles and
                    // external triangles dropped, so no old triangulation is kept for it.
                    if (!((MCSurface)SurfacesData[i]).InUse)
                    {
                        ((MCSurface)SurfacesData[i]).ClearTriangles();
                        ((MCSurface)SurfacesData[i]).ClearExternalTriangles();
                    }
                    found = true;
                    break;
                }
                key += 10;
            }
            if (!found)
            {
                data.Key = key;
                SurfacesData.Add(data);
            }
        }

        /// <summary>
        /// Returns the first matching surface's edge list, or a fresh empty ArrayList when no
        /// surface has this name, so callers can iterate without a null check; the next two getters
        /// follow the same rule.
        /// </summary>
        public ArrayList GetTriangleEdgeVertexList(string SurfaceName)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == SurfaceName)
                {
                    return ((MCSurface)SurfacesData[i]).GetTriangleEdgeVertexList();
                }
            }
            return new ArrayList();
        }
        public ArrayList GetTrianglePoints(string SurfaceName)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == SurfaceName)
                {
                    return ((MCSurface)SurfacesData[i]).GetTrianglePoints();
                }
            }
            return new ArrayList();
        }
        public ArrayList GetBreakLines(string SurfaceName)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == SurfaceName)
                {
                    return ((MCSurface)SurfacesData[i]).GetBreakLines();
                }
            }
            return new ArrayList();
        }

        // we need to be able to reset all the surfaces for a new file
        public void NewDocument()
        {
            // Each surface is disposed before the list is emptied; clearing first would lose the
            // references needed to dispose them.
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                ((MCSurface)SurfacesData[i]).Dispose();
            }
            SurfacesData.Clear();
        }

        /// <summary>
        /// Threads lastPt through every surface in list order: each surface receives the value the
        /// previous one returned, and the last result is returned. With no surfaces the input comes
        /// back unchanged.
        /// </summary>
        public uint GetNextBoundaryPointNumber(uint lastPt)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                lastPt = ((MCSurface)SurfacesData[i]).GetNextBoundaryPointNumber(lastPt);
            }
            return lastPt;
        }

        /// <summary>
        /// Returns an empty dictionary rather than null when no surface has this name.
        /// </summary>
        public Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints(string SurfaceName)
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).Name == SurfaceName)
                {
                    return ((MCSurface)SurfacesData[i]).GetTriangleBoundaryPoints();
                }
            }
            return new Dictionary<uint, TrianglePointHeight>();
        }

        // Load all surfaces which have the external source flag set, including bound and breaklines
        //
        public void LoadFromExternalSurfaces()
        {
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (((MCSurface)SurfacesData[i]).ExternalSource)
                {
                    ((MCSurface)SurfacesData[i]).LoadFromExternalSurface();
                }
            }
        }

        // update any external surfaces marked as 'inUse'
        //
        public void UpdateExternalSurfaces(MCD mcd, CurrentSettings pgmset)
        {
            // Surfaces not marked InUse are cleared whatever their ExternalSource flag. Only
            // surfaces that are both InUse and ExternalSource are refreshed from mcd and pgmset.
            for (int i = 0; i < SurfacesData.Count; i++)
            {
                if (!((MCSurface)SurfacesData[i]).InUse)
                {
                    ((MCSurface)SurfacesData[i]).ClearTriangles();
                    ((MCSurface)SurfacesData[i]).ClearExternalTriangles();
                }
                else
                {
                    if (((MCSurface)SurfacesData[i]).ExternalSource)
                    {
                        ((MCSurface)SurfacesData[i]).UpdateExternalSurface(mcd, pgmset);
                    }
                }
            }
        }


        /// <summary>
        /// Serializes this object through an XmlWriter built with GetXmlWriterSettings, so no XML
        /// declaration is written. The text then goes through CStools.CleanXMLFragment before it is
        /// returned.
        /// </summary>
        public string GetXMLData()
        {
            XmlSerializer ser = new XmlSerializer(typeof(MCSurfaces));
            StringWriter textWriter = new StringWriter();
            XmlWriter writer = XmlWriter.Create(textWriter, GetXmlWriterSettings());
            ser.Serialize(writer, this);
            string s = CommonSettings.CStools.CleanXMLFragment(textWriter.ToString());
            // With CloseOutput set, closing the writer also closes textWriter. The text is already
            // captured in s, and a second Close on a StringWriter has no effect.
            writer.Close();
            textWriter.Close();
            return s;
        }
        /// <summary>
        /// Any failure while parsing source, including malformed or empty input, is swallowed and
        /// yields an empty MCSurfaces, so a caller cannot tell a bad string from a document with no
        /// surfaces.
        /// </summary>
        public static MCSurfaces GetTextXML(string source)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(MCSurfaces));
                StringReader textReader = new StringReader(source);
                var x = (MCSurfaces)ser.Deserialize(textReader);
                textReader.Close();
                return x;
            }
            catch
            {
                return new MCSurfaces();
            }
        }

        /// <summary>
        /// ConformanceLevel.Auto lets the writer accept a fragment as well as a full document.
        /// </summary>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto,
                CloseOutput = true
            };
        }
        #endregion public interface

    }
}

/*
 * Converts between SVG files and MCD drawing data through a shared SvgGraphicsList. OpenSvg parses
 * an SVG from a stream or file, sets WorldSize from the root size times Scale, and fills the list
 * with draw objects. CreateMcdEntities then turns those objects into points, lines and texts on a
 * new MCD layer. SaveSVG goes the other way, adding MCD lines, image texts and plain texts to the
 * list and writing it as an SVG document. WorldSize is shared by all of them: SetDocumentSize
 * grows it to fit the MCD points, and its height is used to flip the y axis between SVG and MCD
 * coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using System.IO;
using Base.Drawing;
using CommonSettings;
using CommonSettings.Files;
using JaltaRa;
using File_MCD.SVG;

namespace File_MCD.SVG
{
    public class SvgManager : IDisposable
    {
        /// <summary>
        /// pgmset and parent are stored by the constructor and released by Dispose; no other member
        /// here reads them.
        /// </summary>
        CurrentSettings pgmset;
        object parent;
        /// <summary>
        /// Set by SaveSVG and CreateMcdEntities before they call SetDocumentSize, which reads it
        /// and needs it non-null.
        /// </summary>
        MCD mcd;

        /// <summary>
        /// Drawing extent, 1440 by 900 until an opened SVG or the MCD points change it.
        /// </summary>
        public PointD WorldSize = new PointD(1440, 900);
        public string Description = "";
        public string Product = "";

        /// <summary>
        /// Receives objects from both OpenSvg and SaveSVG; nothing here clears it between calls, so
        /// a save after an open also writes the loaded objects.
        /// </summary>
        SvgGraphicsList _graphicsList = null;

        public PointD Scale = new PointD();

        public SvgManager(object owner, CurrentSettings set, PointD scale, string product)
        {
            this.Product = product;
            _graphicsList = new SvgGraphicsList(product);
            pgmset = set;
            parent = owner;

            Scale.Copy(scale);
        }

        public void Dispose()
        {
            pgmset = null;
            parent = null;
            mcd = null;

            // The null check lets Dispose run more than once.
            if (_graphicsList != null)
            {
                _graphicsList.Clear();
            }

            _graphicsList = null;
        }

        public SvgDoc OpenSvg(SerializationEventArgs e, float dpiX, float dpiY)
        {
            SvgDoc sdoc = null;
            // A supplied stream takes precedence over the file name; with neither, an empty SvgDoc
            // is returned and WorldSize, the list and Description stay unchanged.
            if (e.SerializationStream != null)
            {
                sdoc = new SvgDoc();
                using (XmlTextReader xe = new XmlTextReader(e.SerializationStream))
                {
                    sdoc.LoadFromFile(xe);
                }
            }
            else if (System.IO.File.Exists(e.FileName))
            {
                sdoc = new SvgDoc();
                sdoc.LoadFromFile(e.FileName);
            }
            if (sdoc == null)
            {
                return new SvgDoc();
            }
            var r = sdoc.GetSvgRoot();
            try
            {
                // A size that fails to parse leaves the previous value, and if the width parses
                // but the height throws, only X changes. Example: width 800, an unparsable height
                // and Scale (2, 2) give 1600 by 1800 from the default 900.
                this.WorldSize.X = SvgDrawObject.ParseSize(r.Width, dpiX);
                this.WorldSize.Y = SvgDrawObject.ParseSize(r.Height, dpiY);
            }
            catch
            {
            }
            WorldSize.X *= Scale.X;
            WorldSize.Y *= Scale.Y;
            var child = r.getChild();
            if (child != null)
            {
                // If the first child does not match the product, its siblings are skipped too,
                // since AddFromSvg walks them starting from this child.
                if (child.IsProductMatching(Product))
                {
                    _graphicsList.AddFromSvg(child, Scale);
                }
            }
            // Description is whatever the last desc element seen in the walk set, or the list's
            // earlier value if none was found.
            Description = _graphicsList.Description;
            return sdoc;
        }

        public void SaveSVG(MCD data, SerializationEventArgs e)
        {
            this.mcd = data;
            // Unit scale: coordinates taken from the MCD are written as they are.
            var scale = new SizeF(1, 1);


            // Grows WorldSize to enclose every MCD point before its height is used to flip y
            // below.
            SetDocumentSize();

            foreach (MClayer layer in mcd.MClayerlist.Values)
            {
                foreach (MCline line in layer.lines)
                {
                    var from = mcd.GetFilePoint(line.from);
                    var to = mcd.GetFilePoint(line.topt);
                    // Lines with an endpoint that has no file point are dropped.
                    if (from != null && to != null)
                    {
                        // SVG y grows downward, so north is mirrored against WorldSize.Y; with
                        // height 900 a point at north 100 lands at y 800.
                        var slice = new SvgDrawLine(
                            (float)(from.east), (float)(WorldSize.Y - from.north),
                            (float)(to.east), (float)(WorldSize.Y - to.north));

                        _graphicsList.Add(slice);
                    }
                }
                foreach (MCtext text in layer.texts)
                {
                    // Texts prefixed __IMG__ carry images: the rest of the string is the image
                    // reference, ht the height and justify the width.
                    if (text.str.StartsWith("__IMG__"))
                    {
                        var x = (float)(text.e);
                        var y = (float)(WorldSize.Y - text.n);
                        var height = (float)(text.ht);
                        var width = 1f;
                        // When justify is not a number, TryParse sets width to 0, replacing the
                        // initial 1.
                        if (float.TryParse(text.justify, out width)) { }
                        // After flipping, the stored north marks the image's bottom edge while the
                        // SVG y is its top. Example: height 900, n 750 and ht 50 give y 150, then
                        // 100, undoing the shift CreateMcdEntities applies on import.
                        y -= height;
                        var im = new SvgDrawImage(text.str.Substring("__IMG__".Length), "", x, y, width, height);
                        _graphicsList.Add(im);
                    }
                }
                // Plain texts come in a second pass, so once GetXmlString restores arrival order
                // each layer writes lines, then images, then texts, and texts paint over images.
                foreach (MCtext text in layer.texts)
                {
                    if (!text.str.StartsWith("__IMG__"))
                    {
                        var x = (float)(text.e);
                        var y = (float)(WorldSize.Y - text.n);
                        var txt = new SvgDrawText(x, y, text.font, (float)(text.ht), text.str);
                        _graphicsList.Add(txt);
                    }
                }
            }



            // The stream is closed only on success. Any write failure is passed on to the caller.
            StreamWriter outStream = new StreamWriter(e.SerializationStream);

            try
            {
                // Width and height use the invariant culture so the decimal separator is always a
                // point.
                var startString = "<?xml version=\"1.0\" standalone=\"no\"?>" + "\r\n";
                startString += "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"" +
                                WorldSize.X.ToString(CultureInfo.InvariantCulture) +
                                "\" height=\"" +
                                WorldSize.Y.ToString(CultureInfo.InvariantCulture) + "\">" + "\r\n";
                // Description is escaped so characters such as < and & stay valid XML.
                startString += "<desc>" + System.Security.SecurityElement.Escape(Description) + "</desc>" + "\r\n";
                startString += _graphicsList.GetXmlString(scale);
                startString += "</svg>" + "\r\n";

                outStream.Write(startString);
                outStream.Close();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one new display layer from the loaded draw objects and fills the role and alias
        /// dictionaries in place from image roles; invertYAxis mirrors SVG's downward y into MCD
        /// north.
        /// </summary>
        public void CreateMcdEntities(MCD data, string layerName, int layerattrs,
             int colour, SortedList<string, string> RolesDictionary, SortedList<string, string> AliasDictionary,
             bool invertYAxis)
        {
            this.mcd = data;
            mcd.NewPointLists();

            var pointDesc = "POINT";
            var layer = MClayer.CreateMClayer(mcd.IsUndoRedo, LayerTypes.Display,
                mcd.NextLayerId(), true);
            layer.SetNameAndDefaults(layerName);
            layer.attribute = (ushort)layerattrs;
            layer.colour = colour;
            mcd.AddUniqueLayerByName(layer);


            var idDesc = "SVGPOINT";
            for (int i = 0; i < _graphicsList.Count; i++)
            {
                #region line
                // Type tests use exact GetType equality, so subclasses of these draw types are not
                // converted.
                if (_graphicsList[i].GetType() == typeof(SvgDrawLine))
                {
                    var l = (SvgDrawLine)_graphicsList[i];
                    //1. create points
                    var p1 = mcd.FindAddMCPoint(new AnaliticalPoint(l.GetHandle(1), idDesc), layer, true, null, pointDesc);
                    var p2 = mcd.FindAddMCPoint(new AnaliticalPoint(l.GetHandle(2), idDesc), layer, true, null, pointDesc);

                    //2. create line
                    layer.lines.Add(MCline.CreateMCline(mcd.IsUndoRedo, p1, p2, mcd.NextId()));
                }
                #endregion line
                #region rect
                else if (_graphicsList[i].GetType() == typeof(SvgDrawRectangle))
                {
                    var r = (SvgDrawRectangle)_graphicsList[i];
                    //1. create points
                    var p = new uint[4];

                    // Handles 1, 3, 5 and 7 give four positions that are joined in order into a
                    // closed loop of four lines, the last running from p[3] back to p[0].
                    p[0] = mcd.FindAddMCPoint(new AnaliticalPoint(r.GetHandle(1), idDesc), layer, true, null, pointDesc);
                    p[1] = mcd.FindAddMCPoint(new AnaliticalPoint(r.GetHandle(3), idDesc), layer, true, null, pointDesc);
                    p[2] = mcd.FindAddMCPoint(new AnaliticalPoint(r.GetHandle(5), idDesc), layer, true, null, pointDesc);
                    p[3] = mcd.FindAddMCPoint(new AnaliticalPoint(r.GetHandle(7), idDesc), layer, true, null, pointDesc);

                    //2. create lines
                    layer.lines.Add(MCline.CreateMCline(mcd.IsUndoRedo, p[0], p[1], mcd.NextId()));
                    layer.lines.Add(MCline.CreateMCline(mcd.IsUndoRedo, p[1], p[2], mcd.NextId()));
                    layer.lines.Add(MCline.CreateMCline(mcd.IsUndoRedo, p[2], p[3], mcd.NextId()));
                    layer.lines.Add(MCline.CreateMCline(mcd.IsUndoRedo, p[3], p[0], mcd.NextId()));

                }
                #endregion rect
                #region text
                else if (_graphicsList[i].GetType() == typeof(SvgDrawText))
                {
                    SvgDrawText t = (SvgDrawText)_graphicsList[i];
                    //1. create text
                    var text = new MCtext();
                    text.ID = mcd.NextId();
                    var p = t.GetHandle(1);
                    text.str = t.Text;
                    text.e = p.X;
                    text.n = p.Y;
                    text.ht = t.Font.Height;
                    text.font = t.Font.FontFamilyName;
                    // Every imported text gets rotation 90, while imported images below get 0.
                    text.rot = 90.0;
                    text.bold = t.Font.Bold;

                    // Only a white stroke that is a known color sets InvertTextColour; any other
                    // stroke leaves it at its default.
                    if (t.Stroke.IsKnownColor)
                    {
                        if (t.Stroke.ToKnownColor() == System.Drawing.KnownColor.White)
                        {
                            text.InvertTextColour = true;
                        }
                    }
                    // Anchor alignment maps to a bottom justification; an alignment outside these
                    // three leaves justify unset.
                    if (t.TextAnchor.Alignment == Base.Drawing.StringAlignment.Near)
                    {
                        text.justify = "Bottom Left";
                    }
                    else if (t.TextAnchor.Alignment == Base.Drawing.StringAlignment.Center)
                    {
                        text.justify = "Bottom Centre";
                    }
                    else if (t.TextAnchor.Alignment == Base.Drawing.StringAlignment.Far)
                    {
                        text.justify = "Bottom Right";
                    }
                    // Locking takes precedence: a locked text is never also marked rotatable.
                    if (t.IsLocked)
                    {
                        text.Lock(true);
                    }
                    else if (t.IsRotated)
                    {
                        text.Rotateable(true);
                    }

                    layer.texts.Add(text);

                }
                #endregion text
                #region img
                else if (_graphicsList[i].GetType() == typeof(SvgDrawImage))
                {
                    SvgDrawImage t = (SvgDrawImage)_graphicsList[i];
                    // Images without a file name are skipped entirely, including their roles.
                    if (!string.IsNullOrEmpty(t.FileName))
                    {
                        var imgFile = System.IO.Path.GetFileNameWithoutExtension(t.FileName);
                        var role = t.GetRole();
                        //1. create text
                        var text = new MCtext();
                        text.ID = mcd.NextId();
                        var p = t.GetHandle(1);
                        // The __IMG__ prefix and the width stored in justify are what SaveSVG
                        // reads back to rebuild the image.
                        text.str = "__IMG__" + t.FileName;
                        text.e = p.X;
                        text.n = p.Y;
                        text.ht = t.GetRectHeight();
                        text.rot = 0;
                        // The width is turned into text with the current culture, the same culture
                        // SaveSVG's float.TryParse uses to read it.
                        text.justify = "" + t.GetRectWidth();
                        if (!string.IsNullOrEmpty(role))
                        {
                            // A role starting with Alias: loses those six characters and goes to
                            // AliasDictionary, and any other role goes to RolesDictionary. Both
                            // are keyed by the file name without extension, and a repeated key
                            // keeps the newest value. Example: role Alias:Pump on pump.png stores
                            // pump = Pump.
                            if (role.StartsWith("Alias:"))
                            {
                                var alias = role.Substring(6);
                                if (AliasDictionary.ContainsKey(imgFile))
                                {
                                    AliasDictionary[imgFile] = alias;
                                }
                                else
                                {
                                    AliasDictionary.Add(imgFile, alias);
                                }
                            }
                            else if (RolesDictionary.ContainsKey(imgFile))
                            {
                                RolesDictionary[imgFile] = role;
                            }
                            else
                            {
                            RolesDictionary.Add(imgFile, role);
                            }
                        }
                        // The flags are exclusive in this order: locked, then rotatable, then
                        // multi-touch.
                        if (t.IsLocked)
                        {
                            text.Lock(true);
                        }
                        else if (t.IsRotated)
                        {
                            text.Rotateable(true);
                        }
                        else if (t.IsMultiTouch)
                        {
                            text.MultiTouch(true);
                        }
                        layer.texts.Add(text);
                    }

                }
                #endregion img

            }

            // Sizing runs after every point is added, so the flip below uses the full extent.
            SetDocumentSize();

            if (invertYAxis)
            {
                // Every point in the MCD is flipped, not only those on the new layer, while only
                // the new layer's texts are flipped.
                foreach (var pt in mcd.MCpointlist.Keys)
                {
                    var fp = mcd.GetFilePoint(pt);
                    if (fp != null)
                    {
                        fp.north = WorldSize.Y - fp.north;
                    }
                }
                foreach (var tx in layer.texts)
                {
                    tx.n = WorldSize.Y - tx.n;
                    if (tx.str.StartsWith("__IMG__"))
                    {
                        // Image texts are moved down by their height so n marks the bottom edge;
                        // SaveSVG subtracts the height again on export.
                        tx.n -= tx.ht;
                    }
                }


            }


            // The screen extent is set to span 0 to WorldSize on both axes once all entities
            // exist.
            mcd.MChead.SetScreen(0, WorldSize.X, 0, WorldSize.Y);
            mcd.MChead.Transfer_S_M();
        }

        /// <summary>
        /// Expands WorldSize to the largest east and north among points with file points; it never
        /// shrinks, so negative coordinates have no effect. Example: 1440 by 900 with a point at
        /// east 2000, north 500 becomes 2000 by 900.
        /// </summary>
        private void SetDocumentSize()
        {
            foreach (var pt in mcd.MCpointlist.Keys)
            {
                var fp = mcd.GetFilePoint(pt);
                if (fp != null)
                {
                    if (WorldSize.X < fp.east) { WorldSize.X = fp.east; }
                    if (WorldSize.Y < fp.north) { WorldSize.Y = fp.north; }
                }
            }
        }
    }
}

/*
 * Holds the drawable objects built from a parsed SVG element tree and writes them back out as SVG
 * markup. AddFromSvg walks an element and its siblings, recursing into children, and for each
 * element matching the product turns lines, rectangles, images and texts into draw objects through
 * CreateSvgDrawObject. A desc element only sets Description. Add inserts at the front, so the
 * stored order is the reverse of arrival, and GetXmlString reads from the back to emit objects in
 * arrival order.
 */
using System;
using System.Collections;
using CommonSettings;
using Base.Drawing;
using JaltaRa;

namespace File_MCD.SVG
{
    [Serializable]
    public class SvgGraphicsList
    {
        /// <summary>
        /// Untyped list of SvgDrawObject; index 0 holds the most recently added object.
        /// </summary>
        private readonly ArrayList _graphicsList;
        private string Product = "";

        #region Constructor and Destructor

        public SvgGraphicsList(string product)
        {
            _graphicsList = new ArrayList();
            this.Product = product;
        }

        #endregion Constructor and Destructor

        #region properties

        public string Description { get; set; }

        public int Count
        {
            get { return _graphicsList.Count; }
        }

        public SvgDrawObject this[int index]
        {
            get
            {
                // Out-of-range indexes, including negatives, yield null instead of throwing.
                if (index < 0 || index >= _graphicsList.Count)
                {
                    return null;
                }
                return (SvgDrawObject)_graphicsList[index];
            }
        }

        #endregion properties

        #region public methods

        public void Add(SvgDrawObject obj)
        {
            // Inserting at the front reverses arrival order, and GetXmlString undoes this by
            // iterating backwards. Example: adding A then B stores [B, A] and writes A then B.
            _graphicsList.Insert(0, obj);
        }

        public void AddFromSvg(SvgElement ele, PointD scale)
        {
            while (ele != null)
            {
                SvgDrawObject svgToAdd = null;
                if (ele.IsProductMatching(Product))
                {
                    svgToAdd = CreateSvgDrawObject(ele, scale);
                }
                if (svgToAdd != null)
                {
                    if (!string.IsNullOrEmpty(svgToAdd.Class))
                    {
                        // Class is stored lowercase; null or empty values are left as they are.
                        svgToAdd.Class = svgToAdd.Class.ToLower();
                    }
                    this.Add(svgToAdd);
                }
                SvgElement childEle = ele.getChild();
                // Children of a non-matching element are skipped along with it, so a filtered
                // group hides its whole subtree, while its siblings are still visited.
                if (childEle != null && ele.IsProductMatching(Product))
                {
                    AddFromSvg(childEle, scale);
                }
                ele = ele.getNext();
            }
        }

        public bool Clear()
        {
            // Reports whether anything was removed: false for a list that was already empty.
            bool ret = _graphicsList.Count > 0;
            _graphicsList.Clear();

            return ret;
        }

        public string GetXmlString(SizeF scale)
        {
            var rString = "";
            for (int i = this._graphicsList.Count - 1; i >= 0; i--)
            {
                var drawObject = (SvgDrawObject)this._graphicsList[i];
                rString += drawObject.GetXmlStr(scale);
            }
            return rString;
        }

        public void Resize(SizeF newscale, SizeF oldscale)
        {
            var el = _graphicsList.GetEnumerator();
            while (el.MoveNext())
            {
                var ao = (SvgDrawObject)el.Current;
                ao.Resize(newscale, oldscale);
            }
        }

        #endregion public methods

        #region private methods

        private SvgDrawObject CreateSvgDrawObject(SvgElement svge, PointD scale)
        {
            SvgDrawObject svgdo = null;
            switch (svge.getElementType())
            {
                // Circles, ellipses, groups and any other type produce no draw object; a group's
                // children are still reached through the recursion in AddFromSvg.
                default:
                case (SvgElement._SvgElementType.typeCircle):
                case (SvgElement._SvgElementType.typeEllipse):
                    break;

                case (SvgElement._SvgElementType.typeDesc):
                    // A desc element sets Description and yields null, so a later desc overwrites
                    // an earlier one.
                    this.Description = ((SvgDesc)svge).Value;
                    break;

                case (SvgElement._SvgElementType.typeLine):
                    svgdo = SvgDrawLine.Create((SvgLine)svge, scale);
                    break;

                case (SvgElement._SvgElementType.typeGroup):
                    break;

                case (SvgElement._SvgElementType.typeRect):
                    svgdo = SvgDrawRectangle.Create((SvgRect)svge, scale);
                    break;

                case (SvgElement._SvgElementType.typeImage):
                    svgdo = SvgDrawImage.Create((SvgImage)svge, scale);
                    break;

                case (SvgElement._SvgElementType.typeText):
                    svgdo = SvgDrawText.Create((SvgText)svge, scale);
                    break;
            }
            return svgdo;
        }

        #endregion private methods
    }
}

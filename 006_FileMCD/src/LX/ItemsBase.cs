using System;
using System.Collections;

namespace File_MCD.LX
{
    /// <summary>
    /// Base of the LandXML elements that hold a mixed Items array (the LandXML root and
    /// Application): adding, replacing and finding items by type.
    /// </summary>
    public abstract class ItemsBase
    {
        public abstract object[] GetItems();
        public abstract void CreateItems(int count);
        public abstract void AddToItems(int index, object data);

        /// <summary>
        /// Appends the item. The item itself is stored, so the caller can go on filling it.
        /// </summary>
        public void AddItems(object data)
        {
            AddItems(data, true);
        }

        /// <summary>
        /// With append false an item of the same type already held is replaced; otherwise, and
        /// when there is none, the item is appended.
        /// </summary>
        public void AddItems(object data, bool append)
        {
            object[] items = GetItems();
            if (!append && items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] != null && items[i].GetType() == data.GetType())
                    {
                        AddToItems(i, data);
                        return;
                    }
                }
            }
            int count = (items == null) ? 0 : items.Length;
            CreateItems(count + 1);
            for (int i = 0; i < count; i++)
            {
                AddToItems(i, items[i]);
            }
            AddToItems(count, data);
        }

        /// <summary>
        /// Returns a copy of items with data appended. The copy keeps the element type of items
        /// (so it can be cast back, e.g. to Surface[]) while data fits it; otherwise it is an
        /// object[].
        /// </summary>
        public static object[] AddItems(object[] items, object data)
        {
            Type type = (items != null) ? items.GetType().GetElementType() : data.GetType();
            if (!type.IsInstanceOfType(data))
            {
                type = typeof(object);
            }
            int count = (items == null) ? 0 : items.Length;
            object[] result = (object[])Array.CreateInstance(type, count + 1);
            for (int i = 0; i < count; i++)
            {
                result[i] = items[i];
            }
            result[count] = data;
            return result;
        }

        /// <summary>
        /// Adds a point of a curve together with the element name it is written under.
        /// </summary>
        public static void AddCurveItems(Curve curve, PointType point, ItemsChoiceType name)
        {
            curve.Items = AddItems(curve.Items, point);
            int count = (curve.ItemsElementName == null) ? 0 : curve.ItemsElementName.Length;
            ItemsChoiceType[] names = new ItemsChoiceType[count + 1];
            for (int i = 0; i < count; i++)
            {
                names[i] = curve.ItemsElementName[i];
            }
            names[count] = name;
            curve.ItemsElementName = names;
        }

        /// <summary>
        /// The first item of the given type, or null.
        /// </summary>
        public object GetItem(Type type)
        {
            object[] items = GetItems();
            if (items != null)
            {
                foreach (object item in items)
                {
                    if (item != null && item.GetType() == type)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}

/*
 * Holds a fixed row of keyboard items, built either from characters or from item types. It lays
 * them out on screen and reports which item a tap hits. GetMenuItems and SetItemLocation walk the
 * items in the same order, so the shared index passed to SetItemLocation lines up with the entries
 * that GetMenuItems added.
 */
using System.Runtime.InteropServices;
using System.Collections;

namespace DrawTools
{
    [ComVisible(false)]
    public class KeyboardGroup
    {
        private KeyboardItem[] Items = null;

        public KeyboardGroup(char[] chars)
        {
            this.Items = new KeyboardItem[chars.Length];
            int index = 0;
            foreach (char c in chars)
            {
                this.Items[index] = new KeyboardItem(chars[index]);
                index++;
            }
        }
        public KeyboardGroup(KeyboardItemType[] types)
        {
            this.Items = new KeyboardItem[types.Length];
            int index = 0;
            foreach (KeyboardItemType t in types)
            {
                this.Items[index] = new KeyboardItem(types[index]);
                index++;
            }
        }

        public void Dump()
        {
        }

        /// <summary>
        /// Each item is placed at the running location. The location then moves by size plus
        /// spacing, but only on an axis whose spacing is positive. For example, start (0,0), size
        /// (40,40) and spacing (5,0) give x = 0, 45, 90 with y fixed.
        /// </summary>
        public void Setout(string ID, JaltaRa.PointI startFrom, JaltaRa.PointI size, JaltaRa.PointI spacing)
        {
            JaltaRa.PointI location = new JaltaRa.PointI(startFrom);
            foreach (KeyboardItem it in this.Items)
            {
                it.Setout(ID, location, size);
                if (spacing.X > 0)
                    location.X += size.X + spacing.X;
                if (spacing.Y > 0)
                    location.Y += size.Y + spacing.Y;
            }
        }
        public void SetType(int ix, KeyboardItemType type)
        {
            this.Items[ix].SetType(type);
        }

        public void GetMenuItems(ArrayList menuItems)
        {
            foreach (KeyboardItem it in this.Items)
            {
                menuItems.Add(it.GetMenuItem(true));
            }
        }

        /// <summary>
        /// ix is passed by ref, so several groups can be applied in turn to one list; on return it
        /// points just past this group's entries.
        /// </summary>
        public void SetItemLocation(ArrayList menuEntities, ref int ix, JaltaRa.PointD scale)
        {
            foreach (KeyboardItem it in this.Items)
            {
                ((Entity)menuEntities[ix]).SetLocation(it.Location, scale);
                ix++;
            }
        }
        /// <summary>
        /// The first item that sets type to something other than Key_None ends the scan. If no item
        /// is hit, the key from the last item is returned. An empty group returns a space and
        /// leaves type unchanged.
        /// </summary>
        public char GetKeyHit(ref KeyboardItemType type, JaltaRa.PointI tap, bool lowerCase)
        {
            char key = ' ';
            foreach (KeyboardItem it in this.Items)
            {
                key = it.GetKeyHit(ref type, tap, lowerCase);
                if (type != KeyboardItemType.Key_None)
                    break;
            }
            return key;
        }

    }
}

/*
 * Fills a selection list with fourteen labels read from resources, keyed 0 to 8. The middle row
 * has three pairs of labels that share a key, and the centre of the top and bottom rows also has a
 * pair. The constructor only stores the draw area and sets the entity type. LoadList clears the
 * list and rebuilds it on every call, so repeated calls never pile up entries.
 */
using ControlBase;
using ResourcesBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListAnchorSelectionManager : ListEntityManager 
    {
        private DrawAreaControl _Dac;

        public ListAnchorSelectionManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListEntityBase);
        }

        public void LoadList(string func)
        {
            TheList.Clear();
            // A key of -1 leaves nothing selected after the rebuild.
            Key = -1;
            int sizecount = 0;
            ListEntityBase entity = null;

            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.BL.Text"));
            Add(entity);
            // The post-increment on the line above left sizecount at 1. This line reads it without
            // incrementing, so BC and BC2 both get key 1 and BR gets key 2.
            entity = new ListEntityBase(sizecount, PDN_Resources.GetString("Anchor.BC.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.BC2.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.BR.Text"));
            Add(entity);

            // The middle row uses the same pairing: CL and CL2 share key 3, CC and CC2 share key
            // 4, and CR and CR2 share key 5.
            entity = new ListEntityBase(sizecount, PDN_Resources.GetString("Anchor.CL.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.CL2.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount, PDN_Resources.GetString("Anchor.CC.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.CC2.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount, PDN_Resources.GetString("Anchor.CR.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.CR2.Text"));
            Add(entity);

            // The top row repeats the bottom row's pattern: TL is 6, TC and TC2 share 7, and TR is
            // 8, leaving sizecount at 9.
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.TL.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount, PDN_Resources.GetString("Anchor.TC.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.TC2.Text"));
            Add(entity);
            entity = new ListEntityBase(sizecount++, PDN_Resources.GetString("Anchor.TR.Text"));
            Add(entity);
        }
    }
}

using System;
using System.Xml.Serialization; 
using System.Collections;
using ControlManagerConsole;

namespace ControlManagerConsole
{
    /// <summary>  
    /// The main layout of the groups setting
    /// XMLLayoutsDGS
    /// v2.0 Create new
    /// </summary>
    // Used to store the details for an individual control layoutgroup for a ControlLayouts
    
    /// <summary>  
    /// <para>LayoutGroups Root element.</para>
    /// </summary>
    [Serializable]
    public class ControlLayouts
    {
		/// <summary>
		/// Root list of groups. Each group's layouts are rendered together and share parent items.
		/// </summary>
		[XmlArray("LayoutGroups")]
		[XmlArrayItem("LayoutGroup", typeof(ControlLayoutGroup))]
		public ArrayList LayoutGroups = new ArrayList();

        public ControlLayouts()
		{
		}
	} // class 

    /// <summary>  
    /// <para>Layout Group Element used to specify a collection of layouts for a console.</para>
    /// </summary>
    [Serializable]
    public class ControlLayoutGroup
    {
        [XmlAttribute]
        public string menuName;
        /// <summary>
        /// A size of 0 leaves each layout to its own or its base image size.
        /// </summary>
        [XmlAttribute]
        public int width = 0;
        [XmlAttribute]
        public int height = 0;

        [XmlArray("Layouts")]
		[XmlArrayItem("Layout", typeof(ControlLayout))]
		public ArrayList Layouts = new ArrayList();

        public ControlLayoutGroup()
		{
		}
	} // class

}

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace File_MCD.LX
{
    [GeneratedCode("xsd", "2.0.50727.42")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    [XmlRoot(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = false)]
    public class Curve
    {
        private object[] itemsField;

        private ItemsChoiceType[] itemsElementNameField;

        private clockwise rotField;

        private double chordField;

        private bool chordFieldSpecified;

        private curveType crvTypeField;

        private bool crvTypeFieldSpecified;

        private double deltaField;

        private bool deltaFieldSpecified;

        private string descField;

        private double dirEndField;

        private bool dirEndFieldSpecified;

        private double dirStartField;

        private bool dirStartFieldSpecified;

        private double externalField;

        private bool externalFieldSpecified;

        private double lengthField;

        private bool lengthFieldSpecified;

        private double midOrdField;

        private bool midOrdFieldSpecified;

        private string nameField;

        private double radiusField;

        private bool radiusFieldSpecified;

        private double staStartField;

        private bool staStartFieldSpecified;

        private stateType stateField;

        private bool stateFieldSpecified;

        private double tangentField;

        private bool tangentFieldSpecified;

        private string oIDField;

        private string noteField;

        [XmlElement("Center", typeof(PointType))]
        [XmlElement("End", typeof(PointType))]
        [XmlElement("Feature", typeof(Feature))]
        [XmlElement("PI", typeof(PointType))]
        [XmlElement("Start", typeof(PointType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType[] ItemsElementName
        {
            get
            {
                return this.itemsElementNameField;
            }
            set
            {
                this.itemsElementNameField = value;
            }
        }

        [XmlAttribute]
        public clockwise rot
        {
            get
            {
                return this.rotField;
            }
            set
            {
                this.rotField = value;
            }
        }

        [XmlAttribute]
        public double chord
        {
            get
            {
                return this.chordField;
            }
            set
            {
                this.chordField = value;
            }
        }

        [XmlIgnore]
        public bool chordSpecified
        {
            get
            {
                return this.chordFieldSpecified;
            }
            set
            {
                this.chordFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public curveType crvType
        {
            get
            {
                return this.crvTypeField;
            }
            set
            {
                this.crvTypeField = value;
            }
        }

        [XmlIgnore]
        public bool crvTypeSpecified
        {
            get
            {
                return this.crvTypeFieldSpecified;
            }
            set
            {
                this.crvTypeFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double delta
        {
            get
            {
                return this.deltaField;
            }
            set
            {
                this.deltaField = value;
            }
        }

        [XmlIgnore]
        public bool deltaSpecified
        {
            get
            {
                return this.deltaFieldSpecified;
            }
            set
            {
                this.deltaFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public string desc
        {
            get
            {
                return this.descField;
            }
            set
            {
                this.descField = value;
            }
        }

        [XmlAttribute]
        public double dirEnd
        {
            get
            {
                return this.dirEndField;
            }
            set
            {
                this.dirEndField = value;
            }
        }

        [XmlIgnore]
        public bool dirEndSpecified
        {
            get
            {
                return this.dirEndFieldSpecified;
            }
            set
            {
                this.dirEndFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double dirStart
        {
            get
            {
                return this.dirStartField;
            }
            set
            {
                this.dirStartField = value;
            }
        }

        [XmlIgnore]
        public bool dirStartSpecified
        {
            get
            {
                return this.dirStartFieldSpecified;
            }
            set
            {
                this.dirStartFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double external
        {
            get
            {
                return this.externalField;
            }
            set
            {
                this.externalField = value;
            }
        }

        [XmlIgnore]
        public bool externalSpecified
        {
            get
            {
                return this.externalFieldSpecified;
            }
            set
            {
                this.externalFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double length
        {
            get
            {
                return this.lengthField;
            }
            set
            {
                this.lengthField = value;
            }
        }

        [XmlIgnore]
        public bool lengthSpecified
        {
            get
            {
                return this.lengthFieldSpecified;
            }
            set
            {
                this.lengthFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double midOrd
        {
            get
            {
                return this.midOrdField;
            }
            set
            {
                this.midOrdField = value;
            }
        }

        [XmlIgnore]
        public bool midOrdSpecified
        {
            get
            {
                return this.midOrdFieldSpecified;
            }
            set
            {
                this.midOrdFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [XmlAttribute]
        public double radius
        {
            get
            {
                return this.radiusField;
            }
            set
            {
                this.radiusField = value;
            }
        }

        [XmlIgnore]
        public bool radiusSpecified
        {
            get
            {
                return this.radiusFieldSpecified;
            }
            set
            {
                this.radiusFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double staStart
        {
            get
            {
                return this.staStartField;
            }
            set
            {
                this.staStartField = value;
            }
        }

        [XmlIgnore]
        public bool staStartSpecified
        {
            get
            {
                return this.staStartFieldSpecified;
            }
            set
            {
                this.staStartFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public stateType state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        [XmlIgnore]
        public bool stateSpecified
        {
            get
            {
                return this.stateFieldSpecified;
            }
            set
            {
                this.stateFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double tangent
        {
            get
            {
                return this.tangentField;
            }
            set
            {
                this.tangentField = value;
            }
        }

        [XmlIgnore]
        public bool tangentSpecified
        {
            get
            {
                return this.tangentFieldSpecified;
            }
            set
            {
                this.tangentFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public string oID
        {
            get
            {
                return this.oIDField;
            }
            set
            {
                this.oIDField = value;
            }
        }

        [XmlAttribute]
        public string note
        {
            get
            {
                return this.noteField;
            }
            set
            {
                this.noteField = value;
            }
        }
    }
}

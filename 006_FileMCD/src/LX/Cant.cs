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
    public class Cant
    {
        private object[] itemsField;

        private Feature[] featureField;

        private string nameField;

        private string descField;

        private stateType stateField;

        private bool stateFieldSpecified;

        private double equilibriumConstantField;

        private bool equilibriumConstantFieldSpecified;

        private double appliedCantConstantField;

        private bool appliedCantConstantFieldSpecified;

        private double gaugeField;

        private string rotationPointField;

        [XmlElement("CantStation", typeof(CantStation))]
        [XmlElement("SpeedStation", typeof(SpeedStation))]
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

        [XmlElement("Feature")]
        public Feature[] Feature
        {
            get
            {
                return this.featureField;
            }
            set
            {
                this.featureField = value;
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
        public double equilibriumConstant
        {
            get
            {
                return this.equilibriumConstantField;
            }
            set
            {
                this.equilibriumConstantField = value;
            }
        }

        [XmlIgnore]
        public bool equilibriumConstantSpecified
        {
            get
            {
                return this.equilibriumConstantFieldSpecified;
            }
            set
            {
                this.equilibriumConstantFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double appliedCantConstant
        {
            get
            {
                return this.appliedCantConstantField;
            }
            set
            {
                this.appliedCantConstantField = value;
            }
        }

        [XmlIgnore]
        public bool appliedCantConstantSpecified
        {
            get
            {
                return this.appliedCantConstantFieldSpecified;
            }
            set
            {
                this.appliedCantConstantFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double gauge
        {
            get
            {
                return this.gaugeField;
            }
            set
            {
                this.gaugeField = value;
            }
        }

        [XmlAttribute]
        public string rotationPoint
        {
            get
            {
                return this.rotationPointField;
            }
            set
            {
                this.rotationPointField = value;
            }
        }
    }
}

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
    public class CantStation
    {
        private double stationField;

        private double equilibriumCantField;

        private bool equilibriumCantFieldSpecified;

        private double appliedCantField;

        private double cantDeficiencyField;

        private bool cantDeficiencyFieldSpecified;

        private double cantExcessField;

        private bool cantExcessFieldSpecified;

        private double rateOfChangeOfAppliedCantOverTimeField;

        private bool rateOfChangeOfAppliedCantOverTimeFieldSpecified;

        private double rateOfChangeOfAppliedCantOverLengthField;

        private bool rateOfChangeOfAppliedCantOverLengthFieldSpecified;

        private double rateOfChangeOfCantDeficiencyOverTimeField;

        private bool rateOfChangeOfCantDeficiencyOverTimeFieldSpecified;

        private double cantGradientField;

        private bool cantGradientFieldSpecified;

        private double speedField;

        private bool speedFieldSpecified;

        private spiralType transitionTypeField;

        private bool transitionTypeFieldSpecified;

        private clockwise curvatureField;

        private bool adverseField;

        private bool adverseFieldSpecified;

        [XmlAttribute]
        public double station
        {
            get
            {
                return this.stationField;
            }
            set
            {
                this.stationField = value;
            }
        }

        [XmlAttribute]
        public double equilibriumCant
        {
            get
            {
                return this.equilibriumCantField;
            }
            set
            {
                this.equilibriumCantField = value;
            }
        }

        [XmlIgnore]
        public bool equilibriumCantSpecified
        {
            get
            {
                return this.equilibriumCantFieldSpecified;
            }
            set
            {
                this.equilibriumCantFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double appliedCant
        {
            get
            {
                return this.appliedCantField;
            }
            set
            {
                this.appliedCantField = value;
            }
        }

        [XmlAttribute]
        public double cantDeficiency
        {
            get
            {
                return this.cantDeficiencyField;
            }
            set
            {
                this.cantDeficiencyField = value;
            }
        }

        [XmlIgnore]
        public bool cantDeficiencySpecified
        {
            get
            {
                return this.cantDeficiencyFieldSpecified;
            }
            set
            {
                this.cantDeficiencyFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double cantExcess
        {
            get
            {
                return this.cantExcessField;
            }
            set
            {
                this.cantExcessField = value;
            }
        }

        [XmlIgnore]
        public bool cantExcessSpecified
        {
            get
            {
                return this.cantExcessFieldSpecified;
            }
            set
            {
                this.cantExcessFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double rateOfChangeOfAppliedCantOverTime
        {
            get
            {
                return this.rateOfChangeOfAppliedCantOverTimeField;
            }
            set
            {
                this.rateOfChangeOfAppliedCantOverTimeField = value;
            }
        }

        [XmlIgnore]
        public bool rateOfChangeOfAppliedCantOverTimeSpecified
        {
            get
            {
                return this.rateOfChangeOfAppliedCantOverTimeFieldSpecified;
            }
            set
            {
                this.rateOfChangeOfAppliedCantOverTimeFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double rateOfChangeOfAppliedCantOverLength
        {
            get
            {
                return this.rateOfChangeOfAppliedCantOverLengthField;
            }
            set
            {
                this.rateOfChangeOfAppliedCantOverLengthField = value;
            }
        }

        [XmlIgnore]
        public bool rateOfChangeOfAppliedCantOverLengthSpecified
        {
            get
            {
                return this.rateOfChangeOfAppliedCantOverLengthFieldSpecified;
            }
            set
            {
                this.rateOfChangeOfAppliedCantOverLengthFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double rateOfChangeOfCantDeficiencyOverTime
        {
            get
            {
                return this.rateOfChangeOfCantDeficiencyOverTimeField;
            }
            set
            {
                this.rateOfChangeOfCantDeficiencyOverTimeField = value;
            }
        }

        [XmlIgnore]
        public bool rateOfChangeOfCantDeficiencyOverTimeSpecified
        {
            get
            {
                return this.rateOfChangeOfCantDeficiencyOverTimeFieldSpecified;
            }
            set
            {
                this.rateOfChangeOfCantDeficiencyOverTimeFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double cantGradient
        {
            get
            {
                return this.cantGradientField;
            }
            set
            {
                this.cantGradientField = value;
            }
        }

        [XmlIgnore]
        public bool cantGradientSpecified
        {
            get
            {
                return this.cantGradientFieldSpecified;
            }
            set
            {
                this.cantGradientFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public double speed
        {
            get
            {
                return this.speedField;
            }
            set
            {
                this.speedField = value;
            }
        }

        [XmlIgnore]
        public bool speedSpecified
        {
            get
            {
                return this.speedFieldSpecified;
            }
            set
            {
                this.speedFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public spiralType transitionType
        {
            get
            {
                return this.transitionTypeField;
            }
            set
            {
                this.transitionTypeField = value;
            }
        }

        [XmlIgnore]
        public bool transitionTypeSpecified
        {
            get
            {
                return this.transitionTypeFieldSpecified;
            }
            set
            {
                this.transitionTypeFieldSpecified = value;
            }
        }

        [XmlAttribute]
        public clockwise curvature
        {
            get
            {
                return this.curvatureField;
            }
            set
            {
                this.curvatureField = value;
            }
        }

        [XmlAttribute]
        public bool adverse
        {
            get
            {
                return this.adverseField;
            }
            set
            {
                this.adverseField = value;
            }
        }

        [XmlIgnore]
        public bool adverseSpecified
        {
            get
            {
                return this.adverseFieldSpecified;
            }
            set
            {
                this.adverseFieldSpecified = value;
            }
        }
    }
}

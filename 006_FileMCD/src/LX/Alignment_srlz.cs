using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml;

namespace File_MCD.LX {

    /// <remarks/>
   [System.Serializable]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.landxml.org/schema/LandXML-1.2")]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.landxml.org/schema/LandXML-1.2", IsNullable=false)]
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   public class Alignments {
        
       private Alignment[] alignmentField;
        
       private Feature[] featureField;
        
       private string descField;
        
       private string nameField;
        
       private stateType stateField;
        
       private bool stateFieldSpecified;
        
       /// <remarks/>
       [System.Xml.Serialization.XmlElementAttribute("Alignment")]
       public Alignment[] Alignment {
           get {
               return this.alignmentField;
           }
           set {
               this.alignmentField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlElementAttribute("Feature")]
       public Feature[] Feature {
           get {
               return this.featureField;
           }
           set {
               this.featureField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string desc {
           get {
               return this.descField;
           }
           set {
               this.descField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string name {
           get {
               return this.nameField;
           }
           set {
               this.nameField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public stateType state {
           get {
               return this.stateField;
           }
           set {
               this.stateField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlIgnoreAttribute()]
       public bool stateSpecified {
           get {
               return this.stateFieldSpecified;
           }
           set {
               this.stateFieldSpecified = value;
           }
       }
   }
    
    /// <remarks/>
   [System.Serializable]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.landxml.org/schema/LandXML-1.2")]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.landxml.org/schema/LandXML-1.2", IsNullable=false)]
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   public class Alignment {
       private object[] itemsField;
        
       private string nameField;
        
       private double lengthField;
        
       private double staStartField;
        
       private string descField;

       private string oIDField;
        
       private stateType stateField;
        
       private bool stateFieldSpecified;
        
       /// <remarks/>
       [System.Xml.Serialization.XmlElementAttribute("AlignPIs", typeof(AlignPIs))]
       [System.Xml.Serialization.XmlElementAttribute("Cant", typeof(Cant))]
       [System.Xml.Serialization.XmlElementAttribute("CoordGeom", typeof(CoordGeom))]
       [System.Xml.Serialization.XmlElementAttribute("CrossSects", typeof(CrossSects))]
       [System.Xml.Serialization.XmlElementAttribute("Feature", typeof(Feature))]
       [System.Xml.Serialization.XmlElementAttribute("Profile", typeof(Profile))]
       [System.Xml.Serialization.XmlElementAttribute("StaEquation", typeof(StaEquation))]
       [System.Xml.Serialization.XmlElementAttribute("Start", typeof(PointType))]
       [System.Xml.Serialization.XmlElementAttribute("Superelevation", typeof(Superelevation))]
       public object[] Items {
           get {
               return this.itemsField;
           }
           set {
               this.itemsField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string name {
           get {
               return this.nameField;
           }
           set {
               this.nameField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public double length {
           get {
               return this.lengthField;
           }
           set {
               this.lengthField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public double staStart {
           get {
               return this.staStartField;
           }
           set {
               this.staStartField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string desc {
           get {
               return this.descField;
           }
           set {
               this.descField = value;
           }
       }

       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public string oID {
           get {
               return this.oIDField;
           }
           set {
               this.oIDField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlAttributeAttribute()]
       public stateType state {
           get {
               return this.stateField;
           }
           set {
               this.stateField = value;
           }
       }
        
       /// <remarks/>
       [System.Xml.Serialization.XmlIgnoreAttribute()]
       public bool stateSpecified {
           get {
               return this.stateFieldSpecified;
           }
           set {
               this.stateFieldSpecified = value;
           }
       }
   }
    
    /// <remarks/>
   [System.Serializable]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.landxml.org/schema/LandXML-1.2")]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.landxml.org/schema/LandXML-1.2", IsNullable=false)]
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   public class AlignPIs {
        
       private object[][] alignPIField;
        
       /// <remarks/>
       public object[][] AlignPI {
           get {
               return this.alignPIField;
           }
           set {
               this.alignPIField = value;
           }
       }
   }

    /// <remarks/>
   [System.Serializable]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.landxml.org/schema/LandXML-1.2")]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.landxml.org/schema/LandXML-1.2", IsNullable=false)]
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
   [System.Diagnostics.DebuggerStepThroughAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   public class ConnSpiral {
        
       private Spiral spiralField;
        
       /// <remarks/>
       public Spiral Spiral {
           get {
               return this.spiralField;
           }
           set {
               this.spiralField = value;
           }
       }
   }
}

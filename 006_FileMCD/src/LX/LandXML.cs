using System;
using System.Xml.Serialization;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml;

namespace File_MCD.LX {
    using CommonSettings;
    using Base;
    using JaltaRa;
    using ResourcesBase;
    using System.Globalization;

    /// <remarks/>
    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.landxml.org/schema/LandXML-1.2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.landxml.org/schema/LandXML-1.2", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class LandXML:ItemsBase {
        private object[] itemsField;
        private System.DateTime dateField;
        private System.DateTime timeField;
        private string versionField;
        private string languageField;
        private bool readOnlyField;
        private bool readOnlyFieldSpecified;
        private int landXMLIdField;
        private bool landXMLIdFieldSpecified;
        private string crcField;
        //
        private CurrentSettings pgmSet;
        private uint nextPointNumber;
        //
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Alignments", typeof(Alignments))]
        [System.Xml.Serialization.XmlElementAttribute("Amendment", typeof(Amendment))]
        [System.Xml.Serialization.XmlElementAttribute("Application", typeof(ApplicationLX))]
        [System.Xml.Serialization.XmlElementAttribute("CgPoints", typeof(CgPoints))]
        [System.Xml.Serialization.XmlElementAttribute("CoordinateSystem", typeof(CoordinateSystem))]
        [System.Xml.Serialization.XmlElementAttribute("FeatureDictionary", typeof(FeatureDictionary))]
        [System.Xml.Serialization.XmlElementAttribute("GradeModel", typeof(GradeModel))]
        [System.Xml.Serialization.XmlElementAttribute("Monuments", typeof(Monuments))]
        [System.Xml.Serialization.XmlElementAttribute("Parcels", typeof(Parcels))]
        [System.Xml.Serialization.XmlElementAttribute("PipeNetworks", typeof(PipeNetworks))]
        [System.Xml.Serialization.XmlElementAttribute("PlanFeatures", typeof(PlanFeatures))]
        [System.Xml.Serialization.XmlElementAttribute("Project", typeof(Project))]
        [System.Xml.Serialization.XmlElementAttribute("Roadways", typeof(Roadways))]
        [System.Xml.Serialization.XmlElementAttribute("Surfaces", typeof(Surfaces))]
        [System.Xml.Serialization.XmlElementAttribute("Survey", typeof(Survey))]
        [System.Xml.Serialization.XmlElementAttribute("Units", typeof(Units))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "date")]
        public System.DateTime date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "time")]
        public System.DateTime time {
            get {
                return this.timeField;
            }
            set {
                this.timeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public string version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool readOnly {
            get {
                return this.readOnlyField;
            }
            set {
                this.readOnlyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool readOnlySpecified {
            get {
                return this.readOnlyFieldSpecified;
            }
            set {
                this.readOnlyFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int LandXMLId {
            get {
                return this.landXMLIdField;
            }
            set {
                this.landXMLIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LandXMLIdSpecified {
            get {
                return this.landXMLIdFieldSpecified;
            }
            set {
                this.landXMLIdFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string crc {
            get {
                return this.crcField;
            }
            set {
                this.crcField = value;
            }
        }
        // 
        // Constructors
        //
        public LandXML() { 
        }
        public LandXML(CurrentSettings set) {
            pgmSet = set;
            Initial(); 
        }
        public void Final() {
            pgmSet=null;
        }
        public void Initial() {
            IFormatProvider culture = new System.Globalization.CultureInfo("en-US");
            //
            this.version = "1.2";
            this.language = "English";
            try {
                this.date = DateTime.Parse("08/08/2008",culture);
                this.time = DateTime.Parse("12:12:00", culture);
            } catch {
                this.date = DateTime.Today;
                this.time = DateTime.Now;
            }
        }
        // 
        // Selected Public methods
        //
        /// <summary>
        ///   Get the FIRST new point: the next multiple of 100 above the next LORREVEX point's number
        /// </summary>
        public uint GetFirstNewPointNumber() {
            //
            nextPointNumber = pgmSet.NextPointNumber + 100;
            nextPointNumber = (nextPointNumber / 100) * 100;
            return nextPointNumber;
            
        }
        /// <summary>
        ///   Get the next new point in the dictated 100's
        /// </summary>
        public uint GetNextNewPointNumber() {
            //
            nextPointNumber++;
            return nextPointNumber;
        }
        // 
        // Implemented abstract methods
        //
        public override object[] GetItems() {
            return itemsField;
        }
        public override void CreateItems(int count) {
            itemsField=new object[count];
        }
        public override void AddToItems(int index, object data) {
            itemsField[index]=data;
        }
        //
        // Public factory methods to create LandXML
        //
        public Project CreateProject(string name, string description) {
            Project p = new Project();
            p.name = name;
            p.state = File_MCD.LX.stateType.existing;
            p.desc = description;
            AddItems(p);       // So passed pointer can be reused
            return p;
        }
        //
        public Units CreateUnits() {
            bool metricDistance = pgmSet.DistanceMetric;
            bool degreeUnit = pgmSet.AngleUnitDMS;
            bool grads = pgmSet.AngleUnitGONS;
            bool quadrant = pgmSet.AngleUnitQuadrant;
            //
            Units u = new Units();
            Metric m = null;
            Imperial i = null;
            if (metricDistance) {
                m = new Metric();
                m.angularUnit = angularType.decimalddmmss;
                m.latLongAngularUnit = latLongAngularType.decimalddmmss;
                if (grads) {
                    m.angularUnit = angularType.grads;
                    m.latLongAngularUnit = latLongAngularType.grads;
                }
                m.directionUnit = m.angularUnit;
                //
                if (pgmSet.DistanceMetre) {
                    m.areaUnit = metArea.squareMeter;
                    m.diameterUnit = metDiameter.meter;
                    m.elevationUnit = elevationType.meter;
                    m.flowUnit = metFlow.cubicMeterSecond;
                    m.heightUnit = metHeight.meter;
                    m.linearUnit = metLinear.meter;
                    m.pressureUnit = metPressure.HPA;
                    m.temperatureUnit = metTemperature.celsius;
                    m.velocityUnit = metVelocity.metersPerSecond;
                    m.volumeUnit = metVolume.cubicMeter;
                    m.widthUnit = metWidth.meter;
                } else if (pgmSet.DistanceMillimetre) {
                    m.areaUnit = metArea.squareMillimeter;
                    m.diameterUnit = metDiameter.millimeter;
                    m.elevationUnit = elevationType.meter;
                    m.flowUnit = metFlow.literPerSecond;
                    m.heightUnit = metHeight.millimeter;
                    m.linearUnit = metLinear.millimeter;
                    m.pressureUnit = metPressure.HPA;
                    m.temperatureUnit = metTemperature.celsius;
                    m.velocityUnit = metVelocity.metersPerSecond;
                    m.volumeUnit = metVolume.liter;
                    m.widthUnit = metWidth.millimeter;
                }
                u.Item = m;
            } else {
                // Imperial
                i = new Imperial();
                i.angularUnit = angularType.decimalddmmss;
                i.latLongAngularUnit = latLongAngularType.decimalddmmss;
                if (grads) {
                    i.angularUnit = angularType.grads;
                    i.latLongAngularUnit = latLongAngularType.grads;
                }
                i.directionUnit = i.angularUnit;
                //
                i.elevationUnit = elevationType.feet;
                i.flowUnit = impFlow.cubicFeetSecond;
                i.pressureUnit = impPressure.inchHG;
                i.temperatureUnit = impTemperature.fahrenheit;
                i.velocityUnit = impVelocity.feetPerSecond;
                //
                if (pgmSet.DistanceInch) {
                    i.diameterUnit = impDiameter.inch;
                    i.heightUnit = impHeight.inch;
                    i.linearUnit = impLinear.inch;
                    i.widthUnit = impWidth.inch;
                    i.areaUnit = impArea.squareInch;
                    i.volumeUnit = impVolume.cubicInch;
                } else if (pgmSet.DistanceSurveyFeet) {
                    i.diameterUnit = impDiameter.USSurveyFoot;
                    i.heightUnit = impHeight.USSurveyFoot;
                    i.linearUnit = impLinear.USSurveyFoot;
                    i.widthUnit = impWidth.USSurveyFoot;
                    i.areaUnit = impArea.squareFoot;
                    i.volumeUnit = impVolume.cubicFeet;
                } else {
                    i.diameterUnit = impDiameter.foot;
                    i.heightUnit = impHeight.foot;
                    i.linearUnit = impLinear.foot;
                    i.widthUnit = impWidth.foot;
                    i.areaUnit = impArea.squareFoot;
                    i.volumeUnit = impVolume.cubicFeet;
                }
                u.Item = i;
            }
            AddItems(u);
            return u;
        }
        //
        //
        //
        public CgPoints CreateCgPoints() {
            return CreateCgPoints("", "", "", false);
        }
        //
        public CgPoints CreateCgPoints(string name, string code, string description) {
            return CreateCgPoints(name, code, description, false);
        }
        public CgPoints CreateCgPoints(string name, string code, string description, bool append) {
            CgPoints p = new File_MCD.LX.CgPoints();
            if (!string.IsNullOrEmpty(name))
                p.name = name;
            if (!string.IsNullOrEmpty(code))
                p.code=code;
            if (!string.IsNullOrEmpty(description))
                p.desc = description;
            p.state = File_MCD.LX.stateType.existing;
            AddItems(p, append);       // So passed pointer can be reused
            return p;
        }
        //
        //
        //       
        public Surfaces CreateSurfaces(string description) { 
            return CreateSurfaces(description, false);
        }
        public Surfaces CreateSurfaces(string description, bool append) {
            Surfaces s = new Surfaces();
            if (!string.IsNullOrEmpty(description)) {
                s.desc = description;
                s.name = description;
            }
            AddItems(s, append);       // So passed pointer can be reused
            return s;
        }
        public Surface CreateSurface(string name, Surfaces parent) {   
            Surface s = new Surface();
            if (!string.IsNullOrEmpty(name))
                s.name = name;
            parent.Surface=(Surface[])AddItems(parent.Surface, s);
            return s;
        }
        //
        public Definition CreateDefinition(P[] points, Faces[] faces, Surface parent) {  
            Definition d = new Definition();
            d.Pnts = points;
            d.Faces = faces;
            d.surfType = surfTypeEnum.TIN;
            parent.Items=AddItems(parent.Items, d);
            return d;
        }
        //
        //
        //
        public PlanFeatures CreatePlanFeatures(string description) {  
            return CreatePlanFeatures(description, false);
        }
        public PlanFeatures CreatePlanFeatures(string description, bool append) {  
            PlanFeatures p = new File_MCD.LX.PlanFeatures();
            if (!string.IsNullOrEmpty(description)) {
                p.desc = description;
                p.name = description;
            }
            AddItems(p, append);       // So passed pointer can be reused
            return p;
        }
        public PlanFeature CreatePlanFeature(string description, PlanFeatures parent) {  
            PlanFeature p = new PlanFeature();
            if (!string.IsNullOrEmpty(description))
                p.desc = description;
            parent.PlanFeature=(PlanFeature[])AddItems(parent.PlanFeature, p);
            return p;
        }
        //
        //
        //
        public Parcels CreateParcels(string description, bool append) {  
            Parcels p = new File_MCD.LX.Parcels();
            if (!string.IsNullOrEmpty(description))
                p.desc = description;
            //
            AddItems(p, append);       // So passed pointer can be reused   
            return p;
        }
        public Parcel CreateParcel(string description, Parcels parent) {  
            Parcel p = new Parcel();
            if (!string.IsNullOrEmpty(description)) { 
                p.name = description; 
                p.desc = description; 
            }
            parent.Parcel=(Parcel[])AddItems(parent.Parcel, p);
            return p;
        }
        //
        // Coordinate geometry element, just region of points for this survey
        //
        public CoordGeom CreateCoordGeom(string code, string description, Parcel parent) {
            CoordGeom p = new CoordGeom();
            if (!string.IsNullOrEmpty(description))
                p.desc = description;
            parent.Items=AddItems(parent.Items, p);
            return p;
        }
        public CoordGeom CreateCoordGeom(string code, string description, PlanFeature parent) {
            CoordGeom p = new CoordGeom();
            if (!string.IsNullOrEmpty(description))
                p.desc = description;
            parent.Items=AddItems(parent.Items, p);
            return p;
        }
        //
        /// <summary>
        ///   A single point
        /// </summary>
        public CgPoint CreateCgPoint(uint ptno, PointD insert, string code, CgPoints parent) {
            CgPoint pp = new CgPoint();
            pp.code = code;
            pp.pntRef = pgmSet.IntegerText(ptno);
            pp.name = pgmSet.IntegerText(ptno);
            pp.Text = pgmSet.GetXMLCoordText(insert.X, insert.Y);
            parent.CgPoint=(CgPoint[])AddItems(parent.CgPoint, pp);
            //
            return pp;
        }
        /// <summary>
        ///   A single point
        /// </summary>
        public CgPoint CreateCgPoint(MCfilept pt, CgPoints parent) {
            CgPoint pp = new CgPoint();
            if (!string.IsNullOrEmpty(pt.code)) {
                pp.code = pt.code;
                pp.desc = pt.code; // Also put a description
            }
            pp.name = pgmSet.IntegerText(pt.ptno);
            pp.Text = pt.GetXMLCoordText(pgmSet);
            //
            if (pt.Contourable()) {
                pp.DTMAttributeSpecified = true;
                pp.DTMAttribute=DTMAttributeType.spot;
            }
            //
            parent.CgPoint = (CgPoint[])AddItems((object[])parent.CgPoint, pp);
            //
            return pp;
        }
        //
        public Line CreateLine(ref int nameid, MCfilept frpt, MCfilept topt, CoordGeom parent) {
            Line l = new File_MCD.LX.Line();
            l.name = nameid.ToString();
            l.Start = new File_MCD.LX.PointType();
            l.Start.Text = frpt.GetXMLCoordText(pgmSet);
            l.End = new File_MCD.LX.PointType();
            l.End.Text = topt.GetXMLCoordText(pgmSet);
            parent.Items = AddItems(parent.Items, l);
            nameid++;
            return l;
        }
        /// <summary>
        ///   Line - add to coordinate geometry parent.
        /// </summary>
        public Line CreateLine(ref int nameid, uint frpt, uint topt, PointD from, PointD to, CoordGeom parent) {
            Line l = new File_MCD.LX.Line();
            l.name = nameid.ToString();
            l.Start = new File_MCD.LX.PointType();
            l.Start.pntRef = pgmSet.IntegerText(frpt);
            l.Start.Text = pgmSet.GetXMLCoordText(from);
            l.End = new File_MCD.LX.PointType();
            l.End.pntRef = pgmSet.IntegerText(topt);
            l.End.Text = pgmSet.GetXMLCoordText(to);
            parent.Items=AddItems(parent.Items, l);
            nameid++;
            return l;
        }
        /// <summary>
        ///   Line - add to coordinate geometry parent.
        ///   Version used when exporting LandXML when there are no LORREVEX points
        /// </summary>
        public Line CreateLine(ref int nameid, PointD from, PointD to, CoordGeom parent) {
            Line l = new File_MCD.LX.Line();
            l.name = nameid.ToString();
            l.Start = new File_MCD.LX.PointType();
            l.Start.Text = pgmSet.GetXMLCoordText(from);
            l.End = new File_MCD.LX.PointType();
            l.End.Text = pgmSet.GetXMLCoordText(to);
            parent.Items=AddItems(parent.Items, l);
            nameid++;
            //
            return l;
        }
        //
        //
        /// <summary>
        ///   Curve - add to coordinate geometry parent.
        /// </summary>
        public Curve CreateCurve(ref int nameid, MCfilept frpt, MCfilept topt, MCfilept cept, CoordGeom parent) {
            Curve c = new File_MCD.LX.Curve();
            c.name = nameid.ToString();  
            c.crvType=File_MCD.LX.curveType.arc;       
            c.rot = File_MCD.LX.clockwise.ccw;
            //
            PointType ptstart = new PointType();
            ptstart.Text = frpt.GetXMLCoordText(pgmSet);
            PointType ptend = new PointType();
            ptend.Text = topt.GetXMLCoordText(pgmSet); ;
            PointType ptcent = new PointType();
            ptcent.Text = cept.GetXMLCoordText(pgmSet); ;
            //
            AddCurveItems(c, ptstart, ItemsChoiceType.Start);
            AddCurveItems(c, ptend, ItemsChoiceType.End);
            AddCurveItems(c, ptcent, ItemsChoiceType.Center);
            parent.Items=AddItems(parent.Items, c);
            nameid++;
            //
            return c;
        }
        //
        //
        /// <summary>
        ///   Curve - add to coordinate geometry parent.
        ///   Version used when exporting LandXML when there are no LORREVEX points
        /// </summary>
        public Curve CreateCurve(ref int nameid, PointD from, PointD to, PointD cent, CoordGeom parent, bool cw) {
            Curve c = new File_MCD.LX.Curve();
            c.name = nameid.ToString();
            c.crvType=File_MCD.LX.curveType.arc;         
            if (cw)
                c.rot = File_MCD.LX.clockwise.cw;
            else
                c.rot = File_MCD.LX.clockwise.ccw;
            //
            PointType ptstart = new PointType();
            ptstart.Text = pgmSet.GetXMLCoordText(from);
            PointType ptend = new PointType();
            ptend.Text = pgmSet.GetXMLCoordText(to); ;
            PointType ptcent = new PointType();
            ptcent.Text = pgmSet.GetXMLCoordText(cent); ;
            //
            AddCurveItems(c, ptstart, ItemsChoiceType.Start);
            AddCurveItems(c, ptend, ItemsChoiceType.End);
            AddCurveItems(c, ptcent, ItemsChoiceType.Center);
            parent.Items=AddItems(parent.Items, c);
            nameid++;
            //
            return c;
        }
        //
        public PointType CreateLocation(uint ptno, PlanFeature parent) {
            PointType p = new PointType();
            p.pntRef = pgmSet.IntegerText(ptno);
            parent.Items = AddItems(parent.Items, p);
            //
            return p;
        }
        /// <summary>
        ///   Add a location XY on its own, for "label" features
        ///   But the same is applicable to points outside of the linear feature, i.e. text points
        /// </summary>
        public PointType CreateTextLocation(double e, double n, PlanFeature parent) {
            PointType p = new PointType();
            p.Text = new string[] { pgmSet.CoordinateText(n,4) + " ", pgmSet.CoordinateText(e,4) }; // get 4 extra dec points, just in case 
            parent.Items = AddItems(parent.Items, p);
            return p;
        }
        /// <summary>
        ///   Create a new feature
        /// </summary>
        public Feature CreatePlanFeatureFeature(string[] properties, PlanFeature parent) {
            Feature[] json = FeatureManager.CreateSingleFeature(FeatureManager.FeatureType.TextAttributes, "", properties);
            parent.Items = AddItems(parent.Items, json[0]);
            return json[0];
        }
        public Feature CreatePlanFeatureFeature(ArrayList properties, PlanFeature parent) {
            Feature[] json = FeatureManager.CreateSingleFeature(FeatureManager.FeatureType.TextAttributes, "", properties);
            parent.Items = AddItems(parent.Items, json[0]);
            return json[0];
        }
        /// <summary>
        ///   Create a single "fieldnote" 
        /// </summary>
        public FieldNote CreateFieldNote(string text, PlanFeature parent) {
            FieldNote fn = new FieldNote();
            fn.Text = new string[] { text };
            parent.Items = AddItems(parent.Items, fn);
            return fn;
        }

        /// <summary>
        ///   Create a unit manager
        /// </summary>
        public UnitManager GetUnitManager()
        {
            UnitManager mgr = new UnitManager();
            mgr.unitsLinear = GetUnitsLinear();
            mgr.unitsHeight = GetUnitsHeight();
            mgr.unitsAngular = GetUnitsAngular();
            mgr.unitsArea = GetUnitsArea();
            mgr.SetValid();
            return mgr;
        }
        //
        public string GetUnitsLinear()
        {
            object ox = GetItem(typeof(File_MCD.LX.Units));
            if (ox != null) {
                File_MCD.LX.Units u = (File_MCD.LX.Units)ox;
                if (u.Item != null) {
                    if (u.Item.GetType() == typeof(Metric))
                        return ((Metric)u.Item).linearUnit.ToString();
                    return ((Imperial)u.Item).linearUnit.ToString();
                }
            }
            return null;
        }
        // Consolidate a whole slew of access here, in case of version changes
        public File_MCD.LX.Project GetProject()
        {
            object ox = GetItem(typeof(File_MCD.LX.Project));
            if (ox != null)
                return (File_MCD.LX.Project)ox;
            return new File_MCD.LX.Project();
        }

        public string GetUnitsArea()
        {
            object ox = GetItem(typeof(File_MCD.LX.Units));
            if (ox != null) {
                File_MCD.LX.Units u = (File_MCD.LX.Units)ox;
                if (u.Item != null) {
                    if (u.Item.GetType() == typeof(Metric))
                        return ((Metric)u.Item).areaUnit.ToString();
                    return ((Imperial)u.Item).areaUnit.ToString();
                }
            }
            return null;
        }
        public string GetUnitsHeight()
        {
            object ox = GetItem(typeof(File_MCD.LX.Units));
            if (ox != null) {
                File_MCD.LX.Units u = (File_MCD.LX.Units)ox;
                if (u.Item != null) {
                    if (u.Item.GetType() == typeof(Metric)) {
                        Metric m = (Metric)u.Item;
                        if (m.heightUnitSpecified)
                            return m.heightUnit.ToString();
                        return m.linearUnit.ToString();
                    }
                    Imperial i = (Imperial)u.Item;
                    if (i.heightUnitSpecified)
                        return i.heightUnit.ToString();
                    return i.linearUnit.ToString();
                }
            }
            return null;
        }
        public string GetUnitsAngular()
        {
            object ox = GetItem(typeof(File_MCD.LX.Units));
            if (ox != null) {
                File_MCD.LX.Units u = (File_MCD.LX.Units)ox;
                if (u.Item != null) {
                    if (u.Item.GetType() == typeof(Metric))
                        return ((Metric)u.Item).angularUnit.ToString();
                    return ((Imperial)u.Item).angularUnit.ToString();
                }
            }
            return null;
        }
        //
        //
        //
        public File_MCD.LX.ApplicationLX CreateApplication(string company, string web, string name, string email) {
            IFormatProvider culture = new System.Globalization.CultureInfo("en-US");
            ApplicationLX ap = new ApplicationLX();

            ap.manufacturer = Platform.GetString("Application.Company"); 
            ap.manufacturerURL = Platform.GetString("Application.Website.Path"); 
            ap.name = Platform.GetProductNameBare();
            ap.desc = Platform.GetString("Application.ProductName.Full");  // Includes the version
            ap.version = Platform.GetString("Application.ProductName.Build"); 
            try {
                string t = Platform.GetString("Application.ProductName.Build.Date.US").Trim();
                ap.timeStamp = DateTime.Parse(t, culture);
                ap.timeStampSpecified = true;
            } catch (Exception) { }
            AddItems(ap);
            //
            Author author = new Author();
            author.company = company;
            author.companyURL = web;
            author.createdBy = name;
            author.createdByEmail = email;
            author.timeStamp = DateTime.Now;
            ap.AddItems(author);
            return ap;
        }
        //
        //
        //
        public void ParseCgPointText(string text, ref double x, ref double y, ref double z) {
        }
    }

}

/*
 * Reads an embedded XML resource from a named assembly and flattens it into a list of
 * resource-name strings. LoadEmbeddedMenu opens the resource through GetEmbeddedFile and hands an
 * XmlTextReader to LoadDynamicMenu. LoadDynamicMenu walks the top-level groups, takes each group's
 * DLL, Path and Product attributes, and applies the Active and product filters.
 * GenerateMenusFromXML then adds one string per active child in the form DLL + "." + Path + Name.
 * The DLL part always starts with "Resources", and Controls later switches on that part as
 * "Resources" or "ResourcesDGS".
 */
using System;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.IO;

namespace ControlManagerConsole
{
    /// <summary>
    /// Loads the lists of menu resources from embedded XML files
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Passes a null product, so no group is dropped because of its Product attribute.
        /// </summary>
        public static ArrayList LoadEmbeddedMenu(string embedded, string assName)
        {
            return Config.LoadEmbeddedMenu(embedded, assName, null);
        }

        public static ArrayList LoadEmbeddedMenu(string embedded, string assName, string product)
        {
            ArrayList menulist = null;

            using (XmlTextReader xmlReader = new XmlTextReader(Config.GetEmbeddedFile(embedded, assName)))
            {
                menulist = Config.LoadDynamicMenu(xmlReader, product);
            }
            return menulist;
        } // LoadEmbeddedMenu(string source)

        public static Stream GetEmbeddedFile(string fileName, string assemblyName)
        {
            Assembly ass = Assembly.Load(assemblyName);

            // GetManifestResourceStream returns null when the assembly has no resource of that
            // name.
            return ass
                .GetManifestResourceStream(fileName);
        } // GetEmbeddedFile (string fileName)

        /// <summary>
        /// Tries fileNames[0], and tries fileNames[1] only if the first gave no stream. Any later
        /// names are ignored, and an empty array yields null.
        /// </summary>
        public static Stream GetEmbeddedFile(string[] fileNames, string assemblyName)
        {
            Assembly ass = Assembly.Load(assemblyName);
            Stream strm = null;

            if (fileNames.Length > 0)
            {
                strm = ass.GetManifestResourceStream(fileNames[0]);
            }
            if (strm == null && fileNames.Length > 1)
            {
                strm = ass.GetManifestResourceStream(fileNames[1]);
            }
            return strm;
        } // GetEmbeddedFile (string fileName)

        public static ArrayList LoadDynamicMenu(XmlTextReader xmlReader, string product)
        {
            ArrayList rt = new ArrayList();
            XmlTextReader textReader = xmlReader;
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.Load(textReader);
            XmlElement root = xmlDoc.DocumentElement;

            string activeState = "Y";
            string filterProduct = "";
            string path = "Resources";
            string dll = "";
            bool reset = true;

            string pn = "";

            // The children of the document's first node are the groups. Nodes that have no
            // Attributes collection, such as text or comment nodes, are passed over.
            foreach (XmlNode mmNode in xmlDoc.FirstChild.ChildNodes)
            {
                if (mmNode.Attributes != null)
                {
                    // Group attributes are re-read only after an active group. When a group is
                    // inactive, reset stays false, so the next group keeps that group's DLL, Path
                    // and Product values. Unless it has its own Active attribute, the next group
                    // also keeps its inactive state.
                    if (reset == true)
                    {
                        activeState = "Y";
                        dll = path;
                        pn = "";
                        filterProduct = "";

                        if (mmNode.Attributes["DLL"] != null)
                        {
                            if (mmNode.Attributes["DLL"].Value != null)
                            {
                                // The DLL value is appended with no separator, so DLL="DGS" gives
                                // "ResourcesDGS".
                                dll = path + mmNode.Attributes["DLL"].Value;
                            }
                        }

                        if (mmNode.Attributes["Type"] != null)
                        {
                            if (mmNode.Attributes["Type"].Value != null)
                            {
                                string menuName = mmNode.Attributes["Type"].Value;
                            }
                        }

                        if (mmNode.Attributes["Path"] != null)
                        {
                            if (mmNode.Attributes["Path"].Value != null)
                            {
                                pn = mmNode.Attributes["Path"].Value;
                            }
                        }

                        if (mmNode.Attributes["Product"] != null)
                        {
                            if (mmNode.Attributes["Product"].Value != null)
                            {
                                filterProduct = mmNode.Attributes["Product"].Value;
                            }
                        }
                        reset = false;
                    }

                    if (mmNode.Attributes["Active"] != null)
                    {
                        activeState = mmNode.Attributes["Active"].Value;
                        activeState = activeState.ToUpper();
                    }

                    // Active is compared after upper-casing, so "y" also counts; any other value
                    // skips the group.
                    if (activeState == "Y")
                    {
                        // The group is used when either product is empty, or when the two products
                        // match ignoring case.
                        if (String.IsNullOrEmpty(product) || String.IsNullOrEmpty(filterProduct) || String.Compare(product, filterProduct, true) == 0)
                        {
                            GenerateMenusFromXML(mmNode, rt, pn, dll);
                        }
                        reset = true;
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Generates a list of buttons from XMLfiles
        /// </summary>
        /// <param name="rootNode"></param>
        /// <param name="rt"></param>
        private static void GenerateMenusFromXML(XmlNode rootNode, ArrayList rt, string path, string dll)
        {
            // Each child with attributes becomes one entry unless its upper-cased Active attribute
            // is something other than "Y". A missing Active attribute means active.
            foreach (XmlNode sNode in rootNode.ChildNodes)
            {
                if (sNode.Attributes != null)
                {
                    string activeState = "Y";

                    if (sNode.Attributes["Active"] != null)
                    {
                        activeState = sNode.Attributes["Active"].Value;
                        activeState = activeState.ToUpper();
                    }

                    if (activeState == "Y")
                    {
                        if (!String.IsNullOrEmpty(path))
                        {
                            // Path is joined to Name without a dot, so any dot between them has to
                            // be part of Path. For example, DLL "ResourcesDGS", Path "Images." and
                            // Name "ok.png" give "ResourcesDGS.Images.ok.png". An active child
                            // with no Name attribute throws here.
                            rt.Add( dll + "." + path + sNode.Attributes["Name"].Value.ToString());
                        }
                        else
                        {
                            rt.Add( dll + "." + sNode.Attributes["Name"].Value.ToString());
                        }
                    }
                }
            }
        }
    }
}

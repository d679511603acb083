using System;
using System.Collections;

namespace File_MCD.LX
{
    /// <summary>
    /// Builds the Feature elements that carry drawing properties in LandXML: layer definitions
    /// (read back by LandXMLManager.GetLayerFeature through desc "LayerDefinition") and text
    /// attributes (read back into JaltaRa.FieldNote).
    /// </summary>
    public static class FeatureManager
    {
        public enum FeatureType
        {
            LayerDefinition,
            Polyline,
            XMLFormat,
            TextAttributes
        }

        public const string LayerDefinitionDesc = "LayerDefinition";

        /// <summary>
        /// One Feature named name, with the properties given as label, value, label, value ...
        /// </summary>
        public static Feature[] CreateSingleFeature(FeatureType type, string name, string[] properties)
        {
            Feature feature = new Feature();
            if (!string.IsNullOrEmpty(name))
            {
                feature.name = name;
            }
            feature.code = type.ToString();
            feature.desc = (type == FeatureType.TextAttributes) ? type.ToString() : LayerDefinitionDesc;
            if (properties != null)
            {
                Property[] props = new Property[properties.Length / 2];
                for (int i = 0; i < props.Length; i++)
                {
                    props[i] = new Property();
                    props[i].label = properties[2 * i];
                    props[i].value = properties[2 * i + 1];
                }
                feature.Property = props;
            }
            return new Feature[] { feature };
        }

        public static Feature[] CreateSingleFeature(FeatureType type, string name, ArrayList properties)
        {
            string[] props = null;
            if (properties != null)
            {
                props = new string[properties.Count];
                for (int i = 0; i < properties.Count; i++)
                {
                    props[i] = (properties[i] == null) ? "" : properties[i].ToString();
                }
            }
            return CreateSingleFeature(type, name, props);
        }
    }
}

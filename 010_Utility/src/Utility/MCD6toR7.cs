using File_MCD;

namespace Utility
{
    class MCD6toR7
    {
        public static void ConverttoR7(string path)
        {
            MCD_Data data = new MCD_Data();
            data.fileName = path;
            data.ReadMCDFile();

            foreach (MClayer layer in data.MClayerlist)
            {
                string layerPrefix = null;

                // Only names of six or more characters get a prefix; shorter names leave it null,
                // so they never match the network control prefixes and always get their colour
                // remapped.
                if (layer.name.Length > 5)
                {
                    layerPrefix = layer.name.Substring(0, 6);
                }

                if (layer.name.Contains("__RANGE__"))
                {
                    // Strip out the "__RANGE__" code as that was only included so the network survey program could identify cad layers containing range dimension elements as opposed to other cad elements.
                    string rangeLayer = layer.name.Substring("__RANGE__".Length);
                    // Put the '0x95' delta sign at the beginning of the layer name.
                    rangeLayer = '\u2022' + rangeLayer;
                    // A name of exactly 21 characters is kept whole; only names of 22 or more are
                    // cut, and then to 20 characters, not 21.
                    if (rangeLayer.Length > 21)
                    {
                        layer.name = rangeLayer.Substring(0, 20);
                    }
                    else
                    {
                        layer.name = rangeLayer;
                    }
                }
                else
                {
                    // The following 'Network Control' cad layer types need to retain their colour when generating the cad file.
                    if (layerPrefix == "_MMIN_" || layerPrefix == "_MMAJ_" || layerPrefix == "_MTRI_" || layerPrefix == "__PL__" || layerPrefix == "__JH__")
                    {
                        // The layer is a 'Network Control' cad layer type and needs to retain its colour.
                    }
                    else
                    {
                        // Old colour indexes map to the values the codefile upgrade uses; index 1, 0
                        // and any unlisted index all become 0x800000.
                        switch (layer.colour)
                        {
                            case 1:
                            default: layer.colour = 0x800000;  break;
                            case 2: layer.colour = 0x008000;  break;
                            case 3: layer.colour = 0xff0000;  break;
                            case 4: layer.colour = 0x0000ff;  break;
                            case 5: layer.colour = 0xA02028;  break;
                            case 6: layer.colour = 0xff00ff;  break;
                            case 7: layer.colour = 0xc0c0c0;  break;
                            case 8: layer.colour = 0x808080;  break;
                            case 9: layer.colour = 0xfffe01;  break;
                            case 10: layer.colour = 0x008080; break;
                            case 11: layer.colour = 0x808000; break;
                            case 12: layer.colour = 0x000080; break;
                            case 13: layer.colour = 0xA020F0; break;
                            case 14: layer.colour = 0x00ff00; break;
                            case 15: layer.colour = 0x000000; break;
                        }
                    }
                }                
            }

            // Increase the release number to 3.
            data.release = 3;
            // Write the .MCD file for use in valroNia R7.
            string inFileName = path.Substring(0, (path.Length - 4));
            inFileName += " R7.mcd";
            // The new name is set before writing so the source file is not overwritten.
            data.Name(inFileName);
            data.WriteMCDFile();
        }
    }
}

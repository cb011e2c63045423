// Stand-in for the SVG Importer plug-in's SVGImage and SVGAsset: a UI graphic that keeps the vector asset set on it and draws nothing.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    /// <summary>An imported SVG file.</summary>
    public class SVGAsset : ScriptableObject
    {
    }

    public class SVGImage : MaskableGraphic
    {
        public SVGAsset vectorGraphics { get; set; }
    }
}

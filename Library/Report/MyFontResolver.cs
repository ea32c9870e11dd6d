using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Fonts;

namespace Jalnolin.EA20.Storage.USB.Transfer.Library.Report
{
    /// <summary>
    /// PDFsharp's font resolver over the font-name-to-file map the program hands it. Names are
    /// matched without regard to case; an unknown name takes the "arial" file. Bold and italic are
    /// simulated, since each name has one file.
    /// </summary>
    public sealed class MyFontResolver : IFontResolver
    {
        private static readonly MyFontResolver _Instance = new MyFontResolver();
        private Dictionary<string, string> _FamilyToFile = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void SetFontResolver(Dictionary<string, string> familyToFile)
        {
            // App's map is case-sensitive, so an ini font named "Arial" sits beside the built-in
            // "arial"; as in App, the first mapping of a name is kept.
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, string> pair in familyToFile)
            {
                map.TryAdd(pair.Key, pair.Value);
            }
            _Instance._FamilyToFile = map;
            if (GlobalFontSettings.FontResolver != _Instance)
            {
                GlobalFontSettings.FontResolver = _Instance;
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string face = this._FamilyToFile.ContainsKey(familyName) ? familyName : "arial";
            return new FontResolverInfo(face.ToLowerInvariant(), isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(this._FamilyToFile[faceName]);
        }
    }
}
